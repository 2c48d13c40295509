using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The powerups a base has bought, one per type, each running in one of its powerup labs until its
/// expiry time.
/// </summary>
[Serializable]
public class PowerupData
{
	[Serializable]
	public class Powerup
	{
		public ePowerupType m_powerupType;
		public double m_expireTime;
		public int m_level;
		public int m_labID;

		public Powerup(ePowerupType type, double expireTime, int level, int labID)
		{
			m_powerupType = type;
			m_expireTime = expireTime;
			m_level = level;
			m_labID = labID;
		}
	}

	public delegate void PowerupDelegate(Powerup powerup);
	public event PowerupDelegate m_powerupUsedEvents;

	private List<Powerup> m_powerups = new List<Powerup>();

	public void ReadPowerups(ArrayList powerups, BuildingInventory inventory)
	{
		m_powerups.Clear();
		if (powerups == null)
		{
			return;
		}
		foreach (object o in powerups)
		{
			HashTableReader reader = new HashTableReader(o as Hashtable);
			string type = string.Empty;
			double expireTime = -1.0;
			int level = 0;
			int labID = -1;
			reader.Serialise("pType", ref type);
			reader.Serialise("expireTime", ref expireTime);
			reader.Serialise("level", ref level);
			reader.Serialise("labID", ref labID);
			CreatePowerup(new Powerup((ePowerupType)Enum.Parse(typeof(ePowerupType), type), expireTime, level, labID), inventory);
		}
	}

	/// <summary>
	/// Replaces any powerup of the same type and hands the new one to the lab it runs in.
	/// </summary>
	public void CreatePowerup(Powerup powerup, BuildingInventory inventory)
	{
		DestroyPowerup(powerup.m_powerupType);
		m_powerups.Add(powerup);
		foreach (PowerupLabInstance lab in inventory.m_powerupLabs)
		{
			if (lab.ID == powerup.m_labID)
			{
				lab.SetPowerup(powerup);
			}
		}
	}

	public void DestroyPowerup(ePowerupType type)
	{
		m_powerups.RemoveAll((Powerup p) => p.m_powerupType == type);
	}

	/// <summary>
	/// Null when no powerup of this type is running.
	/// </summary>
	public Powerup GetPowerup(ePowerupType type)
	{
		return m_powerups.Find((Powerup p) => p.m_powerupType == type && IsActive(p));
	}

	/// <summary>
	/// A new list each call, which callers are free to change.
	/// </summary>
	public List<Powerup> GetActivePowerups()
	{
		return m_powerups.FindAll(IsActive);
	}

	public void OnPowerupUsed(Powerup powerup)
	{
		if (m_powerupUsedEvents != null)
		{
			m_powerupUsedEvents(powerup);
		}
	}

	public static bool DoesPowerupApplyToBattles(ePowerupType type)
	{
		return type == ePowerupType.ARMOUR || type == ePowerupType.STRENGTH || type == ePowerupType.TANK_SPEED;
	}

	private static bool IsActive(Powerup powerup)
	{
		return powerup.m_expireTime > ServerTime.GetCurrentTimeInSeconds();
	}
}
