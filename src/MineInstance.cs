/*
 * Caches a MineDefinition and serves its detonation delay, damage and explosion radius. Build and
 * upgrade take the definition passed in; both read paths look it up by m_defID. The casts use as,
 * so a mismatched definition leaves the field null, and every getter then throws
 * NullReferenceException.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class MineInstance : BuildingInstance
{
    private MineDefinition m_definition;
    
    public MineInstance(bool localPlayer)        
        : base(eBuildingType.MINE, localPlayer)
	{
	}

	public override void Build(BuildingDefinition definition)
	{
        m_definition = definition as MineDefinition;
    }

    protected override void StartUpgrateConcrete()
    {
    }

    protected override void UpgradeConcrete(double upgradeTime, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {
        m_definition = upgradedDefinition as MineDefinition;
    }

    protected override void DamageConcrete()
    {        
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
        // Only m_defID is available on read, so the definition comes from BuildingStore.
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as MineDefinition;
    }

    protected override void ReadConcrete(BinaryReader br)
    {
        m_definition = BuildingStore.Instance().FindBuilding(m_defID) as MineDefinition;
    }

	public float GetSecondsToDetonate()
	{
        // Values follow the current definition, including any upgrade.
        return m_definition.m_secondsToDetonate;
    }

    public float GetDamage()
    {
        return m_definition.m_damage;
    }

    public float GetExplosionRadius()
    {
        return m_definition.m_radius;
    }

    
    public override bool CanContainMedals()
    {
		// Mines cannot hold medals.
		return false;
    }

    public override float GetModelScaleDownFactor()
    {
        // Scale factor of 0.5 for the model.
        return 0.5f;
    }
}
