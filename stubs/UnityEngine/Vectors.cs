// Stand-in for Unity's vector types (Vector2, Vector3, Vector4, Vector2Int): value math as Unity does it; Json.NET writes Vector2 and Vector3 as their components.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable, System.Runtime.Serialization.DataContract]
	public struct Vector2 : IEquatable<Vector2>
	{
		[System.Runtime.Serialization.DataMember] public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public float this[int i] { get => i == 0 ? x : i == 1 ? y : throw new IndexOutOfRangeException(); set { if (i == 0) x = value; else if (i == 1) y = value; else throw new IndexOutOfRangeException(); } }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 up => new Vector2(0, 1);
		public static Vector2 down => new Vector2(0, -1);
		public static Vector2 left => new Vector2(-1, 0);
		public static Vector2 right => new Vector2(1, 0);
		public static Vector2 positiveInfinity => new Vector2(float.PositiveInfinity, float.PositiveInfinity);
		public static Vector2 negativeInfinity => new Vector2(float.NegativeInfinity, float.NegativeInfinity);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public float sqrMagnitude => x * x + y * y;
		public Vector2 normalized { get { var v = this; v.Normalize(); return v; } }
		public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; } else { x = 0; y = 0; } }
		public void Set(float nx, float ny) { x = nx; y = ny; }
		public void Scale(Vector2 s) { x *= s.x; y *= s.y; }
		public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float SqrMagnitude(Vector2 a) => a.sqrMagnitude;
		public static float Angle(Vector2 from, Vector2 to)
		{
			float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (d < 1e-15f) return 0;
			return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}
		/// <summary>
		/// Math.Sign gives 0 when the cross term is 0, where Unity's Mathf.Sign gives 1, so for
		/// opposite vectors such as (1,0) and (-1,0) Angle is 180 but this returns 0, while Unity
		/// returns 180.
		/// </summary>
		public static float SignedAngle(Vector2 from, Vector2 to) => Angle(from, to) * Math.Sign(from.x * to.y - from.y * to.x);
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		public static Vector2 MoveTowards(Vector2 cur, Vector2 target, float maxDelta)
		{
			Vector2 d = target - cur; float m = d.magnitude;
			if (m <= maxDelta || m == 0) return target;
			return cur + d / m * maxDelta;
		}
		public static Vector2 ClampMagnitude(Vector2 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
		public static Vector2 Reflect(Vector2 dir, Vector2 n) => -2f * Dot(n, dir) * n + dir;
		public static Vector2 Perpendicular(Vector2 v) => new Vector2(-v.y, v.x);
		public static Vector2 Min(Vector2 a, Vector2 b) => new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
		public static Vector2 Max(Vector2 a, Vector2 b) => new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
		/// <summary>
		/// Each axis goes through Mathf.SmoothDamp on its own, so a finite maxSpeed limits each
		/// component separately, whereas Unity limits the length of the whole change; a diagonal
		/// move can therefore go faster here than in Unity.
		/// </summary>
		public static Vector2 SmoothDamp(Vector2 cur, Vector2 target, ref Vector2 vel, float smoothTime, float maxSpeed = float.PositiveInfinity, float deltaTime = -1)
		{
			if (deltaTime < 0) deltaTime = Time.deltaTime;
			float vx = vel.x, vy = vel.y;
			var r = new Vector2(Mathf.SmoothDamp(cur.x, target.x, ref vx, smoothTime, maxSpeed, deltaTime), Mathf.SmoothDamp(cur.y, target.y, ref vy, smoothTime, maxSpeed, deltaTime));
			vel = new Vector2(vx, vy);
			return r;
		}
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.x / b.x, a.y / b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector4 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);
		public bool Equals(Vector2 o) => x.Equals(o.x) && y.Equals(o.y);
		public override bool Equals(object o) => o is Vector2 v && Equals(v);
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
		public override string ToString() => ToString("F1");
		public string ToString(string f) => "(" + x.ToString(f, CultureInfo.InvariantCulture) + ", " + y.ToString(f, CultureInfo.InvariantCulture) + ")";
	}

	[Serializable, System.Runtime.Serialization.DataContract]
	public struct Vector3 : IEquatable<Vector3>
	{
		[System.Runtime.Serialization.DataMember] public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
		public float this[int i] { get => i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException(); set { if (i == 0) x = value; else if (i == 1) y = value; else if (i == 2) z = value; else throw new IndexOutOfRangeException(); } }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 back => new Vector3(0, 0, -1);
		public static Vector3 positiveInfinity => new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		public static Vector3 negativeInfinity => new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized => Normalize(this);
		public void Normalize() => this = Normalize(this);
		public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
		public void Set(float nx, float ny, float nz) { x = nx; y = ny; z = nz; }
		public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Magnitude(Vector3 a) => a.magnitude;
		public static float SqrMagnitude(Vector3 a) => a.sqrMagnitude;
		public static float Angle(Vector3 from, Vector3 to)
		{
			float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (d < 1e-15f) return 0;
			return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}
		/// <summary>
		/// As in the Vector2 form, Math.Sign turns a zero triple product into 0, so from (1,0,0) to
		/// (-1,0,0) about axis (0,0,1) this gives 0 and Unity gives 180.
		/// </summary>
		public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis) => Angle(from, to) * Math.Sign(Dot(axis, Cross(from, to)));
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		/// <summary>
		/// This stub interpolates in a straight line; Unity's Slerp turns the direction along the
		/// arc and blends the lengths, so from (1,0,0) to (0,1,0) at t = 0.5 this gives
		/// (0.5,0.5,0), length about 0.707, where Unity gives about (0.707,0.707,0), length 1.
		/// </summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => Lerp(a, b, t);
		public static Vector3 MoveTowards(Vector3 cur, Vector3 target, float maxDelta)
		{
			Vector3 d = target - cur; float m = d.magnitude;
			if (m <= maxDelta || m == 0) return target;
			return cur + d / m * maxDelta;
		}
		public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
		public static Vector3 Reflect(Vector3 dir, Vector3 n) => -2f * Dot(n, dir) * n + dir;
		public static Vector3 Project(Vector3 v, Vector3 n) { float s = Dot(n, n); return s < 1e-15f ? zero : n * Dot(v, n) / s; }
		public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		/// <summary>
		/// Per axis as in the Vector2 form, so with a finite maxSpeed the change can exceed Unity's
		/// limit, which caps the length of the whole change vector rather than each component.
		/// </summary>
		public static Vector3 SmoothDamp(Vector3 cur, Vector3 target, ref Vector3 vel, float smoothTime, float maxSpeed = float.PositiveInfinity, float deltaTime = -1)
		{
			if (deltaTime < 0) deltaTime = Time.deltaTime;
			float vx = vel.x, vy = vel.y, vz = vel.z;
			var r = new Vector3(Mathf.SmoothDamp(cur.x, target.x, ref vx, smoothTime, maxSpeed, deltaTime), Mathf.SmoothDamp(cur.y, target.y, ref vy, smoothTime, maxSpeed, deltaTime), Mathf.SmoothDamp(cur.z, target.z, ref vz, smoothTime, maxSpeed, deltaTime));
			vel = new Vector3(vx, vy, vz);
			return r;
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
		public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
		public bool Equals(Vector3 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
		public override bool Equals(object o) => o is Vector3 v && Equals(v);
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		public override string ToString() => ToString("F1");
		public string ToString(string f) => "(" + x.ToString(f, CultureInfo.InvariantCulture) + ", " + y.ToString(f, CultureInfo.InvariantCulture) + ", " + z.ToString(f, CultureInfo.InvariantCulture) + ")";
	}

	[Serializable]
	public struct Vector4 : IEquatable<Vector4>
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public Vector4(float x, float y, float z) : this(x, y, z, 0) { }
		public float this[int i] { get => i == 0 ? x : i == 1 ? y : i == 2 ? z : i == 3 ? w : throw new IndexOutOfRangeException(); set { if (i == 0) x = value; else if (i == 1) y = value; else if (i == 2) z = value; else if (i == 3) w = value; else throw new IndexOutOfRangeException(); } }
		public static Vector4 zero => new Vector4(0, 0, 0, 0);
		public static Vector4 one => new Vector4(1, 1, 1, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z + w * w);
		public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
		public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
		public static bool operator ==(Vector4 a, Vector4 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);
		public bool Equals(Vector4 o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
		public override bool Equals(object o) => o is Vector4 v && Equals(v);
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		public override string ToString() => "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture) + ", " + z.ToString("F1", CultureInfo.InvariantCulture) + ", " + w.ToString("F1", CultureInfo.InvariantCulture) + ")";
	}
}
