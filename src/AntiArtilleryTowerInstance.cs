/*
 * Represents a placed anti-artillery tower with no state of its own. Every build, upgrade, damage,
 * repair and read hook it overrides is empty, so BuildingInstance carries all of its lifecycle;
 * this class only allows medals and sets the model scale.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class AntiArtilleryTowerInstance : BuildingInstance
{
    public AntiArtilleryTowerInstance(bool localPlayer)
        : base(eBuildingType.ANTI_ARTILLERY_TOWER, localPlayer)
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
        // A fixed scale factor of 0.7, matching the other anti-unit towers.
        return 0.7f;
    }
}
