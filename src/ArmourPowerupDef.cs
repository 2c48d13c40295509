using System;

// Fraction of damage taken away, e.g. 0.2 leaves 80%.
[Serializable]
public class ArmourPowerupDef : PowerupDef
{
	public float GetDamageReduction(int level)
	{
		return GetLevelValue(level);
	}
}
