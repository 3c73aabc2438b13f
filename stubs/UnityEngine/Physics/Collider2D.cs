// Stand-in for Unity's 2D colliders and Rigidbody2D (engine): shapes placed in world space by their transforms, found by Physics2D.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		// every collider ever made; dead ones are dropped when listed
		static readonly List<Collider2D> s_all = new List<Collider2D>();

		static Collider2D() { Physics2D.Hook(); }

		protected Collider2D() { lock (s_all) s_all.Add(this); }

		/// <summary>Enabled colliders on active scene objects (not prefabs), in creation order.</summary>
		internal static List<Collider2D> Live()
		{
			var live = new List<Collider2D>();
			lock (s_all)
			{
				s_all.RemoveAll(c => c == null);
				foreach (var c in s_all)
					if (c.enabled && c.gameObject.IsLive)
						live.Add(c);
			}
			return live;
		}

		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

		/// <summary>World-space axis-aligned box around the shape (zero while disabled).</summary>
		public Bounds bounds
		{
			get
			{
				var s = enabled && gameObject.activeInHierarchy ? WorldShape() : null;
				if (s == null || s.IsEmpty) return new Bounds(transform.position, Vector3.zero);
				var min = new Vector3((float)s.MinX, (float)s.MinY, transform.position.z);
				var max = new Vector3((float)s.MaxX, (float)s.MaxY, transform.position.z);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		internal abstract Shape2D WorldShape();

		/// <summary>Local collider points (offset added) taken to world space by the transform.</summary>
		internal double[] ToWorld(Vector2[] local)
		{
			var t = transform;
			var xy = new double[local.Length * 2];
			for (int i = 0; i < local.Length; i++)
			{
				var w = t.TransformPoint(new Vector3(local[i].x + offset.x, local[i].y + offset.y, 0f));
				xy[2 * i] = w.x;
				xy[2 * i + 1] = w.y;
			}
			return xy;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Shape2D WorldShape()
		{
			float x = size.x / 2, y = size.y / 2;
			var s = new Shape2D();
			s.AddPath(ToWorld(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }));
			return s;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		/// <summary>Centre from the transform; the radius grows with the larger of the x/y scales.</summary>
		internal override Shape2D WorldShape()
		{
			var c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
			var ls = transform.lossyScale;
			return Shape2D.Circle(c.x, c.y, radius * System.Math.Max(System.Math.Abs(ls.x), System.Math.Abs(ls.y)));
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		// each SetPath swaps in a new array, so a clone sharing it with its prefab stays separate
		Vector2[][] paths = { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

		public int pathCount
		{
			get => paths.Length;
			set
			{
				var p = new Vector2[value][];
				for (int i = 0; i < value; i++) p[i] = i < paths.Length ? paths[i] : new Vector2[0];
				paths = p;
			}
		}

		public Vector2[] points
		{
			get => paths.Length > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0];
			set { paths = new[] { (Vector2[])value.Clone() }; }
		}

		public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();

		public void SetPath(int index, Vector2[] points)
		{
			var p = (Vector2[][])paths.Clone();
			p[index] = (Vector2[])points.Clone();
			paths = p;
		}

		internal override Shape2D WorldShape()
		{
			var s = new Shape2D();
			foreach (var p in paths)
				if (p.Length >= 3) s.AddPath(ToWorld(p));
			return s;
		}
	}

	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	/// <summary>No dynamics: a body only makes its colliders (on its object and below) take part in trigger events.</summary>
	public class Rigidbody2D : Component
	{
		public RigidbodyType2D bodyType;

		public bool isKinematic
		{
			get => bodyType == RigidbodyType2D.Kinematic;
			set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
		}
	}
}
