/*
 * Compares fresh leaderboard ranks and event team scores with a saved per-player snapshot and
 * shows a short message about one change. CheckMessages skips during tutorials, away from the
 * ViewBase screen, or while another notification shows. Otherwise Stats.PullFromGame fetches the
 * data, possibly asynchronously, and calls CheckDeltas, which tries event lead changes, then
 * leaderboard moves, then event score gaps, stopping at the first that shows something. The
 * snapshot is then replaced and stored in PlayerPrefs as JSON under the player ID, and is reloaded
 * when that ID changes. Show allows one message per 300 seconds before starting the delayed
 * display coroutine.
 */
using System.Collections;
using System;
using UnityEngine;

internal class GeneralUpdateWidget : MonoBehaviour
{
    private Animation m_animation;
    private UILabel m_label;
    private bool m_showing;
    /// <summary>
    /// Starts far enough in the past that the first Show passes the 300-second limit at once.
    /// </summary>
    private float m_lastMessageTime = -1000f;
    public string m_inAnimation = string.Empty;
    public string m_outAnimation = string.Empty;
    /// <summary>
    /// Player whose snapshot is loaded; a change of player ID triggers LoadFromPrefs.
    /// </summary>
    private string m_currentPlayer;
    /// <summary>
    /// Last known ranks and team scores, compared with each new pull and saved after it.
    /// </summary>
    private Stats m_stats;
    /// <summary>
    /// Set by OnNotificationShow and OnNotificationHide messages broadcast through the parent
    /// screen, including this widget's own, so CheckMessages waits while any notification is up.
    /// </summary>
    private bool m_notificationShowing;
    /// <summary>
    /// Starts at -1, so the event-score message stays suppressed until about 1199 seconds after
    /// startup; e.g. at 600 s the gap is 601, which is under 1200.
    /// </summary>
    private float m_lastEventScoreMessageTime = -1f;

    private void Awake()
    {
        m_animation = GameObjectUtils.GetComponentInChildren<Animation>(base.gameObject, true);
        m_label = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_MessageLabel");
        GameObjectUtils.EnableChildren(base.transform, false, false);
    }

    private void OnTransitionToScreenStarted()
    {
        GameObjectUtils.EnableChildren(base.transform, false, false);
        this.m_showing = false;
        this.m_notificationShowing = false;
        // Reloads the snapshot only when a non-empty player ID differs from the loaded one, so one
        // player's snapshot is not compared against another player's data.
        if (!string.IsNullOrEmpty(PlayerData.GetPlayerID()) && PlayerData.GetPlayerID() != m_currentPlayer)
        {
            m_currentPlayer = PlayerData.GetPlayerID();
            LoadFromPrefs();
        }
    }

    private void OnTransitionToScreenFinished()
    {
        // During a tutorial lesson the whole widget is deactivated rather than just skipped.
        if (TutorialController.Instance().IsInLesson())
        {
            base.gameObject.SetActive(false);
            return;
        }

        if (string.IsNullOrEmpty(PlayerData.GetPlayerID()))
        {
            return;
        }

        // When the player has changed, this transition only loads that player's snapshot; checking
        // runs on a later transition or on resume.
        if (PlayerData.GetPlayerID() != m_currentPlayer)
        {
            m_currentPlayer = PlayerData.GetPlayerID();
            LoadFromPrefs();
        }
        else
        {
            CheckMessages();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Pausing hides any message and saves the snapshot; resuming runs a new check.
            Hide();
            SaveToPrefs();
        }
        else
        {
            CheckMessages();
        }
    }

    private void OnApplicationQuit()
    {
        SaveToPrefs();
    }

    private void LoadFromPrefs()
    {
        // A fresh Stats with every value at -1 is the baseline whenever there is no player or no
        // saved entry.
        this.m_stats = new Stats();
        if (string.IsNullOrEmpty(m_currentPlayer))
        {
            return;
        }

        if (!PlayerPrefs.HasKey(m_currentPlayer + "_current_message_stats"))
        {
            return;
        }

        string jsonString = PlayerPrefs.GetString(m_currentPlayer + "_current_message_stats");
        HashTableReader reader = new HashTableReader(jsonString);
        // Serialise with a reader fills the fields from the stored JSON; SaveToPrefs uses the same
        // method with a writer.
        m_stats.Serialise(reader);
    }

    private void SaveToPrefs()
    {
        if (string.IsNullOrEmpty(m_currentPlayer))
        {
            return;
        }

        HashTableWriter writer = new HashTableWriter();
        m_stats.Serialise(writer);

        PlayerPrefs.SetString(m_currentPlayer + "_current_message_stats", MiniJSON.JsonEncode(writer.GetHashtable()));
    }

    private IEnumerator Test()
    {
        while (true)
        {
            Show("Test");

            while (this.m_showing)
            {
                yield return 0;
            }
        }
    }

    private void CheckMessages()
    {
        // Skips while this widget's message is visible, during a tutorial, away from the ViewBase
        // screen, or while another notification is up.
        if (this.m_showing && base.gameObject.activeInHierarchy)
        {
            return;
        }

        if (TutorialController.Instance().IsInLesson())
        {
            return;
        }

        if (!FEScreenManager.Instance().IsAtScreen("ViewBase"))
        {
            return;
        }

        if (this.m_notificationShowing)
        {
            return; // Message already active
        }

        Stats newStats = new Stats();
        // PullFromGame may finish later, after a leaderboard fetch; CheckDeltas then receives the
        // filled Stats.
        newStats.PullFromGame(new Stats.DataReadyDelegate(CheckDeltas));
    }

    private void CheckDeltas(Stats newStats)
    {
        // At most one check fires per pull: lead changes take priority over leaderboard moves,
        // which take priority over score gaps.
        if (!CheckEventsChanges(newStats))
        {
            if (!CheckLeaderboards(newStats))
            {
                CheckEventScores(newStats);
            }
        }

        // The snapshot advances even if Show dropped the message or no check fired, so a change
        // already seen is not reported again on a later pull.
        this.m_stats = newStats;
        SaveToPrefs();
    }

    private bool CheckEventsChanges(Stats newStats)
    {
        if (!GameParams.Instance().m_generalMessages.m_enableEventUpdateMessages)
        {
            return false;
        }

        RegionEventData regionEvent = PlayerData.GetRegionEventData();
        if (!regionEvent.IsInEvent() || regionEvent.IsEventFinished())
        {
            return false;
        }
        RegionEventMetaData metaData = regionEvent.GetMetaData();

        int ourTeamIndex = regionEvent.GetTeamIndex();
        // The other team is whichever of the two indices ours is not; e.g. ours 1 gives theirs 0.
        int theirTeamIndex = (regionEvent.GetTeamIndex() == 0) ? 1 : 0;

        // Leading means strictly ahead; ties and the -1 baseline count as not leading. So a first
        // pull with ours at 10 and theirs at 5 reports taking the lead.
        bool lastInLead = m_stats.m_eventTeamScores[ourTeamIndex] > m_stats.m_eventTeamScores[theirTeamIndex];
        bool currentInLead = newStats.m_eventTeamScores[ourTeamIndex] > newStats.m_eventTeamScores[theirTeamIndex];

        if (lastInLead && !currentInLead)
        {
            Show(Localization.Get("TEXT_Event_Msg_Been_Overtaken", metaData.GetTeamName(theirTeamIndex)));
            return true;
        }
        else if (!lastInLead && currentInLead)
        {
            Show(Localization.Get("TEXT_Event_Msg_Taken_The_lead", metaData.GetTeamName(theirTeamIndex)));
            return true;
        }

        return false;
    }

    private bool CheckEventScores(Stats newStats)
    {
        if (!GameParams.Instance().m_generalMessages.m_enableEventUpdateMessages)
        {
            return false;
        }

        RegionEventData regionEvent = PlayerData.GetRegionEventData();
        if (!regionEvent.IsInEvent() || regionEvent.IsEventFinished())
        {
            return false;
        }

        // Allows at most one losing-by message per 1200 seconds, on top of Show's own 300-second
        // limit.
        if ((Time.realtimeSinceStartup - m_lastEventScoreMessageTime) < 1200f)
        {
            return false;
        }

        RegionEventMetaData metaData = regionEvent.GetMetaData();

        int ourTeamIndex = regionEvent.GetTeamIndex();
        int theirTeamIndex = (regionEvent.GetTeamIndex() == 0) ? 1 : 0;

        int lastTheirTeamScore = m_stats.m_eventTeamScores[theirTeamIndex];
        int currentTheirTeamScore = newStats.m_eventTeamScores[theirTeamIndex];
        int ourTeamScore = newStats.m_eventTeamScores[ourTeamIndex];

        // Fires only when the other team is ahead and has gained since the snapshot; e.g. theirs
        // going from 80 to 95 against our 90 reports losing by 5.
        if (currentTheirTeamScore > ourTeamScore && currentTheirTeamScore > lastTheirTeamScore)
        {
            m_lastEventScoreMessageTime = Time.realtimeSinceStartup;
            Show(Localization.Get("TEXT_Event_Msg_Losing_By", metaData.GetTeamName(theirTeamIndex), (currentTheirTeamScore - ourTeamScore)));
            return true;
        }

        return false;
    }

    private bool CheckLeaderboards(Stats newStats)
    {
        GeneralMessageParams messageParams = GameParams.Instance().m_generalMessages;
        if (!messageParams.m_enableLeaderboardUpdateMessages)
        {
            return false;
        }

        // Leaderboard messages need more than five medals. City, country and global are then
        // checked in that order, and the first hit wins.
        if (PlayerData.GetMedals() > 5)
        {
            if (this.CheckLeaderboard(newStats, eLeaderboardLevel.CITY, messageParams.m_cityRankFall, messageParams.m_cityRankJump))
            {
                return true;
            }
            if (this.CheckLeaderboard(newStats, eLeaderboardLevel.COUNTRY, messageParams.m_countryRankFall, messageParams.m_countryRankJump))
            {
                return true;
            }
            if (this.CheckLeaderboard(newStats, eLeaderboardLevel.GLOBAL, messageParams.m_globalRankFall, messageParams.m_globalRankJump))
            {
                return true;
            }
        }

        return false;
    }

    private bool CheckLeaderboard(Stats newStats, eLeaderboardLevel level, int rankFall, int rankGain)
    {
        int delta = GetRankDelta(newStats, level);

        // Moves are reported by size against the thresholds; e.g. with rankFall 5, a delta of -7
        // reports a fall of 7 places and -4 reports nothing.
        if (delta <= -rankFall)
        {
            Show(Localization.Get("TEXT_Fallen_In_Leaderboard", Mathf.Abs(delta), PlayerData.GetRegionData().GetLeaderboardName(level)));
            return true;
        }
        else if (delta >= rankGain)
        {
            Show(Localization.Get("TEXT_Climbed_In_Leaderboard", Mathf.Abs(delta), PlayerData.GetRegionData().GetLeaderboardName(level)));
            return true;
        }

        return false;
    }

    private int GetRankDelta(Stats newStats, eLeaderboardLevel level)
    {
        int newRank = newStats.m_ranks[(int)level];
        if (newRank < 0)
        {
            return 0;
        }

        int oldRank = m_stats.m_ranks[(int)level];
        if (oldRank < 0)
        {
            return 0;
        }

        // A smaller rank number counts as a climb here: old 50 and new 40 give +10. A negative,
        // unknown rank on either side gives 0.
        return oldRank - newRank;
    }

    private void Show(string msg)
    {
        // Messages within 300 seconds of the last accepted one are dropped. The timestamp updates
        // even when the object is inactive and no coroutine starts.
        if ((Time.realtimeSinceStartup - this.m_lastMessageTime) < 300f)
        {
            return;
        }
        this.m_lastMessageTime = Time.realtimeSinceStartup;
        if (base.gameObject.activeInHierarchy)
        {
            base.StartCoroutine(this.ShowWhenAppropriate(msg));
        }
    }

    private void Hide()
    {
        // Broadcasts the hide on the parent screen on every call, then plays the out animation.
        FEScreen screen = GameObjectUtils.FindComponentInParents<FEScreen>(base.transform);
        screen.BroadcastMessage("OnNotificationHide");

        this.m_showing = false;
        this.m_animation.Play(this.m_outAnimation);
    }

    /// <summary>
    /// A click dismisses a visible message directly, alongside the press polling in the coroutine.
    /// </summary>
    private void OnClick()
    {
        if (this.m_showing)
        {
            Hide();
        }
    }

    private IEnumerator ShowWhenAppropriate(string message)
    {
        FEScreen screen = GameObjectUtils.FindComponentInParents<FEScreen>(base.transform);
        screen.BroadcastMessage("OnNotificationShow");
        this.m_showing = true;
        yield return new WaitForSeconds(3f);

        // Display is delayed until a full second passes without the left mouse button held; each
        // held frame restarts that second.
        float lastInputTime = Time.time;
        while (Time.time < (lastInputTime + 1f))
        {
            yield return 0;

            if (Input.GetMouseButton(0))
            {
                lastInputTime = Time.time;
            }
        }

        // Restores the show state if a pause or a transition cleared it during the wait.
        if (!this.m_showing)
        {
            screen.BroadcastMessage("OnNotificationShow");
            this.m_showing = true;
        }

        m_label.text = message;

        GameObjectUtils.EnableChildren(base.transform, true, false);
        this.m_animation.Play(this.m_inAnimation);
        while (m_animation.isPlaying)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(1f);
        while (this.m_showing)
        {
            if (Input.GetMouseButton(0))
            {
                Hide();
            }

            yield return 0;
        }
    }

    private void OnNotificationShow()
    {
        this.m_notificationShowing = true;
    }

    private void OnNotificationHide()
    {
        this.m_notificationShowing = false;
    }

    [Serializable]
    public class Stats
    {
        /// <summary>
        /// One rank slot per leaderboard level, indexed by the level's integer value; -1 means
        /// unknown.
        /// </summary>
        public int[] m_ranks = new int[4];
        /// <summary>
        /// Scores for team indices 0 and 1, left at -1 until an event leaderboard has been read.
        /// </summary>
        public int[] m_eventTeamScores = new int[2];

        public Stats()
        {
            for (int i = 0; i < 4; i++)
            {
                this.m_ranks[i] = -1;
            }

            m_eventTeamScores[0] = -1;
            m_eventTeamScores[1] = -1;
        }

        public void Serialise(HashTableSerialiser serialiser)
        {
            serialiser.Push("leaderboards");
            for (int i = 0; i < 4; i++)
            {
                // Each rank is keyed by its level's enum name under leaderboards; team scores go
                // under events.
                serialiser.Serialise(((eLeaderboardLevel)i).ToString(), ref m_ranks[i]);
            }
            serialiser.Pop();

            serialiser.Push("events");
            serialiser.Serialise("Score_Team_0", ref m_eventTeamScores[0]);
            serialiser.Serialise("Score_Team_1", ref m_eventTeamScores[1]);
            serialiser.Pop();
        }

        public void PullFromGame(DataReadyDelegate finishedCallback)
        {
            RegionEventData regionEvent = PlayerData.GetRegionEventData();
            // Team scores are fetched only during an unfinished event; otherwise they stay at -1
            // and only ranks are read.
            if (regionEvent.IsInEvent() && !regionEvent.IsEventFinished())
            {
                PlayerLeaderboardCache.Instance().GetEventLeaderboard(
                    delegate(TransactionLogic logic) {
                        // The fetch's result argument is ignored; the scores are read back from
                        // the cache once the fetch calls back.
                        OnEventLeaderboardRecieved(finishedCallback);
                    });
            }
            else
            {
                CheckLeaderboards(finishedCallback);
            }
        }

        private void OnEventLeaderboardRecieved(DataReadyDelegate finishedCallback)
        {
            PlayerLeaderboardCache cache = PlayerLeaderboardCache.Instance();
            m_eventTeamScores[0] = cache.GetRegionEventTeamScore(0);
            m_eventTeamScores[1] = cache.GetRegionEventTeamScore(1);
            CheckLeaderboards(finishedCallback);
        }

        private void CheckLeaderboards(DataReadyDelegate finishedCallback)
        {
            PlayerLeaderboardCache cache = PlayerLeaderboardCache.Instance();
            for (int i = 0; i < 4; i++)
            {
                m_ranks[i] = cache.GetRank((eLeaderboardLevel)i);
            }

            // Ranks are read from the cache directly, so the callback runs right after them with
            // this filled instance.
            finishedCallback(this);
        }

        public delegate void DataReadyDelegate(Stats stats);
    }
}
