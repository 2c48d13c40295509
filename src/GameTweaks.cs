/*
 * Holds server-driven switches and URLs as a singleton and round-trips them through the same
 * encrypted JSON package shape as the game params, with a version hashed from the encrypted text.
 * Read decrypts and applies values through Serialise, while GetJSONParams writes them out.
 * IsFirstEnabled checks the country whitelist, and GetFirstURL fills placeholders in the
 * production URL with the player's token and display name.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Data model for global game params
/// </summary>
public class GameTweaks : MonoBehaviour
{
	public string m_firstUrlProduction = string.Empty;	
	public string m_firstUrlStaging = string.Empty;
	public string m_firstCountryWhiteList = string.Empty;
    public bool m_handleBadServerTime = true;
	public int m_dormantNotificationAfterXDays = 0;

    public bool m_enableLowLodBuildingsV2 = true;

	public bool  m_clearTransactionsIfDamaged = true;

    #region Singleton pattern
    private static GameTweaks g_instance = null;
    public static GameTweaks Instance()
    {
        return g_instance;
    }

	private void Awake()
	{
		g_instance = this;
	}
    #endregion
	

    public string GetJSONParams()
    {
        Hashtable paramsHashtable = new Hashtable();
        HashTableWriter writer = new HashTableWriter(paramsHashtable);
        Serialise( writer );

        string json = MiniJSON.JsonEncode(paramsHashtable);

         string encrypted = Encryption.Instance().Encrypt(json);
        Hashtable outter = new Hashtable(2);
        outter["data"] = paramsHashtable;
        outter["encrypted"] = encrypted;
        outter["version"] = (int)FNV1a_32.GetHash(encrypted);

        return MiniJSON.JsonEncode(outter);
    }


    public int Read(Hashtable data)
    {
        // The version is the hash of the encrypted string, so any change to a tweak value changes
        // the returned version.
        string encrypted = data["encrypted"] as string;
        string json = Encryption.Instance().Decrypt(encrypted);

        HashTableReader reader = new HashTableReader( json );
        Serialise(reader);

        return (int)FNV1a_32.GetHash(encrypted);
    }

	
	public bool IsFirstEnabled()
	{
		// Entries are split on commas and compared case-insensitively without trimming, so "GB,US"
		// matches US but "GB, US" does not; an "all" entry enables every country.
		string[] countries = m_firstCountryWhiteList.Split(',');
		foreach(string country in countries)
		{
			if ( string.Compare(country, "all", true) == 0 )
			{
				return true;
			}
			else if ( string.Compare(country, Locale.GetCountry(), true) == 0 )
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Builds customised URL
    /// </summary>
    /// <returns></returns>
    public string GetFirstURL()
    {
        // Each placeholder is replaced wherever it occurs; for example, a URL holding
        // {PLAYER_NAME} gets the display name, and a URL without placeholders is returned
        // unchanged.
        string result = m_firstUrlProduction;

        if ( result.Contains("{AUTH_TOKEN}") )
        {
            result = result.Replace("{AUTH_TOKEN}", PlayerData.GetPlayerToken());
        }
        if ( result.Contains("{PLAYER_NAME}") )
        {
            result = result.Replace("{PLAYER_NAME}", PlayerData.GetPlayerDisplayName());
        }

        return result;
    }

    public bool HandleBadServerTime()
    {
        return m_handleBadServerTime;
    }

    public int DormantNotificationDays()
    {
        return m_dormantNotificationAfterXDays;
    }
	

    /// <summary>
    /// Serialize into provided serialiser
    /// </summary>
    void Serialise(HashTableSerialiser serialiser)
    {
		// The older lowLodBuildings key is still read into and written from this local, so writing
		// always emits false for it and any value read is discarded.
		bool enableLowLodBuildindsV1 = false;
		
        serialiser.Serialise("FirstURL", ref m_firstUrlProduction);
		serialiser.Serialise("FirstCountryWhitelist", ref m_firstCountryWhiteList);
        serialiser.Serialise("HandleBadServerTime", ref m_handleBadServerTime);
        serialiser.Serialise("lowLodBuildings", ref enableLowLodBuildindsV1);
        serialiser.Serialise("lowLodBuildingsV2", ref m_enableLowLodBuildingsV2);
		serialiser.Serialise("clearTransIfDam", ref m_clearTransactionsIfDamaged);
		serialiser.Serialise("comeBackNotificationDays", ref m_dormantNotificationAfterXDays);
    }
	
}
