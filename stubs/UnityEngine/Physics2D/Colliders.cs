// Stand-in for Unity's 2D colliders (Collider2D, BoxCollider2D, CircleCollider2D, EdgeCollider2D, PolygonCollider2D): world shapes from the transform.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		Vector2 off;
		internal int version;
		struct Link { internal Transform t; internal Vector3 p, s; internal Quaternion r; }
		[System.NonSerialized] Shape2D cached;
		[System.NonSerialized] int cachedVersion;
		[System.NonSerialized] Link[] chain;

		protected Collider2D() { Physics2D.Register(this); }

		public bool isTrigger { get; set; }
		public Vector2 offset { get => off; set { off = value; version++; } }
		public bool usedByEffector { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		public Bounds bounds { get { var s = Shape; return s.Empty ? new Bounds(transform.position, Vector3.zero) : new Bounds(new Vector3((s.min.x + s.max.x) / 2, (s.min.y + s.max.y) / 2, s.z), (Vector3)(s.max - s.min)); } }

		// The world shape, rebuilt when the collider's values or the local position, rotation or scale of its transform or a parent change.
		internal Shape2D Shape
		{
			get
			{
				if (cached != null && cachedVersion == version && SameChain()) return cached;
				var links = new List<Link>();
				for (var t = m_go.m_transform; (object)t != null; t = t.m_parent) links.Add(new Link { t = t, p = t.m_localPosition, s = t.m_localScale, r = t.m_localRotation });
				chain = links.ToArray();
				cached = Build(transform).Done();
				cached.z = transform.position.z;
				cachedVersion = version;
				return cached;
			}
		}

		bool SameChain()
		{
			int i = 0;
			for (var t = m_go.m_transform; (object)t != null; t = t.m_parent, i++)
			{
				if (i >= chain.Length) return false;
				ref Link k = ref chain[i];
				Vector3 p = t.m_localPosition, s = t.m_localScale;
				Quaternion r = t.m_localRotation;
				if (!ReferenceEquals(k.t, t) || k.p.x != p.x || k.p.y != p.y || k.p.z != p.z || k.s.x != s.x || k.s.y != s.y || k.s.z != s.z
					|| k.r.x != r.x || k.r.y != r.y || k.r.z != r.z || k.r.w != r.w) return false;
			}
			return i == chain.Length;
		}

		internal abstract Shape2D Build(Transform t);

		internal static Vector2[] World(Transform t, IList<Vector2> local, Vector2 off)
		{
			var w = new Vector2[local.Count];
			for (int i = 0; i < w.Length; i++) w[i] = t.TransformPoint((Vector3)(local[i] + off));
			return w;
		}

		public bool OverlapPoint(Vector2 point) => Shape.Contains(point);
		public ColliderDistance2D Distance(Collider2D collider) => Physics2D.Distance(this, collider);
		public bool IsTouching(Collider2D collider) => Physics2D.IsTouching(this, collider);
		public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers) => Physics2D.IsTouchingLayers(this, layerMask);
	}

	public class BoxCollider2D : Collider2D
	{
		Vector2 sz = Vector2.one;
		float radius;
		public Vector2 size { get => sz; set { sz = value; version++; } }
		public float edgeRadius { get => radius; set { radius = value; version++; } }

		internal override Shape2D Build(Transform t)
		{
			Vector2 h = sz * 0.5f;
			return Shape2D.Loop(World(t, new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }, offset), radius);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		float r = 0.5f;
		public float radius { get => r; set { r = value; version++; } }

		internal override Shape2D Build(Transform t)
		{
			Vector3 s = t.lossyScale;
			return Shape2D.Circle(t.TransformPoint((Vector3)offset), r * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		Vector2[] pts = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
		float radius;
		public Vector2[] points { get => (Vector2[])pts.Clone(); set { pts = value == null || value.Length < 2 ? pts : (Vector2[])value.Clone(); version++; } }
		public int pointCount => pts.Length;
		public float edgeRadius { get => radius; set { radius = value; version++; } }

		internal override Shape2D Build(Transform t)
		{
			var s = new Shape2D { radius = radius };
			s.AddChain(World(t, pts, offset));
			return s;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		List<Vector2[]> paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

		public Vector2[] points { get => paths.Count > 0 ? GetPath(0) : new Vector2[0]; set { if (paths.Count == 0) paths.Add(null); SetPath(0, value); } }
		public int pathCount
		{
			get => paths.Count;
			set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); version++; }
		}
		public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
		public void SetPath(int index, Vector2[] points) { paths[index] = points == null ? new Vector2[0] : (Vector2[])points.Clone(); version++; }

		internal override Shape2D Build(Transform t)
		{
			var s = new Shape2D();
			foreach (var p in paths) if (p.Length > 0) s.AddLoop(World(t, p, offset));
			return s;
		}
	}
}
