/*
 * On the first Awake only, installs the Android API binding and routes Unity's SceneManager events
 * and queries into UnityDependency delegates. Each Scene is wrapped in a SceneCompat along the
 * way. A static flag stops later instances from attaching the handlers a second time.
 */
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine;
using TapjoyUnity.Internal;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Being static, the flag is shared by every instance and survives scene loads. The
        /// handlers are therefore attached once per run.
        /// </summary>
        private static bool initialized = false;

        #region MonoBehaviour SemiSingleton
        
        private void Awake ()
        {
            if (!initialized)
            {
                initialized = true;
                ApiBindingAndroid.Install();
                
                // { Unity wrapper setup
                SceneManager.activeSceneChanged += (oldScene, newScene) => { UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene)); };
                // LoadSceneMode is passed on as its integer value.
                SceneManager.sceneLoaded += (scene, mode) => { UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode); };
                SceneManager.sceneUnloaded += (scene) => { UnityDependency.OnSceneUnloaded(Wrap(scene)); };
                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
                UnityDependency.GetSceneAt = (int index) => Wrap(SceneManager.GetSceneAt(index));
                UnityDependency.ToJson = JsonUtility.ToJson;
                // } Unity wrapper setup
            }
        }

        /// <summary>
        /// Copies validity, build index, name and path into the wrapper at the time of the call.
        /// </summary>
        private static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
        #endregion MonoBehaviour SemiSingleton
    }
}
