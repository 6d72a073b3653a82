// Stand-in for Unity's Camera: maps screen, viewport and world points from its transform, projection and Screen's size; draws nothing.
using System;

namespace UnityEngine
{
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Camera : Behaviour
	{
		float? m_Aspect;

		// The 2D project default: orthographic, size 5.
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public DepthTextureMode depthTextureMode { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect => new Rect(rect.x * ScreenW, rect.y * ScreenH, rect.width * ScreenW, rect.height * ScreenH);
		public int pixelWidth => (int)Math.Round(pixelRect.width);
		public int pixelHeight => (int)Math.Round(pixelRect.height);
		public float aspect { get => m_Aspect ?? (pixelRect.height == 0 ? 1f : pixelRect.width / pixelRect.height); set => m_Aspect = value; }

		static float ScreenW => Screen.width;
		static float ScreenH => Screen.height;

		static Camera s_Main;
		// An enabled camera tagged "MainCamera" (the one found last time while it still is).
		public static Camera main
		{
			get
			{
				if (s_Main != null && s_Main.isActiveAndEnabled && s_Main.CompareTag("MainCamera")) return s_Main;
				s_Main = null;
				foreach (var c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return s_Main = c;
				return null;
			}
		}

		// Half extents of the view at distance z in front of the camera.
		Vector2 HalfExtents(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var e = HalfExtents(v.z);
			var local = new Vector3((v.x * 2f - 1f) * e.x, (v.y * 2f - 1f) * e.y, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			var e = HalfExtents(local.z);
			return new Vector3(e.x == 0 ? 0.5f : (local.x / e.x + 1f) * 0.5f, e.y == 0 ? 0.5f : (local.y / e.y + 1f) * 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			var r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			var r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));

		// The ray through a screen point: origin on the near plane, direction away from the camera.
		internal void ScreenRay(Vector2 s, out Vector3 origin, out Vector3 direction)
		{
			origin = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			direction = orthographic ? transform.forward : (origin - transform.position).normalized;
		}
	}
}
