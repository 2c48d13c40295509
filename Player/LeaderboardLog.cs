// The start's log of the leaderboards and rivals the user is shown: once a list's screen is up, its board and rows as the
// rows' labels read (rank, name, medals, the player's own marked), again whenever they change.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Once the screen manager has settled on a player board, region board or rivals list, each late
/// frame reads the active rows' labels into one line and logs it only when it differs from the last
/// line logged. Board lines take their title from the map screen's name label; rival lines note the
/// won and lost counts and which buttons show. Any other screen clears the remembered line, so
/// coming back logs the list again.
/// </summary>
public class LeaderboardLog : MonoBehaviour
{
	/// <summary>
	/// The last line logged; empty after leaving these screens.
	/// </summary>
	private string m_last = string.Empty;

	private void LateUpdate()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		if (screens == null || screens.IsTransitioning() || screens.GetCurrentScreen() == null)
		{
			return;
		}
		Transform screen = screens.GetCurrentScreen().transform;
		List<string> rows = new List<string>();
		string text;
		if (screen.name == "LeaderboardPlayers" || screen.name == "LeaderboardRegions")
		{
			bool players = screen.name == "LeaderboardPlayers";
			// The players screen reads the top grid and then the scrolling grid, giving one
			// combined list; the regions screen has the single Regions grid.
			foreach (string grid in players ? new string[] { "CODE_TopGrid", "Players/CODE_PlayersGrid" } : new string[] { "Regions" })
			{
				foreach (Transform row in screen.Find(grid))
				{
					// Inactive rows are skipped, so only rows the user can see are logged.
					if (row.gameObject.activeSelf)
					{
						rows.Add(Label(row, "CODE_Rank") + " " + Label(row, "CODE_NameLabel") + " " + Label(row, players ? "CODE_Medals" : "CODE_Points")
							+ (row.Find("CODE_PlayerMarker").gameObject.activeSelf ? (players ? " (you)" : " (yours)") : string.Empty));
					}
				}
			}
			text = "Leaderboard: " + (players ? "players of " : "regions of ") + Label(screens.FindScreen("LeaderboardScreen").transform, "CODE_LeaderboardName") + ": " + string.Join(", ", rows);
		}
		else if (screen.name == "RivalsList")
		{
			foreach (Transform row in screen.Find("Rivals"))
			{
				if (row.gameObject.activeSelf)
				{
					rows.Add(Label(row, "NameLabel") + " won " + Label(row, "CODE_BattlesWon") + " lost " + Label(row, "CODE_BattlesLost")
						+ (row.Find("ImmuneButton").gameObject.activeSelf ? " immune" : " attack") + (row.Find("ReplayButton").gameObject.activeSelf ? ", replay" : string.Empty));
				}
			}
			text = "Rivals of " + PlayerData.GetPlayerID() + ": " + (rows.Count > 0 ? string.Join("; ", rows) : "none");
		}
		else
		{
			// Clearing here makes a return to the same unchanged list log again.
			m_last = string.Empty;
			return;
		}
		if (text != m_last)
		{
			m_last = text;
			Debug.Log(text);
		}
	}

	private static string Label(Transform row, string name)
	{
		return GameObjectUtils.GetChildComponent<UILabel>(row, name).text;
	}
}
