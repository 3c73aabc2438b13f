// Stand-in for Unity's Resources and asset types (engine): prefabs registered by the host, text assets read from Resources/ beside the program, a blank placeholder for any other asset (sprite, texture, audio clip...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public string text => Encoding.UTF8.GetString(m_bytes);
		public byte[] bytes => (byte[])m_bytes.Clone();
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		internal int m_width, m_height;
		protected Texture() { m_width = m_height = 100; }
		public virtual int width { get => m_width; set => m_width = value; }
		public virtual int height { get => m_height; set => m_height = value; }
	}

	/// <summary>Pixels are not kept: a texture is its size only.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_width = width; m_height = height; }
		Texture2D() : this(100, 100) { }
	}

	/// <summary>A sprite: a rectangle of a texture, sized in world units by pixelsPerUnit (a placeholder is 100x100 pixels at 100 per unit: 1x1).</summary>
	public sealed class Sprite : Object
	{
		Texture2D m_texture;
		Rect m_rect;
		Vector2 m_pivot;          // normalized
		float m_pixelsPerUnit = 100f;

		Sprite() : this(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f) { }

		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			m_texture = texture; m_rect = rect; m_pivot = pivot; m_pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite(texture, rect, pivot, pixelsPerUnit) { name = texture != null ? texture.name : string.Empty };

		public Texture2D texture => m_texture;
		public Rect rect => m_rect;
		public Rect textureRect => m_rect;
		public float pixelsPerUnit => m_pixelsPerUnit;
		/// <summary>In pixels from the rect's bottom-left corner, as Unity's.</summary>
		public Vector2 pivot => Vector2.Scale(m_pivot, m_rect.size);
		/// <summary>Local bounds in world units around the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				var size = m_rect.size / m_pixelsPerUnit;
				var center = Vector2.Scale(new Vector2(0.5f, 0.5f) - m_pivot, size);
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
			}
		}
	}

	public sealed class AudioClip : Object
	{
		AudioClip() { }
		public float length => 0f;
		public int samples => 0;
		public int channels => 1;
		public int frequency => 44100;
	}

	/// <summary>
	/// Load(path): first an asset the host registered under that path (Register), then a text asset from a
	/// file under AppContext.BaseDirectory/Resources/ (path + .txt, .json, .bytes, .csv or .xml), and for any other
	/// asset type asked for by type (Sprite, Texture2D, AudioClip, Material...) a blank placeholder named after the path.
	/// Anything else is null, as for a missing resource.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };

		static string Normalize(string path) => (path ?? string.Empty).Replace('\\', '/').Trim().Trim('/');

		/// <summary>Host: makes an asset loadable at path. A GameObject becomes a prefab (out of the scene: no messages, not found by FindObjectsOfType).</summary>
		public static void Register(string path, Object asset)
		{
			if ((object)asset == null) throw new ArgumentNullException(nameof(asset));
			if (asset is GameObject go && !go.m_isAsset)
			{
				EngineLoop.SetSceneFlags(go, true, false);
				EngineLoop.RefreshHierarchy(go);
			}
			if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(Normalize(path));
			s_registered[Normalize(path)] = asset;
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance ?? typeof(Object);
			path = Normalize(path);
			if (s_registered.TryGetValue(path, out var reg) && Object.Alive(reg) && type.IsInstanceOfType(reg)) return reg;
			string key = type.FullName + ":" + path;
			if (s_loaded.TryGetValue(key, out var cached) && Object.Alive(cached)) return cached;

			Object result = null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
				foreach (var ext in s_textExtensions)
				{
					var file = Path.Combine(dir, path + ext);
					if (File.Exists(file)) { result = new TextAsset(File.ReadAllBytes(file)); break; }
				}
			}
			else if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type) && typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				try { result = (Object)Activator.CreateInstance(type, true); }
				catch (Exception) { result = null; }
			}
			if (result == null) return null;
			result.name = Path.GetFileName(path);
			s_loaded[key] = result;
			return result;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			path = Normalize(path);
			return s_registered.Where(kv => (path.Length == 0 || kv.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) && kv.Value is T)
				.Select(kv => (T)kv.Value).ToArray();
		}

		internal static IEnumerable<Object> RegisteredAssets() => s_registered.Values.ToList();

		internal static void Reset()
		{
			s_registered.Clear();
			s_loaded.Clear();
		}
	}
}
