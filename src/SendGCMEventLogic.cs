/*
 * Registers or unregisters a GCM registration ID with the server under the sendGCMEvent handler.
 * It uses default transaction properties instead of the order-dependent flag. It sends the token
 * it was given rather than the stored player token. Apply and HandleResponse do nothing.
 */
using System.Collections;

public class SendGCMEventLogic : TransactionLogic
{
    private string m_regId;
    private string m_playerToken;
    private SendGCMEventLogic.eGcmEvent m_event;

  public SendGCMEventLogic (SendGCMEventLogic.eGcmEvent gcmEvent, string gcmRegId, string playerToken) : 
    base (default (TransactionLogic.eProperties))
  {
    this.m_event = gcmEvent;
    this.m_regId = gcmRegId;
    this.m_playerToken = playerToken;
  }

  public override string GetHandlerID ()
  {
    return "sendGCMEvent";
  }

  protected override void GetData (Hashtable ht)
  {
    Assert.Test (!string.IsNullOrEmpty (this.m_playerToken), string.Empty);
    HashTableWriter writer = new HashTableWriter (ht);
    ht ["authToken"] = this.m_playerToken;
    string eventName = this.m_event.ToString ();
    writer.Serialise ("gcm_event", ref eventName);
    // A null or empty ID is logged and left out, so the request then carries only authToken and
    // gcm_event.
    if (!string.IsNullOrEmpty (this.m_regId)) {
      writer.Serialise ("gcm_id", ref this.m_regId);
    } else
      UnityEngine.Debug.LogError ("SendGCMEventLogic: invalid gcm_id!");
  }

  protected override void Apply ()
  {
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }

  public enum eGcmEvent
  {
    REGISTER,
    UNREGISTER,
  }
}
