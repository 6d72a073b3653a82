// Stand-in for Unity's serialization as Instantiate and scene loading use it: field copies, auto-created fields, placeholders.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Serializer
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_allFields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngine(Type t) => t.Assembly == s_engine;
		static bool IsBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object) || t == typeof(ValueType);

		// Fields Unity would serialize on a game type: public or [SerializeField], not static, readonly or [NonSerialized].
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (s_serialized.TryGetValue(type, out var r)) return r;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && !IsBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(Flags))
					if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
						&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, 0))
						list.Add(f);
			return s_serialized[type] = list.ToArray();
		}
		// Every instance field below the engine base classes, except [NonSerialized] ones (engine components keep their whole state).
		static FieldInfo[] AllFields(Type type)
		{
			if (s_allFields.TryGetValue(type, out var r)) return r;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && !IsBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(Flags))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
			return s_allFields[type] = list.ToArray();
		}
		static FieldInfo[] FieldsOf(Type t) => IsEngine(t) ? AllFields(t) : SerializedFields(t);

		static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), 1);
			if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], 1);
			// [SerializeReference] is not checked anywhere in this stub, so an interface or
			// abstract field is never copied by Instantiate. Unity copies such a field by
			// reference when it carries that attribute.
			if (t.IsArray || t.IsGenericType && !IsEngine(t) || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (IsEngine(t)) return true;
			return t.Attributes.HasFlag(TypeAttributes.Serializable) && t.Assembly != typeof(object).Assembly && (t.IsValueType || t.IsClass);
		}
		static bool IsPlainClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// Like Unity, null serialized strings, arrays, lists and [Serializable] class fields of a new game component get values.
		internal static void InitNulls(object o, int depth = 0)
		{
			if (o == null || depth > 7 || IsEngine(o.GetType())) return;
			foreach (var f in SerializedFields(o.GetType()))
			{
				var t = f.FieldType; var v = f.GetValue(o);
				if (v == null)
				{
					if (t == typeof(string)) f.SetValue(o, "");
					else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, New(t));
					else if (IsPlainClass(t) && !IsEngine(t)) { v = New(t); f.SetValue(o, v); InitNulls(v, depth + 1); }
					else if (IsPlainClass(t) && IsEngine(t)) f.SetValue(o, New(t));
				}
				else if (IsPlainClass(t) && !IsEngine(t)) InitNulls(v, depth + 1);
			}
		}

		// Copies the state of src into dst (same type), mapping references through map.
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in FieldsOf(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), map, IsEngine(src.GetType())));
		}
		internal static object Copy(object v, Dictionary<object, object> map, bool engine)
		{
			if (v == null) return null;
			if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type) return v;
			// Through the map, a class instance, array or list reached from two fields is copied
			// once, and both copied fields share it. Unity's serializer treats plain serializable
			// classes, arrays and lists as values, so after Instantiate each field holds its own
			// copy.
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, engine), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (var e in (IList)v) nl.Add(Copy(e, map, engine));
				return nl;
			}
			if (v is IDictionary d && engine)
			{
				var nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in d) nd[e.Key] = Copy(e.Value, map, engine);
				return nd;
			}
			if (IsEngine(t) || !t.Assembly.FullName.StartsWith("System") && !t.Assembly.FullName.StartsWith("mscorlib") && (engine || t.Attributes.HasFlag(TypeAttributes.Serializable)))
			{
				if (t.IsValueType && IsEngine(t)) return v;
				var n = t.IsValueType ? Activator.CreateInstance(t) : New(t);
				if (!t.IsValueType) map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}
	}
}

namespace UnityEngine
{
	// Object.Instantiate: clones a hierarchy with its components and their field values.
	static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (!(original is GameObject) && !(original is Component))
			{
				var copy = original.ShallowCopy();
				copy.m_destroyed = false;
				map[original] = copy;
				Serializer.CopyFields(original, copy, map);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			var srcRoot = original as GameObject ?? ((Component)original).m_go;
			var srcObjects = srcRoot.SelfAndDescendants(true).ToList();
			var made = new List<(Component src, Component dst)>();
			foreach (var g in srcObjects)
			{
				var n = new GameObject(g.m_name, g.m_transform is RectTransform ? new[] { typeof(RectTransform) } : null);
				map[g] = n; map[g.m_transform] = n.m_transform;
				n.m_activeSelf = g.m_activeSelf; n.tag = g.tag; n.layer = g.layer;
				var st = g.m_transform; var dt = n.m_transform;
				dt.m_pos = st.m_pos; dt.m_localRotation = st.m_localRotation; dt.m_localScale = st.m_localScale;
				if (st is RectTransform sr && dt is RectTransform dr) { dr.m_anchorMin = sr.m_anchorMin; dr.m_anchorMax = sr.m_anchorMax; dr.m_sizeDelta = sr.m_sizeDelta; dr.m_pivot = sr.m_pivot; dr.m_anchored = sr.m_anchored; }
				if (!ReferenceEquals(g, srcRoot)) { var p = (Transform)map[st.m_parent]; p.m_children.Add(dt); dt.m_parent = p; n.m_scene?.roots.Remove(n); n.m_scene = p.m_go.m_scene; }
				foreach (var c in g.m_components)
				{
					if (c is Transform || c.m_destroyed) continue;
					var nc = (Component)Activator.CreateInstance(c.GetType(), true);
					map[c] = nc;
					Lifecycle.Attach(n, nc);
					made.Add((c, nc));
				}
			}
			foreach (var (src, c) in made)
			{
				Serializer.CopyFields(src, c, map);
				if (c is Behaviour b) b.m_enabled = ((Behaviour)src).m_enabled;
				Serializer.InitNulls(c);
			}
			var root = (GameObject)map[srcRoot];
			root.m_name = srcRoot.m_name + "(Clone)";
			var rt = root.m_transform;
			if (pos.HasValue) { rt.m_localPosition = pos.Value; rt.m_localRotation = rot.Value; }
			else if (!worldStays || (object)parent == null) { }
			else { rt.m_localPosition = srcRoot.m_transform.position; rt.m_localRotation = srcRoot.m_transform.rotation; rt.m_localScale = srcRoot.m_transform.lossyScale; }
			if ((object)parent == null && !pos.HasValue && (object)srcRoot.m_transform.m_parent != null)
			{ rt.m_localPosition = srcRoot.m_transform.position; rt.m_localRotation = srcRoot.m_transform.rotation; rt.m_localScale = srcRoot.m_transform.lossyScale; }
			if ((object)parent != null)
			{
				Vector3 wp = rt.m_localPosition; Quaternion wr = rt.m_localRotation; Vector3 ws = rt.m_localScale;
				root.m_scene?.roots.Remove(root);
				rt.m_parent = parent; parent.m_children.Add(rt);
				SetSceneTree(root, parent.m_go.m_scene);
				if (pos.HasValue || worldStays)
				{
					rt.m_localPosition = parent.InverseTransformPoint(wp);
					rt.m_localRotation = Quaternion.Inverse(parent.rotation) * wr;
					if (!pos.HasValue) { var ps = parent.lossyScale; rt.m_localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z); }
				}
			}
			if (Lifecycle.IsLive(root))
				foreach (var g in root.SelfAndDescendants(false).ToArray())
					foreach (var c in g.m_components.ToArray()) Lifecycle.Activate(c);
			return original is GameObject ? root : (Object)map[original];
		}
		static void SetSceneTree(GameObject go, SceneManagement.SceneData s)
		{
			go.m_scene = s;
			foreach (var c in go.m_transform.m_children) SetSceneTree(c.m_go, s);
		}
	}
}
