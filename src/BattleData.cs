using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A player's battle record: attack and defence counts, the rivals met, the attacks lost while
/// away (with what they took) and the salvage those attackers left behind.
/// </summary>
[Serializable]
public class BattleData
{
	public class Rival
	{
		public string m_playerID;
		public string m_countryCode = string.Empty;
		public int m_battlesWon;		// Our wins against them
		public int m_battlesLost;		// Their wins against us
		public int m_numDefends;		// Times they attacked us
		public double m_immuneTime = -1.0;
		public bool m_replayAvailable;
		public bool m_revengeNeeded;
		public double m_lastBattleTime;
		private int m_rivalLevel;
		private int m_rivalBonus;

		public void Serialise(HashTableReader serialiser)
		{
			serialiser.Serialise("countryCode", ref m_countryCode);
			serialiser.Serialise("won", ref m_battlesWon);
			serialiser.Serialise("lost", ref m_battlesLost);
			serialiser.Serialise("defends", ref m_numDefends);
			serialiser.Serialise("immuneTime", ref m_immuneTime);
			serialiser.Serialise("replay", ref m_replayAvailable);
			serialiser.Serialise("revenge", ref m_revengeNeeded);
			serialiser.Serialise("time", ref m_lastBattleTime);
			serialiser.Serialise("level", ref m_rivalLevel);
			serialiser.Serialise("bonus", ref m_rivalBonus);
		}

		public int GetRivalLevel()
		{
			return m_rivalLevel;
		}

		// Percentage added to what an attack on this rival earns.
		public int GetRivalBonus()
		{
			return m_rivalBonus;
		}
	}

	public class Loss
	{
		public string m_attackerID;
		public int m_oil;
		public int m_metal;
		public int m_medals;
		public double m_time;
		public bool m_viewed;

		public void Serialise(HashTableReader serialiser)
		{
			serialiser.Serialise("attackerID", ref m_attackerID);
			serialiser.Serialise("oil", ref m_oil);
			serialiser.Serialise("metal", ref m_metal);
			serialiser.Serialise("medals", ref m_medals);
			serialiser.Serialise("time", ref m_time);
			serialiser.Serialise("viewed", ref m_viewed);
		}
	}

	public class Salvage
	{
		public string m_attackerID;
		public int m_medals;
		public List<DestroyedTank> m_tanks = new List<DestroyedTank>();
	}

	private int m_numSuccessfulAttacks;
	private int m_numFailedAttacks;
	private int m_numSuccessfulDefends;
	private string m_quickRevengePlayerID;
	private List<Rival> m_rivals = new List<Rival>();
	private List<Loss> m_losses = new List<Loss>();
	private List<Salvage> m_salvage = new List<Salvage>();

	public void ReadBattleData(Hashtable ht)
	{
		m_numSuccessfulAttacks = 0;
		m_numFailedAttacks = 0;
		m_numSuccessfulDefends = 0;
		m_quickRevengePlayerID = null;
		m_rivals.Clear();
		m_losses.Clear();
		m_salvage.Clear();
		if (ht == null)
		{
			return;
		}

		HashTableReader reader = new HashTableReader(ht);
		reader.Serialise("successfulAttacks", ref m_numSuccessfulAttacks);
		reader.Serialise("failedAttacks", ref m_numFailedAttacks);
		reader.Serialise("successfulDefends", ref m_numSuccessfulDefends);
		string quickRevenge = string.Empty;
		reader.Serialise("quickRevenge", ref quickRevenge);
		// Callers test for null, so an empty ID means no quick revenge.
		m_quickRevengePlayerID = string.IsNullOrEmpty(quickRevenge) ? null : quickRevenge;
		ReadRivalData(ht["rivals"] as Hashtable);

		ArrayList losses = ht["losses"] as ArrayList;
		if (losses != null)
		{
			foreach (object o in losses)
			{
				Loss loss = new Loss();
				loss.Serialise(new HashTableReader(o as Hashtable));
				m_losses.Add(loss);
			}
			m_losses.Sort((Loss a, Loss b) => a.m_time.CompareTo(b.m_time));
		}

		ArrayList salvageList = ht["salvage"] as ArrayList;
		if (salvageList != null)
		{
			foreach (object o in salvageList)
			{
				Hashtable salvageHt = o as Hashtable;
				HashTableReader salvageReader = new HashTableReader(salvageHt);
				Salvage salvage = new Salvage();
				salvageReader.Serialise("attackerID", ref salvage.m_attackerID);
				salvageReader.Serialise("medals", ref salvage.m_medals);
				ArrayList tanks = salvageHt["tanks"] as ArrayList;
				if (tanks != null)
				{
					foreach (object t in tanks)
					{
						HashTableReader tankReader = new HashTableReader(t as Hashtable);
						string defID = string.Empty;
						tankReader.Serialise("defID", ref defID);
						DestroyedTank tank = new DestroyedTank();
						tank.m_definition = TankStore.Instance().FindTank(defID);
						tank.m_lonlat = new MapCoord();
						tank.m_lonlat.Serialise("lonlat", tankReader);
						// A tank whose definition is no longer in the store cannot be shown.
						if (tank.m_definition != null)
						{
							salvage.m_tanks.Add(tank);
						}
					}
				}
				m_salvage.Add(salvage);
			}
		}
	}

	/// <summary>
	/// Replaces the rivals with a table of rival entries keyed by player ID, most recent battle
	/// first.
	/// </summary>
	public void ReadRivalData(Hashtable ht)
	{
		m_rivals.Clear();
		if (ht == null)
		{
			return;
		}
		foreach (DictionaryEntry entry in ht)
		{
			Rival rival = new Rival();
			rival.m_playerID = entry.Key as string;
			rival.Serialise(new HashTableReader(entry.Value as Hashtable));
			m_rivals.Add(rival);
		}
		m_rivals.Sort((Rival a, Rival b) => b.m_lastBattleTime.CompareTo(a.m_lastBattleTime));
	}

	public int GetNumAttacks()
	{
		return m_numSuccessfulAttacks + m_numFailedAttacks;
	}

	public int GetNumSuccessfulAttacks()
	{
		return m_numSuccessfulAttacks;
	}

	public int GetNumFailedAttacks()
	{
		return m_numFailedAttacks;
	}

	public int GetNumSuccessfulDefends()
	{
		return m_numSuccessfulDefends;
	}

	public void OnBattleWin(string defenderID, int medalsWon, int stars)
	{
		m_numSuccessfulAttacks++;
		Rival rival = FindRivalData(defenderID);
		if (rival != null)
		{
			rival.m_battlesWon++;
			rival.m_revengeNeeded = false;
			rival.m_lastBattleTime = ServerTime.GetCurrentTimeInSeconds();
		}
		if (m_quickRevengePlayerID == defenderID)
		{
			m_quickRevengePlayerID = null;
		}
	}

	public void OnBattleLose()
	{
		m_numFailedAttacks++;
	}

	public Rival FindRivalData(string playerID)
	{
		return m_rivals.Find((Rival r) => r.m_playerID == playerID);
	}

	public List<Rival> GetRivals()
	{
		return m_rivals;
	}

	public int GetNumRivals()
	{
		return m_rivals.Count;
	}

	public bool IsRevengeNeeded(string playerID)
	{
		Rival rival = FindRivalData(playerID);
		return rival != null && rival.m_revengeNeeded;
	}

	public int GetNumRevengesAvailable()
	{
		return m_rivals.FindAll((Rival r) => r.m_revengeNeeded).Count;
	}

	/// <summary>
	/// The last attacker the player can strike back at straight from the base; null when there is
	/// none.
	/// </summary>
	public string GetQuickRevengePlayerID()
	{
		return m_quickRevengePlayerID;
	}

	public void ClearQuickRevengePlayerID()
	{
		m_quickRevengePlayerID = null;
	}

	public Loss GetLastLostData()
	{
		return m_losses.Count > 0 ? m_losses[m_losses.Count - 1] : null;
	}

	public bool HasUnviewedLostData()
	{
		return m_losses.Exists((Loss l) => !l.m_viewed);
	}

	public void SetLossesViewed()
	{
		m_losses.ForEach((Loss l) => l.m_viewed = true);
	}

	public int GetTotalLostOil()
	{
		int total = 0;
		foreach (Loss loss in m_losses)
		{
			total += loss.m_oil;
		}
		return total;
	}

	public int GetTotalLostMetal()
	{
		int total = 0;
		foreach (Loss loss in m_losses)
		{
			total += loss.m_metal;
		}
		return total;
	}

	/// <summary>
	/// What attackers took comes off the player's resources only when the base is repaired. The
	/// attacks stay listed for the screens that show them; only their takings are settled.
	/// </summary>
	public void ApplyLosses()
	{
		ResourceInventory resources = PlayerData.GetResourceInventory();
		resources.Adjust(eResourceType.OIL, -GetTotalLostOil());
		resources.Adjust(eResourceType.METAL, -GetTotalLostMetal());
		foreach (Loss loss in m_losses)
		{
			loss.m_oil = 0;
			loss.m_metal = 0;
		}
	}

	public List<Salvage> GetSalvage()
	{
		return m_salvage;
	}

	public bool HasSalvageWaiting()
	{
		return m_salvage.Count > 0;
	}

	public void ClearSalvage()
	{
		m_salvage.Clear();
	}
}
