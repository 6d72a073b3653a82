// Stand-in for Unity's GameObject: components, activation, tags, layers and search by name or tag.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform m_transform;
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal SceneData m_scene;
		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			m_name = name ?? "";
			bool rect = components != null && components.Contains(typeof(RectTransform));
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_go = this;
			m_components.Add(m_transform);
			SceneData.AddNewRoot(this);
			if (components != null)
				foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public GameObject gameObject => this;
		public Transform transform => m_transform;
		public Scene scene => new Scene(m_scene);
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy { get { for (var t = m_transform; (object)t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false; return true; } }
		public bool isStatic { get; set; }
		public int layer { get => m_layer; set { if (value < 0 || value > 31) Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); else m_layer = value; } }
		public string tag
		{
			get => m_tag;
			set { if (!Tags.IsDefined(value)) throw new UnityException("Tag: " + value + " is not defined."); m_tag = value; }
		}
		public bool CompareTag(string tag)
		{
			if (!Tags.IsDefined(tag)) Debug.LogError("Tag: " + tag + " is not defined.");
			return m_tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool before = Lifecycle.IsLive(this);
			m_activeSelf = value;
			Lifecycle.ActiveChanged(this, before);
		}
		[Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => Lifecycle.AddComponent(this, type, true);

		public T GetComponent<T>() { foreach (var c in m_components) if (c is T t && !c.m_destroyed) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c; return null; }
		public Component GetComponent(string type) { foreach (var c in m_components) if (c.GetType().Name == type && !c.m_destroyed) return c; return null; }
		public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) => m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray();

		// selfAlways: the object is searched even when inactive in the hierarchy, then the children active themselves (GetComponentInChildren, as in Unity).
		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive, bool selfAlways = false)
		{
			if (!includeInactive && !selfAlways && !activeInHierarchy) yield break;
			yield return this;
			foreach (var ch in m_transform.m_children.ToArray())
				if (includeInactive || ch.m_go.m_activeSelf)
					foreach (var g in ch.m_go.SelfAndDescendants(includeInactive, selfAlways)) yield return g;
		}
		IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
		{
			for (var t = m_transform; (object)t != null; t = t.m_parent)
				if (includeInactive || t.m_go.activeInHierarchy) yield return t.m_go;
		}
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { foreach (var g in SelfAndDescendants(includeInactive, true)) { var c = g.GetComponent<T>(); if (c != null) return c; } return default; }
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) { foreach (var g in SelfAndDescendants(includeInactive, true)) { var c = g.GetComponent(type); if ((object)c != null) return c; } return null; }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) { foreach (var g in SelfAndAncestors(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; } return default; }
		public Component GetComponentInParent(Type type) { foreach (var g in SelfAndAncestors(false)) { var c = g.GetComponent(type); if ((object)c != null) return c; } return null; }
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => SelfAndAncestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Lifecycle.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in SelfAndAncestors(true).ToArray()) any |= Lifecycle.Send(g, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var g in SelfAndDescendants(false).ToArray()) any |= Lifecycle.Send(g, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Active objects only; "a/b" walks down from an object named a, "/a/b" from a root named a.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in SceneData.AllLoadedObjects())
			{
				if (!go.activeInHierarchy || go.m_name != parts[parts.Length - 1]) continue;
				var t = go.m_transform; int i = parts.Length - 1;
				while (i > 0 && (object)t.m_parent != null && t.m_parent.m_go.m_name == parts[i - 1]) { t = t.m_parent; i--; }
				if (i == 0 && (!rooted || (object)t.m_parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			if (!Tags.IsDefined(tag)) throw new UnityException("Tag: " + tag + " is not defined.");
			return SceneData.AllLoadedObjects().Where(g => g.activeInHierarchy && g.m_tag == tag).ToArray();
		}
		/// <summary>
		/// Unity gives a primitive a mesh filter, a mesh renderer and a collider. Here it is an
		/// empty object with only a Transform, named after the enum value (Cube gives "Cube").
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
	}

	// Tags the project defines (Unity's built-in ones and the game's).
	static class Tags
	{
		static readonly HashSet<string> names = new HashSet<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController", "Tile", "Helper", "Logic", "Undamageable", "noShootable" };
		internal static bool IsDefined(string tag) => tag != null && names.Contains(tag);
	}
}
