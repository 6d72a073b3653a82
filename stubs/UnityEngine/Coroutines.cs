// Stand-in for Unity's coroutines and yield instructions, and MonoBehaviour.Invoke scheduling.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		// A yield instruction the loop polls each frame until it reports done (AsyncOperation and the like).
		internal virtual bool KeepWaiting => false;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double m_until;
		public WaitForSecondsRealtime(float time) { waitTime = time; m_until = Time.s_unscaled + time; }
		public float waitTime { get; set; }
		public override bool keepWaiting => Time.s_unscaled < m_until - 1e-6;
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting => !m_predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting => m_predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		internal float m_progress;
		public bool isDone => m_done;
		public float progress => m_progress;
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// A handler added after Complete is never called here; Unity calls it at once when the
		/// operation is already done.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal override bool KeepWaiting => !m_done;
		internal void Complete() { m_done = true; m_progress = 1f; completed?.Invoke(this); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_method;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal Coroutines.Phase m_phase;
		internal int m_frame;
		internal double m_until;
		internal YieldInstruction m_waitOn;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();
		internal Coroutine() { }
		internal override bool KeepWaiting => !m_done;
	}

	static class Coroutines
	{
		internal enum Phase { Update, Fixed, EndOfFrame, Other }
		internal static readonly List<Coroutine> s_all = new List<Coroutine>();
		static Phase s_current = Phase.Update;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
			co.m_stack.Push(routine);
			s_all.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var co in s_all.ToArray())
				if (!co.m_done && ReferenceEquals(co.m_owner, owner) && match(co)) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			co.m_stack.Clear();
			s_all.Remove(co);
			var waiters = co.m_waiters.ToArray(); co.m_waiters.Clear();
			foreach (var w in waiters) if (!w.m_done) Advance(w);
		}

		// Runs the coroutine until its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				if (Object.IsNull(co.m_owner)) { Finish(co); return; }
				var top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_done) return;
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var cur = top.Current;
				co.m_waitOn = null;
				co.m_frame = Time.frameCount;
				switch (cur)
				{
					case IEnumerator e: co.m_stack.Push(e); continue;
					case Coroutine c:
						if (c.m_done) continue;
						c.m_waiters.Add(co); co.m_phase = Phase.Other; return;
					case WaitForSeconds w: co.m_phase = Phase.Update; co.m_until = Time.s_time + w.m_Seconds; return;
					case WaitForEndOfFrame _: co.m_phase = Phase.EndOfFrame; if (s_current != Phase.EndOfFrame) co.m_frame--; return;
					case WaitForFixedUpdate _: co.m_phase = Phase.Fixed; co.m_until = 0; return;
					case YieldInstruction y: co.m_phase = Phase.Update; co.m_until = 0; co.m_waitOn = y; return;
					default: co.m_phase = Phase.Update; co.m_until = 0; return;
				}
			}
		}

		internal static void Resume(Phase phase)
		{
			s_current = phase;
			foreach (var co in s_all.ToArray())
			{
				if (co.m_done || co.m_phase != phase || co.m_frame >= Time.frameCount) continue;
				if (phase == Phase.Update && (Time.s_time < co.m_until - 1e-5 || (co.m_waitOn != null && co.m_waitOn.KeepWaiting))) continue;
				Advance(co);
			}
			s_current = Phase.Update;
		}
	}

	static class Invokes
	{
		internal sealed class Entry { public MonoBehaviour owner; public string method; public double at; public float rate; }
		internal static readonly List<Entry> s_all = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string method, float delay, float rate)
		{
			if (Lifecycle.FindMethod(owner.GetType(), method, null) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
			s_all.Add(new Entry { owner = owner, method = method, at = Time.s_time + delay, rate = rate });
		}
		internal static void Cancel(MonoBehaviour owner, string method) => s_all.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => s_all.Exists(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));

		internal static void Run()
		{
			foreach (var e in s_all.ToArray())
			{
				if (!s_all.Contains(e) || Time.s_time < e.at - 1e-5) continue;
				if (Object.IsNull(e.owner)) { s_all.Remove(e); continue; }
				// A rate of zero or less runs the call once and drops the entry; Unity throws for
				// such a repeat rate.
				if (e.rate > 0) e.at += e.rate; else s_all.Remove(e);
				var m = Lifecycle.FindMethod(e.owner.GetType(), e.method, null);
				if (m != null) Lifecycle.Call(e.owner, m);
			}
		}
	}
}
