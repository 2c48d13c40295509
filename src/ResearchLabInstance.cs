/*
 * Runs research of one tank definition at a time. StartResearch stores an absolute finish time and
 * schedules m_finishedEvent, whose callback raises readyToCollectEvent. Collect hands the tank to
 * the player's tank inventory, clears the state, cancels the event and raises
 * researchCollectedEvent. CancelBuild clears the same state without raising anything. Damage
 * cancels the event, and repair reschedules it at the stored finish time. Only the hash-table read
 * restores research; the binary read does nothing.
 */
using System.IO;
using System;
using UnityEngine;

[System.Serializable]
public class ResearchLabInstance : BuildingInstance
{
    /// <summary>
    /// Absolute server time in seconds when research finishes; -1 when none is running.
    /// </summary>
    private double m_timeOfResearch;
    private TankDefinition m_researchingTankDef;

    public TimeSequencer.Event m_finishedEvent = new TimeSequencer.Event();

    public delegate void ReadyToCollectDelegate(ResearchLabInstance labInstance);
    public event ReadyToCollectDelegate readyToCollectEvent;

    public delegate void ResearchStartedDelegate(ResearchLabInstance labInstance);
    public event ResearchStartedDelegate researchStartedEvent;

    public delegate void ReseachCollectedDelegate(ResearchLabInstance labInstance);
    public event ReseachCollectedDelegate researchCollectedEvent;

    public ResearchLabInstance(bool localPlayer)
        : base(eBuildingType.RESEARCH_LAB, localPlayer)
    {
    }

    ~ResearchLabInstance()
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

    protected override void DamageConcrete()
    {
        m_finishedEvent.Cancel();
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
        // Damage leaves m_timeOfResearch untouched, so repair reschedules at the original finish
        // time.
        m_finishedEvent.Reset(m_timeOfResearch);
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        // An empty default means a missing key leaves the current definition as it was.
        string researchDef = string.Empty;
        serialiser.Serialise("researchDef", ref researchDef);
        if (!string.IsNullOrEmpty(researchDef))
        {
            m_researchingTankDef = TankStore.Instance().FindTank(researchDef);
        }

        // Preset to -1 so that a missing key reads as no research; the event is set with whatever
        // value results.
        m_timeOfResearch = -1;
        serialiser.Serialise("timeOfResearch", ref m_timeOfResearch);
        ResetResearchTime(m_timeOfResearch);

    }

    protected override void ReadConcrete(BinaryReader br)
    {
    }

    public void StartResearch(TankDefinition definition)
    {
        m_researchingTankDef = definition;
        // Minutes become seconds: 5 minutes started at 1000, with 60 seconds in a minute, finishes
        // at 1300.
        m_timeOfResearch = ServerTime.GetCurrentTimeInSeconds() + (definition.m_timeToResearch * Constants.SECONDS_IN_A_MIN);
        ResetResearchTime(m_timeOfResearch);

        if (researchStartedEvent != null)
        {
            researchStartedEvent(this);
        }
    }

    public bool IsReadyToCollect()
    {
        // The definition check means cleared research never counts as ready, whatever the event
        // reports.
        return m_finishedEvent.IsFinished() && m_researchingTankDef != null;
    }

    public bool IsBuilding()
    {
        // The > 0 test excludes the -1 cleared value.
        return m_timeOfResearch > 0 && m_researchingTankDef != null;
    }

    public float GetResearchTimeRemaining()
    {
        return m_finishedEvent.GetTimeRemaining();
    }

    public void Collect()
    {
        // Collect does not check readiness itself.
        PlayerData.GetTankInventory().AddResearchedTank(m_researchingTankDef);
        m_timeOfResearch = -1;
        m_researchingTankDef = null;
        m_finishedEvent.Cancel();

        if (researchCollectedEvent != null)
        {
            researchCollectedEvent(this);
        }
    }

    private void ResetResearchTime(double researchSeconds)
    {
        m_finishedEvent.Set(ID + " RESEARCH LAB", researchSeconds, OnResearchFinished);
    }

    private void OnResearchFinished()
    {
        if (readyToCollectEvent != null)
        {
            readyToCollectEvent(this);
        }
    }

    public void CancelBuild()
    {
        m_timeOfResearch = -1;
        m_researchingTankDef = null;
        m_finishedEvent.Cancel();
    }

    public TankDefinition GetCurrentResearchTankDef()
    {
        return m_researchingTankDef;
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
        // Busy only while research is running and not yet finished; a finished result that has not
        // been collected no longer counts as busy.
        return IsBuilding() && !IsReadyToCollect();
    }

    public override float GetBuildingActionTimeLeft()
    {
        return GetResearchTimeRemaining();
    }
}
