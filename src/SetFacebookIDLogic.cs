/*
 * Sends a Facebook ID for the logged-in player using default transaction properties, not the
 * order-dependent flag. Nothing changes locally and the reply is not read.
 */
using System.Collections;

public class SetFacebookIDLogic : TransactionLogic
{
    private string m_id;

  public SetFacebookIDLogic (string id) : base (default (TransactionLogic.eProperties))
  {
    this.m_id = id;
  }

  public override string GetHandlerID ()
  {
    return "setFacebookID";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["id"] = this.m_id;
  }

  protected override void Apply ()
  {
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
