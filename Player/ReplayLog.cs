// The start's log of replays: a recording's start and stop, a playback's start with what was recorded, each event played
// back as the battle's receivers take it, and the result the replay screen shows at the end.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the last replay mode seen, so each start and stop of a recording or playback is logged
/// once, when the mode changes, and a playback's end result once per playback.
/// </summary>
public class ReplayLog : MonoBehaviour
{
	/// <summary>
	/// Starts as IDLE, so a RECORD or PLAYBACK mode found in the first frame with a battle is
	/// logged as a start.
	/// </summary>
	private ReplayManager.eMode m_mode = ReplayManager.eMode.IDLE;
	/// <summary>
	/// Set once the end result is logged and cleared when a playback starts, so each playback logs
	/// its result only once.
	/// </summary>
	private bool m_ended;

	private void Update()
	{
		ReplayManager replays = ReplayManager.Instance();
		// Nothing is logged until both the replay manager and a battle exist, and the mode is not
		// followed in the meantime.
		if (replays == null || BattleController.Instance() == null)
		{
			return;
		}
		BattleController battle = BattleController.Instance();
		// The receivers of played-back events: the battle controller and the replay's logic helper.
		foreach (Transform target in new Transform[] { battle.transform, replays.transform.Find("LogicHelper") })
		{
			// The check keeps one ReplayEventLog per receiver across frames; a missing LogicHelper
			// child is skipped.
			if (target != null && target.GetComponent<ReplayEventLog>() == null)
			{
				target.gameObject.AddComponent<ReplayEventLog>();
			}
		}
		ReplayAttackScreen screen = FEScreenManager.Instance() != null ? FEScreenManager.Instance().FindScreenComponent<ReplayAttackScreen>("ReplayScreen") : null;
		// Compared with the last mode seen, so a switch straight from RECORD to PLAYBACK logs a
		// playback start with no stop line.
		if (replays.Mode != m_mode)
		{
			if (replays.Mode == ReplayManager.eMode.RECORD)
			{
				Debug.Log("Replay: recording the attack of " + PlayerData.GetPlayerID() + " on " + battle.m_defenderName + " (replay format " + replays.GetRecordVersion() + ")");
			}
			else if (replays.Mode == ReplayManager.eMode.PLAYBACK)
			{
				m_ended = false;
				Debug.Log("Replay: playing back the attack of " + Label(screen, "CODE_PlayerName") + " on " + battle.m_defenderName + " (" + Label(screen, "CODE_AttackDate") + "), "
					+ replays.GetReplayDuration() + " s recorded, format " + replays.GetPlaybackVersion());
			}
			else
			{
				// The mode before the change tells which one stopped, so a change from PLAYBACK is
				// logged as the playback stopping.
				Debug.Log("Replay: " + (m_mode == ReplayManager.eMode.RECORD ? "recording stopped" : "playback stopped"));
			}
			// Stored only after logging, because the stop line above reads the old mode.
			m_mode = replays.Mode;
		}
		// Checked on every frame of a playback; the result is logged on the first frame the
		// screen's state machine targets ReplayEnd.
		if (!m_ended && m_mode == ReplayManager.eMode.PLAYBACK && screen.GetComponent<GOStateMachine>().IsTargetState("ReplayEnd"))
		{
			m_ended = true;
			Debug.Log("Replay: the replay screen shows the end: base " + (battle.IsBaseDestroyed() ? "destroyed" : "held") + ", oil lost " + Label(screen, "CODE_OilLabel")
				+ ", metal lost " + Label(screen, "CODE_MetalLabel") + ", medals " + Label(screen, battle.IsBaseDestroyed() ? "CODE_MedalsLost" : "CODE_MedalsWon"));
		}
	}

	private static string Label(ReplayAttackScreen screen, string name)
	{
		// If no label has the given name, the fallback looks for a label named CODE_MedalLabel
		// under the child of that name.
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(screen.transform, name) ?? GameObjectUtils.GetChildComponent<UILabel>(GameObjectUtils.FindChildTransform(screen.transform, name), "CODE_MedalLabel");
		return label.text;
	}
}

// Beside each receiver of replay events: writes down every event played back, at the battle time it is played.
public class ReplayEventLog : MonoBehaviour
{
	/// <summary>
	/// Each method carries the name of a message the receivers take; Unity's SendMessage calls a
	/// method of that name on every component of the object, private ones included, so this
	/// component sees each event alongside its receiver.
	/// </summary>
	private void DoSpawnAttacker(List<object> p) { Log("DoSpawnAttacker", p); }
	private void DoSpawnDefender(List<object> p) { Log("DoSpawnDefender", p); }
	private void OnBattleStarted(List<object> p) { Log("OnBattleStarted", p); }
	private void SetBattleMultipliers(List<object> p) { Log("SetBattleMultipliers", p); }
	private void ReplayEndOfBattle(List<object> p) { Log("ReplayEndOfBattle", p); }
	private void ManualPath(List<object> p) { Log("ManualPath", p); }
	private void LaunchMissile(List<object> p) { Log("LaunchMissile", p); }
	private void DropBomb(List<object> p) { Log("DropBomb", p); }
	private void SetUnitPosition(List<object> p) { Log("SetUnitPosition", p); }
	private void AddHaltRequest(List<object> p) { Log("AddHaltRequest", p); }
	private void RemoveHaltRequest(List<object> p) { Log("RemoveHaltRequest", p); }
	private void SetSpeed(List<object> p) { Log("SetSpeed", p); }
	private void SetBattleChoice(List<object> p) { Log("SetBattleChoice", p); }
	private void OnPathComplete(List<object> p) { Log("OnPathComplete", p); }
	private void SetTarget(List<object> p) { Log("SetTarget", p); }
	private void OnKilled(List<object> p) { Log("OnKilled", p); }

	private static void Log(string message, List<object> p)
	{
		// The battle's elapsed time is printed with two decimals and the parameters
		// comma-separated: at 12.346 s, SetSpeed with the parameter 2 gives "Replay: 12.35 s
		// SetSpeed(2)".
		Debug.Log("Replay: " + BattleController.Instance().GetTimeElapsed().ToString("0.00") + " s " + message + "(" + string.Join(", ", p.Select(Show)) + ")");
	}

	/// <summary>
	/// Shortens bulky parameters: a tank definition becomes its ID, and a point array or path
	/// becomes its number of points; anything else uses ToString.
	/// </summary>
	private static string Show(object param)
	{
		if (param is TankDefinition tank)
		{
			return tank.ID;
		}
		if (param is Vector3[] points)
		{
			return points.Length + " points";
		}
		if (param is Pathfinding.Path path)
		{
			return "path of " + path.vectorPath.Length + " points";
		}
		return param.ToString();
	}
}
