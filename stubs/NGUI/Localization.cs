// Stand-in for NGUI's Localization: text by key for the current language. A language's text comes from
// Localization/<language>.txt ("key = value" lines) or a column of Localization/Localization.csv (first row
// "KEY,<language>,..."), both beside the program, if the game ships them; a key with no text gives the key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization g_instance;
	static string g_language = "English";
	static Dictionary<string, string> g_text;

	public static Localization instance
	{
		get
		{
			if (g_instance == null)
			{
				GameObject go = new GameObject("Localization");
				DontDestroyOnLoad(go);
				g_instance = go.AddComponent<Localization>();
			}
			return g_instance;
		}
	}

	public string currentLanguage
	{
		get { return g_language; }
		set
		{
			if (value != g_language)
			{
				g_language = value;
				g_text = null;
			}
		}
	}

	void Awake()
	{
		if (g_instance == null)
			g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
			g_instance = null;
	}

	public static string Get(string key)
	{
		if (key == null)
			return null;
		if (g_text == null)
			g_text = Load(g_language);
		string text;
		return g_text.TryGetValue(key, out text) ? text : key;
	}

	public static string Get(string key, params object[] args)
	{
		return string.Format(Get(key), args);
	}

	static Dictionary<string, string> Load(string language)
	{
		Dictionary<string, string> text = new Dictionary<string, string>();
		string folder = Path.Combine(AppContext.BaseDirectory, "Localization");
		string csv = Path.Combine(folder, "Localization.csv");
		if (!string.IsNullOrEmpty(language) && File.Exists(csv))
		{
			string[] lines = File.ReadAllLines(csv);
			int column = lines.Length > 0 ? Array.IndexOf(SplitCsv(lines[0]), language) : -1;
			for (int i = 1; column > 0 && i < lines.Length; ++i)
			{
				string[] cells = SplitCsv(lines[i]);
				if (cells.Length > column && cells[0].Length > 0)
					text[cells[0]] = cells[column];
			}
		}
		string txt = Path.Combine(folder, language + ".txt");
		if (!string.IsNullOrEmpty(language) && File.Exists(txt))
		{
			foreach (string line in File.ReadAllLines(txt))
			{
				int eq = line.IndexOf('=');
				if (eq > 0 && !line.StartsWith("//"))
					text[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}
		return text;
	}

	// Cells split at commas outside double quotes; "" inside quotes is one quote.
	static string[] SplitCsv(string line)
	{
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; ++i)
		{
			char c = line[i];
			if (c == '"')
			{
				if (quoted && i + 1 < line.Length && line[i + 1] == '"')
				{
					cell.Append('"');
					++i;
				}
				else
					quoted = !quoted;
			}
			else if (c == ',' && !quoted)
			{
				cells.Add(cell.ToString());
				cell.Length = 0;
			}
			else
				cell.Append(c);
		}
		cells.Add(cell.ToString());
		return cells.ToArray();
	}
}
