using System;

// Reductions are fractions of a unit's speed, e.g. 0.25 slows it to 75%.
[Serializable]
public class SpikesDefinition : BuildingDefinition
{
	public float m_tankReduction;
	public float m_artilleryReduction;
	public float m_scoutReduction;

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		serialiser.Serialise("tankReduction", ref m_tankReduction);
		serialiser.Serialise("artilleryReduction", ref m_artilleryReduction);
		serialiser.Serialise("scoutReduction", ref m_scoutReduction);
	}
}
