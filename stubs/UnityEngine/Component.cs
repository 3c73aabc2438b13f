// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine): the part of a GameObject that scripts derive from, with coroutines and messages sent by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject s_pendingOwner;

		internal GameObject m_gameObject;
		internal bool m_awoken;     // Awake sent
		internal bool m_onEnabled;  // OnEnable sent and OnDisable not yet: enabled and live
		internal bool m_started;    // Start sent

		protected Component()
		{
			m_gameObject = s_pendingOwner;
			s_pendingOwner = null;
		}

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.m_transform;
		public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
		public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

		internal bool EnabledFlag => !(this is Behaviour b) || b.m_enabled;

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
		public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) => m_gameObject.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_gameObject.GetComponentsInChildren(includeInactive, results);
		public void GetComponentsInChildren<T>(List<T> results) => m_gameObject.GetComponentsInChildren(false, results);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_gameObject.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) => m_gameObject.GetComponentInParent<T>(includeInactive);
		public Component GetComponentInParent(Type type) => m_gameObject.GetComponentInParent(type, false);
		public T[] GetComponentsInParent<T>() => m_gameObject.GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => m_gameObject.GetComponentsInParent<T>(includeInactive);

		public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		/// <summary>Turning on a component of a live object sends OnEnable (once awakened); turning off sends OnDisable.</summary>
		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_gameObject == null || m_destroyed) return;
				if (value) EngineLoop.Wake(this);
				else EngineLoop.Sleep(this);
			}
		}

		public bool isActiveAndEnabled => m_onEnabled;
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		/// <summary>Runs the routine up to its first yield now; later steps run in the frame loop. Refused on an inactive object.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_gameObject == null || !m_gameObject.IsLive || m_destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!", this);
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null) return;
			foreach (var co in EngineLoop.s_coroutines.ToArray())
				if (co.owner == this && co.routine == routine && !co.done) EngineLoop.StopCoroutine(co);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this) EngineLoop.StopCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			foreach (var co in EngineLoop.s_coroutines.ToArray())
				if (co.owner == this && !co.done) EngineLoop.StopCoroutine(co);
		}

		public static void print(object message) => Debug.Log(message);
	}
}
