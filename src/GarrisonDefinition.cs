using System;

[Serializable]
public class GarrisonDefinition : BuildingDefinition
{
	public int m_numSpawningTanks;	// defenders it sends out in battle
	public int m_numTanks;			// added to the base's unit limit
	public float m_viewRange;

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		serialiser.Serialise("deployCount", ref m_numSpawningTanks);
		serialiser.Serialise("unitLimit", ref m_numTanks);
		serialiser.Serialise("viewRange", ref m_viewRange);
	}
}
