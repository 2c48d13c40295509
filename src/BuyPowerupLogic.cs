/*
 * Buys a new powerup in a given lab as a server transaction. The constructor prices it at level 0
 * for the current base level and snapshots oil and metal. GetData sends the type, the lab ID and
 * that snapshot. Apply creates the powerup record, spends the cost, copies immunity onto the base
 * and counts the purchase for achievements. The reply is not read.
 */
using System.Collections;

public class BuyPowerupLogic : TransactionLogic
{
    private ePowerupType m_type = ePowerupType.NUM;
    private PowerupLabInstance m_lab;
    private PowerupDef m_def;
    private ItemCost m_cost;
    private int m_clientOil;
    private int m_clientMetal;

  public BuyPowerupLogic (PowerupLabInstance lab, ePowerupType type) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_lab = lab;
    this.m_type = type;
    PowerupParams powerupParams = GameParams.Instance ().m_powerups;
    this.m_def = powerupParams.GetPowerupDefinition (this.m_type);
    this.m_cost = this.m_def.GetCost (PlayerData.GetBaseData ().GetBaseLevel (), 0);
    this.m_clientOil = PlayerData.GetResourceInventory ().GetOil ();
    this.m_clientMetal = PlayerData.GetResourceInventory ().GetMetal ();
  }

  public override string GetHandlerID ()
  {
    return "buyPowerup";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["pType"] = this.m_type.ToString ();
    ht ["labID"] = this.m_lab.ID;
    ht ["d_cost"] = this.m_cost.DebugPrint ();
    ht ["d_baseLevel"] = PlayerData.GetBaseData ().GetBaseLevel ();
    ht ["d_pu_oil"] = this.m_clientOil;
    ht ["d_pu_metal"] = this.m_clientMetal;
  }

  protected override void Apply ()
  {
    // The expiry is an absolute server time: current seconds plus the definition's initial active
    // seconds. The level starts at 0, matching the price taken in the constructor.
    PowerupData.Powerup data = new PowerupData.Powerup (this.m_type, ServerTime.GetCurrentTimeInSeconds () + this.m_def.GetInitialSecondsActive (), 0, this.m_lab.ID);
    PlayerData.GetPowerupData ().CreatePowerup (data, PlayerData.GetBuildingInventory ());
    PlayerData.GetResourceInventory ().Spend (this.m_cost, "buy_powerup");
    if (this.m_type == ePowerupType.IMMUNITY)
      PlayerData.GetBaseData ().SetImmuneTime (data.m_expireTime);
    PlayerData.GetAchievements ().PowerupBought ();
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
