// The start's part for region events and the server's messages: the war's screens with the children they look up (the
// standings' row among them) and the figures they set by key, the message dialog, and on the base's screen the widget
// that tells of changes in the standings.
using System;
using UnityEngine;

public static partial class GameHost
{
	static readonly string[] WAR_KEYS = { "event_name", "home_flag", "away_flag", "home_name", "away_name" };

	static void EventScreens(GameObject root)
	{
		GameObject war = BaseScreen(root, "EventGlobalWar");
		Bind(war, WAR_KEYS, "home_score", "away_score", "time_left");
		GameObject row = At(war, "List/Row");
		Widgets(row, "CODE_NameLabel#", "CODE_Rank#", "CODE_Points#", "CODE_BaseLevel#", "CODE_PlayerMarker", "CODE_HomeBackground", "CODE_AwayBackground");
		foreach (string state in new string[] { "Player", "Immune", "Attack", "TooLow" })
		{
			Widgets(row, "CODE_State/" + state);
		}
		Part<SimpleStateMachine>(row, "CODE_State");
		Part<PlayerFlag>(row, "CODE_Flag");
		Part<DownloadableUITexture>(row, "CODE_Points_Icon");
		row.AddComponent<EventGlobalWarListItem>();
		war.AddComponent<EventGlobalWarScreen>();

		GameObject start = BaseScreen(root, "EventGlobalWarStart");
		Bind(start, WAR_KEYS, "time_left");
		start.AddComponent<EventGlobalWarStartScreen>();

		GameObject results = BaseScreen(root, "EventGlobalWarResults");
		Bind(results, WAR_KEYS, "home_score", "away_score", "result_label");
		Widgets(results, "NumMedalsAwardedLabel#", "NumGemsAwardedLabel#");
		string[] states = { "GlobalWarWin", "GlobalWarLose", "Exit", "GemAward", "MedalAward" };
		GOStateMachine machine = results.AddComponent<GOStateMachine>();
		machine.m_states = Array.ConvertAll(states, s => new GOStateMachine.State { m_name = s, m_objects = new GameObject[] { At(results, "States/" + s) } });
		results.AddComponent<EventGlobalWarResultScreen>();

		GameObject message = BaseScreen(root, "ClientMessageDialog");
		Widgets(message, "Title#", "Message#");
		message.AddComponent<ClientMessageDialog>();

		GameObject update = At(root.transform.Find("ViewBase").gameObject, "GeneralUpdate");
		Widgets(update, "CODE_MessageLabel#");
		update.AddComponent<Animation>();
		update.AddComponent(typeof(GameData).Assembly.GetType("GeneralUpdateWidget"));
		new GameObject("EventLog").AddComponent<EventLog>();
	}

	// The screen's figures by key, each on a label of its name under Figures (a flag for a country code).
	static void Bind(GameObject screen, string[] keys, params string[] more)
	{
		string[] all = new string[keys.Length + more.Length];
		keys.CopyTo(all, 0);
		more.CopyTo(all, keys.Length);
		UIDataDictionary data = screen.AddComponent<UIDataDictionary>();
		data.m_bindings = Array.ConvertAll(all, key => new UIDataDictionary.Binding { m_key = key, m_widget = At(screen, "Figures/" + key) });
		foreach (string key in all)
		{
			if (key.EndsWith("_flag"))
			{
				screen.transform.Find("Figures/" + key).gameObject.AddComponent<PlayerFlag>();
			}
			else
			{
				screen.transform.Find("Figures/" + key).gameObject.AddComponent<UILabel>();
			}
		}
	}
}
