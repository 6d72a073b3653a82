// Stand-in for Unity's Physics2D: raycasts, overlap and distance queries, ignore rules, and the fixed step (bodies, point effectors, trigger and collision messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static partial class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		// Off in this project's settings, as the Corgi controller needs: its rays start inside its own box.
		public static bool queriesStartInColliders { get; set; }
		public static float defaultContactOffset { get; set; } = 0.01f;

		static readonly List<Collider2D> colliders = new List<Collider2D>();
		static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		static readonly List<PointEffector2D> effectors = new List<PointEffector2D>();
		static readonly int[] layerIgnore = new int[32];
		static readonly PairComparer pairs = new PairComparer();
		static readonly bool hooked = Hook();
		static bool Hook() { EngineLoop.ResetHooks += ResetState; return true; }
		static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>(pairs);
		static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>(pairs);
		static Dictionary<Collider2D, Shape2D> lastShapes = new Dictionary<Collider2D, Shape2D>(ReferenceEqualityComparer.Instance);

		sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
		{
			public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) => ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
			public int GetHashCode((Collider2D, Collider2D) p) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item1) * 31 + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item2);
		}

		internal static void Register(Collider2D c) => colliders.Add(c);
		internal static void Register(Rigidbody2D b) => bodies.Add(b);
		internal static void Register(PointEffector2D e) => effectors.Add(e);

		// Fresh physics settings for a fresh engine (EngineLoop.Reset).
		internal static void ResetState()
		{
			gravity = new Vector2(0, -9.81f); queriesHitTriggers = true; queriesStartInColliders = false; defaultContactOffset = 0.01f;
			Array.Clear(layerIgnore, 0, 32); ignoredPairs.Clear(); contacts.Clear(); lastShapes.Clear();
			colliders.Clear(); bodies.Clear(); effectors.Clear();
		}

		// Enabled, on an active object of a loaded scene (prefab templates have no scene).
		static bool Live(Collider2D c) => c != null && c.isActiveAndEnabled && c.m_go.m_scene != null;

		static bool Dynamic(Rigidbody2D rb) => rb != null && rb.simulated && rb.bodyType == RigidbodyType2D.Dynamic;

		// Live colliders on the mask's layers, within the depth range, whose world box meets lo..hi.
		static List<Collider2D> Query(int layerMask, float minDepth, float maxDepth, Vector2 lo, Vector2 hi)
		{
			var list = new List<Collider2D>();
			for (int i = 0; i < colliders.Count; i++)
			{
				var c = colliders[i];
				if ((object)c == null || c.m_destroyed || !c.m_enabled || (c.isTrigger && !queriesHitTriggers)) continue;
				var go = c.m_go;
				if ((object)go == null || go.m_scene == null || (layerMask & (1 << go.layer)) == 0) continue;
				var s = c.Shape;
				if (s.Empty || s.min.x > hi.x || s.max.x < lo.x || s.min.y > hi.y || s.max.y < lo.y || s.z < minDepth || s.z > maxDepth || !go.activeInHierarchy) continue;
				list.Add(c);
			}
			return list;
		}

		// Raycasts ----------------------------------------------------------------------------------

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var hits = RaycastList(origin, direction, distance, layerMask, minDepth, maxDepth);
			return hits.Count > 0 ? hits[0] : default;
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> RaycastList(origin, direction, distance, layerMask, minDepth, maxDepth).ToArray();

		static List<RaycastHit2D> RaycastList(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			var hits = new List<RaycastHit2D>();
			float len = direction.magnitude;
			if (len < 1e-8f || distance < 0) return hits;
			Vector2 d = direction / len, end = origin + d * Mathf.Min(distance, 1e6f);
			Vector2 lo = Vector2.Min(origin, end), hi = Vector2.Max(origin, end);
			foreach (var c in Query(layerMask, minDepth, maxDepth, lo, hi))
			{
				var s = c.Shape;
				if (s.Raycast(origin, d, distance, queriesStartInColliders, out float t, out Vector2 n))
				{
					Vector2 p = origin + d * t;
					hits.Add(new RaycastHit2D { collider = c, point = p, normal = n, distance = t, fraction = float.IsInfinity(distance) || distance == 0 ? 0 : t / distance });
				}
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		// Overlaps ----------------------------------------------------------------------------------

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> OverlapPointAll(point, layerMask, minDepth, maxDepth).FirstOrDefault();

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> Overlap(null, point, layerMask, minDepth, maxDepth);

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> OverlapBoxAll(point, size, angle, layerMask, minDepth, maxDepth).FirstOrDefault();

		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			float r = angle * Mathf.Deg2Rad, cos = Mathf.Cos(r), sin = Mathf.Sin(r);
			Vector2 h = size * 0.5f;
			var box = new Vector2[4];
			for (int i = 0; i < 4; i++)
			{
				Vector2 q = new Vector2(i == 1 || i == 2 ? h.x : -h.x, i >= 2 ? h.y : -h.y);
				box[i] = point + new Vector2(q.x * cos - q.y * sin, q.x * sin + q.y * cos);
			}
			return Overlap(Shape2D.Loop(box, 0), point, layerMask, minDepth, maxDepth);
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> OverlapCircleAll(point, radius, layerMask, minDepth, maxDepth).FirstOrDefault();

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> Overlap(Shape2D.Circle(point, radius), point, layerMask, minDepth, maxDepth);

		// Colliders overlapping the area (or containing the point when area is null), by increasing z.
		static Collider2D[] Overlap(Shape2D area, Vector2 point, int layerMask, float minDepth, float maxDepth)
		{
			var found = new List<Collider2D>();
			foreach (var c in Query(layerMask, minDepth, maxDepth, area == null ? point : area.min, area == null ? point : area.max))
			{
				var s = c.Shape;
				bool hit = area == null ? s.Contains(point) : Shape2D.Distance(s, area, out _, out _, out _) < 0;
				if (hit) found.Add(c);
			}
			return found.OrderBy(c => c.Shape.z).ToArray();
		}

		// Distance and contacts ---------------------------------------------------------------------

		public static ColliderDistance2D Distance(Collider2D colliderA, Collider2D colliderB)
		{
			if (colliderA == null || colliderB == null || ReferenceEquals(colliderA, colliderB) || !Live(colliderA) || !Live(colliderB)) return default;
			Shape2D a = colliderA.Shape, b = colliderB.Shape;
			if (a.Empty || b.Empty) return default;
			float d = Shape2D.Distance(a, b, out Vector2 pa, out Vector2 pb, out Vector2 n);
			return new ColliderDistance2D { distance = d, pointA = pa, pointB = pb, normal = -n, isValid = true };
		}

		static bool Touching(Collider2D a, Collider2D b)
		{
			if (ReferenceEquals(a, b) || !Live(a) || !Live(b) || GetIgnoreCollision(a, b) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) return false;
			var rb = a.attachedRigidbody;
			if (rb != null && ReferenceEquals(rb, b.attachedRigidbody)) return false;
			Shape2D sa = a.Shape, sb = b.Shape;
			return !sa.Empty && !sb.Empty && sa.AabbNear(sb, defaultContactOffset) && Shape2D.Distance(sa, sb, out _, out _, out _) <= defaultContactOffset;
		}

		/// <summary>
		/// Touching is worked out from the colliders' current world shapes at the time of the call,
		/// counting a gap up to defaultContactOffset as contact, so a move made since the last
		/// fixed step shows at once; Unity answers IsTouching and IsTouchingLayers from the
		/// contacts found in the last physics update.
		/// </summary>
		public static bool IsTouching(Collider2D collider1, Collider2D collider2) => collider1 != null && collider2 != null && Touching(collider1, collider2);

		public static bool IsTouchingLayers(Collider2D collider, int layerMask = AllLayers)
		{
			if (collider == null) return false;
			for (int i = 0; i < colliders.Count; i++)
			{
				var c = colliders[i];
				if (c != null && (layerMask & (1 << c.gameObject.layer)) != 0 && Touching(collider, c)) return true;
			}
			return false;
		}

		// Ignore rules ------------------------------------------------------------------------------

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
			else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
		}

		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => ignoredPairs.Contains((collider1, collider2));

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { layerIgnore[layer1] |= 1 << layer2; layerIgnore[layer2] |= 1 << layer1; }
			else { layerIgnore[layer1] &= ~(1 << layer2); layerIgnore[layer2] &= ~(1 << layer1); }
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (layerIgnore[layer1] & (1 << layer2)) != 0;

		static bool Ignored(Collider2D a, Collider2D b) => GetIgnoreCollision(a, b) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
	}
}
