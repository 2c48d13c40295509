/*
 * Fills a popup with one achievement level's name, description, reward and trophy tier. Init must
 * run before the screen is shown, because it writes to the labels and icons cached in Awake. When
 * the screen transition starts, the screen's state machine is reset to "Collect". The next button
 * moves it to "Exit" and pops the screen off the screen manager.
 */
using UnityEngine;

public class AchievementUnlockScreen : MonoBehaviour
{
	private UILabel m_nameLabel;
	private UILabel m_descriptionLabel;
	private UILabel m_rewardCountLabel;
	
	private UISprite m_gemsIcon;
	private UISprite m_medalsIcon;
	
	private SimpleStateMachine m_trophyState;
	
	private GOStateMachine m_stateMachine;
	
	void Awake()
	{	
		m_stateMachine = gameObject.GetComponent<GOStateMachine>();
		
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_AchievementNameLabel");
		m_descriptionLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_AchievementDetailLabel");
		m_rewardCountLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_RewardCount");
		
		m_gemsIcon = GameObjectUtils.GetChildComponent<UISprite>(transform, "GemsIcon");
		m_medalsIcon = GameObjectUtils.GetChildComponent<UISprite>(transform, "MedalsIcon");
		
		m_trophyState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "TrophyStates");
	}
	
	private void OnTransitionToScreenStarted()
	{
		m_stateMachine.DisableAllStates();
		m_stateMachine.SetState("Collect");
	}

	public void Init(AchievementType type, int level)
	{
		AchievementParams achParams = GameParams.Instance().m_achievementParams;
		AchievementId id = GameParams.Instance().m_achievementParams.GetId(type, level);
		
		int gems, medals;
		GameParams.Instance().m_achievementParams.GetAchievementReward(id, out gems, out medals);
		
		// Only one reward icon is ever shown. Medals take priority whenever the medal reward is
		// positive; otherwise the gem count is shown, even when it is zero.
		if (medals > 0)
		{
			m_medalsIcon.gameObject.SetActive(true);
			m_gemsIcon.gameObject.SetActive(false);
			m_rewardCountLabel.text = string.Empty + medals;
		}
		else
		{
			m_medalsIcon.gameObject.SetActive(false);
			m_gemsIcon.gameObject.SetActive(true);
			m_rewardCountLabel.text = string.Empty + gems;
		}
			
		// The displayed target for this level is passed into the description text, so the same
		// achievement type reads differently at each level.
		int target = achParams.GetDisplayedTarget(type, level);
	
		m_nameLabel.text = AchievementParams.GetAchievementName(type);
		m_descriptionLabel.text = AchievementParams.GetAchievementDescription(type, target);
	
		int count = achParams.GetLevelCount(type);
		// A type with a single level always shows the gold trophy. For other types, levels 0, 1
		// and 2 map to bronze, silver and gold, and any other level leaves the trophy state as it
		// was.
		if (count == 1)
		{
			m_trophyState.SetState("Gold");
		}
		else
		{
			switch (level)
			{
			case 0:
				m_trophyState.SetState("Bronze");
				break;
			case 1:
				m_trophyState.SetState("Silver");
				break;
			case 2:
				m_trophyState.SetState("Gold");
				break;
			}
		}
	}

	private void OnNextClicked()
	{		
		m_stateMachine.SetState("Exit");
		
		FEScreenManager.Instance().PopScreen(string.Empty);
	}
}
