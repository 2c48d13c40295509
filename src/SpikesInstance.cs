/*
 * Supplies speed multipliers for tank types from a SpikesDefinition, taken from Build or the
 * upgrade, or looked up by m_defID on read. The definition holds a separate reduction for tanks,
 * artillery and scouts, and GetSpeedMultiplier turns the one that matches the given type into a
 * speed factor.
 */
using System.IO;
using System;
using UnityEngine;

[System.Serializable]
public class SpikesInstance : BuildingInstance
{
    private SpikesDefinition m_definition;
    
    public SpikesInstance(bool localPlayer)
        : base(eBuildingType.SPIKES, localPlayer)
    {
    }

    public override void Build(BuildingDefinition definition)
    {
        // The as cast leaves the field null for a mismatched definition, and GetSpeedMultiplier
        // would then throw NullReferenceException.
        m_definition = definition as SpikesDefinition;
    }

    protected override void StartUpgrateConcrete()
    {       
    }

    protected override void UpgradeConcrete(double upgradeTime, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {        
        m_definition = upgradedDefinition as SpikesDefinition;
    }

    protected override void DamageConcrete()
    {        
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {        
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as SpikesDefinition;
    }

    protected override void ReadConcrete(BinaryReader br)
    {
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as SpikesDefinition;
    }

    public float GetSpeedMultiplier(TankDefinition.TankType tankType)
    {
        switch(tankType)
        {
            case TankDefinition.TankType.Tank:
                // The multiplier is 1 minus the reduction: a reduction of 0.25 gives 0.75.
                return (1.0f - m_definition.m_tankReduction);
            case TankDefinition.TankType.Artillery:
                return (1.0f - m_definition.m_artilleryReduction);
            case TankDefinition.TankType.Scout:
                return (1.0f - m_definition.m_scoutReduction);
        }

        // Any other type is logged as an error and gets 1.0, which leaves speed unchanged.
        Debug.LogError("UNSUPPORTED SPIKE TYPE " + tankType);
        return 1.0f;
    }

    public override bool CanContainMedals()
    {
        return false;
    }

    public override float GetModelScaleDownFactor()
    {
        return 0.5f;
    }
}
