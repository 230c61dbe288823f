// Stand-in for UnityEngine's legacy animation: Animation, AnimationState and AnimationClip timing (no skeleton).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	// Placeholder clips have no curves: only a name, a length and a wrap mode.
	// Non-Unity convenience: length is settable, e.g. new AnimationClip { name = "run", length = 0.8f }.
	public class AnimationClip : Object {
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		/// <summary>
		/// The body is empty, so no property of the GameObject is set at any time; Unity's
		/// SampleAnimation applies the clip's curves to the object at the given time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState {
		AnimationClip m_clip;
		string m_name;
		bool m_enabled;
		internal float m_fadeTarget = 1f;
		internal float m_fadeRate;
		internal bool m_stopWhenFaded;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrap) {
			m_clip = clip; m_name = name; wrapMode = wrap;
		}

		public string name { get { return m_name; } set { m_name = value; } }
		public AnimationClip clip { get { return m_clip; } }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }

		public bool enabled {
			get { return m_enabled; }
			set {
				m_enabled = value;
				if (!value) m_fadeRate = 0f;
			}
		}

		public float normalizedTime {
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>
		/// The arguments are ignored and the state still covers the whole object; in Unity, this
		/// limits the state's animation to the given transform and, when recursive, its children.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive = true) { }

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded) {
			m_fadeTarget = target;
			m_stopWhenFaded = stopWhenFaded;
			if (fadeLength <= 0f) {
				weight = target;
				m_fadeRate = 0f;
				if (stopWhenFaded && target <= 0f) Halt();
			} else {
				m_fadeRate = 1f / fadeLength;
			}
		}

		// Stopping also rewinds, as Unity's Stop does.
		internal void Halt() {
			m_enabled = false;
			m_fadeRate = 0f;
			time = 0f;
			weight = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable {
		List<AnimationState> m_states = new List<AnimationState>();
		AnimationClip m_clip;

		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;

		// The default clip; it gets a state of its own, as the editor's list always holds it.
		public AnimationClip clip {
			get { return m_clip; }
			set {
				m_clip = value;
				if (value != null && Find(value.name) == null) AddClip(value, value.name);
			}
		}

		public AnimationState this[string name] { get { return Find(name); } }

		public bool isPlaying {
			get {
				foreach (AnimationState s in m_states) if (s.enabled) return true;
				return false;
			}
		}

		AnimationState Find(string name) {
			foreach (AnimationState s in m_states) if (s.name == name) return s;
			return null;
		}

		public void AddClip(AnimationClip clip, string newName) {
			if (clip == null) return;
			AnimationState old = Find(newName);
			if (old != null) m_states.Remove(old);
			m_states.Add(new AnimationState(clip, newName, clip.wrapMode));
		}

		public AnimationClip GetClip(string name) {
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) {
			if (m_clip == null) return false;
			clip = m_clip;
			return Play(m_clip.name, mode);
		}

		// Starts the state at full weight without rewinding it; the others stop.
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) {
			AnimationState target = Find(animation);
			if (target == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in m_states) {
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) s.Halt();
			}
			target.enabled = true;
			target.FadeTo(1f, 0f, false);
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) {
			AnimationState target = Find(animation);
			if (target == null) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			foreach (AnimationState s in m_states) {
				if (s != target && s.enabled && (mode == PlayMode.StopAll || s.layer == target.layer)) s.FadeTo(0f, fadeLength, true);
			}
			target.enabled = true;
			target.FadeTo(1f, fadeLength, false);
		}

		public void Stop() {
			foreach (AnimationState s in m_states) s.Halt();
		}

		public void Stop(string name) {
			AnimationState s = Find(name);
			if (s != null) s.Halt();
		}

		/// <summary>
		/// The body is empty, so nothing is posed; Unity's Sample applies every enabled state at
		/// its current time and weight.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_states).GetEnumerator(); }

		// Play Automatically: on enable, and at Start for clips set after the component was added.
		void OnEnable() { AutoPlay(); }
		void Start() { AutoPlay(); }

		void AutoPlay() {
			if (playAutomatically && m_clip != null && !isPlaying) Play();
		}

		// Advances every playing state by game time; Once/Default states stop at their end.
		void Update() {
			float dt = Time.deltaTime;
			foreach (AnimationState s in new List<AnimationState>(m_states)) {
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.m_fadeRate > 0f) {
					s.weight = Mathf.MoveTowards(s.weight, s.m_fadeTarget, s.m_fadeRate * dt);
					if (s.weight == s.m_fadeTarget) {
						s.m_fadeRate = 0f;
						if (s.m_stopWhenFaded && s.weight <= 0f) { s.Halt(); continue; }
					}
				}
				WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (w == WrapMode.Default || w == WrapMode.Once) {
					if ((s.speed >= 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f)) s.Halt();
				}
			}
		}
	}
}
