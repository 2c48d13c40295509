/*
 * Completes construction of a building at once for gems, as a server transaction identified by
 * instance ID. Apply spends the gems, finishes the building and then reports its definition ID to
 * achievements. HandleResponse reconciles the gem spend with the server's figure.
 */
using System.Collections;

public class InstantFinishConstructionLogic : TransactionLogic
{
    private int m_instanceID = -1;
    private int m_gemCost;

  public InstantFinishConstructionLogic (int instanceID, int gemCost) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_instanceID = instanceID;
    this.m_gemCost = gemCost;
  }

  public override string GetHandlerID ()
  {
    return "instantFinishConstruction";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["instID"] = this.m_instanceID;
    ht ["gems"] = this.m_gemCost;
  }

  protected override void Apply ()
  {
    PlayerData.GetResourceInventory ().SpendGems (this.m_gemCost, "instant_finish_construction");
    PlayerData.GetBuildingInventory ().FinishBuilding (this.m_instanceID, true, this.m_gemCost);
    // The lookup comes after FinishBuilding, and inst is used directly, so the ID must name a
    // building in the inventory.
    BuildingInstance inst = PlayerData.GetBuildingInventory ().FindBuilding (this.m_instanceID);
    PlayerData.GetAchievements ().BuildingFinished (inst.m_defID);
  }

  protected override bool HandleResponse (string json)
  {
    int serverGemCost = 0;
    new HashTableReader (json).Serialise ("gems", ref serverGemCost);
    if (serverGemCost != this.m_gemCost) {
      int adjAmount = this.m_gemCost - serverGemCost;
      UnityEngine.Debug.LogWarning ("Adjusting gem spend amount by " + adjAmount);
      PlayerData.GetResourceInventory ().Adjust (eResourceType.GEMS, adjAmount);
    }
    return true;
  }
}
