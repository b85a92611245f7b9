// Stand-in for the Unity player: starts the server stand-in, registers the scenes and prefabs, loads "Home",
// runs frames in real time and takes typed commands from standard input (see the README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player {
	public static class Program {
		/// <summary>Every scene and prefab builder of the player.</summary>
		public static void RegisterAll() {
			HomeScene.Register();
			AdventureScene.Register();
			StoryEventPrefabs.Register();
			EnergyPrefabs.Register();
			MenuParts.Register();
			ShopPrefabs.Register();
		}

		public static int Main(string[] args) {
			Console.OutputEncoding = Encoding.UTF8;
			// Unity's player sets persistentDataPath itself and exposes it as read-only; here the
			// first argument, when given, overrides it.
			if (args.Length > 0) Application.persistentDataPath = args[0];
			StubServer.GameServer server = StubServer.GameServer.Start(WowSystemManager.CurrentServerUrl);
			if (args.Length > 1) server.Mode = args[1];
			RegisterAll();
			Application.LoadLevel("Home");

			BlockingCollection<string> lines = new BlockingCollection<string>();
			// A background thread reads standard input into a blocking queue, so frames keep
			// running while no command is typed. The end of input completes the queue, and the
			// main loop stops only once the queued lines are used up.
			Thread reader = new Thread(() => {
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			while (!Application.QuitRequested) {
				string line;
				if (lines.TryTake(out line)) {
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					Console.WriteLine("> " + line);
					if (!Run(line)) break;
				} else if (lines.IsCompleted) {
					break;
				}
				Tick();
			}
			return 0;
		}

		/// <summary>One frame, paced to real time.</summary>
		static void Tick() {
			DateTime start = DateTime.Now;
			Runtime.Frame();
			// Worked example: with a deltaTime of 0.0333 s and a 10 ms frame, rest is 23 ms of
			// sleep. A frame over 33 ms gives no sleep and is not made up. Unlike the Unity
			// player, no frame runs while a command executes.
			int rest = (int)(Time.deltaTime * 1000 - (DateTime.Now - start).TotalMilliseconds);
			if (rest > 0) Thread.Sleep(rest);
		}

		/// <summary>Runs one command; false to quit.</summary>
		public static bool Run(string line) {
			// The line is split into at most four parts, so everything after the third word stays
			// whole in the last part, which is click's argument. The type and gui commands reread
			// the raw line to keep the spaces in their text.
			string[] parts = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			try {
				switch (parts[0]) {
				case "show": Console.Write(Show()); break;
				case "click": Click(parts[1], parts[2], parts.Length > 3 ? parts[3] : null); break;
				case "type": Type(parts[1], line.Substring(line.IndexOf(parts[1]) + parts[1].Length).Trim()); break;
				case "gui": GUI.Press(line.Substring(4).Trim()); break;
				case "wait":
					DateTime end = DateTime.Now.AddSeconds(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
					while (DateTime.Now < end && !Application.QuitRequested) Tick();
					break;
				case "pause": Runtime.SendApplicationPause(true); break;
				case "resume": Runtime.SendApplicationPause(false); break;
				case "quit": return false;
				default: Console.WriteLine("unknown command: " + parts[0]); break;
				}
			} catch (Exception e) {
				Console.WriteLine("command failed: " + e.Message);
			}
			return true;
		}

		static List<GameObject> active() {
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Runtime.Objects) if (go.activeInHierarchy) list.Add(go);
			return list;
		}

		static string path(Transform t) { return t.parent == null ? t.gameObject.name : path(t.parent) + "/" + t.gameObject.name; }

		/// <summary>The scene, page, popup, active labels and the click handlers of active components.</summary>
		public static string Show() {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene: " + Runtime.LoadedLevel);
			PageController pc = null;
			// When several active objects carry a PageController, the last one found is the one
			// reported.
			foreach (GameObject go in active()) if (go.GetComponent<PageController>() != null) pc = go.GetComponent<PageController>();
			sb.AppendLine("page: " + (pc != null && pc.CurrentPage != null ? pc.CurrentPage.GetType().Name : "-"));
			sb.AppendLine("popup: " + (PopupController.CurrentPopup != null ? PopupController.CurrentPopup.GetType().Name : "-"));
			List<string> handlers = new List<string>();
			foreach (GameObject go in active()) {
				foreach (Component c in Runtime.Components(go)) {
					UILabel lbl = c as UILabel;
					if (lbl != null && lbl.enabled && !string.IsNullOrEmpty(lbl.text)) sb.AppendLine("  " + path(go.transform) + ": " + lbl.text.Replace("\n", "\\n"));
					// Handlers are collected only from script components in the game's own
					// assembly. Each type and method pair is listed once, however many active
					// objects share it.
					if (!(c is MonoBehaviour) || c.GetType().Assembly != typeof(GameManager).Assembly) continue;
					foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
						string h = c.GetType().Name + " " + m.Name;
						if ((m.Name.StartsWith("OnClick") || m.Name.StartsWith("OnChange")) && !handlers.Contains(h)) handlers.Add(h);
					}
				}
			}
			sb.AppendLine("click: " + string.Join(", ", handlers));
			return sb.ToString();
		}

		/// <summary>Calls a public method of an active component, as an NGUI button does.</summary>
		public static void Click(string component, string method, string arg) {
			foreach (GameObject go in active()) {
				foreach (Component c in Runtime.Components(go)) {
					if (c.GetType().Name != component) continue;
					// The first active component with that type name and public method is invoked
					// directly by reflection, whereas an NGUI button calls the delegates in its
					// onClick list. Only the first parameter is filled from the argument, and any
					// further parameters are left null.
					MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
					if (m == null) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] values = new object[ps.Length];
					if (ps.Length > 0) values[0] = argument(ps[0].ParameterType, arg);
					try {
						m.Invoke(c, values);
					} catch (TargetInvocationException e) {
						// An exception thrown inside the handler is printed here, and the command
						// still counts as run. A failure while converting the argument happens
						// outside this try, so Run's catch reports it instead.
						Console.WriteLine("[Error] " + e.InnerException);
					}
					return;
				}
			}
			Console.WriteLine("no active " + component + " with " + method);
		}

		static object argument(System.Type type, string arg) {
			if (type == typeof(GameObject)) {
				// A GameObject parameter resolves to the first active object with that name. Other
				// types are converted with the invariant culture, so "1.5" parses the same way on
				// any locale.
				foreach (GameObject go in active()) if (go.name == arg) return go;
				throw new ArgumentException("no active object " + arg);
			}
			if (type == typeof(string)) return arg;
			return Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Sets an active object's label, as NGUI's input field does.</summary>
		public static void Type(string name, string text) {
			foreach (GameObject go in active()) {
				// The text goes straight onto the first active object of that name that carries a
				// UILabel. Objects of that name without a label are passed over.
				UILabel lbl = go.name == name ? go.GetComponent<UILabel>() : null;
				if (lbl != null) { lbl.text = text; return; }
			}
			Console.WriteLine("no active label " + name);
		}
	}
}
