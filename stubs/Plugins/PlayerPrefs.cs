// Stand-in for PreviewLabs' PlayerPrefs: keys kept in memory, written by Flush to prefs.txt in persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PreviewLabs {
	// The file holds one "key:type:value" line a key (type int, float or bool; invariant culture). It is read on first use,
	// and again whenever persistentDataPath has changed since (unflushed values are then dropped).
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedPath;

		static string FilePath {
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "prefs.txt"); }
		}

		static Dictionary<string, object> Values {
			get {
				string path = FilePath;
				if (path != loadedPath) {
					values.Clear();
					loadedPath = path;
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path)) Parse(line);
				}
				return values;
			}
		}

		// The key may hold ':' itself, so type and value are taken from the end.
		static void Parse(string line) {
			int valueAt = line.LastIndexOf(':');
			int typeAt = valueAt > 0 ? line.LastIndexOf(':', valueAt - 1) : -1;
			if (typeAt < 0) return;
			string key = line.Substring(0, typeAt), type = line.Substring(typeAt + 1, valueAt - typeAt - 1), value = line.Substring(valueAt + 1);
			if (type == "int") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
			else if (type == "float") values[key] = float.Parse(value, CultureInfo.InvariantCulture);
			else if (type == "bool") values[key] = bool.Parse(value);
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key) { return Convert.ToInt32(Get(key, 0)); }
		public static void SetInt(string key, int value) { Values[key] = value; }

		public static float GetFloat(string key) { return Convert.ToSingle(Get(key, 0f)); }
		public static void SetFloat(string key, float value) { Values[key] = value; }

		public static bool GetBool(string key) { return Convert.ToBoolean(Get(key, false)); }
		public static void SetBool(string key, bool value) { Values[key] = value; }

		static object Get(string key, object missing) {
			object value;
			return Values.TryGetValue(key, out value) ? value : missing;
		}

		public static void Flush() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Values) {
				object v = pair.Value;
				string type = v is int ? "int" : v is float ? "float" : "bool";
				string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				lines.Add(pair.Key + ":" + type + ":" + text);
			}
			Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
			File.WriteAllLines(FilePath, lines.ToArray());
		}
	}
}
