using System;

// Fraction of build time taken away, e.g. 0.2 builds in 80% of the time.
[Serializable]
public class TankBuildTimePowerupDef : PowerupDef
{
	public float GetBuildTimeReduction(int level)
	{
		return GetLevelValue(level);
	}
}
