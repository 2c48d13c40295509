/*
 * Repairs a damaged base as a server transaction. The constructor requires a damaged base and
 * records the total metal and oil lost in battle. GetData sends those totals plus the base's
 * damage state. Apply repairs the base and applies the battle losses.
 */
using System.Collections;

public class RepairBaseDamageLogic : TransactionLogic
{
    private int m_metal;
    private int m_oil;

  public RepairBaseDamageLogic () : base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (PlayerData.GetBaseData ().IsDamaged (), "Base not damaged");
    // The loss totals are taken at construction, so any later change in battle data is not in the
    // request.
    this.m_metal = PlayerData.GetBattleData ().GetTotalLostMetal ();
    this.m_oil = PlayerData.GetBattleData ().GetTotalLostOil ();
  }

  public override string GetHandlerID ()
  {
    return "repairBaseDamage";
  }

  private static int SortIDs (int a, int b)
  {
    if (a < b)
      return -1;
    return a > b ? 1 : 0;
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["d_baseDamaged"] = PlayerData.GetBaseData ().IsBaseBuildingDamaged ();
    ht ["d_damagedTime"] = PlayerData.GetBaseData ().GetDamagedTime ();
    ht ["metal"] = this.m_metal;
    ht ["oil"] = this.m_oil;
  }

  protected override void Apply ()
  {
    PlayerData.GetBaseData ().Repair ();
    PlayerData.GetBattleData ().ApplyLosses ();
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
