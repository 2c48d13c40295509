/*
 * Lists every achievement type in a draggable list, sorted so that claimable types come first,
 * then in-progress types ordered by their next level's display order, then fully unlocked types.
 * On each transition it recalculates unlock status, re-sorts, rebinds the list and refreshes a
 * claimed/total counter. AchievementClaimed submits the claim, re-sorts, refreshes the visible
 * icons, prepares the unlock popup with the claimed type and level, and pushes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AchievementsScreen : MonoBehaviour
{	
	private DraggableList m_list;
	
	private int m_firstIndex;
	
	private List<AchievementType> m_achievements = new List<AchievementType>();
	private UILabel m_achievementCountLabel;
	Dictionary<AchievementType, int> displayOrderForAchievement = new Dictionary<AchievementType, int>();
	
	void Awake()
	{
		m_list = GetComponentInChildren<DraggableList>();
		
		m_achievements.AddRange(Enum.GetValues(typeof(AchievementType)) as AchievementType[]);
		
		m_achievementCountLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_AchievementCount");
	}
	
	void OnTransitionToScreenStarted()
	{
		PlayerData.GetAchievements().CalculateUnlockStatus(true);

		SortAchievementList();
		
		m_list.SetSourceDataCount(ConfigureButton, m_achievements.Count, m_firstIndex);
		
		UpdateAchievementCount();
	}

	void SortAchievementList()
	{
		// cache all of the data ahead of time to prevent the achievement state from changing while sorting
		displayOrderForAchievement.Clear();
		foreach (AchievementType type in m_achievements)
		{
			// Sort key: -1 when a type has unlocked levels that are not yet claimed. Otherwise the
			// display order of the next level is used, and a fully unlocked type gets 1000 plus
			// its last level's order. For example, 3 of 3 levels unlocked with a last-level order
			// of 5 gives 1005, which places it after any type whose key is below 1000.
			int sortCode = 1;
			
			int unlocked = PlayerData.GetAchievements().GetUnlockedLevels(type);
			int claimed = PlayerData.GetAchievements().GetClaimedLevels(type);
		
			if (claimed < unlocked)
			{
				sortCode = -1;
			}
			else
			{
				int levelCount = GameParams.Instance().m_achievementParams.GetLevelCount(type);
				if (unlocked == levelCount)
				{
					sortCode = (1000+GameParams.Instance().m_achievementParams.GetDisplayOrder(type, levelCount - 1));
				}
				else
				{
					sortCode = GameParams.Instance().m_achievementParams.GetDisplayOrder(type, unlocked);
				}
			}
			
			displayOrderForAchievement[type] = sortCode;
		}
		
		// List.Sort is not stable, so types with equal keys may swap places between sorts.
		m_achievements.Sort(
			delegate (AchievementType a, AchievementType b)
			{
				return displayOrderForAchievement[a].CompareTo(displayOrderForAchievement[b]);
			});
	}
	
	void UpdateAchievementCount()
	{
		// Counts individual achievement levels (ids), not types, so the total is the number of
		// AchievementId values.
		AchievementId[] all = Enum.GetValues(typeof(AchievementId)) as AchievementId[];

		int claimed = 0;
		int total = all.Length;
		foreach (AchievementId id in all)
		{
			if (PlayerData.GetAchievements().IsClaimed(id))
			{
				++claimed;
			}
		}
		
		m_achievementCountLabel.text = claimed + " / " + total;
	}
	
	void ConfigureButton(Transform button, int index)
	{
		AchievementOverviewWidget widget = button.GetComponent<AchievementOverviewWidget>();
		
		widget.Configure(m_achievements[index]);
	}

	public void AchievementClaimed(AchievementType type)
	{
		// The number of levels claimed so far, read before the claim is submitted, is the
		// zero-based index of the level being claimed. It is passed to both the claim and the
		// popup; for example, with one level already claimed, level 1 is claimed and the popup
		// shows silver.
		int level = PlayerData.GetAchievements().GetClaimedLevels(type);
		
		ClaimAchievementLogic logic = new ClaimAchievementLogic(type, level);
		logic.Submit(null);
		
		SortAchievementList();
		
		m_list.ReconfigureIcons();
		
		AchievementUnlockScreen screen = FEScreenManager.Instance().FindScreenComponent<AchievementUnlockScreen>("AchievementUnlock");
		
		screen.Init(type, level);
		FEScreenManager.Instance().PushScreen("AchievementUnlock");
		
		UpdateAchievementCount();
	}
}
