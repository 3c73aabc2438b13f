/*
 * Tracks the most recent instance of T in a static field. A newer copy wins and destroys the
 * previous instance's GameObject.
 */
using UnityEngine;

namespace ZenleRix
{
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T instance;
        public static T GetInstance => instance;

        /// <param name="instanceCheck">The potential duplicate of the static instance of this singleton</param>
        protected Singleton<T> InstanceCheck(Singleton<T> instanceCheck)
        {
            if (instanceCheck != null && instanceCheck != this)
            {
                Debug.Log("[Singleton] Destroing duplicate of type: " + instanceCheck.GetType().FullName);
                // The old object's OnDestroy may set instance to null here, and Awake then
                // overwrites it with this object.
                DestroyImmediate(instanceCheck.gameObject);
            }
            return this;
        }

        protected virtual void Awake()
        {
            instance = InstanceCheck(instance) as T;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
