// Stand-in for Unity's UnityEngine.UI.ScrollRect: the vertical normalized position computed from its content and viewport rects; no movement of its own.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
		public float scrollSensitivity = 1f;

		public Vector2 velocity { get; set; }
		public void StopMovement() => velocity = Vector2.zero;

		RectTransform viewRect => viewport != null ? viewport : (RectTransform)transform;

		// The content's and the view's vertical extents, in the view's local space.
		void Extents(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			var r = viewRect.rect;
			viewMin = r.yMin; viewSize = r.height;
			contentMin = viewMin; contentSize = 0f;
			if (content == null) return;
			var corners = new Vector3[4];
			content.GetWorldCorners(corners);
			float min = float.MaxValue, max = float.MinValue;
			foreach (var c in corners)
			{
				float y = viewRect.InverseTransformPoint(c).y;
				min = Math.Min(min, y); max = Math.Max(max, y);
			}
			contentMin = min; contentSize = max - min;
		}

		// As in Unity: 0 with the content's bottom at the view's bottom, 1 with its top at the view's top.
		public float verticalNormalizedPosition
		{
			get
			{
				Extents(out var viewMin, out var viewSize, out var contentMin, out var contentSize);
				if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
				return (viewMin - contentMin) / (contentSize - viewSize);
			}
			set
			{
				if (content == null) return;
				Extents(out var viewMin, out var viewSize, out var contentMin, out var contentSize);
				var d = new Vector3(0f, viewMin - value * (contentSize - viewSize) - contentMin, 0f);
				content.localPosition += content.parent == null ? d : content.parent.InverseTransformVector(viewRect.TransformVector(d));
			}
		}
	}
}
