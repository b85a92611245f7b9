// Stand-in for UnityEngine's assets and plain components (Texture2D, AudioClip, Font, Material, Animator,
// Animation, ParticleSystem, AudioSource, Collider): they hold their values and draw or sound nothing.
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	/// <summary>Waits that much game time in a coroutine.</summary>
	public class WaitForSeconds : YieldInstruction {
		internal float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object {
		public int width, height;
		public TextureWrapMode wrapMode;
	}

	/// <summary>An image; from a PNG it takes the PNG's own size.</summary>
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		internal static Texture2D FromPng(byte[] png) {
			if (png == null || png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
			return new Texture2D(bigEndian(png, 16), bigEndian(png, 20));
		}
		static int bigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}

	public class AudioClip : Object {
		public float length = 1.0f;
	}

	public class Font : Object { }

	/// <summary>A material with its texture and float properties.</summary>
	public class Material : Object {
		public Texture mainTexture;
		Dictionary<string, float> m_pFloats = new Dictionary<string, float>();
		public float GetFloat(string name) { float f; return m_pFloats.TryGetValue(name, out f) ? f : 0.0f; }
		public void SetFloat(string name, float value) { m_pFloats[name] = value; }
	}

	public struct AnimatorStateInfo {
		public float normalizedTime;
		public bool IsName(string name) { return false; }
	}

	/// <summary>Records the triggers, bools and floats it is given.</summary>
	public class Animator : Behaviour {
		public List<string> Triggers = new List<string>();
		public Dictionary<string, float> Values = new Dictionary<string, float>();
		public void SetTrigger(string name) { Triggers.Add(name); }
		public void SetBool(string name, bool value) { Values[name] = value ? 1 : 0; }
		public void SetFloat(string name, float value) { Values[name] = value; }
		public float GetFloat(string name) { float f; return Values.TryGetValue(name, out f) ? f : 0.0f; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { normalizedTime = 1.0f }; }
	}

	public class AnimationClip : Object {
		public float length = 1.0f;
	}

	/// <summary>Plays for its clip's length.</summary>
	public class Animation : Behaviour {
		public AnimationClip clip;
		float m_fEnd = -1.0f;
		public void Play() { m_fEnd = Time.time + (clip != null ? clip.length : 0.0f); }
		public bool isPlaying { get { return Time.time < m_fEnd; } }
	}

	/// <summary>Alive for its duration from its creation.</summary>
	public class ParticleSystem : Component {
		public float duration = 1.0f;
		float m_fStart = Time.time;
		public bool IsAlive() { return Time.time < m_fStart + duration; }
	}

	/// <summary>Holds its clip and state; plays nothing.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1.0f;
		public bool loop, mute;
		bool m_bPlaying;
		float m_fEnd;
		public void Play() { m_bPlaying = true; m_fEnd = Time.time + (clip != null ? clip.length : 0.0f); }
		public void Pause() { m_bPlaying = false; }
		public void UnPause() { m_bPlaying = true; }
		public void Stop() { m_bPlaying = false; }
		public bool isPlaying { get { return m_bPlaying && (loop || Time.time < m_fEnd); } }
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center, size;
	}
}
