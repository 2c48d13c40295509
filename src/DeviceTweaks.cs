using System;
using UnityEngine;

/// <summary>
/// Detail levels for the device. The graphics level is chosen once from the hardware and kept in
/// PlayerPrefs; desktops count as high end.
/// </summary>
public static class DeviceTweaks
{
	public enum eGfxLevel
	{
		LOW,
		MED,
		HIGH,
	}

	public enum eMemLevel
	{
		VERY_LOW,
		LOW,
		MED,
		HIGH,
	}

	private const string GFX_LEVEL_KEY = "GfxLevel";
	private const string GFX_AUTO_SELECTED_KEY = "GfxLevelAutoSelected";

	public static eMemLevel GetDeviceMemLevel()
	{
		if (!Device.IsTouchScreen())
		{
			return eMemLevel.HIGH;
		}
		long megabytes = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20;
		if (megabytes < 512)
		{
			return eMemLevel.VERY_LOW;
		}
		if (megabytes < 1024)
		{
			return eMemLevel.LOW;
		}
		return megabytes < 2048 ? eMemLevel.MED : eMemLevel.HIGH;
	}

	public static bool IsSlowDevice()
	{
		return Device.IsTouchScreen() && Environment.ProcessorCount < 2;
	}

	public static eGfxLevel GetGfxLevel()
	{
		if (!PlayerPrefs.HasKey(GFX_LEVEL_KEY))
		{
			eMemLevel memory = GetDeviceMemLevel();
			eGfxLevel level = (IsSlowDevice() || memory <= eMemLevel.LOW) ? eGfxLevel.LOW : (memory == eMemLevel.MED ? eGfxLevel.MED : eGfxLevel.HIGH);
			PlayerPrefs.SetInt(GFX_LEVEL_KEY, (int)level);
			PlayerPrefs.SetInt(GFX_AUTO_SELECTED_KEY, 1);
		}
		return (eGfxLevel)PlayerPrefs.GetInt(GFX_LEVEL_KEY);
	}

	// True once after the level was chosen automatically, so the player hears about it only once.
	public static bool CheckAutoSelectFlag()
	{
		GetGfxLevel();
		if (PlayerPrefs.GetInt(GFX_AUTO_SELECTED_KEY) == 0)
		{
			return false;
		}
		PlayerPrefs.SetInt(GFX_AUTO_SELECTED_KEY, 0);
		return true;
	}

	public static bool LowLODBuildingEnabled()
	{
		return GameTweaks.Instance() != null && GameTweaks.Instance().m_enableLowLodBuildingsV2 && LowLODVehiclesEnabled();
	}

	public static bool LowLODVehiclesEnabled()
	{
		return IsSlowDevice() || GetGfxLevel() == eGfxLevel.LOW;
	}
}
