// Stand-in for Unity's animation types (Animator, Animation, clips, states, AnimationCurve): what is set and the state played read back; nothing moves.
using System;
using System.Collections;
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
		// Events are kept, not fired: no clip plays here.
		public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); m_Events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
	}

	public class RuntimeAnimatorController : Object
	{
		internal RuntimeAnimatorController() { }
		// For the start program: a controller with these clips (Unity builds them in the editor).
		public RuntimeAnimatorController(params AnimationClip[] clips) { animationClips = clips; }
		public AnimationClip[] animationClips { get; } = Array.Empty<AnimationClip>();
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) => name == m_Name || name == "Base Layer." + m_Name;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		string m_State;
		float m_StateStart;
		RuntimeAnimatorController m_Controller;

		public float speed { get; set; } = 1f;
		public bool isInitialized => m_Controller != null && isActiveAndEnabled;
		public int layerCount => m_Controller != null ? 1 : 0;
		public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; Rebind(); } }

		T Get<T>(string name) => m_Params.TryGetValue(name, out var v) && v is T t ? t : default;
		// A trigger reads back through GetBool until it is consumed (never here: no state machine runs).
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
			m_StateStart = Time.time - (clip != null && clip.length > 0 ? normalizedTime * clip.length : 0f);
		}

		AnimationClip Clip(string name) => m_Controller == null ? null : Array.Find(m_Controller.animationClips, c => c != null && c.name == name);

		// The state last played: its name, and how far it went since (in clip lengths) at this speed.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var clip = m_State == null ? null : Clip(m_State);
			float len = clip?.length ?? 0f;
			return new AnimatorStateInfo
			{
				m_Name = m_State,
				length = len,
				normalizedTime = len > 0 ? (Time.time - m_StateStart) * speed / len : 0f,
			};
		}

		// Back to the controller's defaults: no parameter set, no state played.
		public void Rebind() { m_Params.Clear(); m_State = null; }
		public void Update(float deltaTime) { }
		public void StopPlayback() { }
	}

	public sealed class AnimationState
	{
		internal float m_Start;
		internal bool m_Playing;
		internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
		public string name { get; }
		public AnimationClip clip { get; }
		public float length => clip.length;
		public float speed { get; set; } = 1f;
		public float time { get => m_Playing ? (Time.time - m_Start) * speed : 0f; set => m_Start = Time.time - (speed == 0 ? 0 : value / speed); }
		public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
		// A clip of unknown length (0: a blank placeholder) plays until stopped.
		internal bool playing => m_Playing && (length <= 0 || time < length);
	}

	public sealed class Animation : Behaviour, IEnumerable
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
			s.m_Start = Time.time;
			return true;
		}
		public void Stop() { foreach (var s in m_States) s.m_Playing = false; }
		public void Stop(string name) { var s = State(name, false); if (s != null) s.m_Playing = false; }
		public bool IsPlaying(string name) => State(name, false)?.playing ?? false;
		public bool isPlaying => m_States.Exists(s => s.playing);
		public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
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
