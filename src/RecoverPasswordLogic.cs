/*
 * Asks the server to recover a password for a player ID and email, also sending the device ID and
 * platform. Nothing local changes, and the status in the reply becomes m_result for GetResult.
 */
using System;
using System.Collections;

public class RecoverPasswordLogic : TransactionLogic
{
    private string m_playerID;
    private string m_email;
    /// <summary>
    /// m_result stays INVALID until a reply is parsed.
    /// </summary>
    private RecoverPasswordLogic.eResult m_result = RecoverPasswordLogic.eResult.INVALID;

  public RecoverPasswordLogic (string playerID, string email) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_playerID = playerID.ToUpper ().Trim ();
    this.m_email = email;
  }

  public override string GetHandlerID ()
  {
    return "recoverPassword";
  }

  public RecoverPasswordLogic.eResult GetResult ()
  {
    return this.m_result;
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = this.m_playerID;
    ht ["email"] = this.m_email;
    ht ["deviceID"] = Device.GetDeviceID ();
    ht ["platform"] = UnityEngine.Application.platform.ToString ();
  }

  protected override void Apply ()
  {
  }

  protected override bool HandleResponse (string json)
  {
    Hashtable ht = (Hashtable) MiniJSON.JsonDecode (json);
    // Enum.Parse throws when status is missing or unknown, which leaves m_result at its previous
    // value.
    this.m_result = (RecoverPasswordLogic.eResult) Enum.Parse (typeof (RecoverPasswordLogic.eResult), ht ["status"] as string);
    return true;
  }

  public enum eResult
  {
    PLAYER_ID_NOT_FOUND = 0,
    WRONG_DEVICE = 1,
    SUCCESS = 2,
    INVALID = 3,
  }
}
