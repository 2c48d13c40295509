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
	private Hashtable[] m_envelopes = new Hashtable[FILES.GetLength(0)];
	private DateTime[] m_stamps = new DateTime[FILES.GetLength(0)];

	public ParamFiles(string dir)
	{
		m_dir = dir;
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
			Hashtable envelope = new Hashtable();
			envelope["data"] = payload;
			envelope["encrypted"] = Encryption.Instance().Encrypt(MiniJSON.JsonEncode(payload));
			// A hash of the bytes, so the version stays the same across restarts until the file changes.
			envelope["version"] = BitConverter.ToInt32(SHA256.HashData(bytes), 0) & int.MaxValue;
			m_envelopes[i] = envelope;
			m_stamps[i] = stamp;
		}
		return m_envelopes[i];
	}
}
