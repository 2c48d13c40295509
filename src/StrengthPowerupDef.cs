using System;

// Fraction added to damage dealt, e.g. 0.2 gives 120%.
[Serializable]
public class StrengthPowerupDef : PowerupDef
{
	public float GetDamageIncrease(int level)
	{
		return GetLevelValue(level);
	}
}
