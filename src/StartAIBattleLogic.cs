using System.Collections;

/// <summary>
/// Starts an attack on a map point of interest, which the client builds and defends itself.
/// </summary>
public class StartAIBattleLogic : TransactionLogic
{
	private MapPOI m_poi;

	public StartAIBattleLogic(MapPOI poi)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_poi = poi;
	}

	public override string GetHandlerID()
	{
		return "startAIBattle";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["osmid"] = m_poi.id;
		// The same level 11 tile as GetPOIAttackDataLogic, which is where the point's state lives.
		MapUtils.GetTiles(m_poi.coord, 11, out int tileX, out int tileY);
		ht["tileX"] = tileX;
		ht["tileY"] = tileY;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
