using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Data model for global game params
/// </summary>
public class GameData : MonoBehaviour
{
    /// <summary>
    /// Set true at the end of Start whether or not any cache loaded. Afterwards it follows the
    /// outcome of the last UpdateParams.
    /// </summary>
    bool m_paramsRecieved = false; // The server will send us some non-player specific params
    /// <summary>
    /// -1 means no usable cached copy. These versions are handed to GetParamFilesLogic when params
    /// are requested.
    /// </summary>
    int m_tankVersion = -1;
    int m_gameParamsVersion = -1;
    int m_buildingParamsVersion = -1;
    int m_segmentParamsVersion = -1;
    int m_gameTweaksVersion = -1;

    private delegate int SerialiseParamsFunc(Hashtable data);

    // Singleton pattern
    private static GameData g_instance = null;
    public static GameData Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        // Instance() returns null until this Awake has run.
        g_instance = this;
    }

    /// <summary>
    /// Lazy initialize
    /// </summary>
    void Start()
    {
        // Registered in Start, which relies on ServerTransactionController.Instance() already
        // being set by its own Awake.
        ServerTransactionController.Instance().RegisterResponse("setTankDefinitions", SetTankDefinitions);
        ServerTransactionController.Instance().RegisterResponse("setBuildingDefinitions", SetBuildingDefinitions);
        ServerTransactionController.Instance().RegisterResponse("setGameParams", SetGameParams);
        ServerTransactionController.Instance().RegisterResponse("setSegmentParams", SetSegmentParams);
        ServerTransactionController.Instance().RegisterResponse("setGameTweaks", SetGameTweaks);

        // Cached copies are loaded first, so params are usable before any server response. Each
        // version is whatever the store's Read returns.
        m_tankVersion = ReadLocalParamsVersion("tankdefinitions", TankStore.Instance().Read);
        m_gameParamsVersion = ReadLocalParamsVersion("gameparams", GameParams.Instance().Read);
        m_buildingParamsVersion = ReadLocalParamsVersion("buildingdefinitions", BuildingStore.Instance().Read);
        m_segmentParamsVersion = ReadLocalParamsVersion("segmentation", SegmentParams.Instance().Read);
        m_gameTweaksVersion = ReadLocalParamsVersion("gametweaks", GameTweaks.Instance().Read);

        m_paramsRecieved = true; // first time around 
     }

	// Update our params when the res is complete 
    public void UpdateParams() 
	{ 
		GetParamFilesLogic logic = new GetParamFilesLogic(m_tankVersion, m_gameParamsVersion, m_buildingParamsVersion, m_segmentParamsVersion, m_gameTweaksVersion); 
		logic.Submit( new TransactionLogic.TransactionFinishedFunc(ParamsRead) ); 
	} 

    /// <summary>
    /// Any failure is swallowed: bad JSON, a wrong cast, or an exception from the handler. It
    /// yields -1, the same as having no cache at all.
    /// </summary>
    private int ReadLocalParamsVersion(string paramsName, SerialiseParamsFunc handler)
    {
        try
        {
            // Keyed as paramsName + "CachedData", matching what CacheParamsFile writes.
            if (PlayerPrefs.HasKey(paramsName + "CachedData"))
            {
                string json = PlayerPrefs.GetString(paramsName + "CachedData");
                Hashtable data = (Hashtable)MiniJSON.JsonDecode(json);
                int version = handler(data);
                return version;
            }
        }
        catch (Exception)
        {
        }

        return -1;
    } 

	private void ParamsRead(TransactionLogic logic) 
	{ 
        // A failed request turns IsReady false, even though params loaded from cache remain in
        // place.
        m_paramsRecieved = logic.HasSucceded(); 
	} 

    // Store param file for use next time the game reloads
    private int CacheParamsFile(string paramsName, string json, Hashtable ht)
    {
        // Convert.ToInt32 gives 0 for a missing "version" field. The FileVersion pref is written
        // but never read back in this class.
        int version = Convert.ToInt32( ht["version"] );
        PlayerPrefs.SetString(paramsName + "CachedData", json);
        PlayerPrefs.SetInt(paramsName + "FileVersion", version);
        return version;
    }

    // A properly formatted response is received from server, update the params
    private void SetTankDefinitions(string json, double sendTime, double recvTime, string transactionType)
    {
        Hashtable paramsHt = (Hashtable)MiniJSON.JsonDecode(json);

        // The raw json is cached before it is applied. If Read then throws, the next start hits
        // the same failure in ReadLocalParamsVersion and falls back to -1.
        m_tankVersion = CacheParamsFile("tankdefinitions", json, paramsHt);

        TankStore.Instance().Read(paramsHt);
    }

    // A properly formatted response is received from server, update the params
    private void SetBuildingDefinitions(string json, double sendTime, double recvTime, string transactionType)
    {
        Hashtable paramsHt = (Hashtable)MiniJSON.JsonDecode(json);

        m_buildingParamsVersion = CacheParamsFile("buildingdefinitions", json, paramsHt);

        BuildingStore.Instance().Read(paramsHt);
    }
    
    // A properly formatted response is received from server, update the params
    private void SetGameParams(string json, double sendTime, double recvTime, string transactionType)
    {
        Hashtable paramsHt = (Hashtable)MiniJSON.JsonDecode(json);

        m_gameParamsVersion = CacheParamsFile("gameparams", json, paramsHt);

        GameParams.Instance().Read(paramsHt);
    }

    // A properly formatted response is received from server, update the params
    private void SetSegmentParams(string json, double sendTime, double recvTime, string transactionType)
    {
        Hashtable paramsHash = (Hashtable)MiniJSON.JsonDecode(json);

        m_segmentParamsVersion = CacheParamsFile("segmentation", json, paramsHash);

        SegmentParams.Instance().Read(paramsHash);
    }

    // A properly formatted response is received from server, update the tweaks
    private void SetGameTweaks(string json, double sendTime, double recvTime, string transactionType)
    {
        Hashtable paramsHash = (Hashtable)MiniJSON.JsonDecode(json);

        m_gameTweaksVersion = CacheParamsFile("gametweaks", json, paramsHash);

        GameTweaks.Instance().Read(paramsHash);
    }

    /// <summary>
    /// Once initial gameparams message has been received, this will return true.
    /// </summary>
    /// <returns>If GameParams.Instance() has been filled with useful data</returns>
    public bool IsReady()
    {
        return m_paramsRecieved;
    }


    public int GetTanksVersion()
    {
        return m_tankVersion;
    }


    public int GetGameParamsVersion()
    {
        return m_gameParamsVersion;
    }

    public int GetBuildingsVersion()
    {
        return m_buildingParamsVersion;
    }

    public int GetSegmentationVersion()
    {
        return m_segmentParamsVersion;
    }

    public int GetGameTweaksVersion()
    {
        return m_gameTweaksVersion;
    }
};
