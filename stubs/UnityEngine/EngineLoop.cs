// Stand-in for Unity's player loop: the frame loop (EngineLoop), the script lifecycle (Lifecycle) and Time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Entry points for the start program and tests.
	public static class EngineLoop
	{
		internal static bool s_inFrame;
		static double s_fixedAcc;
		static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		static readonly List<Object> s_destroyNow = new List<Object>();
		static readonly List<KeyValuePair<double, Object>> s_destroyLater = new List<KeyValuePair<double, Object>>();
		internal static event Action ResetHooks;

		// Fresh state: no objects, no scenes, no registered resources, time 0.
		public static void Reset()
		{
			foreach (var c in Lifecycle.s_all) { c.m_destroyed = true; if ((object)c.m_go != null) c.m_go.m_destroyed = true; }
			Lifecycle.s_all.Clear();
			Coroutines.s_all.Clear(); Invokes.s_all.Clear();
			s_destroyNow.Clear(); s_destroyLater.Clear();
			while (s_posted.TryDequeue(out _)) { }
			s_fixedAcc = 0; s_inFrame = false;
			SceneData.ResetAll();
			Resources.ResetAll();
			Placeholders.s_leaveNull.Clear();
			Time.ResetAll();
			Input.ResetAll();
			PlayerPrefs.Load();
			Application.s_quitRequested = false;
			ResetHooks?.Invoke();
		}

		public static void RegisterScene(string name, Action build) => SceneData.Register(name, build);

		// The project's Script Execution Order (set before the scenes load): scripts of a lower order get their messages first (default 0).
		public static void SetExecutionOrder(Type script, int order) => Lifecycle.s_executionOrder[script] = order;

		// Inside a scene build: keeps this serialized field of a component null (no placeholder).
		public static void LeaveNull(Object component, string field) => Placeholders.s_leaveNull.Add((component, field));

		// True once Application.Quit was called.
		public static bool QuitRequested => Application.s_quitRequested;

		/// <summary>
		/// Game time here advances only through Step, in whole frames of 1/60 s, not by real time
		/// as in Unity. 1 second gives 60 frames. The 1e-4 keeps 0.1f times 60, which comes out
		/// slightly above 6, from becoming 7 frames.
		/// </summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
			for (int i = 0; i < n; i++) Step();
		}

		// One frame of 1/60 s of game time.
		public static void Step()
		{
			if (s_inFrame) throw new InvalidOperationException("EngineLoop.Step called from inside a frame");
			s_inFrame = true;
			try
			{
				Time.BeginFrame();
				while (s_posted.TryDequeue(out var a)) Lifecycle.Guard(a);
				s_fixedAcc += Time.deltaTime;
				while (s_fixedAcc >= Time.fixedDeltaTime - 1e-6)
				{
					s_fixedAcc -= Time.fixedDeltaTime;
					Time.BeginFixed();
					Lifecycle.StartPass();
					Lifecycle.Phase("FixedUpdate");
					Lifecycle.Guard(() => Physics2D.Simulate(Time.fixedDeltaTime));
					Coroutines.Resume(Coroutines.Phase.Fixed);
					Time.EndFixed();
				}
				Lifecycle.StartPass();
				Lifecycle.Phase("Update");
				Invokes.Run();
				Coroutines.Resume(Coroutines.Phase.Update);
				Lifecycle.Phase("LateUpdate");
				ProcessDestroys();
				Coroutines.Resume(Coroutines.Phase.EndOfFrame);
				ProcessDestroys();
				SceneData.FrameEnd();
				Input.EndFrame();
				Lifecycle.Compact();
			}
			finally { s_inFrame = false; }
		}

		// Runs an action at the start of the next frame, on the loop (callbacks of background work).
		internal static void Post(Action a) => s_posted.Enqueue(a);

		// Work under way off the frame loop (a stand-in's HTTP request, upload or sign-in) whose result will be posted.
		public static int PendingWork => s_pending;
		internal static int s_pending;

		internal static void ScheduleDestroy(Object o, float t)
		{
			if (t <= 0) { if (!s_destroyNow.Contains(o)) s_destroyNow.Add(o); }
			else s_destroyLater.Add(new KeyValuePair<double, Object>(Time.s_time + t, o));
		}

		static void ProcessDestroys()
		{
			for (int i = s_destroyLater.Count - 1; i >= 0; i--)
				if (s_destroyLater[i].Key <= Time.s_time + 1e-6) { s_destroyNow.Add(s_destroyLater[i].Value); s_destroyLater.RemoveAt(i); }
			while (s_destroyNow.Count > 0)
			{
				var list = s_destroyNow.ToArray(); s_destroyNow.Clear();
				foreach (var o in list) if (!Object.IsNull(o)) Lifecycle.DestroyNow(o);
			}
		}
	}

	// Script lifecycle: messages found by reflection at any access level, as Unity does.
	static class Lifecycle
	{
		// Every component, in the project's execution order, then in creation order.
		internal static readonly List<Component> s_all = new List<Component>();
		internal static readonly Dictionary<Type, int> s_executionOrder = new Dictionary<Type, int>();
		static int Order(Component c) => s_executionOrder.GetValueOrDefault(c.GetType());
		static long s_order;
		static readonly Dictionary<(Type, string, Type), MethodInfo> s_methods = new Dictionary<(Type, string, Type), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// A method by name with no parameter, or one taking the value; (Type, name, null) finds only parameterless ones.
		internal static MethodInfo FindMethod(Type type, string name, object value) => FindMethod(type, name, value == null ? typeof(void) : value.GetType(), value == null);
		static MethodInfo FindMethod(Type type, string name, Type argType, bool noArg)
		{
			var key = (type, name, noArg ? null : argType);
			if (s_methods.TryGetValue(key, out var m)) return m;
			MethodInfo zero = null, one = null;
			for (var t = type; t != null && t != typeof(Component) && zero == null && one == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(Flags))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					var ps = mi.GetParameters();
					if (ps.Length == 0) zero ??= mi;
					else if (ps.Length == 1 && (noArg ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsAssignableFrom(argType))) one ??= mi;
				}
			m = noArg ? zero ?? one : one ?? zero;
			s_methods[key] = m;
			return m;
		}
		internal static MethodInfo Message(Type type, string name) => FindMethod(type, name, typeof(void), true) is MethodInfo m && m.GetParameters().Length == 0 ? m : null;

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}
		internal static object Call(object target, MethodInfo m, object arg = null)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}
		static void CallMessage(Component c, string name)
		{
			var m = Message(c.GetType(), name);
			if (m == null) return;
			var r = Call(c, m);
			if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_destroyed) Coroutines.Start(mb, e, null);
		}

		// Sends a message to every component of the object (enabled or not); true if some component had the method.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool found = false;
			foreach (var c in go.m_components.ToArray())
			{
				if (c.m_destroyed || c is Transform) continue;
				var m = FindMethod(c.GetType(), name, value);
				if (m == null) continue;
				found = true;
				var r = Call(c, m, value);
				if (r is IEnumerator e && c is MonoBehaviour mb) Coroutines.Start(mb, e, null);
			}
			return found;
		}

		internal static bool IsLive(GameObject go) => go.m_scene != null && !go.m_scene.building && !go.m_destroyed && go.activeInHierarchy;
		static bool IsEnabled(Component c) => !(c is Behaviour b) || b.m_enabled;

		internal static Component AddComponent(GameObject go, Type type, bool callbacks)
		{
			if (Object.IsNull(go)) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (type == typeof(Transform)) return go.m_transform;
			if (type == typeof(RectTransform)) return go.m_transform as RectTransform ?? ToRect(go);
			if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent with an invalid type: " + type); return null; }
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && (object)go.GetComponent(type) != null) { Debug.LogError("Can't add component '" + type.Name + "' because one of that type is already on the object."); return null; }
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && !t.IsAbstract && (object)go.GetComponent(t) == null) AddComponent(go, t, callbacks);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			Serializer.InitNulls(c);
			if (callbacks && IsLive(go)) Activate(c);
			return c;
		}
		internal static void Attach(GameObject go, Component c)
		{
			c.m_go = go; c.m_order = ++s_order;
			go.m_components.Add(c);
			s_all.Insert(s_all.FindLastIndex(o => Order(o) <= Order(c)) + 1, c);
		}
		static RectTransform ToRect(GameObject go)
		{
			var old = go.m_transform;
			var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
			rt.m_go = go; rt.m_order = old.m_order;
			rt.m_parent = old.m_parent; rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
			rt.m_children.AddRange(old.m_children);
			foreach (var ch in rt.m_children) ch.m_parent = rt;
			if ((object)old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
			go.m_components[go.m_components.IndexOf(old)] = rt;
			go.m_transform = rt;
			old.m_destroyed = true;
			s_all.Add(rt);
			return rt;
		}

		// Awake once, then OnEnable if enabled; the object must be live and active.
		internal static void Activate(Component c)
		{
			if (c.m_destroyed || !IsLive(c.m_go)) return;
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				CallMessage(c, "Awake");
				if (c.m_destroyed || !IsLive(c.m_go)) return;
			}
			if (!c.m_enableCalled && IsEnabled(c))
			{
				c.m_enableCalled = true;
				CallMessage(c, "OnEnable");
			}
		}
		static void Deactivate(Component c)
		{
			if (c.m_enableCalled) { c.m_enableCalled = false; CallMessage(c, "OnDisable"); }
		}

		// before: whether the object was live (in a built scene and active in the hierarchy) before the change.
		internal static void ActiveChanged(GameObject go, bool before)
		{
			bool after = IsLive(go);
			if (before == after) return;
			if (after)
			{
				foreach (var g in go.SelfAndDescendants(false).ToArray())
					foreach (var c in g.m_components.ToArray()) Activate(c);
			}
			else
			{
				foreach (var g in go.SelfAndDescendants(true).ToArray())
					foreach (var c in g.m_components.ToArray())
					{
						Deactivate(c);
						if (c is MonoBehaviour mb) Coroutines.Stop(mb, _ => true);
					}
			}
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_destroyed || (object)b.m_go == null || !IsLive(b.m_go)) return;
			if (b.m_enabled) Activate(b); else Deactivate(b);
		}
		internal static void ParentChanged(Transform t)
		{
			foreach (var c in t.m_go.m_components.ToArray())
				if (!c.m_destroyed && Message(c.GetType(), "OnTransformParentChanged") is MethodInfo m) Call(c, m);
		}

		// Called when a built scene comes alive: Awake/OnEnable of its objects, in creation order.
		internal static void ActivateScene(SceneData s)
		{
			foreach (var c in s_all.Where(c => (object)c.m_go != null && c.m_go.m_scene == s).ToArray()) Activate(c);
		}

		internal static void StartPass()
		{
			foreach (var c in s_all.ToArray())
			{
				if (c.m_started || !c.m_enableCalled || c.m_destroyed || !IsLive(c.m_go)) continue;
				c.m_started = true;
				CallMessage(c, "Start");
			}
		}
		internal static void Phase(string message)
		{
			foreach (var c in s_all.ToArray())
			{
				if (!c.m_started || !c.m_enableCalled || c.m_destroyed || !IsLive(c.m_go)) continue;
				var m = Message(c.GetType(), message);
				if (m != null) Call(c, m);
			}
		}
		internal static void Compact() => s_all.RemoveAll(c => c.m_destroyed);

		internal static void DestroyNow(Object o)
		{
			if (o is GameObject go) DestroyObject(go);
			else if (o is Component c)
			{
				if (c is Transform) return;
				DestroyComponent(c);
			}
			else o.m_destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			Deactivate(c);
			if (c.m_awoken) CallMessage(c, "OnDestroy");
			c.m_destroyed = true;
			c.m_go.m_components.Remove(c);
			if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); Invokes.Cancel(mb, null); }
		}
		static void DestroyObject(GameObject go)
		{
			if (go.m_destroyed) return;
			var all = go.SelfAndDescendants(true).ToArray();
			foreach (var g in all) foreach (var c in g.m_components.ToArray()) Deactivate(c);
			foreach (var g in all)
				foreach (var c in g.m_components.ToArray())
				{
					if (c.m_awoken && !c.m_destroyed) CallMessage(c, "OnDestroy");
					c.m_destroyed = true;
					if (c is MonoBehaviour mb) { Coroutines.Stop(mb, _ => true); Invokes.Cancel(mb, null); }
				}
			foreach (var g in all) g.m_destroyed = true;
			var t = go.m_transform;
			if ((object)t.m_parent != null) t.m_parent.m_children.Remove(t);
			else go.m_scene?.roots.Remove(go);
		}
	}

	public static class Time
	{
		internal static double s_time, s_unscaled, s_fixedTime;
		static bool s_inFixed;
		const float Frame = 1f / 60f;
		public static float timeScale { get; set; } = 1f;
		// As in Unity, the fixed step is never set below 0.0001 s (a paused game's 0 would never end a frame).
		static float s_fixedDelta = 0.02f;
		public static float fixedDeltaTime { get => s_fixedDelta; set => s_fixedDelta = Math.Max(value, 0.0001f); }
		/// <summary>
		/// Only stored here: neither the frame nor the fixed-step loop reads it. Unity caps a
		/// frame's deltaTime with it. At timeScale 100, a frame of about 1.67 s runs about 83 fixed
		/// steps here.
		/// </summary>
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		/// <summary>
		/// Outside a fixed step, each frame lasts exactly 1/60 s times timeScale here, where Unity
		/// measures the real time between frames. At timeScale 0.5 a frame is 1/120 s.
		/// </summary>
		public static float deltaTime => s_inFixed ? fixedDeltaTime : Frame * timeScale;
		/// <summary>
		/// Equal to deltaTime in this stub; Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;
		/// <summary>
		/// Always 1/60 s here, unlike Unity's measured time between frames.
		/// </summary>
		public static float unscaledDeltaTime => Frame;
		public static float fixedUnscaledDeltaTime => fixedDeltaTime;
		public static float time => (float)(s_inFixed ? s_fixedTime : s_time);
		public static float timeSinceLevelLoad => (float)(s_time - SceneData.s_loadTime);
		public static float fixedTime => (float)s_fixedTime;
		public static float unscaledTime => (float)s_unscaled;
		/// <summary>
		/// Unscaled game time here, advancing 1/60 s per Step, not the real clock time since
		/// startup that Unity reports.
		/// </summary>
		public static float realtimeSinceStartup => (float)s_unscaled;
		public static int frameCount { get; private set; }
		public static bool inFixedTimeStep => s_inFixed;

		internal static void BeginFrame()
		{
			frameCount++;
			s_time += Frame * timeScale;
			s_unscaled += Frame;
		}
		internal static void BeginFixed() { s_inFixed = true; s_fixedTime += fixedDeltaTime; }
		internal static void EndFixed() => s_inFixed = false;
		internal static void ResetAll()
		{
			s_time = s_unscaled = s_fixedTime = 0; s_inFixed = false; frameCount = 0;
			timeScale = 1f; fixedDeltaTime = 0.02f;
		}
	}

	public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }

	public static partial class Physics2D
	{
		internal static void Simulate(float dt) => SimulateStep(dt);
		static partial void SimulateStep(float dt);
	}
}
