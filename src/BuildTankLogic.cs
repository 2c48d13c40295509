/*
 * Builds a transaction that queues tanks in a local player's tank factory. Callers fill a
 * four-slot per-type queue with AddTank and RemoveTank. GetTotalSeconds, GetTotalCost and
 * GetTotalStorageSpaceNeeded derive totals from that queue and the player's TankInventory
 * definitions. The factory ID, the totals and a list of non-empty queue entries go into the
 * request. Apply starts the build on the factory and spends the combined cost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildTankLogic : TransactionLogic
{
	private TankFactoryInstance m_factory;

	/// <summary>
	/// Holds queued counts indexed by the TankDefinition.TankType value. It is sized to match the
	/// four definitions that every loop here reads.
	/// </summary>
	private int[] m_buildQueueNum = new int[4];

	/// <summary>
	/// Holds the fraction of build time removed by the TANK_BUILD powerup. It stays 0 when the
	/// player has none, so no time is removed.
	/// </summary>
	private float m_powerupMultiplier;

	public BuildTankLogic(TankFactoryInstance factory)
		: base(eProperties.ORDER_DEPENDENT)
	{
		Assert.Test(factory.IsLocalPlayer(), "Tank factory not local", null);
		m_factory = factory;
		PowerupData.Powerup powerup = PlayerData.GetPowerupData().GetPowerup(ePowerupType.TANK_BUILD);
		if (powerup != null)
		{
			TankBuildTimePowerupDef tankBuildTimePowerupDef = GameParams.Instance().m_powerups.GetPowerupDefinition(ePowerupType.TANK_BUILD) as TankBuildTimePowerupDef;
			m_powerupMultiplier = tankBuildTimePowerupDef.GetBuildTimeReduction(powerup.m_level);
		}
	}

	public override string GetHandlerID()
	{
		return "buildTank";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["ID"] = m_factory.ID;
		ht["pu"] = m_powerupMultiplier;
		ht["d_buildS"] = GetTotalSeconds();
		TankInventory tankInventory = PlayerData.GetTankInventory();
		ArrayList buildList = new ArrayList(8);
		for (int i = 0; i < m_buildQueueNum.Length; i++)
		{
			if (m_buildQueueNum[i] > 0)
			{
				Hashtable entry = new Hashtable(2);
				// The slot index is cast back to a TankType, so the name sent matches the slot's
				// enum value.
				entry["tType"] = ((TankDefinition.TankType)i).ToString();
				entry["num"] = m_buildQueueNum[i];
				entry["level"] = tankInventory.m_definitions[i].m_level;
				buildList.Add(entry);
			}
		}
		ht["build"] = buildList;
	}

	protected override void Apply()
	{
		// The duration comes from GetTotalSeconds, the same value sent as d_buildS, so the client
		// and the request agree.
		m_factory.BuildTanks(m_buildQueueNum, GetTotalSeconds());
		PlayerData.GetBaseData().GetResourceInventory().Spend(GetTotalCost(), "build_tanks");
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}

	public void AddTank(TankDefinition.TankType tType, int num)
	{
		// There is no range check, so a TankType outside 0 to 3 throws an index exception.
		m_buildQueueNum[(int)tType] += num;
	}

	public void RemoveTank(TankDefinition.TankType tType, int num)
	{
		m_buildQueueNum[(int)tType] -= num;
		// Going below zero is only reported by the assertion. The count is still stored.
		Assert.Test(m_buildQueueNum[(int)tType] >= 0, "Build queue negative", null);
	}

	public int GetTotalSeconds()
	{
		TankDefinition[] definitions = PlayerData.GetTankInventory().m_definitions;
		int totalSeconds = 0;
		for (int i = 0; i < m_buildQueueNum.Length; i++)
		{
			// m_timeToBuild is multiplied by 60 to get seconds. For example, 2 per tank with 3
			// queued gives 360.
			totalSeconds += definitions[i].m_timeToBuild * 60 * m_buildQueueNum[i];
		}
		// The reduction is rounded up, so it favours the player. With 360 seconds and a multiplier
		// of 0.1, 36 is removed, leaving 324.
		totalSeconds -= Mathf.CeilToInt((float)totalSeconds * m_powerupMultiplier);
		// An empty queue would total 0. It is raised to a minimum of 1 second.
		totalSeconds = Mathf.Max(totalSeconds, 1);
		return totalSeconds;
	}

	public ItemCost GetTotalCost()
	{
		TankDefinition[] definitions = PlayerData.GetTankInventory().m_definitions;
		ItemCost itemCost = new ItemCost();
		for (int i = 0; i < m_buildQueueNum.Length; i++)
		{
			// Empty slots are skipped, so only queued types add metal, oil and gems.
			if (m_buildQueueNum[i] > 0)
			{
				TankDefinition tankDefinition = definitions[i];
				itemCost.m_metal += tankDefinition.cost.m_metal * m_buildQueueNum[i];
				itemCost.m_oil += tankDefinition.cost.m_oil * m_buildQueueNum[i];
				itemCost.m_gems += tankDefinition.cost.m_gems * m_buildQueueNum[i];
			}
		}
		return itemCost;
	}

	public int GetTotalStorageSpaceNeeded()
	{
		TankDefinition[] definitions = PlayerData.GetTankInventory().m_definitions;
		int totalSpace = 0;
		for (int i = 0; i < m_buildQueueNum.Length; i++)
		{
			TankDefinition tankDefinition = definitions[i];
			totalSpace += tankDefinition.m_storageSpaceNeeded * m_buildQueueNum[i];
		}
		return totalSpace;
	}

	public List<TankDefinition> GetTanks()
	{
		List<TankDefinition> tanks = new List<TankDefinition>();
		TankInventory tankInventory = PlayerData.GetTankInventory();
		// Each definition is repeated once per queued unit. Two of type 0 and one of type 2 give
		// three entries in slot order.
		for (int i = 0; i < 4; i++)
		{
			TankDefinition definition = tankInventory.m_definitions[i];
			int queued = m_buildQueueNum[i];
			for (int j = 0; j < queued; j++)
			{
				tanks.Add(definition);
			}
		}
		return tanks;
	}

	public int GetNumOfTypeInQueue(TankDefinition.TankType type)
	{
		return m_buildQueueNum[(int)type];
	}
}
