// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists (persistent calls and runtime listeners).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		class PersistentCall
		{
			public Object target;
			public string methodName;
			public object argument;
		}

		// Calls a scene's inspector wires; Instantiate copies them, pointing at the copies of their targets.
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		// Runtime listeners are not copied by Instantiate, as in Unity.
		[NonSerialized] List<Delegate> m_Calls;
		List<Delegate> m_Listeners => m_Calls ??= new List<Delegate>();

		// For the start program (Unity's editor does this): wires target's public method, called with argument if given, else with the event's argument if it takes one.
		public void AddPersistentListener(Object target, string methodName, object argument = null) =>
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

		protected void AddDelegate(Delegate d) { if (d != null) m_Listeners.Add(d); }
		// Like Unity, a listener is matched by target and method, so a new delegate of the same method removes it.
		protected void RemoveDelegate(Delegate d) { int i = m_Listeners.IndexOf(d); if (i >= 0) m_Listeners.RemoveAt(i); }
		public void RemoveAllListeners() => m_Listeners.Clear();

		// The persistent calls first, then the runtime listeners as they were when Invoke began.
		protected Delegate[] InvokePersistent(object[] args)
		{
			var runtime = m_Listeners.ToArray();
			foreach (var p in m_PersistentCalls.ToArray())
			{
				if (p.target == null) continue;
				var a = p.argument != null ? new[] { p.argument } : args;
				var m = Array.Find(p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public), mi => mi.Name == p.methodName && Fits(mi, a))
					?? Array.Find(p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public), mi => mi.Name == p.methodName && mi.GetParameters().Length == 0);
				if (m == null) { Debug.LogError("Persistent call " + p.methodName + " not found on " + p.target); continue; }
				try { m.Invoke(p.target, m.GetParameters().Length == 0 ? null : a); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
			return runtime;
		}

		static bool Fits(MethodInfo m, object[] args)
		{
			var ps = m.GetParameters();
			if (ps.Length != args.Length || ps.Length == 0) return false;
			for (int i = 0; i < ps.Length; i++)
				if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
			return true;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => AddDelegate(call);
		public void RemoveListener(UnityAction call) => RemoveDelegate(call);
		public void Invoke() { foreach (UnityAction a in InvokePersistent(Array.Empty<object>())) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => AddDelegate(call);
		public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in InvokePersistent(new object[] { arg0 })) a(arg0); }
	}
}
