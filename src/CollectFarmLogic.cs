/*
 * Builds a transaction that collects resources from a local player's oil or metal farm. The
 * constructor fixes the amounts. It caps the ready amount at free storage, then works out a
 * powerup bonus from the matching powerup level, capped at the storage left over. These amounts
 * are sent with the farm's start time and the current time. Apply adds them, marks the farm
 * collected and uses up the powerup when a bonus was given. HandleResponse applies any difference
 * the server reports and sets the farm time from the server.
 */
using System;
using System.Collections;
using UnityEngine;

public class CollectFarmLogic : TransactionLogic
{
	private FarmInstance m_instance;

	private int m_numToCollect;

	private int m_numFromPowerup;

	private float m_powerupPercentage;

	private double m_farmStartTime;

	private PowerupData.Powerup m_usedPowerup;

	public CollectFarmLogic(FarmInstance farm)
		: base(eProperties.ORDER_DEPENDENT)
	{
		Assert.Test(farm.IsLocalPlayer(), "Farm not local", null);
		m_instance = farm;
		m_numToCollect = m_instance.GetNumReadyToCollect();
		m_farmStartTime = m_instance.GetFarmStartTime();
		int freeStorage = PlayerData.GetResourceInventory().GetRemainingStorage(farm.GetFarmType());
		// Collection is limited by free storage. With 120 ready and 100 free, 100 is collected and
		// no room is left for a bonus.
		m_numToCollect = Mathf.Min(m_numToCollect, freeStorage);
		freeStorage -= m_numToCollect;
		PowerupData powerupData = PlayerData.GetPowerupData();
		if (farm.GetFarmType() == eResourceType.OIL)
		{
			m_usedPowerup = powerupData.GetPowerup(ePowerupType.OIL_FARM);
			if (m_usedPowerup != null)
			{
				OilFarmPowerupDef oilFarmPowerupDef = GameParams.Instance().m_powerups.GetPowerupDefinition(ePowerupType.OIL_FARM) as OilFarmPowerupDef;
				m_powerupPercentage = oilFarmPowerupDef.GetFarmMultiplier(m_usedPowerup.m_level);
				// The bonus is rounded up. With 50 collected and a multiplier of 0.25, the bonus
				// is 13.
				m_numFromPowerup = Mathf.CeilToInt((float)m_numToCollect * m_powerupPercentage);
			}
		}
		else
		{
			// Every farm type other than OIL uses the METAL_FARM powerup.
			m_usedPowerup = powerupData.GetPowerup(ePowerupType.METAL_FARM);
			if (m_usedPowerup != null)
			{
				MetalFarmPowerupDef metalFarmPowerupDef = GameParams.Instance().m_powerups.GetPowerupDefinition(ePowerupType.METAL_FARM) as MetalFarmPowerupDef;
				m_powerupPercentage = metalFarmPowerupDef.GetFarmMultiplier(m_usedPowerup.m_level);
				m_numFromPowerup = Mathf.CeilToInt((float)m_numToCollect * m_powerupPercentage);
			}
		}
		// The bonus only fills the space left after the base amount. It stays 0 when no powerup
		// exists.
		m_numFromPowerup = Mathf.Min(m_numFromPowerup, freeStorage);
	}

	public override string GetHandlerID()
	{
		return "collectFarm";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["ID"] = m_instance.ID;
		ht["collected"] = m_numToCollect;
		ht["numPowerup"] = m_numFromPowerup;
		ht["farmStartTime"] = m_farmStartTime;
		ht["collectTime"] = ServerTime.GetCurrentTimeInSeconds();
	}

	protected override void Apply()
	{
		PlayerData.GetResourceInventory().AddResource(m_instance.GetFarmType(), m_numToCollect + m_numFromPowerup);
		// The farm is told only the base amount. The bonus is added to the inventory but is not
		// taken from the farm.
		m_instance.OnCollected(m_numToCollect);
		if (m_numFromPowerup > 0)
		{
			// The powerup is only used up when it actually gave something.
			PlayerData.GetPowerupData().OnPowerupUsed(m_usedPowerup);
		}
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		int expected = m_numToCollect + m_numFromPowerup;
		// collected starts at the amount already added locally, and any difference from the
		// server's value is applied as an adjustment.
		int collected = expected;
		hashTableReader.Serialise("collected", ref collected);
		if (collected != expected)
		{
			Debug.LogWarning("Adjusting farming amount by " + (collected - expected));
			PlayerData.GetResourceInventory().Adjust(m_instance.GetFarmType(), collected - expected);
		}
		double farmStartTime = 0.0;
		hashTableReader.Serialise("farmStartTime", ref farmStartTime);
		m_instance.SetFarmTimeFromServer(farmStartTime);
		PlayerData.GetAchievements().ResourcesFarmed(m_instance.GetFarmType(), collected);
		return true;
	}

	public int GetNumCollected()
	{
		return m_numToCollect + m_numFromPowerup;
	}
}
