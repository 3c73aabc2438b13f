// Stand-in for Unity's Physics2D queries and trigger events (engine): circle overlap and circle cast over the live colliders, OnTriggerEnter2D on new overlaps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Vector2 centroid { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; internal set; }
		public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Transform transform => collider != null ? collider.transform : null;

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		/// <summary>A start this close to an outline counts as touching it (true normal, distance 0).</summary>
		const double TouchTolerance = 1e-5;

		static readonly int[] s_ignoredLayers = new int[32];
		static HashSet<Pair> s_overlapping = new HashSet<Pair>();
		static bool s_hooked;

		/// <summary>Colliders in the layer mask that the circle overlaps (touching counts), up to the array's length.</summary>
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			int count = 0;
			foreach (var c in Collider2D.Live())
			{
				if (count >= results.Length) break;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var s = c.WorldShape();
				if (s.IsEmpty || !NearBox(s, point.x, point.y, radius)) continue;
				if (s.SignedDistance(point.x, point.y, out _, out _) < radius + TouchTolerance)
					results[count++] = c;
			}
			return count;
		}

		/// <summary>
		/// Sweeps a circle from origin along direction (normalised here) up to distance and reports each
		/// collider in the mask at its first contact, nearest first, up to the array's length: centroid is
		/// the circle's centre at contact, point the contact on the collider, normal the collider's outward
		/// normal there. A collider the start circle already overlaps is hit at distance 0 with the normal
		/// set against the direction; one it just touches is hit at distance 0 with its true normal.
		/// </summary>
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			double ox = origin.x, oy = origin.y, r = radius;
			double len = Math.Sqrt((double)direction.x * direction.x + (double)direction.y * direction.y);
			double dx = len > 0 ? direction.x / len : 0, dy = len > 0 ? direction.y / len : 0;
			double maxT = len > 0 ? distance : 0;
			var found = new List<(double t, RaycastHit2D hit)>();
			foreach (var c in Collider2D.Live())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var s = c.WorldShape();
				if (s.IsEmpty) continue;
				double sep = s.SignedDistance(ox, oy, out var qx, out var qy);
				double t, nx, ny;
				if (sep < r - TouchTolerance)
				{
					t = 0; nx = -dx; ny = -dy;
				}
				else if (sep <= r + TouchTolerance)
				{
					t = 0;
					double l = Math.Sqrt((ox - qx) * (ox - qx) + (oy - qy) * (oy - qy));
					nx = (ox - qx) / l; ny = (oy - qy) / l;
				}
				else if (!s.Sweep(ox, oy, dx, dy, r, maxT, out t, out nx, out ny, out qx, out qy))
					continue;
				found.Add((t, new RaycastHit2D
				{
					collider = c,
					centroid = new Vector2((float)(ox + dx * t), (float)(oy + dy * t)),
					point = new Vector2((float)qx, (float)qy),
					normal = new Vector2((float)nx, (float)ny),
					distance = (float)t,
					fraction = double.IsInfinity(maxT) || maxT <= 0 ? 0f : (float)(t / maxT),
				}));
			}
			// OrderBy is stable: equal distances keep collider order
			int n = 0;
			foreach (var f in found.OrderBy(f => f.t))
			{
				if (n >= results.Length) break;
				results[n++] = f.hit;
			}
			return n;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { s_ignoredLayers[layer1] |= 1 << layer2; s_ignoredLayers[layer2] |= 1 << layer1; }
			else { s_ignoredLayers[layer1] &= ~(1 << layer2); s_ignoredLayers[layer2] &= ~(1 << layer1); }
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_ignoredLayers[layer1] & (1 << layer2)) != 0;

		static bool NearBox(Shape2D s, double x, double y, double r) =>
			x + r >= s.MinX - TouchTolerance && x - r <= s.MaxX + TouchTolerance && y + r >= s.MinY - TouchTolerance && y - r <= s.MaxY + TouchTolerance;

		internal static void Hook()
		{
			if (s_hooked) return;
			s_hooked = true;
			EngineLoop.AfterFixedUpdate += CheckTriggers;
		}

		/// <summary>
		/// After each fixed step: pairs of live colliders where one is a trigger and one has a body
		/// (not the same body), on layers that collide, that overlap now but did not at the last check
		/// get OnTriggerEnter2D(other) on each side's behaviours.
		/// </summary>
		static void CheckTriggers()
		{
			var live = Collider2D.Live();
			var shapes = new Shape2D[live.Count];
			var bodies = new Rigidbody2D[live.Count];
			for (int i = 0; i < live.Count; i++)
				bodies[i] = live[i].attachedRigidbody;
			var now = new HashSet<Pair>();
			var entered = new List<Pair>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (bodies[i] == null && bodies[j] == null) continue;
					if ((object)bodies[i] == bodies[j]) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					var si = shapes[i] ??= a.WorldShape();
					var sj = shapes[j] ??= b.WorldShape();
					if (si.IsEmpty || sj.IsEmpty || !si.Overlaps(sj)) continue;
					var p = new Pair(a, b);
					now.Add(p);
					if (!s_overlapping.Contains(p)) entered.Add(p);
				}
			}
			s_overlapping = now;
			foreach (var p in entered)
			{
				if (p.A != null && p.B != null) p.A.gameObject.BroadcastToBehaviours("OnTriggerEnter2D", p.B);
				if (p.A != null && p.B != null) p.B.gameObject.BroadcastToBehaviours("OnTriggerEnter2D", p.A);
			}
		}

		readonly struct Pair : IEquatable<Pair>
		{
			public readonly Collider2D A, B;
			public Pair(Collider2D a, Collider2D b) { A = a; B = b; }
			public bool Equals(Pair o) => (ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B)) || (ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A));
			public override bool Equals(object obj) => obj is Pair p && Equals(p);
			public override int GetHashCode() => RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
		}
	}
}
