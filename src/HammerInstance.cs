/*
 * Caches a HammerDefinition and serves its damage, damage radius and recoil time. The definition
 * comes from Build, from the upgraded definition, or from a lookup by m_defID on either read path.
 * The casts use as, so a definition of another type leaves the field null, and the getters then
 * throw NullReferenceException.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class HammerInstance : BuildingInstance
{
    private HammerDefinition m_definition;    

    public HammerInstance(bool localPlayer)
        : base(eBuildingType.HAMMER, localPlayer)
    {
    }

    public override void Build(BuildingDefinition definition)
    {
        m_definition = definition as HammerDefinition;
    }

    protected override void StartUpgrateConcrete()
    {
    }

    protected override void UpgradeConcrete(double upgradeTime, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {
        m_definition = upgradedDefinition as HammerDefinition;
    }

    protected override void DamageConcrete()
    {        
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        // The read paths carry only m_defID, so the definition is fetched from BuildingStore.
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as HammerDefinition;
    }

    protected override void ReadConcrete(BinaryReader br)
    {
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as HammerDefinition;
    }

    public float GetDamage()
    {
        // Each getter reads the current definition, so values change as soon as an upgrade
        // replaces it.
        return m_definition.m_damage;
    }

    public float GetDamageRadius()
    {
        return m_definition.m_damageRadius;
    }

    public float GetRecoilTime()
    {
        return m_definition.m_recoilTime;
    }

    public override bool CanContainMedals()
    {
        return true;
    }

    public override float GetModelScaleDownFactor()
    {
        // Scale factor of 0.5 for the model.
        return 0.5f;
    }
}
