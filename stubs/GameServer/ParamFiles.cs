// Stand-in for the game server's parameter files: the five data files the game's readers take, each sent in its envelope when the client's version differs.
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal class ParamFiles
{
	// Request key of the client's version, typed response id, file under params/ (named as the
	// client names its cache).
	private static readonly string[,] FILES =
	{
		{ "tanksVersion", "setTankDefinitions", "tankdefinitions.json" },
		{ "buildingsVersion", "setBuildingDefinitions", "buildingdefinitions.json" },
		{ "gameParamsVersion", "setGameParams", "gameparams.json" },
		{ "segmentVersion", "setSegmentParams", "segmentation.json" },
		{ "gameTweaksVersion", "setGameTweaks", "gametweaks.json" },
	};

	private string m_dir;
	private string m_cipherDir;		// null: the encrypted texts are kept in memory only
	private Hashtable[] m_envelopes = new Hashtable[FILES.GetLength(0)];
	private DateTime[] m_stamps = new DateTime[FILES.GetLength(0)];
	private string[] m_keys = new string[FILES.GetLength(0)];

	public ParamFiles(string dir, string cipherDir)
	{
		m_dir = dir;
		m_cipherDir = cipherDir;
		for (int i = 0; i < m_envelopes.Length; i++)
		{
			GetEnvelope(i);
		}
	}

	public Hashtable GetParamFiles(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		AddChanged(data, responses);
		return new Hashtable();
	}

	public void AddChanged(Hashtable request, ArrayList responses)
	{
		for (int i = 0; i < m_envelopes.Length; i++)
		{
			Hashtable envelope = GetEnvelope(i);
			if (GameServer.Int(request, FILES[i, 0], -1) != (int)envelope["version"])
			{
				Hashtable response = new Hashtable();
				response["id"] = FILES[i, 1];
				response["data"] = envelope;
				responses.Add(response);
			}
		}
	}

	// Read again whenever the file changes, so it can be edited while the server runs.
	private Hashtable GetEnvelope(int i)
	{
		string path = Path.Combine(m_dir, FILES[i, 2]);
		DateTime stamp = File.GetLastWriteTimeUtc(path);
		if (m_envelopes[i] == null || stamp != m_stamps[i])
		{
			byte[] bytes = File.ReadAllBytes(path);
			Hashtable payload = MiniJSON.JsonDecode(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')) as Hashtable;
			if (payload == null)
			{
				throw new InvalidDataException(path + " is not a JSON object");
			}
			// The cipher takes a fresh IV each time and the client's version is a hash of the encrypted
			// text, so a file is encrypted once per content and that text is kept across restarts.
			string key = Convert.ToHexString(SHA256.HashData(bytes));
			string cipherFile = (m_cipherDir != null) ? Path.Combine(m_cipherDir, FILES[i, 2] + "." + key) : null;
			string encrypted;
			if (key == m_keys[i])
			{
				encrypted = (string)m_envelopes[i]["encrypted"];
			}
			else if (cipherFile != null && File.Exists(cipherFile))
			{
				encrypted = File.ReadAllText(cipherFile);
			}
			else
			{
				encrypted = Encryption.Instance().Encrypt(MiniJSON.JsonEncode(payload));
				if (cipherFile != null)
				{
					Directory.CreateDirectory(m_cipherDir);
					File.WriteAllText(cipherFile, encrypted);
				}
			}
			Hashtable envelope = new Hashtable();
			envelope["data"] = payload;
			envelope["encrypted"] = encrypted;
			envelope["version"] = (int)FNV1a_32.GetHash(encrypted);
			m_envelopes[i] = envelope;
			m_keys[i] = key;
			m_stamps[i] = stamp;
		}
		return m_envelopes[i];
	}
}
