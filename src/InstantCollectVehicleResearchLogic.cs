/*
 * Finishes a research lab's vehicle research at once for gems, as a server transaction. The lab ID
 * and the client's gem price are sent. Apply spends the gems, collects the research and records an
 * upgrade achievement. The gem figure in the reply corrects the spend.
 */
using System.Collections;

public class InstantCollectVehicleResearchLogic : TransactionLogic
{
    private ResearchLabInstance m_lab;
    private int m_gemCost;

  public InstantCollectVehicleResearchLogic (ResearchLabInstance lab, int gemCost) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (lab.IsLocalPlayer (), "Factory not local");
    this.m_lab = lab;
    this.m_gemCost = gemCost;
  }

  public override string GetHandlerID ()
  {
    return "instantCollectVehicleResearch";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["ID"] = this.m_lab.ID;
    ht ["gems"] = this.m_gemCost;
  }

  protected override void Apply ()
  {
    PlayerData.GetResourceInventory ().SpendGems (this.m_gemCost, "instant_collect_vehicle_research");
    this.m_lab.Collect ();
    PlayerData.GetAchievements ().UnitUpgradeComplete ();
  }

  /// <summary>
  /// A reply without "gems" leaves serverGemCost at 0, so the whole client-side spend is given back.
  /// </summary>
  protected override bool HandleResponse (string json)
  {
    int serverGemCost = 0;
    new HashTableReader (json).Serialise ("gems", ref serverGemCost);
    // Worked case: client 15 and server 20 give adjAmount -5, so Adjust takes 5 more gems and the
    // net spend matches the server's 20.
    if (serverGemCost != this.m_gemCost) {
      int adjAmount = this.m_gemCost - serverGemCost;
      UnityEngine.Debug.LogWarning ("Adjusting gem spend amount by " + adjAmount);
      PlayerData.GetResourceInventory ().Adjust (eResourceType.GEMS, adjAmount);
    }
    return true;
  }
}
