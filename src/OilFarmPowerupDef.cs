using System;

// Fraction of each oil farm collection added on top.
[Serializable]
public class OilFarmPowerupDef : PowerupDef
{
	public float GetFarmMultiplier(int level)
	{
		return GetLevelValue(level);
	}
}
