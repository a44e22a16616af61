// Stand-in for the engine's PlayerPrefs: kept in memory, saved to a text file in the working folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// Every access takes this lock, so these methods work from any thread here. In Unity,
		/// PlayerPrefs calls made off the main thread throw.
		/// </summary>
		static readonly object s_Lock = new object();
		static Dictionary<string, object> s_Values;
		static string s_FilePath;

		// one "i|f|s <tab> key <tab> value" line a key, tabs and line breaks escaped
		internal static string FilePath
		{
			get { return s_FilePath ?? Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.txt"); }
			set
			{
				lock (s_Lock)
				{
					s_FilePath = value;
					s_Values = null;
				}
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
					s_Values = Read(FilePath);
				return s_Values;
			}
		}

		static Dictionary<string, object> Read(string path)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			if (!File.Exists(path))
				return d;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[1]);
				string value = Unescape(parts[2]);
				switch (parts[0])
				{
					case "i": int i; if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) d[key] = i; break;
					case "f": float f; if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) d[key] = f; break;
					case "s": d[key] = value; break;
				}
			}
			return d;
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
					char n = s[++i];
					b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
					b.Append(c);
			}
			return b.ToString();
		}

		static void Set(string key, object value)
		{
			if (key == null)
				return;
			lock (s_Lock)
				Values[key] = value;
		}

		static T Get<T>(string key, T defaultValue)
		{
			if (key == null)
				return defaultValue;
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key)
		{
			if (key == null)
				return false;
			lock (s_Lock)
				return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (key == null)
				return;
			lock (s_Lock)
				Values.Remove(key);
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
				Values.Clear();
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				StringBuilder b = new StringBuilder();
				foreach (KeyValuePair<string, object> p in Values)
				{
					string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
					string value = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
					b.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(value)).Append('\n');
				}
				try
				{
					File.WriteAllText(FilePath, b.ToString(), new UTF8Encoding(false));
				}
				catch (Exception e)
				{
					Debug.LogWarning("PlayerPrefs.Save: " + e.Message);
				}
			}
		}
	}
}
