// Stand-in for the game server's account handlers: login, createAccount, recoverPassword and resetPassword.
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

internal class Accounts
{
	// Logins from older clients (BuildSettings.ClientVersion, sent as "cv") are turned away.
	private const int MIN_CLIENT_VERSION = 1;
	// PlayerData.HashPlayerPassword's salt: the server hashes the recovery code the way the client
	// hashes a typed password (lower-cased first, as CreateAccountLogic does).
	private const string PASSWORD_SALT = "TanksPlayerPassword:";
	private static readonly Regex VALID_NAME = new Regex("^[A-Z0-9_]{3,16}$");

	private PlayerStore m_players;
	private ParamFiles m_params;

	public Accounts(PlayerStore players, ParamFiles paramFiles)
	{
		m_players = players;
		m_params = paramFiles;
	}

	// By playerID, else by dbID; with neither a new guest is made.
	public Hashtable Login(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		Hashtable reply = new Hashtable();
		if (GameServer.Int(data, "cv", 0) < MIN_CLIENT_VERSION)
		{
			reply["status"] = "INVALID_CLIENT_VERSION";
			return reply;
		}
		string playerID = GameServer.Str(data, "playerID").ToUpperInvariant().Trim();
		string dbID = GameServer.Str(data, "dbID");
		string password = GameServer.Str(data, "password");
		ServerPlayer player;
		if (playerID.Length == 0 && dbID.Length == 0)
		{
			player = m_players.Create(password);
			Console.WriteLine("login: new guest with dbID " + player.m_dbID);
		}
		else
		{
			player = (playerID.Length > 0) ? m_players.FindByID(playerID) : m_players.FindByDbID(dbID);
			if (player == null)
			{
				reply["status"] = "INVALID";
				return reply;
			}
			if (password != player.m_passwordHash)
			{
				if (password.Length == 0 || password != player.m_resetHash)
				{
					reply["status"] = "INVALID_PASSWORD";
					return reply;
				}
				// The recovery code becomes the password.
				player.m_passwordHash = password;
			}
		}
		player.m_resetHash = string.Empty;
		player.NewToken();
		string deviceID = GameServer.Str(data, "deviceID");
		if (deviceID.Length > 0 && !player.m_devices.Contains(deviceID))
		{
			player.m_devices.Add(deviceID);
		}
		m_params.AddChanged(data, responses);
		reply["status"] = "SUCCESS";
		reply["token"] = player.m_token;
		reply["dbID"] = player.m_dbID;
		reply["medals"] = player.m_medals;
		reply["playerData"] = player.GetOwnData();
		return reply;
	}

	// Names the account of the player the token belongs to (a guest).
	public Hashtable CreateAccount(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		string playerID = GameServer.Str(data, "playerID").ToUpperInvariant().Trim();
		string password = GameServer.Str(data, "newPassword");
		string status = "CREATED";
		if (!VALID_NAME.IsMatch(playerID) || password.Length == 0)
		{
			status = "NOT_PERMITTED";
		}
		else if (player.m_playerID == playerID && player.m_passwordHash == password)
		{
			status = "NOTHING_TO_DO";
		}
		else if (player.m_playerID.Length > 0)
		{
			status = "NOT_PERMITTED";
		}
		else if (m_players.FindByID(playerID) != null)
		{
			status = "NOT_AVAILABLE";
		}
		else
		{
			player.m_playerID = playerID;
			player.m_passwordHash = password;
			// The client clears its medals on CREATED; the server follows.
			player.m_medals = 0;
		}
		return Status(status);
	}

	// Only from a device the player has logged in from. No mail is sent: the code is logged.
	public Hashtable RecoverPassword(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		ServerPlayer player = m_players.FindByID(GameServer.Str(data, "playerID").ToUpperInvariant().Trim());
		string email = GameServer.Str(data, "email").Trim();
		if (player == null)
		{
			return Status("PLAYER_ID_NOT_FOUND");
		}
		if (!player.m_devices.Contains(GameServer.Str(data, "deviceID")))
		{
			return Status("WRONG_DEVICE");
		}
		if (!email.Contains('@'))
		{
			return Status("INVALID");
		}
		string code = Convert.ToHexString(RandomNumberGenerator.GetBytes(4));
		player.m_resetHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(PASSWORD_SALT + code.ToLowerInvariant()))).ToLowerInvariant();
		Console.WriteLine("recoverPassword: mail to " + email + " (not sent): " + player.m_playerID + " may log in once with the code " + code);
		return Status("SUCCESS");
	}

	public Hashtable ResetPassword(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		string password = GameServer.Str(data, "newPassword");
		if (password.Length == 0 || GameServer.Str(data, "playerID").ToUpperInvariant().Trim() != player.m_playerID)
		{
			return Status("FAILED");
		}
		player.m_passwordHash = password;
		player.m_resetHash = string.Empty;
		return Status("SUCCESS");
	}

	private static Hashtable Status(string status)
	{
		Hashtable reply = new Hashtable();
		reply["status"] = status;
		return reply;
	}
}
