// Stand-in for Unity's value types (engine): Color, Color32, Rect, RectOffset, Bounds, AnimationCurve, Keyframe, Gradient, LayerMask and Random.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
		public static Color cyan => new Color(0f, 1f, 1f, 1f);
		public static Color magenta => new Color(1f, 0f, 1f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);

		public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Color LerpUnclamped(Color a, Color b, float t) =>
			new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

		public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
		public static Color operator *(Color a, Color b) => new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
		public static Color operator *(Color a, float f) => new Color(a.r * f, a.g * f, a.b * f, a.a * f);
		public static Color operator *(float f, Color a) => new Color(a.r * f, a.g * f, a.b * f, a.a * f);
		public static Color operator /(Color a, float f) => new Color(a.r / f, a.g / f, a.b / f, a.a / f);
		public static bool operator ==(Color l, Color r) => (Vector4)l == (Vector4)r;
		public static bool operator !=(Color l, Color r) => !(l == r);
		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

		public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
		public override bool Equals(object other) => other is Color c && Equals(c);
		public override int GetHashCode() => ((Vector4)this).GetHashCode();
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public override string ToString() => string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
	}

	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin, m_YMin, m_Width, m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

		public static Rect zero => new Rect(0f, 0f, 0f, 0f);
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

		public float x { get => m_XMin; set => m_XMin = value; }
		public float y { get => m_YMin; set => m_YMin = value; }
		public float width { get => m_Width; set => m_Width = value; }
		public float height { get => m_Height; set => m_Height = value; }
		public Vector2 position { get => new Vector2(m_XMin, m_YMin); set { m_XMin = value.x; m_YMin = value.y; } }
		public Vector2 size { get => new Vector2(m_Width, m_Height); set { m_Width = value.x; m_Height = value.y; } }
		public Vector2 center
		{
			get => new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f);
			set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
		}
		public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
		public float xMin { get => m_XMin; set { float old = xMax; m_XMin = value; m_Width = old - m_XMin; } }
		public float yMin { get => m_YMin; set { float old = yMax; m_YMin = value; m_Height = old - m_YMin; } }
		public float xMax { get => m_Width + m_XMin; set => m_Width = value - m_XMin; }
		public float yMax { get => m_Height + m_YMin; set => m_Height = value - m_YMin; }

		public void Set(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);
		public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;

		public static bool operator ==(Rect a, Rect b) => a.m_XMin == b.m_XMin && a.m_YMin == b.m_YMin && a.m_Width == b.m_Width && a.m_Height == b.m_Height;
		public static bool operator !=(Rect a, Rect b) => !(a == b);
		public bool Equals(Rect o) => this == o;
		public override bool Equals(object other) => other is Rect r && this == r;
		public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

		public int horizontal => left + right;
		public int vertical => top + bottom;
		public override string ToString() => string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
	}

	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
		public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
		public void Expand(float amount) { amount *= 0.5f; m_Extents += new Vector3(amount, amount, amount); }
		public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }
		public bool Contains(Vector3 p)
		{
			var lo = min; var hi = max;
			return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
		}
		public bool Intersects(Bounds b)
		{
			var lo = min; var hi = max; var blo = b.min; var bhi = b.max;
			return lo.x <= bhi.x && hi.x >= blo.x && lo.y <= bhi.y && hi.y >= blo.y && lo.z <= bhi.z && hi.z >= blo.z;
		}
		public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);

		public static bool operator ==(Bounds a, Bounds b) => a.m_Center == b.m_Center && a.m_Extents == b.m_Extents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);
		public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
		public override bool Equals(object other) => other is Bounds b && Equals(b);
		public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
		public override string ToString() => string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	/// <summary>Keys joined by cubic Hermite pieces from their tangents (as Unity's curves); clamped outside the keys.</summary>
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() { m_keys = new Keyframe[0]; }

		public Keyframe[] keys
		{
			get => (Keyframe[])m_keys.Clone();
			set
			{
				var k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
				m_keys = k;
			}
		}
		public int length => m_keys.Length;
		public Keyframe this[int index] => m_keys[index];

		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		public int AddKey(Keyframe key)
		{
			var list = new List<Keyframe>(m_keys);
			if (list.Exists(k => k.time == key.time)) return -1;
			list.Add(key);
			keys = list.ToArray();
			return Array.FindIndex(m_keys, k => k.time == key.time);
		}

		public float Evaluate(float time)
		{
			var k = m_keys;
			if (k.Length == 0) return 0f;
			if (k.Length == 1 || time <= k[0].time) return k[0].value;
			if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 0;
			while (i < k.Length - 2 && time >= k[i + 1].time) i++;
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
			new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
	}

	public enum GradientMode { Blend = 0, Fixed = 1 }

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	/// <summary>Colour and alpha keys; Evaluate blends linearly between them (Fixed mode: the key at or after t). Default: opaque white.</summary>
	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public GradientMode mode;

		public GradientColorKey[] colorKeys
		{
			get => (GradientColorKey[])m_colorKeys.Clone();
			set { var k = (GradientColorKey[])value.Clone(); Array.Sort(k, (p, q) => p.time.CompareTo(q.time)); m_colorKeys = k; }
		}
		public GradientAlphaKey[] alphaKeys
		{
			get => (GradientAlphaKey[])m_alphaKeys.Clone();
			set { var k = (GradientAlphaKey[])value.Clone(); Array.Sort(k, (p, q) => p.time.CompareTo(q.time)); m_alphaKeys = k; }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

		public Color Evaluate(float time)
		{
			var c = Pick(m_colorKeys.Length, i => m_colorKeys[i].time, time, out int i0, out int i1, out float f);
			Color col = c ? Color.LerpUnclamped(m_colorKeys[i0].color, m_colorKeys[i1].color, f) : Color.white;
			var a = Pick(m_alphaKeys.Length, i => m_alphaKeys[i].time, time, out int j0, out int j1, out float g);
			col.a = a ? m_alphaKeys[j0].alpha + (m_alphaKeys[j1].alpha - m_alphaKeys[j0].alpha) * g : 1f;
			return col;
		}

		bool Pick(int n, Func<int, float> timeOf, float t, out int i0, out int i1, out float f)
		{
			i0 = i1 = 0; f = 0f;
			if (n == 0) return false;
			if (t <= timeOf(0)) return true;
			if (t >= timeOf(n - 1)) { i0 = i1 = n - 1; return true; }
			int i = 0;
			while (i < n - 2 && t > timeOf(i + 1)) i++;
			i0 = i; i1 = i + 1;
			if (mode == GradientMode.Fixed) { i0 = i1; return true; }
			float span = timeOf(i1) - timeOf(i0);
			f = span > 0f ? (t - timeOf(i0)) / span : 1f;
			return true;
		}
	}

	/// <summary>Layer bits; layer names are Unity's built-in ones plus any name first asked for, given the next free user layer (8..31).</summary>
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		static readonly string[] s_names = new string[32];
		static LayerMask()
		{
			s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
		}

		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_names[layer] ?? string.Empty : string.Empty;

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_names)
			{
				int i = Array.IndexOf(s_names, layerName);
				if (i >= 0) return i;
				// An unknown name takes the next free user layer in this stub, unlike Unity, which
				// returns -1 for any name not set up as a layer in the project. The name then
				// keeps that layer for the rest of the run.
				for (int l = 8; l < 32; l++)
					if (s_names[l] == null) { s_names[l] = layerName; return l; }
				return -1;
			}
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (var n in layerNames)
			{
				int l = NameToLayer(n);
				if (l != -1) mask |= 1 << l;
			}
			return mask;
		}
	}

	public static class Random
	{
		static System.Random s_rng = new System.Random();

		public static void InitState(int seed) { s_rng = new System.Random(seed); }

		/// <summary>A float in [min, max] (both ends included, as Unity's).</summary>
		public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);
		/// <summary>An int in [min, max) (max excluded, as Unity's); min when max &lt;= min.</summary>
		public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
		/// <summary>
		/// NextDouble stays below 1, so this stub reaches 1 only through float rounding, and the
		/// float Range reaches max the same way. Unity's Random.value and float Random.Range both
		/// include their top end.
		/// </summary>
		public static float value => (float)s_rng.NextDouble();

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = s_rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(s_rng.NextDouble());
				return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = s_rng.NextDouble() * 2 - 1, a = s_rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(1 - z * z);
				return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
			}
		}

		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(s_rng.NextDouble(), 1.0 / 3.0);
	}
}
