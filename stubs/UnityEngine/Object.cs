// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Base of every engine object; a destroyed one compares equal to null.</summary>
	public class Object {
		string m_sName;
		public virtual string name { get { return m_sName; } set { m_sName = value; } }
		internal bool m_bDestroyed;

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = isNull(a), bn = isNull(b);
			return (an || bn) ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public override bool Equals(object o) { return (o == null) ? isNull(this) : ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives the bare name here. Unity's Object.ToString also appends the type in parentheses,
		/// as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name; }

		/// <summary>Destroys at the end of the frame (or after t seconds of game time).</summary>
		public static void Destroy(Object obj, float t = 0.0f) { Runtime.ScheduleDestroy(obj, t); }
		public static Object Instantiate(Object original) { return Runtime.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Clone(original); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = (target is Component) ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.m_bKeep = true;
		}
	}

	/// <summary>A node of the scene holding components.</summary>
	public class GameObject : Object {
		internal List<Component> m_pComponents = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bKeep;
		internal bool m_bTemplate;
		Transform m_pTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			m_bTemplate = Runtime.BuildingPrefab;
			m_pTransform = new Transform();
			m_pTransform.m_pGameObject = this;
			m_pComponents.Add(m_pTransform);
			Runtime.Register(this);
		}

		public Transform transform { get { return m_pTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActive; } }
		public bool activeInHierarchy {
			get {
				if (m_bTemplate || m_bDestroyed || !m_bActive) return false;
				Transform p = m_pTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			if (m_bActive == value) return;
			List<Component> before = Runtime.ActiveComponents(this);
			m_bActive = value;
			Runtime.ActivationChanged(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (type == typeof(MonoBehaviour)) {
				Debug.LogError("AddComponent: MonoBehaviour itself is no script and cannot be added");
				return null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_pGameObject = this;
			m_pComponents.Add(c);
			if (activeInHierarchy) Runtime.Activate(c);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in m_pComponents) {
				if (!c.m_bDestroyed && c is T) return c as T;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : class {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class {
			List<T> list = new List<T>();
			collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void collect<T>(GameObject go, List<T> list, bool includeInactive) where T : class {
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_pComponents) {
				if (!c.m_bDestroyed && c is T) list.Add(c as T);
			}
			foreach (Transform child in go.transform) collect(child.gameObject, list, includeInactive);
		}

		/// <summary>The first active object of that name.</summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in Runtime.Objects) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	/// <summary>A part of a GameObject.</summary>
	public class Component : Object {
		internal GameObject m_pGameObject;
		/// <summary>The GameObject's name, as in Unity.</summary>
		public override string name {
			get { return m_pGameObject != null ? m_pGameObject.name : base.name; }
			set { if (m_pGameObject != null) m_pGameObject.name = value; else base.name = value; }
		}
		public GameObject gameObject { get { return m_pGameObject; } }
		public Transform transform { get { return m_pGameObject.transform; } }
		public T GetComponent<T>() where T : class { return m_pGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return m_pGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return m_pGameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component {
		internal bool m_bEnabled = true;
		public bool enabled {
			get { return m_bEnabled; }
			set {
				if (m_bEnabled == value) return;
				bool was = Runtime.IsLive(this);
				m_bEnabled = value;
				Runtime.EnabledChanged(this, was);
			}
		}
	}

	/// <summary>A script: messages are called by name, and it runs coroutines.</summary>
	public class MonoBehaviour : Behaviour {
		internal bool m_bAwoken, m_bStarted, m_bOnEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) {
			IEnumerator routine = (IEnumerator)Runtime.Call(this, methodName);
			return Runtime.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Runtime.StopCoroutines(this, methodName); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_bDone = true; }
		public void StopAllCoroutines() { Runtime.StopCoroutines(this, null); }
	}

	/// <summary>Position, scale and parent of a GameObject.</summary>
	public class Transform : Component, IEnumerable {
		internal Transform m_pParent;
		internal List<Transform> m_pChildren = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent {
			get { return m_pParent; }
			set {
				if (ReferenceEquals(m_pParent, value)) return;
				List<Component> before = Runtime.ActiveComponents(gameObject);
				if (m_pParent != null) m_pParent.m_pChildren.Remove(this);
				// Only relinks the parent. Unity's parent setter also recomputes localPosition,
				// localScale and rotation so the object keeps its world pose; this stub never
				// does.
				m_pParent = value;
				if (value != null) value.m_pChildren.Add(this);
				Runtime.ActivationChanged(gameObject, before);
			}
		}
		public Transform root { get { return m_pParent == null ? this : m_pParent.root; } }
		public int childCount { get { return m_pChildren.Count; } }
		public Transform GetChild(int index) { return m_pChildren[index]; }

		/// <summary>A descendant by path ("a/b"), inactive ones included.</summary>
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.m_pChildren) {
					if (!c.m_bDestroyed && c.gameObject.name == part) { next = c; break; }
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public IEnumerator GetEnumerator() { return new List<Transform>(m_pChildren).GetEnumerator(); }
	}

	/// <summary>Marks a private field as serialized (copied by Instantiate).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	/// <summary>Editor attribute: no effect here.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }
}
