/*
 * Groups every parameter section into one singleton component and converts it to and from an
 * encrypted JSON package. Serialise serves both directions: GetJSONParams runs it with a writer to
 * build the package, while Read runs it with a reader over the decrypted text. Both return a
 * version computed as a 32-bit FNV-1a hash of the encrypted string, so the same content yields the
 * same version on either side.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Data model for global game params
/// </summary>
public class GameParams : MonoBehaviour
{
	public BaseParams m_baseParams = new BaseParams();
	public ResourceParams m_resources = new ResourceParams();
	public BuildingParams m_buildings = new BuildingParams();
	public TankParams m_tanks = new TankParams();
	public POIParams m_poiParams = new POIParams();
    public AttackParams m_attackParams = new AttackParams();
    public TravelParams m_travelParams = new TravelParams();
    public PointsParams m_points = new PointsParams();
    public PowerupParams m_powerups = new PowerupParams();
    public GeneralMessageParams m_generalMessages = new GeneralMessageParams();
	public AchievementParams m_achievementParams = new AchievementParams();
	
    #region Singleton pattern
    private static GameParams g_instance = null;
    public static GameParams Instance()
    {
        return g_instance;
    }

	private void Awake()
	{
		g_instance = this;
		m_achievementParams.Init();
	}
    #endregion


    public string GetJSONParams()
    {
        Hashtable paramsHashtable = new Hashtable();
        HashTableWriter writer = new HashTableWriter(paramsHashtable);
        Serialise( writer );
        string json = MiniJSON.JsonEncode(paramsHashtable);

        // The package holds the plain table under data and the encrypted JSON under encrypted; the
        // version is hashed from the encrypted copy and cast to int, so it may be negative.
        string encrypted = Encryption.Instance().Encrypt(json);
        Hashtable outter = new Hashtable(2);
        outter["data"] = paramsHashtable;
        outter["encrypted"] = encrypted;
        outter["version"] = (int)FNV1a_32.GetHash(encrypted);

        return MiniJSON.JsonEncode(outter);
    }


    public int Read(Hashtable data)
    {
        // Only the encrypted field is consulted here, and the returned hash lets callers compare
        // it with a cached version.
        string encrypted = data["encrypted"] as string;
        string json = Encryption.Instance().Decrypt(encrypted);
        
        HashTableReader reader = new HashTableReader( json );
        Serialise(reader);

        return (int)FNV1a_32.GetHash(encrypted);
    }

	
    /// <summary>
    /// Each section supplies its own Serialise under a fixed key, so renaming a key changes both
    /// the written package and the entry Read looks up.
    /// </summary>
    void Serialise(HashTableSerialiser serialiser)
    {
        serialiser.Serialise("base", m_baseParams.Serialise);
        serialiser.Serialise("resources", m_resources.Serialise);
        serialiser.Serialise("buildings", m_buildings.Serialise);
        serialiser.Serialise("tanks", m_tanks.Serialise);
        serialiser.Serialise("pois", m_poiParams.Serialise);
        serialiser.Serialise("attack", m_attackParams.Serialise);
        serialiser.Serialise("travel", m_travelParams.Serialise);
        serialiser.Serialise("points", m_points.Serialise);
        serialiser.Serialise("powerups", m_powerups.Serialise);
        serialiser.Serialise("generalMessages", m_generalMessages.Serialise);
		serialiser.Serialise("achievements", m_achievementParams.Serialise);
    }

	
}
