// Stand-in for Ferr2D Terrain Tools: Ferr2D_Path (the vertices, local to the object) and Ferr2DT_PathTerrain (vertex colour, collider outline from the path); no mesh is built.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour
{
	public List<Vector2> pathVerts = new List<Vector2>();

	public void Add(Vector2 aPoint) { pathVerts.Add(aPoint); }

	// Moves the object to the centre of the vertices' bounds and the vertices by the opposite amount,
	// so they keep their world place.
	public void ReCenter()
	{
		if (pathVerts.Count == 0) return;
		Vector2 min = pathVerts[0], max = pathVerts[0];
		foreach (Vector2 v in pathVerts)
		{
			min = Vector2.Min(min, v);
			max = Vector2.Max(max, v);
		}
		Vector2 center = (min + max) / 2f;
		for (int i = 0; i < pathVerts.Count; i++) pathVerts[i] -= center;
		transform.position += transform.TransformVector(center);
	}
}

[RequireComponent(typeof(Ferr2D_Path))]
public class Ferr2DT_PathTerrain : MonoBehaviour
{
	public Color vertexColor = Color.white;

	// The collider outline in local space. A zero size gives the path itself (a closed ground
	// outline); otherwise the outline of a band along the path, size.x wide and reaching size.y past
	// each end (a pipe).
	public List<Vector2> GetEdgeCollider2DPoints(Vector2 size)
	{
		List<Vector2> path = GetComponent<Ferr2D_Path>().pathVerts;
		if (size == Vector2.zero || path.Count == 0) return new List<Vector2>(path);
		int n = path.Count;
		float half = size.x / 2f;
		Vector2[] left = new Vector2[n], right = new Vector2[n];
		for (int i = 0; i < n; i++)
		{
			Vector2 dIn = i > 0 ? (path[i] - path[i - 1]).normalized : Vector2.zero;
			Vector2 dOut = i < n - 1 ? (path[i + 1] - path[i]).normalized : Vector2.zero;
			if (dIn == Vector2.zero) dIn = dOut == Vector2.zero ? Vector2.right : dOut;
			if (dOut == Vector2.zero) dOut = dIn;
			Vector2 nIn = new Vector2(-dIn.y, dIn.x), nOut = new Vector2(-dOut.y, dOut.x);
			Vector2 miter = (nIn + nOut).normalized;
			float d = Vector2.Dot(miter, nIn);
			Vector2 offset = miter * (half / (d < 0.1f ? 0.1f : d));
			Vector2 p = path[i];
			if (i == 0) p -= dOut * size.y;
			if (i == n - 1) p += dIn * size.y;
			left[i] = p + offset;
			right[i] = p - offset;
		}
		List<Vector2> outline = new List<Vector2>(left);
		for (int i = n - 1; i >= 0; i--) outline.Add(right[i]);
		return outline;
	}
}
