/*
 * Sends a new password for the logged-in player and stores the reply's status for GetResult. Apply
 * changes nothing locally.
 */
using System;
using System.Collections;

public class ResetPasswordLogic : TransactionLogic
{
    private string m_newPassword;
    /// <summary>
    /// m_result stays FAILED until a status is parsed, so an unanswered request reads as failure.
    /// </summary>
    private ResetPasswordLogic.eResult m_result = ResetPasswordLogic.eResult.FAILED;

  public ResetPasswordLogic (string oldPassword, string newPassword) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_newPassword = newPassword;
  }

  public override string GetHandlerID ()
  {
    return "resetPassword";
  }

  public ResetPasswordLogic.eResult GetResult ()
  {
    return this.m_result;
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["newPassword"] = this.m_newPassword;
  }

  protected override void Apply ()
  {
  }

  protected override bool HandleResponse (string json)
  {
    Hashtable ht = (Hashtable) MiniJSON.JsonDecode (json);
    // An absent or unknown status makes Enum.Parse throw before m_result is set.
    this.m_result = (ResetPasswordLogic.eResult) Enum.Parse (typeof (ResetPasswordLogic.eResult), ht ["status"] as string);
    return true;
  }

  public enum eResult
  {
    SUCCESS,
    FAILED,
  }
}
