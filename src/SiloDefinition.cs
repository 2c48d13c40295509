/*
 * Holds which resource a silo stores and how much. Serialise passes the resource through its name,
 * so Enum.Parse reads it case-insensitively, and reads the capacity into m_maxStored.
 */
using System;

[Serializable]
public class SiloDefinition : BuildingDefinition
{
	public eResourceType m_resourceType = eResourceType.METAL;
	public int m_maxStored;

	public override eResourceType GetResourceType()
	{
		return m_resourceType;
	}

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		string resource = m_resourceType.ToString();
		serialiser.Serialise("resource", ref resource);
		m_resourceType = (eResourceType)Enum.Parse(typeof(eResourceType), resource, true);
		serialiser.Serialise("capacity", ref m_maxStored);
	}
}
