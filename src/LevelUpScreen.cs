using UnityEngine;

/// <summary>
/// The notice of a level reached: the level and its reward, claimed from here. A further waiting level comes next.
/// </summary>
public class LevelUpScreen : MonoBehaviour
{
	private UILabel m_level;
	private UILabel m_oil;
	private UILabel m_metal;
	private UILabel m_gems;

	private void Awake()
	{
		m_level = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Level");
		m_oil = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_OilLabel");
		m_metal = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_MetalLabel");
		m_gems = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_GemsLabel");
	}

	private void OnTransitionToScreenStarted()
	{
		PlayerPointsData pointsData = PlayerData.GetPointsData();
		ItemCost reward = pointsData.GetReward() ?? new ItemCost();
		m_level.text = pointsData.GetLevelToClaim().ToString();
		m_oil.text = reward.m_oil.ToString();
		m_metal.text = reward.m_metal.ToString();
		m_gems.text = reward.m_gems.ToString();
	}

	private void OnClaimClicked()
	{
		new ClaimLevelUpLogic().Submit();
		FEScreenManager.Instance().PopScreen();
	}
}
