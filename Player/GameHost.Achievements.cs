// The start's part for achievements: their list, whose rows are made from a template, and the screen that shows a claimed
// level, each with the children it looks up, and no art.
using UnityEngine;

public static partial class GameHost
{
	static void AchievementScreens(GameObject root)
	{
		GameObject list = BaseScreen(root, "AchievementsScreen");
		if (list.GetComponent<AchievementsScreen>() != null)
		{
			return;
		}
		Widgets(list, "CODE_AchievementCount#");
		Part<PopScreenOnClick>(list, "BackButton");
		GameObject row = PlayerLoop.CreatePrefab("AchievementButton");
		Reward(row);
		Widgets(row, "CODE_ProgressLabel#", "ClaimStates/Claim", "ClaimStates/InProgress", "ClaimStates/Complete");
		Part<UISlider>(row, "CODE_ProgressBar");
		row.transform.Find("ClaimStates").gameObject.AddComponent<SimpleStateMachine>();
		row.AddComponent<AchievementOverviewWidget>();
		Part<DraggableList>(list, "List").m_buttonTemplate = row;
		list.AddComponent<AchievementsScreen>();
		GameObject unlock = BaseScreen(root, "AchievementUnlock", typeof(GOStateMachine));
		Reward(unlock);
		unlock.AddComponent<AchievementUnlockScreen>();
	}

	// What a row and the unlock screen both show of a level: its name and text, its reward and the trophy.
	static void Reward(GameObject parent)
	{
		Widgets(parent, "CODE_AchievementNameLabel#", "CODE_AchievementDetailLabel#", "CODE_RewardCount#", "TrophyStates/Bronze", "TrophyStates/Silver", "TrophyStates/Gold");
		Part<UISprite>(parent, "GemsIcon");
		Part<UISprite>(parent, "MedalsIcon");
		parent.transform.Find("TrophyStates").gameObject.AddComponent<SimpleStateMachine>();
	}
}
