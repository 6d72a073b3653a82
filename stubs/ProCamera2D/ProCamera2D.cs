// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D): the camera components with the state the scripts set, and lateral centring within the numeric boundaries.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class ProCamera2D : MonoBehaviour
	{
	}

	public class ProCamera2DNumericBoundaries : MonoBehaviour
	{
		public bool UseLeftBoundary = true;
		public float LeftBoundary = -10f;
		public bool UseRightBoundary = true;
		public float RightBoundary = 10f;
	}

	public class ProCamera2DPanAndZoom : MonoBehaviour
	{
		public bool AllowPan = true;
		// Set to drop the last pan point, so the next touch starts a new pan.
		public bool ResetPrevPanPoint;

		// Moves the camera along x only, to the given position, kept within the numeric boundaries.
		public void CenterCameraOnPosLateral(Vector3 position)
		{
			float x = position.x;
			ProCamera2DNumericBoundaries bounds = GetComponent<ProCamera2DNumericBoundaries>();
			if (bounds != null)
			{
				if (bounds.UseRightBoundary) x = Mathf.Min(x, bounds.RightBoundary);
				if (bounds.UseLeftBoundary) x = Mathf.Max(x, bounds.LeftBoundary);
			}
			transform.position = new Vector3(x, transform.position.y, transform.position.z);
		}
	}
}
