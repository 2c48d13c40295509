/*
 * Represents a placed anti-scout tower that stores nothing beyond what BuildingInstance holds. All
 * of its lifecycle and read overrides are empty, so the only behaviour specific to it is allowing
 * medals and returning its model scale.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class AntiScoutTowerInstance : BuildingInstance
{
    public AntiScoutTowerInstance(bool localPlayer)
        : base(eBuildingType.ANTI_SCOUT_TOWER, localPlayer)
    {
    }

    public override void Build(BuildingDefinition definition)
    {
    }

    protected override void StartUpgrateConcrete()
    {
    }

    protected override void UpgradeConcrete(double upgradeTime, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
    {
    }
    protected override void DamageConcrete()
    {
    }

    protected override void RepairConcrete(double currentTime, double damagedTime)
    {
    }

    protected override void ReadConcrete(HashTableReader serialiser)
    {
    }

    protected override void ReadConcrete(BinaryReader br)
    {
    }


    public override bool CanContainMedals()
    {
        return true;
    }

    public override float GetModelScaleDownFactor()
    {
        // A fixed scale factor of 0.7, shared with the other anti-unit towers.
        return 0.7f;
    }
}
