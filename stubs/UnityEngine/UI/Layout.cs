// Stand-in for Unity's UnityEngine.UI layout components, effects, Mask and GraphicRaycaster: horizontal and vertical groups place their children (each at its own size) and a ContentSizeFitter fits such a group to them; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[System.Serializable]
	public class RectOffset
	{
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		public RectOffset padding { get => m_Padding; set => m_Padding = value; }

		// As Unity's layout pass before drawing: the outermost group lays out everything under it.
		protected virtual void LateUpdate()
		{
			for (var t = transform.parent; t != null; t = t.parent)
				if (t.GetComponent<LayoutGroup>() is LayoutGroup g && g.isActiveAndEnabled) return;
			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
		}

		internal virtual void Arrange() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public bool childControlWidth { get; set; } = true;
		public float spacing { get; set; }

		// The active children one after another from the top-left corner inside the padding, each at its own size (upper-left alignment).
		internal override void Arrange()
		{
			int axis = this is VerticalLayoutGroup ? 1 : 0;
			float along = axis == 1 ? padding.top : padding.left, across = axis == 1 ? padding.left : padding.top;
			bool first = true;
			foreach (Transform t in transform)
			{
				if (!(t is RectTransform c) || !c.gameObject.activeSelf || c.GetComponent<LayoutElement>() is LayoutElement e && e.ignoreLayout) continue;
				if (!first) along += spacing;
				first = false;
				Vector2 size = c.rect.size;
				c.anchorMin = c.anchorMax = new Vector2(0f, 1f);
				c.sizeDelta = size;
				float x = axis == 1 ? across : along, y = axis == 1 ? along : across;
				c.anchoredPosition = new Vector2(x + c.pivot.x * size.x, -(y + (1f - c.pivot.y) * size.y));
				along += size[axis];
			}
			if (GetComponent<ContentSizeFitter>() is ContentSizeFitter f && f.enabled)
				((RectTransform)transform).SetSizeWithCurrentAnchors((RectTransform.Axis)axis, along + (axis == 1 ? padding.bottom : padding.right));
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public bool ignoreLayout { get; set; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour { }

	public static class LayoutRebuilder
	{
		// Lays out the groups under the root, inner ones first (so a fitted group has its size before its parent places it).
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null || !layoutRoot.gameObject.activeInHierarchy) return;
			foreach (Transform t in layoutRoot)
				if (t is RectTransform c && c.gameObject.activeSelf) ForceRebuildLayoutImmediate(c);
			if (layoutRoot.GetComponent<LayoutGroup>() is LayoutGroup g && g.enabled) g.Arrange();
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour { }
	public class Shadow : BaseMeshEffect { }
	public class Outline : Shadow { }
	public class Mask : UIBehaviour { }

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster { }
}
