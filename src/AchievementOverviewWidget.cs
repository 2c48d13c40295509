using UnityEngine;

// One row of the achievements list. It shows the first level not yet claimed: claimable once
// unlocked ("Claim"), else with the progress toward it ("InProgress"); with every level claimed it
// shows the last ("Complete"). The trophy shows the best level claimed so far.
public class AchievementOverviewWidget : MonoBehaviour
{
	private AchievementType m_type;
	private bool m_claimable;

	private UILabel m_nameLabel;
	private UILabel m_descriptionLabel;
	private UILabel m_progressLabel;
	private UILabel m_rewardLabel;
	private UISlider m_progressBar;
	private UISprite m_gemsIcon;
	private UISprite m_medalsIcon;
	private SimpleStateMachine m_trophyState;
	private SimpleStateMachine m_claimState;

	private void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_AchievementNameLabel");
		m_descriptionLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_AchievementDetailLabel");
		m_progressLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_ProgressLabel");
		m_rewardLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_RewardCount");
		m_progressBar = GameObjectUtils.GetChildComponent<UISlider>(transform, "CODE_ProgressBar");
		m_gemsIcon = GameObjectUtils.GetChildComponent<UISprite>(transform, "GemsIcon");
		m_medalsIcon = GameObjectUtils.GetChildComponent<UISprite>(transform, "MedalsIcon");
		m_trophyState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "TrophyStates");
		m_claimState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "ClaimStates");
	}

	public void Configure(AchievementType type)
	{
		m_type = type;
		AchievementParams achParams = GameParams.Instance().m_achievementParams;
		AchievementData achievements = PlayerData.GetAchievements();
		int levelCount = achParams.GetLevelCount(type);
		int claimed = achievements.GetClaimedLevels(type);
		int unlocked = achievements.GetUnlockedLevels(type);
		m_claimable = claimed < unlocked;
		int level = Mathf.Min(claimed, levelCount - 1);

		int target = achParams.GetDisplayedTarget(type, level);
		int progress = Mathf.Min(achievements.GetDisplayedProgress(type), target);
		SetLabel(m_nameLabel, AchievementParams.GetAchievementName(type));
		SetLabel(m_descriptionLabel, AchievementParams.GetAchievementDescription(type, target));
		SetLabel(m_progressLabel, NGUIUtils.GetNiceNumber(progress) + " / " + NGUIUtils.GetNiceNumber(target));
		if (m_progressBar != null)
		{
			m_progressBar.sliderValue = target > 0 ? (float)progress / target : 1f;
		}

		// Medals are shown when the level gives any, otherwise gems, as on the unlock screen.
		int gems, medals;
		achParams.GetAchievementReward(type, level, out gems, out medals);
		SetLabel(m_rewardLabel, (medals > 0 ? medals : gems).ToString());
		if (m_medalsIcon != null)
		{
			m_medalsIcon.gameObject.SetActive(medals > 0);
		}
		if (m_gemsIcon != null)
		{
			m_gemsIcon.gameObject.SetActive(medals <= 0);
		}

		if (m_trophyState != null)
		{
			// A one-level achievement has only gold; otherwise levels 1, 2, 3 claimed give bronze,
			// silver, gold.
			string[] trophies = { string.Empty, "Bronze", "Silver", "Gold" };
			m_trophyState.SetState(claimed == 0 ? string.Empty : (levelCount == 1 ? "Gold" : trophies[Mathf.Min(claimed, 3)]));
		}
		if (m_claimState != null)
		{
			m_claimState.SetState(m_claimable ? "Claim" : (claimed >= levelCount ? "Complete" : "InProgress"));
		}
	}

	private void OnClaimClicked()
	{
		if (!m_claimable)
		{
			return;
		}
		AchievementsScreen screen = GameObjectUtils.FindComponentInParents<AchievementsScreen>(transform);
		if (screen != null)
		{
			screen.AchievementClaimed(m_type);
		}
	}

	private static void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
