// The start's log of the home base each time it has been entered: where it is, its level, the buildings on the map and the resources held.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class BaseLog : MonoBehaviour
{
	/// <summary>
	/// This is the previous frame's answer, so the log is written only on the frame the base goes
	/// from not entered to entered.
	/// </summary>
	private bool m_inBase;

	private void Update()
	{
		GameStateController game = GameStateController.Instance();
		// The base counts as entered only once the switch to LocalBase has finished, not while it
		// is still under way.
		bool inBase = game != null && game.GetTargetState() == GameStateController.eState.LocalBase && !game.IsStateSwitchInProgress();
		if (inBase && !m_inBase)
		{
			BaseData data = PlayerData.GetBaseData();
			MapCoord at = data.GetLocationCoords();
			List<string> buildings = new List<string>();
			// The list comes from the map objects of the buildings controller; constructions are
			// added after them, so the count covers both.
			foreach (BuildingMapObject building in BuildingsController.Instance().m_buildings)
			{
				buildings.Add(building.GetBuildingInstance().m_defID);
			}
			foreach (ConstructionMapObject construction in BuildingsController.Instance().m_constructions)
			{
				buildings.Add(construction.GetConstructionInstance().m_defID + " (under construction)");
			}
			ResourceInventory resources = data.GetResourceInventory();
			// The base level is shown from one (a stored 0 logs "level 1"), and the coordinates
			// use five decimals with a dot whatever the culture.
			Debug.Log("Base: " + data.GetPlayerID() + "'s base entered at " + at.Latitude.ToString("F5", CultureInfo.InvariantCulture) + ", " + at.Longitude.ToString("F5", CultureInfo.InvariantCulture)
				+ ", level " + (data.GetBaseLevel() + 1) + ", " + buildings.Count + " buildings: " + string.Join(", ", buildings)
				+ "; oil " + resources.GetOil() + ", metal " + resources.GetMetal() + ", gems " + resources.GetGems() + ", " + data.GetTankInventory().GetTotalNumOfTanks() + " units");
		}
		// Stored on every frame, so leaving the base and coming back logs it again.
		m_inBase = inBase;
	}
}
