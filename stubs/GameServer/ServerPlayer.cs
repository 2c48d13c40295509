// Stand-in for a player record of the game server's database: login, medals, devices and the PLAYER table.
using System;
using System.Collections;
using System.Security.Cryptography;

internal class ServerPlayer
{
	public string m_playerID = string.Empty;		// upper case; empty for a guest who has no account yet
	public string m_dbID = string.Empty;
	public string m_passwordHash = string.Empty;	// as the client sends it; the server only compares
	public string m_resetHash = string.Empty;		// hash of the code recoverPassword gave, good for one login
	public string m_token = string.Empty;
	public int m_medals;
	public ArrayList m_devices = new ArrayList();
	public Hashtable m_data = new Hashtable();		// the PLAYER table the game reads, less playerID and dbID

	// Not kept: the last post answered, for telling a repeat from a new request.
	public int m_lastPostId;
	public string m_lastHandler;
	public string m_lastReply;

	public void NewToken()
	{
		m_token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		m_lastPostId = 0;
	}

	public Hashtable GetPlayerData()
	{
		Hashtable ht = (Hashtable)m_data.Clone();
		ht["playerID"] = m_playerID;
		ht["dbID"] = m_dbID;
		return ht;
	}

	// The PLAYER table as its own player is sent it: no request says that a loss was seen, so a loss goes as unviewed only
	// the first time.
	public Hashtable GetOwnData()
	{
		Hashtable ht = GetPlayerData();
		Hashtable battle = m_data["battle"] as Hashtable;
		if (battle != null && battle["losses"] is ArrayList losses)
		{
			ArrayList sent = new ArrayList();
			foreach (Hashtable loss in losses)
			{
				sent.Add(loss.Clone());
				loss["viewed"] = true;
			}
			Hashtable sentBattle = (Hashtable)battle.Clone();
			sentBattle["losses"] = sent;
			ht["battle"] = sentBattle;
		}
		return ht;
	}

	public Hashtable Write()
	{
		Hashtable ht = new Hashtable();
		ht["playerID"] = m_playerID;
		ht["dbID"] = m_dbID;
		ht["password"] = m_passwordHash;
		ht["resetHash"] = m_resetHash;
		ht["token"] = m_token;
		ht["medals"] = m_medals;
		ht["devices"] = m_devices;
		ht["data"] = m_data;
		return ht;
	}

	public static ServerPlayer Read(Hashtable ht)
	{
		ServerPlayer player = new ServerPlayer();
		player.m_playerID = GameServer.Str(ht, "playerID");
		player.m_dbID = GameServer.Str(ht, "dbID");
		player.m_passwordHash = GameServer.Str(ht, "password");
		player.m_resetHash = GameServer.Str(ht, "resetHash");
		player.m_token = GameServer.Str(ht, "token");
		player.m_medals = GameServer.Int(ht, "medals", 0);
		player.m_devices = ht["devices"] as ArrayList ?? new ArrayList();
		player.m_data = ht["data"] as Hashtable ?? new Hashtable();
		return player;
	}
}
