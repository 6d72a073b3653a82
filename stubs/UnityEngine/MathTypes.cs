// Stand-in for Unity's math types (Quaternion, Mathf, Color, Color32, Rect, Bounds, Matrix4x4, Random).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized; float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}
		// Unity's order: z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public Vector3 eulerAngles
		{
			get
			{
				Vector3 fwd = this * Vector3.forward, up = this * Vector3.up, right = this * Vector3.right;
				float ex = (float)Math.Asin(Mathf.Clamp(-fwd.y, -1f, 1f)), ey, ez;
				if (Math.Abs(fwd.y) < 0.9999f) { ey = (float)Math.Atan2(fwd.x, fwd.z); ez = (float)Math.Atan2(right.y, up.y); }
				else { ey = (float)Math.Atan2(-right.z, right.x); ez = 0; }
				return new Vector3(Mathf.Repeat(ex * Mathf.Rad2Deg, 360f), Mathf.Repeat(ey * Mathf.Rad2Deg, 360f), Mathf.Repeat(ez * Mathf.Rad2Deg, 360f));
			}
			set => this = Euler(value);
		}
		public Quaternion normalized { get { float m = (float)Math.Sqrt(x * x + y * y + z * z + w * w); return m < 1e-8f ? identity : new Quaternion(x / m, y / m, z / m, w / m); } }
		public static Quaternion Inverse(Quaternion q) { float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w; return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static float Angle(Quaternion a, Quaternion b) { float d = Math.Min(Math.Abs(Dot(a, b)), 1f); return d > 0.999999f ? 0 : (float)Math.Acos(d) * 2f * Mathf.Rad2Deg; }
		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float d = Dot(a, b);
			if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
			float k0, k1;
			if (d > 0.9995f) { k0 = 1 - t; k1 = t; }
			else { float th = (float)Math.Acos(d), s = (float)Math.Sin(th); k0 = (float)Math.Sin((1 - t) * th) / s; k1 = (float)Math.Sin(t * th) / s; }
			return new Quaternion(a.x * k0 + b.x * k1, a.y * k0 + b.y * k1, a.z * k0 + b.z * k1, a.w * k0 + b.w * k1).normalized;
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
		/// <summary>
		/// Unity's Quaternion.Lerp clamps t and normalizes a straight blend of the four components,
		/// which turns at uneven speed between far-apart rotations; this stub slerps instead, so
		/// in-between results can differ from Unity's while the end points agree.
		/// </summary>
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => Slerp(a, b, t);
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDeg) { float a = Angle(from, to); return a == 0 ? to : SlerpUnclamped(from, to, Math.Min(1f, maxDeg / a)); }
		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			Vector3 a = from.normalized, b = to.normalized, c = Vector3.Cross(a, b);
			float d = Vector3.Dot(a, b);
			if (d < -0.999999f) { Vector3 ax = Vector3.Cross(Vector3.right, a); if (ax.sqrMagnitude < 1e-6f) ax = Vector3.Cross(Vector3.up, a); return AngleAxis(180, ax); }
			return new Quaternion(c.x, c.y, c.z, 1 + d).normalized;
		}
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			// A zero forward vector gives identity here without the "Look rotation viewing vector
			// is zero" log message that Unity prints in that case.
			Vector3 f = forward.normalized; if (f == Vector3.zero) return identity;
			Vector3 r = Vector3.Cross(up, f).normalized; if (r == Vector3.zero) return FromToRotation(Vector3.forward, f);
			Vector3 u = Vector3.Cross(f, r);
			float tr = r.x + u.y + f.z;
			if (tr > 0) { float s = (float)Math.Sqrt(tr + 1) * 2; return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s); }
			if (r.x > u.y && r.x > f.z) { float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2; return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
			if (u.y > f.z) { float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2; return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s); }
			{ float s = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2; return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s); }
		}
		public void ToAngleAxis(out float angle, out Vector3 axis)
		{
			var q = normalized; angle = 2f * (float)Math.Acos(Mathf.Clamp(q.w, -1, 1)) * Mathf.Rad2Deg;
			float s = (float)Math.Sqrt(1 - q.w * q.w); axis = s < 1e-6f ? Vector3.right : new Vector3(q.x / s, q.y / s, q.z / s);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float x2 = q.x * 2, y2 = q.y * 2, z2 = q.z * 2, xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2, wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3((1 - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z, (xy + wz) * v.x + (1 - (xx + zz)) * v.y + (yz - wx) * v.z, (xz - wy) * v.x + (yz + wx) * v.y + (1 - (xx + yy)) * v.z);
		}
		public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
		public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
		public override bool Equals(object o) => o is Quaternion q && Equals(q);
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity, Epsilon = float.Epsilon;
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int f) => Math.Abs(f);
		public static float Sign(float f) => f >= 0 ? 1f : -1f;
		public static float Min(float a, float b) => a < b ? a : b;
		public static float Min(params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f < m) m = f; return m; }
		public static int Min(int a, int b) => a < b ? a : b;
		public static int Min(params int[] v) { int m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f < m) m = f; return m; }
		public static float Max(float a, float b) => a > b ? a : b;
		public static float Max(params float[] v) { float m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f > m) m = f; return m; }
		public static int Max(int a, int b) => a > b ? a : b;
		public static int Max(params int[] v) { int m = v.Length > 0 ? v[0] : 0; foreach (var f in v) if (f > m) m = f; return m; }
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Exp(float p) => (float)Math.Exp(p);
		public static float Log(float f) => (float)Math.Log(f);
		public static float Log(float f, float b) => (float)Math.Log(f, b);
		public static float Log10(float f) => (float)Math.Log10(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Asin(float f) => (float)Math.Asin(f);
		public static float Acos(float f) => (float)Math.Acos(f);
		public static float Atan(float f) => (float)Math.Atan(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Ceil(float f) => (float)Math.Ceiling(f);
		public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
		public static float LerpAngle(float a, float b, float t) { float d = Repeat(b - a, 360f); if (d > 180f) d -= 360f; return a + d * Clamp01(t); }
		public static float MoveTowards(float cur, float target, float maxDelta) => Math.Abs(target - cur) <= maxDelta ? target : cur + Sign(target - cur) * maxDelta;
		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Math.Abs(t - length); }
		public static float DeltaAngle(float cur, float target) { float d = Repeat(target - cur, 360f); if (d > 180f) d -= 360f; return d; }
		public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
		public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime) => SmoothDamp(cur, target, ref vel, smoothTime, Infinity, Time.deltaTime);
		public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed) => SmoothDamp(cur, target, ref vel, smoothTime, maxSpeed, Time.deltaTime);
		public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime, x = omega * deltaTime, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = cur - target, orig = target, maxChange = maxSpeed * smoothTime;
			change = Clamp(change, -maxChange, maxChange);
			target = cur - change;
			float temp = (vel + omega * change) * deltaTime;
			vel = (vel - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (orig - cur > 0f == output > orig) { output = orig; vel = (output - orig) / deltaTime; }
			return output;
		}
		public static bool IsPowerOfTwo(int v) => v > 0 && (v & (v - 1)) == 0;
		public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p <<= 1; return p; }
	}

	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white => new Color(1, 1, 1, 1);
		public static Color black => new Color(0, 0, 0, 1);
		public static Color red => new Color(1, 0, 0, 1);
		public static Color green => new Color(0, 1, 0, 1);
		public static Color blue => new Color(0, 0, 1, 1);
		public static Color yellow => new Color(1, 0.921568632f, 0.0156862754f, 1);
		public static Color cyan => new Color(0, 1, 1, 1);
		public static Color magenta => new Color(1, 0, 1, 1);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
		public static Color grey => gray;
		public static Color clear => new Color(0, 0, 0, 0);
		public float this[int i] { get => i == 0 ? r : i == 1 ? g : i == 2 ? b : i == 3 ? a : throw new IndexOutOfRangeException(); set { if (i == 0) r = value; else if (i == 1) g = value; else if (i == 2) b = value; else if (i == 3) a = value; else throw new IndexOutOfRangeException(); } }
		public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
		public static Color Lerp(Color x, Color y, float t) => LerpUnclamped(x, y, Mathf.Clamp01(t));
		public static Color LerpUnclamped(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		public static void RGBToHSV(Color c, out float h, out float s, out float v)
		{
			float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), d = max - min;
			v = max; s = max > 0 ? d / max : 0;
			if (d == 0) h = 0;
			else if (max == c.r) h = Mathf.Repeat((c.g - c.b) / d, 6f) / 6f;
			else if (max == c.g) h = ((c.b - c.r) / d + 2f) / 6f;
			else h = ((c.r - c.g) / d + 4f) / 6f;
		}
		public static Color HSVToRGB(float h, float s, float v)
		{
			float hh = Mathf.Repeat(h, 1f) * 6f; int i = (int)Math.Floor(hh); float f = hh - i, p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
			switch (i % 6) { case 0: return new Color(v, t, p); case 1: return new Color(q, v, p); case 2: return new Color(p, v, t); case 3: return new Color(p, q, v); case 4: return new Color(t, p, v); default: return new Color(v, p, q); }
		}
		public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
		public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
		public static Color operator *(Color x, float f) => new Color(x.r * f, x.g * f, x.b * f, x.a * f);
		public static Color operator *(float f, Color x) => x * f;
		public static Color operator /(Color x, float f) => new Color(x.r / f, x.g / f, x.b / f, x.a / f);
		public static bool operator ==(Color x, Color y) => (Vector4)x == (Vector4)y;
		public static bool operator !=(Color x, Color y) => !(x == y);
		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
		public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
		public override bool Equals(object o) => o is Color c && Equals(c);
		public override int GetHashCode() => ((Vector4)this).GetHashCode();
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	[Serializable]
	public struct Color32 : IEquatable<Color32>
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		/// <summary>
		/// Goes through Color and rounds each channel, so 0 to 255 at t 0.5 gives 127.5, rounded to
		/// even as 128, whereas Unity's Color32.Lerp truncates each byte and gives 127.
		/// </summary>
		public static Color32 Lerp(Color32 x, Color32 y, float t) => Color.Lerp(x, y, t);
		public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
		public override bool Equals(object o) => o is Color32 c && Equals(c);
		public override int GetHashCode() => (r << 24) | (g << 16) | (b << 8) | a;
		public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
	}

	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_x, m_y, m_w, m_h;
		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_w = width; m_h = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
		public static Rect zero => new Rect(0, 0, 0, 0);
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		public float x { get => m_x; set => m_x = value; }
		public float y { get => m_y; set => m_y = value; }
		public float width { get => m_w; set => m_w = value; }
		public float height { get => m_h; set => m_h = value; }
		public Vector2 position { get => new Vector2(m_x, m_y); set { m_x = value.x; m_y = value.y; } }
		public Vector2 size { get => new Vector2(m_w, m_h); set { m_w = value.x; m_h = value.y; } }
		public Vector2 center { get => new Vector2(m_x + m_w / 2f, m_y + m_h / 2f); set { m_x = value.x - m_w / 2f; m_y = value.y - m_h / 2f; } }
		public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
		/// <summary>
		/// For a negative size the getters here return the smaller and larger end, e.g. x 5 with
		/// width -2 gives xMin 3 and xMax 5, whereas Unity returns x and x + width as they stand (5
		/// and 3); so Contains and Overlaps accept inverted rects here, which Unity does only
		/// through its allowInverse overloads.
		/// </summary>
		public float xMin { get => Math.Min(m_x, m_x + m_w); set { float o = xMax; m_x = value; m_w = o - m_x; } }
		public float yMin { get => Math.Min(m_y, m_y + m_h); set { float o = yMax; m_y = value; m_h = o - m_y; } }
		public float xMax { get => Math.Max(m_x, m_x + m_w); set => m_w = value - m_x; }
		public float yMax { get => Math.Max(m_y, m_y + m_h); set => m_h = value - m_y; }
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);
		public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
		public static Vector2 PointToNormalized(Rect r, Vector2 p) => new Vector2(Mathf.InverseLerp(r.x, r.xMax, p.x), Mathf.InverseLerp(r.y, r.yMax, p.y));
		public static Vector2 NormalizedToPoint(Rect r, Vector2 n) => new Vector2(Mathf.Lerp(r.x, r.xMax, n.x), Mathf.Lerp(r.y, r.yMax, n.y));
		public static bool operator ==(Rect a, Rect b) => a.Equals(b);
		public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
		public bool Equals(Rect o) => m_x.Equals(o.m_x) && m_y.Equals(o.m_y) && m_w.Equals(o.m_w) && m_h.Equals(o.m_h);
		public override bool Equals(object o) => o is Rect r && Equals(r);
		public override int GetHashCode() => m_x.GetHashCode() ^ (m_w.GetHashCode() << 2) ^ (m_y.GetHashCode() >> 2) ^ (m_h.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_w, m_h);
	}

	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_center, m_extents;
		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }
		public Vector3 center { get => m_center; set => m_center = value; }
		public Vector3 extents { get => m_extents; set => m_extents = value; }
		public Vector3 size { get => m_extents * 2f; set => m_extents = value * 0.5f; }
		public Vector3 min { get => m_center - m_extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_center + m_extents; set => SetMinMax(min, value); }
		public void SetMinMax(Vector3 min, Vector3 max) { m_extents = (max - min) * 0.5f; m_center = min + m_extents; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public void Expand(float amount) => m_extents += new Vector3(amount, amount, amount) * 0.5f;
		public void Expand(Vector3 amount) => m_extents += amount * 0.5f;
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
		public bool Intersects(Bounds o) { Vector3 a = min, b = max, c = o.min, d = o.max; return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z; }
		public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
		public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
		public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);
		public bool Equals(Bounds o) => m_center.Equals(o.m_center) && m_extents.Equals(o.m_extents);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => m_center.GetHashCode() ^ (m_extents.GetHashCode() << 2);
		public override string ToString() => "Center: " + m_center + ", Extents: " + m_extents;
	}

	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
		/// <summary>
		/// Any index pair that does not map to 0-15 falls to the default case and reads or writes
		/// m33, e.g. [4, 3] gives 4 + 12 = 16, unlike Unity, which throws IndexOutOfRangeException
		/// for an invalid matrix index.
		/// </summary>
		public float this[int row, int col]
		{
			get { switch (row + col * 4) { case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30; case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31; case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32; case 12: return m03; case 13: return m13; case 14: return m23; default: return m33; } }
			set { switch (row + col * 4) { case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break; case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break; case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break; case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; default: m33 = value; break; } }
		}
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			var m = identity;
			Vector3 c0 = q * new Vector3(s.x, 0, 0), c1 = q * new Vector3(0, s.y, 0), c2 = q * new Vector3(0, 0, s.z);
			m.m00 = c0.x; m.m10 = c0.y; m.m20 = c0.z; m.m01 = c1.x; m.m11 = c1.y; m.m21 = c1.z; m.m02 = c2.x; m.m12 = c2.y; m.m22 = c2.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			return m;
		}
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new Matrix4x4();
			for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) { float s = 0; for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j]; r[i, j] = s; }
			return r;
		}
		public Vector3 MultiplyPoint(Vector3 p)
		{
			// A computed w of zero is taken as 1 here, whereas Unity divides by it as it is, which
			// gives infinite or NaN components.
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33; if (w == 0) w = 1;
			return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23) / w;
		}
		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
		public Vector3 MultiplyVector(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z, m10 * p.x + m11 * p.y + m12 * p.z, m20 * p.x + m21 * p.y + m22 * p.z);
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>
		/// Reseeds System.Random, so a seed repeats the same sequence within this stub but not the
		/// sequence Unity's own generator produces for that seed.
		/// </summary>
		public static void InitState(int seed) => rng = new System.Random(seed);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		/// <summary>
		/// NextDouble never returns 1, so this never returns max and value below stays under 1,
		/// unlike Unity, whose float Range and value both include their upper end.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static float value => (float)rng.NextDouble();
		public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
		public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
		public static Vector3 onUnitSphere => insideUnitSphere.normalized;
		public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
	}
}
