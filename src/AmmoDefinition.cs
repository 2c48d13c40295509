using System;

/// <summary>
/// What a unit's or turret's missiles do on impact: damage per armour type, and splash that falls
/// off from full damage at the target's radius to m_splashFalloff times it at m_splashRange.
/// </summary>
[Serializable]
public class AmmoDefinition
{
	public float m_splashRange;
	public float m_splashFalloff = 1f;
	private float[] m_damage = new float[Enum.GetValues(typeof(BattleTarget.eArmorType)).Length];

	public float GetDamage(BattleTarget.eArmorType armourType)
	{
		return m_damage[(int)armourType];
	}

	public void Serialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("splashRange", ref m_splashRange);
		serialiser.Serialise("splashFalloff", ref m_splashFalloff);
		serialiser.Push("damage");
		foreach (BattleTarget.eArmorType armour in Enum.GetValues(typeof(BattleTarget.eArmorType)))
		{
			serialiser.Serialise(armour.ToString(), ref m_damage[(int)armour]);
		}
		serialiser.Pop();
	}
}
