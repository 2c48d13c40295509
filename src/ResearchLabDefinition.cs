using System;
using System.Collections;

[Serializable]
public class ResearchLabDefinition : BuildingDefinition
{
	// IDs of the tank definitions this lab level can research
	public string[] m_vehicles = new string[0];

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		ArrayList vehicles = serialiser.GetValue("vehicles") as ArrayList;
		if (vehicles != null)
		{
			m_vehicles = (string[])vehicles.ToArray(typeof(string));
		}
	}
}
