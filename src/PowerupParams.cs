/*
 * Builds one PowerupDef per powerup type, picking the subclass by type and storing it at the
 * type's enum value, so the definitions exist before Serialise fills each one from the entry named
 * after its type.
 */
using System;

/// <summary>
/// One definition per powerup type, each under its type's name in the "powerups" section.
/// </summary>
[Serializable]
public class PowerupParams
{
	private PowerupDef[] m_definitions = new PowerupDef[(int)ePowerupType.NUM];

	public PowerupParams()
	{
		for (int i = 0; i < m_definitions.Length; i++)
		{
			m_definitions[i] = Create((ePowerupType)i);
		}
	}

	private static PowerupDef Create(ePowerupType type)
	{
		switch (type)
		{
			case ePowerupType.ARMOUR: return new ArmourPowerupDef();
			case ePowerupType.STRENGTH: return new StrengthPowerupDef();
			case ePowerupType.TANK_SPEED: return new TankSpeedPowerupDef();
			case ePowerupType.TANK_BUILD: return new TankBuildTimePowerupDef();
			case ePowerupType.METAL_FARM: return new MetalFarmPowerupDef();
			case ePowerupType.OIL_FARM: return new OilFarmPowerupDef();
		}
		// Any other type below NUM gets a plain PowerupDef, so every slot holds a definition.
		return new PowerupDef();
	}

	public PowerupDef GetPowerupDefinition(ePowerupType type)
	{
		return m_definitions[(int)type];
	}

	public void Serialise(HashTableSerialiser serialiser)
	{
		for (int i = 0; i < m_definitions.Length; i++)
		{
			// The key is the enum name, for example "ARMOUR".
			serialiser.Serialise(((ePowerupType)i).ToString(), m_definitions[i].Serialise);
		}
	}
}
