using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reports the units spent so far in the current battle. The counts are running totals for the
/// battle, so a later report (and FinishBattleLogic) repeats the earlier ones. The inventory keeps
/// the units until FinishBattleLogic takes them out: the battle's recording writes the attacker's
/// inventory as it is when the battle ends.
/// </summary>
public class DestroyTanksLogic : TransactionLogic
{
	// Units already taken out of the inventory in the current battle.
	private static Dictionary<TankDefinition, int> g_removed = new Dictionary<TankDefinition, int>();

	private Dictionary<TankDefinition, int> m_usedTanks = new Dictionary<TankDefinition, int>();

	public DestroyTanksLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "destroyTanks";
	}

	public void SetUsedTanks(TankDefinition definition, int count)
	{
		m_usedTanks[definition] = count;
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["used"] = WriteUsedTanks(m_usedTanks);
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}

	internal static ArrayList WriteUsedTanks(Dictionary<TankDefinition, int> usedTanks)
	{
		ArrayList list = new ArrayList(usedTanks.Count);
		foreach (KeyValuePair<TankDefinition, int> used in usedTanks)
		{
			Hashtable entry = new Hashtable(3);
			entry["defID"] = used.Key.ID;
			entry["tType"] = used.Key.m_type.ToString();
			entry["num"] = used.Value;
			list.Add(entry);
		}
		return list;
	}

	internal static void ClearRemoved()
	{
		g_removed.Clear();
	}

	internal static void RemoveUsedTanks(Dictionary<TankDefinition, int> usedTanks)
	{
		TankInventory inventory = PlayerData.GetTankInventory();
		foreach (KeyValuePair<TankDefinition, int> used in usedTanks)
		{
			int removed;
			g_removed.TryGetValue(used.Key, out removed);
			// The tutorial hands out units beyond the inventory, so never go below none.
			int toRemove = System.Math.Min(used.Value - removed, inventory.GetNumOfType(used.Key.m_type));
			if (toRemove > 0)
			{
				inventory.AddTanks(used.Key.m_type, -toRemove);
			}
			g_removed[used.Key] = System.Math.Max(used.Value, removed);
		}
	}
}
