// Stand-in for the Unity editor's scene and prefab files: helpers that build objects in code.
using UnityEngine;

namespace Player {
	public static class Build {
		/// <summary>An object under a parent (or at the root).</summary>
		public static GameObject Obj(string name, Transform parent = null) {
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			return go;
		}

		/// <summary>An object with a component.</summary>
		public static T Add<T>(string name, Transform parent = null) where T : Component {
			return Obj(name, parent).AddComponent<T>();
		}

		/// <summary>An object with a label.</summary>
		public static UILabel Label(string name, Transform parent, string text = "") {
			UILabel lbl = Add<UILabel>(name, parent);
			lbl.text = text;
			return lbl;
		}

		/// <summary>An object with a texture widget showing a blank placeholder of that size.</summary>
		public static UITexture Tex(string name, Transform parent, int width = 100, int height = 100) {
			UITexture tex = Add<UITexture>(name, parent);
			tex.mainTexture = new Texture2D(width, height);
			tex.width = width;
			tex.height = height;
			return tex;
		}

		/// <summary>A silent placeholder clip.</summary>
		public static AudioClip Clip(string name) {
			return new AudioClip { name = name };
		}

		/// <summary>A prefab's root: scripts are added to it after their fields are wired.</summary>
		public static GameObject Root(string name) {
			return new GameObject(name);
		}
	}
}
