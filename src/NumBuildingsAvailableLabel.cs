/*
 * Shows how many buildings of a definition's type the player has against the cap for the current
 * base level, as text like 3/5.
 */
using UnityEngine;

internal class NumBuildingsAvailableLabel : MonoBehaviour
{
    public void Init(BuildingDefinition def)
    {
        int numBuildingsAvailable = PlayerData.GetBuildingInventory().GetNumBuildingsOfType(def.m_type, def.GetResourceType());
        int maxNumBuildings = BuildingStore.Instance().GetMaxBuildingsAtBaseLevel(PlayerData.GetBaseData().GetBaseLevel(), def);
        UILabel label = base.gameObject.GetComponent<UILabel>();
        label.text = numBuildingsAvailable + "/" + maxNumBuildings;
    }
}
