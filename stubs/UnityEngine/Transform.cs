// Stand-in for Unity's Transform and RectTransform: the hierarchy and local<->world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_pos;
		internal virtual Vector3 m_localPosition { get => m_pos; set => m_pos = value; }
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get => m_localPosition; set { m_localPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get => m_localRotation; set { m_localRotation = value.normalized; hasChanged = true; } }
		public Vector3 localScale { get => m_localScale; set { m_localScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		/// <summary>
		/// In this stub only the transform whose own setter ran is flagged, so moving a parent
		/// leaves its children's flag unset. Unity also flags the children whose world matrix
		/// changes.
		/// </summary>
		public bool hasChanged { get; set; }

		Vector3 LocalToParent(Vector3 p) => m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
		Vector3 ParentToLocal(Vector3 p)
		{
			var q = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Div(q.x, m_localScale.x), Div(q.y, m_localScale.y), Div(q.z, m_localScale.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Vector3 position
		{
			get => (object)m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
			set => localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Here the world scale is the component-wise product of the local scales and ignores
		/// rotation. Under a rotated parent with unequal axis scales it can differ from Unity's
		/// lossyScale, which accounts for the rotation.
		/// </summary>
		public Vector3 lossyScale => (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Matrix4x4 localToWorldMatrix => (object)m_parent == null ? Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale) : m_parent.localToWorldMatrix * Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);

		public Vector3 TransformPoint(Vector3 p) { p = LocalToParent(p); return (object)m_parent == null ? p : m_parent.TransformPoint(p); }
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p) => ParentToLocal((object)m_parent == null ? p : m_parent.InverseTransformPoint(p));
		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - TransformPoint(Vector3.zero);
		public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);

		public void Translate(Vector3 t) => Translate(t, Space.Self);
		public void Translate(Vector3 t, Space relativeTo) => position += relativeTo == Space.World ? t : TransformDirection(t);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
		public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 t, Transform relativeTo) => position += (object)relativeTo == null ? t : relativeTo.TransformDirection(t);
		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
		public void Rotate(float x, float y, float z, Space relativeTo) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);

		// hierarchy
		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public Transform root { get { var t = this; while ((object)t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_parent)) return;
			if ((object)p != null && p.IsChildOf(this)) { Debug.LogError("Cannot set the parent: the new parent is a child of this transform."); return; }
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool before = Lifecycle.IsLive(m_go);
			if ((object)m_parent != null) m_parent.m_children.Remove(this);
			else m_go.m_scene?.roots.Remove(m_go);
			m_parent = p;
			if ((object)p != null) { p.m_children.Add(this); SetScene(m_go, p.m_go.m_scene); }
			else m_go.m_scene?.roots.Add(m_go);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = (object)p == null ? Vector3.one : p.lossyScale;
				m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			hasChanged = true;
			Lifecycle.ActiveChanged(m_go, before);
			Lifecycle.ParentChanged(this);
		}
		static void SetScene(GameObject go, SceneData s)
		{
			go.m_scene = s;
			foreach (var c in go.m_transform.m_children) SetScene(c.m_go, s);
		}
		internal List<Transform> Siblings => (object)m_parent != null ? m_parent.m_children : m_go.m_scene?.RootTransforms();
		public int GetSiblingIndex() => (object)m_parent != null ? m_parent.m_children.IndexOf(this) : m_go.m_scene?.roots.IndexOf(m_go) ?? 0;
		public void SetSiblingIndex(int index)
		{
			if ((object)m_parent != null) Move(m_parent.m_children, this, index);
			else if (m_go.m_scene != null) Move(m_go.m_scene.roots, m_go, index);
		}
		static void Move<T>(List<T> list, T item, int index)
		{
			list.Remove(item);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null, true); }
		public bool IsChildOf(Transform p) { for (var t = this; (object)t != null; t = t.m_parent) if (ReferenceEquals(t, p)) return true; return false; }
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				if (part == "..") { t = t.m_parent; if ((object)t == null) return null; continue; }
				Transform found = null;
				foreach (var c in t.m_children) if (c.m_go.m_name == part) { found = c; break; }
				if ((object)found == null) return null;
				t = found;
			}
			return t;
		}
		[Obsolete] public Transform FindChild(string n) => Find(n);
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_children.Count; i++) yield return m_children[i];
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		internal RectTransform() { }
		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100, 100), m_pivot = new Vector2(0.5f, 0.5f);

		internal Vector2 m_anchored;
		Vector2 ParentSize => m_parent is RectTransform p ? p.rect.size : Vector2.zero;
		// Where the anchors put the pivot, in the parent's local space; the local position follows the parent's rect, as in Unity.
		Vector2 AnchorReference
		{
			get
			{
				if (!(m_parent is RectTransform p)) return Vector2.zero;
				Rect pr = p.rect;
				return pr.min + Vector2.Scale(pr.size, m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot));
			}
		}
		internal override Vector3 m_localPosition
		{
			get { var r = AnchorReference; return new Vector3(r.x + m_anchored.x, r.y + m_anchored.y, m_pos.z); }
			set { var r = AnchorReference; m_anchored = new Vector2(value.x - r.x, value.y - r.y); m_pos = new Vector3(0, 0, value.z); }
		}
		public Vector2 anchorMin { get => m_anchorMin; set { m_anchorMin = value; hasChanged = true; } }
		public Vector2 anchorMax { get => m_anchorMax; set { m_anchorMax = value; hasChanged = true; } }
		public Vector2 pivot { get => m_pivot; set { m_pivot = value; hasChanged = true; } }
		public Vector2 sizeDelta { get => m_sizeDelta; set { m_sizeDelta = value; hasChanged = true; } }
		public Vector2 anchoredPosition { get => m_anchored; set { m_anchored = value; hasChanged = true; } }
		public Vector3 anchoredPosition3D
		{
			get => new Vector3(m_anchored.x, m_anchored.y, m_pos.z);
			set { m_anchored = value; m_pos = new Vector3(0, 0, value.z); hasChanged = true; }
		}
		public Rect rect
		{
			get
			{
				Vector2 size = m_sizeDelta + Vector2.Scale(m_anchorMax - m_anchorMin, ParentSize);
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
			set { Vector2 d = value - offsetMin; sizeDelta = m_sizeDelta - d; anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot); }
		}
		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
			set { Vector2 d = value - offsetMax; sizeDelta = m_sizeDelta + d; anchoredPosition += Vector2.Scale(d, m_pivot); }
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis; var sd = m_sizeDelta;
			sd[i] = size - ParentSize[i] * (m_anchorMax[i] - m_anchorMin[i]);
			sizeDelta = sd;
		}
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			var amin = m_anchorMin; var amax = m_anchorMax; amin[axis] = amax[axis] = end ? 1 : 0;
			m_anchorMin = amin; m_anchorMax = amax;
			var sd = m_sizeDelta; sd[axis] = size; sizeDelta = sd;
			var ap = anchoredPosition; ap[axis] = end ? -inset - size * (1 - m_pivot[axis]) : inset + size * m_pivot[axis];
			anchoredPosition = ap;
		}
		/// <summary>
		/// An array with fewer than four elements throws IndexOutOfRangeException in this stub.
		/// Unity checks the length first and logs an error instead.
		/// </summary>
		public void GetLocalCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
		}
		/// <summary>
		/// The body is empty because in this stub rect and the local position are worked out again
		/// on every read. Unity uses this call to recompute its cached rect data at once.
		/// </summary>
		public void ForceUpdateRectTransforms() { }
	}
}
