// Stand-in for Unity's UnityEngine.Object: names, Unity-null, Instantiate, Destroy and object search.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		internal string m_name = "";

		public string name
		{
			get => this is Component c && (object)c.m_go != null ? c.m_go.m_name : m_name;
			set { if (this is Component c && (object)c.m_go != null) c.m_go.m_name = value; else m_name = value; }
		}
		public HideFlags hideFlags { get; set; }
		/// <summary>
		/// IDs here come from one counter that starts at 1 and counts up, so every object in this
		/// stub gets a positive ID, while Unity gives objects created at runtime negative IDs.
		/// </summary>
		public int GetInstanceID() => m_id;

		internal static bool IsNull(Object o) => (object)o == null || o.m_destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => m_id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.m_id = ++s_nextId; return o; }

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (Resources.IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			EngineLoop.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (!allowDestroyingAssets && Resources.IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
			Lifecycle.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			if ((object)go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			SceneManagement.SceneData.MoveRoot(go, SceneManagement.SceneData.DontDestroy);
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Find(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type) => Find(type).ToArray();
		static IEnumerable<Object> Find(Type type)
		{
			foreach (var go in SceneManagement.SceneData.AllLoadedObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) yield return go;
				foreach (var c in go.m_components.ToArray())
					if (type.IsInstanceOfType(c) && !IsNull(c)) yield return c;
			}
		}
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum Space { World = 0, Self = 1 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
