/*
 * Represents a placed roadblock with no state of its own. All of its build, upgrade, damage,
 * repair and read overrides are empty, so BuildingInstance handles its lifecycle; it refuses
 * medals and uses the same 0.7 model scale as the towers.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class RoadblockInstance : BuildingInstance
{
    public RoadblockInstance(bool localPlayer)
        : base(eBuildingType.ROADBLOCK, localPlayer)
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
        // Unlike the towers and decorations, roadblocks cannot hold medals.
        return false;
    }

    public override float GetModelScaleDownFactor()
    {
        return 0.7f;
    }
}
