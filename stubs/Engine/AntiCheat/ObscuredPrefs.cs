// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs (anti-cheat library, headless): keeps its values in UnityEngine.PlayerPrefs under the same keys, bools as int 0/1.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	// Same keys as PlayerPrefs, unencrypted: a missing key reads 0, "" or false, and plain PlayerPrefs see the same values.
	public static class ObscuredPrefs
	{
		public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
		public static string GetString(string key) { return PlayerPrefs.GetString(key); }
		public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
		public static bool GetBool(string key) { return PlayerPrefs.GetInt(key) != 0; }
		public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
	}
}
