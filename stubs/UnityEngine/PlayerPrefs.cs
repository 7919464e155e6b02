// Stand-in for the Unity engine: PlayerPrefs keeps strings, ints and floats in a JSON file named by
// the environment variable PLAYERPREFS_FILE (default playerprefs.json in the working folder). Every
// change is written at once; Save writes too. Host.Reset reloads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string s_file;

		static Dictionary<string, object> Values { get { if (s_values == null) Load(); return s_values; } }

		internal static void Load()
		{
			s_file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
			if (string.IsNullOrEmpty(s_file)) s_file = "playerprefs.json";
			s_values = new Dictionary<string, object>();
			if (!File.Exists(s_file)) return;
			foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(s_file)))
				s_values[kv.Key] = kv.Value.ValueKind == JsonValueKind.String ? kv.Value.GetString()
					: kv.Value.TryGetInt32(out int i) ? i : (object)kv.Value.GetSingle();
		}

		public static void Save() { File.WriteAllText(s_file ?? "playerprefs.json", JsonSerializer.Serialize(Values)); }

		static void Set(string key, object value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			if (!Values.TryGetValue(key, out object v)) return defaultValue;
			return v is float f ? f : v is int i ? i : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}
}
