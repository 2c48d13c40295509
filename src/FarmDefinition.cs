using System;
using UnityEngine;

[Serializable]
public class FarmDefinition : BuildingDefinition
{
	public eResourceType m_farmType = eResourceType.METAL;
	public int m_farmRate;		// per minute
	public int m_maxAmount;

	// Yield is counted in whole minutes, so a farm is full after the minute that reaches m_maxAmount.
	public float GetSecondsToFill()
	{
		return Mathf.Ceil((float)m_maxAmount / m_farmRate) * Constants.SECONDS_IN_A_MIN;
	}

	public override eResourceType GetResourceType()
	{
		return m_farmType;
	}

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		string resource = m_farmType.ToString();
		serialiser.Serialise("resource", ref resource);
		m_farmType = (eResourceType)Enum.Parse(typeof(eResourceType), resource, true);
		serialiser.Serialise("rate", ref m_farmRate);
		serialiser.Serialise("capacity", ref m_maxAmount);
	}
}
