// The start's part for the tutorial: the intro screen with the clip it plays before the first battle, the results screen's
// return buttons the lessons wait on and point at, and a TutorialTarget on each object the lessons switch by name
// on the screens the start sets up; the buttons their arrows point at send their screen's handler when clicked.
using UnityEngine;

public static partial class GameHost
{
	static void TutorialScreens(GameObject root)
	{
		GameObject intro = Screen(root, "TutorialIntro");
		GameObject clip = Child(intro, "Intro");
		clip.AddComponent<Animation>().AddClip(new AnimationClip { length = 3f }, "TutorialIntro");
		TutorialIntroScreen screen = intro.AddComponent<TutorialIntroScreen>();
		screen.m_animationRoot = clip;
		screen.m_animationName = "TutorialIntro";
		Widgets(root.transform.Find("AttackBaseResults").gameObject, "ReturnToBase", "ReturnToBaseCentre");
		foreach (string path in new string[] { "ViewBase/ConstructionTank", "ViewBase/2_QuickMatch", "ViewBase/0_Map", "ViewBase/3_RivalList", "ViewBase/BottomLeft",
			"ViewBase/QuickAction", "ViewBase/Shop", "AttackEnemyBase/BottomLeftButton", "AttackEnemyBase/Time", "AttackBaseResults/BottomLeft", "AttackBaseResults/ReturnToBaseCentre",
			"TargetBaseOverview/BottomLeft", "ShopGems/BackButton", "RivalsList/ReplayButton", "SettingsScreen/ResetPassword", "CommonBase/AddGemsButton",
			"CommonBase/ConstructionQuick", "CommonBase/Gems/CurrentLabel", "CommonBase/Gems/InfiniteGems" })
		{
			// Only on the screens the start has (not every screen the lessons name is set up).
			if (root.transform.Find(path.Split('/')[0]) == null)
			{
				continue;
			}
			GameObject target = At(root, path);
			if (target.GetComponent<TutorialTarget>() == null)
			{
				target.AddComponent<TutorialTarget>();
			}
		}
		Buttons(root, "ViewBase/Shop=OnShopClicked", "ViewBase/ContextMenu/FinishButton=OnFinishButton", "ViewBase/AttackButton=OnAttackMenuClicked",
			"ViewBase/2_QuickMatch=OnRandomAttackButton", "ViewBase/0_Map=OnAttackMapButton", "ViewBase/3_RivalList=OnRivalListButton", "ViewBase/QuickAction/Retaliate=OnRetaliateButton",
			"TankFactory/BuildButton=OnBuild", "TankFactory/PayButton=OnPayToComplete", "TankFactory/BackButton/Button=OnBackButton", "TargetBaseOverview/AttackButton=OnAttackClicked",
			"AttackBaseResults/ReturnToBaseCentre=OnReturnToBase");
	}
}
