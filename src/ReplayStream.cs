/*
 * Defines the compressed binary replay format and the two classes that use it. ReplayStream holds
 * the battle header (attacker details, attack time, base data, rewards, tank inventory) and a
 * time-stamped event list. RecordStream fills these during a battle and Save writes them through
 * zlib. PlaybackStream.Load reads the same fields back in the same order, and Update then fires
 * the events whose time has passed. Event parameters go through
 * ReplayManager.Instance().ParamSerialiser, so that manager must exist whenever events are read or
 * written.
 */
using System;
using System.IO;
using UnityEngine;
using Ionic.Zlib;
using System.Collections.Generic;




public abstract class ReplayStream
{
	/// <summary>
	/// One recorded call: at m_time, send m_message with m_params to the replayable object whose id
	/// is m_target.
	/// </summary>
	protected class Event
	{
		public float    m_time	   = -1.0f;
		public int      m_target   = -1;
		public string   m_message;
		public List<object> m_params;
		
		
		public Event() 
		{
			m_params = new List<object>();
		}
		
		public Event(float time, int target, string message, List<object> parameters) 
		{
			m_time    = time;
			m_target  = target;
			m_message = message;
			m_params  = parameters;
		}
		
		
		/// <summary>
		/// Wire layout: float time, int32 target id, string message, int32 parameter count, then
		/// for each parameter a type-ID byte followed by its payload.
		/// </summary>
		public void Read(BinaryReader br)
		{
			m_time 		= br.ReadSingle();
			m_target 	= br.ReadInt32();
			m_message 	= br.ReadString();
			int paramCount   	= br.ReadInt32();
			m_params  	= new List<object>();
			for (int ii=0; ii<paramCount; ++ii)
			{
				// Create a generic param
				int typeID = br.ReadByte();
				// The blank default only tells Read which decoder to use; the value actually kept
				// is whatever Read returns.
				object eventParam = ReplayManager.Instance().ParamSerialiser.CreateType(typeID);
				
				// Populate it with a read
				m_params.Add(ReplayManager.Instance().ParamSerialiser.Read(br, eventParam));
			}
		}
		
		
		public	void	Write(BinaryWriter bw)
		{
			bw.Write(m_time);
			bw.Write(m_target);
			bw.Write(m_message);
			// A null parameter list is written as zero parameters.
			int paramCount = (m_params == null) ? 0 : m_params.Count;
			bw.Write(paramCount);
			for (int ii=0; ii<paramCount; ++ii)
			{
				// Find out it's type and write it out
				if (m_params[ii] == null)
				{
					Debug.LogError("NULL PARAM: " + ii + " on message: " + m_message);
				}
				
				// The type ID is written as one byte, so it must fit the serialiser's list index.
				int typeID = ReplayManager.Instance().ParamSerialiser.GetTypeID(m_params[ii].GetType());
				bw.Write((byte)typeID);
				ReplayManager.Instance().ParamSerialiser.Write(bw, m_params[ii]);
			}
		}
		
		public void Playback()
		{
			// For an unknown id, ReplayUtils logs an error and returns null, and the event is
			// skipped. The whole parameter list is passed as one SendMessage argument, matching
			// the handlers' List<object> signature.
			ReplayableObject target = ReplayUtils.GetReplayableObject(m_target);
			if (target != null)
			{
				target.SendMessage(m_message, m_params);
			}
		}
	};
	
	
	
	/// <summary>
	/// Written as the first byte of every saved replay and checked again in PlaybackStream.Load.
	/// </summary>
	protected const int VERSION = 9;
	
	protected BaseData		m_baseData;
	protected TankInventory m_tankInventory;
	
	protected string        m_attackerName;
	protected string        m_attackerCountry;
	protected int           m_attackTime;
	protected GetAttackDataLogic.AttackResults
							m_rewards;
	
	/// <summary>
	/// Events are kept in the order they were added, and playback assumes their times do not
	/// decrease.
	/// </summary>
	protected List<Event>	m_events 		= new List<Event>();
};


public class RecordStream : ReplayStream
{
	public RecordStream() {}
	
	public int attackTime
	{
		set{ m_attackTime = value; }
	}
	
	
	public void AddEvent(float time, int target, string message, List<object> parameters = null)
	{
		m_events.Add(new Event(time, target, message, parameters));
	}
	
	
	public void AddBaseData(BaseData baseData)
	{
		m_baseData = baseData;
	}


	public void AddAttackerData(string attackerName, string attackerCountry, TankInventory inventory)
	{
		m_attackerName	   = attackerName;
		m_attackerCountry = attackerCountry;
		m_tankInventory	   = inventory;
	}
	
	public void AddRewardsData(GetAttackDataLogic.AttackResults rewards)
	{
		m_rewards = rewards;
	}
	
	
	public byte[] Save()
	{
		using (MemoryStream mem = new MemoryStream())
		{
			using (ZlibStream zlib = new ZlibStream(mem, CompressionMode.Compress, CompressionLevel.BestCompression))
			{
				// write version string
				BinaryWriter w = new BinaryWriter(zlib);
				// The header order here, up to the events, must match Load exactly, including
				// rewards before inventory.
				w.Write((byte)RecordStream.VERSION);
				w.Write((byte)BuildSettings.ClientVersion);
				w.Write(m_attackerName);
				w.Write(m_attackerCountry);
				w.Write(m_attackTime);
				
				// write base, attacker tank inventory, rewards last known at end of attack
				m_baseData.Write(w);
				m_rewards.Write(w);
				m_tankInventory.Write(w);
				
				// write events
				w.Write(m_events.Count);
				int eventCount = m_events.Count;
				for (int ii=0; ii<eventCount; ++ii)
				{
					m_events[ii].Write(w);
				}
			}
			
			// Reached after the zlib stream is disposed, which flushes its last compressed bytes
			// into mem.
			return mem.GetBuffer();
		}
	}
	
	public string defenderName
	{
		// Requires AddBaseData to have been called.
		get{ return (m_baseData.GetPlayerID()); }
	}


	public static int Version
	{
		get{ return VERSION; }
	}
}


public class PlaybackStream : ReplayStream
{
	private int		m_ver;
	/// <summary>
	/// -1 means StartPlayback has not run yet; otherwise this is the index of the first event not
	/// yet fired.
	/// </summary>
	private int 	m_nextEvent		        = -1;
	
	
	
	
	
	public PlaybackStream() {}
	
	public void StartPlayback()
	{
		m_nextEvent = 0;
	}
	
	
	public void Update(float time)
	{
		if (m_nextEvent < 0)
		{
			Debug.LogError("ERROR: playback not started yet");
			return;
		}
		
		// update the current event
		for (int ii = m_nextEvent; ii<m_events.Count; ++ii)
		{
			// Stops at the first event later than time, so an out-of-order list stalls. With times
			// 1.0, 2.5, 2.0 and time 2.2, only the first event fires, and the 2.0 event waits
			// until time reaches 2.5.
			if (m_events[ii].m_time > time)
			{
				// wait until next frame to execute new event
				return;
			}
			
			m_events[ii].Playback();
			// Advanced after each event, so the next call resumes right after the last event
			// fired.
			m_nextEvent = ii + 1;
		}
	}


	public bool	Load(byte[] data)
	{
		using (Stream mem = new MemoryStream(data))
		{
			using (ZlibStream zlib = new ZlibStream(mem, CompressionMode.Decompress))
			{
				BinaryReader r = new BinaryReader(zlib);
				m_ver = r.ReadByte();
				
				// if version doesn't match, don't use it
				int currentVer = VERSION;
				// Accepts the current format, and also format 8 while the current one is 9.
				if (m_ver != currentVer && (currentVer != 9 || m_ver != 8))
				{
					Debug.LogWarning("Replay data is out of date");
					return	false;
				}
				
				// If it was recorded on a higher version client, don't use it and log an analytics event
				int attackVersion = r.ReadByte();
				int currentClientVersion = BuildSettings.ClientVersion;
				// Only replays from newer client builds are rejected; older builds still load.
				if ( attackVersion > currentClientVersion )
				{
					Dictionary<string,string> anaParams = AnalyticsTracker.Instance().GetParamsDictionary();
					anaParams.Add("client_version", currentClientVersion.ToString());
					anaParams.Add("attacker_version", attackVersion.ToString());
					AnalyticsTracker.Instance().LogEvent( "replay_client_version_mismatch", anaParams );
					Debug.LogWarning("Replay data recorded with a newer client version");
					return	false;
				}
				
				m_attackerName		= r.ReadString();
				m_attackerCountry	= r.ReadString();
				m_attackTime		= r.ReadInt32();
				
				m_baseData = new BaseData();
				m_baseData.Read(r);
				
				// Rewards are built from the base data just loaded, so the base must be read
				// first.
				m_rewards = new GetAttackDataLogic.AttackResults(r, m_baseData);
				
				m_tankInventory		= new TankInventory();
				m_tankInventory.Read(r);
				
				int numEvents = r.ReadInt32();
				m_events = new List<Event>();
				for (int ii=0; ii<numEvents; ++ii)
				{
					Event e = new Event();
					e.Read(r);
					m_events.Add(e);
				}
			}
		}
		
		return true;
	}

	
	public BaseData		GetBaseData()
	{
		return m_baseData;
	}
	
	public TankInventory GetAttackerTankInventory()
	{
		return m_tankInventory;
	}
	
	
	public float GetDuration()
	{
		if (m_events.Count > 0)
		{
			// The duration is the last event's time, which is the largest only if events were
			// recorded in time order.
			return m_events[m_events.Count-1].m_time;
		}

		return 0.0f;
	}
	
	
	#region	Properties
	public string AttackerName
	{
		get{ return m_attackerName; }
	}
	
	public string AttackerCountry
	{
		get{ return m_attackerCountry; }
	}
	
	public int	AttackTime
	{
		get{ return m_attackTime; }
	}

	public GetAttackDataLogic.AttackResults	Rewards
	{
		get{ return m_rewards; }
	}
	
	public int Version
	{
		get
		{ 
			return m_ver; 
		}
	}
	#endregion
}
