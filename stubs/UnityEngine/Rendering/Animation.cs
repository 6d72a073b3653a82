// Stand-in for Unity's animation types (Animator, Animation, clips, states, AnimationCurve): parameters, states and clip events; nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; } = "";
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public AnimationClip() { }
		// Settable so the start program can give a clip its length (Unity computes it from the curves).
		public float length { get; set; }
		public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); m_Events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);

		// Sends the events with a time in (from, to] ([0, to] when starting) to the object by name, each time and function once.
		internal void FireEvents(GameObject go, float from, float to, bool starting)
		{
			HashSet<(float, string)> sent = null;
			foreach (var e in m_Events.ToArray())
				if ((e.time > from || starting && e.time >= from) && e.time <= to && (sent ??= new HashSet<(float, string)>()).Add((e.time, e.functionName)) && go != null && go.activeInHierarchy)
					go.SendMessage(e.functionName);
		}
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly List<(string trigger, string state)> m_Transitions = new List<(string, string)>();
		internal RuntimeAnimatorController() { }
		// For the start program (Unity's editor builds controllers): one state a clip, named after it; the first is the entry state.
		public RuntimeAnimatorController(params AnimationClip[] clips) { animationClips = clips; }
		public AnimationClip[] animationClips { get; } = Array.Empty<AnimationClip>();
		// For the start program: from any state, setting the trigger moves to the state (and consumes the trigger).
		public void AddTriggerTransition(string trigger, string stateName) => m_Transitions.Add((trigger, stateName));
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) => name == m_Name || name == "Base Layer." + m_Name;
	}

	// Parameters, and a state machine as small as the controllers the start program builds: trigger transitions from any state,
	// each state playing its clip once and firing the clip's events while the animator is enabled.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		string m_State;
		float m_StateTime;
		bool m_Starting;
		RuntimeAnimatorController m_Controller;

		public float speed { get; set; } = 1f;
		public bool isInitialized => m_Controller != null && isActiveAndEnabled;
		public int layerCount => m_Controller != null ? 1 : 0;
		public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; Rebind(); } }

		T Get<T>(string name) => m_Params.TryGetValue(name, out var v) && v is T t ? t : default;
		// A trigger stays set (GetBool reads it) until a transition consumes it.
		public void SetTrigger(string name) => m_Params[name] = true;
		public void SetBool(string name, bool value) => m_Params[name] = value;
		public bool GetBool(string name) => Get<bool>(name);
		public void SetInteger(string name, int value) => m_Params[name] = value;
		public int GetInteger(string name) => Get<int>(name);
		public void SetFloat(string name, float value) => m_Params[name] = value;
		public float GetFloat(string name) => Get<float>(name);

		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName;
			var clip = Clip(stateName);
			m_StateTime = clip != null && clip.length > 0 ? normalizedTime * clip.length : 0f;
			m_Starting = true;
		}

		AnimationClip Clip(string name) => m_Controller == null || name == null ? null : Array.Find(m_Controller.animationClips, c => c != null && c.name == name);

		// The state playing: its name, and how far it went (in clip lengths).
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float len = Clip(m_State)?.length ?? 0f;
			return new AnimatorStateInfo { m_Name = m_State, length = len, normalizedTime = len > 0 ? m_StateTime / len : 0f };
		}

		// Back to the controller's defaults: no parameter set, in the entry state.
		public void Rebind()
		{
			m_Params.Clear();
			m_State = null;
			if (m_Controller != null && m_Controller.animationClips.Length > 0) Play(m_Controller.animationClips[0]?.name);
		}

		void Update() => Update(Time.deltaTime);
		public void Update(float deltaTime)
		{
			if (m_Controller == null) return;
			foreach (var (trigger, state) in m_Controller.m_Transitions)
				if (Get<bool>(trigger)) { m_Params[trigger] = false; Play(state); break; }
			float from = m_StateTime;
			bool starting = m_Starting;
			m_StateTime += deltaTime * speed;
			m_Starting = false;
			Clip(m_State)?.FireEvents(gameObject, from, m_StateTime, starting);
		}

		public void StopPlayback() { }
	}

	public sealed class AnimationState
	{
		internal bool m_Playing, m_Starting;
		internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
		public string name { get; }
		public AnimationClip clip { get; }
		public float length => clip.length;
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
	}

	// Plays its clips once each, firing their events; a clip of unknown length (0: a blank placeholder) plays until stopped.
	public sealed class Animation : Behaviour
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip { get; set; }

		// A state missing from the scene's list is a blank clip of that name (the scene minus its art).
		public AnimationState this[string name] => State(name, true);
		AnimationState State(string name, bool create)
		{
			var s = m_States.Find(x => x.name == name);
			if (s == null && create)
			{
				var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
				m_States.Add(s = new AnimationState(name, c));
			}
			return s;
		}

		public void AddClip(AnimationClip clip, string newName) { m_States.RemoveAll(s => s.name == newName); m_States.Add(new AnimationState(newName, clip)); }

		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string animation)
		{
			var s = State(animation, true);
			foreach (var o in m_States) o.m_Playing = false;
			s.m_Playing = true;
			s.time = 0f;
			s.m_Starting = true;
			return true;
		}
		public void Stop() { foreach (var s in m_States) s.m_Playing = false; }
		public void Stop(string name) { var s = State(name, false); if (s != null) s.m_Playing = false; }
		public bool IsPlaying(string name) => State(name, false)?.m_Playing ?? false;
		public bool isPlaying => m_States.Exists(s => s.m_Playing);

		void Update()
		{
			foreach (var s in m_States.ToArray())
			{
				if (!s.m_Playing) continue;
				float from = s.time;
				s.time += Time.deltaTime * s.speed;
				s.clip.FireEvents(gameObject, from, s.time, s.m_Starting);
				s.m_Starting = false;
				if (s.length > 0 && s.time >= s.length) s.m_Playing = false;
			}
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys { get => m_Keys.ToArray(); set { m_Keys = new List<Keyframe>(value ?? Array.Empty<Keyframe>()); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); } }
		public int length => m_Keys.Count;
		public Keyframe this[int index] => m_Keys[index];

		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		public int AddKey(Keyframe key)
		{
			if (m_Keys.Exists(k => k.time == key.time)) return -1;
			int i = m_Keys.FindIndex(k => k.time > key.time);
			if (i < 0) i = m_Keys.Count;
			m_Keys.Insert(i, key);
			return i;
		}

		// Hermite interpolation between the keys around time, clamped outside them; an infinite tangent holds the value (a step).
		public float Evaluate(float time)
		{
			if (m_Keys.Count == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			var last = m_Keys[m_Keys.Count - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float dt = k1.time - k0.time, t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * dt * k0.outTangent + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
		}
	}
}
