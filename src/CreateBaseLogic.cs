/*
 * Builds a transaction that creates the player's base at a latitude and longitude. Apply creates
 * the base locally, and HandleResponse replaces it with the server's playerData and clears medals.
 */
using System.Collections;

public class CreateBaseLogic : TransactionLogic
{
	private float m_long;

	private float m_lat;

	public CreateBaseLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "createBase";
	}

	/// <summary>
	/// Must be called before the request is built, or both coordinates are sent as 0.
	/// </summary>
	public void Init(float latC, float longC)
	{
		m_long = longC;
		m_lat = latC;
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["lon"] = m_long;
		ht["lat"] = m_lat;
	}

	protected override void Apply()
	{
		PlayerData.GetBaseData().CreateBase(m_lat, m_long);
	}

	protected override bool HandleResponse(string json)
	{
		// The time sequencer is cleared before the server's base data is read in.
		TimeSequencer.Instance().Clear();
		HashTableReader hashTableReader = new HashTableReader(json);
		hashTableReader.Push("playerData");
		PlayerData.GetBaseData().ReadBaseData(hashTableReader.GetHashtable(), true);
		hashTableReader.Pop();
		PlayerData.ClearMedals();
		return true;
	}
}
