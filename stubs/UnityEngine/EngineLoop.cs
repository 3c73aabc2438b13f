// Stand-in for Unity's player loop (engine): the host runs frames; messages, coroutines, deferred Destroy and scene loads happen here in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// One frame (RunFrame): OnFrame handlers and NextFrame actions; Start for behaviours not yet started;
	/// zero or more fixed steps of Time.fixedDeltaTime (FixedUpdate, WaitForFixedUpdate coroutines,
	/// AfterFixedUpdate); Update; coroutines (null, numbers, WaitForSeconds, custom yields); LateUpdate;
	/// OnGUI; WaitForEndOfFrame coroutines; deferred Destroy (OnDisable, OnDestroy); a requested scene load.
	/// Exceptions thrown by a message or coroutine are logged and the frame goes on.
	/// </summary>
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Component> s_components = new List<Component>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<Action> s_nextFrame = new List<Action>();
		static readonly object s_nextFrameLock = new object();
		static long s_fixedStep;
		static bool s_inEndOfFrame;
		static string s_pendingScene;
		static int s_pendingSceneIndex;

		/// <summary>Service stand-ins deliver queued answers here, at the start of a frame.</summary>
		public static event Action OnFrame;
		/// <summary>Called after FixedUpdate in each fixed step (physics trigger checks).</summary>
		public static event Action AfterFixedUpdate;
		/// <summary>Set by the host: SceneManager.LoadScene calls it (with the scene name) to build the scene anew.</summary>
		public static Action<string> SceneLoader;
		/// <summary>Scene names by build index, for SceneManager.LoadScene(int) and Scene.buildIndex.</summary>
		public static string[] SceneNames = { "Main" };

		/// <summary>Live scene objects (roots and children, active or not), in creation order.</summary>
		public static IReadOnlyList<GameObject> Objects => s_objects.Where(o => !o.m_destroyed).ToList();

		/// <summary>Run once at the start of the next frame (callable from any thread).</summary>
		public static void NextFrame(Action action)
		{
			if (action == null) return;
			lock (s_nextFrameLock) s_nextFrame.Add(action);
		}

		/// <summary>Makes the root of a prefab: not in the scene, so components added to it (or to children parented under it) get no messages until instantiated. Register it with Resources.Register.</summary>
		public static GameObject NewPrefab(string name)
		{
			var go = new GameObject(name, false, false);
			go.m_isAsset = true;
			return go;
		}

		/// <summary>Moves Time.realtimeSinceStartup forward (tests: time passing while no frames run).</summary>
		public static void SkipRealtime(float seconds) { Time.s_realtimeOffset += seconds; }

		// ---- the frame ---------------------------------------------------------------------------

		public static void RunFrame(float deltaTime)
		{
			float dt = Math.Max(0f, Math.Min(deltaTime, Time.maximumDeltaTime));
			Time.BeginFrame(dt);
			Input.BeginFrame();

			Guard(() => OnFrame?.Invoke(), null);
			List<Action> actions;
			lock (s_nextFrameLock) { actions = new List<Action>(s_nextFrame); s_nextFrame.Clear(); }
			foreach (var a in actions) Guard(a, null);

			RunStarts();

			double fdt = Math.Max(0.0001, Time.fixedDeltaTime);
			while (Time.s_fixedTime + fdt <= Time.s_time + 1e-7)
			{
				Time.s_fixedTime += fdt;
				s_fixedStep++;
				Time.s_inFixedStep = true;
				try
				{
					SendToAll(m => m.FixedUpdate, true);
					foreach (var co in s_coroutines.ToArray())
						if (!co.done && co.wait == Coroutine.Wait.FixedUpdate && s_fixedStep > co.fixedStep) Resume(co);
					Guard(() => AfterFixedUpdate?.Invoke(), null);
				}
				finally { Time.s_inFixedStep = false; }
			}

			RunStarts();
			SendToAll(m => m.Update, true);
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.done || Time.s_frameCount < co.readyFrame) continue;
				if (co.wait == Coroutine.Wait.NextFrame || (co.wait == Coroutine.Wait.Seconds && Time.s_time >= co.until)) Resume(co);
			}
			SendToAll(m => m.LateUpdate, true);
			SendToAll(m => m.OnGUI, true);
			GUI.EndFrame();

			s_inEndOfFrame = true;
			try
			{
				foreach (var co in s_coroutines.ToArray())
					if (!co.done && co.wait == Coroutine.Wait.EndOfFrame && Time.s_frameCount >= co.readyFrame) Resume(co);
			}
			finally { s_inEndOfFrame = false; }

			RunDestroys();
			if (s_pendingScene != null) LoadPendingScene();

			s_components.RemoveAll(c => c.m_destroyed);
			s_coroutines.RemoveAll(c => c.done);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var c in s_components.ToArray())
				{
					if (c.m_started || !c.m_onEnabled || c.m_destroyed) continue;
					c.m_started = true;
					any = true;
					Send(c, Messages.Of(c.GetType()).Start, null);
				}
				if (!any) break;
			}
		}

		static void SendToAll(Func<Messages, MethodInfo> pick, bool startedOnly)
		{
			foreach (var c in s_components.ToArray())
			{
				if (c.m_destroyed || !c.m_onEnabled || (startedOnly && !c.m_started)) continue;
				var m = pick(Messages.Of(c.GetType()));
				if (m != null) Send(c, m, null);
			}
		}

		/// <summary>Host pause/resume: OnApplicationFocus and OnApplicationPause on every awakened component of active objects.</summary>
		public static void SendApplicationPause(bool paused)
		{
			Application.isFocused = !paused;
			if (paused) { SendAppMessage("OnApplicationFocus", false); SendAppMessage("OnApplicationPause", true); }
			else { SendAppMessage("OnApplicationPause", false); SendAppMessage("OnApplicationFocus", true); }
		}

		/// <summary>Host quit: OnApplicationQuit on every awakened component of active objects, then every object is destroyed (OnDisable, OnDestroy).</summary>
		public static void SendApplicationQuit()
		{
			SendAppMessage("OnApplicationQuit", null);
			DestroyAll();
		}

		static void SendAppMessage(string name, object arg)
		{
			foreach (var c in s_components.ToArray())
				if (!c.m_destroyed && c.m_awoken && c.m_gameObject.IsLive) SendNamed(c, name, arg);
		}

		/// <summary>Tests: destroys every object (with OnDisable/OnDestroy) and clears the engine's static state (time, input, queues, registered prefabs, loaded PlayerPrefs, Social.Active). OnFrame/AfterFixedUpdate subscribers and SceneLoader stay.</summary>
		public static void Reset()
		{
			DestroyAll();
			foreach (var asset in Resources.RegisteredAssets()) DestroyNow(asset);
			s_objects.Clear();
			s_components.Clear();
			foreach (var co in s_coroutines) co.done = true;
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			lock (s_nextFrameLock) s_nextFrame.Clear();
			s_pendingScene = null;
			s_fixedStep = 0;
			Time.Reset();
			Input.Reset();
			GUI.EndFrame();
			Resources.Reset();
			PlayerPrefs.Reset();
			SystemInfo.Reset();
			DeviceFolder.Reset();
			Application.Reset();
			Social.Reset();
			SceneManager.Reset();
		}

		static void DestroyAll()
		{
			foreach (var go in s_objects.Where(g => g.m_transform.m_parent == null).ToArray()) DestroyNow(go);
		}

		// ---- objects and components --------------------------------------------------------------

		internal static Component CreateComponent(Type type, GameObject owner)
		{
			var previous = Component.s_pendingOwner;
			Component.s_pendingOwner = owner;
			try
			{
				var c = (Component)Activator.CreateInstance(type, true);
				c.m_gameObject = owner;
				return c;
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			finally { Component.s_pendingOwner = previous; }
		}

		internal static void Track(Component c)
		{
			if (!(c is Transform)) s_components.Add(c);
		}

		internal static void AddToScene(IEnumerable<GameObject> objects)
		{
			foreach (var go in objects)
			{
				go.m_isAsset = false;
				if (!s_objects.Contains(go)) s_objects.Add(go);
				foreach (var c in go.m_components)
					if (!(c is Transform) && !s_components.Contains(c)) s_components.Add(c);
			}
		}

		static List<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject>();
			void Walk(Transform t) { list.Add(t.m_gameObject); foreach (var ch in t.m_children.ToArray()) Walk(ch); }
			Walk(root.m_transform);
			return list;
		}

		/// <summary>Parenting or DontDestroyOnLoad: the whole hierarchy takes the prefab and keep-on-load flags.</summary>
		internal static void SetSceneFlags(GameObject root, bool asset, bool dontDestroy)
		{
			foreach (var go in Subtree(root))
			{
				go.m_dontDestroy = dontDestroy;
				if (go.m_isAsset == asset) continue;
				go.m_isAsset = asset;
				if (asset) s_objects.Remove(go);
				else AddToScene(new[] { go });
			}
		}

		internal static int RootIndex(Transform t) =>
			s_objects.Where(o => o.m_transform.m_parent == null && !o.m_destroyed).Select(o => o.m_transform).ToList().IndexOf(t);

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (var go in s_objects.ToArray())
			{
				if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		/// <summary>Awake (once) and OnEnable for a component whose object is live.</summary>
		internal static void Wake(Component c)
		{
			if (c.m_destroyed || c is Transform) return;
			var go = c.m_gameObject;
			if (!go.IsLive) return;
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				Send(c, Messages.Of(c.GetType()).Awake, null);
			}
			if (!c.m_destroyed && go.IsLive && !c.m_onEnabled && c.EnabledFlag)
			{
				c.m_onEnabled = true;
				Send(c, Messages.Of(c.GetType()).OnEnable, null);
			}
		}

		internal static void Sleep(Component c)
		{
			if (!c.m_onEnabled) return;
			c.m_onEnabled = false;
			Send(c, Messages.Of(c.GetType()).OnDisable, null);
		}

		/// <summary>After an active-state or parent change: wakes what became live, disables what stopped being live (and stops its coroutines).</summary>
		internal static void RefreshHierarchy(GameObject root)
		{
			foreach (var go in Subtree(root))
			{
				if (go.m_destroyed) continue;
				foreach (var c in go.m_components.ToArray())
				{
					if (c is Transform || c.m_destroyed) continue;
					if (go.IsLive) Wake(c); else Sleep(c);
				}
				if (!go.IsLive) StopCoroutinesOf(go);
			}
		}

		static void StopCoroutinesOf(GameObject go)
		{
			foreach (var co in s_coroutines.ToArray())
				if (!co.done && co.owner.m_gameObject == go) StopCoroutine(co);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (obj.m_destroyed) return;
			s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_time + Math.Max(0f, t)));
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var due = s_destroyQueue.Where(p => p.Value <= Time.s_time + 1e-9).ToList();
				if (due.Count == 0) break;
				s_destroyQueue.RemoveAll(p => p.Value <= Time.s_time + 1e-9);
				foreach (var p in due) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.m_destroyed) return;
			switch (o)
			{
				case GameObject go:
					if (go.m_beingDestroyed) return;
					var all = Subtree(go);
					foreach (var g in all) g.m_beingDestroyed = true;
					foreach (var g in all)
						foreach (var c in g.m_components.ToArray())
							if (!(c is Transform)) Sleep(c);
					foreach (var g in all) StopCoroutinesOf(g);
					foreach (var g in all)
						foreach (var c in g.m_components.ToArray())
							if (!(c is Transform) && c.m_awoken && !c.m_destroyed) Send(c, Messages.Of(c.GetType()).OnDestroy, null);
					var parent = go.m_transform.m_parent;
					parent?.m_children.Remove(go.m_transform);
					go.m_transform.m_parent = null;
					foreach (var g in all)
					{
						foreach (var c in g.m_components) c.m_destroyed = true;
						g.m_destroyed = true;
						s_objects.Remove(g);
					}
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component comp:
					Sleep(comp);
					foreach (var co in s_coroutines.ToArray())
						if (!co.done && co.owner == comp) StopCoroutine(co);
					if (comp.m_awoken) Send(comp, Messages.Of(comp.GetType()).OnDestroy, null);
					comp.m_destroyed = true;
					comp.m_gameObject?.m_components.Remove(comp);
					break;
				default:
					o.m_destroyed = true;
					break;
			}
		}

		// ---- scenes ------------------------------------------------------------------------------

		internal static void RequestScene(string name, int index)
		{
			s_pendingScene = name;
			s_pendingSceneIndex = index;
		}

		static void LoadPendingScene()
		{
			string name = s_pendingScene;
			int index = s_pendingSceneIndex;
			s_pendingScene = null;
			var old = SceneManager.GetActiveScene();
			foreach (var go in s_objects.Where(g => g.m_transform.m_parent == null && !g.m_dontDestroy).ToArray()) DestroyNow(go);
			s_destroyQueue.RemoveAll(p => p.Key.m_destroyed);
			SceneManager.SetActive(name, index);
			Time.s_levelLoadTime = Time.s_time;
			SceneManager.RaiseUnloaded(old);
			if (SceneLoader != null) Guard(() => SceneLoader(name), null);
			else Debug.LogError("SceneManager.LoadScene(\"" + name + "\"): no EngineLoop.SceneLoader is set.");
			SceneManager.RaiseLoaded(old);
		}

		// ---- coroutines --------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co.done) return;
			Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			co.stack.Clear();
			var waiters = co.waiters.ToArray();
			co.waiters.Clear();
			foreach (var w in waiters)
				if (!w.done && w.wait == Coroutine.Wait.Coroutine) Resume(w);
		}

		static void Resume(Coroutine co)
		{
			if (co.done) return;
			if (!Object.Alive(co.owner) || !co.owner.m_gameObject.IsLive) { Finish(co); return; }
			co.wait = Coroutine.Wait.Running;
			Advance(co);
		}

		/// <summary>Steps the routine until it yields something to wait for.</summary>
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { Finish(co); return; }
				var top = co.stack[co.stack.Count - 1];
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, co.owner);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!more) { co.stack.RemoveAt(co.stack.Count - 1); continue; }
				switch (top.Current)
				{
					case WaitForSeconds w:
						co.wait = Coroutine.Wait.Seconds;
						co.until = Time.timeAsDouble + w.m_Seconds;
						co.readyFrame = Time.s_frameCount + 1;
						return;
					case WaitForFixedUpdate _:
						co.wait = Coroutine.Wait.FixedUpdate;
						co.fixedStep = s_fixedStep;
						return;
					case WaitForEndOfFrame _:
						co.wait = Coroutine.Wait.EndOfFrame;
						co.readyFrame = s_inEndOfFrame ? Time.s_frameCount + 1 : Time.s_frameCount;
						return;
					case Coroutine other:
						if (other.done || other == co) continue;
						co.wait = Coroutine.Wait.Coroutine;
						other.waiters.Add(co);
						return;
					case IEnumerator nested:
						co.stack.Add(nested);
						continue;
					default:
						co.wait = Coroutine.Wait.NextFrame;
						co.readyFrame = Time.s_frameCount + 1;
						return;
				}
			}
		}

		// ---- messages ----------------------------------------------------------------------------

		internal static void Guard(Action a, Object context)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e, context); }
		}

		static void Send(Component c, MethodInfo m, object arg)
		{
			if (m == null || c.m_destroyed) return;
			try
			{
				var args = m.GetParameters().Length == 0 ? null : new[] { arg };
				var result = m.Invoke(c, args);
				// Any message returning IEnumerator becomes a coroutine here; Unity allows this
				// for Start but refuses it for Update.
				if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) when (e.InnerException != null) { Debug.LogException(e.InnerException, c); }
			catch (Exception e) { Debug.LogException(e, c); }
		}

		/// <summary>SendMessage: the method by name (private too, most derived first) taking no argument or one that fits.</summary>
		internal static bool SendNamed(Component c, string name, object arg)
		{
			var m = Messages.Find(c.GetType(), name, arg);
			if (m == null) return false;
			if (m.GetParameters().Length == 1 && arg == null && m.GetParameters()[0].ParameterType.IsValueType)
				arg = Activator.CreateInstance(m.GetParameters()[0].ParameterType);
			Send(c, m, arg);
			return true;
		}

		internal sealed class Messages
		{
			static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
			public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;

			public static Messages Of(Type t)
			{
				lock (s_cache)
				{
					if (s_cache.TryGetValue(t, out var m)) return m;
					m = new Messages
					{
						Awake = NoArg(t, "Awake"), OnEnable = NoArg(t, "OnEnable"), Start = NoArg(t, "Start"),
						FixedUpdate = NoArg(t, "FixedUpdate"), Update = NoArg(t, "Update"), LateUpdate = NoArg(t, "LateUpdate"),
						OnGUI = NoArg(t, "OnGUI"), OnDisable = NoArg(t, "OnDisable"), OnDestroy = NoArg(t, "OnDestroy")
					};
					return s_cache[t] = m;
				}
			}

			static IEnumerable<MethodInfo> Candidates(Type t, string name)
			{
				for (var k = t; k != null && k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour) && k != typeof(Object); k = k.BaseType)
					foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1)
							yield return m;
			}

			static MethodInfo NoArg(Type t, string name) => Candidates(t, name).FirstOrDefault(m => m.GetParameters().Length == 0);

			public static MethodInfo Find(Type t, string name, object arg)
			{
				var list = Candidates(t, name).ToList();
				if (arg != null)
				{
					var one = list.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
					if (one != null) return one;
				}
				return list.FirstOrDefault(m => m.GetParameters().Length == 0)
					?? (arg == null ? list.FirstOrDefault(m => m.GetParameters().Length == 1) : null);
			}
		}
	}
}
