// The start's part for the leaderboards and rivals: the map state's screens (the board's title over the map, its players
// and its child regions, each list with the row template it copies), the rivals list, and the home base's rank message,
// each with the children the code looks up and no art.
using UnityEngine;

public static partial class GameHost
{
	static void LeaderboardScreens(GameObject root)
	{
		GameObject map = Screen(root, "LeaderboardScreen");
		Widgets(map, "CODE_LeaderboardName#", "CODE_LeaderboardNameShadow#", "CODE_TitleLabel#", "CODE_TitleLabelShadow#", "CODE_UpdatingWidget");
		// The map eases linearly to each board's place.
		map.AddComponent<LeaderboardMapScreen>().m_cameraPanEasing = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

		GameObject regions = Screen(root, "LeaderboardRegions");
		Part<SRUIGrid>(regions, "Regions");
		Widgets(regions, "Regions/RegionItem/CODE_NameLabel#", "Regions/RegionItem/CODE_Rank#", "Regions/RegionItem/CODE_Points#", "Regions/RegionItem/CODE_PlayerMarker",
			"Regions/RegionItem/CODE_ChildArrow");
		regions.AddComponent<RegionLeaderboardScreen>();

		// The lower list scrolls by the UI root's pixel size; the template row is copied into both grids.
		GameObject players = Screen(root, "LeaderboardPlayers", typeof(UIRoot));
		Widgets(players, "CODE_RegionButton#", "BottomLeft", "PlayerItem/CODE_NameLabel#", "PlayerItem/CODE_Rank#", "PlayerItem/CODE_Medals#", "PlayerItem/CODE_BaseLevel#",
			"PlayerItem/CODE_PlayerMarker");
		Part<PlayerFlag>(players, "PlayerItem/CODE_Flag");
		Widgets(players, "PlayerItem/CODE_State/Player", "PlayerItem/CODE_State/Immune", "PlayerItem/CODE_State/Attack", "PlayerItem/CODE_State/TooLow");
		Part<SimpleStateMachine>(players, "PlayerItem/CODE_State");
		players.transform.Find("PlayerItem").gameObject.AddComponent<PlayerListItem>();
		Part<SRUIGrid>(players, "CODE_TopGrid");
		Part<SRUIGrid>(players, "Players/CODE_PlayersGrid");
		players.transform.Find("Players").gameObject.AddComponent<SRDraggableGrid>();
		players.AddComponent<PlayerLeaderboardScreen>();

		GameObject rivals = BaseScreen(root, "RivalsList");
		string row = "Rivals/RivalItem/";
		Part<SRUIGrid>(rivals, "Rivals");
		Widgets(rivals, row + "NameLabel#", row + "CODE_BattlesLost#", row + "CODE_BattlesWon#", row + "AttackButton", row + "ImmuneButton", row + "ReplayButton",
			row + "CODE_RivalType/CODE_Bonus", row + "CODE_RivalType/CODE_BonusAmount#", row + "CODE_RivalType/CODE_BonusAmountShadow#", row + "CODE_RivalType/CODE_RivalType#",
			row + "CODE_RivalType/CODE_RivalTypeShadow#");
		Part<PlayerFlag>(rivals, row + "Flag");
		Part<SimpleStateMachine>(rivals, row + "CODE_RivalType/Level");
		GameObject item = rivals.transform.Find("Rivals/RivalItem").gameObject;
		item.AddComponent(typeof(BattleData).Assembly.GetType("RivalListItem"));
		// The row's attack button, which the rivals lesson's arrow points at.
		UIButtonMessage attack = Part<UIButtonMessage>(rivals, row + "AttackButton");
		attack.target = item;
		attack.functionName = "OnAttackClicked";
		if (rivals.GetComponent<RivalsListScreen>() == null)
		{
			rivals.AddComponent<RivalsListScreen>();
		}

		// The player's rank on one of its boards after another, over the home base.
		GameObject update = At(root.transform.Find("Home").gameObject, "LeaderboardUpdate");
		Widgets(update, "MessageLabel#");
		Animation clips = update.AddComponent<Animation>();
		foreach (string name in new string[] { "LeaderboardUpdate_In", "LeaderboardUpdate_Out" })
		{
			clips.AddClip(new AnimationClip { length = 0.5f }, name);
		}
		Component widget = update.AddComponent(typeof(BattleData).Assembly.GetType("LeaderboardUpdateWidget"));
		widget.GetType().GetField("m_transitionInAnimation").SetValue(widget, "LeaderboardUpdate_In");
		widget.GetType().GetField("m_transitionOutAnimation").SetValue(widget, "LeaderboardUpdate_Out");
		new GameObject("LeaderboardLog").AddComponent<LeaderboardLog>();
	}
}
