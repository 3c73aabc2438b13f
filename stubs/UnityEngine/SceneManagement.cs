// Stand-in for Unity's SceneManagement (engine): LoadScene destroys the scene's objects at the end of the frame and asks the host (EngineLoop.SceneLoader) to build the scene anew.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		readonly string m_name;
		readonly int m_buildIndex;

		internal Scene(string name, int buildIndex) { m_name = name; m_buildIndex = buildIndex; }

		public string name => m_name;
		public int buildIndex => m_buildIndex;
		/// <summary>
		/// The path is always built under Assets/Scenes here, while Unity gives the scene's actual
		/// asset path.
		/// </summary>
		public string path => m_name == null ? string.Empty : "Assets/Scenes/" + m_name + ".unity";
		public bool isLoaded => m_name != null;
		public int handle => m_name == null ? 0 : m_name.GetHashCode();
		public bool IsValid() => m_name != null;

		public static bool operator ==(Scene a, Scene b) => a.m_name == b.m_name && a.m_buildIndex == b.m_buildIndex;
		public static bool operator !=(Scene a, Scene b) => !(a == b);
		public bool Equals(Scene other) => this == other;
		public override bool Equals(object other) => other is Scene s && this == s;
		public override int GetHashCode() => handle;
		public override string ToString() => m_name ?? "(invalid scene)";
	}

	public static class SceneManager
	{
		static Scene? s_active;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		/// <summary>
		/// Always 1 here, while Unity counts every loaded scene.
		/// </summary>
		public static int sceneCount => 1;
		public static int sceneCountInBuildSettings => EngineLoop.SceneNames.Length;

		public static Scene GetActiveScene()
		{
			if (s_active == null) s_active = new Scene(EngineLoop.SceneNames.Length > 0 ? EngineLoop.SceneNames[0] : "Main", 0);
			return s_active.Value;
		}

		public static Scene GetSceneAt(int index)
		{
			if (index != 0) throw new ArgumentException("Invalid scene index " + index);
			return GetActiveScene();
		}

		/// <summary>At the end of this frame: every object not kept by DontDestroyOnLoad is destroyed, then EngineLoop.SceneLoader builds the scene.</summary>
		public static void LoadScene(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= EngineLoop.SceneNames.Length)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			EngineLoop.RequestScene(EngineLoop.SceneNames[sceneBuildIndex], sceneBuildIndex);
		}

		public static void LoadScene(string sceneName)
		{
			EngineLoop.RequestScene(sceneName, Array.IndexOf(EngineLoop.SceneNames, sceneName));
		}

		internal static void SetActive(string name, int index) { s_active = new Scene(name, index); }

		internal static void RaiseUnloaded(Scene old)
		{
			EngineLoop.Guard(() => sceneUnloaded?.Invoke(old), null);
		}

		internal static void RaiseLoaded(Scene old)
		{
			var now = GetActiveScene();
			EngineLoop.Guard(() => activeSceneChanged?.Invoke(old, now), null);
			EngineLoop.Guard(() => sceneLoaded?.Invoke(now, LoadSceneMode.Single), null);
		}

		internal static void Reset() { s_active = null; }
	}
}
