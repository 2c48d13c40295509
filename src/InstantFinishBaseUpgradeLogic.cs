/*
 * Completes the base upgrade in progress at once for gems, as a server transaction. Only the gem
 * price describes the purchase in the request. Apply spends it, finishes the upgrade and records
 * the achievement. HandleResponse applies any gem difference reported by the server.
 */
using System.Collections;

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
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["gems"] = this.m_gemCost;
  }

  protected override void Apply ()
  {
    PlayerData.GetResourceInventory ().SpendGems (this.m_gemCost, "finish_base_upgrade");
    PlayerData.GetBaseData ().FinishUpgrade ();
    PlayerData.GetAchievements ().BaseUpgradeFinished ();
  }

  protected override bool HandleResponse (string json)
  {
    int serverGemCost = 0;
    new HashTableReader (json).Serialise ("gems", ref serverGemCost);
    // Equal figures leave the inventory untouched. Otherwise m_gemCost minus the server's value is
    // credited, and that amount can be negative.
    if (serverGemCost != this.m_gemCost) {
      int adjAmount = this.m_gemCost - serverGemCost;
      UnityEngine.Debug.LogWarning ("Adjusting gem spend amount by " + adjAmount);
      PlayerData.GetResourceInventory ().Adjust (eResourceType.GEMS, adjAmount);
    }
    return true;
  }
}
