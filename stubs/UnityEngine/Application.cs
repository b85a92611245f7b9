// Stand-in for UnityEngine's static services: Application, Resources, PlayerPrefs, SystemInfo, Time, Debug,
// Screen, Input, Physics, Camera, GUI and Random, as the player's part on this machine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { Arabic, ChineseSimplified, ChineseTraditional, English, French, German, Greek, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
	public enum KeyCode { None, G = 103 }

	/// <summary>The application: its data folder, scenes, URLs and quit.</summary>
	public static class Application {
		static string s_sPersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Torsato", "Adventure");

		/// <summary>Unity's Linux default; the player and tests may set another.</summary>
		public static string persistentDataPath {
			get { return s_sPersistentDataPath; }
			set { s_sPersistentDataPath = value; PlayerPrefs.s_pPrefs = null; }
		}
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>Every URL opened, in order.</summary>
		public static List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;

		public static void LoadLevel(string name) { Runtime.LoadLevel(name); }
		public static void OpenURL(string url) {
			OpenedUrls.Add(url);
			Console.WriteLine("[OpenURL] " + url);
		}
		public static void Quit() {
			QuitRequested = true;
			Console.WriteLine("[Quit]");
		}
	}

	/// <summary>A text file of the Resources folder.</summary>
	public class TextAsset : Object {
		public string text;
	}

	/// <summary>Registered prefabs, else font (.ttf) and text files of the Resources folder beside the program.</summary>
	public static class Resources {
		public static Object Load(string path) {
			GameObject prefab = Runtime.Prefab(path);
			if (prefab != null) return prefab;
			string dir = Path.GetDirectoryName(Path.Combine(AppContext.BaseDirectory, "Resources", path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) {
				if (file.EndsWith(".ttf")) return new Font { name = Path.GetFileName(path) };
				return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
			}
			return null;
		}
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Saved strings, kept in a file under persistentDataPath.</summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, string> s_pPrefs;
		static string file { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }
		static Dictionary<string, string> prefs {
			get {
				if (s_pPrefs == null) {
					s_pPrefs = File.Exists(file)
						? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
						: new Dictionary<string, string>();
				}
				return s_pPrefs;
			}
		}
		public static string GetString(string key, string defaultValue = "") {
			string v;
			return prefs.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetString(string key, string value) {
			prefs[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(prefs));
		}
	}

	/// <summary>The device.</summary>
	public static class SystemInfo {
		/// <summary>Made once and kept under persistentDataPath.</summary>
		public static string deviceUniqueIdentifier {
			get {
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (!File.Exists(file)) {
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(file);
			}
		}
		public static string operatingSystem { get { return "Android OS 6.0"; } }
		public static string deviceModel { get { return "Stand-in Device"; } }
	}

	/// <summary>Game time: each frame is 1/30 s.</summary>
	public static class Time {
		public static float deltaTime = 1.0f / 30.0f;
		public static float time;
	}

	/// <summary>Prints to the console.</summary>
	public static class Debug {
		public static void Log(object message) { Console.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
	}

	/// <summary>A portrait phone screen.</summary>
	public static class Screen {
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static int width { get { return orientation == ScreenOrientation.Portrait ? 750 : 1334; } }
		public static int height { get { return orientation == ScreenOrientation.Portrait ? 1334 : 750; } }
	}

	/// <summary>No touch, key or tilt: the player clicks the handlers instead.</summary>
	public static class Input {
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public struct Ray { }
	public struct RaycastHit { public Collider collider; }

	/// <summary>Nothing is hit.</summary>
	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
	}

	/// <summary>A camera; no main camera renders here.</summary>
	public class Camera : Behaviour {
		public static Camera main { get { return null; } }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(); }
	}

	/// <summary>Immediate GUI: Button is true once for the label the player presses.</summary>
	public static class GUI {
		internal static string s_sPressed;
		/// <summary>The next Button with that label returns true (the player's `gui` command).</summary>
		public static void Press(string label) { s_sPressed = label; }
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) {
			if (s_sPressed != text) return false;
			s_sPressed = null;
			return true;
		}
	}

	public static class Random {
		static System.Random s_pRandom = new System.Random();
		public static int Range(int min, int max) { return s_pRandom.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)s_pRandom.NextDouble() * (max - min); }
	}
}
