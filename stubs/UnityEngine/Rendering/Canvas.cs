// Stand-in for Unity's Canvas and CanvasGroup: a root canvas lays its RectTransform over the screen (overlay) or in front of its camera; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public float scaleFactor { get; set; } = 1f;
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get => SortingLayer.NameToID(sortingLayerName); set => sortingLayerName = SortingLayer.IDToName(value); }

		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
		public Canvas rootCanvas
		{
			get
			{
				var root = this;
				for (var t = transform.parent; t != null; t = t.parent)
					if (t.GetComponent<Canvas>() is Canvas c && c != null) root = c;
				return root;
			}
		}

		// The camera events on this canvas are seen through (null for an overlay).
		internal Camera eventCamera
		{
			get
			{
				var root = rootCanvas;
				return root.renderMode == RenderMode.ScreenSpaceOverlay || (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null) ? null : root.worldCamera;
			}
		}

		void Awake() => Drive();
		void OnEnable() => Drive();
		void LateUpdate() => Drive();

		// As Unity drives a root screen-space canvas: sized to the screen in canvas units, placed over the screen or in front of the camera.
		internal void Drive()
		{
			if (renderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt)) return;
			float w = Screen.width, h = Screen.height, s = scaleFactor <= 0 ? 1f : scaleFactor;
			rt.anchorMin = rt.anchorMax = Vector2.zero;
			rt.pivot = new Vector2(0.5f, 0.5f);
			rt.sizeDelta = new Vector2(w / s, h / s);
			var cam = worldCamera;
			if (renderMode == RenderMode.ScreenSpaceOverlay || cam == null)
			{
				rt.rotation = Quaternion.identity;
				rt.localScale = new Vector3(s, s, s);
				rt.position = new Vector3(w / 2f, h / 2f, 0f);
				return;
			}
			float d = planeDistance;
			float worldH = cam.orthographic ? 2f * cam.orthographicSize : 2f * d * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float u = worldH / h * s;
			rt.rotation = cam.transform.rotation;
			rt.localScale = new Vector3(u, u, u);
			rt.position = cam.transform.position + cam.transform.forward * d;
		}

		// The event camera of the canvas an object is on (null when it is on none or on an overlay).
		internal static Camera EventCameraOf(GameObject go)
		{
			var c = go == null ? null : go.GetComponentInParent<Canvas>();
			return c == null ? null : c.eventCamera;
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }

		// Whether the groups above an object let it be interacted with.
		internal static bool Allows(GameObject go, bool raycasts)
		{
			for (var t = go.transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!(raycasts ? g.blocksRaycasts : g.interactable)) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
	}
}
