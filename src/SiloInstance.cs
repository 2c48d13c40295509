/*
 * Keeps a silo's definition and, on build and upgrade, pushes a new storage cap for the silo's
 * resource type into the player's resource inventory. The cap comes from the building inventory's
 * GetMaxStoredResource for that type rather than from this silo's m_maxStored. Both read paths
 * only restore the definition by m_defID and leave the cap unchanged.
 */
using System.IO;
using System;
using UnityEngine;

[System.Serializable]
public class SiloInstance : BuildingInstance
{
    private SiloDefinition m_definition;

    public SiloInstance(bool localPlayer)
        : base(eBuildingType.SILO, localPlayer)
    {        
    }

    public override void Build(BuildingDefinition definition)
    {
        // The as cast yields null for a definition of another type, and the next line then throws
        // NullReferenceException.
        m_definition = definition as SiloDefinition;
        int storageAmount = PlayerData.GetBuildingInventory().GetMaxStoredResource(m_definition.m_resourceType);
        PlayerData.GetResourceInventory().SetMaxNumStoredResources(m_definition.m_resourceType, storageAmount);
    }
    
    protected override void StartUpgrateConcrete()
    {
    }
    
    protected override void UpgradeConcrete(double timeUpgraded, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {
        m_definition = upgradedDefinition as SiloDefinition;
        // Runs after the definition is replaced, so the cap is recomputed for the upgraded silo's
        // resource type.
        int storageAmount = PlayerData.GetBuildingInventory().GetMaxStoredResource(m_definition.m_resourceType);
        PlayerData.GetResourceInventory().SetMaxNumStoredResources(m_definition.m_resourceType, storageAmount);
    }

    protected override void DamageConcrete()
    {
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        // Loading does not update the resource cap.
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as SiloDefinition;
    }

    protected override void ReadConcrete(BinaryReader br)
    {
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as SiloDefinition;
    }

    public int GetMaxStoredResource()
    {
        // This silo's own capacity, taken from its definition.
        return m_definition.m_maxStored;
    }

    public eResourceType GetSiloType()
    {
        return m_definition.m_resourceType;
    }

    public int GetLevel()
    {
        return m_definition.m_level;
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
