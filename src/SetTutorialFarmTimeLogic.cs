/*
 * Asks the server to set a local farm's tutorial timing, sending only the farm ID. Apply mirrors
 * the change locally.
 */
using System.Collections;

public class SetTutorialFarmTimeLogic : TransactionLogic
{
    private FarmInstance m_instance;

  public SetTutorialFarmTimeLogic (FarmInstance farm) : base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    Assert.Test (farm.IsLocalPlayer (), "Farm not local");
    this.m_instance = farm;
  }

  public override string GetHandlerID ()
  {
    return "setTutorialFarmTime";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["ID"] = this.m_instance.ID;
  }

  protected override void Apply ()
  {
    // Passes the fixed value 1.0 to SetFarmTimeFromServer. Nothing from the reply is used.
    this.m_instance.SetFarmTimeFromServer (1.0);
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
