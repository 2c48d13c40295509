// Stand-in for the attacker's taps, from the home base: `attack PLAYER` (a tap on that player's base on the map), `quickmatch`
// (the base menu's quick attack button) or `poi NAME` (a tap on the place of that name or id on the map, found as the map's
// cache lists the places of the base's tile); then Attack on each target screen, a hold on the spawn point nearest the
// target (the map's centre) with the unit type the panel chose (an air unit's: on the map, at the target) until the units run out, and after a second on the results
// back to the base. With `retreat` the user leaves the battle before sending a unit, and confirms.
using System;
using UnityEngine;

public class BattleTap : MonoBehaviour
{
	public string m_mode;
	public string m_target;
	public bool m_retreat;

	private bool m_started;
	private bool m_retreating;
	private GetLocalPOIStatesLogic m_places;
	private AttackerSpawner m_pressed;
	private bool m_holding;
	private int m_reading;

	public static void FromArgs(string[] args)
	{
		foreach (string mode in new string[] { "attack", "quickmatch", "poi" })
		{
			int at = Array.IndexOf(args, mode);
			if (at >= 0)
			{
				BattleTap tap = new GameObject("BattleTap").AddComponent<BattleTap>();
				tap.m_mode = mode;
				tap.m_target = (mode != "quickmatch" && at + 1 < args.Length) ? args[at + 1] : string.Empty;
				tap.m_retreat = Array.IndexOf(args, "retreat") >= 0;
			}
		}
	}

	private void Update()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		GameStateController game = GameStateController.Instance();
		if (screens == null || game == null || screens.IsTransitioning() || game.IsStateSwitchInProgress() || ServerTransactionController.Instance().IsBusy()
			|| TutorialController.Instance().IsInLesson())
		{
			return;
		}
		if (!m_started)
		{
			if (game.GetTargetState() == GameStateController.eState.LocalBase && screens.IsAtScreen("ViewBase"))
			{
				Begin(screens);
			}
			return;
		}
		if (screens.IsAtScreen("ViewBase") && m_places == null)
		{
			// Back at the base: the attack was refused or the battle is over.
			Destroy(this);
		}
		else if (m_places != null && m_places.IsFinished())
		{
			MapPOI place = Array.Find(m_places.GetPOIs(), p => p.name == m_target || p.id == m_target);
			m_places = null;
			if (place == null)
			{
				Debug.Log("BattleTap: no place " + m_target + " on the map around the base");
				Destroy(this);
				return;
			}
			Debug.Log("BattleTap: the place " + place.name + " (" + place.id + ") tapped on the map");
			screens.FindScreenComponent<TargetPoiOverview>("TargetPoiOverview").SetPoi(place);
			screens.PushScreen("TargetPoiOverview");
		}
		else if (screens.IsAtScreen("MessageDialog") || screens.IsAtScreen("ConfirmationDialog"))
		{
			if (m_retreating)
			{
				Send(screens, "ConfirmationDialog", "OnConfirm");
			}
			else
			{
				Debug.Log("BattleTap: the attack was not made");
				Destroy(this);
			}
		}
		else if (screens.IsAtScreen("TargetBaseOverview") || screens.IsAtScreen("TargetPoiOverview") || screens.IsAtScreen("TargetAiOverview"))
		{
			Send(screens, screens.GetCurrentScreen().name, "OnAttackClicked");
		}
		else if ((screens.IsAtScreen("AttackEnemyBase") || screens.IsAtScreen("AttackPoi")) && !BattleController.Instance().IsBattleFinished())
		{
			Fight(screens);
		}
		else if (screens.IsAtScreen("AttackBaseResults") && ++m_reading == 30)
		{
			Send(screens, "AttackBaseResults", "OnReturnToBase");
		}
		else if (screens.IsAtScreen("AttackPoiResults"))
		{
			Destroy(this);
		}
	}

	private void Begin(FEScreenManager screens)
	{
		m_started = true;
		if (m_mode == "attack")
		{
			Debug.Log("BattleTap: the base of " + m_target + " tapped on the map");
			screens.FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview").StartPreAttackFlow(m_target.ToUpperInvariant(), true, "map_base_widget");
		}
		else if (m_mode == "quickmatch")
		{
			Send(screens, "ViewBase", "OnRandomAttackButton");
		}
		else
		{
			int x, y;
			MapUtils.GetTiles(PlayerData.GetBaseData().GetLocationCoords(), MapSettings.POI_TILE_ZOOM, out x, out y);
			m_places = new GetLocalPOIStatesLogic(x, y, 0);
			m_places.Submit();
		}
	}

	// A finger held on the spawn point nearest the target; or the retreat button.
	private void Fight(FEScreenManager screens)
	{
		if (m_retreat)
		{
			if (!m_retreating)
			{
				m_retreating = true;
				Send(screens, screens.GetCurrentScreen().name, "OnRetreat");
			}
			return;
		}
		if (BattleController.Instance().GetCurrentTankDefinition().m_type == TankDefinition.TankType.Air)
		{
			CallInAirstrike(screens.GetCurrentScreen().gameObject);
			return;
		}
		if (m_pressed != null)
		{
			return;
		}
		foreach (AttackerSpawner spawner in AttackerSpawner.GetInstances())
		{
			if (m_pressed == null || spawner.transform.position.sqrMagnitude < m_pressed.transform.position.sqrMagnitude)
			{
				m_pressed = spawner;
			}
		}
		if (m_pressed != null)
		{
			Debug.Log("BattleTap: " + BattleController.Instance().GetCurrentTankDefinition().ID + " chosen, the spawn point at " + m_pressed.transform.position + " held");
			m_pressed.SendMessage("OnPress", true);
		}
	}

	// An air unit is called in by a press held on the map with the pointer on the target, until the confirm marker's clip has
	// run; then let go, and pressed again for the next.
	private void CallInAirstrike(GameObject screen)
	{
		if (!m_holding)
		{
			m_holding = true;
			Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
			screen.SendMessage("OnPress", true);
			if (ManualPathTargetUi.Instance().IsAirstrikeMarkerAnimating())
			{
				Debug.Log("BattleTap: " + BattleController.Instance().GetCurrentTankDefinition().ID + " chosen, the map held at " + Input.mousePosition + " for an airstrike");
			}
		}
		else if (!ManualPathTargetUi.Instance().IsAirstrikeMarkerAnimating())
		{
			m_holding = false;
			screen.SendMessage("OnPress", false);
		}
	}

	private static void Send(FEScreenManager screens, string screen, string message)
	{
		Debug.Log("BattleTap: " + message + " on " + screen);
		screens.FindScreen(screen).SendMessage(message);
	}
}
