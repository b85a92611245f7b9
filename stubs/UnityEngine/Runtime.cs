// Stand-in for the Unity player's loop (not Unity API): the frame driver, messages, coroutines, deferred
// Destroy, Instantiate, scene loading and the scene and prefab registries that the player fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	/// <summary>A running coroutine.</summary>
	public class Coroutine : YieldInstruction {
		internal MonoBehaviour m_pOwner;
		internal IEnumerator m_pRoutine;
		internal string m_sName;
		internal object m_pWait;
		internal float m_fWaitUntil;
		internal bool m_bDone;
	}

	public static class Runtime {
		static List<GameObject> s_pObjects = new List<GameObject>();
		static List<Coroutine> s_pCoroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> s_pDestroys = new List<KeyValuePair<Object, float>>();
		static List<Action> s_pNextFrame = new List<Action>();
		static Dictionary<string, Action> s_pScenes = new Dictionary<string, Action>();
		static Dictionary<string, Func<GameObject>> s_pPrefabBuilders = new Dictionary<string, Func<GameObject>>();
		static Dictionary<string, GameObject> s_pPrefabs = new Dictionary<string, GameObject>();
		static Dictionary<string, MethodInfo> s_pMethods = new Dictionary<string, MethodInfo>();
		static string s_sPendingLevel;
		internal static bool BuildingPrefab;
		internal static List<WWW> PendingRequests = new List<WWW>();

		/// <summary>The scene that was last loaded.</summary>
		public static string LoadedLevel { get; private set; }
		public static int FrameCount { get; private set; }
		/// <summary>Every live object of the scene (for the player and tests).</summary>
		public static List<GameObject> Objects { get { return new List<GameObject>(s_pObjects); } }
		/// <summary>An object's components (for the player and tests).</summary>
		public static List<Component> Components(GameObject go) { return new List<Component>(go.m_pComponents); }

		#region registries
		public static void RegisterScene(string name, Action build) { s_pScenes[name] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { s_pPrefabBuilders[path] = build; }

		internal static GameObject Prefab(string path) {
			GameObject go;
			if (s_pPrefabs.TryGetValue(path, out go)) return go;
			Func<GameObject> build;
			if (!s_pPrefabBuilders.TryGetValue(path, out build)) return null;
			BuildingPrefab = true;
			try { go = build(); } finally { BuildingPrefab = false; }
			s_pPrefabs[path] = go;
			return go;
		}

		internal static void Register(GameObject go) { if (!go.m_bTemplate) s_pObjects.Add(go); }
		#endregion

		#region messages
		static MethodInfo method(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (s_pMethods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
				}
			}
			s_pMethods[key] = m;
			return m;
		}

		/// <summary>Calls a message by name; an exception is logged, as in Unity.</summary>
		internal static object Call(Component c, string name, params object[] args) {
			MethodInfo m = method(c.GetType(), name);
			if (m == null) return null;
			try {
				return m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.ToString());
				return null;
			}
		}

		internal static bool IsLive(Component c) {
			return !c.m_bDestroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).m_bEnabled);
		}

		/// <summary>Awake and OnEnable of a component whose object is active.</summary>
		internal static void Activate(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_bDestroyed) return;
			if (!mb.m_bAwoken) {
				mb.m_bAwoken = true;
				Call(mb, "Awake");
			}
			if (!mb.m_bOnEnabled && IsLive(mb)) {
				mb.m_bOnEnabled = true;
				Call(mb, "OnEnable");
			}
		}

		static void deactivate(MonoBehaviour mb, bool stopCoroutines) {
			if (mb.m_bOnEnabled) {
				mb.m_bOnEnabled = false;
				Call(mb, "OnDisable");
			}
			if (stopCoroutines) StopCoroutines(mb, null);
		}

		internal static List<Component> ActiveComponents(GameObject go) {
			List<Component> list = new List<Component>();
			foreach (Component c in go.GetComponentsInChildren<Component>(true)) {
				if (c.gameObject.activeInHierarchy) list.Add(c);
			}
			return list;
		}

		/// <summary>Sends OnEnable/OnDisable to the components whose object changed state.</summary>
		internal static void ActivationChanged(GameObject go, List<Component> before) {
			List<Component> now = ActiveComponents(go);
			foreach (Component c in before) {
				if (!now.Contains(c) && c is MonoBehaviour) deactivate((MonoBehaviour)c, true);
			}
			foreach (Component c in now) {
				if (!before.Contains(c)) Activate(c);
			}
		}

		internal static void EnabledChanged(Behaviour b, bool was) {
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_bAwoken) return;
			if (!was && IsLive(mb)) Activate(mb);
			else if (was && !IsLive(mb)) deactivate(mb, false);
		}

		/// <summary>OnApplicationPause(paused) to every live script.</summary>
		public static void SendApplicationPause(bool paused) { broadcast("OnApplicationPause", paused); }

		static void broadcast(string name, params object[] args) {
			foreach (GameObject go in Objects) {
				foreach (Component c in go.m_pComponents.ToArray()) {
					if (c is MonoBehaviour && IsLive(c)) Call(c, name, args);
				}
			}
		}
		#endregion

		#region coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			Coroutine co = new Coroutine { m_pOwner = owner, m_pRoutine = routine, m_sName = name };
			if (routine == null) { co.m_bDone = true; return co; }
			s_pCoroutines.Add(co);
			step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name) {
			foreach (Coroutine co in s_pCoroutines) {
				if (co.m_pOwner == (object)owner && (name == null || co.m_sName == name)) co.m_bDone = true;
			}
		}

		static bool ready(Coroutine co) {
			if (co.m_pWait == null) return true;
			if (co.m_pWait is WaitForSeconds) return Time.time >= co.m_fWaitUntil;
			if (co.m_pWait is WWW) return ((WWW)co.m_pWait).isDone;
			if (co.m_pWait is Coroutine) return ((Coroutine)co.m_pWait).m_bDone;
			return true;
		}

		static void step(Coroutine co) {
			try {
				if (!co.m_pRoutine.MoveNext()) { co.m_bDone = true; return; }
			} catch (Exception e) {
				Debug.LogError(e.ToString());
				co.m_bDone = true;
				return;
			}
			co.m_pWait = co.m_pRoutine.Current;
			if (co.m_pWait is WaitForSeconds) co.m_fWaitUntil = Time.time + ((WaitForSeconds)co.m_pWait).m_fSeconds;
		}
		#endregion

		#region destroy and instantiate
		internal static void ScheduleDestroy(Object obj, float t) {
			if (!ReferenceEquals(obj, null)) s_pDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void destroyNow(Object obj) {
			if (obj.m_bDestroyed) return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = (Component)obj;
				if (c is MonoBehaviour) {
					deactivate((MonoBehaviour)c, true);
					if (((MonoBehaviour)c).m_bAwoken) Call(c, "OnDestroy");
				}
				c.m_bDestroyed = true;
				c.gameObject.m_pComponents.Remove(c);
				return;
			}
			foreach (Transform child in go.transform) destroyNow(child.gameObject);
			foreach (Component c in go.m_pComponents.ToArray()) {
				if (c is MonoBehaviour) {
					deactivate((MonoBehaviour)c, true);
					if (((MonoBehaviour)c).m_bAwoken) Call(c, "OnDestroy");
				}
				c.m_bDestroyed = true;
			}
			go.m_bDestroyed = true;
			if (go.transform.m_pParent != null) go.transform.m_pParent.m_pChildren.Remove(go.transform);
			s_pObjects.Remove(go);
		}

		/// <summary>Clones a GameObject (or a component's GameObject) with its children and components.</summary>
		internal static Object Clone(Object original) {
			GameObject src = (original is Component) ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject root = cloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map)) {
				if (pair.Key is Component) copyFields(pair.Key, pair.Value, map);
			}
			foreach (Component c in root.GetComponentsInChildren<Component>()) Activate(c);
			return (original is Component) ? (Object)map[original] : root;
		}

		static GameObject cloneTree(GameObject src, Dictionary<object, object> map) {
			bool building = BuildingPrefab;
			BuildingPrefab = false;
			GameObject go = new GameObject(src.name);
			BuildingPrefab = building;
			go.m_bActive = src.m_bActive;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localEulerAngles = src.transform.localEulerAngles;
			foreach (Component c in src.m_pComponents) {
				if (c is Transform || c.m_bDestroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_pGameObject = go;
				if (c is Behaviour) ((Behaviour)n).m_bEnabled = ((Behaviour)c).m_bEnabled;
				go.m_pComponents.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform) {
				GameObject cc = cloneTree(child.gameObject, map);
				cc.transform.m_pParent = go.transform;
				go.transform.m_pChildren.Add(cc.transform);
			}
			return go;
		}

		static readonly Assembly s_pStubs = typeof(Runtime).Assembly;

		/// <summary>Public and [SerializeField] fields (every field of a stand-in's own state).</summary>
		static void copyFields(object from, object to, Dictionary<object, object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (t.Assembly != s_pStubs && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					f.SetValue(to, cloneValue(f.GetValue(from), map));
				}
			}
		}

		static object cloneValue(object v, Dictionary<object, object> map) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(cloneValue(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType) {
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) l.Add(cloneValue(o, map));
				return l;
			}
			if (Attribute.IsDefined(v.GetType(), typeof(SerializableAttribute)) && v.GetType().Assembly != typeof(object).Assembly) {
				object n = Activator.CreateInstance(v.GetType(), true);
				copyFields(v, n, map);
				return n;
			}
			return v;
		}
		#endregion

		#region frames
		/// <summary>Runs an action at the start of the next frame.</summary>
		public static void OnNextFrame(Action action) { s_pNextFrame.Add(action); }

		internal static void LoadLevel(string name) { s_sPendingLevel = name; }

		/// <summary>Runs one frame of 1/30 s.</summary>
		public static void Frame() {
			foreach (WWW www in PendingRequests.ToArray()) www.Wait();
			PendingRequests.Clear();
			FrameCount++;
			Time.time += Time.deltaTime;
			List<Action> actions = new List<Action>(s_pNextFrame);
			s_pNextFrame.Clear();
			foreach (Action a in actions) a();

			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in Objects) {
				foreach (Component c in go.m_pComponents.ToArray()) {
					if (c is MonoBehaviour && IsLive(c)) live.Add((MonoBehaviour)c);
				}
			}
			foreach (MonoBehaviour mb in live) {
				if (!mb.m_bStarted && IsLive(mb)) { mb.m_bStarted = true; Call(mb, "Start"); }
			}
			// Only Start, Update, LateUpdate and OnGUI are sent each frame, so a script's
			// FixedUpdate is never called in this stub, unlike Unity, which calls it on its fixed
			// time step.
			foreach (MonoBehaviour mb in live) if (mb.m_bStarted && IsLive(mb)) Call(mb, "Update");
			foreach (Coroutine co in s_pCoroutines.ToArray()) {
				if (co.m_pOwner.m_bDestroyed) co.m_bDone = true;
				if (!co.m_bDone && ready(co)) step(co);
			}
			s_pCoroutines.RemoveAll(co => co.m_bDone);
			foreach (MonoBehaviour mb in live) if (mb.m_bStarted && IsLive(mb)) Call(mb, "LateUpdate");
			// OnGUI runs exactly once per frame here, while Unity can call it several times per
			// frame, once for each GUI event. GUI.Button can return true only during this single
			// pass, because the pressed label is cleared right after it.
			foreach (MonoBehaviour mb in live) if (IsLive(mb)) Call(mb, "OnGUI");
			GUI.s_sPressed = null;

			foreach (KeyValuePair<Object, float> d in s_pDestroys.ToArray()) {
				if (d.Value <= Time.time) { s_pDestroys.Remove(d); destroyNow(d.Key); }
			}
			if (s_sPendingLevel != null) {
				string level = s_sPendingLevel;
				s_sPendingLevel = null;
				foreach (GameObject go in Objects) {
					if (go.transform.m_pParent == null && !go.m_bKeep) destroyNow(go);
				}
				LoadedLevel = level;
				Action build;
				if (s_pScenes.TryGetValue(level, out build)) build();
				else Debug.LogError("scene is not registered: " + level);
			}
		}

		/// <summary>Runs frames until the condition holds; false after maxRealSeconds.</summary>
		public static bool RunUntil(Func<bool> cond, float maxRealSeconds = 30.0f) {
			DateTime end = DateTime.Now.AddSeconds(maxRealSeconds);
			while (!cond()) {
				if (DateTime.Now > end) return false;
				Frame();
			}
			return true;
		}

		/// <summary>Runs frames for that much game time.</summary>
		public static void Wait(float seconds) {
			float end = Time.time + seconds;
			while (Time.time < end) Frame();
		}

		/// <summary>Destroys every object and forgets pending work (for tests).</summary>
		public static void Reset() {
			foreach (GameObject go in Objects) {
				foreach (Component c in go.m_pComponents.ToArray()) if (c is MonoBehaviour) deactivate((MonoBehaviour)c, false);
			}
			foreach (GameObject go in Objects) {
				go.m_bDestroyed = true;
				foreach (Component c in go.m_pComponents) c.m_bDestroyed = true;
			}
			s_pObjects.Clear();
			s_pCoroutines.Clear();
			s_pDestroys.Clear();
			s_pNextFrame.Clear();
			s_pPrefabs.Clear();
			s_sPendingLevel = null;
			LoadedLevel = null;
			GUI.s_sPressed = null;
		}
		#endregion
	}
}
