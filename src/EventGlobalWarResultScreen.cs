/*
 * Shows how a global war event ended. On opening it reads the event's reward table and cached
 * leaderboard, fills in team names, flags and scores, plays win or lose music and state, and logs
 * an analytics event. Each Next click moves one step: after a loss it exits at once. After a win
 * it shows a gem award if gems were won, then a medal award if medals were won, each step first
 * playing the "Exit" state for 0.25 s. Exiting submits ClaimRegionEventRewardsLogic with both
 * counts and moves to the EventGlobalWar screen.
 */
using UnityEngine;
using System.Collections;

public class EventGlobalWarResultScreen : MonoBehaviour
{
    private GOStateMachine m_stateMachine;

    /// <summary>
    /// Step in the Next sequence; MEDALS and DONE have no branch of their own in SetNextState and
    /// fall through to exiting.
    /// </summary>
    private enum eState
    {
        RESULT_WON,
        RESULT_LOST,
        MEDALS,
        GEMS,
        DONE
    }

    private RegionEventData m_eventData;
    private eState m_state = eState.DONE;

    private int m_medalsWon;
    private int m_gemsWon;

    private void Awake()
    {
        m_stateMachine = gameObject.GetComponent<GOStateMachine>();
    }

    private void OnTransitionToScreenStarted()
    {
        BuildingsController.Instance().ForceBuildingsToNeutral(true, true);

        m_eventData = PlayerData.GetRegionEventData();
        RegionEventMetaData eventMetaData = m_eventData.GetMetaData();
        HashTableReader resultsTable = m_eventData.GetRewards();

        PlayerLeaderboardCache cache = PlayerLeaderboardCache.Instance();

        Assert.Test(cache.GetCachedEventLeaderboard() != null, "No event leaderboard data", null);
        // The leaderboard must have been received after the event ended: GetTimeRemaining is
        // negative once the event is over, so if it ended 30 s ago the cached data may be at most
        // 30 s old.
        Assert.Test(cache.GetCachedEventLeaderboard().GetTimeSinceRecieved() <= -m_eventData.GetTimeRemaining(), "Event leaderboard data not up to date", null);

        int winningTeamIndex = 0;
        resultsTable.Serialise("winningTeam", ref winningTeamIndex);
        string resultMessage = string.Empty;
        resultsTable.Serialise("msg", ref resultMessage);

        int homeIndex = m_eventData.GetTeamIndex();
        // Two teams, indexed 0 and 1; the away team is whichever index is not the player's.
        int awayIndex = (homeIndex == 0) ? 1 : 0;

        UIDataDictionary dict = gameObject.GetComponent<UIDataDictionary>();
        dict.Set("event_name", eventMetaData.m_eventName);
        dict.Set("home_flag", eventMetaData.GetTeamFlag(homeIndex));
        dict.Set("away_flag", eventMetaData.GetTeamFlag(awayIndex));
        dict.Set("home_name", eventMetaData.GetTeamName(homeIndex));
        dict.Set("away_name", eventMetaData.GetTeamName(awayIndex));
        dict.Set("home_score", cache.GetRegionEventTeamScore(homeIndex));
        dict.Set("away_score", cache.GetRegionEventTeamScore(awayIndex));
        dict.Set("result_label", resultMessage);
        dict.UpdateWidgets();

        m_stateMachine.DisableAllStates();
        if (winningTeamIndex == m_eventData.GetTeamIndex())
        {
            MusicManager.Instance().PlayOneShot("WinMusic", "AmbientBaseMusic");
            m_stateMachine.SetState("GlobalWarWin");

            // Medal and gem counts are read from the results table only on a win; on a loss the
            // fields keep their current values.
            resultsTable.Serialise("medals", ref m_medalsWon);
            resultsTable.Serialise("gems", ref m_gemsWon);
            m_state = eState.RESULT_WON;
        }
        else
        {
            MusicManager.Instance().PlayOneShot("LoseMusic", "AmbientBaseMusic");
            m_stateMachine.SetState("GlobalWarLose");
            m_state = eState.RESULT_LOST;
        }

        var analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
        analyticsParams.Add("eventID", m_eventData.GetEventID());
        analyticsParams.Add("team", m_eventData.GetTeamIndex().ToString());
        analyticsParams.Add("won", (winningTeamIndex == m_eventData.GetTeamIndex()).ToString());
        analyticsParams.Add("points", cache.GetCachedEventLeaderboard().GetPlayerScore(PlayerData.GetPlayerID()).ToString());
        analyticsParams.Add("home_points", cache.GetRegionEventTeamScore(homeIndex).ToString());
        analyticsParams.Add("away_points", cache.GetRegionEventTeamScore(awayIndex).ToString());
        analyticsParams.Add("medals_rewarded", m_medalsWon.ToString());
        analyticsParams.Add("gems_rewarded", m_gemsWon.ToString());
        AnalyticsTracker.Instance().LogEvent("region_event_ended", analyticsParams);
    }

    private void SetString(Transform root, string labelName, string text)
    {
        UILabel label = GameObjectUtils.GetChildComponent<UILabel>(root, labelName);
        label.text = text;
    }

    private void OnNextClicked()
    {
        StartCoroutine(SetNextState());
    }

    /// <summary>
    /// Runs as a coroutine so each step can wait out the "Exit" state before showing the next one.
    /// </summary>
    private IEnumerator SetNextState()
    {
        if (m_state == eState.RESULT_LOST) // Lost
        {
            ExitScreen();
            yield break;
        }
        else if (m_state == eState.RESULT_WON)
        {
            // Gems are shown before medals; a win with both counts zero goes straight to the final
            // exit below.
            if (m_gemsWon > 0)
            {
                m_stateMachine.SetState("Exit");
                yield return new WaitForSeconds(0.25f);

                SetGemsState();
                yield break;
            }

            if (m_medalsWon > 0)
            {
                m_stateMachine.SetState("Exit");
                yield return new WaitForSeconds(0.25f);

                SetMedalsState();
                yield break;
            }
        }
        else if (m_state == eState.GEMS)
        {
            if (m_medalsWon > 0)
            {
                m_stateMachine.SetState("Exit");
                yield return new WaitForSeconds(0.25f);

                SetMedalsState();
                yield break;
            }
        }

        // Reached from GEMS with no medals, from MEDALS, or from a win with no rewards.
        m_stateMachine.SetState("Exit");
        yield return new WaitForSeconds(0.25f);
        ExitScreen();
        yield break;

    }

    private void SetMedalsState()
    {
        m_stateMachine.SetState("MedalAward");
        m_state = eState.MEDALS;

        UILabel numMedalsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NumMedalsAwardedLabel");
        numMedalsLabel.text = m_medalsWon.ToString();
    }

    private void SetGemsState()
    {
        m_stateMachine.SetState("GemAward");
        m_state = eState.GEMS;

        UILabel gemsAwardedLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NumGemsAwardedLabel");
        gemsAwardedLabel.text = m_gemsWon.ToString();
    }

    private void ExitScreen()
    {
        // Submitted with a null callback, and the screen transition follows straight after.
        ClaimRegionEventRewardsLogic logic = new ClaimRegionEventRewardsLogic(m_medalsWon, m_gemsWon);
        logic.Submit(null);

        FEScreenManager.Instance().TransitionToNewScreen("EventGlobalWar", true);
    }
}
