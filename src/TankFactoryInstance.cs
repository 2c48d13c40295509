/*
 * The queue holds one count per unit type, indexed by the enum value, and m_finishTime is in
 * server seconds. BuildTanks and ReadConcrete both set these fields and then call ResetBuildTime.
 * ResetBuildTime arms a TimeSequencer event at the finish time only for an undamaged local factory
 * with units queued; when the event fires, readyToCollectEvent is raised. Collect adds the counts
 * to the TankInventory, logs analytics outside tutorial lessons and then clears everything through
 * CancelBuild. Cost and storage are computed with the inventory's current definition for each
 * slot.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tank factory building a batch of units, counted per TankDefinition.TankType, which are ready to
/// collect at m_finishTime (-1 when idle).
/// </summary>
[System.Serializable]
public class TankFactoryInstance : BuildingInstance
{
    public delegate void ReadyToCollectDelegate(TankFactoryInstance factoryInstance);
    public event ReadyToCollectDelegate readyToCollectEvent;

    /// <summary>
    /// One slot per TankType, so the array's length follows the enum's member count, four here.
    /// </summary>
    private int[] m_buildQueue = new int[System.Enum.GetValues(typeof(TankDefinition.TankType)).Length];
    private double m_finishTime = -1.0;
    /// <summary>
    /// One event is reused for every batch: Set arms it and Cancel disarms it.
    /// </summary>
    private TimeSequencer.Event m_finishedEvent = new TimeSequencer.Event();

    public TankFactoryInstance(bool localPlayer)
        : base(eBuildingType.TANK_FACTORY, localPlayer)
    {
    }

    ~TankFactoryInstance()
    {
        m_finishedEvent.Cancel();
    }

    public override void Build(BuildingDefinition definition)
    {
    }

    protected override void StartUpgrateConcrete()
    {
    }

    protected override void UpgradeConcrete(double timeUpgraded, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {
    }

    /// <summary>
    /// Only the timer is cancelled; the queue and the finish time are kept, so RepairConcrete can
    /// re-arm at the same time.
    /// </summary>
    protected override void DamageConcrete()
    {
        m_finishedEvent.Cancel();
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
        // Production does not pause while the factory is damaged; the same end time is kept.
        ResetBuildTime();
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        // Cleared first because entries of the same type are summed into their slot. For example,
        // two Tank entries with num 2 and num 3 give 5 in slot 0.
        System.Array.Clear(m_buildQueue, 0, m_buildQueue.Length);
        ArrayList build = serialiser.GetValue("build") as ArrayList;
        if (build != null)
        {
            foreach (object o in build)
            {
                HashTableReader reader = new HashTableReader(o as Hashtable);
                string type = string.Empty;
                int count = 0;
                reader.Serialise("tType", ref type);
                reader.Serialise("num", ref count);
                // This Enum.Parse is case-sensitive, unlike the one for the definition files, and
                // an unknown type name throws.
                m_buildQueue[(int)System.Enum.Parse(typeof(TankDefinition.TankType), type)] += count;
            }
        }
        m_finishTime = -1.0;
        serialiser.Serialise("finishTime", ref m_finishTime);
        ResetBuildTime();
    }

    protected override void ReadConcrete(BinaryReader br)
    {
    }

    /// <summary>
    /// Adds the units to the batch; a batch already running is extended by their build time.
    /// </summary>
    public void BuildTanks(int[] numOfEachType, int buildSeconds)
    {
        // m_finishTime is -1 when idle, so an idle factory starts now.
        m_finishTime = System.Math.Max(m_finishTime, ServerTime.GetCurrentTimeInSeconds()) + buildSeconds;
        // Counts are added slot by slot up to the shorter array, so extra entries in numOfEachType
        // are ignored. For example, a running batch ending at 1000 with the time now 900 and 60
        // build seconds ends at 1060; an idle factory at 900 ends at 960.
        for (int i = 0; i < m_buildQueue.Length && i < numOfEachType.Length; i++)
        {
            m_buildQueue[i] += numOfEachType[i];
        }
        // Moves the timer to the new finish time.
        ResetBuildTime();
    }

    public void CancelBuild()
    {
        System.Array.Clear(m_buildQueue, 0, m_buildQueue.Length);
        m_finishTime = -1.0;
        m_finishedEvent.Cancel();
    }

    /// <summary>
    /// Moves the batch into the player's units; gemsSpent is what finishing it early cost.
    /// </summary>
    public void Collect(int gemsSpent)
    {
        TankInventory inventory = PlayerData.GetTankInventory();
        for (int i = 0; i < m_buildQueue.Length; i++)
        {
            // Every slot is passed on, including slots with a count of zero.
            inventory.AddTanks((TankDefinition.TankType)i, m_buildQueue[i]);
        }
        if (!TutorialController.Instance().IsInLesson())
        {
            Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
            parameters.Add("instance", ID.ToString());
            // The count is read before CancelBuild clears the queue, which is why CancelBuild
            // comes last.
            parameters.Add("num_tanks", GetNumTanksBuilding().ToString());
            parameters.Add("gems_used", gemsSpent.ToString());
            AnalyticsTracker.Instance().LogEvent("tanks_collected", parameters);
        }
        CancelBuild();
    }

    public int GetNumTanksBuilding()
    {
        int total = 0;
        foreach (int count in m_buildQueue)
        {
            total += count;
        }
        return total;
    }

    public bool IsBuilding()
    {
        return GetNumTanksBuilding() > 0;
    }

    public bool IsReadyToCollect()
    {
        return IsBuilding() && m_finishedEvent.IsFinished();
    }

    /// <summary>
    /// What the batch cost at the player's current unit levels, which is what a cancel refunds.
    /// </summary>
    public ItemCost GetTotalCost()
    {
        // Slot i holds the player's current level of TankType i, so research done after queuing
        // changes the refund. For example, 3 Tanks at 100 oil plus 2 Scouts at 50 oil come to 400
        // oil.
        TankDefinition[] definitions = PlayerData.GetTankInventory().m_definitions;
        ItemCost total = new ItemCost();
        for (int i = 0; i < m_buildQueue.Length; i++)
        {
            total.m_oil += definitions[i].cost.m_oil * m_buildQueue[i];
            total.m_metal += definitions[i].cost.m_metal * m_buildQueue[i];
            total.m_gems += definitions[i].cost.m_gems * m_buildQueue[i];
        }
        return total;
    }

    public int GetTotalStorageSpaceNeeded()
    {
        TankDefinition[] definitions = PlayerData.GetTankInventory().m_definitions;
        int total = 0;
        for (int i = 0; i < m_buildQueue.Length; i++)
        {
            // Each type's storage need is weighted by its queued count, using the same current
            // definitions as GetTotalCost.
            total += definitions[i].m_storageSpaceNeeded * m_buildQueue[i];
        }
        return total;
    }

    private void ResetBuildTime()
    {
        // Only the owner's factories keep a timer, and a damaged one waits for its repair.
        if (IsLocalPlayer() && !IsDamaged() && IsBuilding())
        {
            m_finishedEvent.Set(ID + " TANK FACTORY", m_finishTime, OnBuildFinished);
        }
        else
        {
            m_finishedEvent.Cancel();
        }
    }

    private void OnBuildFinished()
    {
        if (readyToCollectEvent != null)
        {
            readyToCollectEvent(this);
        }
    }

    public override bool CanContainMedals()
    {
        return true;
    }

    public override float GetModelScaleDownFactor()
    {
        return 1.0f;
    }

    public override bool IsBusyWithBuildingAction()
    {
        return IsBuilding() && !IsReadyToCollect();
    }

    public override float GetBuildingActionTimeLeft()
    {
        // This goes negative once the finish time has passed. When the factory is idle it is -1
        // minus the current time, because m_finishTime is -1.
        return (float)(m_finishTime - ServerTime.GetCurrentTimeInSeconds());
    }
}
