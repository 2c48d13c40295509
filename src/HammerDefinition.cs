/*
 * Hammer building settings: damage, radius and recoil time, read under their keys after the base
 * BuildingDefinition fields; missing keys leave them unchanged.
 */
using System;

[Serializable]
public class HammerDefinition : BuildingDefinition
{
	public float m_damage;
	public float m_damageRadius;
	public float m_recoilTime;

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		serialiser.Serialise("damage", ref m_damage);
		serialiser.Serialise("radius", ref m_damageRadius);
		serialiser.Serialise("recoilTime", ref m_recoilTime);
	}
}
