// Stand-in for the game's server: answers the game's transactions over HTTP on 127.0.0.1 from its own store of players and its parameter files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

// Answers one transaction: reads the request's data (and the player its authToken names, for
// handlers that need one) and returns the reply's data; typed responses go into responses.
internal delegate object Handler(Hashtable data, ServerPlayer player, ArrayList responses);

// A transaction turned down: the reply's result, sent with this HTTP status.
internal class Refusal : Exception
{
	public int m_status;

	public Refusal(int status, string result)
		: base(result)
	{
		m_status = status;
	}
}

public class GameServer
{
	private const int DEFAULT_PORT = 8520;

	private class Entry
	{
		public bool m_needsPlayer;
		public Handler m_handler;
	}

	private int m_port;
	private HttpListener m_listener;
	private Thread m_thread;
	private object m_lock = new object();
	private Dictionary<string, Entry> m_handlers = new Dictionary<string, Entry>();
	private PlayerStore m_players;
	private ParamFiles m_params;
	private MapService m_map;
	private Replays m_replays;
	private RegionEvents m_events;
	private Reports m_reports;

	// keepState false keeps the players in memory only; otherwise they live in state/players.json.
	// tutorial false leaves out tutorial.json (the steps that start the lessons and the base they are played in): new players
	// are then old profiles, which skip the lessons and choose their base at once.
	public GameServer(int port, string dataDir, bool keepState = true, bool tutorial = true)
	{
		m_port = port;
		m_players = new PlayerStore(keepState ? Path.Combine(dataDir, "state", "players.json") : null, Path.Combine(dataDir, "newplayer.json"), tutorial ? Path.Combine(dataDir, "tutorial.json") : null);
		m_params = new ParamFiles(Path.Combine(dataDir, "params"), keepState ? Path.Combine(dataDir, "state", "params") : null);

		Accounts accounts = new Accounts(m_players, m_params);
		Register("login", false, accounts.Login);
		Register("createAccount", true, accounts.CreateAccount);
		Register("recoverPassword", false, accounts.RecoverPassword);
		Register("resetPassword", true, accounts.ResetPassword);
		Register("getParamFiles", true, m_params.GetParamFiles);

		ParamDefs defs = new ParamDefs(Path.Combine(dataDir, "params"));
		Bases bases = new Bases(m_players, defs, m_params, Path.Combine(dataDir, "newbase.json"));
		Register("createBase", true, bases.CreateBase);
		Register("checkDamageState", true, bases.CheckDamageState);
		Register("startConstruction", true, bases.StartConstruction);
		Register("finishConstruction", true, bases.FinishConstruction);
		Register("instantFinishConstruction", true, bases.InstantFinishConstruction);
		Register("setBuildingPosition", true, bases.SetBuildingPosition);
		Register("startBuildingUpgrade", true, bases.StartBuildingUpgrade);
		Register("finishBuildingUpgrade", true, bases.FinishBuildingUpgrade);
		Register("instantFinishBuildingUpgrade", true, bases.InstantFinishBuildingUpgrade);
		Register("startBaseUpgrade", true, bases.StartBaseUpgrade);
		Register("instantFinishBaseUpgrade", true, bases.InstantFinishBaseUpgrade);
		BaseActions actions = new BaseActions(defs);
		Register("claimLevelUp", true, actions.ClaimLevelUp);
		Register("collectFarm", true, actions.CollectFarm);
		Register("setTutorialFarmTime", true, actions.SetTutorialFarmTime);
		Register("buildTank", true, actions.BuildTank);
		Register("collectTank", true, actions.CollectTank);
		Register("instantCollectTank", true, actions.InstantCollectTank);
		Register("cancelBuildingTanks", true, actions.CancelBuildingTanks);
		Register("setGarrisonSpawnType", true, actions.SetGarrisonSpawnType);
		Register("startVehicleResearch", true, actions.StartVehicleResearch);
		Register("collectVehicleResearch", true, actions.CollectVehicleResearch);
		Register("instantCollectVehicleResearch", true, actions.InstantCollectVehicleResearch);
		Register("buyPowerup", true, actions.BuyPowerup);
		Register("cancelPowerup", true, actions.CancelPowerup);
		Register("boostPowerupLevel", true, actions.BoostPowerupLevel);
		Register("boostPowerupTime", true, actions.BoostPowerupTime);
		Register("buyBuilderTank", true, actions.BuyBuilderTank);
		Register("repairBaseDamage", true, actions.RepairBaseDamage);
		Register("claimSalvage", true, actions.ClaimSalvage);
		Register("setTutorialStep", true, actions.SetTutorialStep);
		Register("claimAchievement", true, new Achievements(defs).ClaimAchievement);

		m_map = new MapService(Path.Combine(dataDir, "map"));
		Pois pois = new Pois(m_map.m_extract, m_players, keepState ? Path.Combine(dataDir, "state", "pois.json") : null);
		Register("getLocalPOIStates", false, pois.GetLocalPOIStates);
		Register("getLocalPOIList", false, pois.GetLocalPOIList);
		Register("getLocalBaseList", false, pois.GetLocalBaseList);
		Register("getOpponentsInArea", false, pois.GetOpponentsInArea);
		Register("createPOILogic", false, pois.CreatePOI);
		Travel travel = new Travel(Path.Combine(dataDir, "map", "cities.json"), m_players);
		Register("getTravelData", true, travel.GetTravelData);
		Register("buyTravelTicket", true, travel.BuyTravelTicket);
		Leaderboards leaderboards = new Leaderboards(Path.Combine(dataDir, "map", "cities.json"), m_players, pois, m_map.m_extract);
		Register("getLeaderboard", true, leaderboards.GetLeaderboard);
		Register("getChildLeaderboards", true, leaderboards.GetChildLeaderboards);
		Register("getPlayersScores", false, leaderboards.GetPlayersScores);
		Register("getPOILeaderboard", false, leaderboards.GetPOILeaderboard);
		Register("getPlayerPOIScores", false, leaderboards.GetPlayerPOIScores);
		Register("createBase", true, leaderboards.PlacingBase(m_handlers["createBase"].m_handler));
		Register("checkDamageState", true, leaderboards.SendingRanks(m_handlers["checkDamageState"].m_handler));

		Battles battles = new Battles(m_players, pois, dataDir);
		Register("getAttackData", true, battles.GetAttackData);
		Register("getQuickMatchOpponent", true, battles.GetQuickMatchOpponent);
		Register("getRegionEventQuickMatch", true, battles.GetRegionEventQuickMatch);
		Register("getTutorialBot", true, battles.GetTutorialBot);
		Register("getPOIAttackData", true, battles.GetPOIAttackData);
		Register("getRivalData", true, battles.GetRivalData);
		Register("startBattle", true, battles.StartBattle);
		Register("startAIBattle", true, battles.StartAIBattle);
		Register("destroyTanks", true, battles.DestroyTanks);
		Register("finishBattle", true, battles.FinishBattle);
		Register("cancelBattle", true, battles.CancelBattle);
		battles.m_events = m_events = new RegionEvents(m_players, Path.Combine(dataDir, "events.json"), "http://127.0.0.1:" + port + "/");
		Register("getRegionEventMetaData", true, m_events.GetRegionEventMetaData);
		Register("getRegionEventData", true, m_events.GetRegionEventData);
		Register("claimRegionEventRewards", true, m_events.ClaimRegionEventRewards);
		Register("clearMessage", true, Messages.ClearMessage);
		m_replays = new Replays(keepState ? Path.Combine(dataDir, "state", "replays") : null);
		m_reports = new Reports(keepState ? Path.Combine(dataDir, "state", "reports.json") : null);
		Register("createPendingPurchase", true, m_reports.CreatePendingPurchase);
		Register("sendGCMEvent", true, m_reports.SendGCMEvent);
		Register("setFacebookID", true, m_reports.SetFacebookID);
		Register("recordHack", true, m_reports.RecordHack);
	}

	private void Register(string id, bool needsPlayer, Handler handler)
	{
		m_handlers[id] = new Entry { m_needsPlayer = needsPlayer, m_handler = handler };
	}

	public static void Main()
	{
		string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		// GAME_SERVER_TUTORIAL=off: new players skip the lessons, as accounts made before the tutorial did.
		bool tutorial = Environment.GetEnvironmentVariable("GAME_SERVER_TUTORIAL") != "off";
		GameServer server = new GameServer(string.IsNullOrEmpty(port) ? DEFAULT_PORT : int.Parse(port), DefaultDataDir(), true, tutorial);
		server.Start();
		Console.WriteLine("Game server at http://127.0.0.1:" + server.m_port + "/ with data in " + DefaultDataDir());
		Thread.Sleep(Timeout.Infinite);
	}

	// GAME_SERVER_DATA, else the data folder beside GameServer.csproj, looked for upwards from the
	// current folder and from the program's own.
	public static string DefaultDataDir()
	{
		string dir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
		if (!string.IsNullOrEmpty(dir))
		{
			return Path.GetFullPath(dir);
		}
		foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo info = new DirectoryInfo(start); info != null; info = info.Parent)
			{
				foreach (string project in new string[] { info.FullName, Path.Combine(info.FullName, "stubs", "GameServer") })
				{
					if (File.Exists(Path.Combine(project, "GameServer.csproj")))
					{
						return Path.Combine(project, "data");
					}
				}
			}
		}
		throw new DirectoryNotFoundException("No game server data folder; set GAME_SERVER_DATA");
	}

	public void Start()
	{
		m_listener = new HttpListener();
		m_listener.Prefixes.Add("http://127.0.0.1:" + m_port + "/");
		m_listener.Prefixes.Add("http://localhost:" + m_port + "/");
		m_listener.Start();
		m_thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
		m_thread.Start();
	}

	public void Stop()
	{
		m_listener.Close();
		m_thread.Join();
	}

	// A player's medals in the store, as won battles leave them (tests of who is listed near a place).
	public void SetMedals(string playerID, int medals)
	{
		lock (m_lock)
		{
			m_players.FindByID(playerID).m_medals = medals;
		}
	}

	// What the server has recorded of a player's reports: pending purchases, push id, Facebook id, hacks (tests).
	public Hashtable Reported(string playerID)
	{
		lock (m_lock)
		{
			return m_reports.For(m_players.FindByID(playerID));
		}
	}

	// A player's units of a type in the store, as built and collected ones leave them (tests of battles).
	public void SetUnits(string playerID, string type, int num)
	{
		lock (m_lock)
		{
			new BaseRecord(m_players.FindByID(playerID), null).Tanks(type)["num"] = num;
		}
	}

	// A player's base as a won attack leaves it: every building damaged (tests of an attack while its owner is at the base).
	public void SetDamaged(string playerID)
	{
		lock (m_lock)
		{
			ServerPlayer player = m_players.FindByID(playerID);
			foreach (Hashtable building in new BaseRecord(player, null).Instances)
			{
				building["damaged"] = true;
			}
			player.m_data["baseDamaged"] = true;
			player.m_data["damagedTime"] = Now();
		}
	}

	// A player's level as points would raise it, with the rewards of the levels to claim (tests of the level-up).
	public void SetPoints(string playerID, int level, int claimedLevel, params Hashtable[] rewards)
	{
		lock (m_lock)
		{
			Hashtable points = BaseRecord.Table(m_players.FindByID(playerID).m_data, "points");
			points["level"] = level;
			points["claimedLevel"] = claimedLevel;
			points["rewards"] = new ArrayList(rewards);
		}
	}

	private void Listen()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = m_listener.GetContext();
			}
			catch (Exception)
			{
				return;		// stopped
			}
			ThreadPool.QueueUserWorkItem(_ => Serve(context));
		}
	}

	private void Serve(HttpListenerContext context)
	{
		try
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			if (request.HttpMethod == "GET" && (m_map.Answer(context) || m_events.Answer(context)))
			{
				return;
			}
			if (path.StartsWith("/replays/"))
			{
				int replayStatus = m_replays.Serve(context, path.Substring(9));
				Console.WriteLine(Stamp() + request.HttpMethod + " " + path + " -> " + replayStatus);
				return;
			}
			int status = 200;
			string text;
			if (request.HttpMethod == "GET" && path == "/ping")
			{
				Hashtable reply = NewReply("OK");
				Log("ping", status, reply);
				text = MiniJSON.JsonEncode(reply);
			}
			else if (request.HttpMethod == "POST" && path == "/transaction")
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					text = Transact(reader.ReadToEnd(), out status);
				}
			}
			else
			{
				status = 404;
				Hashtable reply = NewReply("NOT_FOUND");
				Log(request.HttpMethod + " " + path, status, reply);
				text = MiniJSON.JsonEncode(reply);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
		catch (Exception e)
		{
			Console.WriteLine("Request failed: " + e.Message);
		}
	}

	private string Transact(string body, out int status)
	{
		Hashtable envelope = MiniJSON.JsonDecode(body) as Hashtable;
		string id = (envelope != null) ? envelope["handler"] as string : null;
		int postId = Int(envelope, "postId", 0);
		lock (m_lock)
		{
			status = 200;
			Hashtable reply = NewReply("OK");
			ServerPlayer player = null;
			try
			{
				Entry entry;
				if (envelope == null)
				{
					throw new Refusal(400, "BAD_REQUEST");
				}
				if (id == null || !m_handlers.TryGetValue(id, out entry))
				{
					throw new Refusal(200, "UNKNOWN_HANDLER");
				}
				Hashtable data = envelope["data"] as Hashtable ?? new Hashtable();
				if (entry.m_needsPlayer)
				{
					player = m_players.FindByToken(Str(data, "authToken"));
					if (player == null)
					{
						throw new Refusal(401, "INVALID_TOKEN");
					}
					// The client repeats a post whose reply it did not get with the same postId: it
					// gets the first reply again and the change is not applied twice.
					if (postId > 0 && postId == player.m_lastPostId && id == player.m_lastHandler)
					{
						Console.WriteLine(Stamp() + id + ": repeat of post " + postId);
						return player.m_lastReply;
					}
				}
				m_events.Update();
				ArrayList responses = new ArrayList();
				reply["data"] = entry.m_handler(data, player, responses);
				reply["responses"] = responses;
				m_players.Save();
			}
			catch (Refusal refusal)
			{
				status = refusal.m_status;
				reply["result"] = refusal.Message;
			}
			catch (Exception e)
			{
				status = 500;
				reply["result"] = "SERVER_ERROR";
				Console.WriteLine(e);
			}
			string text = MiniJSON.JsonEncode(reply);
			if (player != null && status == 200)
			{
				player.m_lastPostId = postId;
				player.m_lastHandler = id;
				player.m_lastReply = text;
			}
			Log(id ?? "?", status, reply);
			return text;
		}
	}

	private static Hashtable NewReply(string result)
	{
		Hashtable reply = new Hashtable();
		reply["result"] = result;
		reply["time"] = Now();
		return reply;
	}

	private static void Log(string what, int status, Hashtable reply)
	{
		StringBuilder line = new StringBuilder(Stamp() + what + " -> " + reply["result"]);
		if (status != 200)
		{
			line.Append(" (HTTP " + status + ")");
		}
		Hashtable data = reply["data"] as Hashtable;
		if (data != null && data["status"] != null)
		{
			line.Append(" " + data["status"]);
		}
		ArrayList responses = reply["responses"] as ArrayList;
		if (responses != null && responses.Count > 0)
		{
			line.Append(" +");
			foreach (Hashtable response in responses)
			{
				line.Append(" " + response["id"]);
			}
		}
		Console.WriteLine(line);
	}

	private static string Stamp()
	{
		return DateTime.Now.ToString("HH:mm:ss ", CultureInfo.InvariantCulture);
	}

	// Seconds the clock is put forward by, so that tests see timers run out without waiting.
	public static double s_clockAhead;

	// Server time, as the game's ServerTime counts it: seconds since the Unix epoch.
	public static double Now()
	{
		return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds + s_clockAhead;
	}

	internal static string Str(Hashtable ht, string key)
	{
		return (ht != null ? ht[key] as string : null) ?? string.Empty;
	}

	internal static int Int(Hashtable ht, string key, int fallback)
	{
		object value = (ht != null) ? ht[key] : null;
		if (!(value is double || value is int || value is long))
		{
			return fallback;
		}
		double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
		return (number >= int.MinValue && number <= int.MaxValue) ? (int)Math.Round(number) : fallback;
	}
}
