// Stand-in for the game server's records of what the game reports beside play: pending store purchases, push registrations, linked Facebook ids and detected hacks, kept per player in state/reports.json (or in memory).
using System;
using System.Collections;
using System.IO;

internal class Reports
{
	private string m_file;		// null: kept in memory only
	private Hashtable m_players = new Hashtable();		// dbID -> the player's records

	public Reports(string file)
	{
		m_file = file;
		if (file != null && File.Exists(file))
		{
			m_players = MiniJSON.JsonDecode(File.ReadAllText(file)) as Hashtable ?? m_players;
		}
	}

	public Hashtable For(ServerPlayer player)
	{
		Hashtable records = m_players[player.m_dbID] as Hashtable;
		if (records == null)
		{
			records = new Hashtable();
			records["pendingPurchases"] = new ArrayList();
			records["hacks"] = new ArrayList();
			m_players[player.m_dbID] = records;
		}
		return records;
	}

	// Kept until the store tells of the payment, which is credited against it; the store stand-in takes none.
	public Hashtable CreatePendingPurchase(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Hashtable purchase = MiniJSON.JsonDecode(GameServer.Str(data, "purchaseData")) as Hashtable;
		if (purchase == null || GameServer.Str(purchase, "productId").Length == 0)
		{
			throw new Refusal(200, "BAD_PURCHASE_DATA");
		}
		purchase["time"] = GameServer.Now();
		purchase["state"] = "pending";
		Record(player, "pending purchase of " + purchase["productId"], (ArrayList)For(player)["pendingPurchases"], purchase);
		return new Hashtable();
	}

	public Hashtable SendGCMEvent(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		string id = GameServer.Str(data, "gcm_id");
		string gcmEvent = GameServer.Str(data, "gcm_event");
		if (gcmEvent == "REGISTER" && id.Length > 0)
		{
			For(player)["gcmID"] = id;
		}
		else if (gcmEvent == "UNREGISTER")
		{
			For(player).Remove("gcmID");
		}
		else
		{
			throw new Refusal(200, "BAD_GCM_EVENT");
		}
		Record(player, "push " + gcmEvent + " " + id, null, null);
		return new Hashtable();
	}

	public Hashtable SetFacebookID(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		string id = GameServer.Str(data, "id");
		if (id.Length == 0)
		{
			throw new Refusal(200, "NO_FACEBOOK_ID");
		}
		For(player)["facebookID"] = id;
		Record(player, "Facebook id " + id, null, null);
		return new Hashtable();
	}

	public Hashtable RecordHack(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Hashtable hack = new Hashtable();
		hack["desc"] = GameServer.Str(data, "desc");
		hack["time"] = GameServer.Now();
		Record(player, "hack " + hack["desc"], (ArrayList)For(player)["hacks"], hack);
		return new Hashtable();
	}

	private void Record(ServerPlayer player, string what, ArrayList list, Hashtable entry)
	{
		if (list != null)
		{
			list.Add(entry);
		}
		Console.WriteLine("Recorded for " + (player.m_playerID.Length > 0 ? player.m_playerID : "guest " + player.m_dbID) + ": " + what);
		if (m_file != null)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_file));
			File.WriteAllText(m_file + ".tmp", MiniJSON.JsonEncode(m_players));
			File.Move(m_file + ".tmp", m_file, true);
		}
	}
}
