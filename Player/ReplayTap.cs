// Stand-in for the defender's tap on a replay button: `replay ATTACKER` anywhere in the command line. Once the home base is
// up, the attacked screen's ReplayButton when that screen is shown, otherwise that of the attacker's row in the rivals
// list (RivalListItem, with the children it looks up), filled from the player's rival entry for the attacker as the list
// does; also a replay another has started (the tutorial's arrow). At the replay's end its exit goes back to the base.
using System;
using UnityEngine;

public class ReplayTap : MonoBehaviour
{
	public string m_attacker;

	private string m_top;
	private float m_since;

	public static void FromArgs(string[] args)
	{
		int at = Array.IndexOf(args, "replay");
		if (at >= 0 && at + 1 < args.Length)
		{
			new GameObject("ReplayTap").AddComponent<ReplayTap>().m_attacker = args[at + 1].ToUpperInvariant();
		}
	}

	private void Update()
	{
		GameStateController game = GameStateController.Instance();
		FEScreenManager screens = FEScreenManager.Instance();
		if (game != null && game.GetTargetState() == GameStateController.eState.Replay)
		{
			// Watched to its end, and left for the base.
			Component replay = screens.FindScreenComponent<ReplayAttackScreen>("ReplayScreen");
			if (!game.IsStateSwitchInProgress() && !screens.IsTransitioning() && replay.GetComponent<GOStateMachine>().IsTargetState("ReplayEnd"))
			{
				Debug.Log("ReplayTap: OnExit at the replay's end");
				replay.SendMessage("OnExit");
				Destroy(this);
			}
			return;
		}
		if (game == null || game.GetTargetState() != GameStateController.eState.LocalBase || game.IsStateSwitchInProgress() || screens.IsTransitioning()
			|| screens.IsScreenOnStack("TutorialOverlay"))
		{
			m_top = null;
			return;
		}
		// The user looks at the screen on top for a second first: the tutorial's messages about the attack come before it.
		if (screens.GetCurrentScreen().name != m_top)
		{
			m_top = screens.GetCurrentScreen().name;
			m_since = Time.realtimeSinceStartup;
		}
		if (Time.realtimeSinceStartup - m_since < 1f || m_attacker == null)
		{
			return;
		}
		// Kept until the replay's end; meanwhile the attacked screen is not left (NoticeTap).
		string attacker = m_attacker;
		m_attacker = null;
		if (screens.IsAtScreen("YouHaveBeenAttackedV2"))
		{
			Debug.Log("ReplayTap: ReplayButton on the attacked screen");
			screens.GetCurrentScreen().transform.Find("ReplayButton").SendMessage("OnClick");
			return;
		}
		BattleData.Rival rival = PlayerData.GetBattleData().FindRivalData(attacker);
		if (rival == null || !rival.m_replayAvailable)
		{
			Debug.Log("ReplayTap: " + PlayerData.GetPlayerID() + " is offered no replay of an attack by " + attacker);
			Destroy(this);
			return;
		}
		GameObject row = Row();
		row.SendMessage("Init", rival);
		Debug.Log("ReplayTap: OnReplayClicked on the rivals list row of " + attacker + " (" + rival.m_numDefends + " defends)");
		row.SendMessage("OnReplayClicked");
	}

	private static GameObject Row()
	{
		GameObject row = new GameObject("RivalListItem");
		row.SetActive(false);
		Labels(row, "NameLabel", "CODE_BattlesLost", "CODE_BattlesWon");
		Child(row, "Flag").AddComponent<PlayerFlag>();
		foreach (string name in new string[] { "AttackButton", "ImmuneButton", "ReplayButton" })
		{
			Child(row, name);
		}
		GameObject type = Child(row, "CODE_RivalType");
		Child(type, "CODE_Bonus");
		Child(type, "Level").AddComponent<SimpleStateMachine>();
		Labels(type, "CODE_BonusAmount", "CODE_BonusAmountShadow", "CODE_RivalType", "CODE_RivalTypeShadow");
		row.AddComponent(typeof(BattleData).Assembly.GetType("RivalListItem"));
		row.SetActive(true);
		return row;
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	private static void Labels(GameObject parent, params string[] names)
	{
		foreach (string name in names)
		{
			Child(parent, name).AddComponent<UILabel>();
		}
	}
}
