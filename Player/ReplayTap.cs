// Stand-in for the defender's tap on the replay button of an attacker's row in the rivals list: `replay ATTACKER` anywhere
// in the command line. Once the home base is up, the row (RivalListItem, with the children it looks up) is filled from the
// player's rival entry for the attacker, as the list does, and sent the button's message.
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
		if (Time.realtimeSinceStartup - m_since < 1f)
		{
			return;
		}
		Destroy(this);
		BattleData.Rival rival = PlayerData.GetBattleData().FindRivalData(m_attacker);
		if (rival == null || !rival.m_replayAvailable)
		{
			Debug.Log("ReplayTap: " + PlayerData.GetPlayerID() + " is offered no replay of an attack by " + m_attacker);
			return;
		}
		GameObject row = Row();
		row.SendMessage("Init", rival);
		Debug.Log("ReplayTap: OnReplayClicked on the rivals list row of " + m_attacker + " (" + rival.m_numDefends + " defends)");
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
