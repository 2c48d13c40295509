using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reports the end of an attack on another player's base: what was captured and destroyed, the
/// units spent and the wrecks left for the defender to salvage. Made when the battle starts and
/// filled in as it goes; the server's reply settles what was won and lost.
/// </summary>
public class FinishBattleLogic : TransactionLogic
{
	public class Results
	{
		public int m_oilWon;

		public int m_metalWon;

		public int m_medalsWon;

		public int m_medalsLost;

		public int m_stars;

		// Region event points taken from the defender's team, and given on top.
		public int m_eventStolenPoints;

		public int m_eventBonusPoints;

		// Team totals after this battle.
		public int m_eventAttackerTeamScore;

		public int m_eventDefenderTeamScore;
	}

	private string m_defenderID;

	private bool m_baseDestroyed;

	private Results m_results = new Results();

	private Dictionary<TankDefinition, int> m_usedTanks = new Dictionary<TankDefinition, int>();

	private ArrayList m_destroyedBuildings = new ArrayList();

	private ArrayList m_destroyedConstructions = new ArrayList();

	private ArrayList m_salvage = new ArrayList();

	public FinishBattleLogic(string defenderID)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_defenderID = defenderID;
		// One of these is made as each battle starts, so the units spent count from here.
		DestroyTanksLogic.ClearRemoved();
	}

	public override string GetHandlerID()
	{
		return "finishBattle";
	}

	public void SetUsedTanks(TankDefinition definition, int count)
	{
		m_usedTanks[definition] = count;
	}

	public void SetResult(bool baseDestroyed, int oil, int metal, int medals, int stars)
	{
		m_baseDestroyed = baseDestroyed;
		m_results.m_oilWon = oil;
		m_results.m_metalWon = metal;
		m_results.m_medalsWon = medals;
		m_results.m_stars = stars;
	}

	public void AddDestroyedBuilding(int instanceID)
	{
		m_destroyedBuildings.Add(instanceID);
	}

	public void AddDestroyedConstruction(int instanceID)
	{
		m_destroyedConstructions.Add(instanceID);
	}

	public void AddSalvageTank(TankDefinition definition, MapCoord coords)
	{
		HashTableWriter writer = new HashTableWriter();
		writer.GetHashtable()["defID"] = definition.ID;
		coords.Serialise("lonlat", writer);
		m_salvage.Add(writer.GetHashtable());
	}

	public Results GetResults()
	{
		return m_results;
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["opponentID"] = m_defenderID;
		ht["baseDestroyed"] = m_baseDestroyed;
		ht["oil"] = m_results.m_oilWon;
		ht["metal"] = m_results.m_metalWon;
		ht["medals"] = m_results.m_medalsWon;
		ht["stars"] = m_results.m_stars;
		ht["used"] = DestroyTanksLogic.WriteUsedTanks(m_usedTanks);
		ht["buildings"] = m_destroyedBuildings;
		ht["constructions"] = m_destroyedConstructions;
		ht["salvage"] = m_salvage;
	}

	protected override void Apply()
	{
		DestroyTanksLogic.RemoveUsedTanks(m_usedTanks);
		// The loot is banked at once; the reply corrects it to the server's figures.
		PlayerData.GetResourceInventory().AddOil(m_results.m_oilWon);
		PlayerData.GetResourceInventory().AddMetal(m_results.m_metalWon);
	}

	protected override bool HandleResponse(string json)
	{
		int oil = m_results.m_oilWon;
		int metal = m_results.m_metalWon;
		HashTableReader hashTableReader = new HashTableReader(json);
		hashTableReader.Serialise("oilWon", ref m_results.m_oilWon);
		hashTableReader.Serialise("metalWon", ref m_results.m_metalWon);
		hashTableReader.Serialise("medalsWon", ref m_results.m_medalsWon);
		hashTableReader.Serialise("medalsLost", ref m_results.m_medalsLost);
		hashTableReader.Serialise("stars", ref m_results.m_stars);
		hashTableReader.Serialise("eventStolenPoints", ref m_results.m_eventStolenPoints);
		hashTableReader.Serialise("eventBonusPoints", ref m_results.m_eventBonusPoints);
		hashTableReader.Serialise("eventAttackerScore", ref m_results.m_eventAttackerTeamScore);
		hashTableReader.Serialise("eventDefenderScore", ref m_results.m_eventDefenderTeamScore);
		PlayerData.GetResourceInventory().Adjust(eResourceType.OIL, m_results.m_oilWon - oil);
		PlayerData.GetResourceInventory().Adjust(eResourceType.METAL, m_results.m_metalWon - metal);
		// The results screen works out the starting medals from the balance after this change.
		PlayerData.AwardMedals(m_results.m_medalsWon - m_results.m_medalsLost);
		PlayerData.GetAchievements().ResourcesLooted(m_results.m_oilWon, m_results.m_metalWon);
		return true;
	}
}
