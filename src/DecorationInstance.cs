/*
 * Represents a placed decoration that keeps no state of its own. Every lifecycle and read hook it
 * overrides is empty, so BuildingInstance does all the work, and this type only allows medals and
 * shrinks its model more than the towers do.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class DecorationInstance : BuildingInstance
{
    public DecorationInstance(bool localPlayer)
        : base(eBuildingType.DECORATION, localPlayer)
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
        // Scale factor of 0.5, smaller than the 0.7 that the towers use.
        return 0.5f;
    }
}
