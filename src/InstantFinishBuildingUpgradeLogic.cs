/*
 * Completes one building's upgrade at once for gems, as a server transaction. The constructor
 * copies the building's ID, definition ID and coordinates instead of keeping the instance, so the
 * request describes the building as it was when the transaction was created. Apply spends the gems
 * and finishes the upgrade by ID. HandleResponse corrects the gem spend to the server's figure.
 */
using System.Collections;

public class InstantFinishBuildingUpgradeLogic : TransactionLogic
{
    private int m_instanceID = -1;
    private int m_gemCost;
    private string m_defID = string.Empty;
    private float m_lon;
    private float m_lat;

  public InstantFinishBuildingUpgradeLogic (BuildingInstance instance, int gemCost) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (instance.IsLocalPlayer (), "Building not local");
    this.m_instanceID = instance.ID;
    this.m_gemCost = gemCost;
    this.m_defID = instance.m_defID;
    this.m_lon = instance.m_coords.Longitude;
    this.m_lat = instance.m_coords.Latitude;
  }

  public override string GetHandlerID ()
  {
    return "instantFinishBuildingUpgrade";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["instID"] = this.m_instanceID;
    ht ["gems"] = this.m_gemCost;
    ht ["defID"] = this.m_defID;
    ht ["lon"] = this.m_lon;
    ht ["lat"] = this.m_lat;
  }

  protected override void Apply ()
  {
    PlayerData.GetResourceInventory ().SpendGems (this.m_gemCost, "instant_finish_building_upgrade");
    PlayerData.GetBuildingInventory ().FinishUpgrading (this.m_instanceID, this.m_gemCost);
    PlayerData.GetAchievements ().BuildingUpgradeFinished ();
  }

  protected override bool HandleResponse (string json)
  {
    int serverGemCost = 0;
    new HashTableReader (json).Serialise ("gems", ref serverGemCost);
    // Client 12 and server 12 leave nothing to adjust. Client 12 and server 9 credit 3 gems back.
    if (serverGemCost != this.m_gemCost) {
      int adjAmount = this.m_gemCost - serverGemCost;
      UnityEngine.Debug.LogWarning ("Adjusting gem spend amount by " + adjAmount);
      PlayerData.GetResourceInventory ().Adjust (eResourceType.GEMS, adjAmount);
    }
    return true;
  }
}
