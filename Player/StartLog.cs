// The start's log of how far the game has got: the server's connectivity, the parameter files held and the game's state, each line when it changes.
using UnityEngine;

public class StartLog : MonoBehaviour
{
	private string m_connectivity;
	private string m_versions;
	private string m_state;

	private void Update()
	{
		if (ServerController.Instance() != null)
		{
			Report(ref m_connectivity, ServerController.Instance().GetState().ToString(), "server at " + ServerController.Instance().GetServerURL() + ": ");
		}
		GameData data = GameData.Instance();
		if (data != null && data.IsReady())
		{
			string versions = data.GetTanksVersion() + " " + data.GetBuildingsVersion() + " " + data.GetGameParamsVersion() + " " + data.GetSegmentationVersion() + " " + data.GetGameTweaksVersion();
			if (versions != m_versions)
			{
				m_versions = versions;
				Debug.Log("Start: parameter files held: " + TankStore.Instance().GetAllDefinitions().Count + " tanks, " + CountBuildings() + " buildings (versions tanks, buildings, game, segment, tweaks: " + versions + ")");
			}
		}
		GameStateController states = GameStateController.Instance();
		if (states != null)
		{
			Report(ref m_state, states.GetTargetState() + (states.IsStateSwitchInProgress() ? " (switching)" : string.Empty), "game state: ");
		}
	}

	// Building definitions by the base level that unlocks them, over every base level.
	private static int CountBuildings()
	{
		int count = 0;
		for (int level = 0; level < GameParams.Instance().m_baseParams.m_params.Length; level++)
		{
			count += BuildingStore.Instance().GetBuildingsUnlockedAtLevel(level).Count;
		}
		return count;
	}

	private static void Report(ref string last, string now, string what)
	{
		if (now != last)
		{
			last = now;
			Debug.Log("Start: " + what + now);
		}
	}
}
