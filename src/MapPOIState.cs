/*
 * Holds a POI's server-side state, filled by Serialise from single-letter keys; immunity and
 * destruction are judged against current server time in seconds.
 */
using UnityEngine;

public class MapPOIState
{
	public int m_level;
	public string m_destroyerID;
	public string m_attackerID;
	public string m_kingPlayerID;
	public double m_immuneTime = -1;

	public MapPOIState()
	{
	}

	public void Serialise(HashTableReader serialiser)
	{		
		serialiser.Serialise("m", ref m_immuneTime);
		serialiser.Serialise("d", ref m_destroyerID);
		serialiser.Serialise("a", ref m_attackerID);
		serialiser.Serialise("l", ref m_level);
	}

	/// <summary>
	/// Destroyed needs both a destroyer ID and an immune time not yet passed.
	/// </summary>
	public bool IsDestroyed()
	{
		// it's destroyed if the poi is immune and someone has destroyed it
		return IsImmune() && !string.IsNullOrEmpty(m_destroyerID);
	}

	public bool IsImmune()
	{
		return m_immuneTime >= ServerTime.GetCurrentTimeInSeconds();
	}

	public double GetImmuneTime()
	{
		return m_immuneTime;
	}

	public float GetRemainingImmuneTime()
	{
		// Goes negative once the immune time has passed.
		double remaining = (m_immuneTime - ServerTime.GetCurrentTimeInSeconds());
		return (float)remaining;
	}
}
