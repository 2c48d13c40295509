/*
 * Shows the pre-battle screen for attacking a map point of interest held by AI defenders. SetPoi
 * must run first: it stores the target, titles the screen and spawns the building model under the
 * POI_Node child. When the screen transition starts, the attacker side is filled from the player's
 * inventory and powerups. CalculatePoiDefenders then rolls a defender force seeded by the point's
 * latitude and the current day, and hands it, with the garrison count and level, to the AttackPoi
 * screen. Attack changes game state only while the player still owns tanks.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetAiOverviewScreen : MonoBehaviour
{
	private const float TITLE_BACKGROUND_MARGIN = 80f;

	private MapPOI m_poi;
	private TextWithResizableBackground m_title;
	private PreAttackUnitCountPanel m_attackerUnits;
	private PreAttackUnitCountPanel m_defenderUnits;
	private PreAttackPowerupPanel m_attackerPowerups;
	private Transform m_buildingNode;
	private GameObject m_building;

	private void Awake()
	{
		Transform attacker = GameObjectUtils.FindChildTransform(transform, "Attacker");
		m_attackerUnits = attacker.GetComponentInChildren<PreAttackUnitCountPanel>();
		m_attackerPowerups = attacker.GetComponentInChildren<PreAttackPowerupPanel>();

		Transform defender = GameObjectUtils.FindChildTransform(transform, "Defender");
		m_defenderUnits = defender.GetComponentInChildren<PreAttackUnitCountPanel>();

		m_title = GetComponentInChildren<TextWithResizableBackground>();

		m_buildingNode = GameObjectUtils.FindChildTransform(transform, "POI_Node");
	}

	public void SetPoi(MapPOI poi)
	{
		m_poi = poi;

		m_title.SetText(poi.name);

		// Destroy takes effect at the end of the frame, so each call replaces the previous model
		// with the new one.
		if (m_building != null)
			GameObject.Destroy(m_building);

		GameObject prefab = Resources.Load("Buildings/POI_Bases/" + m_poi.GetPrefabName()) as GameObject;
		m_building = Object.Instantiate(prefab) as GameObject;
		// Assigning the parent keeps the world transform, so local scale, position and rotation
		// are reset afterwards to sit the model exactly on the node.
		m_building.transform.parent = m_buildingNode;
		m_building.transform.localScale = Vector3.one;
		m_building.transform.localPosition = Vector3.zero;
		m_building.transform.localRotation = Quaternion.identity;
		// set each child, too
		int childLayer = LayerMask.NameToLayer("FECharacters");
		// Passing true includes inactive children, and the result also holds the root itself, so
		// the whole model ends up on the FECharacters layer.
		foreach (var childTransform in m_building.GetComponentsInChildren<Transform>(true))
		{
			childTransform.gameObject.layer = childLayer;
		}
	}

	private void OnTransitionToScreenStarted()
	{
		m_attackerUnits.SetTanks(PlayerData.GetTankInventory());
		List<PowerupData.Powerup> activePowerups = PlayerData.GetPowerupData().GetActivePowerups();
		m_attackerPowerups.SetPowerupIcons(activePowerups);
		// The attacker side (true) gets the player's active powerups, while the defender side
		// (false) is given null because the AI defenders have no powerup list here.
		BattleController.Instance().SetPowerupEffects(true, activePowerups);
		BattleController.Instance().SetPowerupEffects(false, null);

		// This runs before m_poi is passed on, and both steps read m_poi, so SetPoi must have been
		// called before the transition.
		CalculatePoiDefenders();

		AttackPoiScreen screen = FEScreenManager.Instance().FindScreenComponent<AttackPoiScreen>("AttackPoi");
		screen.m_poi = m_poi;
	}

	private void CalculatePoiDefenders()
	{
		// Difficulty rises with both the point's level and the player's base level; for example,
		// POI level 2 with base level 3 selects setting 5.
		int difficulty = m_poi.m_state.m_level + PlayerData.GetBaseData().GetBaseLevel();
		Debug.Log("POI difficulty " + difficulty);
		POIParams.DifficultySetting difficultySettings = GameParams.Instance().m_poiParams.GetDifficultySettings(difficulty);

		// this will change every day
		int days = (int)ServerTime.GetCurrentTimeInDays();
		// Seeding from latitude plus the day count makes every roll below repeat for the same
		// point on the same day and change on the next day. Latitude 0 maps to (0+90)/180 = 0.5 of
		// 2147483647, which as a float gives 1073741824, and the day count is added to that.
		// Points at the same latitude share a seed.
		Random.seed = ((int)((float)(2147483648 - 1) * ((m_poi.coord.Latitude + 90f) / 180f))) + days;

		// Integer Random.Range excludes its upper bound, so the +1 makes the maximum reachable:
		// min 2 and max 4 draws 2, 3 or 4.
		int garrisonCount = Random.Range(difficultySettings.m_minGarrisons, difficultySettings.m_maxGarrisons + 1);
		Debug.Log("Garrisons " + garrisonCount);

		// The rolled count is then held within the per-garrison bounds. For example, 3 garrisons
		// with 2 to 4 units each limit it to 6 to 12, so a roll of 15 becomes 12.
		int unitCount = Random.Range(difficultySettings.m_minUnits, difficultySettings.m_maxUnits + 1);
		// clamp unit count between difficulty settings
		unitCount = Mathf.Clamp(unitCount, (garrisonCount * difficultySettings.m_minUnitsPerGarrison), (garrisonCount * difficultySettings.m_maxUnitsPerGarrison));
		
		
		Debug.Log("Unit count " + unitCount);

		List<TankDefinition> enemyTanks = new List<TankDefinition>();
		for (int i = 0; i < unitCount; i++)
		{
			// Each defender is picked uniformly from the allowed tank IDs, so the same tank can
			// appear several times.
			int unit = Random.Range(0, difficultySettings.m_unitChoices.Length);
			TankDefinition enemyTank = TankStore.Instance().FindTank(difficultySettings.m_unitChoices[unit]);
			Debug.Log("Adding defender " + enemyTank.ID);
			enemyTanks.Add(enemyTank);
		}

		m_defenderUnits.SetTanks(enemyTanks);

		// The AttackPoi screen receives the defender list, and its GenerateGarrisons component
		// receives the garrison count and garrison level.
		AttackPoiScreen screen = FEScreenManager.Instance().FindScreenComponent<AttackPoiScreen>("AttackPoi");
		screen.m_tanks = enemyTanks;
		GenerateGarrisons generateGarrisons = screen.GetComponent<GenerateGarrisons>();
		generateGarrisons.numGarrisons = garrisonCount;
		generateGarrisons.m_garrisonLevel = difficultySettings.m_garrisonLevel;
	}

	private void OnAttackClicked()
	{
		// With no tanks left, the player is offered a return to base instead of entering the POI
		// battle state.
		if (PlayerData.GetTankInventory().GetTotalNumOfTanks() == 0)
		{
			ConfirmationScreen.ShowDialog("TEXT_Return_To_Base_No_Units_Title", "TEXT_Return_To_Base_No_Units_Text", ConfirmationScreen.ReturnToBase);
		}
		else
		{
			GameStateController.Instance().SwitchToState(GameStateController.eState.Poi);
		}
	}

	private void OnCancelClicked()
	{
		FEScreenManager.Instance().PopScreen();
	}
}
