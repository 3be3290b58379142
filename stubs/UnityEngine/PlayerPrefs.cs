// Stands in for Unity's UnityEngine.PlayerPrefs (engine stand-in): key/value lines in a plain text file,
// loaded lazily and written on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class PlayerPrefs {
		static string filePath = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Supaplex", "prefs");
		static Dictionary<string, string> cache;

		public static string FilePath {
			get { return filePath; }
			set { filePath = value; cache = null; }
		}

		static Dictionary<string, string> Values {
			get {
				if (cache != null) return cache;
				cache = new Dictionary<string, string>();
				if (File.Exists(filePath))
					foreach (var line in File.ReadAllLines(filePath)) {
						int i = line.IndexOf('\t');
						if (i >= 0) cache[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
					}
				return cache;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");

		static string Unescape(string s) {
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c);
			}
			return sb.ToString();
		}

		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		/// <summary>
		/// The file is written only by this method, as tab-separated lines, whereas Unity also
		/// writes its prefs on its own when the application quits.
		/// </summary>
		public static void Save() {
			var lines = new List<string>();
			foreach (var p in Values) lines.Add(Escape(p.Key) + "\t" + Escape(p.Value));
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
			File.WriteAllLines(filePath, lines);
		}
	}
}
