/*
 * Sends a description string to the recordHack handler. Apply changes no local state. Once any
 * reply is handled, the game reloads scene index 0.
 */
using System.Collections;

public class RecordHackLogic : TransactionLogic
{
    private string m_desc;

  public RecordHackLogic (string desc) : base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_desc = desc;
    this.m_desc = desc;
  }

  public override string GetHandlerID ()
  {
    return "recordHack";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = (object) PlayerData.GetPlayerID ();
    ht ["authToken"] = (object) PlayerData.GetPlayerToken ();
    ht ["desc"] = (object) this.m_desc;
  }

  protected override void Apply ()
  {
  }

  protected override bool HandleResponse (string json)
  {
    UnityEngine.Application.LoadLevel (0);
    return true;
  }
}
