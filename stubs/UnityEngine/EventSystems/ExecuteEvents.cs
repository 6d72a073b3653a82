// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents: delivers an event to the handlers on an object or its nearest handling parent.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	internal static class ExecuteEvents
	{
		static bool Accepts(Component c) => !(c is Behaviour b) || b.isActiveAndEnabled;

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			if (go == null || !go.activeInHierarchy) return false;
			foreach (var c in go.GetComponents<T>())
				if (c is Component comp && Accepts(comp)) return true;
			return false;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (var t = root == null ? null : root.transform; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			return null;
		}

		// Calls the functor on every enabled handler of T on the object; true if there was one.
		public static bool Execute<T>(GameObject target, Action<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			var handlers = new List<T>();
			foreach (var c in target.GetComponents<T>())
				if (c is Component comp && Accepts(comp)) handlers.Add(c);
			foreach (var h in handlers)
			{
				try { functor(h); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> functor) where T : IEventSystemHandler
		{
			var go = GetEventHandler<T>(root);
			if (go != null) Execute(go, functor);
			return go;
		}
	}
}
