/*
 * Sends an order-dependent request carrying the player's credentials and the version numbers the
 * client holds for five parameter sets. The reply is accepted without being read and Apply does
 * nothing, so this class stores nothing from it.
 */
using System.Collections;

public class GetParamFilesLogic : TransactionLogic
{
	private int m_tanksVersion = -1;

	private int m_gameParamsVersion = -1;

	private int m_buildingParamsVersion = -1;

	private int m_segmentParamsVersion = -1;

	private int m_gameTweaksVersion = -1;

	public GetParamFilesLogic(int tanksVersion, int gameParamsVersion, int buildingParamsVersion, int segmentParamsVersion, int gameTweaksVersion)
		: base(TransactionLogic.eProperties.ORDER_DEPENDENT)
	{
		m_tanksVersion = tanksVersion;
		m_gameParamsVersion = gameParamsVersion;
		m_buildingParamsVersion = buildingParamsVersion;
		m_segmentParamsVersion = segmentParamsVersion;
		m_gameTweaksVersion = gameTweaksVersion;
	}

	public override string GetHandlerID()
	{
		return "getParamFiles";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["tanksVersion"] = m_tanksVersion;
		ht["gameParamsVersion"] = m_gameParamsVersion;
		// Two wire keys differ from the field names: "buildingsVersion" and "segmentVersion".
		ht["buildingsVersion"] = m_buildingParamsVersion;
		ht["segmentVersion"] = m_segmentParamsVersion;
		ht["gameTweaksVersion"] = m_gameTweaksVersion;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
