using System.Collections.Generic;
using UnityEngine;

// The "EventGlobalWar" screen: the running region event's two teams with their scores and time
// left (through the UIDataDictionary, as on the result screen), and the players' standings, one
// EventGlobalWarListItem row each, copied from the row laid out in the screen. Standings come from
// the leaderboard cache and the rows follow whenever it is fetched again.
public class EventGlobalWarScreen : MonoBehaviour
{
	private EventGlobalWarListItem m_template;
	private List<EventGlobalWarListItem> m_rows = new List<EventGlobalWarListItem>();
	private GetRegionEventDataLogic m_shown;
	private int m_shownSeconds = -1;
	private bool m_asked;

	private void Awake()
	{
		m_template = GameObjectUtils.GetComponentInChildren<EventGlobalWarListItem>(gameObject, true);
		if (m_template != null)
		{
			m_template.gameObject.SetActive(false);
		}
	}

	private void OnTransitionToScreenStarted()
	{
		m_shown = null;
		m_shownSeconds = -1;
		m_asked = false;
	}

	// Standings may come after the screen has gone with its scene (a sign-in again after a failed transaction).
	private void OnStandingsReceived(TransactionLogic logic)
	{
		if (this != null)
		{
			Show(logic as GetRegionEventDataLogic);
		}
	}

	// The row of a player found immune when attacked is out of date; fresh standings are fetched.
	public void UpdatePlayer(string playerID)
	{
		PlayerLeaderboardCache.Instance().ForceGetEventData();
	}

	private void Update()
	{
		// Asked once the requests before are answered: standings sent before a claim of the rewards has arrived would
		// have them ready again.
		if (!m_asked && !ServerTransactionController.Instance().IsBusy())
		{
			m_asked = true;
			PlayerLeaderboardCache.Instance().GetEventLeaderboard(OnStandingsReceived);
		}
		GetRegionEventDataLogic latest = PlayerLeaderboardCache.Instance().GetCachedEventLeaderboard();
		if (m_shown != null && latest != null && latest != m_shown)
		{
			Show(latest);
		}
		int seconds = Mathf.Max(0, Mathf.CeilToInt(PlayerData.GetRegionEventData().GetTimeRemaining()));
		UIDataDictionary dict = GetComponent<UIDataDictionary>();
		if (seconds != m_shownSeconds && dict != null)
		{
			m_shownSeconds = seconds;
			dict.Set("time_left", TimeString.FormatSecondsAsTime(seconds));
			dict.UpdateWidgets();
		}
	}

	// The event's name and its two teams, the player's own as home (also on EventGlobalWarStart).
	public static void SetTeams(UIDataDictionary dict, RegionEventMetaData meta, int homeIndex, int awayIndex)
	{
		dict.Set("event_name", meta.m_eventName);
		dict.Set("home_flag", meta.GetTeamFlag(homeIndex));
		dict.Set("away_flag", meta.GetTeamFlag(awayIndex));
		dict.Set("home_name", meta.GetTeamName(homeIndex));
		dict.Set("away_name", meta.GetTeamName(awayIndex));
	}

	private void Show(GetRegionEventDataLogic standings)
	{
		if (standings == null)
		{
			return;
		}
		m_shown = standings;
		RegionEventData eventData = PlayerData.GetRegionEventData();
		RegionEventMetaData meta = eventData.GetMetaData();
		int homeIndex = eventData.GetTeamIndex();
		// Only two teams exist, so the away team is whichever index is not home.
		int awayIndex = homeIndex == 0 ? 1 : 0;
		UIDataDictionary dict = GetComponent<UIDataDictionary>();
		if (dict != null && meta != null)
		{
			SetTeams(dict, meta, homeIndex, awayIndex);
			dict.Set("home_score", standings.GetTeamScore(homeIndex));
			dict.Set("away_score", standings.GetTeamScore(awayIndex));
			dict.UpdateWidgets();
		}

		GetRegionEventDataLogic.PlayerEventScore[] scores = standings.GetScores() ?? new GetRegionEventDataLogic.PlayerEventScore[0];
		while (m_rows.Count < scores.Length && m_template != null)
		{
			GameObject row = GameObjectUtils.InstanitateUnderParent(m_template.transform.parent, m_template.gameObject);
			row.name = m_rows.Count.ToString();
			m_rows.Add(row.GetComponent<EventGlobalWarListItem>());
		}
		string iconUrl = meta != null ? meta.GetPointsIconImageURL() : string.Empty;
		for (int i = 0; i < m_rows.Count; i++)
		{
			bool shown = i < scores.Length;
			m_rows[i].gameObject.SetActive(shown);
			if (shown)
			{
				m_rows[i].Init(scores[i], homeIndex, meta != null && scores[i].m_team >= 0 ? meta.GetTeamFlag(scores[i].m_team) : string.Empty, iconUrl);
			}
		}
		SRUIGrid grid = m_template != null ? m_template.transform.parent.GetComponent<SRUIGrid>() : null;
		if (grid != null)
		{
			grid.Reposition();
		}
	}

	private void OnRandomAttackButton()
	{
		FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview").StartEventQuickMatchFlow();
	}

	private void OnBackButton()
	{
		FEScreenManager.Instance().PopScreen();
	}
}
