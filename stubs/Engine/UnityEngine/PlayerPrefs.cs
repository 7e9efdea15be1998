// Stand-in for UnityEngine.PlayerPrefs: kept in memory, and in one file when the start gives it a path.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;

		/// <summary>The file the prefs are kept in across runs; null keeps them in memory only.</summary>
		public static string FilePath
		{
			get { return file; }
			set
			{
				file = value;
				values.Clear();
				if (file == null || !File.Exists(file)) return;
				foreach (string line in File.ReadAllLines(file))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3) continue;
					string key = Unescape(parts[1]), raw = Unescape(parts[2]);
					if (parts[0] == "i") values[key] = int.Parse(raw, CultureInfo.InvariantCulture);
					else if (parts[0] == "f") values[key] = float.Parse(raw, CultureInfo.InvariantCulture);
					else values[key] = raw;
				}
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		static T Get<T>(string key, T fallback) { return values.TryGetValue(key, out object v) && v is T t ? t : fallback; }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		/// <summary>
		/// With no path Save does nothing and values last only for the run, where Unity writes them
		/// to the platform's own store.
		/// </summary>
		public static void Save()
		{
			if (file == null) return;
			File.WriteAllLines(file, values.Select(p =>
				(p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t" +
				Escape(System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}
	}
}
