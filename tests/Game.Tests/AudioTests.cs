using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// What the user would hear, as the start's AudioLog reports it: the music manager's tracks and fades as the game goes from
// sign-in to the base, an attack and back, and a tapped farm's sound on one of the sound manager's sources.
public class AudioTests : GameRun
{
	[Fact]
	public void TheMusicFollowsTheGameFromSignInToABattleAndBack()
	{
		EnterNewBase("bob", "Bob", 50.8264f, -0.1547f);
		EnterNewBase("alice", "Alice");
		m_server.SetUnits("ALICE", "Tank", 3);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Start("alice");
			RunUntil(InLocalBase);
			RunUntil(() => log.ToString().Contains("Music: AmbientBaseMusic at volume 1"));
			// The farm's sound, by its type, at the clip's volume of 0.75 with no distance or mix to lower it.
			BuildingsController.Instance().m_buildings.First(b => b.GetBuildingInstance().m_defID == "FARM_METAL_LV0").SendMessage("OnClick");
			RunUntil(() => Regex.IsMatch(log.ToString(), "Sound: Select(Oil|Metal) on source 0 at volume 0.75"));
			BattleTap tap = new GameObject("BattleTap").AddComponent<BattleTap>();
			tap.m_mode = "attack";
			tap.m_target = "Bob";
			for (int frame = 0; frame < 10000 && tap != null; frame++)
			{
				PlayerLoop.Step();
			}
			RunUntil(() => Regex.IsMatch(log.ToString(), "Music: WinMusic[\\s\\S]*Music: AmbientBaseMusic at volume 1"));
		}
		finally
		{
			Console.SetOut(console);
		}
		// The theme fades out over the base's first entry, and the base's track fades in; then each state's track in turn.
		string[] music = log.ToString().Split('\n').Where(l => l.StartsWith("Music: ")).Select(l => l.Substring(7, l.IndexOf(" (") - 7)).ToArray();
		Assert.Equal(new string[] { "ThemeMusic at volume 1", "ThemeMusic fading out", "AmbientBaseMusic fading in", "AmbientBaseMusic at volume 1" }, music.Take(4));
		string[] tracks = music.Select(l => l.Split(' ')[0]).Where((t, i) => i == 0 || t != music[i - 1].Split(' ')[0]).ToArray();
		Assert.Equal(new string[] { "ThemeMusic", "AmbientBaseMusic", "PreBattleMusic", "BattleMusic", "WinMusic", "AmbientBaseMusic" }, tracks);
	}
}
