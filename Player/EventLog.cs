// The start's log of region events and the server's messages: what the war's screens and the message dialog show as they
// come up (the figures set by key, the standings' rows, the result's state and awards, what the player holds), and the
// notice the base's update widget shows.
using UnityEngine;

public class EventLog : MonoBehaviour
{
	/// <summary>
	/// This is the text last logged; a screen is logged only when its text differs, so a screen
	/// staying up logs once, and again only if its labels change.
	/// </summary>
	private string m_last = string.Empty;

	private void LateUpdate()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		// Frames in a transition are skipped and leave m_last as it was.
		if (screens == null || screens.IsTransitioning() || screens.GetCurrentScreen() == null)
		{
			return;
		}
		string shown = Shown(screens.GetCurrentScreen().transform);
		if (shown != null && shown != m_last)
		{
			Debug.Log(shown);
		}
		// A screen with nothing to log resets m_last to empty, so coming back to a screen with
		// unchanged text logs it again.
		m_last = shown ?? string.Empty;
	}

	private static string Shown(Transform screen)
	{
		switch (screen.name)
		{
		case "EventGlobalWarStart":
			return "Event: a new war: " + Figures(screen, "event_name", "home_name", "away_name", "time_left");
		case "EventGlobalWar":
			string rows = string.Empty;
			foreach (Transform row in screen.Find("List"))
			{
				if (row.gameObject.activeSelf)
				{
					// Each row logs its rank, name and points, its side (home when
					// CODE_HomeBackground is shown, away otherwise) and the name of its shown
					// state.
					rows += "; " + Label(row, "CODE_Rank") + " " + Label(row, "CODE_NameLabel") + " " + Label(row, "CODE_Points") + " points, " + (row.Find("CODE_HomeBackground").gameObject.activeSelf ? "home" : "away") + " " + Active(row.Find("CODE_State"));
				}
			}
			return "Event: standings: " + Figures(screen, "event_name", "home_name", "home_score", "away_name", "away_score") + rows + "; " + PlayerData.GetPlayerID() + " holds " + PlayerData.GetMedals() + " medals, " + PlayerData.GetResourceInventory().GetGems() + " gems";
		case "EventGlobalWarResults":
			return "Event: results: " + Figures(screen, "result_label", "home_name", "home_score", "away_name", "away_score") + "; " + Active(screen.Find("States")) + ", gems " + Label(screen, "NumGemsAwardedLabel") + ", medals " + Label(screen, "NumMedalsAwardedLabel");
		case "ClientMessageDialog":
			return "Message from the server: " + Label(screen, "Title") + ": " + Label(screen, "Message");
		case "ViewBase":
			// The notice is logged only while its label is active in the hierarchy; otherwise null
			// resets m_last, as for any other screen.
			Transform notice = screen.Find("GeneralUpdate/CODE_MessageLabel");
			return notice != null && notice.gameObject.activeInHierarchy ? "Notice on the base: " + notice.GetComponent<UILabel>().text : null;
		}
		return null;
	}

	private static string Figures(Transform screen, params string[] keys)
	{
		string text = string.Empty;
		foreach (string key in keys)
		{
			// The pairs are joined with commas, so keys a and b with labels showing 1 and 2 give
			// "a 1, b 2".
			text += (text.Length > 0 ? ", " : string.Empty) + key + " " + Label(screen, "Figures/" + key);
		}
		return text;
	}

	private static string Label(Transform parent, string path)
	{
		// The path must lead to a child carrying a UILabel, or this throws.
		return parent.Find(path).GetComponent<UILabel>().text;
	}

	private static string Active(Transform states)
	{
		// Returns the first active child's name in child order, or "-" when none is active.
		foreach (Transform state in states)
		{
			if (state.gameObject.activeSelf)
			{
				return state.name;
			}
		}
		return "-";
	}
}
