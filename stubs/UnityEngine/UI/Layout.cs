// Stand-in for Unity's UnityEngine.UI layout components, effects, Mask and GraphicRaycaster: settings kept as state; no layout is computed and nothing is drawn.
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
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public bool childControlWidth { get; set; } = true;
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
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour { }

	public static class LayoutRebuilder
	{
		// No layout is computed here: positions stay as the scene or the scripts set them.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	public abstract class BaseMeshEffect : UIBehaviour { }
	public class Shadow : BaseMeshEffect { }
	public class Outline : Shadow { }
	public class Mask : UIBehaviour { }

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster { }
}
