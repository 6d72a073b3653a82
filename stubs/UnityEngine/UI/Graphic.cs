// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): they keep their state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultUI;
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		// The alpha a CrossFadeAlpha leaves the graphic's renderer at (the fade completes at once).
		internal float m_CrossFadeAlpha = 1f;

		/// <summary>
		/// Unity returns the canvas's shared default material; this stub makes its own from the
		/// UI/Default shader once and caches it in s_DefaultUI.
		/// </summary>
		public virtual Material defaultMaterial => s_DefaultUI ??= new Material(Shader.Named("UI/Default")) { name = "Default UI Material" };
		public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
		public RectTransform rectTransform => transform as RectTransform;

		/// <summary>
		/// duration and ignoreTimeScale are ignored, where Unity tweens the CanvasRenderer's alpha
		/// over duration.
		/// </summary>
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => m_CrossFadeAlpha = alpha;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		public bool preserveAspect { get; set; }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";

		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
	}
}
