using System.Collections;

/// <summary>
/// Finishes the player's base upgrade at once for gems; it carries no building ID because it
/// applies to the base itself.
/// </summary>
public class InstantFinishBaseUpgradeLogic : TransactionLogic
{
    private int m_gemCost;

  public InstantFinishBaseUpgradeLogic (int gemCost) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_gemCost = gemCost;
  }

  public override string GetHandlerID ()
  {
    return "instantFinishBaseUpgrade";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = (object) PlayerData.GetPlayerID ();
    ht ["authToken"] = (object) PlayerData.GetPlayerToken ();
    ht ["gems"] = (object) this.m_gemCost;
  }

  protected override void Apply ()
  {
    PlayerData.GetResourceInventory ().SpendGems (this.m_gemCost, "finish_base_upgrade");
    PlayerData.GetBaseData ().FinishUpgrade ();
    PlayerData.GetAchievements ().BaseUpgradeFinished ();
  }

  protected override bool HandleResponse (string json)
  {
    int val = 0;
    new HashTableReader (json).Serialise ("gems", ref val);
    // Any mismatch with the server's charge is settled by adding the difference to the local gem
    // balance.
    if (val != this.m_gemCost) {
      int adjAmount = this.m_gemCost - val;
      UnityEngine.Debug.LogWarning ("Adjusting gem spend amount by " + adjAmount);
      PlayerData.GetResourceInventory ().Adjust (eResourceType.GEMS, adjAmount);
    }
    return true;
  }
}
