/*
 * A building definition for turrets, adding a range, UI stats and ammo, read after the base
 * building fields.
 */
using System;

[Serializable]
public class TurretDefinition : BuildingDefinition
{
	public float m_range;
	public TankDefinition.UiStats m_uiStats = new TankDefinition.UiStats();
	public AmmoDefinition m_ammo = new AmmoDefinition();

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		serialiser.Serialise("range", ref m_range);
		serialiser.Serialise("uiStats", m_uiStats.Serialise);
		serialiser.Serialise("ammo", m_ammo.Serialise);
	}
}
