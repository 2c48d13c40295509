using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The signed-in player: their login, kept in PlayerPrefs so the next start can sign in by itself,
/// and everything the login reply holds about them (their base with its buildings, units,
/// resources and timers, medals, achievements, event, messages and tickets). Lives on the
/// Prefabs/PlayerData prefab; the static accessors read the one instance.
/// </summary>
public class PlayerData : MonoBehaviour
{
	private const string PREFS_PLAYER_ID = "PlayerData_PlayerID";
	private const string PREFS_DB_ID = "PlayerData_DbID";
	private const string PREFS_TOKEN = "PlayerData_Token";
	private const string PREFS_PASSWORD = "PlayerData_Password";
	private const string PASSWORD_SALT = "TanksPlayerPassword:";
	private const string SUPPORT_EMAIL = "support@example.com";

	private static PlayerData g_instance = null;

	private string m_playerID = string.Empty;
	private string m_displayName = string.Empty;
	private string m_dbID = string.Empty;
	private string m_token = string.Empty;
	private string m_passwordHash = string.Empty;
	private int m_medals;
	private int m_numIAP;
	private bool m_gemSaleActive;

	private BaseData m_baseData = new BaseData();
	private AchievementData m_achievements = new AchievementData();
	private RegionEventData m_regionEventData = new RegionEventData();
	private PlayerMessageData m_messageData = new PlayerMessageData();
	private TicketData m_ticketData = new TicketData();

	public static PlayerData Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		m_playerID = PlayerPrefs.GetString(PREFS_PLAYER_ID, string.Empty);
		m_displayName = m_playerID;
		m_dbID = PlayerPrefs.GetString(PREFS_DB_ID, string.Empty);
		m_token = PlayerPrefs.GetString(PREFS_TOKEN, string.Empty);
		m_passwordHash = PlayerPrefs.GetString(PREFS_PASSWORD, string.Empty);
		// Achievement lookups must work before the first login fills them.
		m_achievements.ReadAchievementData(null, m_baseData);
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void SetLogin(string token, string dbID, string passwordHash)
	{
		m_token = token ?? string.Empty;
		m_dbID = dbID ?? string.Empty;
		m_passwordHash = passwordHash ?? string.Empty;
		PlayerPrefs.SetString(PREFS_TOKEN, m_token);
		PlayerPrefs.SetString(PREFS_DB_ID, m_dbID);
		PlayerPrefs.SetString(PREFS_PASSWORD, m_passwordHash);
	}

	public void ClearLoginData()
	{
		m_playerID = string.Empty;
		m_displayName = string.Empty;
		SetLogin(string.Empty, string.Empty, string.Empty);
		PlayerPrefs.SetString(PREFS_PLAYER_ID, string.Empty);
	}

	/// <summary>
	/// Passwords are sent and stored only as this hash.
	/// </summary>
	public static string HashPlayerPassword(string password)
	{
		using (SHA256 sha = SHA256.Create())
		{
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(PASSWORD_SALT + password));
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
		}
	}

	public static string GetPlayerID()
	{
		return g_instance != null ? g_instance.m_playerID : string.Empty;
	}

	public static string GetPlayerDisplayName()
	{
		return g_instance != null ? g_instance.m_displayName : string.Empty;
	}

	public static string GetDbID()
	{
		return g_instance != null ? g_instance.m_dbID : string.Empty;
	}

	public static string GetPlayerToken()
	{
		return g_instance != null ? g_instance.m_token : string.Empty;
	}

	public static string GetPlayerPasswordHash()
	{
		return g_instance != null ? g_instance.m_passwordHash : string.Empty;
	}

	/// <summary>
	/// Takes the login reply's player data; medals come beside it in the reply (-1 when absent).
	/// </summary>
	public void SetPlayerData(Hashtable ht, int medals)
	{
		if (ht == null)
		{
			return;
		}
		if (medals >= 0)
		{
			m_medals = medals;
		}
		m_baseData.ReadBaseData(ht, true);
		m_playerID = m_baseData.GetPlayerID() ?? string.Empty;
		PlayerPrefs.SetString(PREFS_PLAYER_ID, m_playerID);
		HashTableReader reader = new HashTableReader(ht);
		m_displayName = m_playerID;
		reader.Serialise("displayName", ref m_displayName);
		m_numIAP = 0;
		reader.Serialise("numIAP", ref m_numIAP);
		m_achievements.ReadAchievementData(ht["achievements"] as Hashtable, m_baseData);
		m_achievements.CalculateUnlockStatus();
		m_regionEventData.ReadData(ht["regionEvent"] as Hashtable);
		m_messageData.ReadData(ht["message"] as Hashtable);
		m_ticketData.ReadTickets(ht["tickets"] as ArrayList);
	}

	public static BaseData GetBaseData()
	{
		return g_instance != null ? g_instance.m_baseData : null;
	}

	public static ResourceInventory GetResourceInventory()
	{
		return g_instance != null ? g_instance.m_baseData.GetResourceInventory() : null;
	}

	public static BuildingInventory GetBuildingInventory()
	{
		return g_instance != null ? g_instance.m_baseData.GetBuildingInventory() : null;
	}

	public static TankInventory GetTankInventory()
	{
		return g_instance != null ? g_instance.m_baseData.GetTankInventory() : null;
	}

	public static PowerupData GetPowerupData()
	{
		return g_instance != null ? g_instance.m_baseData.GetPowerupData() : null;
	}

	public static BattleData GetBattleData()
	{
		return g_instance != null ? g_instance.m_baseData.GetBattleData() : null;
	}

	public static RegionData GetRegionData()
	{
		return g_instance != null ? g_instance.m_baseData.GetRegionData() : null;
	}

	public static PlayerPointsData GetPointsData()
	{
		return g_instance != null ? g_instance.m_baseData.GetPointsData() : null;
	}

	public static int GetLevel()
	{
		return GetPointsData().GetLevel();
	}

	public static AchievementData GetAchievements()
	{
		return g_instance != null ? g_instance.m_achievements : null;
	}

	public static RegionEventData GetRegionEventData()
	{
		return g_instance != null ? g_instance.m_regionEventData : null;
	}

	public static PlayerMessageData GetMessageData()
	{
		return g_instance != null ? g_instance.m_messageData : null;
	}

	public static TicketData GetTicketData()
	{
		return g_instance != null ? g_instance.m_ticketData : null;
	}

	public static int GetNumIAP()
	{
		return g_instance != null ? g_instance.m_numIAP : 0;
	}

	/// <summary>
	/// The world leaderboards open once the player has been through the whole tutorial.
	/// </summary>
	public static bool IsReadyForWorldWar()
	{
		return GetBaseData().GetTutorialSteps().ContainsKey("TutorialFinished");
	}

	public static int GetMedals()
	{
		return g_instance != null ? g_instance.m_medals : 0;
	}

	public static void SetMedals(int medals)
	{
		g_instance.m_medals = Mathf.Max(medals, 0);
	}

	/// <summary>
	/// A negative award takes medals away, down to none.
	/// </summary>
	public static void AwardMedals(int medals)
	{
		SetMedals(g_instance.m_medals + medals);
	}

	public static void ClearMedals()
	{
		SetMedals(0);
	}

	/// <summary>
	/// True once for each gem sale, the first time it is asked after the sale has started.
	/// </summary>
	public bool HasNewGemSaleStated()
	{
		bool active = SegmentParams.Instance().m_iapParams.IsSaleActive();
		bool started = active && !m_gemSaleActive;
		m_gemSaleActive = active;
		return started;
	}

	/// <summary>
	/// Opens a mail to support carrying what support needs to find the player.
	/// </summary>
	public static void SendSupportEmail()
	{
		string body = "\n\n----\nPlayer: " + GetPlayerID() + "\nID: " + GetDbID() + "\nVersion: " + BuildSettings.GameVersion
			+ "\nDevice: " + Device.GetDeviceID() + " (" + SystemInfo.operatingSystem + ")";
		Application.OpenURL("mailto:" + SUPPORT_EMAIL + "?subject=" + Uri.EscapeDataString("Support: " + GetPlayerID()) + "&body=" + Uri.EscapeDataString(body));
	}
}
