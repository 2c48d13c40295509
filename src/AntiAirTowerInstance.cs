/*
 * Represents a placed anti-air tower that keeps no data of its own. Its build, upgrade, damage,
 * repair and both read overrides are empty, so every state change is left to BuildingInstance, and
 * only the medal rule and the model scale are its own.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class AntiAirTowerInstance : BuildingInstance
{
    public AntiAirTowerInstance(bool localPlayer)
        : base(eBuildingType.ANTI_AIR_TOWER, localPlayer)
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
        // A fixed scale factor of 0.7, the same value the other anti-unit towers return.
        return 0.7f;
    }
}
