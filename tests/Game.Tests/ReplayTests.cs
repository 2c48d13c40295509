using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Replays: a battle's events recorded, compressed, stored on the server stand-in, fetched and played back.
public class ReplayTests : GameRun
{
	// Where played-back events land: each message, as the battle's own receivers take it, written down.
	class Probe : MonoBehaviour
	{
		/// <summary>
		/// One entry per message received, as "Name(param, param)" with each parameter passed
		/// through Show, in order of arrival; the test compares the whole list at once.
		/// </summary>
		public List<string> m_log = new List<string>();

		/// <summary>
		/// Each receiver is named after one of the five recorded messages and takes the message's
		/// parameter list.
		/// </summary>
		void DoSpawnAttacker(List<object> p) { Log("DoSpawnAttacker", p); }
		void SetTarget(List<object> p) { Log("SetTarget", p); }
		void OnPathComplete(List<object> p) { Log("OnPathComplete", p); }
		void OnKilled(List<object> p) { Log("OnKilled", p); }
		void ReplayEndOfBattle(List<object> p) { Log("ReplayEndOfBattle", p); }

		void Log(string message, List<object> p)
		{
			m_log.Add(message + "(" + string.Join(", ", p.Select(Show)) + ")");
		}
	}

	/// <summary>
	/// Turns a parameter into text so that a value rebuilt by loading can be compared with the one
	/// sent: a tank by its ID, a Vector3 array as its points in brackets separated by spaces, a
	/// Path as "path" followed by its vectorPath in the same form, and anything else by ToString.
	/// </summary>
	static string Show(object param)
	{
		if (param is TankDefinition tank)
		{
			return tank.ID;
		}
		if (param is Vector3[] points)
		{
			return "[" + string.Join(" ", points) + "]";
		}
		if (param is Pathfinding.Path path)
		{
			return "path" + Show(path.vectorPath);
		}
		return param.ToString();
	}

	/// <summary>
	/// The results carry the bot's base data (player id RECRUIT_BOT, as asserted below) and the
	/// rewards on offer, which feed the record's base and rewards sections.
	/// </summary>
	GetAttackDataLogic.AttackResults TutorialBot()
	{
		GetTutorialBotLogic bot = new GetTutorialBotLogic(0);
		bot.Submit();
		RunUntil(bot.IsFinished);
		return bot.GetResults();
	}

	[Fact]
	public void ARecordedBattleSavedAndLoadedBackGivesTheSameEvents()
	{
		CreateAccount("phone", "Alice");
		GetAttackDataLogic.AttackResults rewards = TutorialBot();
		Probe probe = new GameObject("Probe").AddComponent<Probe>();
		ReplayableObject target = probe.gameObject.AddComponent<ReplayableObject>();
		TankDefinition tank = TankStore.Instance().GetTankAtLevel(TankDefinition.TankType.Tank, 0);
		Pathfinding.Path path = new Pathfinding.Path();
		path.vectorPath = new Vector3[] { new Vector3(1f, 0f, 2f), new Vector3(3.5f, 0f, -4f) };
		// The parameters cover each type Show handles, plus int, float and bool values, so the
		// save and load must keep every one of them.
		List<List<object>> sent = new List<List<object>>
		{
			new List<object> { tank, new Vector3(10f, 0f, -20.5f), 0, new Vector3[] { Vector3.zero, new Vector3(5f, 0f, 5f) } },
			new List<object> { 0, new Vector3(7f, 0f, 8f), 1001, new Vector3(7.25f, 0f, 8f) },
			new List<object> { 0, new Vector3(9f, 0f, 9f), 90f, path },
			new List<object> { 1001 },
			new List<object> { false, true, 120, 80, 12, 3 },
		};
		string[] messages = { "DoSpawnAttacker", "SetTarget", "OnPathComplete", "OnKilled", "ReplayEndOfBattle" };
		// The third and fourth events share 4.25 s, and the last, at 9 s, sets the playback's
		// duration.
		float[] times = { 0.5f, 1f, 4.25f, 4.25f, 9f };

		RecordStream record = new RecordStream();
		// A fixed attack time, so it can be compared exactly after loading.
		record.attackTime = 1700000000;
		record.AddBaseData(rewards.m_baseData);
		record.AddAttackerData("ALICE", "GB", PlayerData.GetTankInventory());
		record.AddRewardsData(rewards);
		for (int i = 0; i < sent.Count; i++)
		{
			record.AddEvent(times[i], target.m_id, messages[i], sent[i]);
		}
		PlaybackStream playback = new PlaybackStream();
		// Load takes the saved output and returns true when it reads it.
		Assert.True(playback.Load(record.Save()));

		Assert.Equal(("ALICE", "GB", 1700000000, 9f), (playback.AttackerName, playback.AttackerCountry, playback.AttackTime, playback.GetDuration()));
		Assert.Equal("RECRUIT_BOT", playback.GetBaseData().GetPlayerID());
		Assert.Equal(rewards.m_baseData.GetBuildingInventory().m_buildings.Count, playback.GetBaseData().GetBuildingInventory().m_buildings.Count);
		Assert.Equal((rewards.m_oilAvailable, rewards.m_medalCost), (playback.Rewards.m_oilAvailable, playback.Rewards.m_medalCost));
		playback.StartPlayback();
		// At this point only the events at 0.5 s and 1 s have arrived; both events at 4.25 s must
		// still wait.
		playback.Update(4f);
		Assert.Equal(2, probe.m_log.Count);
		// Reaching 9 s delivers the remaining three, including the end-of-battle event at exactly
		// 9 s.
		playback.Update(9f);
		Assert.Equal(sent.Select((p, i) => messages[i] + "(" + string.Join(", ", p.Select(Show)) + ")"), probe.m_log);
	}

	/// <summary>
	/// Submits a transaction and steps the game until it finishes; a failure fails the test with
	/// the transaction's handler id as its message.
	/// </summary>
	static void Run(TransactionLogic logic)
	{
		logic.Submit();
		RunUntil(logic.IsFinished);
		Assert.True(logic.HasSucceded(), logic.GetHandlerID());
	}

	// Bob's new base is attacked by Alice, as the attack's transactions and the battle's recording calls go; the
	// battle itself lasts 3 s and destroys the base for 100 oil, 50 metal and 10 medals.
	void AliceAttacksBob(bool upload)
	{
		CreateAccount("bob", "Bob");
		CreateBaseLogic create = new CreateBaseLogic();
		create.Init(50.8204f, -0.1493f);
		Run(create);
		CreateAccount("alice", "Alice");
		GetAttackDataLogic attack = new GetAttackDataLogic("BOB");
		Run(attack);
		// The attack, the battle start and the recording must come before FinishBattleLogic,
		// mirroring a real battle's order.
		Run(new StartBattleLogic(0));
		ReplayManager replays = ReplayManager.Instance();
		ReplayableObject battle = BattleController.Instance().GetComponent<ReplayableObject>();
		// Recording runs start, base, attacker, rewards, events, then stop. StopRecording's upload
		// flag decides whether a replay exists for Bob to fetch.
		replays.StartRecording();
		replays.RecordBaseData(attack.GetResults().m_baseData);
		replays.RecordAttackerData(PlayerData.GetPlayerID(), PlayerData.GetRegionData().GetCountryID(), PlayerData.GetTankInventory());
		replays.RecordAvailableRewards(attack.GetResults());
		replays.RecordEvent(0f, battle, "OnBattleStarted", new List<object> { 120f });
		replays.RecordEvent(3f, battle, "ReplayEndOfBattle", new List<object> { false, true, 100, 50, 10, 3 });
		replays.StopRecording(3f, upload);
		FinishBattleLogic finish = new FinishBattleLogic("BOB");
		// The result matches the recorded end of battle: destroyed, with 100 oil, 50 metal and 10
		// medals.
		finish.SetResult(true, 100, 50, 10, 3);
		Run(finish);
		// Bob signs in and taps the replay on Alice's row of his rivals.
		Start("bob");
		new GameObject("ReplayTap").AddComponent<ReplayTap>().m_attacker = "ALICE";
	}

	/// <summary>
	/// Reads the text of the UILabel at the given path under the ReplayScreen.
	/// </summary>
	static string Label(string path)
	{
		return FEScreenManager.Instance().FindScreen("ReplayScreen").transform.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void AReplayStoredAndFetchedThroughTheServerPlaysToTheRecordedResult()
	{
		AliceAttacksBob(true);
		// Waits for the replay screen's state machine to target ReplayEnd, which means the
		// playback has reached its recorded end.
		RunUntil(() => FEScreenManager.Instance() != null && FEScreenManager.Instance().FindScreenComponent<GOStateMachine>("ReplayScreen").IsTargetState("ReplayEnd"));
		Assert.Equal(GameStateController.eState.Replay, GameStateController.Instance().GetTargetState());
		Assert.Equal(ReplayManager.eMode.PLAYBACK, ReplayManager.Instance().Mode);
		Assert.Equal(("ALICE", "BOB"), (Label("CODE_PlayerName"), BattleController.Instance().m_defenderName));
		Assert.True(BattleController.Instance().IsBaseDestroyed());
		// The medals lost show negated: 10 is displayed as "-10".
		Assert.Equal(("100", "50", "-10"), (Label("CODE_OilLabel"), Label("CODE_MetalLabel"), Label("CODE_MedalsLost/CODE_MedalLabel")));
		// Watched again hours later, the same spawn points are kept as in the hour of the attack.
		string spawnPoints = SpawnPoints();
		// Bob must be back at his base and idle before the clock is moved on and the replay is
		// tapped again.
		RunUntil(() => GameStateController.Instance().GetTargetState() == GameStateController.eState.LocalBase && Idle());
		Later(3 * 3600);
		new GameObject("ReplayTap").AddComponent<ReplayTap>().m_attacker = "ALICE";
		RunUntil(() => AttackerSpawner.GetInstances().Count > 0);
		Assert.Equal(spawnPoints, SpawnPoints());
	}

	static string SpawnPoints()
	{
		// Positions are sorted as strings, so the order in which spawners register does not affect
		// the comparison.
		return string.Join(" ", AttackerSpawner.GetInstances().Select(s => s.transform.position.ToString()).OrderBy(p => p));
	}

	[Fact]
	public void AMissingReplayIsReportedAndTheBaseStays()
	{
		// With no upload there is no stored replay, so the tap ends in a message dialog, and both
		// the game state and the replay manager stay as they were.
		AliceAttacksBob(false);
		RunUntil(() => FEScreenManager.Instance() != null && FEScreenManager.Instance().IsAtScreen("MessageDialog"));
		Assert.Equal(GameStateController.eState.LocalBase, GameStateController.Instance().GetTargetState());
		Assert.Equal(ReplayManager.eMode.IDLE, ReplayManager.Instance().Mode);
	}
}
