/*
 * Cycles a banner through the player's rank on each of four leaderboard levels, driven by a timer
 * in Update. After a 5-second start delay it shows a rank for 20 seconds, hides it for 20, and
 * then moves to the next level. It retries 5 seconds later when a level has no rank.
 */
using System.Collections;
using UnityEngine;

internal class LeaderboardUpdateWidget : MonoBehaviour
{
    private UILabel m_label;
    private Animation m_animation;
    public string m_transitionInAnimation = string.Empty;
    public string m_transitionOutAnimation = string.Empty;
    private float m_nextChange = -1f;
    private bool m_showing;
    private int m_levelToShow;

    private void Awake()
    {
        this.m_animation = base.gameObject.GetComponentInChildren<Animation>();
        this.m_label = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "MessageLabel");
        this.m_nextChange = Time.time + 5f;
    }

    private void OnEnable()
    {
        this.m_showing = false;
        // Children are hidden on every enable, but the timer is not reset, so a due change happens
        // on the next Update.
        GameObjectUtils.EnableChildren(base.transform, false, true);
    }

    private void Update()
    {
        // Nothing shows for players with no medals or during a tutorial lesson.
        if (PlayerData.GetMedals() == 0)
        {
            return;
        }

        if (TutorialController.Instance().IsInLesson())
        {
            return;
        }

        if (this.m_showing)
        {
            if (Time.time > this.m_nextChange)
            {
                base.StartCoroutine(this.Hide());
                this.m_nextChange = Time.time + 20f;
                this.m_showing = false;
            }

        }
        else if (Time.time > this.m_nextChange)
        {
            if (this.SetupText())
            {
                this.Show();
                this.m_showing = true;
            }
            // Example: with a rank available at t=5 it shows until 25, hides, and the next try
            // comes at 45; without one, the next level is tried at 10.
            this.m_nextChange = Time.time + (this.m_showing ? 20f : 5f);
        }
    }

    private bool SetupText()
    {
        eLeaderboardLevel level = (eLeaderboardLevel)this.m_levelToShow;
        // The level index advances on every attempt and wraps after the fourth, so a level without
        // a rank is passed over.
        this.m_levelToShow = (this.m_levelToShow + 1) % 4;

        string id = PlayerData.GetRegionData().GetLeaderboardID(level);
        // Adding one maps the cached rank to the displayed position, e.g. 0 is shown as 1 with its
        // suffix. A negative cached rank gives 0 or less and nothing is shown.
        int rank = 1 + PlayerLeaderboardCache.Instance().GetRank(id);
        if (rank > 0)
        {
            string name = PlayerData.GetRegionData().GetLeaderboardName(level);
            this.m_label.text = rank + NGUIUtils.GetSuffixForNumber(rank) + " - " + name;
            return true;
        }
        return false;
    }

    private void Show()
    {
        GameObjectUtils.EnableChildren(base.transform, true, true);
        this.m_animation[this.m_transitionInAnimation].time = 0f;
        this.m_animation.Play(this.m_transitionInAnimation);
    }

    private IEnumerator Hide()
    {
        this.m_animation[this.m_transitionInAnimation].time = 0f;
        this.m_animation.Play(this.m_transitionOutAnimation);
        while (this.m_animation.isPlaying)
        {
            yield return 0;
        }
        GameObjectUtils.EnableChildren(base.transform, false, true);
    }

    private void OnClick()
    {
    }
}
