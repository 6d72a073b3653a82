// Stand-in for Unity's Resources: assets and prefabs the start registers by path; unregistered art comes back blank.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<(string, Type), Object> s_blanks = new Dictionary<(string, Type), Object>();
		static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

		// A GameObject registered here becomes a prefab: taken out of any scene, it gets no frame calls.
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go)
			{
				if ((object)go.transform.parent != null) go.transform.SetParent(null, false);
				SceneData.MoveRoot(go, null);
			}
			s_assets[Norm(path)] = asset;
		}
		internal static bool IsAsset(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.m_go;
			if ((object)go != null) { if (go.m_scene != null) return false; o = go.m_transform.root.m_go; }
			return s_assets.ContainsValue(o) || s_blanks.ContainsValue(o);
		}
		internal static void ResetAll() { s_assets.Clear(); s_blanks.Clear(); }

		static Object Match(Object a, Type type)
		{
			if (Object.IsNull(a)) return null;
			if (type.IsInstanceOfType(a)) return a;
			if (a is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
			return null;
		}
		static bool IsArt(Type t) => !t.IsAbstract && t != typeof(Object) && t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t) && typeof(Object).IsAssignableFrom(t);

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			if (s_assets.TryGetValue(path, out var a)) return Match(a, systemTypeInstance);
			if (!IsArt(systemTypeInstance)) return null;
			// For art types, an unregistered path gives a blank object of that type, made once and
			// kept per path and type, where Unity gives null.
			if (!s_blanks.TryGetValue((path.ToLowerInvariant(), systemTypeInstance), out var b))
			{
				try { b = (Object)Activator.CreateInstance(systemTypeInstance, true); b.m_name = path.Substring(path.LastIndexOf('/') + 1); }
				catch (MissingMethodException) { return null; }
				s_blanks[(path.ToLowerInvariant(), systemTypeInstance)] = b;
			}
			return b;
		}
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			return s_assets.Where(kv => path.Length == 0 || string.Equals(kv.Key, path, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
				.OrderBy(kv => kv.Key, StringComparer.OrdinalIgnoreCase)
				.Select(kv => Match(kv.Value, systemTypeInstance)).Where(o => (object)o != null).ToArray();
		}
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
		/// <summary>
		/// Empty in this stub: Unity frees the asset's memory here.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
