using System;

[Serializable]
public class MineDefinition : BuildingDefinition
{
	public float m_damage;
	public float m_radius;
	public float m_secondsToDetonate;

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		serialiser.Serialise("damage", ref m_damage);
		serialiser.Serialise("radius", ref m_radius);
		serialiser.Serialise("detonateTime", ref m_secondsToDetonate);
	}
}
