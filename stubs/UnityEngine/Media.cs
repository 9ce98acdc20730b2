// Stand-in for UnityEngine (animation, audio, particles, sprites): state and timing on the frame clock, nothing is
// drawn or heard. Animation clips are absent, so legacy Animation states last AnimationState.DefaultLength unless a
// clip says otherwise; an Animator follows the small state machine its RuntimeAnimatorController describes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public class AnimationClip : Object
	{
		public float length = AnimationState.DefaultLength;
		public WrapMode wrapMode;
		public bool legacy = true;
	}

	public class AnimationState
	{
		public const float DefaultLength = 1f;
		internal float start;
		internal bool m_enabled;
		public string name;
		public AnimationClip clip;
		public float speed = 1f, weight = 1f;
		public WrapMode wrapMode;
		public int layer;
		public float length { get { return clip != null ? clip.length : DefaultLength; } }
		public bool enabled { get { return m_enabled; } set { if (value && !m_enabled) start = Time.time; m_enabled = value; } }
		public float time
		{
			get { return m_enabled ? (Time.time - start) * speed : 0f; }
			set { start = Time.time - (speed == 0 ? 0 : value / speed); }
		}
		public float normalizedTime { get { return length > 0 ? time / length : 1f; } set { time = value * length; } }
		public float normalizedSpeed { get { return speed / length; } set { float t = time; speed = value * length; time = t; } }
		internal bool Running
		{
			get { return m_enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip = new AnimationClip { name = "default" };
		public bool playAutomatically = true, animatePhysics;
		public WrapMode wrapMode;

		public AnimationState this[string name] { get { return State(name); } }
		AnimationState State(string name)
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
		string DefaultName { get { return clip != null ? clip.name : "default"; } }
		public void AddClip(AnimationClip c, string newName) { State(newName).clip = c; }
		public void RemoveClip(string name) { states.Remove(name); }
		public int GetClipCount() { return states.Count; }
		public AnimationClip GetClip(string name) { AnimationState s; return states.TryGetValue(name, out s) ? s.clip : null; }
		public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.Running) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.Running; }
		public bool Play() { return Play(DefaultName); }
		public bool Play(PlayMode mode) { return Play(DefaultName); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			foreach (AnimationState o in states.Values) if (o.name != name) o.m_enabled = false;
			AnimationState s = State(name);
			s.m_enabled = true; s.start = Time.time;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string name, QueueMode mode)
		{
			float end = Time.time;
			if (mode == QueueMode.CompleteOthers)
				foreach (AnimationState o in states.Values)
					if (o.Running && o.name != name) end = Math.Max(end, o.start + o.length / (o.speed == 0 ? 1 : o.speed));
			AnimationState s = State(name);
			s.m_enabled = true; s.start = end;
			return s;
		}
		public void Stop() { foreach (AnimationState s in states.Values) s.m_enabled = false; }
		public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) s.m_enabled = false; }
		public void Rewind() { foreach (AnimationState s in states.Values) s.start = Time.time; }
		public void Rewind(string name) { State(name).start = Time.time; }
		public void Sample() { }
		public IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }
	}

	/// <summary>Stand-in controller: states (entry state loops), their lengths, and trigger/bool transitions.</summary>
	public class RuntimeAnimatorController : Object
	{
		public class Transition { public string from, to; public bool atExit; public string[] conditions; }
		public string entryState = "idle";
		public float defaultLength = 1f;
		public Dictionary<string, float> lengths = new Dictionary<string, float>();
		public List<Transition> transitions = new List<Transition>();
		/// <summary>from "*" is any state; atExit waits for the state's end; conditions are trigger or bool parameter names, all needed.</summary>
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
		public bool loop;
		public bool IsName(string name) { return name == m_name || name == "Base Layer." + m_name; }
		public bool IsTag(string tag) { return false; }
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public bool applyRootMotion;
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
		public void SetTrigger(int id) { foreach (string n in Names()) if (StringToHash(n) == id) triggers.Add(n); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetBool(string name, bool v) { bools[name] = v; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetFloat(string name, float v) { floats[name] = v; }
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int v) { ints[name] = v; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
		public void Play(string stateName) { Play(stateName, 0, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName.StartsWith("Base Layer.")) stateName = stateName.Substring(11);
			state = stateName;
			stateStart = Time.time - normalizedTime * Length();
		}
		public void Rebind() { state = null; triggers.Clear(); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Step();
			AnimatorStateInfo i = new AnimatorStateInfo();
			i.m_name = state; i.m_length = Length(); i.m_time = (Time.time - stateStart) * speed;
			i.loop = Ctl().entryState == state;
			return i;
		}

		RuntimeAnimatorController Ctl()
		{
			if (runtimeAnimatorController == null) runtimeAnimatorController = new RuntimeAnimatorController();
			return runtimeAnimatorController;
		}
		float Length() { return Ctl().Length(state); }
		IEnumerable<string> Names()
		{
			List<string> l = new List<string>();
			foreach (RuntimeAnimatorController.Transition t in Ctl().transitions) l.AddRange(t.conditions);
			return l;
		}

		// moves at most one transition a frame, so every state is seen at least once
		void Step()
		{
			RuntimeAnimatorController c = Ctl();
			if (state == null) { state = c.entryState; stateStart = Time.time; }
			if (stepFrame == Time.frameCount || !isActiveAndEnabled) return;
			stepFrame = Time.frameCount;
			bool ended = (Time.time - stateStart) * speed >= Length() && state != c.entryState;
			foreach (RuntimeAnimatorController.Transition t in c.transitions)
			{
				if ((t.from != "*" && t.from != state) || (t.atExit && !ended)) continue;
				bool ok = true;
				foreach (string n in t.conditions) if (!triggers.Contains(n) && !GetBool(n)) { ok = false; break; }
				if (!ok) continue;
				foreach (string n in t.conditions) triggers.Remove(n);
				state = t.to; stateStart = Time.time;
				return;
			}
			if (ended) { state = c.entryState; stateStart = Time.time; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake = true, ignoreListenerPause;
		float start = -1;
		bool paused;
		public bool isPlaying
		{
			get { return start >= 0 && !paused && (loop || Time.time - start < (clip != null ? clip.length : 0f)); }
		}
		public void Play() { start = Time.time; paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { start = Time.time + delay; paused = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { start = -1; paused = false; }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public class ParticleSystemRenderer : Renderer { }

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		bool playing, paused;
		public bool playOnAwake = true, loop = true;
		public float duration = 5f, startDelay, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation, emissionRate = 10f, playbackSpeed = 1f;
		public Color startColor = Color.white;
		public int maxParticles = 1000;
		public bool isPlaying { get { return playing && !paused; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing; } }
		public bool isEmitting { get { return isPlaying; } }
		public int particleCount { get { return isPlaying ? 1 : 0; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; paused = false; Children(withChildren, 0); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; paused = false; Children(withChildren, 1); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { if (playing) paused = true; Children(withChildren, 2); }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }
		void Children(bool withChildren, int what)
		{
			if (!withChildren) return;
			foreach (Component c in GetComponentsInChildren(typeof(ParticleSystem), true))
			{
				ParticleSystem p = (ParticleSystem)c;
				if ((object)p == this) continue;
				if (what == 0) { p.playing = true; p.paused = false; }
				else if (what == 1) { p.playing = false; p.paused = false; }
				else if (p.playing) p.paused = true;
			}
		}
	}
}
