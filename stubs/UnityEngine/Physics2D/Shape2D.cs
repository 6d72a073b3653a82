// Stand-in for Unity's 2D physics (Box2D) geometry: a collider's world shape as segments, solid loops and a radius, with distance, containment and ray tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal sealed class Shape2D
	{
		// Segments a[i]-b[i]; the first loopSegs come from closed solid loops, the rest from open chains (a circle is one point).
		internal readonly List<Vector2> a = new List<Vector2>(), b = new List<Vector2>();
		internal int loopSegs, loops;
		internal bool convex;
		internal float radius, z;
		internal Vector2 min, max;

		internal static Shape2D Loop(IList<Vector2> pts, float radius) { var s = new Shape2D { radius = radius }; s.AddLoop(pts); return s.Done(); }
		internal static Shape2D Circle(Vector2 c, float r) { var s = new Shape2D { radius = r }; s.a.Add(c); s.b.Add(c); return s.Done(); }

		internal void AddLoop(IList<Vector2> p)
		{
			if (p.Count < 3) { AddChain(p); return; }
			int at = loopSegs;
			for (int i = 0; i < p.Count; i++) { a.Insert(at + i, p[i]); b.Insert(at + i, p[(i + 1) % p.Count]); }
			loopSegs += p.Count; loops++;
		}

		internal void AddChain(IList<Vector2> p)
		{
			if (p.Count == 1) { a.Add(p[0]); b.Add(p[0]); }
			for (int i = 0; i + 1 < p.Count; i++) { a.Add(p[i]); b.Add(p[i + 1]); }
		}

		internal Shape2D Done()
		{
			min = new Vector2(float.PositiveInfinity, float.PositiveInfinity); max = -min;
			for (int i = 0; i < a.Count; i++) { min = Vector2.Min(min, Vector2.Min(a[i], b[i])); max = Vector2.Max(max, Vector2.Max(a[i], b[i])); }
			min -= new Vector2(radius, radius); max += new Vector2(radius, radius);
			convex = a.Count == 1 || (loops == 1 && loopSegs == a.Count);
			for (int i = 0, sign = 0; convex && i < loopSegs; i++)
			{
				int j = (i + 1) % loopSegs, s = Math.Sign(Cross(b[i] - a[i], b[j] - a[j]));
				if (s != 0 && sign != 0 && s != sign) convex = false;
				if (s != 0) sign = s;
			}
			return this;
		}

		internal Shape2D Offset(Vector2 d)
		{
			if (d.x == 0 && d.y == 0) return this;
			var s = new Shape2D { loopSegs = loopSegs, loops = loops, convex = convex, radius = radius, z = z, min = min + d, max = max + d };
			for (int i = 0; i < a.Count; i++) { s.a.Add(a[i] + d); s.b.Add(b[i] + d); }
			return s;
		}

		internal bool Empty => a.Count == 0;
		internal Vector2 Center => (min + max) * 0.5f;
		internal bool AabbNear(Shape2D o, float margin) => min.x <= o.max.x + margin && o.min.x <= max.x + margin && min.y <= o.max.y + margin && o.min.y <= max.y + margin;

		internal bool InLoops(Vector2 p)
		{
			bool inside = false;
			for (int i = 0; i < loopSegs; i++)
			{
				Vector2 u = a[i], v = b[i];
				if ((u.y > p.y) != (v.y > p.y) && p.x < (v.x - u.x) * (p.y - u.y) / (v.y - u.y) + u.x) inside = !inside;
			}
			return inside;
		}

		internal float BoundaryDistance(Vector2 p, out Vector2 closest)
		{
			float best = float.PositiveInfinity; closest = p;
			for (int i = 0; i < a.Count; i++)
			{
				Vector2 q = ClosestOnSegment(p, a[i], b[i]);
				float d = (q - p).sqrMagnitude;
				if (d < best) { best = d; closest = q; }
			}
			return Mathf.Sqrt(best);
		}

		internal bool Contains(Vector2 p) => InLoops(p) || (radius > 0 && BoundaryDistance(p, out _) <= radius);

		internal static Vector2 ClosestOnSegment(Vector2 p, Vector2 u, Vector2 v)
		{
			Vector2 e = v - u;
			float l = e.sqrMagnitude;
			if (l < 1e-12f) return u;
			return u + e * Mathf.Clamp01(Vector2.Dot(p - u, e) / l);
		}

		static float Cross(Vector2 u, Vector2 v) => u.x * v.y - u.y * v.x;

		// Closest points of segments p1-q1 and p2-q2 (zero distance when they cross).
		internal static float SegmentDistance(Vector2 p1, Vector2 q1, Vector2 p2, Vector2 q2, out Vector2 c1, out Vector2 c2)
		{
			Vector2 d1 = q1 - p1, d2 = q2 - p2;
			float den = Cross(d1, d2);
			if (Mathf.Abs(den) > 1e-12f)
			{
				float s = Cross(p2 - p1, d2) / den, t = Cross(p2 - p1, d1) / den;
				if (s >= 0 && s <= 1 && t >= 0 && t <= 1) { c1 = c2 = p1 + d1 * s; return 0; }
			}
			float best = float.PositiveInfinity;
			Vector2 r1 = p1, r2 = p2;
			void Try(Vector2 x, Vector2 y) { float d = (x - y).sqrMagnitude; if (d < best) { best = d; r1 = x; r2 = y; } }
			Try(p1, ClosestOnSegment(p1, p2, q2));
			Try(q1, ClosestOnSegment(q1, p2, q2));
			Try(ClosestOnSegment(p2, p1, q1), p2);
			Try(ClosestOnSegment(q2, p1, q1), q2);
			c1 = r1; c2 = r2;
			return Mathf.Sqrt(best);
		}

		// Signed distance from A to B (negative when overlapping), the closest points and the normal pointing from A to B.
		internal static float Distance(Shape2D A, Shape2D B, out Vector2 pa, out Vector2 pb, out Vector2 normal)
		{
			float best = float.PositiveInfinity; pa = A.Center; pb = B.Center;
			for (int i = 0; i < A.a.Count && best > 0; i++)
			{
				Vector2 ai = A.a[i], bi = A.b[i];
				for (int j = 0; j < B.a.Count; j++)
				{
					Vector2 aj = B.a[j], bj = B.b[j];
					float gx = Mathf.Max(0, Mathf.Max(Mathf.Min(aj.x, bj.x) - Mathf.Max(ai.x, bi.x), Mathf.Min(ai.x, bi.x) - Mathf.Max(aj.x, bj.x)));
					float gy = Mathf.Max(0, Mathf.Max(Mathf.Min(aj.y, bj.y) - Mathf.Max(ai.y, bi.y), Mathf.Min(ai.y, bi.y) - Mathf.Max(aj.y, bj.y)));
					if (gx * gx + gy * gy >= best * best) continue;
					float d = SegmentDistance(ai, bi, aj, bj, out Vector2 c1, out Vector2 c2);
					if (d < best) { best = d; pa = c1; pb = c2; if (d == 0) break; }
				}
			}
			bool inside = best > 0 && ((B.a.Count > 0 && A.InLoops(B.a[0])) || (A.a.Count > 0 && B.InLoops(A.a[0])));
			if (best > 1e-6f && !inside)
			{
				normal = (pb - pa) / best;
				pa += normal * A.radius; pb -= normal * B.radius;
				return best - A.radius - B.radius;
			}
			Vector2 point = pa;
			pb = pa;
			// Only shapes that are each a single convex loop or a single point take the projection
			// test. Unity's Box2D splits a polygon collider into convex pieces and tests each
			// pair, so depth and normal for concave or multi-loop shapes can come out differently
			// here than in Unity.
			if (A.convex && B.convex) return -Separation(A, B, out normal);
			// Overlapping boundaries or one inside the other: the deepest vertex of one inside the other gives depth and normal.
			float depth = 0; normal = B.Center - A.Center;
			for (int k = 0; k < 2; k++)
			{
				Shape2D S = k == 0 ? A : B, V = k == 0 ? B : A;
				if (S.loopSegs == 0) continue;
				for (int i = 0; i < V.a.Count; i++)
				{
					Vector2 v = V.a[i];
					if (!S.InLoops(v)) continue;
					float d = S.BoundaryDistance(v, out Vector2 q);
					if (d > depth) { depth = d; point = v; if (d > 1e-5f) normal = k == 0 ? q - v : v - q; }
				}
			}
			normal = normal.sqrMagnitude > 1e-12f ? normal.normalized : Vector2.up;
			pa = pb = point;
			return -depth - A.radius - B.radius;
		}

		// Convex shapes: the smallest overlap over the edge normals (and the circle axis) and its direction from A to B.
		static float Separation(Shape2D A, Shape2D B, out Vector2 normal)
		{
			var axes = new List<Vector2>();
			foreach (var S in new[] { A, B })
				for (int i = 0; i < S.a.Count; i++) { Vector2 e = S.b[i] - S.a[i]; if (e.sqrMagnitude > 1e-12f) axes.Add(new Vector2(-e.y, e.x).normalized); }
			for (int k = 0; k < 2; k++)
			{
				Shape2D C = k == 0 ? A : B, O = k == 0 ? B : A;
				if (C.a.Count != 1) continue;
				O.BoundaryDistance(C.a[0], out Vector2 q);
				if ((q - C.a[0]).sqrMagnitude > 1e-12f) axes.Add((q - C.a[0]).normalized);
			}
			float best = float.PositiveInfinity; normal = Vector2.up;
			foreach (var n in axes)
			{
				A.Project(n, out float a0, out float a1); B.Project(n, out float b0, out float b1);
				if (a1 - b0 < best) { best = a1 - b0; normal = n; }
				if (b1 - a0 < best) { best = b1 - a0; normal = -n; }
			}
			return best;
		}

		void Project(Vector2 n, out float lo, out float hi)
		{
			lo = float.PositiveInfinity; hi = float.NegativeInfinity;
			foreach (var v in a) { float p = Vector2.Dot(v, n); lo = Mathf.Min(lo, p); hi = Mathf.Max(hi, p); }
			lo -= radius; hi += radius;
		}

		// First hit of the ray origin + dir * t (dir normalized) with 0 <= t <= maxT.
		internal bool Raycast(Vector2 o, Vector2 dir, float maxT, bool startInside, out float t, out Vector2 normal)
		{
			t = float.PositiveInfinity; normal = -dir;
			if (Contains(o)) { if (!startInside) return false; t = 0; return true; }
			for (int i = 0; i < a.Count; i++)
			{
				Vector2 u = a[i], v = b[i], e = v - u;
				if (radius <= 0) { RaySegment(o, dir, u, v, ref t, ref normal); continue; }
				RayCircle(o, dir, u, radius, ref t, ref normal);
				if (e.sqrMagnitude < 1e-12f) continue;
				RayCircle(o, dir, v, radius, ref t, ref normal);
				Vector2 n = new Vector2(-e.y, e.x).normalized * radius;
				RaySegment(o, dir, u + n, v + n, ref t, ref normal);
				RaySegment(o, dir, u - n, v - n, ref t, ref normal);
			}
			return t <= maxT;
		}

		static void RaySegment(Vector2 o, Vector2 d, Vector2 u, Vector2 v, ref float best, ref Vector2 normal)
		{
			Vector2 e = v - u;
			float den = Cross(d, e);
			if (Mathf.Abs(den) < 1e-12f) return;
			float t = Cross(u - o, e) / den, s = Cross(u - o, d) / den;
			if (t < 0 || s < 0 || s > 1 || t >= best) return;
			best = t;
			normal = new Vector2(-e.y, e.x).normalized;
			if (Vector2.Dot(normal, d) > 0) normal = -normal;
		}

		static void RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, ref float best, ref Vector2 normal)
		{
			Vector2 m = o - c;
			float b = Vector2.Dot(m, d), q = m.sqrMagnitude - r * r, disc = b * b - q;
			if ((q > 0 && b > 0) || disc < 0) return;
			float t = Mathf.Max(0, -b - Mathf.Sqrt(disc));
			if (t >= best) return;
			best = t;
			normal = (o + d * t - c).normalized;
		}
	}
}
