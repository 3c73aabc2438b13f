// Stand-in for Unity's 2D physics (engine): world-space collider shapes and the geometry behind the queries (sweeps, distances, overlaps).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A collider's shape in world space: a circle, or closed polygon paths (flat x,y pairs).</summary>
	internal sealed class Shape2D
	{
		public bool IsCircle;
		public double Cx, Cy, Radius;
		public List<double[]> Paths = new List<double[]>();
		public double MinX = double.MaxValue, MinY = double.MaxValue, MaxX = double.MinValue, MaxY = double.MinValue;

		public static Shape2D Circle(double cx, double cy, double r)
		{
			return new Shape2D { IsCircle = true, Cx = cx, Cy = cy, Radius = r, MinX = cx - r, MaxX = cx + r, MinY = cy - r, MaxY = cy + r };
		}

		public void AddPath(double[] xy)
		{
			if (xy.Length < 4) return;
			Paths.Add(xy);
			for (int i = 0; i < xy.Length; i += 2)
			{
				MinX = Math.Min(MinX, xy[i]); MaxX = Math.Max(MaxX, xy[i]);
				MinY = Math.Min(MinY, xy[i + 1]); MaxY = Math.Max(MaxY, xy[i + 1]);
			}
		}

		public bool IsEmpty => !IsCircle && Paths.Count == 0;

		/// <summary>Even-odd test over all paths.</summary>
		public bool Contains(double px, double py)
		{
			if (IsCircle) return Sq(px - Cx) + Sq(py - Cy) <= Radius * Radius;
			bool inside = false;
			foreach (var p in Paths)
			{
				int n = p.Length / 2;
				for (int i = 0, j = n - 1; i < n; j = i++)
				{
					double xi = p[2 * i], yi = p[2 * i + 1], xj = p[2 * j], yj = p[2 * j + 1];
					if ((yi > py) != (yj > py) && px < (xj - xi) * (py - yi) / (yj - yi) + xi)
						inside = !inside;
				}
			}
			return inside;
		}

		/// <summary>
		/// Signed distance from a point to the outline (negative inside) and the closest outline point.
		/// </summary>
		public double SignedDistance(double px, double py, out double qx, out double qy)
		{
			if (IsCircle)
			{
				double dx = px - Cx, dy = py - Cy, d = Math.Sqrt(dx * dx + dy * dy);
				if (d < 1e-12) { dx = 0; dy = 1; d = 1; }
				qx = Cx + dx / d * Radius; qy = Cy + dy / d * Radius;
				return Math.Sqrt(Sq(px - Cx) + Sq(py - Cy)) - Radius;
			}
			double best = double.MaxValue; qx = px; qy = py;
			foreach (var p in Paths)
			{
				int n = p.Length / 2;
				for (int i = 0; i < n; i++)
				{
					int j = (i + 1) % n;
					ClosestOnSegment(px, py, p[2 * i], p[2 * i + 1], p[2 * j], p[2 * j + 1], out var cx, out var cy);
					double d2 = Sq(px - cx) + Sq(py - cy);
					if (d2 < best) { best = d2; qx = cx; qy = cy; }
				}
			}
			double dist = Math.Sqrt(best);
			return Contains(px, py) ? -dist : dist;
		}

		/// <summary>
		/// First contact of a circle of radius r moving from p along the unit direction d, for a start
		/// that is clear of the shape: travel t (≤ maxT), outward normal and contact point on the outline.
		/// </summary>
		public bool Sweep(double px, double py, double dx, double dy, double r, double maxT,
			out double t, out double nx, out double ny, out double qx, out double qy)
		{
			t = double.MaxValue; nx = ny = qx = qy = 0;
			if (IsCircle)
			{
				if (!RayCircle(px, py, dx, dy, Cx, Cy, Radius + r, out var tc) || tc > maxT) return false;
				t = tc;
				double cx = px + dx * t - Cx, cy = py + dy * t - Cy, l = Math.Sqrt(cx * cx + cy * cy);
				nx = cx / l; ny = cy / l; qx = Cx + nx * Radius; qy = Cy + ny * Radius;
				return true;
			}
			bool found = false;
			foreach (var p in Paths)
			{
				int n = p.Length / 2;
				for (int i = 0; i < n; i++)
				{
					int j = (i + 1) % n;
					double ax = p[2 * i], ay = p[2 * i + 1], bx = p[2 * j], by = p[2 * j + 1];
					double ex = bx - ax, ey = by - ay, len = Math.Sqrt(ex * ex + ey * ey);
					if (len > 1e-12)
					{
						// the edge's side facing the start point, pushed out by r
						double enx = -ey / len, eny = ex / len;
						double side = (px - ax) * enx + (py - ay) * eny;
						if (side < 0) { enx = -enx; eny = -eny; side = -side; }
						double closing = -(dx * enx + dy * eny);
						if (side >= r && closing > 1e-12)
						{
							double te = (side - r) / closing;
							double cx = px + dx * te, cy = py + dy * te;
							double s = ((cx - ax) * ex + (cy - ay) * ey) / (len * len);
							if (s >= 0 && s <= 1 && te < t && te <= maxT)
							{
								t = te; nx = enx; ny = eny; qx = ax + ex * s; qy = ay + ey * s; found = true;
							}
						}
					}
					// the edge's first corner (each corner is the first of one edge)
					if (RayCircle(px, py, dx, dy, ax, ay, r, out var tv) && tv < t && tv <= maxT)
					{
						double cx = px + dx * tv - ax, cy = py + dy * tv - ay, l = Math.Sqrt(cx * cx + cy * cy);
						t = tv; nx = cx / l; ny = cy / l; qx = ax; qy = ay; found = true;
					}
				}
			}
			return found;
		}

		/// <summary>True when the two shapes share some area (or touch within a hair).</summary>
		public bool Overlaps(Shape2D o)
		{
			if (MaxX < o.MinX || o.MaxX < MinX || MaxY < o.MinY || o.MaxY < MinY) return false;
			if (IsCircle && o.IsCircle) return Sq(Cx - o.Cx) + Sq(Cy - o.Cy) < Sq(Radius + o.Radius);
			if (IsCircle) return o.SignedDistance(Cx, Cy, out _, out _) < Radius;
			if (o.IsCircle) return SignedDistance(o.Cx, o.Cy, out _, out _) < o.Radius;
			foreach (var a in Paths)
				foreach (var b in o.Paths)
					if (EdgesCross(a, b)) return true;
			o.Centre(out var ox, out var oy);
			Centre(out var sx, out var sy);
			return Contains(ox, oy) || o.Contains(sx, sy) || Contains(o.Paths[0][0], o.Paths[0][1]) || o.Contains(Paths[0][0], Paths[0][1]);
		}

		/// <summary>Vertex average of the first path (inside a convex outline).</summary>
		void Centre(out double x, out double y)
		{
			var p = Paths[0];
			x = y = 0;
			for (int i = 0; i < p.Length; i += 2) { x += p[i]; y += p[i + 1]; }
			x /= p.Length / 2; y /= p.Length / 2;
		}

		static bool EdgesCross(double[] a, double[] b)
		{
			int n = a.Length / 2, m = b.Length / 2;
			for (int i = 0; i < n; i++)
			{
				int i2 = (i + 1) % n;
				for (int k = 0; k < m; k++)
				{
					int k2 = (k + 1) % m;
					if (SegmentsCross(a[2 * i], a[2 * i + 1], a[2 * i2], a[2 * i2 + 1], b[2 * k], b[2 * k + 1], b[2 * k2], b[2 * k2 + 1]))
						return true;
				}
			}
			return false;
		}

		// proper crossings only: edges that merely touch or lie along each other don't count
		static bool SegmentsCross(double ax, double ay, double bx, double by, double cx, double cy, double dx, double dy)
		{
			double d1 = Cross(dx - cx, dy - cy, ax - cx, ay - cy), d2 = Cross(dx - cx, dy - cy, bx - cx, by - cy);
			double d3 = Cross(bx - ax, by - ay, cx - ax, cy - ay), d4 = Cross(bx - ax, by - ay, dx - ax, dy - ay);
			return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
		}

		static double Cross(double ax, double ay, double bx, double by) => ax * by - ay * bx;
		static double Sq(double v) => v * v;

		static void ClosestOnSegment(double px, double py, double ax, double ay, double bx, double by, out double qx, out double qy)
		{
			double ex = bx - ax, ey = by - ay, l2 = ex * ex + ey * ey;
			double s = l2 < 1e-24 ? 0 : Math.Clamp(((px - ax) * ex + (py - ay) * ey) / l2, 0, 1);
			qx = ax + ex * s; qy = ay + ey * s;
		}

		/// <summary>Entry distance of a ray from outside a circle.</summary>
		static bool RayCircle(double px, double py, double dx, double dy, double cx, double cy, double r, out double t)
		{
			t = 0;
			double mx = px - cx, my = py - cy;
			double b = mx * dx + my * dy, c = mx * mx + my * my - r * r;
			if (c > 0 && b > 0) return false;
			double disc = b * b - c;
			if (disc < 0) return false;
			t = -b - Math.Sqrt(disc);
			return t >= 0;
		}
	}
}
