using System;

// Fraction of each metal farm collection added on top.
[Serializable]
public class MetalFarmPowerupDef : PowerupDef
{
	public float GetFarmMultiplier(int level)
	{
		return GetLevelValue(level);
	}
}
