// Stand-in for the user's taps in the tutorial (`tutorial`): a tap on each lesson's message once it has been read, landing on
// what its arrow points at (a button, a building, a farm's icon); in a shop the one item the lesson leaves usable, a placed
// building confirmed, a new unit's screen passed, a clicked building's action taken, the unit button pressed for the units
// the lesson asks; in a battle a hold on the spawn point nearest the target while the panel has units to send, pressed
// again after reinforcements. After the epilogue it reads the contextual hints alike, and goes back to the base from the
// screen a hint's press leads to.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class TutorialTap : MonoBehaviour
{
	private const float READ = 1.5f;

	private string m_top;
	private float m_since;
	private AttackerSpawner m_held;
	private Transform m_target;
	private bool m_building;
	private bool m_away;
	// The way back to the base from the screens a hint's press leads to (in ActionTap's "Screen:Handler"/"Screen/Button" form).
	private static readonly string[] BACK = { "LeaderboardPlayers:OnHqClicked", "ShopTopLevel/BackButton", "TargetBaseOverview:OnCancelClicked" };

	public static void FromArgs(string[] args)
	{
		if (Array.IndexOf(args, "tutorial") >= 0)
		{
			new GameObject("TutorialTap").AddComponent<TutorialTap>();
		}
	}

	private void Update()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		GameStateController game = GameStateController.Instance();
		if (screens == null || game == null || screens.IsTransitioning() || game.IsStateSwitchInProgress() || ServerTransactionController.Instance().IsBusy()
			|| screens.GetCurrentScreen() == null)
		{
			m_top = null;
			return;
		}
		// After the epilogue the contextual hints are read as they come; the battles are then the user's own.
		bool finished = TutorialController.Instance().IsFinished();
		// A reminder kept up while its screen is shown lets taps through to that screen (the last of its receivers).
		FEScreen current = screens.GetCurrentScreen();
		TutorialMessageScreen overlay = current.GetComponent<TutorialMessageScreen>();
		FEScreen.ExternalInputReceiver[] through = current.m_externalInputReceivers;
		string top = overlay != null && overlay.IsPersistant() ? through[through.Length - 1].m_roots[0].name : current.name;
		// The finger is lifted once the spawn point takes no more (the chosen type spent, or the active units at their limit; the
		// point drops the hold then) and pressed again when the panel has units to send: the tutorial's reinforcements.
		bool sending = !finished && screens.IsScreenOnStack("AttackEnemyBase") && Sending();
		if (m_held != null && !sending)
		{
			m_held.SendMessage("OnPress", false);
		}
		m_held = sending ? m_held : null;
		if (m_target != null && overlay == null)
		{
			// The tap that closed the message lands on what its arrow points at.
			Debug.Log("TutorialTap: " + Path(m_target) + " pressed (lesson " + Steps() + ")");
			// A building's own button (a farm's icon) takes the tap itself.
			BuildingMapObject building = m_target.GetComponent<UIButtonMessage>() == null ? m_target.GetComponentInParent<BuildingMapObject>() : null;
			// A unit button as often as the lesson's count of units asks.
			int times = m_target.GetComponent<BuyTankOnClick>() == null ? 1 : TutorialController.Instance().GetNumTanksToBuild() - PlayerData.GetTankInventory().GetTotalNumOfTanks()
				- int.Parse(screens.FindScreen("TankFactory").transform.Find("QueueLabel").GetComponent<UILabel>().text);
			for (int i = 0; i < times; i++)
			{
				(building != null ? building.transform : m_target).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			m_building = building != null;
			m_away = finished;
			m_target = null;
			return;
		}
		if (top != m_top)
		{
			m_top = top;
			m_since = Time.realtimeSinceStartup;
		}
		// The user reads what a screen shows before tapping, and a message takes taps once its time to be read is over.
		if (Time.realtimeSinceStartup - m_since < READ || (overlay != null && through.Length == 0))
		{
			return;
		}
		Transform screen = screens.FindScreen(top).transform;
		if (top == "TutorialOverlay")
		{
			UILabel text = current.GetComponentsInChildren<UILabel>(true).FirstOrDefault(l => l.gameObject.activeInHierarchy);
			Debug.Log("TutorialTap: message \"" + (text != null ? text.text : string.Empty) + "\" tapped (lesson " + Steps() + ")");
			// In a battle only the spawn point is held, below; elsewhere the tap goes to the arrow's target.
			m_target = through.Length == 1 && !screens.IsScreenOnStack("AttackEnemyBase") ? through[0].m_roots[0] : null;
			overlay.CloseScreen();
			m_top = null;
		}
		else if (top == "AttackEnemyBase" && m_held == null && sending && !BattleController.Instance().IsBattleFinished())
		{
			AttackerSpawner nearest = AttackerSpawner.GetInstances().OrderBy(s => s.transform.position.sqrMagnitude).FirstOrDefault();
			if (nearest != null)
			{
				m_held = nearest;
				Debug.Log("TutorialTap: the spawn point at " + nearest.transform.position + " held");
				nearest.SendMessage("OnPress", true);
			}
		}
		else if (!TutorialController.Instance().IsInLesson())
		{
			// A hint that took the player to another screen ends there; the way back to the base is that screen's.
			string back = m_away ? BACK.FirstOrDefault(b => b.Split(':', '/')[0] == top) : null;
			if (back != null)
			{
				Debug.Log("TutorialTap: " + back + " back to the base (lesson " + Steps() + ")");
				ActionTap.Send(screens, back);
				m_top = null;
			}
			m_away &= top != "ViewBase";
		}
		else if (top == "ViewBase" && m_building)
		{
			// The building clicked shows its menu; its action (e.g. the factory's units) is what the lesson is after.
			m_building = false;
			Press(screen, "OnBuildingActionButton");
		}
		else if (top.StartsWith("Shop"))
		{
			// The lessons leave one item of a shop page usable and put the others in their TUTORIAL look.
			Transform item = screen.Cast<Transform>().FirstOrDefault(b => b.localScale != Vector3.zero && Shown(b, "AVAILABLE") && !Shown(b, "TUTORIAL"));
			if (item != null)
			{
				Press(item, "OnClick");
			}
		}
		else if (top == "ConfirmBuilding")
		{
			Press(screen, "OnConfirmClicked");
		}
		else if (top == "UnitUnlock")
		{
			Press(screen, "OnNextClicked");
		}
	}

	private void Press(Transform at, string message)
	{
		Debug.Log("TutorialTap: " + Path(at) + " " + message + " (lesson " + Steps() + ")");
		at.SendMessage(message);
		m_top = null;
	}

	private static bool Sending()
	{
		BattleController battle = BattleController.Instance();
		return battle.GetCurrentTankDefinition() != null && battle.m_attackTankPanel.HasTanksOfCurrentType() && !battle.IsAtActiveUnitLimit();
	}

	private static bool Shown(Transform button, string look)
	{
		Transform child = button.Find(look);
		return child != null && child.gameObject.activeSelf;
	}

	private static string Path(Transform at)
	{
		return at.parent == null || at.parent.GetComponent<FEScreenManager>() != null || at.parent.GetComponent<BuildingsController>() != null ? at.name : Path(at.parent) + "/" + at.name;
	}

	private static string Steps()
	{
		Hashtable steps = PlayerData.GetBaseData().GetTutorialSteps();
		return steps["CurrentPhase"] + " " + steps["CurrentLesson"];
	}
}
