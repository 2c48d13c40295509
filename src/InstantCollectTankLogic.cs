/*
 * Collects a tank factory's output at once for gems, as a server transaction. GetData sends the
 * factory ID and the client's gem price. Apply spends those gems and collects the tanks.
 * HandleResponse then reconciles the spend against the server's gem figure.
 */
using System.Collections;

public class InstantCollectTankLogic : TransactionLogic
{
    private TankFactoryInstance m_factory;
    private int m_gemCost;

  public InstantCollectTankLogic (TankFactoryInstance factory, int gemCost) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (factory.IsLocalPlayer (), "Factory not local");
    this.m_factory = factory;
    this.m_gemCost = gemCost;
  }

  public override string GetHandlerID ()
  {
    return "instantCollectTank";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["ID"] = this.m_factory.ID;
    ht ["gems"] = this.m_gemCost;
  }

  protected override void Apply ()
  {
    // This is read before Collect, so the achievement count reflects the factory as it was before
    // collection.
    int buildingTankCount = this.m_factory.GetNumTanksBuilding ();
    PlayerData.GetResourceInventory ().SpendGems (this.m_gemCost, "instant_collect_tanks");
    this.m_factory.Collect (this.m_gemCost);
    PlayerData.GetAchievements ().UnitsBuilt (buildingTankCount);
  }

  protected override bool HandleResponse (string json)
  {
    int serverGemCost = 0;
    new HashTableReader (json).Serialise ("gems", ref serverGemCost);
    // When the server charged a different amount, the difference is added back. For example,
    // client 10 and server 8 give +2 gems, so the net spend is 8.
    if (serverGemCost != this.m_gemCost) {
      int adjAmount = this.m_gemCost - serverGemCost;
      UnityEngine.Debug.LogWarning ("Adjusting gem spend amount by " + adjAmount);
      PlayerData.GetResourceInventory ().Adjust (eResourceType.GEMS, adjAmount);
    }
    return true;
  }
}
