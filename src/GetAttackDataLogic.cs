using System.Collections;
using System.IO;

/// <summary>
/// Asks the server for another player's base to attack. The server answers "SUCCESS" with the
/// base and what the attack can win, or another status with the times that keep the base safe;
/// only a SUCCESS fills the results, so CanAttack is false otherwise.
/// </summary>
public class GetAttackDataLogic : TransactionLogic
{
	/// <summary>
	/// The defending base and the stakes of attacking it. Replays keep the stakes with the base.
	/// </summary>
	public class AttackResults
	{
		public BaseData m_baseData;

		public int m_oilAvailable;

		public int m_metalAvailable;

		public int m_medalsAvailable;

		// Extra medals on top of m_medalsAvailable, e.g. for a rival or leaderboard target.
		public int m_bonusMedalsAvailable;

		// Medals the attacker loses on a defeat, and the defender gains.
		public int m_medalCost;

		// The defender's medal total.
		public int m_medals;

		public AttackResults(HashTableReader reader)
		{
			m_baseData = new BaseData();
			m_baseData.ReadBaseData(reader.GetValue("baseData") as Hashtable ?? new Hashtable(), false);
			reader.Serialise("oilAvailable", ref m_oilAvailable);
			reader.Serialise("metalAvailable", ref m_metalAvailable);
			reader.Serialise("medalsAvailable", ref m_medalsAvailable);
			reader.Serialise("bonusMedals", ref m_bonusMedalsAvailable);
			reader.Serialise("medalCost", ref m_medalCost);
			reader.Serialise("medals", ref m_medals);
		}

		public AttackResults(BinaryReader br, BaseData baseData)
		{
			m_baseData = baseData;
			m_oilAvailable = br.ReadInt32();
			m_metalAvailable = br.ReadInt32();
			m_medalsAvailable = br.ReadInt32();
			m_bonusMedalsAvailable = br.ReadInt32();
			m_medalCost = br.ReadInt32();
			m_medals = br.ReadInt32();
		}

		public void Write(BinaryWriter bw)
		{
			bw.Write(m_oilAvailable);
			bw.Write(m_metalAvailable);
			bw.Write(m_medalsAvailable);
			bw.Write(m_bonusMedalsAvailable);
			bw.Write(m_medalCost);
			bw.Write(m_medals);
		}
	}

	private string m_playerID;

	private AttackResults m_results;

	private bool m_destroyed;

	private double m_immuneTime = -1.0;

	private double m_shieldTime = -1.0;

	public GetAttackDataLogic(string playerID)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_playerID = playerID;
	}

	public override string GetHandlerID()
	{
		return "getAttackData";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["opponentID"] = m_playerID;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return true;
		}
		HashTableReader hashTableReader = new HashTableReader(json);
		string status = null;
		hashTableReader.Serialise("status", ref status);
		hashTableReader.Serialise("damaged", ref m_destroyed);
		hashTableReader.Serialise("immuneTime", ref m_immuneTime);
		hashTableReader.Serialise("shieldTime", ref m_shieldTime);
		if (status == "SUCCESS")
		{
			m_results = new AttackResults(hashTableReader);
		}
		return true;
	}

	public AttackResults GetResults()
	{
		return m_results;
	}

	public bool CanAttack()
	{
		return m_results != null;
	}

	public string GetPlayerID()
	{
		return m_playerID;
	}

	// Beaten recently: safe until the immune time.
	public bool IsDestroyed()
	{
		return m_destroyed;
	}

	public bool HasShield()
	{
		return GetRemainingShieldTime() > 0;
	}

	public int GetRemainingImmuneTime()
	{
		return SecondsUntil(m_immuneTime);
	}

	public int GetRemainingShieldTime()
	{
		return SecondsUntil(m_shieldTime);
	}

	private static int SecondsUntil(double time)
	{
		return (int)System.Math.Ceiling(time - ServerTime.GetCurrentTimeInSeconds());
	}
}
