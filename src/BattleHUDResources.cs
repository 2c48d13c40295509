/*
 * Shows oil, metal and medal progress bars against the totals BattleRewardsController reports for
 * the battle. Init caches those totals and resets the bars and labels. Init also sets the negative
 * medal-cost label and the defender's name and location. The reward events then move the labels
 * and bars. Medals stay hidden behind the cost label, and their bar stays at zero until a
 * BASE_DESTROYED star arrives.
 */
using UnityEngine;

public class BattleHUDResources : MonoBehaviour
{
	UISlider m_oilSlider;
	UILabelNumberTicker m_oilLabel;
	
	UISlider m_metalSlider;
	UILabelNumberTicker m_metalLabel;
	
	UISlider m_medalsSlider;
	UILabelNumberTicker m_medalsLabel;
	
	UILabel m_negativeMedalsLabel;
	
	UILabel m_targetName;
	UILabel m_targetLocation;
	
	int m_totalOilAvailable;
	int m_totalMetalAvailable;
	int m_totalMedalsAvailable;
	
	/// <summary>
	/// This gates the medal bar: medals are counted before the base falls but only plotted
	/// afterwards.
	/// </summary>
	bool m_baseDestroyed;
	
	// Awake
	void Awake()
	{
		m_oilSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "CODE_OilBar");
		m_oilLabel = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(transform, "CODE_OilBar");
		
		m_metalSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "CODE_MetalBar");
		m_metalLabel = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(transform, "CODE_MetalBar");
		
		m_medalsSlider = GameObjectUtils.GetChildComponent<UISlider>(transform, "CODE_MedalBar");
		m_medalsLabel = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(transform, "CODE_MedalBar");
		
		m_negativeMedalsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_NegMedalsLabel");
		
		m_targetName = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_PlayerName");
		m_targetLocation = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_Location");
	}
	
	void Start()
	{
		// Start runs the first time this object is active, so remove-then-add leaves one handler
		// per event, which stays across battles.
		BattleRewardsController.Instance().m_rewardsCollectedEvent -= OnRewardsCollected;
		BattleRewardsController.Instance().m_rewardsCollectedEvent += OnRewardsCollected;
		
		BattleRewardsController.Instance().m_medalsCollectedEvent -= OnMedalsCollected;
		BattleRewardsController.Instance().m_medalsCollectedEvent += OnMedalsCollected;
		
		BattleRewardsController.Instance().m_starRewardedEvent -= OnStarRewarded;
		BattleRewardsController.Instance().m_starRewardedEvent += OnStarRewarded;
	}
	
	public void Init()
	{
		// These totals are the bar denominators and stay fixed for the battle.
		m_totalOilAvailable = BattleRewardsController.Instance().GetTotalOilAvailable();
		m_totalMetalAvailable = BattleRewardsController.Instance().GetTotalMetalAvailable();
		m_totalMedalsAvailable = BattleRewardsController.Instance().GetTotalMedalsAvailable();
		// The flag is cleared so a new battle hides medal progress again.
		m_baseDestroyed = false;
		
		// Reset the bars
		m_metalSlider.sliderValue = 0.0f;
		m_oilSlider.sliderValue = 0.0f;
		m_medalsSlider.sliderValue = 0.0f;
		
		// Setup the post strings showing total available
		m_oilLabel.m_postText	 = "/"+NGUIUtils.GetNiceNumber(m_totalOilAvailable);
		m_metalLabel.m_postText  = "/"+NGUIUtils.GetNiceNumber(m_totalMetalAvailable);
		m_medalsLabel.m_postText = "/"+NGUIUtils.GetNiceNumber(m_totalMedalsAvailable);
		
		// Reset all the labels to zero
		m_oilLabel.Set(0);
		m_metalLabel.Set(0);
		m_medalsLabel.Set(0);
		
		// Until the base is destroyed, the label shows the medal cost as a negative, so a cost of
		// 25 reads "-25".
		m_negativeMedalsLabel.gameObject.SetActive(true);
		m_medalsLabel.gameObject.SetActive(false);
		
		int medalCost = BattleRewardsController.Instance().GetMedalCost();
		
		m_negativeMedalsLabel.text = (-medalCost).ToString();
		
		// If the defender name is empty, the name and location labels keep their previous text.
		if( BattleController.Instance().m_defenderName != string.Empty )
		{
			m_targetName.text = BattleController.Instance().m_defenderName;
			m_targetLocation.text = BattleController.Instance().m_baseData.GetRegionData().GetCityLeaderboardName();
		}
		else
		{
			Debug.LogWarning("Don't have a defender name. Don't know what to show on BattleHUDResources");
		}
	}
	
	void OnRewardsCollected(int oil, int metal)
	{
		m_oilLabel.Go(oil);
		m_metalLabel.Go(metal);
		
		// The zero checks avoid dividing by zero; for example, 300 oil of 1200 sets the oil bar to
		// 0.25.
		if( m_totalMetalAvailable > 0 )
		{
			m_metalSlider.sliderValue = (float)metal / (float)m_totalMetalAvailable;
		}
		if( m_totalOilAvailable > 0 )
		{
			m_oilSlider.sliderValue = (float)oil / (float)m_totalOilAvailable;			
		}
	}
	
	void OnMedalsCollected(int medals)
	{
		// The hidden label is still updated, so it already holds the right count when it is
		// revealed.
		m_medalsLabel.Go(medals);
		
		if( m_baseDestroyed && m_totalMedalsAvailable > 0 )
		{
			// The bar uses the ticker's target value, not the argument.
			m_medalsSlider.sliderValue = (float)m_medalsLabel.GetCurrentTarget() / (float)m_totalMedalsAvailable;
		}
	}
	
	void OnStarRewarded(int stars, BattleRewardsController.eStarReward reason)
	{
		if( reason == BattleRewardsController.eStarReward.BASE_DESTROYED )
		{
			m_negativeMedalsLabel.gameObject.SetActive(false);
			m_medalsLabel.gameObject.SetActive(true);
			m_baseDestroyed = true;
		
			// This catches the bar up with medals collected before the base fell; a target of 40
			// of 160 gives 0.25.
			if( m_totalMedalsAvailable > 0 )
			{
				m_medalsSlider.sliderValue = (float)m_medalsLabel.GetCurrentTarget() / (float)m_totalMedalsAvailable;
			}
		}
	}	
}
