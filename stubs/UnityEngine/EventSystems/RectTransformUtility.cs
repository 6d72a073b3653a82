// Stand-in for Unity's RectTransformUtility: screen points against RectTransforms, through a camera or (null) a screen-space overlay.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector2.zero;
			Vector3 origin, dir;
			if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
			else cam.ScreenRay(screenPoint, out origin, out dir);
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(dir, normal);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(rect.position - origin, normal) / denom;
			worldPoint = origin + dir * t;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return rect.lossyScale.x != 0f && rect.lossyScale.y != 0f && ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
		}
	}
}
