/*
 * Shows event notifications in three layouts (a plain message, a score update and a time-remaining
 * update), switched by a state machine whose state objects hold the labels. Each Show method wraps
 * its label writes in a callback and hands it to one shared coroutine. The coroutine announces the
 * notification to the parent screen, waits for the player to stop pressing, fills the labels,
 * plays the in animation and then waits for a press to hide it. The m_showing flag ties the
 * coroutine, Hide, Update and screen transitions together.
 */
using System.Collections;
using System;
using UnityEngine;

public class EventNotificationWidget : MonoBehaviour
{
    /// <summary>
    /// Parent screen; BroadcastMessage on it reaches the screen and all of its descendants.
    /// </summary>
    private FEScreen m_screen;
    private Animation m_animation;
    /// <summary>
    /// Set from the moment a notification is queued until it is hidden. Update refreshes the time
    /// label only while it is set, and the coroutine's final loop runs only while it is set.
    /// </summary>
    private bool m_showing;

    private SimpleStateMachine m_state;
    private UILabel m_messageLabel;
    private UILabel m_messageShadowLabel;

    private UILabel m_score_ourTeamLabel;
    private UILabel m_score_ourTeamShadowLabel;
    private UILabel m_score_theirTeamLabel;
    private UILabel m_score_theirTeamShadowLabel;
    private UILabel m_score_ourTeamScoreLabel;
    private UILabel m_score_theirTeamScoreLabel;

    private UILabel m_time_ourTeamScoreLabel;
    private UILabel m_time_theirTeamScoreLabel;

    private UILabel m_time_ourTeamLabel;
    private UILabel m_time_ourTeamShadowLabel;
    private UILabel m_time_theirTeamLabel;
    private UILabel m_time_theirTeamShadowLabel;
    private UILabel m_timeLabel;

    public string m_inAnimation = string.Empty;
    public string m_outAnimation = string.Empty;

    private void Awake()
    {
        m_screen = GameObjectUtils.FindComponentInParents<FEScreen>(base.transform);
        m_animation = GameObjectUtils.GetComponentInChildren<Animation>(base.gameObject, true);

        m_state = GameObjectUtils.GetChildComponent<SimpleStateMachine>(base.transform, "States");

        // Each layout's labels are looked up under that layout's own state object, so the
        // ScoreUpdate and TimeUpdate layouts can reuse the same child names.
        Transform messageState = m_state.GetStateObject("Message").transform;
        m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(messageState, "CODE_Message");
        m_messageShadowLabel = GameObjectUtils.GetChildComponent<UILabel>(messageState, "CODE_MessageShadow");

        Transform scoreState = m_state.GetStateObject("ScoreUpdate").transform;
        m_score_ourTeamLabel = GameObjectUtils.GetChildComponent<UILabel>(scoreState, "CODE_HomeName");
        m_score_ourTeamShadowLabel = GameObjectUtils.GetChildComponent<UILabel>(scoreState, "CODE_HomeNameShadow");
        m_score_theirTeamLabel = GameObjectUtils.GetChildComponent<UILabel>(scoreState, "CODE_AwayName");
        m_score_theirTeamShadowLabel = GameObjectUtils.GetChildComponent<UILabel>(scoreState, "CODE_AwayNameShadow");
        m_score_ourTeamScoreLabel = GameObjectUtils.GetChildComponent<UILabel>(scoreState, "CODE_HomeScore");
        m_score_theirTeamScoreLabel = GameObjectUtils.GetChildComponent<UILabel>(scoreState, "CODE_AwayScore");

        Transform timeState = m_state.GetStateObject("TimeUpdate").transform;
        m_time_ourTeamLabel = GameObjectUtils.GetChildComponent<UILabel>(timeState, "CODE_HomeName");
        m_time_ourTeamShadowLabel = GameObjectUtils.GetChildComponent<UILabel>(timeState, "CODE_HomeNameShadow");
        m_time_theirTeamLabel = GameObjectUtils.GetChildComponent<UILabel>(timeState, "CODE_AwayName");
        m_time_theirTeamShadowLabel = GameObjectUtils.GetChildComponent<UILabel>(timeState, "CODE_AwayNameShadow");
        m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(timeState, "CODE_TimeLabel");

        // These score labels come from the TimeUpdate layout; the ScoreUpdate layout has its own.
        m_time_ourTeamScoreLabel = GameObjectUtils.GetChildComponent<UILabel>(timeState, "CODE_HomeScore");
        m_time_theirTeamScoreLabel = GameObjectUtils.GetChildComponent<UILabel>(timeState, "CODE_AwayScore");
    }

    private void Start()
    {
        // Children start hidden; the coroutine enables them only once a notification is ready to
        // display.
        GameObjectUtils.EnableChildren(base.transform, false, false);
    }

    /// <summary>
    /// A screen transition hides any visible notification and clears the flag, which ends a running
    /// coroutine's final press-wait loop.
    /// </summary>
    private void OnTransitionToScreenStarted() {
        GameObjectUtils.EnableChildren(base.transform, false, false);
        m_showing = false;
    }

    public void Show(string msg)
    {
        // The label writes are deferred to this callback, so they happen after the wait, at the
        // same moment the Message state is selected.
        Action formatNotificationCallback = delegate
        {
            this.m_state.SetState("Message");
            this.m_messageLabel.text = msg;
            this.m_messageShadowLabel.text = msg;
        };

        // Coroutines cannot start on an object that is inactive in the hierarchy, so calls made
        // then are dropped rather than queued.
        if (base.gameObject.activeInHierarchy)
        {
            base.StartCoroutine(this.ShowWhenAppropriate(formatNotificationCallback));
        }
    }

    public void ShowScores(string ourTeamname, string theirTeamName, int ourTeamScore, int theirTeamScore)
    {
        Action formatNotificationCallback = delegate
        {
            this.m_state.SetState("ScoreUpdate");
            this.m_score_ourTeamLabel.text = ourTeamname;
            this.m_score_ourTeamShadowLabel.text = ourTeamname;
            this.m_score_theirTeamLabel.text = theirTeamName;
            this.m_score_theirTeamShadowLabel.text = theirTeamName;

            // Concatenating with an empty string turns the int scores into text.
            this.m_score_ourTeamScoreLabel.text = string.Empty + ourTeamScore;
            this.m_score_theirTeamScoreLabel.text = string.Empty + theirTeamScore;
        };

        if (base.gameObject.activeInHierarchy)
        {
            base.StartCoroutine(this.ShowWhenAppropriate(formatNotificationCallback));
        }
    }

    public void ShowTimeRemaining(string ourTeamname, string theirTeamName, int ourTeamScore, int theirTeamScore, int secondsRemaining)
    {
        Action formatNotificationCallback = delegate
        {
            this.m_state.SetState("TimeUpdate");
            this.m_time_ourTeamLabel.text = ourTeamname;
            this.m_time_ourTeamShadowLabel.text = ourTeamname;
            this.m_time_theirTeamLabel.text = theirTeamName;
            this.m_time_theirTeamShadowLabel.text = theirTeamName;
            this.m_time_ourTeamScoreLabel.text = string.Empty + ourTeamScore;
            this.m_time_theirTeamScoreLabel.text = string.Empty + theirTeamScore;
            // The time label is blanked here; Update fills it every frame while the notification
            // is showing.
            this.m_timeLabel.text = string.Empty;
        };

        if (base.gameObject.activeInHierarchy)
        {
            base.StartCoroutine(this.ShowWhenAppropriate(formatNotificationCallback));
        }
    }

    /// <summary>
    /// Going into the background hides the notification and plays the out animation.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Hide();
        }
    }

    private void Hide()
    {
        // The hide is broadcast only while a show is announced, and the flag is then cleared, so
        // repeated Hide calls broadcast it once; the out animation plays on every call.
        if (this.m_showing)
        {
            this.m_screen.BroadcastMessage("OnNotificationHide");
        }

        this.m_showing = false;
        Debug.Log(m_outAnimation, m_animation);
        this.m_animation.Play(this.m_outAnimation);
    }

    private IEnumerator ShowWhenAppropriate(Action formatNotificationCallback)
    {
        // The show is broadcast when the notification is queued, at least three seconds before it
        // appears.
        this.m_screen.BroadcastMessage("OnNotificationShow");
        this.m_showing = true;
        yield return new WaitForSeconds(3f);

        // Waits until a full second passes with the left mouse button up, and every frame the
        // button is held restarts that second. For example, a drag ending at 4.5 s delays display
        // until about 5.5 s.
        float lastInputTime = Time.time;
        while (Time.time < (lastInputTime + 1f))
        {
            yield return 0;

            if (Input.GetMouseButton(0))
            {
                lastInputTime = Time.time;
            }
        }

        // If Hide ran during the wait, for example on an application pause, the show is broadcast
        // again so the later hide has a matching show.
        if (!this.m_showing)
        {
            this.m_screen.BroadcastMessage("OnNotificationShow");
            this.m_showing = true;
        }

        formatNotificationCallback();

        // The labels are filled before the children are enabled, so stale text from an earlier
        // notification is not shown.
        GameObjectUtils.EnableChildren(base.transform, true, false);
        this.m_animation.Play(this.m_inAnimation);
        while (this.m_animation.isPlaying)
        {
            yield return 0;
        }

        // A one-second pause after the in animation passes before presses are checked.
        yield return new WaitForSeconds(1f);
        // Polls every frame: a left button press hides the notification, and the loop also ends
        // when a pause or a transition clears m_showing.
        while (this.m_showing)
        {
            if (Input.GetMouseButton(0))
            {
                Hide();
            }

            yield return 0;
        }
    }

    private void Update()
    {
        if (m_showing && m_timeLabel.gameObject.activeInHierarchy)
        {
            // The remaining time is truncated to whole seconds, e.g. 59.8 shows as 59; zero or
            // less shows the finished text.
            int secondsRemaining = (int)PlayerData.GetRegionEventData().GetTimeRemaining();
            if (secondsRemaining <= 0)
            {
                m_timeLabel.text = Localization.Get("TEXT_Finished");
            }
            else
            {
                m_timeLabel.text = TimeString.FormatSecondsAsTime(secondsRemaining);
            }
        }
    }
}
