using System;

// Fraction added to unit speed.
[Serializable]
public class TankSpeedPowerupDef : PowerupDef
{
	public float GetSpeedIncrease(int level)
	{
		return GetLevelValue(level);
	}
}
