// Stand-in for the content of a scene's inspector: blank objects and assets for the references a scene build leaves unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	static class Placeholders
	{
		const int MaxDepth = 2;
		internal static readonly HashSet<(Object, string)> s_leaveNull = new HashSet<(Object, string)>();
		static readonly HashSet<GameObject> s_made = new HashSet<GameObject>();

		// After a scene's build: every serialized reference of its game scripts that the inspector shows and that is still null gets a blank of its type.
		internal static void Fill(SceneData scene)
		{
			foreach (var c in Lifecycle.s_all.ToArray())
				if ((object)c.m_go != null && c.m_go.m_scene == scene && !c.m_destroyed && !Serializer.IsEngine(c.GetType())) FillObject(c, c, 0, 0);
			s_leaveNull.Clear(); s_made.Clear();
		}

		static void FillObject(Component owner, object o, int depth, int nest)
		{
			if (nest > 5) return;
			foreach (var f in Serializer.SerializedFields(o.GetType()).Where(f => !f.IsDefined(typeof(HideInInspector), false)))
			{
				var t = f.FieldType; var v = f.GetValue(o);
				if (typeof(Object).IsAssignableFrom(t))
				{
					if (!Object.IsNull((Object)v) || o is Object uo && s_leaveNull.Contains((uo, f.Name))) continue;
					var made = Make(owner, t, f.Name);
					if (made == null) continue;
					f.SetValue(o, made);
					if (depth + 1 <= MaxDepth)
					{
						var mc = made as Component;
						if ((object)mc != null && !Serializer.IsEngine(mc.GetType())) FillObject(mc, mc, depth + 1, 0);
					}
				}
				else if (v is IList list) { foreach (var e in list) if (IsPlain(e)) FillObject(owner, e, depth, nest + 1); }
				else if (IsPlain(v)) FillObject(owner, v, depth, nest + 1);
			}
		}

		static bool IsPlain(object e) => e != null && !(e is Object) && !e.GetType().IsValueType && !(e is string) && !Serializer.IsEngine(e.GetType());

		static Object Make(Component owner, Type t, string name)
		{
			if (t.IsAbstract || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			// A game script the loaded scenes hold once is what the reference would point at.
			if (typeof(Component).IsAssignableFrom(t) && !Serializer.IsEngine(t))
			{
				var found = SceneData.AllLoadedObjects().Where(g => !s_made.Contains(g)).SelectMany(g => g.m_components).Where(c => t.IsInstanceOfType(c) && !c.m_destroyed).Take(2).ToList();
				if (found.Count == 1) return found[0];
			}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var go = owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
				go.transform.SetParent(owner.transform, false);
				s_made.Add(go);
				if (t == typeof(GameObject)) return go;
				if (t == typeof(Transform)) return go.transform;
				var c = Lifecycle.AddComponent(go, t, false);
				// A blank graphic has no place on the screen: it takes no pointer hits.
				if (c is UI.Graphic g) g.raycastTarget = false;
				return c;
			}
			try { var a = (Object)Activator.CreateInstance(t, true); a.m_name = name; return a; }
			catch (Exception) { return null; }
		}
	}
}
