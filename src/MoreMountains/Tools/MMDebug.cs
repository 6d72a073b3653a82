using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Debug helpers.
	/// </summary>
	public static class MMDebug
	{
		/// <summary>
		/// A Physics2D raycast that also draws the ray when drawGizmo is set.
		/// </summary>
		public static RaycastHit2D RayCast(Vector2 origin, Vector2 direction, float distance, LayerMask mask, Color color, bool drawGizmo = false)
		{
			if (drawGizmo)
			{
				Debug.DrawRay(origin, direction * distance, color);
			}
			return Physics2D.Raycast(origin, direction, distance, mask);
		}
	}
}
