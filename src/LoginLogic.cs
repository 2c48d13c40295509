/*
 * Logs a player in by ID and password as a server transaction. The constructor normalises the ID.
 * GetData sends the credentials together with device, platform, client and data-version details.
 * Apply clears the leaderboard, rival and time-sequencer caches. HandleResponse parses the reply's
 * status into m_result. On SUCCESS only, it stores the player data and medals, hands them to the
 * game state, records the new token and database ID, and then runs the GCM and analytics steps.
 */
using System;
using System.Collections;

public class LoginLogic : TransactionLogic
{
    private string m_playerID;
    private string m_password;
    private Hashtable m_playerData;
    private int m_medals = -1;
    private LoginLogic.eResult m_result;

  public LoginLogic (string name, string password) : 
    base (TransactionLogic.eProperties.ORDER_DEPENDENT)
  {
    // The ID is upper-cased then trimmed, so " abc " is sent as "ABC".
    this.m_playerID = name.ToUpper ().Trim ();
    this.m_password = password;
  }

  public override string GetHandlerID ()
  {
    return "login";
  }

  public LoginLogic.eResult GetResult ()
  {
    return this.m_result;
  }

  protected override void GetData (Hashtable ht)
  {
    ht ["playerID"] = (object) this.m_playerID;
    ht ["dbID"] = (object) PlayerData.GetDbID ();
    ht ["password"] = (object) this.m_password;
    ht ["deviceID"] = (object) Device.GetDeviceID ();
    ht ["platform"] = (object) UnityEngine.Application.platform.ToString ();
    ht ["pirate"] = (object) AntiPiracy.IsPirateCopy ();
    ht ["cv"] = (object) BuildSettings.ClientVersion;
    ht ["lang"] = (object) Locale.GetLanguage ();
    ht ["postId"] = (object) ServerController.Instance ().GetPostId ();
    ht ["ver"] = (object) BuildSettings.GameVersion;
    ht ["tanksVersion"] = (object) GameData.Instance ().GetTanksVersion ();
    ht ["gameParamsVersion"] = (object) GameData.Instance ().GetGameParamsVersion ();
    ht ["buildingsVersion"] = (object) GameData.Instance ().GetBuildingsVersion ();
    ht ["segmentVersion"] = (object) GameData.Instance ().GetSegmentationVersion ();
    ht ["gameTweaksVersion"] = (object) GameData.Instance ().GetGameTweaksVersion ();
  }

  protected override void Apply ()
  {
    PlayerLeaderboardCache.Instance ().Clear ();
    PlayerRivalCache.Instance ().Clear ();
    TimeSequencer.Instance ().Clear ();
  }

  protected override bool HandleResponse (string json)
  {
    Hashtable ht = (Hashtable) MiniJSON.JsonDecode (json);
    // Enum.Parse throws when status is absent or names no eResult member, so the reply must carry
    // one of those names.
    this.m_result = (LoginLogic.eResult) Enum.Parse (typeof (LoginLogic.eResult), ht ["status"] as string);
    if (this.m_result == LoginLogic.eResult.SUCCESS) {
      this.m_playerData = ht ["playerData"] as Hashtable;
      string newToken = string.Empty;
      string dbID = string.Empty;
      HashTableReader reader = new HashTableReader (ht);
      reader.Serialise ("medals", ref this.m_medals);
      reader.Serialise ("token", ref newToken);
      reader.Serialise ("dbID", ref dbID);
      // SetPlayerData runs before SetLogin and the GCM and analytics calls. Any other status skips
      // all of them and leaves m_playerData null and m_medals at -1, yet true is still returned.
      GameStateController.Instance ().SetPlayerData (this.GetPlayerData (), this.GetMedals ());
      PlayerData.Instance ().SetLogin (newToken, dbID, this.m_password);
      GCMController.Instance ().SetGcmIdToServer ();
      AnalyticsTracker.Instance ().StartSession ();
    }
    return true;
  }

  public Hashtable GetPlayerData ()
  {
    return this.m_playerData;
  }

  public int GetMedals ()
  {
    return this.m_medals;
  }

  public enum eResult
  {
    INVALID,
    SUCCESS,
    INVALID_PASSWORD,
    INVALID_CLIENT_VERSION,
  }
}
