/*
 * Tracks the player's region event state. ReadData resets the state and loads it from server data,
 * including the rewards and the event details. Event metadata is cached in PlayerPrefs under a key
 * for each player, and it is fetched again when no cached copy exists or its event ID differs. The
 * shown-message and reward queries compare the current event ID with the metadata and with the
 * last event ID shown.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RegionEventData
{
	private enum eState
	{
		NO_EVENT,
		IN_EVENT,
		REWARDS_READY
	}

	private string m_eventID;

	private RegionEventMetaData m_metaData;

	private HashTableReader m_rewards;

	private eState m_state;

	private int m_teamIndex = -1;

	private double m_endTime = -1.0;

	private string m_pointsType = string.Empty;

	private string m_lastShownEventID = string.Empty;

	public void ReadData(Hashtable ht)
	{
		m_eventID = string.Empty;
		m_teamIndex = -1;
		m_state = eState.NO_EVENT;
		m_metaData = null;
		m_rewards = null;
		if (ht != null)
		{
			HashTableReader htReader = new HashTableReader(ht);
			int stateValue = 0;
			htReader.Serialise("state", ref stateValue);
			m_state = (eState)stateValue;
			// IsInEvent is true for both IN_EVENT and REWARDS_READY, so rewards and details are
			// read in both states.
			if (IsInEvent())
			{
				htReader.Serialise("eventID", ref m_eventID);
				htReader.Serialise("teamIndex", ref m_teamIndex);
				htReader.Serialise("endTime", ref m_endTime);
				htReader.Serialise("pointsType", ref m_pointsType);
				htReader.Push("rewards");
				m_rewards = new HashTableReader(htReader.GetHashtable());
				htReader.Pop();
				m_lastShownEventID = PlayerPrefs.GetString(PlayerData.GetPlayerID() + "_m_lastShownEventID", string.Empty);
				CheckMetadata();
				// Rewards only count as ready when the metadata matches the event, so the forced
				// event-data fetch depends on CheckMetadata above.
				if (HasRewardsToCollect())
				{
					PlayerLeaderboardCache.Instance().ForceGetEventData();
				}
			}
			else
			{
				// Leaving the event forgets the last shown event in memory only. The PlayerPrefs
				// value is kept.
				m_lastShownEventID = string.Empty;
			}
		}
	}

	private void CheckMetadata()
	{
		if (!string.IsNullOrEmpty(m_eventID))
		{
			string metaDataJson = PlayerPrefs.GetString(PlayerData.GetPlayerID() + "_regionEventMetaData", string.Empty);
			if (!string.IsNullOrEmpty(metaDataJson))
			{
				m_metaData = new RegionEventMetaData();
				m_metaData.Serialise(new HashTableReader(metaDataJson));
				if (m_metaData.m_eventID != m_eventID)
				{
					new GetRegionEventMetaDataLogic().Submit();
				}
			}
			else
			{
				new GetRegionEventMetaDataLogic().Submit();
			}
		}
	}

	public string GetEventID()
	{
		return m_eventID;
	}

	public int GetTeamIndex()
	{
		return m_teamIndex;
	}

	public bool IsInEvent()
	{
		return m_state != eState.NO_EVENT;
	}

	public bool IsInNewEvent()
	{
		// An event is new when it has not been shown yet and its metadata matches.
		// OnShownEventMessage turns this off for that event.
		return IsInEvent() && m_eventID != m_lastShownEventID && HasCorrectMetaData();
	}

	public bool IsEventFinished()
	{
		return IsInEvent() && GetTimeRemaining() <= 0f;
	}

	public bool HasRewardsToCollect()
	{
		return m_state == eState.REWARDS_READY && HasCorrectMetaData();
	}

	public bool HasCorrectMetaData()
	{
		return m_metaData != null && m_metaData.m_eventID == m_eventID;
	}

	public void OnShownEventMessage()
	{
		m_lastShownEventID = m_eventID;
		PlayerPrefs.SetString(PlayerData.GetPlayerID() + "_m_lastShownEventID", m_eventID);
	}

	public void SetMetaData(string json)
	{
		m_metaData = new RegionEventMetaData();
		m_metaData.Serialise(new HashTableReader(json));
		PlayerPrefs.SetString(PlayerData.GetPlayerID() + "_regionEventMetaData", json);
		DownloadableImageManager.Instance().DownloadImage(m_metaData.GetBannerImageURL());
		DownloadableImageManager.Instance().DownloadImage(m_metaData.GetPointsIconImageURL());
	}

	public RegionEventMetaData GetMetaData()
	{
		return m_metaData;
	}

	public float GetTimeRemaining()
	{
		// The time is measured against server time, so the value goes negative once m_endTime has
		// passed.
		return (float)(m_endTime - ServerTime.GetCurrentTimeInSeconds());
	}

	public void SetRewards(Hashtable rewards)
	{
		m_rewards = new HashTableReader(rewards);
		m_state = eState.REWARDS_READY;
	}

	public HashTableReader GetRewards()
	{
		return m_rewards;
	}

	public void OnRewardsClaimed()
	{
		// Only the state is reset. The event ID, metadata and rewards stay until the next
		// ReadData.
		m_state = eState.NO_EVENT;
	}
}
