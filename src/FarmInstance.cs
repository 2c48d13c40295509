/*
 * Tracks a resource farm whose yield grows with the time elapsed since m_farmStartTime. Build,
 * upgrade, both read paths, repair and SetFarmTimeFromServer set or keep that start time and then
 * call ResetFarmingTime. For the local player and an undamaged farm, it schedules two
 * TimeSequencer events: ready-to-collect 120 seconds after the start, and full once the
 * definition's fill time has passed. Starting an upgrade or taking damage cancels both events.
 * OnCollected moves the start time forward by what was taken, so any remainder keeps counting
 * toward the next collection.
 */
using System.IO;
using System;
using UnityEngine;

[System.Serializable]
public class FarmInstance : BuildingInstance
{
    public delegate void StateChangedDelegate(FarmInstance farmInstance);
    public event StateChangedDelegate fullEvent;
    public event StateChangedDelegate readyToCollectEvent;
    public event StateChangedDelegate collectedEvent;


    /// <summary>
    /// Supplies the farm rate, cap, fill time, type and level. It is set by a direct cast, so a
    /// definition of another type throws InvalidCastException.
    /// </summary>
    private FarmDefinition m_farmDefinition;

    /// <summary>
    /// Server time in seconds from which farming is measured; it is -1 before building and after an
    /// upgrade starts.
    /// </summary>
    private double m_farmStartTime = -1.0;
    /// <summary>
    /// Seconds after the start time before the ready-to-collect event fires.
    /// </summary>
    private const float MIN_TIME_TO_COLLECT = 120;

    /// <summary>
    /// The d_ fields are written only by OnCollected and keep the values of its last calculation.
    /// </summary>
    public double d_currentTime = -1.0;
    public double d_farmStartTime = -1.0;
    public double d_timeRemainingInFarm = -1.0;
    public int d_numAvailable = -1;

    private TimeSequencer.Event m_fullEvent = new TimeSequencer.Event();
    private TimeSequencer.Event m_readyToCollectEvent = new TimeSequencer.Event();

    public FarmInstance(bool localPlayer)
        : base(eBuildingType.FARM, localPlayer)
    {
    }

    ~FarmInstance()
    {
        m_fullEvent.Cancel();
        m_readyToCollectEvent.Cancel();
    }

    public override void Build(BuildingDefinition definition)
    {
        m_farmDefinition = ((FarmDefinition)definition);
        m_farmStartTime = ServerTime.GetCurrentTimeInSeconds();
        ResetFarmingTime();
    }

    protected override void StartUpgrateConcrete()
    {
        m_farmStartTime = -1.0f;
        m_fullEvent.Cancel();
        m_readyToCollectEvent.Cancel();
    }

    protected override void UpgradeConcrete(double timeUpgraded, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {
        m_farmDefinition = (FarmDefinition)upgradedDefinition;
        // Min keeps the start from lying in the future: an upgrade at 1000 while the server clock
        // reads 900 gives a start of 900.
        m_farmStartTime = System.Math.Min(timeUpgraded, ServerTime.GetCurrentTimeInSeconds());
        ResetFarmingTime();
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        m_farmDefinition = (FarmDefinition)BuildingStore.Instance().FindBuilding(m_defID);
        serialiser.Serialise("farmStartTime", ref m_farmStartTime);
        
        // Reschedules both events from the start time that was just loaded.
        ResetFarmingTime();
    }

    protected override void ReadConcrete(BinaryReader br)
    {
        m_farmDefinition = (FarmDefinition)BuildingStore.Instance().FindBuilding(m_defID);

        // just in case
        ResetFarmingTime();
    }

    protected override void DamageConcrete()
    {
        m_fullEvent.Cancel();
        m_readyToCollectEvent.Cancel();
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
        ResetFarmingTime();
    }
    
    private void OnFarmingFinished()
    {
        if (fullEvent != null)
        {
            fullEvent(this);
        }
    }

    private void OnReadyToCollect()
    {
        if (readyToCollectEvent != null)
        {
            readyToCollectEvent(this);
        }        
    }

    public bool IsFull()
    {
        return m_fullEvent.IsFinished();
    }
    
    public bool IsReadyToCollect()
    {
        // A finished event does not count while the farm is upgrading.
        return m_readyToCollectEvent.IsFinished() && !IsUpgrading(); // Overwrite Upgrading functionality
    }

    public int GetNumReadyToCollect()
    {
        double secondsSinceLastCollection = ServerTime.GetCurrentTimeInSeconds() - m_farmStartTime;
        // Whole minutes times the rate, capped at the maximum: with rate 5, cap 100 and 630
        // seconds elapsed, floor(10.5) is 10, giving 50.
        int timeFarmed = Mathf.FloorToInt((float)secondsSinceLastCollection / 60.0f);

        return Mathf.Min(timeFarmed * m_farmDefinition.m_farmRate, m_farmDefinition.m_maxAmount);
    }

    public void OnCollected(int numCollected)
    {
        d_currentTime = ServerTime.GetCurrentTimeInSeconds();
        d_farmStartTime = m_farmStartTime;
        int numAvailable = GetNumReadyToCollect();
        // Converts what stays in the farm back into minutes of farming: 50 available and 30
        // collected at rate 5 gives 20 / 5 * 60 = 240 seconds. The float cast avoids integer
        // division.
        double timeRemainingInFarm = ((float)(numAvailable - numCollected) / m_farmDefinition.m_farmRate) * 60.0f;
        d_timeRemainingInFarm = timeRemainingInFarm;
        d_numAvailable = numAvailable;
        
        // Backdating the start by that time makes GetNumReadyToCollect return the 20 left behind
        // straight away.
        m_farmStartTime = ServerTime.GetCurrentTimeInSeconds() - timeRemainingInFarm;
        
        ResetFarmingTime();

        if (collectedEvent != null)
        {
            collectedEvent(this);
        }
    }

    public eResourceType GetFarmType()
    {
        return m_farmDefinition.m_farmType;
    }

    public int GetLevel()
    {
        return m_farmDefinition.m_level;
    }

    // Work out proportion 
    public float GetProportionFinished()
    {
        double secondsSinceLastCollection = ServerTime.GetCurrentTimeInSeconds() - m_farmStartTime;
        // Fraction of the fill time that has passed, clamped to 0..1, so an overdue farm reads 1.
        return Mathf.Clamp01((float)(secondsSinceLastCollection / m_farmDefinition.GetSecondsToFill()));
    }

    private void ResetFarmingTime()
    {
        // Only the local player's farms get scheduled events.
        if (!IsLocalPlayer())
        {
            return;
        }

        if (!IsDamaged())
        {
            m_readyToCollectEvent.Set(ID + " READY FARM", m_farmStartTime + MIN_TIME_TO_COLLECT, OnReadyToCollect);
            m_fullEvent.Set(ID + " FARM FULL", m_farmStartTime + m_farmDefinition.GetSecondsToFill(), OnFarmingFinished);
        }
        else
        {
            // A damaged farm has no pending events until RepairConcrete calls this again.
            m_fullEvent.Cancel();
            m_readyToCollectEvent.Cancel();
        }
    }

    public void SetFarmTimeFromServer(double time)
    {
        // A start time supplied by the server replaces the local one, and the events are
        // rescheduled to match.
        m_farmStartTime = time;
        ResetFarmingTime();
    }

    public double GetFarmStartTime()
    {
        return m_farmStartTime;
    }
    
    public override bool CanContainMedals()
    {
        return false;
    }

    public override float GetModelScaleDownFactor()
    {
        return 1.0f;
    }
}
