// Stand-in for Unity's renderers (Renderer, SpriteRenderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer) and TextMesh: state and bounds only; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Shared = Array.Empty<Material>();
		bool m_Instanced;
		MaterialPropertyBlock m_Block;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get => SortingLayer.NameToID(sortingLayerName); set => sortingLayerName = SortingLayer.IDToName(value); }

		public Material sharedMaterial { get => m_Shared.Length > 0 ? m_Shared[0] : null; set { m_Shared = new[] { value }; m_Instanced = false; } }

		// As in Unity, reading material gives this renderer its own copies of its materials.
		public Material material { get => Instance().Length > 0 ? m_Shared[0] : null; set { m_Shared = new[] { value }; m_Instanced = true; } }
		public Material[] materials { get => (Material[])Instance().Clone(); set { m_Shared = (Material[])value.Clone(); m_Instanced = true; } }
		Material[] Instance()
		{
			if (!m_Instanced)
			{
				m_Shared = Array.ConvertAll(m_Shared, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
				m_Instanced = true;
			}
			return m_Shared;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) => (m_Block ??= new MaterialPropertyBlock()).CopyFrom(properties);
		public void GetPropertyBlock(MaterialPropertyBlock dest) { if (m_Block != null) dest.CopyFrom(m_Block); else dest.Clear(); }

		// The bounds in local space of what is drawn (none by default).
		internal virtual Bounds localBounds => new Bounds(Vector3.zero, Vector3.zero);

		// The world axis-aligned box around localBounds.
		public Bounds bounds
		{
			get
			{
				var lb = localBounds;
				Vector3 min = Vector3.positiveInfinity, max = Vector3.negativeInfinity;
				for (int i = 0; i < 8; i++)
				{
					var p = transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
					min = Vector3.Min(min, p); max = Vector3.Max(max, p);
				}
				var b = new Bounds();
				b.SetMinMax(min, max);
				return b;
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		internal SpriteRenderer() { sharedMaterial = new Material(Shader.Named("Sprites/Default")) { name = "Sprites-Default" }; }

		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		// The sprite's size until set (Unity uses a set size for sliced and tiled drawing).
		public Vector2 size { get => m_Size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero); set => m_Size = value; }
		Vector2? m_Size;

		internal override Bounds localBounds => sprite != null ? sprite.bounds : base.localBounds;
	}

	/// <summary>
	/// These add nothing to Renderer, so their bounds are always a zero-size box at the transform's
	/// position, unlike Unity, which takes them from the mesh.
	/// </summary>
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		/// <summary>
		/// This stub always holds exactly two points and has no positionCount, unlike Unity, whose
		/// LineRenderer lets the count of points be changed.
		/// </summary>
		readonly Vector3[] m_Positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
		public Vector3 GetPosition(int index) => m_Positions[index];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }
		public TextAnchor anchor { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
