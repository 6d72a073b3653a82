// Stand-in for Unity's ScriptableObject (data assets) and the small engine enums the core owns (ForceMode2D).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.InitNulls(so);
			foreach (var m in new[] { "Awake", "OnEnable" })
				if (Lifecycle.Message(type, m) is System.Reflection.MethodInfo mi) Lifecycle.Call(so, mi);
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (var t in a.GetTypes())
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			return null;
		}
	}

	public enum ForceMode2D { Force = 0, Impulse = 1 }
}
