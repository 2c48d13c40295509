// Stand-in for the game server's region events (the global war): the events of data/events.json, the players whose base is in an event's area in its two teams, their scores from the battles between the teams, and the winners' rewards, paid once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

internal class RegionEvents
{
	// RegionEventData's states.
	private const int NO_EVENT = 0;
	private const int IN_EVENT = 1;
	private const int REWARDS_READY = 2;
	private static readonly Regex IMAGE_PATH = new Regex("^/events/[A-Za-z0-9_.-]+\\.png$");

	private PlayerStore m_players;
	private string m_file;
	private string m_baseUrl;
	private byte[] m_image = MapService.Png(64, 0xFF, 0xFF, 0xFF);

	public RegionEvents(PlayerStore players, string file, string baseUrl)
	{
		m_players = players;
		m_file = file;
		m_baseUrl = baseUrl;
	}

	// Read each time, so that an edit of an event's times applies at once.
	private ArrayList Events()
	{
		return File.Exists(m_file) ? MiniJSON.JsonDecode(File.ReadAllText(m_file)) as ArrayList ?? new ArrayList() : new ArrayList();
	}

	private Hashtable Find(string eventID)
	{
		foreach (Hashtable ev in Events())
		{
			if (GameServer.Str(ev, "eventID") == eventID)
			{
				return ev;
			}
		}
		return null;
	}

	private static Hashtable Of(ServerPlayer player)
	{
		return BaseRecord.Table(player.m_data, "regionEvent");
	}

	private static int State(ServerPlayer player)
	{
		return GameServer.Int(Of(player), "state", NO_EVENT);
	}

	private List<ServerPlayer> Members(string eventID)
	{
		List<ServerPlayer> members = new List<ServerPlayer>();
		foreach (ServerPlayer player in m_players.All())
		{
			if (eventID.Length > 0 && GameServer.Str(player.m_data["regionEvent"] as Hashtable, "eventID") == eventID)
			{
				members.Add(player);
			}
		}
		return members;
	}

	// The sum of the members' scores, a team each.
	private int[] TeamScores(string eventID)
	{
		int[] scores = new int[2];
		foreach (ServerPlayer player in Members(eventID))
		{
			scores[GameServer.Int(Of(player), "teamIndex", 0)] += GameServer.Int(Of(player), "score", 0);
		}
		return scores;
	}

	//------------------------------------------------------------------
	// Before each transaction: a player with a base in a running event's area, in no other event, joins it in the team with
	// fewer players; at an event's end its players' rewards are ready, and each finds the result in a message.

	public void Update()
	{
		double now = GameServer.Now();
		foreach (Hashtable ev in Events())
		{
			string id = GameServer.Str(ev, "eventID");
			double end = BaseRecord.Dbl(ev, "end", 0);
			// The end as the file now has it.
			foreach (ServerPlayer member in Members(id))
			{
				Of(member)["endTime"] = end;
			}
			if (now >= end)
			{
				End(ev, id);
			}
			else if (now >= BaseRecord.Dbl(ev, "start", 0))
			{
				foreach (ServerPlayer player in m_players.All())
				{
					if (player.m_playerID.Length > 0 && State(player) == NO_EVENT && GameServer.Str(Of(player), "eventID") != id && InArea(ev, player))
					{
						Join(ev, id, player);
					}
				}
			}
		}
	}

	private static bool InArea(Hashtable ev, ServerPlayer player)
	{
		ArrayList lonlat = player.m_data["lonlat"] as ArrayList;
		Hashtable area = ev["area"] as Hashtable;
		ArrayList min = area != null ? area["min"] as ArrayList : null;
		ArrayList max = area != null ? area["max"] as ArrayList : null;
		if (lonlat == null || lonlat.Count < 2 || min == null || max == null)
		{
			return false;
		}
		for (int i = 0; i < 2; i++)
		{
			double at = Convert.ToDouble(lonlat[i]);
			if (at < Convert.ToDouble(min[i]) || at > Convert.ToDouble(max[i]))
			{
				return false;
			}
		}
		return true;
	}

	private void Join(Hashtable ev, string id, ServerPlayer player)
	{
		int[] members = new int[2];
		foreach (ServerPlayer member in Members(id))
		{
			members[GameServer.Int(Of(member), "teamIndex", 0)]++;
		}
		Hashtable mine = new Hashtable();
		mine["state"] = IN_EVENT;
		mine["eventID"] = id;
		mine["teamIndex"] = (members[1] < members[0]) ? 1 : 0;
		mine["endTime"] = BaseRecord.Dbl(ev, "end", 0);
		mine["pointsType"] = GameServer.Str(ev, "pointsType");
		mine["rewards"] = new Hashtable();
		mine["score"] = 0;
		player.m_data["regionEvent"] = mine;
		Console.WriteLine("regionEvent: " + player.m_playerID + " joins " + id + " in team " + mine["teamIndex"]);
	}

	// The team with more points wins (none on a draw); only the winners are rewarded, as the result screen reads it.
	private void End(Hashtable ev, string id)
	{
		List<ServerPlayer> ending = Members(id).FindAll(p => State(p) == IN_EVENT);
		if (ending.Count == 0)
		{
			return;
		}
		int[] scores = TeamScores(id);
		int winner = (scores[0] > scores[1]) ? 0 : (scores[1] > scores[0]) ? 1 : -1;
		string name = GameServer.Str(ev, "name");
		ArrayList teams = ev["teams"] as ArrayList ?? new ArrayList();
		string result = (winner < 0) ? name + " ended in a draw, " + scores[0] + " to " + scores[1] + "."
			: GameServer.Str(teams[winner] as Hashtable, "name") + " won " + name + ", " + scores[winner] + " to " + scores[1 - winner] + ".";
		Hashtable prize = ev["winnerRewards"] as Hashtable;
		foreach (ServerPlayer player in ending)
		{
			bool won = GameServer.Int(Of(player), "teamIndex", 0) == winner;
			Hashtable rewards = new Hashtable();
			rewards["winningTeam"] = winner;
			rewards["msg"] = result;
			rewards["medals"] = won ? GameServer.Int(prize, "medals", 0) : 0;
			rewards["gems"] = won ? GameServer.Int(prize, "gems", 0) : 0;
			Of(player)["state"] = REWARDS_READY;
			Of(player)["rewards"] = rewards;
			Messages.Put(player, name, result + (won ? " Your team won: collect your rewards." : " Your team lost."), "region_event_ended");
		}
		Console.WriteLine("regionEvent: " + id + " is over: " + result);
	}

	//------------------------------------------------------------------
	// Handlers

	// getRegionEventMetaData {eventID} -> {eventID, name, bannerURL, pointsIconURL, teams:[{name, flag}]}
	public Hashtable GetRegionEventMetaData(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Hashtable ev = Find(GameServer.Str(data, "eventID"));
		if (ev == null)
		{
			BaseRecord.Refuse("NO_SUCH_EVENT");
		}
		Hashtable reply = new Hashtable();
		reply["eventID"] = ev["eventID"];
		reply["name"] = GameServer.Str(ev, "name");
		reply["bannerURL"] = m_baseUrl + GameServer.Str(ev, "banner");
		reply["pointsIconURL"] = m_baseUrl + GameServer.Str(ev, "pointsIcon");
		reply["teams"] = ev["teams"];
		return reply;
	}

	// getRegionEventData -> {teamScores, scores:[{playerID, team, rank, score, ...}], setPlayerRewards when ready}: the
	// standings of the player's event, or of the one it was in last.
	public Hashtable GetRegionEventData(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		string id = GameServer.Str(Of(player), "eventID");
		int team = GameServer.Int(Of(player), "teamIndex", 0);
		List<ServerPlayer> members = Members(id);
		members.Sort((a, b) => (GameServer.Int(Of(b), "score", 0) != GameServer.Int(Of(a), "score", 0)) ? GameServer.Int(Of(b), "score", 0) - GameServer.Int(Of(a), "score", 0) : string.CompareOrdinal(a.m_playerID, b.m_playerID));
		ArrayList scores = new ArrayList();
		foreach (ServerPlayer member in members)
		{
			Hashtable score = new Hashtable();
			score["playerID"] = member.m_playerID;
			score["team"] = GameServer.Int(Of(member), "teamIndex", 0);
			score["rank"] = scores.Count;
			score["score"] = GameServer.Int(Of(member), "score", 0);
			score["countryCode"] = GameServer.Str(member.m_data["region"] as Hashtable, "country");
			score["immuneTime"] = BaseRecord.Dbl(member.m_data, "immuneTime", -1);
			score["baseLevel"] = GameServer.Int(member.m_data, "baseLevel", 0);
			score["canAttack"] = (int)score["team"] != team;
			score["lonlat"] = member.m_data["lonlat"];
			scores.Add(score);
		}
		Hashtable reply = new Hashtable();
		reply["teamScores"] = new ArrayList(TeamScores(id));
		reply["scores"] = scores;
		if (State(player) == REWARDS_READY)
		{
			reply["setPlayerRewards"] = Of(player)["rewards"];
		}
		return reply;
	}

	// claimRegionEventRewards: what the event's end left for the player, once; the event stays the player's last one.
	public Hashtable ClaimRegionEventRewards(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		if (State(player) != REWARDS_READY)
		{
			BaseRecord.Refuse(State(player) == IN_EVENT ? "EVENT_NOT_OVER" : "NO_REWARDS");
		}
		Hashtable rewards = Of(player)["rewards"] as Hashtable;
		player.m_medals += GameServer.Int(rewards, "medals", 0);
		Hashtable resources = BaseRecord.Table(player.m_data, "resources");
		resources["gems"] = GameServer.Int(resources, "gems", 0) + GameServer.Int(rewards, "gems", 0);
		Of(player)["state"] = NO_EVENT;
		Of(player)["rewards"] = new Hashtable();
		return BaseRecord.Status();
	}

	// A won battle between the teams of a running event: the attacker takes the stars' points and a share of the defender's.
	public void OnBattle(ServerPlayer attacker, ServerPlayer defender, int stars, Hashtable reply)
	{
		Hashtable ours = Of(attacker);
		Hashtable theirs = Of(defender);
		string id = GameServer.Str(ours, "eventID");
		Hashtable ev = Find(id);
		if (ev == null || State(attacker) != IN_EVENT || State(defender) != IN_EVENT || GameServer.Str(theirs, "eventID") != id
			|| GameServer.Int(ours, "teamIndex", 0) == GameServer.Int(theirs, "teamIndex", 0) || GameServer.Now() >= BaseRecord.Dbl(ev, "end", 0))
		{
			return;
		}
		int stolen = (stars > 0) ? GameServer.Int(theirs, "score", 0) * GameServer.Int(ev, "stealPercent", 0) / 100 : 0;
		int bonus = stars * GameServer.Int(ev, "pointsPerStar", 0);
		ours["score"] = GameServer.Int(ours, "score", 0) + stolen + bonus;
		theirs["score"] = GameServer.Int(theirs, "score", 0) - stolen;
		int[] scores = TeamScores(id);
		reply["eventStolenPoints"] = stolen;
		reply["eventBonusPoints"] = bonus;
		reply["eventAttackerScore"] = scores[GameServer.Int(ours, "teamIndex", 0)];
		reply["eventDefenderScore"] = scores[GameServer.Int(theirs, "teamIndex", 0)];
		Console.WriteLine("regionEvent: " + attacker.m_playerID + " wins " + (stolen + bonus) + " points from " + defender.m_playerID + " in " + id + "; teams " + scores[0] + " to " + scores[1]);
	}

	// GET /events/NAME.png: the events' pictures, one blank placeholder.
	public bool Answer(HttpListenerContext context)
	{
		if (!IMAGE_PATH.IsMatch(context.Request.Url.AbsolutePath))
		{
			return false;
		}
		context.Response.ContentType = "image/png";
		context.Response.ContentLength64 = m_image.Length;
		context.Response.OutputStream.Write(m_image, 0, m_image.Length);
		context.Response.Close();
		Console.WriteLine("GET " + context.Request.Url.AbsolutePath + " -> 200");
		return true;
	}
}
