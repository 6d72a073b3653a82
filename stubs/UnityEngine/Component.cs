// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups, messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;
		internal bool m_awoken, m_enableCalled, m_started;
		internal long m_order;

		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_transform;
		public string tag { get => m_go.tag; set => m_go.tag = value; }
		public bool CompareTag(string tag) => m_go.CompareTag(tag);

		public T GetComponent<T>() => m_go.GetComponent<T>();
		public Component GetComponent(Type type) => m_go.GetComponent(type);
		public Component GetComponent(string type) => m_go.GetComponent(type);
		public T[] GetComponents<T>() => m_go.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => m_go.GetComponents(results);
		public Component[] GetComponents(Type type) => m_go.GetComponents(type);
		public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => m_go.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type) => m_go.GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) => m_go.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_go.GetComponentsInChildren(includeInactive, results);
		public void GetComponentsInChildren<T>(List<T> results) => m_go.GetComponentsInChildren(false, results);
		public Component[] GetComponentsInChildren(Type type) => m_go.GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_go.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
		public T GetComponentInParent<T>(bool includeInactive) => m_go.GetComponentInParent<T>(includeInactive);
		public Component GetComponentInParent(Type type) => m_go.GetComponentInParent(type);
		public T[] GetComponentsInParent<T>() => m_go.GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => m_go.GetComponentsInParent<T>(includeInactive);

		public void SendMessage(string methodName) => m_go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_go.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_go.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName) => m_go.SendMessageUpwards(methodName);
		public void SendMessageUpwards(string methodName, object value) => m_go.SendMessageUpwards(methodName, value);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => m_go.SendMessageUpwards(methodName, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => m_go.SendMessageUpwards(methodName, value, options);
		public void BroadcastMessage(string methodName) => m_go.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object parameter) => m_go.BroadcastMessage(methodName, parameter);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => m_go.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_go.BroadcastMessage(methodName, parameter, options);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; Lifecycle.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled => m_enabled && (object)m_go != null && m_go.activeInHierarchy && !m_destroyed;
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Lifecycle.FindMethod(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Coroutines.Start(this, e, methodName);
		}
		public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.m_root == routine);
		public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
		public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.m_method == methodName);
		public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

		public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Invokes.Add(this, methodName, time, repeatRate);
		public void CancelInvoke() => Invokes.Cancel(this, null);
		public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
		public bool IsInvoking() => Invokes.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => Invokes.IsInvoking(this, methodName);
	}
}
