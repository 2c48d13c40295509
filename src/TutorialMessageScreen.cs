/*
 * Shows a tutorial message in one of four corner panels, optionally with a pointing arrow, and
 * pops the "TutorialOverlay" screen once the message is dismissed or times out. Init resets the
 * state and chooses which input regions outside this screen stay live. Update then runs two
 * countdowns in unscaled real time, one for auto-dismissal and one for when tapping becomes able
 * to dismiss, and turns a click, single touch or Escape into an exit request. A requested exit
 * only goes through while the overlay is on the stack and no game state switch is under way, so
 * Update retries it each frame until it succeeds.
 */
using UnityEngine;

public class TutorialMessageScreen : MonoBehaviour
{
    /// <summary>
    /// -1 means no talk sound has been started yet, so OnAnimationEvent skips asking whether a
    /// source is still playing.
    /// </summary>
    private int m_lastAudioSource = -1;
    public string[] m_randomAudioClipIDs;

    /// <summary>
    /// The cast alignment value indexes both this array and m_labels, in the TopLeft, TopRight,
    /// BottomLeft, BottomRight order filled in Awake.
    /// </summary>
    private GameObject[] m_cornerObjects = new GameObject[4];
    private UILabel[] m_labels = new UILabel[4];
    private GameObject m_closeButton;
    private GameObject m_arrowObject;

    /// <summary>
    /// Seconds left before a tap may dismiss the message; while this is above zero, taps are
    /// ignored.
    /// </summary>
    private float m_timeBeforeSkipAllowed = 0f;
    /// <summary>
    /// Seconds left before the message closes by itself; zero or less turns auto-dismissal off.
    /// </summary>
    private float m_autoSkipTime = 0f;
    private bool m_exitRequested = false;
    /// <summary>
    /// Set only after PopScreen has actually been called, so Update stops retrying Exit while
    /// m_exitRequested stays true.
    /// </summary>
    private bool m_isExiting = false;
    private TutorialArrow m_tutorialArrow = null;
    private FEScreen m_screen;
    private bool m_reminderMode = false;
    /// <summary>
    /// When non-empty, taps never dismiss the message and IsPersistant reports true while the
    /// object is active.
    /// </summary>
    private string m_persistWhileAtScreen = null;

    void Awake()
    {
        m_cornerObjects[0] = GameObjectUtils.FindChildGameObject(transform, "TopLeft");
        m_cornerObjects[1] = GameObjectUtils.FindChildGameObject(transform, "TopRight");
        m_cornerObjects[2] = GameObjectUtils.FindChildGameObject(transform, "BottomLeft");
        m_cornerObjects[3] = GameObjectUtils.FindChildGameObject(transform, "BottomRight");
        m_closeButton = GameObjectUtils.FindChildGameObject(transform, "Button");
        m_arrowObject = GameObjectUtils.FindChildGameObject(transform, "TutorialArrow");

        m_screen = gameObject.GetComponent<FEScreen>();

        m_labels[0] = GameObjectUtils.GetComponentInChildren<UILabel>(m_cornerObjects[0], true);
        m_labels[1] = GameObjectUtils.GetComponentInChildren<UILabel>(m_cornerObjects[1], true);
        m_labels[2] = GameObjectUtils.GetComponentInChildren<UILabel>(m_cornerObjects[2], true);
        m_labels[3] = GameObjectUtils.GetComponentInChildren<UILabel>(m_cornerObjects[3], true);

        // Everything starts hidden until Init picks a panel.
        HideAll();
    }

    public void Init(string message, float time, float autoSkipTime, TutorialMessage.eAlign align, TutorialArrow arrow, bool isReminder, string persistWhileAtScreen = null)
    {
        // Clearing first means a reused screen never shows the previous message's panel next to
        // the new one.
        HideAll();

        // An empty or null message leaves every corner panel hidden, so only the arrow, if any, is
        // shown.
        if (!string.IsNullOrEmpty(message))
        {
            m_labels[(int)align].text = message;
            m_cornerObjects[(int)align].SetActive(true);
        }

        m_reminderMode = isReminder;

        m_timeBeforeSkipAllowed = time;
        m_autoSkipTime = autoSkipTime;

        m_persistWhileAtScreen = persistWhileAtScreen;

        m_exitRequested = false;
        m_isExiting = false;

        // Reminder messages get no close button.
        m_closeButton.SetActive(!m_reminderMode);

        m_tutorialArrow = arrow;
        if (null != m_tutorialArrow)
        {
            m_tutorialArrow.SetupArrow(m_arrowObject, GetComponent<FEScreen>().GetCamera());
        }

        // Reminders copy the receivers of the screen that is current when Init runs and add one
        // more entry rooted at that screen with its camera, so it keeps taking input underneath;
        // e.g. two existing receivers give an array of three, with index 2 covering that screen.
        if (m_reminderMode)
        {
            FEScreen previousScreen = FEScreenManager.Instance().GetCurrentScreen();
            m_screen.m_externalInputReceivers = new FEScreen.ExternalInputReceiver[previousScreen.m_externalInputReceivers.Length + 1];
            for (int i = 0; i < previousScreen.m_externalInputReceivers.Length; ++i)
            {
                m_screen.m_externalInputReceivers[i] = previousScreen.m_externalInputReceivers[i];
            }
            m_screen.m_externalInputReceivers[previousScreen.m_externalInputReceivers.Length] = new FEScreen.ExternalInputReceiver();
            m_screen.m_externalInputReceivers[previousScreen.m_externalInputReceivers.Length].m_roots = new Transform[1];
            m_screen.m_externalInputReceivers[previousScreen.m_externalInputReceivers.Length].m_roots[0] = previousScreen.transform;
            m_screen.m_externalInputReceivers[previousScreen.m_externalInputReceivers.Length].m_camera = previousScreen.GetCamera();
        }
        else
        {
            // Non-reminder messages let no input through to other screens.
            m_screen.m_externalInputReceivers = new FEScreen.ExternalInputReceiver[0];
        }
    }

    public void CloseScreen()
    {
        m_exitRequested = true;
        // An inactive object gets no Update to act on the flag, so the exit is tried at once.
        if (!gameObject.activeSelf)
        {
            Exit();
        }
    }

    public bool IsPersistant()
    {
        return gameObject.activeSelf && !string.IsNullOrEmpty(m_persistWhileAtScreen);
    }

    private void OnTransitionAwayFromScreenFinished()
    {
        // HideAll also clears m_isExiting, so a later Init starts from a hidden, non-exiting
        // state.
        HideAll();
    }

    private void HideAll()
    {
        foreach (GameObject obj in m_cornerObjects)
        {
            obj.SetActive(false);
        }

        m_arrowObject.SetActive(false);
        m_isExiting = false;
    }

    private float m_timeAtLastFrame = 0f;

    void OnEnable()
    {
        // Resetting here keeps the first delta after re-enabling from counting the time spent
        // disabled.
        m_timeAtLastFrame = Time.realtimeSinceStartup;
    }

    void Update()
    {
        // Retried every frame until Exit manages to pop the overlay.
        if (m_exitRequested && !m_isExiting)
        {
            Exit();
        }

        float currentTime = Time.realtimeSinceStartup;
        float timeDelta = currentTime - m_timeAtLastFrame;
        m_timeAtLastFrame = currentTime;

        if (m_autoSkipTime > 0f)
        {
            m_autoSkipTime -= timeDelta;
            if (m_autoSkipTime <= 0f)
            {
                Exit();
                // Returning skips the skip countdown and the tap check on the frame of the
                // automatic exit.
                return;
            }
        }

        if (m_timeBeforeSkipAllowed > 0f)
        {
            m_timeBeforeSkipAllowed -= timeDelta;
            // When the delay runs out, the close button is hidden and the input receivers are
            // replaced by a single one rooted at the arrow's target, or a null root without an
            // arrow, so only the highlighted object stays interactive.
            if (m_timeBeforeSkipAllowed <= 0f)
            {
                m_closeButton.SetActive(false);

                m_screen.m_externalInputReceivers = new FEScreen.ExternalInputReceiver[1];
                m_screen.m_externalInputReceivers[0] = new FEScreen.ExternalInputReceiver();
                m_screen.m_externalInputReceivers[0].m_roots = new Transform[1];
                m_screen.m_externalInputReceivers[0].m_roots[0] = (m_tutorialArrow != null ? m_tutorialArrow.GetTarget() : null);

                if (m_tutorialArrow != null)
                {
                    // NONE and FARMING_UI targets are hit-tested with this screen's camera, every
                    // other type with the base map camera; without an arrow the camera is left
                    // unset.
                    if (m_tutorialArrow.GetTargetType() == TutorialArrow.eType.NONE || m_tutorialArrow.GetTargetType() == TutorialArrow.eType.FARMING_UI)
                    {
                        m_screen.m_externalInputReceivers[0].m_camera = m_screen.GetCamera();
                    }
                    else
                    {
                        m_screen.m_externalInputReceivers[0].m_camera = BaseMapCamera.Instance().camera;
                    }
                }
            }
        }
        else if (string.IsNullOrEmpty(m_persistWhileAtScreen))
        {
            // Reached only once the skip delay is over and the message is not persistent; the
            // request is acted on at the top of the next Update.
            if ((Input.GetMouseButtonDown(0)) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began) || (Input.GetKeyDown(KeyCode.Escape)))
            {
                m_exitRequested = true;
            }
        }
    }

    private void Exit()
    {
        // If either check fails, nothing changes and m_isExiting stays false, so a pending
        // m_exitRequested makes Update call this again next frame.
        if (FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay") && !GameStateController.Instance().IsStateSwitchInProgress())
        {
            FEScreenManager.Instance().PopScreen("TutorialOverlay");
            m_isExiting = true;
        }
    }

    private void Close()
    {
    }

    private void OnAnimationEvent(string eventID)
    {
        if (eventID == "Talk")
        {
            // The previous talk sound must finish before a new one starts, so sounds never
            // overlap.
            if (m_lastAudioSource >= 0 && AudioManager2D.Instance().IsSourcePlaying(m_lastAudioSource))
            {
                return;
            }

            string audioEvent = null;
            // An empty clip list plays nothing; Range with ints excludes the upper bound, so every
            // index is valid.
            if (m_randomAudioClipIDs.Length > 0)
            {
                int index = UnityEngine.Random.Range(0, m_randomAudioClipIDs.Length);
                audioEvent = m_randomAudioClipIDs[index];
            }

            if (audioEvent != null)
            {
                m_lastAudioSource = AudioManager2D.Instance().CreateSource(audioEvent, null, false);
            }
        }
    }
}
