// Stand-in for the Unity engine: Time, Screen, Input, KeyCode, Debug, Application, Resources,
// TextAsset and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

	/// <summary>A frame is 1/60 s x timeScale of game time; EngineLoop advances it.</summary>
	public static class Time {
		internal static float _deltaTime = EngineLoop.frameSeconds;

		public static float time { get { return (float)EngineLoop._time; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float timeScale { get; set; } = 1f;
	}

	/// <summary>Screen size in pixels, set by the driver (default 960x640).</summary>
	public static class Screen {
		public const int defaultWidth = 960;
		internal const int defaultHeight = 640;

		public static int width { get; set; } = defaultWidth;
		public static int height { get; set; } = defaultHeight;
	}

	/// <summary>The one key the game reads.</summary>
	public enum KeyCode { Escape = 27 }

	/// <summary>Keys come from EngineLoop.KeyDown and are down for exactly one frame.</summary>
	public static class Input {
		public static bool GetKeyDown(KeyCode key) { return EngineLoop._keysDown.Contains(key); }
	}

	/// <summary>Prints to standard output; warnings and errors get a "warning: " / "error: " prefix.</summary>
	public static class Debug {
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Out.WriteLine("warning: " + Text(message)); }
		public static void LogError(object message) { Console.Out.WriteLine("error: " + Text(message)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		/// <summary>Prints the exception with its stack and counts it in EngineLoop.errorCount.</summary>
		public static void LogException(Exception e) { EngineLoop.ReportException(e); }

		private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public static class Application {
		/// <summary>Where PlayerPrefs and save files live; PlayerPrefs reload when it changes.</summary>
		public static string persistentDataPath { get; set; } = DefaultDataPath();

		public static string identifier { get { return "com.example.cardgame"; } }

		/// <summary>Set by Quit; the program ends when it sees it.</summary>
		public static bool quitRequested;

		public static void OpenURL(string url) { Console.Out.WriteLine("open URL: " + url); }
		public static void Quit() { quitRequested = true; }

		private static string DefaultDataPath() {
			string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
			return Path.Combine(root, "UnityStandIn");
		}
	}

	/// <summary>Prefabs registered by the scene, and text files in the Resources folder beside the program.</summary>
	public static class Resources {
		private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

		private static readonly string _folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>
		/// Makes prefab a prefab under path: it leaves the scene (not a root, never awakened,
		/// started or updated, not found by paths). Load returns it; Instantiate copies it into the scene.
		/// </summary>
		public static void Register(string path, GameObject prefab) {
			prefab._prefab = true;
			_prefabs[path] = prefab;
			EngineLoop.RefreshTree(prefab);
		}

		/// <summary>The prefab registered under path, else a TextAsset of Resources/path.csv or .txt beside the program, else null.</summary>
		public static Object Load(string path) {
			if (_prefabs.TryGetValue(path, out GameObject prefab) && !prefab._destroyed) return prefab;
			foreach (string extension in new[] { ".csv", ".txt" }) {
				string file = Path.Combine(_folder, path + extension);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		/// <summary>Nothing to unload here.</summary>
		public static void UnloadUnusedAssets() { }

		internal static void Forget() { _prefabs.Clear(); }
	}

	public class TextAsset : Object {
		private readonly string _text;

		internal TextAsset(string text) { _text = text; }

		public string text { get { return _text; } }
	}

	/// <summary>
	/// Kept in PlayerPrefs.txt under Application.persistentDataPath and written on every change, so
	/// values survive a restart. Read again when persistentDataPath changes or on EngineLoop.Clear.
	/// </summary>
	public static class PlayerPrefs {
		private const string fileName = "PlayerPrefs.txt";
		private static Dictionary<string, object> _values;
		private static string _loadedFrom;

		private static Dictionary<string, object> Values {
			get {
				if (_values == null || _loadedFrom != Application.persistentDataPath) Reload();
				return _values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) {
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f) {
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") {
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

		public static void Save() {
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append(' ').Append(Uri.EscapeDataString(kv.Key)).Append(' ').Append(Uri.EscapeDataString(value)).Append('\n');
			}
			try {
				Directory.CreateDirectory(_loadedFrom);
				File.WriteAllText(Path.Combine(_loadedFrom, fileName), text.ToString());
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				Debug.LogWarning("PlayerPrefs not saved: " + e.Message);
			}
		}

		private static void Set(string key, object value) {
			Values[key] = value;
			Save();
		}

		/// <summary>Reads the values saved under the current persistentDataPath.</summary>
		internal static void Reload() {
			_loadedFrom = Application.persistentDataPath;
			_values = new Dictionary<string, object>();
			string file = Path.Combine(_loadedFrom, fileName);
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file)) {
				string[] parts = line.Split(' ');
				if (parts.Length != 3) continue;
				string key = Uri.UnescapeDataString(parts[1]), value = Uri.UnescapeDataString(parts[2]);
				if (parts[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) _values[key] = i;
				else if (parts[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) _values[key] = f;
				else if (parts[0] == "s") _values[key] = value;
			}
		}
	}
}
