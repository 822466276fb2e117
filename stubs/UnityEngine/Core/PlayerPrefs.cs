// Part of the Unity engine stand-in: PlayerPrefs, kept in memory for the life of the process.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public static bool HasKey(string key) { lock (_values) return _values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (_values) _values.Remove(key); }
		public static void DeleteAll() { lock (_values) _values.Clear(); }
		/// <summary>
		/// Writes nothing, so values are lost when the process ends; Unity persists them to
		/// platform storage on Save and on a normal quit.
		/// </summary>
		public static void Save() { }

		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }

		private static void Set(string key, object value) { lock (_values) _values[key] = value; }

		private static T Get<T>(string key, T defaultValue)
		{
			object value;
			lock (_values)
				return _values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}
	}
}
