// Stand-in for Unity's drawing components (engine): Renderer, SpriteRenderer, LineRenderer, TextMesh and ParticleSystem hold the values set on them; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;

		/// <summary>World-space box of what would be drawn; a plain renderer draws nothing at its position.</summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		/// <summary>The sprite's local box (a missing sprite counts as one unit square) taken to world space.</summary>
		public override Bounds bounds
		{
			get
			{
				var local = sprite != null ? sprite.bounds : new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
				float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue, z = 0f;
				for (int i = 0; i < 4; i++)
				{
					float x = local.center.x + (i % 2 == 0 ? -0.5f : 0.5f) * local.size.x;
					float y = local.center.y + (i < 2 ? -0.5f : 0.5f) * local.size.y;
					var w = transform.TransformPoint(new Vector3(x, y, local.center.z));
					minX = Mathf.Min(minX, w.x); maxX = Mathf.Max(maxX, w.x);
					minY = Mathf.Min(minY, w.y); maxY = Mathf.Max(maxY, w.y);
					z = w.z;
				}
				return new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, z), new Vector3(maxX - minX, maxY - minY, 0f));
			}
		}
	}

	public class LineRenderer : Renderer
	{
		public Color startColor = Color.white;
		public Color endColor = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		Color startColor = Color.white;

		public MainModule main => new MainModule(this);

		/// <summary>A view onto the system's main settings; setting through a copy changes the system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }

			public MinMaxGradient startColor
			{
				get => new MinMaxGradient(system.startColor);
				set => system.startColor = value.color;
			}
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}
	}
}
