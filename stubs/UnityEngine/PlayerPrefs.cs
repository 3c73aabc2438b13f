// Stand-in for Unity's PlayerPrefs (engine): typed keys kept in the JSON file prefs.json in the device folder (GAME_DEVICE_DIR), written on every change and Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object s_lock = new object();
		static Dictionary<string, object> s_values;

		static string FilePath => Path.Combine(DeviceFolder.Path, "prefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null) return s_values;
				var values = new Dictionary<string, object>();
				var file = FilePath;
				if (File.Exists(file))
				{
					try
					{
						foreach (var p in JObject.Parse(File.ReadAllText(file)).Properties())
						{
							switch (p.Value.Type)
							{
								case JTokenType.Integer: values[p.Name] = (int)(long)p.Value; break;
								case JTokenType.Float: values[p.Name] = (float)(double)p.Value; break;
								case JTokenType.String: values[p.Name] = (string)p.Value; break;
							}
						}
					}
					catch (JsonException e) { Debug.LogWarning("PlayerPrefs: unreadable " + file + ": " + e.Message); }
				}
				return s_values = values;
			}
		}

		static void Write()
		{
			var o = new JObject();
			foreach (var kv in s_values)
			{
				if (kv.Value is int i) o[kv.Key] = i;
				else if (kv.Value is float f) o[kv.Key] = new JValue((double)f);
				else o[kv.Key] = (string)kv.Value;
			}
			var file = FilePath;
			var tmp = file + ".tmp";
			File.WriteAllText(tmp, o.ToString(Formatting.Indented));
			File.Move(tmp, file, true);
		}

		static void Set(string key, object value)
		{
			// Every change writes the file at once here, while Unity keeps changes in memory until
			// Save or application quit.
			lock (s_lock) { Values[key] = value; Write(); }
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (s_lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
		}

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? string.Empty);
		public static int GetInt(string key) => Get(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static float GetFloat(string key) => Get(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => Get(key, string.Empty);
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			lock (s_lock) { if (Values.Remove(key)) Write(); }
		}

		public static void DeleteAll()
		{
			lock (s_lock) { Values.Clear(); Write(); }
		}

		public static void Save()
		{
			lock (s_lock) { var _ = Values; Write(); }
		}

		/// <summary>Forget the loaded values; the next call reads the file again (EngineLoop.Reset).</summary>
		internal static void Reset()
		{
			lock (s_lock) s_values = null;
		}
	}
}
