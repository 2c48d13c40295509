// Stand-in for the user's taps on the achievements (`achievements`): at the home base the achievements button, then the
// claim button of each row that offers one, the unlock screen's next button after each claim, and the list's back button.
using System.Linq;
using UnityEngine;

/// <summary>
/// Added by FromArgs on its own GameObject; from then on Update makes at most one tap per frame,
/// and only on a frame when the game is idle at the home base.
/// </summary>
public class AchievementTap : MonoBehaviour
{
	public static void FromArgs(string[] args)
	{
		// The flag may sit anywhere in the arguments; without it no component is made and nothing
		// here runs.
		if (System.Array.IndexOf(args, "achievements") >= 0)
		{
			new GameObject("AchievementTap").AddComponent<AchievementTap>();
		}
	}

	private void Update()
	{
		GameStateController game = GameStateController.Instance();
		FEScreenManager screens = FEScreenManager.Instance();
		// A tap is held back while a state switch, a screen transition, a server transaction or a
		// tutorial lesson is under way, so each tap waits until the result of the one before has
		// settled.
		if (game == null || game.GetTargetState() != GameStateController.eState.LocalBase || game.IsStateSwitchInProgress() || screens.IsTransitioning()
			|| ServerTransactionController.Instance().IsBusy() || TutorialController.Instance().IsInLesson())
		{
			return;
		}
		if (screens.IsAtScreen("ViewBase"))
		{
			Send(screens, "ViewBase", "OnAchievementsClicked");
		}
		else if (screens.IsAtScreen("AchievementUnlock"))
		{
			Send(screens, "AchievementUnlock", "OnNextClicked");
		}
		else if (screens.IsAtScreen("AchievementsScreen"))
		{
			Transform list = screens.FindScreen("AchievementsScreen").transform.Find("List");
			// Every frame the list is on top and idle, each shown row is logged again, so the
			// whole list reappears in the log after each claim.
			foreach (Transform row in list)
			{
				if (row.gameObject.activeSelf)
				{
					Debug.Log("AchievementTap: " + Label(row, "CODE_AchievementNameLabel") + " " + Label(row, "CODE_ProgressLabel") + ", " + State(row, "ClaimStates")
						+ ", reward " + Label(row, "CODE_RewardCount") + (row.Find("MedalsIcon").gameObject.activeSelf ? " medals" : " gems"));
				}
			}
			// Rows are picked in child order; a row whose ClaimStates shows InProgress or Complete
			// is passed over, as is any inactive row.
			Transform claim = list.Cast<Transform>().FirstOrDefault(row => row.gameObject.activeSelf && State(row, "ClaimStates") == "Claim");
			if (claim != null)
			{
				Debug.Log("AchievementTap: OnClaimClicked on " + Label(claim, "CODE_AchievementNameLabel") + "; gems " + PlayerData.GetResourceInventory().GetGems() + ", medals " + PlayerData.GetMedals());
				// The next tap waits for the server transaction this starts, if any, to finish
				// before the guard lets a frame through again.
				claim.SendMessage("OnClaimClicked");
			}
			else
			{
				// No row is left to claim, so the run ends: the final totals are logged, the list
				// is left, the component removes itself and the player quits.
				Debug.Log("AchievementTap: done; gems " + PlayerData.GetResourceInventory().GetGems() + ", medals " + PlayerData.GetMedals() + ", claimed "
					+ screens.FindScreen("AchievementsScreen").transform.Find("CODE_AchievementCount").GetComponent<UILabel>().text);
				screens.FindScreen("AchievementsScreen").transform.Find("BackButton").SendMessage("OnClick");
				Destroy(this);
				Application.Quit();
			}
		}
	}

	private static void Send(FEScreenManager screens, string screen, string message)
	{
		Debug.Log("AchievementTap: " + screen + ":" + message);
		screens.FindScreen(screen).SendMessage(message);
	}

	private static string Label(Transform row, string name)
	{
		// The row must have a child at that name carrying a UILabel, or this throws.
		return row.Find(name).GetComponent<UILabel>().text;
	}

	// The shown child of a SimpleStateMachine.
	private static string State(Transform row, string name)
	{
		// For example, with Claim inactive and InProgress active this returns "InProgress"; with
		// no child active, the empty string never equals "Claim".
		Transform shown = row.Find(name).Cast<Transform>().FirstOrDefault(child => child.gameObject.activeSelf);
		return shown != null ? shown.name : string.Empty;
	}
}
