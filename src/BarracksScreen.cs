using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Barracks screen listing unit buttons per tank type, whether each type is unlocked, and storage
/// use.
/// </summary>
public class BarracksScreen : MonoBehaviour
{
	private Dictionary<TankDefinition.TankType, List<TankDefinition>> m_tanksByType = new Dictionary<TankDefinition.TankType, List<TankDefinition>>();

	private Dictionary<TankDefinition.TankType, List<BarracksUnitButton>> m_buttonsForType = new Dictionary<TankDefinition.TankType, List<BarracksUnitButton>>();

	/// <summary>
	/// A child named after each enum value must exist, holding the numbered buttons for that type.
	/// </summary>
	private void Awake()
	{
		Array values = Enum.GetValues(typeof(TankDefinition.TankType));
		foreach (TankDefinition.TankType item in values)
		{
			m_tanksByType[item] = new List<TankDefinition>();
			Transform typeNode = GameObjectUtils.FindChildTransform(base.transform, item.ToString());
			m_buttonsForType[item] = GameObjectUtils.GetNumberedChildren<BarracksUnitButton>(typeNode);
		}
	}

	private void OnTransitionToScreenStarted()
	{
		// Lists are cleared each time the screen opens, so entering it again does not duplicate
		// definitions.
		foreach (List<TankDefinition> value in m_tanksByType.Values)
		{
			value.Clear();
		}
		List<TankDefinition> allDefinitions = TankStore.Instance().GetAllDefinitions();
		foreach (TankDefinition item in allDefinitions)
		{
			m_tanksByType[item.m_type].Add(item);
		}
		TankFactoryDefinition tankFactoryDefinition = null;
		// Unlocks come from the highest-level tank factory only; with no factory every type shows
		// as locked.
		foreach (TankFactoryInstance tankFactory in PlayerData.GetBuildingInventory().m_tankFactories)
		{
			TankFactoryDefinition tankFactoryDefinition2 = (TankFactoryDefinition)BuildingStore.Instance().FindBuilding(tankFactory.m_defID);
			if (tankFactoryDefinition == null || tankFactoryDefinition2.m_level > tankFactoryDefinition.m_level)
			{
				tankFactoryDefinition = tankFactoryDefinition2;
			}
		}
		foreach (TankDefinition.TankType value2 in Enum.GetValues(typeof(TankDefinition.TankType)))
		{
			List<BarracksUnitButton> list = m_buttonsForType[value2];
			List<TankDefinition> list2 = m_tanksByType[value2];
			bool flag = tankFactoryDefinition != null && tankFactoryDefinition.m_unlockedUnitTypes.Contains(value2);
			// Buttons beyond the number of definitions for a type are left as they were.
			for (int i = 0; i < list.Count && i < list2.Count; i++)
			{
				list[i].SetTankDefinition(list2[i], flag);
			}
		}
		int num = PlayerData.GetTankInventory().GetTotalStorageSpaceFilled();
		int num2 = 0;
		foreach (TankFactoryInstance tankFactory2 in PlayerData.GetBuildingInventory().m_tankFactories)
		{
			// Space used counts stored tanks plus space reserved by tanks still being built; the
			// label is capped at the maximum space.
			num += tankFactory2.GetTotalStorageSpaceNeeded();
			num2 += tankFactory2.GetNumTanksBuilding();
		}
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_BuildingLabel").text = string.Empty + num2;
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_TotalLabel").text = string.Empty + PlayerData.GetTankInventory().GetTotalNumOfTanks();
		int maxTankUnitSpace = PlayerData.GetBuildingInventory().GetMaxTankUnitSpace();
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_SpaceUsed").text = string.Empty + Mathf.Min(num, maxTankUnitSpace);
		GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_SpaceLimit").text = string.Empty + maxTankUnitSpace;
	}
}
