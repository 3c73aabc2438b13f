// Stand-in for the Tapjoy SDK's Unity bindings (offerwall service client): the hooks TapjoyUnityInit installs; scene events are printed.
using System;
using UnityEngine;

namespace TapjoyUnity
{
    /// <summary>Base of the app's Tapjoy callbacks.</summary>
    public class TapjoyRuntimeCallbacks : MonoBehaviour
    {
        public virtual string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}

namespace TapjoyUnity.Internal
{
    using TapjoyUnity.Internal.UnityCompat;

    public static class ApiBindingAndroid
    {
        public static void Install()
        {
            Console.WriteLine("[Tapjoy] Android API binding installed");
        }
    }

    /// <summary>What the SDK reads from Unity, set by TapjoyUnityInit; scene changes are reported here.</summary>
    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<SceneCompat> GetActiveScene;
        public static Func<int, SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene)
        {
            Console.WriteLine("[Tapjoy] active scene changed: " + oldScene + " -> " + newScene);
        }

        public static void OnSceneLoaded(SceneCompat scene, int mode)
        {
            Console.WriteLine("[Tapjoy] scene loaded: " + scene + " mode " + mode + (sceneCount != null ? ", " + sceneCount() + " scene(s)" : string.Empty));
        }

        public static void OnSceneUnloaded(SceneCompat scene)
        {
            Console.WriteLine("[Tapjoy] scene unloaded: " + scene);
        }
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    /// <summary>The SDK's copy of a Unity scene.</summary>
    public class SceneCompat
    {
        public readonly object scene;
        public readonly bool isValid;
        public readonly int buildIndex;
        public readonly string name;
        public readonly string path;

        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        {
            this.scene = scene;
            this.isValid = isValid;
            this.buildIndex = buildIndex;
            this.name = name;
            this.path = path;
        }

        public override string ToString()
        {
            return "\"" + name + "\" (" + buildIndex + (isValid ? string.Empty : ", invalid") + ")";
        }
    }
}
