/*
 * Fills the barracks screen each time it opens. Tank definitions are grouped by type and paired by
 * index with numbered buttons found under a child named after each type. A type is unlocked when
 * the owned factory with the highest level lists it, and labels show stored plus queued units
 * against capacity.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class BarracksScreen : MonoBehaviour
{
	/// <summary>
	/// Both dictionaries hold one entry per TankType, created in Awake, so lookups for any defined
	/// type succeed.
	/// </summary>
	private Dictionary<TankDefinition.TankType, List<TankDefinition>> m_tanksByType = new Dictionary<TankDefinition.TankType, List<TankDefinition>>();

	private Dictionary<TankDefinition.TankType, List<BarracksUnitButton>> m_buttonsForType = new Dictionary<TankDefinition.TankType, List<BarracksUnitButton>>();

	private void Awake()
	{
		foreach (TankDefinition.TankType tankType in Enum.GetValues(typeof(TankDefinition.TankType)))
		{
			m_tanksByType[tankType] = new List<TankDefinition>();
			Transform typeNode = GameObjectUtils.FindChildTransform(base.transform, tankType.ToString());
			m_buttonsForType[tankType] = GameObjectUtils.GetNumberedChildren<BarracksUnitButton>(typeNode);
		}
	}

	private void OnTransitionToScreenStarted()
	{
		// Clearing first stops definitions from piling up across repeated showings.
		foreach (List<TankDefinition> tanks in m_tanksByType.Values)
		{
			tanks.Clear();
		}
		List<TankDefinition> allDefinitions = TankStore.Instance().GetAllDefinitions();
		foreach (TankDefinition definition in allDefinitions)
		{
			m_tanksByType[definition.m_type].Add(definition);
		}
		// With no factories this stays null, so every type is shown as locked.
		TankFactoryDefinition highestFactoryDefinition = null;
		foreach (TankFactoryInstance tankFactory in PlayerData.GetBuildingInventory().m_tankFactories)
		{
			TankFactoryDefinition factoryDefinition = (TankFactoryDefinition)BuildingStore.Instance().FindBuilding(tankFactory.m_defID);
			if (highestFactoryDefinition == null || factoryDefinition.m_level > highestFactoryDefinition.m_level)
			{
				highestFactoryDefinition = factoryDefinition;
			}
		}
		foreach (TankDefinition.TankType tankType in Enum.GetValues(typeof(TankDefinition.TankType)))
		{
			List<BarracksUnitButton> buttons = m_buttonsForType[tankType];
			List<TankDefinition> definitions = m_tanksByType[tankType];
			bool typeUnlocked = highestFactoryDefinition != null && highestFactoryDefinition.m_unlockedUnitTypes.Contains(tankType);
			// Buttons and definitions are paired by position, and any surplus buttons or
			// definitions are left unconfigured.
			for (int i = 0; i < buttons.Count && i < definitions.Count; i++)
			{
				buttons[i].SetTankDefinition(definitions[i], typeUnlocked);
			}
		}
		int spaceUsed = PlayerData.GetTankInventory().GetTotalStorageSpaceFilled();
		int tanksBuilding = 0;
		foreach (TankFactoryInstance tankFactory in PlayerData.GetBuildingInventory().m_tankFactories)
		{
			spaceUsed += tankFactory.GetTotalStorageSpaceNeeded();
			tanksBuilding += tankFactory.GetNumTanksBuilding();
		}
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_BuildingLabel").text = string.Empty + tanksBuilding;
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_TotalLabel").text = string.Empty + PlayerData.GetTankInventory().GetTotalNumOfTanks();
		int maxTankUnitSpace = PlayerData.GetBuildingInventory().GetMaxTankUnitSpace();
		// Queued builds can push the total past capacity, so the shown value is capped: 40 stored
		// plus 15 building with 50 space shows 50.
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_SpaceUsed").text = string.Empty + Mathf.Min(spaceUsed, maxTankUnitSpace);
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_SpaceLimit").text = string.Empty + maxTankUnitSpace;
	}
}
