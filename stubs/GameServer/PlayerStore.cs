// Stand-in for the game server's player database: the players, kept in a JSON file or in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

internal class PlayerStore
{
	private string m_file;		// null: kept in memory only
	private string m_newPlayerFile;
	private string m_tutorialFile;
	private List<ServerPlayer> m_players = new List<ServerPlayer>();
	private int m_lastDbID;

	public PlayerStore(string file, string newPlayerFile, string tutorialFile)
	{
		m_file = file;
		m_newPlayerFile = newPlayerFile;
		m_tutorialFile = tutorialFile;
		if (file != null && File.Exists(file))
		{
			foreach (object ht in (ArrayList)MiniJSON.JsonDecode(File.ReadAllText(file)))
			{
				ServerPlayer player = ServerPlayer.Read((Hashtable)ht);
				m_players.Add(player);
				int dbID;
				if (int.TryParse(player.m_dbID, out dbID))
				{
					m_lastDbID = Math.Max(m_lastDbID, dbID);
				}
			}
		}
	}

	public IEnumerable<ServerPlayer> All()
	{
		return m_players;
	}

	public ServerPlayer FindByID(string playerID)
	{
		return string.IsNullOrEmpty(playerID) ? null : m_players.Find(a => a.m_playerID == playerID);
	}

	public ServerPlayer FindByDbID(string dbID)
	{
		return string.IsNullOrEmpty(dbID) ? null : m_players.Find(a => a.m_dbID == dbID);
	}

	public ServerPlayer FindByToken(string token)
	{
		return string.IsNullOrEmpty(token) ? null : m_players.Find(a => a.m_token == token);
	}

	// A guest: no name yet, the data of newplayer.json and then tutorial.json's (read each time, so edits apply at once).
	public ServerPlayer Create(string passwordHash)
	{
		ServerPlayer player = new ServerPlayer();
		player.m_dbID = (++m_lastDbID).ToString();
		player.m_passwordHash = passwordHash;
		player.m_data = (Hashtable)MiniJSON.JsonDecode(File.ReadAllText(m_newPlayerFile));
		if (m_tutorialFile != null)
		{
			foreach (DictionaryEntry entry in (Hashtable)MiniJSON.JsonDecode(File.ReadAllText(m_tutorialFile)))
			{
				player.m_data[entry.Key] = entry.Value;
			}
		}
		m_players.Add(player);
		return player;
	}

	public void Save()
	{
		if (m_file == null)
		{
			return;
		}
		ArrayList all = new ArrayList();
		foreach (ServerPlayer player in m_players)
		{
			all.Add(player.Write());
		}
		Directory.CreateDirectory(Path.GetDirectoryName(m_file));
		File.WriteAllText(m_file + ".tmp", MiniJSON.JsonEncode(all));
		File.Move(m_file + ".tmp", m_file, true);
	}
}
