/*
 * Cancels the powerup running in a lab as a server transaction. The request names the lab and its
 * powerup type, and Apply removes the powerup from both the player's data and the lab.
 */
using System.Collections;

public class CancelPowerupLogic : TransactionLogic
{
    private PowerupLabInstance m_lab;

  public CancelPowerupLogic (PowerupLabInstance lab) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    this.m_lab = lab;
  }

  public override string GetHandlerID ()
  {
    return "cancelPowerup";
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = PlayerData.GetPlayerID ();
    ht ["authToken"] = PlayerData.GetPlayerToken ();
    ht ["pType"] = this.m_lab.GetPowerup ().m_powerupType.ToString ();
    ht ["labID"] = this.m_lab.ID;
  }

  protected override void Apply ()
  {
    // The lab's powerup is fetched first so its type is still known after DestroyPowerup and
    // CancelPowerup. For immunity, -1.0 replaces the immune time that buying it set.
    PowerupData.Powerup powerup = this.m_lab.GetPowerup ();
    PlayerData.GetPowerupData ().DestroyPowerup (powerup.m_powerupType);
    this.m_lab.CancelPowerup ();
    if (powerup.m_powerupType != ePowerupType.IMMUNITY)
      return;
    PlayerData.GetBaseData ().SetImmuneTime (-1.0);
  }

  protected override bool HandleResponse (string json)
  {
    return true;
  }
}
