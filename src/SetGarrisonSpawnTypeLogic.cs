/*
 * Sets which unit type a local garrison spawns, as a server transaction. It sends the garrison ID
 * and the type number, then applies the same number to the garrison.
 */
using System.Collections;

public class SetGarrisonSpawnTypeLogic : TransactionLogic
{
    private GarrisonInstance m_garrison;
    private int m_spawnType = -1;

  public SetGarrisonSpawnTypeLogic (GarrisonInstance garrison, int spawnType) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (garrison.IsLocalPlayer (), "Garrison not local");
    this.m_garrison = garrison;
    this.m_spawnType = spawnType;
  }

  /// <summary>
  /// This overload takes a TankDefinition.TankType and stores its int value, so both constructors
  /// lead to the same request.
  /// </summary>
  public SetGarrisonSpawnTypeLogic (GarrisonInstance garrison, TankDefinition.TankType spawnType) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (garrison.IsLocalPlayer (), "Garrison not local");
    this.m_garrison = garrison;
    this.m_spawnType = (int) spawnType;
  }

  public override string GetHandlerID ()
  {
    return "setGarrisonSpawnType";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["garrisonID"] = this.m_garrison.ID;
    ht ["type"] = this.m_spawnType;
  }

  protected override void Apply ()
  {
    this.m_garrison.SetSpawnType (this.m_spawnType);
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
