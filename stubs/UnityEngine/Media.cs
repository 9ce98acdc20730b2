// Stand-in for UnityEngine (animation, audio, particles, sprites): state and timing on the frame clock, nothing is
// drawn or heard. Animation clips are absent, so legacy Animation states last AnimationState.DefaultLength unless a
// clip says otherwise; an Animator follows the small state machine its RuntimeAnimatorController describes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = AnimationState.DefaultLength;
	}

	public class AnimationState
	{
		public const float DefaultLength = 1f;
		internal float start;
		internal bool m_enabled;
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : DefaultLength; } }
		public bool enabled { get { return m_enabled; } set { if (value && !m_enabled) start = Time.time; m_enabled = value; } }
		public float time
		{
			get { return m_enabled ? (Time.time - start) * speed : 0f; }
			set { start = Time.time - (speed == 0 ? 0 : value / speed); }
		}
		public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
		public float normalizedSpeed { get { return speed / length; } set { float t = time; speed = value * length; time = t; } }
		internal bool Running { get { return m_enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); } }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip = new AnimationClip { name = "default" };
		public WrapMode wrapMode;

		/// <summary>
		/// An unknown name gets a new state here, which is stored and returned, whereas Unity's
		/// indexer gives null for a name that has no state.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					s = new AnimationState(); s.name = name; s.wrapMode = wrapMode;
					if (clip != null && clip.name == name) s.clip = clip;
					states[name] = s;
				}
				return s;
			}
		}
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.Running) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.Running; }
		public bool Play() { return Play(clip != null ? clip.name : "default"); }
		/// <summary>
		/// Play here always returns true, even for a name no clip has, while Unity returns false
		/// when the animation cannot be played.
		/// </summary>
		public bool Play(string name)
		{
			foreach (AnimationState o in states.Values) o.m_enabled = false;
			AnimationState s = this[name];
			s.m_enabled = true; s.start = Time.time;
			return true;
		}
		// starts when the playing states end
		public AnimationState PlayQueued(string name)
		{
			float end = Time.time;
			foreach (AnimationState o in states.Values)
				if (o.Running && o.name != name) end = Math.Max(end, o.start + o.length / (o.speed == 0 ? 1 : o.speed));
			AnimationState s = this[name];
			s.m_enabled = true; s.start = end;
			return s;
		}
		public void Stop() { foreach (AnimationState s in states.Values) s.m_enabled = false; }
		public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) s.m_enabled = false; }
	}

	/// <summary>Stand-in controller: states (the entry state loops, others return to it when they end, after
	/// lengths[state] or defaultLength seconds) and transitions on trigger or bool parameters.</summary>
	public class RuntimeAnimatorController : Object
	{
		public class Transition { public string from, to; public bool atExit; public string[] conditions; }
		public string entryState = "idle";
		public float defaultLength = 1f;
		public Dictionary<string, float> lengths = new Dictionary<string, float>();
		public List<Transition> transitions = new List<Transition>();
		/// <summary>state -> method sent (SendMessage) to the animator's object on entering it: the clip's animation event.</summary>
		public Dictionary<string, string> onEnter = new Dictionary<string, string>();
		/// <summary>from "*" is any state; atExit waits for the end of the state; all conditions must hold: a trigger (used up)
		/// or bool name, or "intName=value".</summary>
		public RuntimeAnimatorController AddTransition(string from, string to, bool atExit, params string[] conditions)
		{
			Transition t = new Transition(); t.from = from; t.to = to; t.atExit = atExit; t.conditions = conditions;
			transitions.Add(t);
			return this;
		}
		public float Length(string state) { float l; return lengths.TryGetValue(state, out l) ? l : defaultLength; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;
		internal float m_time, m_length;
		public int nameHash { get { return fullPathHash; } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_name); } }
		public int shortNameHash { get { return Animator.StringToHash(m_name); } }
		public float normalizedTime { get { return m_length > 0 ? m_time / m_length : 0f; } }
		public float length { get { return m_length; } }
		public bool IsName(string name) { return name == m_name || name == "Base Layer." + m_name; }
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		HashSet<string> triggers = new HashSet<string>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, int> ints = new Dictionary<string, int>();
		string state;
		float stateStart;
		int stepFrame = -1;

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			return (int)h;
		}

		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetBool(string name, bool v) { bools[name] = v; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetFloat(string name, float v) { floats[name] = v; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int v) { ints[name] = v; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
		public void Play(string stateName) { Enter(stateName.StartsWith("Base Layer.") ? stateName.Substring(11) : stateName); }

		void Enter(string s)
		{
			state = s; stateStart = Time.time;
			string m;
			if (Ctl().onEnter.TryGetValue(s, out m)) m_go.SendMessage(m, SendMessageOptions.DontRequireReceiver);
		}
		bool Holds(string n)
		{
			int eq = n.IndexOf('=');
			if (eq > 0) return GetInteger(n.Substring(0, eq)) == int.Parse(n.Substring(eq + 1));
			return triggers.Contains(n) || GetBool(n);
		}

		/// <summary>
		/// layerIndex is ignored because this stub has only the one base layer, unlike Unity, which
		/// reports the state of the requested layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Step();
			if (state == null) state = Ctl().entryState;
			AnimatorStateInfo i = new AnimatorStateInfo();
			i.m_name = state; i.m_length = Ctl().Length(state); i.m_time = (Time.time - stateStart) * speed;
			return i;
		}

		RuntimeAnimatorController Ctl()
		{
			if (runtimeAnimatorController == null) runtimeAnimatorController = new RuntimeAnimatorController();
			return runtimeAnimatorController;
		}

		// at most one transition a frame, so every state is seen at least once
		internal void Step()
		{
			RuntimeAnimatorController c = Ctl();
			if (stepFrame == Time.frameCount || !isActiveAndEnabled) return;
			stepFrame = Time.frameCount;
			if (state == null) { Enter(c.entryState); return; }
			bool ended = state != c.entryState && (Time.time - stateStart) * speed >= c.Length(state);
			foreach (RuntimeAnimatorController.Transition t in c.transitions)
			{
				if ((t.from != "*" && t.from != state) || (t.atExit && !ended)) continue;
				bool ok = true;
				foreach (string n in t.conditions) if (!Holds(n)) { ok = false; break; }
				if (!ok) continue;
				foreach (string n in t.conditions) triggers.Remove(n);
				Enter(t.to);
				return;
			}
			if (ended) Enter(c.entryState);
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, mute, playOnAwake = true;
		float start = -1;
		bool paused;
		public bool isPlaying { get { return start >= 0 && !paused && (loop || Time.time - start < (clip != null ? clip.length : 0f)); } }
		public void Play() { start = Time.time; paused = false; }
		/// <summary>
		/// PlayOneShot does nothing here and leaves isPlaying unchanged, while Unity plays the
		/// given clip scaled by volumeScale without replacing clip.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { start = -1; paused = false; }
		public void Pause() { paused = true; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class ParticleSystemRenderer : Renderer { }

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		bool playing;
		public bool playOnAwake = true, loop = true;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { Set(withChildren, true); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Set(withChildren, false); }
		/// <summary>
		/// Clear does nothing here because no particles exist, while in Unity it removes all live
		/// particles.
		/// </summary>
		public void Clear() { }
		void Set(bool withChildren, bool on)
		{
			playing = on;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = on;
		}
	}
}
