/*
 * Holds at most one powerup for the lab. None of the lifecycle or read overrides touch it, so it
 * exists only in memory between SetPowerup and CancelPowerup. A powerup counts as assigned only
 * while its m_expireTime is later than the current server time.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class PowerupLabInstance : BuildingInstance
{
    private PowerupData.Powerup m_powerup;
    
    public PowerupLabInstance(bool localPlayer)
        : base(eBuildingType.POWERUP_LAB, localPlayer)
    {
    }

    public override void Build(BuildingDefinition definition)
    {
    }

    protected override void StartUpgrateConcrete()
    {
    }

    protected override void UpgradeConcrete(double timeUpgraded, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition)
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

    public void SetPowerup(PowerupData.Powerup powerup)
    {
        m_powerup = powerup;
    }

    public void CancelPowerup()
    {
        m_powerup = null;
    }

    public PowerupData.Powerup GetPowerup()
    {
        return m_powerup;
    }
    
    public bool IsPowerupAssigned()
    {
        // With an expiry of 1000 and a server time of 990 this is true; at 1000 or later it is
        // false, even though m_powerup is still set.
        return m_powerup != null && m_powerup.m_expireTime > ServerTime.GetCurrentTimeInSeconds();
    }

    public float GetRemainingTime()
    {
        // Does not check for null and goes negative after expiry; call it after IsPowerupAssigned.
        return (float)(m_powerup.m_expireTime - ServerTime.GetCurrentTimeInSeconds());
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
