/*
 * Drives recording and playback of battle replays and switches between idle, record and playback
 * modes. StartRecording opens a RecordStream, the Record* calls fill it, and StopRecording saves
 * and uploads it. PlayReplay downloads a file, and a successful load switches to playback; after
 * that, StartPlayback and per-frame UpdatePlayback feed events back into the game. Awake publishes
 * the single instance. Start creates the parameter serialiser, the ReplayUtils registry and the
 * logic-helper child that stream reading and event recording depend on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;




public class ReplayManager : MonoBehaviour
{
	public	enum	eMode { IDLE, RECORD, PLAYBACK }
	
	
	private eMode			m_mode			        = eMode.IDLE;
	private RecordStream	m_recordStream 	        = null;
	private PlaybackStream	m_playbackStream	    = null;
	
	private AmazonS3 		m_amazonS3		        = null;
	private ReplayLogicHelper m_logicHelper	        = null;
	private EventParamSerialiser m_paramSerialiser  = null;
	
	
	private static ReplayManager g_instance = null;
	
	private void Awake()
	{
		g_instance	= this;
	}
	
	
	private void Start()
	{
		m_paramSerialiser = new EventParamSerialiser();
		
		gameObject.AddComponent<ReplayUtils>();
		
		GameObject logicHelperObj = new GameObject("LogicHelper");
		logicHelperObj.transform.parent = transform;
		m_logicHelper = logicHelperObj.AddComponent<ReplayLogicHelper>();
		
		m_amazonS3 = gameObject.GetComponent<AmazonS3>();
	}
	
	
	// RECORD FUNCTIONS
	
	public void StartRecording()
	{
		m_recordStream	= new RecordStream();
		m_mode			= eMode.RECORD;
		
		// The attack time is stored as whole seconds of server time.
		m_recordStream.attackTime = (int)ServerTime.GetCurrentTimeInSeconds();
	}


	public void StopRecording(float time, bool upload = true)
	{
		if (m_mode == eMode.RECORD)
		{
			m_mode = eMode.IDLE;
			
			// upload record file
			if (upload)
			{
				byte[] data = m_recordStream.Save();
				// The local player is the attacker and the recorded base's owner is the defender,
				// the same roles PlayReplay uses to rebuild this filename.
				string filename = GetReplayFilename(PlayerData.GetPlayerID(), m_recordStream.defenderName);
				m_amazonS3.PutFile(filename, data, ReplayUploaded);
			}
			
			// The stream is dropped whether or not it was uploaded, so with upload false the
			// recording is discarded.
			m_recordStream = null;
		}
	}
	
	
	private void ReplayUploaded(bool success, byte[] data)
	{
		if (!success)
		{
			Debug.LogWarning("Replay upload failed!");
		}
	}
	
	
	public void RecordBaseData(BaseData baseData)
	{
		if (m_mode == eMode.RECORD)
		{
			m_recordStream.AddBaseData(baseData);
		}
	}

	public void RecordAttackerData(string attackerName, string attackerCountry, TankInventory inventory)
	{
		if (m_mode == eMode.RECORD)
		{
			m_recordStream.AddAttackerData(attackerName, attackerCountry, inventory);
		}
	}
	
	public void RecordAvailableRewards(GetAttackDataLogic.AttackResults rewards)
	{
		if (m_mode == eMode.RECORD)
		{
			m_recordStream.AddRewardsData(rewards);
		}
	}

	public void RecordEvent(float time, ReplayableObject target, string message, List<object> parameters = null)
	{
		if (m_mode == eMode.RECORD)
		{
			if (target == null)
			{
				// Events without a target go to the logic helper and are replayed through the
				// ReplayLogicHelper method named by message.
				target = m_logicHelper.replayable;
			}
			
			// The target must be registered in ReplayUtils; otherwise the event is dropped with an
			// error.
			if (!ReplayUtils.IsValidReplayableObject(target.m_id))
			{
				Debug.LogError("ERROR: trying to record event for unknown target");
				return;
			}
			
			m_recordStream.AddEvent(time, target.m_id, message, parameters);
		}
	}
	
	
	
	public void StartPlayback()
	{
		// Acts only once a replay has loaded, and rewinds the stream to its first event.
		if (m_mode == eMode.PLAYBACK)
		{	
			m_playbackStream.StartPlayback();
		}
	}	

	
	public void StopPlayback()
	{
		if (m_mode == eMode.PLAYBACK)
		{
			m_mode = eMode.IDLE;
			m_playbackStream = null;
		}
	}
	
	
	public bool UpdatePlayback(float time)
	{
		// Returns true while in playback, so callers know events up to this time were processed.
		if (m_mode == eMode.PLAYBACK)
		{
			m_playbackStream.Update(time);
			return true;
		}
		
		return false;
	}
	
	
	public float GetReplayDuration()
	{
		if (m_mode == eMode.PLAYBACK)
		{
			return m_playbackStream.GetDuration();
		}
		
		return 0.0f;
	}
	
	public delegate void ReplayAvailableCallback(bool available);
	private ReplayAvailableCallback m_availableCallback = null;
	public void PlayReplay(string attacker, string defender, ReplayAvailableCallback callback = null)
	{
		// A pending non-null callback blocks new downloads until ReplayDownloaded fires it;
		// passing a null callback leaves this guard open.
		if (m_availableCallback == null)
		{
			m_availableCallback = callback;
			
			string filename = GetReplayFilename(attacker, defender);
			m_amazonS3.GetFile(filename, ReplayDownloaded);
		}
	}
	
	
	private void ReplayDownloaded(bool success, byte[] data)
	{
		if (success && data != null)
		{
			m_playbackStream = new PlaybackStream();
			// The mode becomes PLAYBACK only on a successful load; a failed download or load
			// reports false to the callback and leaves the mode unchanged.
			if (m_playbackStream.Load(data))
			{
				m_mode	= eMode.PLAYBACK;
				
				// load the battle
				BaseData baseData = m_playbackStream.GetBaseData();
				ReplayAttackScreen screen = FEScreenManager.Instance().FindScreenComponent<ReplayAttackScreen>("ReplayScreen");
				screen.Init(baseData, m_playbackStream.Rewards, m_playbackStream.AttackerName, m_playbackStream.AttackerCountry, 
							m_playbackStream.AttackTime, m_playbackStream.GetAttackerTankInventory());
				// The battle controller gets the recorded defender and base with no point of
				// interest before the switch to the replay state.
				BattleController.Instance().m_defenderName = baseData.GetPlayerID();
				BattleController.Instance().m_baseData = baseData;
				BattleController.Instance().m_poi = null;
				
				GameStateController.Instance().SwitchToState(GameStateController.eState.Replay); 
			}
			else
			{
				Debug.LogWarning("Failed to load replay data!");
				success = false;
			}
		}
		
		if (m_availableCallback != null)
		{
			m_availableCallback(success);
			m_availableCallback = null;
		}
	}

	
	private string GetReplayFilename(string attacker, string defender)
	{
		// The filename joins R2Signature.Md5Sum of the defender, then of the attacker, with an
		// underscore and a .rpl suffix, so saving and loading must pass both sides in the same
		// roles.
		return R2Signature.Md5Sum(defender) + "_" + R2Signature.Md5Sum(attacker) + ".rpl";
	}

	public int GetPlaybackVersion() {
		// Requires a loaded playback stream.
		return m_playbackStream.Version;
	}
	
	public int GetRecordVersion() {
		return RecordStream.Version;
	}
	
	
	public eMode Mode
	{
		get{ return m_mode; }
	}
	
	
	public EventParamSerialiser ParamSerialiser
	{
		get{ return m_paramSerialiser; }
	}
	
	
	public static ReplayManager	Instance()
	{
		return	g_instance;
	}
};
