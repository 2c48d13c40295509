/*
 * Forwards a tutorial-step Hashtable built by the caller to the server, keyed by the database ID
 * rather than the player ID, along with the auth token. Nothing changes locally and the reply is
 * ignored.
 */
using System.Collections;

public class SetTutorialStepLogic : TransactionLogic
{
    private Hashtable m_data;

  public SetTutorialStepLogic (Hashtable data) : base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_data = data;
  }

  public override string GetHandlerID ()
  {
    return "setTutorialStep";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["dbID"] = PlayerData.GetDbID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["tutorialStep"] = this.m_data;
  }

  protected override void Apply ()
  {
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
