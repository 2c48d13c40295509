/*
 * Buys extra active time for an existing powerup, paid in oil and metal, as a server transaction.
 * The constructor looks up the powerup definition, prices the boost from the base level alone, and
 * snapshots oil and metal for the request. Apply then extends the powerup's expiry and spends that
 * cost. HandleResponse accepts any reply.
 */
using System.Collections;

public class BoostPowerupTimeLogic : TransactionLogic
{
    private ePowerupType m_type = ePowerupType.NUM;
    private PowerupDef m_def;
    private ItemCost m_cost;
    private int m_clientOil;
    private int m_clientMetal;

  public BoostPowerupTimeLogic (ePowerupType type) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_type = type;
    PowerupParams powerupParams = GameParams.Instance ().m_powerups;
    this.m_def = powerupParams.GetPowerupDefinition (this.m_type);
    this.m_cost = this.m_def.GetTimeBoostCost (PlayerData.GetBaseData ().GetBaseLevel ());
    this.m_clientOil = PlayerData.GetResourceInventory ().GetOil ();
    this.m_clientMetal = PlayerData.GetResourceInventory ().GetMetal ();
  }

  public override string GetHandlerID ()
  {
    return "boostPowerupTime";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["pType"] = this.m_type.ToString ();
    ht ["d_cost"] = this.m_cost.DebugPrint ();
    ht ["d_baseLevel"] = PlayerData.GetBaseData ().GetBaseLevel ();
    ht ["d_pu_oil"] = this.m_clientOil;
    ht ["d_pu_metal"] = this.m_clientMetal;
  }

  protected override void Apply ()
  {
    PowerupData.Powerup powerup = PlayerData.GetPowerupData ().GetPowerup (this.m_type);
    // The boost adds to the stored expiry rather than starting from the current time, so boosts
    // stack: two boosts add two lengths to the same m_expireTime.
    powerup.m_expireTime += this.m_def.GetTimeBoostSeconds ();
    PlayerData.GetResourceInventory ().Spend (this.m_cost, "boost_powerup_time");
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
