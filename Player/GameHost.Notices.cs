// The start's part for the notices HomeScreen puts before the base: the attacked screen, the repair screen, the level-up and
// the gem sale's screen, each with the children it looks up and its buttons, and no art.
using UnityEngine;

public static partial class GameHost
{
	static void NoticeScreens(GameObject root)
	{
		GameObject attacked = Screen(root, "YouHaveBeenAttackedV2");
		Widgets(attacked, "CODE_PlayerName#", "CODE_OilLabel#", "CODE_MetalLabel#", "CODE_MedalLabel#");
		attacked.AddComponent<YouHaveBeenAttackedScreen>();
		Part<PopScreenOnClick>(attacked, "CloseButton");
		GameObject repair = Screen(root, "RepairBase");
		Widgets(repair, "CODE_OilLabel#", "CODE_MetalLabel#");
		repair.AddComponent<RepairBaseScreen>();
		GameObject level = Screen(root, "LevelUp");
		Widgets(level, "CODE_Level#", "CODE_OilLabel#", "CODE_MetalLabel#", "CODE_GemsLabel#");
		level.AddComponent<LevelUpScreen>();
		// The sale's way to the gems shop is the shop's own, which asks the store for the packs first.
		Part<PopScreenOnClick>(Screen(root, "SaleIntro", typeof(GoToGemsShopConfirmationScreen)), "CloseButton");
		Buttons(root, "YouHaveBeenAttackedV2/ReplayButton=OnReplayClicked", "RepairBase/RepairButton=OnRepairClicked", "LevelUp/ClaimButton=OnClaimClicked",
			"SaleIntro/ShopButton=EnterGemsScreen");
	}
}
