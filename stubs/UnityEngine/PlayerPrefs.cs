// Stand-in for the engine's PlayerPrefs: an in-memory store kept in the file named by PLAYERPREFS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> store;
		static string path;

		// File format: one entry a line, "<i|f|s>\t<key>\t<value>", with \\, \t, \n and \r escaped.
		static Dictionary<string, object> Store
		{
			get
			{
				if (store != null) return store;
				store = new Dictionary<string, object>();
				path = Environment.GetEnvironmentVariable("PLAYERPREFS");
				if (string.IsNullOrEmpty(path) || !File.Exists(path)) return store;
				foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
				{
					var parts = line.Split('\t');
					if (parts.Length != 3) continue;
					string key = Unescape(parts[1]), v = Unescape(parts[2]);
					switch (parts[0])
					{
						case "i": if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) store[key] = i; break;
						case "s": store[key] = v; break;
					}
				}
				return store;
			}
		}

		internal static void Drop() { store = null; path = null; }

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Store.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) => Store[key] = value ?? "";
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) => Store[key] = value;
		public static bool HasKey(string key) => Store.ContainsKey(key);

		public static void Save()
		{
			var s = Store;
			// With PLAYERPREFS unset, Save writes nothing and values last only as long as the
			// process, whereas Unity keeps them on the device.
			if (string.IsNullOrEmpty(path)) return;
			var sb = new StringBuilder();
			foreach (var kv in s)
			{
				string kind = kv.Value is int ? "i" : "s";
				string text = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			var dir = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			var tmp = path + ".tmp";
			File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
			File.Move(tmp, path, true);
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}
	}
}
