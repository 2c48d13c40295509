/*
 * Holds a garrison's definition, the tank type it spawns and the list of tank definitions
 * currently defending it. The spawn type is stored as an int, with -1 meaning unset, and it is the
 * only value read back through HashTableReader. Both read paths look the definition up by m_defID
 * and empty the defending list. AddDefendingTank and HasDefendingSpace measure the list against
 * the definition's m_numSpawningTanks.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GarrisonInstance : BuildingInstance
{
    private GarrisonDefinition m_definition;
    /// <summary>
    /// Stays -1 until SetSpawnType or a hash-table read supplies a value.
    /// </summary>
    private int m_spawnType = -1;
    private List<TankDefinition> m_defendingTanks = new List<TankDefinition>(8);
   
    public GarrisonInstance(bool localPlayer)
        : base(eBuildingType.GARRISON, localPlayer)
    {
    }

    public override void Build(BuildingDefinition definition)
    {
        m_definition = (GarrisonDefinition)definition;
    }

    protected override void StartUpgrateConcrete()
    {
       
    }

    protected override void UpgradeConcrete(double timeUpgraded, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {
        m_definition = (GarrisonDefinition)upgradedDefinition;
    }

    protected override void DamageConcrete()
    {
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        m_definition = (GarrisonDefinition)BuildingStore.Instance().FindBuilding(m_defID);
        serialiser.Serialise("spawnType", ref m_spawnType);
        // The list starts empty after a load; it is filled again only through AddDefendingTank.
        ClearDefendingTanks();
    }
    
    protected override void ReadConcrete(BinaryReader br)
    {
        m_definition = (GarrisonDefinition)BuildingStore.Instance().FindBuilding(m_defID);
        ClearDefendingTanks();
    }

    public void SetSpawnType(int type)
    {
        m_spawnType = type;
    }

    public bool IsSpawnTypeSet()
    {
        return m_spawnType != -1;
    }

    public TankDefinition.TankType GetSpawnType()
    {
        // Unchecked cast: while the value is unset it yields (TankType)-1, so check IsSpawnTypeSet
        // first.
        return (TankDefinition.TankType)m_spawnType;
    }

    public int GetMaxSpawnedTanks()
    {
        return m_definition.m_numSpawningTanks;
    }

    /// <summary>
    /// A separate limit from GetMaxSpawnedTanks, read from m_numTanks.
    /// </summary>
    public int GetMaxUnitLimit()
    {
        return m_definition.m_numTanks;
    }

    public void ClearDefendingTanks()
    {
        m_defendingTanks.Clear();
    }

    public int GetNumDefendingTanks()
    {
        return m_defendingTanks.Count;
    }

    public void AddDefendingTank(TankDefinition definition)
    {
        m_defendingTanks.Add(definition);

        // The assert runs after the add, so the extra tank is already in the list when it fires.
        Assert.Test(m_defendingTanks.Count <= m_definition.m_numSpawningTanks, "TOO MANY TANKS IN GARRISON ID=" + ID);
    }

    public bool HasDefendingSpace()
    {
        // Strict comparison: with a limit of 3 and 3 tanks, there is no space.
        return m_defendingTanks.Count < m_definition.m_numSpawningTanks;
    }

    public List<TankDefinition> GetDefendingTanks()
    {
        // Returns the live list, so any change the caller makes alters this garrison.
        return m_defendingTanks;
    }
    
    public override bool CanContainMedals()
    {
        return true;
    }

    public override float GetModelScaleDownFactor()
    {
        return 1.0f;
    }
}
