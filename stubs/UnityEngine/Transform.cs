// Stand-in for Unity's Transform and RectTransform (engine): parent/child hierarchy with local position, rotation and scale composed into world space; RectTransform keeps anchors, pivot and size as plain values (no layout).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		protected Transform() { }

		/// <summary>The local position as stored; RectTransform derives it from its anchored position.</summary>
		internal virtual Vector3 LP { get => m_localPosition; set => m_localPosition = value; }

		internal virtual void CopyLocalTo(Transform t)
		{
			t.m_localPosition = m_localPosition;
			t.m_localRotation = m_localRotation;
			t.m_localScale = m_localScale;
		}

		internal static Vector3 Div(Vector3 a, Vector3 b) =>
			new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);

		public Vector3 localPosition { get => LP; set => LP = value; }
		public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value.normalized; }
		public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
		public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_parent == null ? LP : m_parent.TransformPoint(LP);
			set => LP = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).normalized;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		/// <summary>World scale as the product of the local scales (rotation skew ignored).</summary>
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(LP, m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = LP + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var l = m_parent == null ? p : m_parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(m_localRotation) * (l - LP), m_localScale);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));

		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public Vector3 TransformVector(Vector3 v)
		{
			var w = m_localRotation * Vector3.Scale(m_localScale, v);
			return m_parent == null ? w : m_parent.TransformVector(w);
		}
		public Vector3 InverseTransformVector(Vector3 v)
		{
			var l = m_parent == null ? v : m_parent.InverseTransformVector(v);
			return Div(Quaternion.Inverse(m_localRotation) * l, m_localScale);
		}

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo) =>
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
		public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		// ---- hierarchy ---------------------------------------------------------------------------

		public Transform parent { get => m_parent; set => SetParent(value, true); }

		public Transform root
		{
			get
			{
				var t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount => m_children.Count;

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
			return m_children[index];
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p == m_parent) return;
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
				return;
			}
			var wp = position; var wr = rotation; var ws = lossyScale;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
				EngineLoop.SetSceneFlags(m_gameObject, p.m_gameObject.m_isAsset, p.m_gameObject.m_dontDestroy);
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				m_localScale = p == null ? ws : Div(ws, p.lossyScale);
			}
			EngineLoop.RefreshHierarchy(m_gameObject);
		}

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.m_parent)
				if (t == p) return true;
			return false;
		}

		public Transform Find(string n)
		{
			if (n == null) return null;
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t.m_children)
					if (c.m_gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public int GetSiblingIndex() => m_parent == null ? EngineLoop.RootIndex(this) : m_parent.m_children.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here, while Unity reorders root objects among the
			// scene's roots.
			if (m_parent == null) return;
			var list = m_parent.m_children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public void DetachChildren()
		{
			foreach (var c in m_children.ToArray()) c.SetParent(null, true);
		}

		/// <summary>The children, in order (a copy taken when the loop starts).</summary>
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	/// <summary>
	/// Keeps Unity's stored values (anchorMin/Max, pivot, sizeDelta, anchoredPosition); the local position
	/// is the anchor reference point in the parent's rect plus anchoredPosition. No layout is run.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_anchoredPosition;

		RectTransform() { }

		Rect ParentRect => m_parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

		Vector2 AnchorReference
		{
			get
			{
				if (!(m_parent is RectTransform)) return Vector2.zero;
				var pr = ParentRect;
				var aMin = pr.min + Vector2.Scale(m_anchorMin, pr.size);
				var aMax = pr.min + Vector2.Scale(m_anchorMax, pr.size);
				return new Vector2(aMin.x + (aMax.x - aMin.x) * m_pivot.x, aMin.y + (aMax.y - aMin.y) * m_pivot.y);
			}
		}

		internal override Vector3 LP
		{
			get { var r = AnchorReference; return new Vector3(r.x + m_anchoredPosition.x, r.y + m_anchoredPosition.y, m_localPosition.z); }
			set { var r = AnchorReference; m_anchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_localPosition = new Vector3(0f, 0f, value.z); }
		}

		internal override void CopyLocalTo(Transform t)
		{
			base.CopyLocalTo(t);
			if (t is RectTransform r)
			{
				r.m_anchorMin = m_anchorMin; r.m_anchorMax = m_anchorMax; r.m_pivot = m_pivot;
				r.m_sizeDelta = m_sizeDelta; r.m_anchoredPosition = m_anchoredPosition;
			}
		}

		public Vector2 anchoredPosition { get => m_anchoredPosition; set => m_anchoredPosition = value; }
		public Vector3 anchoredPosition3D
		{
			get => new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_localPosition.z);
			set { m_anchoredPosition = value; m_localPosition.z = value.z; }
		}
		public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
		public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
		public Vector2 pivot { get => m_pivot; set => m_pivot = value; }
		public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }

		public Vector2 offsetMin
		{
			get => m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
			set
			{
				var d = value - offsetMin;
				m_sizeDelta -= d;
				m_anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get => m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
			set
			{
				var d = value - offsetMax;
				m_sizeDelta += d;
				m_anchoredPosition += Vector2.Scale(d, m_pivot);
			}
		}

		/// <summary>The rectangle in local space: its size from the parent's size and the anchors plus sizeDelta, placed by the pivot.</summary>
		public Rect rect
		{
			get
			{
				var ps = ParentRect.size;
				var size = Vector2.Scale(ps, m_anchorMax - m_anchorMin) + m_sizeDelta;
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			var ps = ParentRect.size;
			var sd = m_sizeDelta;
			sd[i] = size - ps[i] * (m_anchorMax[i] - m_anchorMin[i]);
			m_sizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			var aMin = m_anchorMin; aMin[axis] = anchor; m_anchorMin = aMin;
			var aMax = m_anchorMax; aMax[axis] = anchor; m_anchorMax = aMax;
			var sd = m_sizeDelta; sd[axis] = size; m_sizeDelta = sd;
			var ap = m_anchoredPosition;
			ap[axis] = end ? -inset - size * (1f - m_pivot[axis]) : inset + size * m_pivot[axis];
			m_anchoredPosition = ap;
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		/// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		/// <summary>
		/// Does nothing here because no layout is kept, while Unity recomputes the rect transform's
		/// cached values.
		/// </summary>
		public void ForceUpdateRectTransforms() { }
	}
}
