// Stand-in for Unity's Camera (engine): no drawing; an orthographic view that converts between screen and world points from its transform, viewport rect and Screen size.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		/// <summary>Normalised viewport rectangle on the screen.</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		static readonly List<Camera> s_all = new List<Camera>();

		public Camera() { lock (s_all) s_all.Add(this); }

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				lock (s_all)
				{
					s_all.RemoveAll(c => c == null);
					foreach (var c in s_all)
						if (c.enabled && c.gameObject.IsLive && c.gameObject.tag == "MainCamera")
							return c;
				}
				return null;
			}
		}

		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float aspect => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;

		/// <summary>Screen pixels (z = distance in front of the camera) to world space.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var pr = pixelRect;
			float vx = (position.x - pr.x) / pr.width * 2f - 1f;
			float vy = (position.y - pr.y) / pr.height * 2f - 1f;
			var local = new Vector3(vx * orthographicSize * aspect, vy * orthographicSize, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>World space to screen pixels; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var pr = pixelRect;
			float vx = local.x / (orthographicSize * aspect), vy = local.y / orthographicSize;
			return new Vector3(pr.x + (vx + 1f) / 2f * pr.width, pr.y + (vy + 1f) / 2f * pr.height, local.z);
		}
	}
}
