// Stand-in for Unity's JsonUtility: JSON over the public and [SerializeField] fields, as Unity's serializer sees them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object o = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
			using (var doc = JsonDocument.Parse(json)) ReadObject(doc.RootElement, o);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			using (var doc = JsonDocument.Parse(json)) ReadObject(doc.RootElement, objectToOverwrite);
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			var list = new List<FieldInfo>();
			for (; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var own = new List<FieldInfo>();
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) own.Add(f);
				list.InsertRange(0, own);
			}
			return list;
		}

		static void WriteObject(Utf8JsonWriter w, object o, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Fields(o.GetType()))
			{
				var v = f.GetValue(o);
				// Like Unity, nested classes stop at a depth limit of 10.
				if (!Writable(f.FieldType) || depth >= 10 && IsNested(f.FieldType)) continue;
				w.WritePropertyName(f.Name);
				WriteValue(w, v, f.FieldType, depth);
			}
			w.WriteEndObject();
		}
		/// <summary>
		/// No check for [Serializable] is made, so a nested plain class is written and read here
		/// even without that attribute, unlike Unity, which serializes a nested custom class only
		/// when it is marked [Serializable].
		/// </summary>
		static bool Writable(Type t) => !(t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object) || t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>) && !t.IsValueType && !t.Assembly.Equals(typeof(Object).Assembly) || typeof(IDictionary).IsAssignableFrom(t));
		static bool IsNested(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t);
		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t == typeof(float)) { w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t.IsPrimitive) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
			if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", Object.IsNull((Object)v) ? 0 : ((Object)v).GetInstanceID()); w.WriteEndObject(); return; }
			// Element types are not restricted, so an array of arrays or a list of lists is
			// written and read here recursively, unlike Unity, which does not serialize nested
			// collections.
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var e in (IList)v) WriteValue(w, e, et, depth + 1);
				w.WriteEndArray();
				return;
			}
			if (v == null) v = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
			WriteObject(w, v, depth + 1);
		}

		static void ReadObject(JsonElement e, object o)
		{
			if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON parse error: The document root must be an object.");
			foreach (var f in Fields(o.GetType()))
			{
				if (!e.TryGetProperty(f.Name, out var p)) continue;
				var cur = f.GetValue(o);
				if (TryRead(p, f.FieldType, cur, out var v)) f.SetValue(o, v);
			}
		}
		static bool TryRead(JsonElement p, Type t, object cur, out object v)
		{
			v = null;
			try
			{
				if (t == typeof(string)) { if (p.ValueKind != JsonValueKind.String) return false; v = p.GetString(); return true; }
				if (t == typeof(bool)) { if (p.ValueKind != JsonValueKind.True && p.ValueKind != JsonValueKind.False) return false; v = p.GetBoolean(); return true; }
				if (t.IsEnum) { if (p.ValueKind != JsonValueKind.Number) return false; v = Enum.ToObject(t, p.GetInt64()); return true; }
				if (t.IsPrimitive) { if (p.ValueKind != JsonValueKind.Number) return false; v = Convert.ChangeType(p.GetDouble(), t, CultureInfo.InvariantCulture); if (t != typeof(float) && t != typeof(double)) v = Convert.ChangeType(p.GetInt64(), t); return true; }
				if (typeof(Object).IsAssignableFrom(t)) return false;
				if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					if (p.ValueKind != JsonValueKind.Array) return false;
					var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					var items = new List<object>();
					foreach (var x in p.EnumerateArray())
						items.Add(TryRead(x, et, null, out var ev) ? ev : et.IsValueType ? Activator.CreateInstance(et) : null);
					if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); v = a; }
					else { var l = (IList)Activator.CreateInstance(t); foreach (var x in items) l.Add(x); v = l; }
					return true;
				}
				if (!Writable(t) || p.ValueKind != JsonValueKind.Object) return false;
				var o = cur ?? (t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true));
				ReadObject(p, o);
				v = o;
				return true;
			}
			catch (FormatException) { return false; }
			catch (InvalidOperationException) { return false; }
		}
	}
}
