using System.Collections.Generic;
using UnityEngine;

// The "LeaderboardRegions" screen: the leaderboards one level below the current one (countries,
// regions or cities), one row each copied from the "RegionItem" template with name, rank and score,
// the player's own marked. Clicking a row goes a level further down where there is one, else shows
// that leaderboard's players; a row's players button always shows its players.
public class RegionLeaderboardScreen : MonoBehaviour
{
	private GameObject m_template;
	private List<GameObject> m_rows = new List<GameObject>();
	private GetChildLeaderboardsLogic.ChildLeaderboard[] m_children = new GetChildLeaderboardsLogic.ChildLeaderboard[0];
	private LeaderboardMetadata m_meta;

	// The boards can arrive before the screen has first been shown, so the template is looked up here.
	public void SetLeaderboard(GetChildLeaderboardsLogic logic, LeaderboardMetadata meta)
	{
		if (m_template == null)
		{
			m_template = GameObjectUtils.FindChildGameObject(transform, "RegionItem");
			if (m_template != null)
			{
				m_template.SetActive(false);
			}
		}
		m_meta = meta;
		m_children = logic.HasSucceded() ? logic.GetChildren() : new GetChildLeaderboardsLogic.ChildLeaderboard[0];
		List<string> own = new List<string>();
		foreach (eLeaderboardLevel level in System.Enum.GetValues(typeof(eLeaderboardLevel)))
		{
			own.Add(PlayerData.GetRegionData().GetLeaderboardID(level));
		}
		bool hasChildren = LeaderboardMapScreen.Instance().HasChildRegion();
		while (m_rows.Count < m_children.Length && m_template != null)
		{
			GameObject row = GameObjectUtils.InstanitateUnderParent(m_template.transform.parent, m_template);
			row.name = m_rows.Count.ToString();
			foreach (UIButtonMessage button in row.GetComponentsInChildren<UIButtonMessage>(true))
			{
				button.target = gameObject;
			}
			m_rows.Add(row);
		}
		for (int i = 0; i < m_rows.Count; i++)
		{
			bool shown = i < m_children.Length;
			m_rows[i].SetActive(shown);
			if (shown)
			{
				GetChildLeaderboardsLogic.ChildLeaderboard child = m_children[i];
				Transform row = m_rows[i].transform;
				SetLabel(row, "CODE_NameLabel", child.m_meta.m_name);
				// Ranks count from zero and are shown from one.
				SetLabel(row, "CODE_Rank", child.m_rank >= 0 ? "#" + (child.m_rank + 1) : string.Empty);
				SetLabel(row, "CODE_Points", NGUIUtils.GetNiceNumber(child.m_score));
				SetActive(row, "CODE_PlayerMarker", own.Contains(child.m_id));
				SetActive(row, "CODE_ChildArrow", hasChildren);
			}
		}
		SRUIGrid grid = m_template != null ? m_template.transform.parent.GetComponent<SRUIGrid>() : null;
		if (grid != null)
		{
			grid.Reposition();
		}
	}

	private void OnRegionClicked(GameObject button)
	{
		GetChildLeaderboardsLogic.ChildLeaderboard child = FindChild(button);
		if (child == null)
		{
			return;
		}
		if (LeaderboardMapScreen.Instance().HasChildRegion())
		{
			LeaderboardMapScreen.Instance().ShowChildRegion(child.m_id, child.m_meta);
		}
		else
		{
			LeaderboardMapScreen.Instance().ShowChildPlayers(child.m_id, child.m_meta);
		}
	}

	private void OnRegionPlayersClicked(GameObject button)
	{
		GetChildLeaderboardsLogic.ChildLeaderboard child = FindChild(button);
		if (child != null)
		{
			LeaderboardMapScreen.Instance().ShowChildPlayers(child.m_id, child.m_meta);
		}
	}

	// The players of the leaderboard whose children are listed.
	private void OnPlayersClicked()
	{
		LeaderboardMapScreen.Instance().ShowCurrentPlayers(m_meta);
	}

	private void OnBackButton()
	{
		if (LeaderboardMapScreen.Instance().HasParentRegion())
		{
			LeaderboardMapScreen.Instance().ShowParentRegion();
		}
		else
		{
			OnPlayersClicked();
		}
	}

	// The child shown by the row the button is in.
	private GetChildLeaderboardsLogic.ChildLeaderboard FindChild(GameObject button)
	{
		for (Transform t = button != null ? button.transform : null; t != null; t = t.parent)
		{
			int index = m_rows.IndexOf(t.gameObject);
			if (index >= 0)
			{
				return index < m_children.Length ? m_children[index] : null;
			}
		}
		return null;
	}

	private static void SetLabel(Transform row, string labelName, string text)
	{
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(row, labelName);
		if (label != null)
		{
			label.text = text;
		}
	}

	private static void SetActive(Transform row, string childName, bool active)
	{
		GameObject child = GameObjectUtils.FindChildGameObject(row, childName);
		if (child != null)
		{
			child.SetActive(active);
		}
	}
}
