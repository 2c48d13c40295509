/*
 * Raises one owned powerup by a level, paid in oil and metal, as a server transaction. The
 * constructor prices the next level from the current base level and powerup level, and snapshots
 * the player's oil and metal. GetData sends the powerup type plus that snapshot. Apply bumps the
 * level and spends the stored cost. HandleResponse accepts any reply without reading it.
 */
using System.Collections;

public class BoostPowerupLevelLogic : TransactionLogic
{
    private ePowerupType m_type = ePowerupType.NUM;
    private ItemCost m_cost;
    private int m_clientOil;
    private int m_clientMetal;
    private int m_level;

  public BoostPowerupLevelLogic (ePowerupType type) : base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_type = type;
    PowerupParams powerupParams = GameParams.Instance ().m_powerups;
    PowerupDef def = powerupParams.GetPowerupDefinition (this.m_type);
    PowerupData.Powerup powerup = PlayerData.GetPowerupData ().GetPowerup (this.m_type);
    // The price is for the level being bought: a powerup at level 2 is priced at level 3 for the
    // current base level. The cost is stored here, so Apply spends this amount even if the levels
    // change before it runs.
    this.m_cost = def.GetCost (PlayerData.GetBaseData ().GetBaseLevel (), powerup.m_level + 1);
    this.m_clientOil = PlayerData.GetResourceInventory ().GetOil ();
    this.m_clientMetal = PlayerData.GetResourceInventory ().GetMetal ();
    this.m_level = powerup.m_level;
  }

  public override string GetHandlerID ()
  {
    return "boostPowerupLevel";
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
    ht ["d_pu_level"] = this.m_level;
  }

  protected override void Apply ()
  {
    PowerupData.Powerup powerup = PlayerData.GetPowerupData ().GetPowerup (this.m_type);
    ++powerup.m_level;
    PlayerData.GetResourceInventory ().Spend (this.m_cost, "boost_powerup_level");
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
