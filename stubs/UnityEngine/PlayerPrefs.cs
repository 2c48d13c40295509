// Stand-in for the Unity engine's PlayerPrefs: typed keys kept in one file under persistentDataPath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Values load from the file on first access and stay cached until ClearCache, and each Set
	/// rewrites the whole file through a temporary one. Unity instead keeps prefs in a platform
	/// store and writes them on Save or quit. This stub has no DeleteKey, DeleteAll or Save.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		// One line a key: type letter, key and value, tab-separated and escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					string path = FilePath;
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
						{
							string[] f = line.Split('\t');
							if (f.Length == 3)
							{
								string v = Unescape(f[2]);
								s_values[Unescape(f[1])] = f[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : f[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
							}
						}
					}
				}
				return s_values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in s_values)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string v = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				b.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			string path = FilePath, temp = path + ".tmp";
			File.WriteAllText(temp, b.ToString(), new UTF8Encoding(false));
			File.Move(temp, path, true);
		}

		static T Get<T>(string key, T defaultValue)
		{
			return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		internal static void ClearCache()
		{
			s_values = null;
		}
	}
}
