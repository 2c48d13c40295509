// Stand-in for the game server's travel between city leaderboards: the cities of data/map/cities.json, their players' medals, and tickets paid in oil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class Travel
{
	private PlayerStore m_players;
	private ArrayList m_cities;		// {"id": "GB:ENG:1001", "name", "meta": {"lonlat", "min", "max"}}
	private int m_ticketOil;
	private double m_ticketSeconds;

	public Travel(string file, PlayerStore players)
	{
		Hashtable ht = (Hashtable)MiniJSON.JsonDecode(File.ReadAllText(file));
		m_players = players;
		m_cities = (ArrayList)ht["cities"];
		m_ticketOil = GameServer.Int(ht, "ticketOil", 0);
		m_ticketSeconds = Pois.Double(ht, "ticketHours", 24) * 3600;
	}

	// The player's CITY leaderboard, else the city whose box holds the base.
	private string CityOf(ServerPlayer player)
	{
		Hashtable city = (player.m_data["region"] as Hashtable)?["CITY"] as Hashtable;
		ArrayList lonlat = player.m_data["lonlat"] as ArrayList;
		if (city != null || lonlat == null)
		{
			return GameServer.Str(city, "id");
		}
		foreach (Hashtable each in m_cities)
		{
			ArrayList min = (ArrayList)((Hashtable)each["meta"])["min"];
			ArrayList max = (ArrayList)((Hashtable)each["meta"])["max"];
			bool inside = true;
			for (int i = 0; i < 2; i++)
			{
				double value = Convert.ToDouble(lonlat[i]);
				inside &= value >= Convert.ToDouble(min[i]) && value <= Convert.ToDouble(max[i]);
			}
			if (inside)
			{
				return (string)each["id"];
			}
		}
		return string.Empty;
	}

	// For a region ("global", a country "GB", "GB:ENG", or one city): its cities with their medal
	// totals and boxes, and their players by medals.
	public Hashtable GetTravelData(Hashtable data, ServerPlayer asker, ArrayList responses)
	{
		string region = GameServer.Str(data, "regionID");
		List<Hashtable> cities = new List<Hashtable>();
		foreach (Hashtable city in m_cities)
		{
			string id = (string)city["id"];
			if (region.Length == 0 || region == "global" || id == region || id.StartsWith(region + ":"))
			{
				cities.Add(city);
			}
		}
		List<ServerPlayer> players = new List<ServerPlayer>(m_players.All()).FindAll(p => p.m_playerID.Length > 0 && cities.Exists(c => (string)c["id"] == CityOf(p)));
		players.Sort((a, b) => b.m_medals.CompareTo(a.m_medals));
		ArrayList scores = new ArrayList();
		ArrayList regions = new ArrayList();
		ArrayList info = new ArrayList();
		foreach (ServerPlayer player in players)
		{
			scores.Add(new Hashtable { { "playerID", player.m_playerID }, { "regionID", CityOf(player) }, { "medals", player.m_medals }, { "rank", scores.Count } });
		}
		foreach (Hashtable city in cities)
		{
			int medals = 0;
			players.FindAll(p => CityOf(p) == (string)city["id"]).ForEach(p => medals += p.m_medals);
			regions.Add(new Hashtable { { "regionID", city["id"] }, { "medals", medals } });
			info.Add(new Hashtable { { "regionID", city["id"] }, { "name", city["name"] }, { "meta", city["meta"] } });
		}
		Hashtable reply = new Hashtable();
		reply["players"] = scores;
		reply["regions"] = regions;
		reply["info"] = info;
		return reply;
	}

	// lbID is the number that ends a city's id. Without the oil there is no ticket in the reply,
	// which is how BuyTravelTicketLogic reads a refusal.
	public Hashtable BuyTravelTicket(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		int lbID = GameServer.Int(data, "lbID", -1);
		Hashtable reply = new Hashtable();
		Hashtable resources = player.m_data["resources"] as Hashtable ?? new Hashtable();
		int oil = GameServer.Int(resources, "oil", 0);
		if (!m_cities.ToArray().Any(c => ((string)((Hashtable)c)["id"]).EndsWith(":" + lbID)))
		{
			reply["status"] = "UNKNOWN_CITY";
		}
		else if (oil < m_ticketOil)
		{
			reply["status"] = "NOT_ENOUGH_OIL";
		}
		else
		{
			resources["oil"] = oil - m_ticketOil;
			player.m_data["resources"] = resources;
			ArrayList tickets = player.m_data["tickets"] as ArrayList ?? new ArrayList();
			Hashtable ticket = new Hashtable { { "lbID", lbID }, { "expireTime", GameServer.Now() + m_ticketSeconds } };
			tickets.ToArray().Where(t => GameServer.Int(t as Hashtable, "lbID", -1) == lbID).ToList().ForEach(tickets.Remove);
			tickets.Add(ticket);
			player.m_data["tickets"] = tickets;
			reply["status"] = "SUCCESS";
			reply["ticket"] = ticket;
		}
		return reply;
	}
}
