// Stand-in for Unity's GameObject (engine): components, Transform hierarchy, active state with Awake/OnEnable/OnDisable, tags, layers, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;        // a prefab (registered with Resources or made by EngineLoop.NewPrefab): no messages, not found
		internal bool m_dontDestroy;    // survives SceneManager.LoadScene
		internal bool m_beingDestroyed;
		internal string m_tag = "Untagged";

		/// <summary>
		/// Any int is accepted as a layer here; Unity allows only 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, true) { }

		public GameObject(string name, params Type[] components) : this(name, components != null && components.Contains(typeof(RectTransform)), true)
		{
			if (components == null) return;
			foreach (var t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		internal GameObject(string name, bool rectTransform, bool inScene)
		{
			this.name = name;
			m_transform = (Transform)EngineLoop.CreateComponent(rectTransform ? typeof(RectTransform) : typeof(Transform), this);
			m_components.Add(m_transform);
			if (inScene) EngineLoop.AddToScene(new[] { this });
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public bool activeSelf => m_activeSelf;
		/// <summary>Active itself and all its parents, and in the scene (a prefab asset is never active in the hierarchy).</summary>
		public bool activeInHierarchy => !m_isAsset && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy);
		/// <summary>In the scene, not destroyed, active in the hierarchy: receives messages.</summary>
		internal bool IsLive => !m_destroyed && activeInHierarchy;

		/// <summary>
		/// Any string is accepted as a tag here; Unity throws a UnityException when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		public bool CompareTag(string tag) => m_tag == tag;

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			EngineLoop.RefreshHierarchy(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (componentType == null) throw new ArgumentNullException(nameof(componentType));
			if (m_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
			{
				Debug.LogError("AddComponent: " + componentType.Name + " is not a concrete Component type.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_transform is RectTransform)) ReplaceTransformWithRect();
				return componentType.IsInstanceOfType(m_transform) ? m_transform : null;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added.");
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);

			var c = EngineLoop.CreateComponent(componentType, this);
			m_components.Add(c);
			EngineLoop.Track(c);
			EngineLoop.Wake(c);
			return c;
		}

		void ReplaceTransformWithRect()
		{
			var old = m_transform;
			var rt = (RectTransform)EngineLoop.CreateComponent(typeof(RectTransform), this);
			var lp = old.m_localPosition;
			rt.m_parent = old.m_parent;
			if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
			rt.m_children.AddRange(old.m_children);
			foreach (var ch in rt.m_children) ch.m_parent = rt;
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.LP = lp;
			m_components[m_components.IndexOf(old)] = rt;
			m_transform = rt;
			old.m_destroyed = true;
		}

		// ---- component queries -------------------------------------------------------------------

		public T GetComponent<T>()
		{
			foreach (var c in m_components)
				if (c is T t && !c.m_destroyed) return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type type) => m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();

		IEnumerable<GameObject> Subtree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in m_transform.m_children.ToArray())
				foreach (var go in child.m_gameObject.Subtree(includeInactive))
					yield return go;
		}

		IEnumerable<GameObject> Ancestry()
		{
			for (var t = m_transform; t != null; t = t.m_parent) yield return t.m_gameObject;
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (var go in Subtree(includeInactive))
			{
				var c = go.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) =>
			Subtree(includeInactive).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Subtree(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
			Subtree(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();

		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive)
		{
			foreach (var go in Ancestry())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				var c = go.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}
		public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
		public Component GetComponentInParent(Type type, bool includeInactive) =>
			Ancestry().Where(go => includeInactive || go.activeInHierarchy).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);

		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) =>
			Ancestry().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();

		// ---- messages ----------------------------------------------------------------------------

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

		/// <summary>Calls the named method (private too) on every MonoBehaviour of this object, if the object is active.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy && !m_destroyed)
				foreach (var c in m_components.ToArray())
					if (c is MonoBehaviour && !c.m_destroyed)
						received |= EngineLoop.SendNamed(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>For engine stand-ins (physics trigger events): calls the named method on every awakened component of this object, enabled or not.</summary>
		public void BroadcastToBehaviours(string method, object arg)
		{
			if (m_destroyed) return;
			foreach (var c in m_components.ToArray())
				if (!(c is Transform) && !c.m_destroyed && c.m_awoken)
					EngineLoop.SendNamed(c, method, arg);
		}

		// ---- finding -----------------------------------------------------------------------------

		/// <summary>An active object by name, or by a path "a/b" from a root.</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains('/'))
			{
				var path = name.TrimStart('/');
				foreach (var root in EngineLoop.s_objects.Where(g => g.m_transform.m_parent == null && g.activeInHierarchy).ToArray())
				{
					var first = path.Split('/')[0];
					if (root.name != first) continue;
					var rest = path.Substring(first.Length).TrimStart('/');
					var t = rest.Length == 0 ? root.m_transform : root.m_transform.Find(rest);
					if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
				}
				return null;
			}
			return EngineLoop.s_objects.FirstOrDefault(g => g.name == name && !g.m_destroyed && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		/// <summary>
		/// A tag that is not defined gives null here, and an empty array in FindGameObjectsWithTag
		/// below; Unity throws for such a tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) =>
			EngineLoop.s_objects.FirstOrDefault(g => g.m_tag == tag && !g.m_destroyed && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			EngineLoop.s_objects.Where(g => g.m_tag == tag && !g.m_destroyed && g.activeInHierarchy).ToArray();
	}
}
