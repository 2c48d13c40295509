/*
 * Awake looks up the three child widgets once. Each Init method picks a player name and a
 * RegionData, either for the defender of the current battle or for the local player. Set then
 * writes them to the widgets, skipping any widget that was not found.
 */
using UnityEngine;

// Fills the travel loading screen with where the player is going: the base under attack, or home.
public class SetLabelsForBattleLocation : MonoBehaviour
{
	private UILabel m_nameLabel;
	private UILabel m_locationLabel;
	private PlayerFlag m_flag;

	private void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_PlayerName");
		m_locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Location");
		m_flag = GameObjectUtils.GetChildComponent<PlayerFlag>(transform, "CODE_Flag");
	}

	public void InitForBattleLocation()
	{
		BaseData enemyBase = BattleController.Instance().m_baseData;
		Set(enemyBase.GetPlayerID(), enemyBase.GetRegionData());
	}

	public void InitForHomeBaseLocation()
	{
		Set(PlayerData.GetPlayerDisplayName(), PlayerData.GetRegionData());
	}

	private void Set(string playerName, RegionData region)
	{
		// The city and country are joined with a comma, e.g. "Paris" and "France" give "Paris,
		// France".
		string location = region.GetCityLeaderboardName() + ", " + region.GetCountryName();
		Debug.Log("Travelling to " + playerName + " (" + location + ")");
		if (m_nameLabel != null)
		{
			m_nameLabel.text = playerName;
		}
		if (m_locationLabel != null)
		{
			m_locationLabel.text = location;
		}
		if (m_flag != null)
		{
			m_flag.Init(region.GetCountryID());
		}
	}
}
