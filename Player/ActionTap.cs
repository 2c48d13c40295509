// Stand-in for the user's taps at the home base (`actions`): a set round of the base's screens' own handlers and clicks on
// its buildings, each sent once its screen is on top and the game has nothing in hand, with waits while timers run.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class ActionTap : MonoBehaviour
{
	// "Screen:Handler", "Screen/Button" (its OnClick), "@DEFID" or "@BASE" (a click on the base's building), "~seconds" (a
	// wait); "DEFID?step" is taken only when the base held a DEFID as the round began, "!DEFID?step" only when it held none (a
	// base that came through the tutorial has its tank factory and no metal farm).
	private static readonly string[] STEPS =
	{
		// A tank factory placed, and finished at once for gems when the garrison after it finds no free builder.
		"!TANK_FACTORY_LV0?ViewBase:OnShopClicked", "!TANK_FACTORY_LV0?ShopTopLevel/MilitaryButton", "!TANK_FACTORY_LV0?ShopMilitary/TankFactory",
		"!TANK_FACTORY_LV0?ConfirmBuilding:OnConfirmClicked",
		"ViewBase:OnShopClicked", "ShopTopLevel/MilitaryButton", "ShopMilitary/Garrison", "!TANK_FACTORY_LV0?ConstructionTanks/Builders/0", "ConfirmBuilding:OnConfirmClicked",
		"!TANK_FACTORY_LV0?UnitUnlock:OnNextClicked", "!TANK_FACTORY_LV0?UnitUnlock:OnNextClicked", "~62",
		// The metal farm upgraded and finished at once for gems.
		"FARM_METAL_LV0?@FARM_METAL_LV0", "FARM_METAL_LV0?ViewBase:OnUpgradeButton", "FARM_METAL_LV0?UpgradeScreen:OnUpgrade", "FARM_METAL_LV0?@FARM_METAL_LV0",
		"FARM_METAL_LV0?ViewBase:OnFinishButton",
		// A tank built and collected into the garrison; by then the oil farm has farmed long enough to be collected.
		"@TANK_FACTORY_LV0", "ViewBase:OnBuildingActionButton", "TankFactory/UnitSelection/0", "TankFactory:OnBuild", "TankFactory:OnBackButton", "~62", "@TANK_FACTORY_LV0",
		"@FARM_OIL_LV0",
		// The base upgraded and finished at once, a second builder bought, and a research lab: too dear for what a new base has
		// left, placed by the better stocked base of the tutorial.
		"@BASE", "ViewBase:OnUpgradeButton", "UpgradeScreen:OnUpgrade", "@BASE", "ViewBase:OnFinishButton",
		"ViewBase:OnShopClicked", "ShopTopLevel/MilitaryButton", "ShopMilitary/ConstructionTank", "MessageDialog:OnConfirm", "ShopTopLevel/BackButton",
		"ViewBase:OnShopClicked", "ShopTopLevel/MilitaryButton", "ShopMilitary/ResearchLab", "!TANK_FACTORY_LV0?UnableToAffordDialog:OnCancel",
		"!TANK_FACTORY_LV0?ShopMilitary/BackButton", "!TANK_FACTORY_LV0?ShopTopLevel/BackButton", "TANK_FACTORY_LV0?ConfirmBuilding:OnConfirmClicked",
	};

	private static readonly string[] REFUSED = { "UnableToAffordDialog", "MessageDialog", "ShopTopLevel", "ShopMilitary" };

	private int m_step;
	private float m_waitUntil;
	private string[] m_held;

	public static void FromArgs(string[] args)
	{
		if (Array.IndexOf(args, "actions") >= 0)
		{
			new GameObject("ActionTap").AddComponent<ActionTap>();
		}
	}

	private void Update()
	{
		GameStateController game = GameStateController.Instance();
		FEScreenManager screens = FEScreenManager.Instance();
		if (game == null || game.GetTargetState() != GameStateController.eState.LocalBase || game.IsStateSwitchInProgress() || screens.IsTransitioning()
			|| ServerTransactionController.Instance().IsBusy() || Time.realtimeSinceStartup < m_waitUntil || TutorialController.Instance().IsInLesson())
		{
			return;
		}
		if (m_step == STEPS.Length)
		{
			Debug.Log("ActionTap: done; " + Describe());
			Application.Quit();
			return;
		}
		m_held = m_held ?? PlayerData.GetBuildingInventory().m_buildings.Select(b => b.m_defID).ToArray();
		string step = STEPS[m_step];
		if (step.Contains('?'))
		{
			string building = step.Substring(0, step.IndexOf('?'));
			step = step.Substring(building.Length + 1);
			if (m_held.Contains(building.TrimStart('!')) == building.StartsWith("!"))
			{
				m_step++;
				return;
			}
		}
		string screen = step.Split(':', '/')[0];
		if (step[0] == '~')
		{
			m_waitUntil = Time.realtimeSinceStartup + float.Parse(step.Substring(1), CultureInfo.InvariantCulture);
		}
		else if (!screens.IsAtScreen(step[0] == '@' ? "ViewBase" : screen))
		{
			// What the base cannot afford or hold is refused with a dialog, which leaves it (or the shop, once its message is
			// read) where the next step looks for another screen: the dialog is closed and the base's screen returned to, and
			// the steps that went on from the refused one are passed over. (A hint may leave the shop open as well.)
			string top = screens.GetCurrentScreen().name;
			if (Array.IndexOf(REFUSED, top) >= 0)
			{
				Debug.Log("ActionTap: " + step + " not reached from " + top + Said(screens, top) + "; back to ViewBase");
				if (top.EndsWith("Dialog"))
				{
					Send(screens, top + (top == "MessageDialog" ? ":OnConfirm" : ":OnCancel"));
				}
				screens.ReturnToScreen("ViewBase");
				while (!AtBase(STEPS[m_step]) && ++m_step < STEPS.Length)
				{
				}
			}
			return;
		}
		else if (step[0] == '@')
		{
			BuildingsController buildings = BuildingsController.Instance();
			Component building = step == "@BASE" ? buildings.m_base : buildings.m_buildings.First(b => b.GetBuildingInstance().m_defID == step.Substring(1));
			building.SendMessage("OnClick");
			// A farm with its harvest ready collects it on the first click and is selected on the next.
			if (building.GetComponent<FarmMapObject>() != null && BuildingMapObject.activeBuilding != building)
			{
				Debug.Log("ActionTap: " + step + " collected, clicked again; " + Describe());
				return;
			}
		}
		else
		{
			Send(screens, step);
		}
		Debug.Log("ActionTap: " + step + (step[0] == '~' ? " seconds" : "") + Said(screens, screen) + "; " + Describe());
		m_step++;
	}

	// What the dialog of what cannot be afforded says (MessageDialog logs its own text).
	private static string Said(FEScreenManager screens, string screen)
	{
		return screen == "UnableToAffordDialog" ? " (" + screens.FindScreen(screen).transform.Find("Message").GetComponent<UILabel>().text + ")" : string.Empty;
	}

	// A step taken from the base's screen: a click on a building, one of the screen's handlers, or a wait.
	private static bool AtBase(string step)
	{
		step = step.Substring(step.IndexOf('?') + 1);
		return step[0] == '@' || step[0] == '~' || step.StartsWith("ViewBase:");
	}

	// "Screen:Handler" calls the screen's own handler, "Screen/Button" sends the button its OnClick.
	public static void Send(FEScreenManager screens, string step)
	{
		string screen = step.Split(':', '/')[0];
		Transform at = screens.FindScreen(screen).transform;
		if (step.Contains(':'))
		{
			at.SendMessage(step.Substring(screen.Length + 1));
		}
		else
		{
			at.Find(step.Substring(screen.Length + 1)).SendMessage("OnClick");
		}
	}

	private static string Describe()
	{
		BaseData data = PlayerData.GetBaseData();
		ResourceInventory held = data.GetResourceInventory();
		return "oil " + held.GetOil() + ", metal " + held.GetMetal() + ", gems " + held.GetGems() + ", level " + (data.GetBaseLevel() + 1) + ", builders " + data.GetBuildersOwned()
			+ ", units " + data.GetTankInventory().GetTotalNumOfTanks() + ", buildings " + string.Join(" ", data.GetBuildingInventory().m_buildings.Select(b => b.m_defID + (b.IsUpgrading() ? "(upgrading)" : "")))
			+ string.Concat(data.GetBuildingInventory().m_constructions.Select(c => " " + c.m_defID + "(building)"));
	}
}
