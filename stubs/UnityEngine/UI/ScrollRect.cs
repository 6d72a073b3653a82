// Stand-in for Unity's UnityEngine.UI.ScrollRect: normalized positions computed from its content and viewport rects; no inertia.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public float scrollSensitivity = 1f;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public Vector2 velocity { get; set; }
		public void StopMovement() => velocity = Vector2.zero;

		RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

		// The content's and the view's extents on one axis, in the view's local space.
		void Extents(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			var r = viewRect.rect;
			viewMin = axis == 0 ? r.xMin : r.yMin;
			viewSize = axis == 0 ? r.width : r.height;
			contentMin = viewMin; contentSize = 0f;
			if (content == null) return;
			var corners = new Vector3[4];
			content.GetWorldCorners(corners);
			float min = float.MaxValue, max = float.MinValue;
			foreach (var c in corners)
			{
				var p = viewRect.InverseTransformPoint(c);
				float v = axis == 0 ? p.x : p.y;
				min = Math.Min(min, v); max = Math.Max(max, v);
			}
			contentMin = min; contentSize = max - min;
		}

		float GetNormalized(int axis)
		{
			Extents(axis, out var viewMin, out var viewSize, out var contentMin, out var contentSize);
			if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		void SetNormalized(float value, int axis)
		{
			if (content == null) return;
			Extents(axis, out var viewMin, out var viewSize, out var contentMin, out var contentSize);
			float newMin = viewMin - value * (contentSize - viewSize);
			var d = new Vector3(axis == 0 ? newMin - contentMin : 0f, axis == 1 ? newMin - contentMin : 0f, 0f);
			var moved = content.parent == null ? d : content.parent.InverseTransformVector(viewRect.TransformVector(d));
			if (moved.sqrMagnitude < 1e-4f) return;
			content.localPosition += moved;
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
		public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
		public Vector2 normalizedPosition
		{
			get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}
	}
}
