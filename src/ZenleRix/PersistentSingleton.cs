/*
 * Keeps the first instance of T alive across scene loads. Any later copy destroys its own
 * GameObject in Awake and leaves the static instance unchanged.
 */
using UnityEngine;

namespace ZenleRix
{
    public abstract class PersistentSingleton<T> : MonoBehaviour where T : PersistentSingleton<T>
    {
        public static T instance;
        
        /// <param name="instanceCheck">The potential duplicate of the static instance of this singleton</param>
        protected PersistentSingleton<T> InstanceCheck(PersistentSingleton<T> instanceCheck)
        {
            if (instanceCheck != null && instanceCheck != this)
            {
                DestroyImmediate(gameObject);
                return instanceCheck;
            }
            DontDestroyOnLoad(gameObject);
            return this;
        }

        protected virtual void Awake()
        {
            instance = InstanceCheck(instance) as T;
        }

        protected virtual void OnDestroy()
        {
            // Only the registered instance clears the field, so a destroyed duplicate leaves it
            // intact.
            if (instance == this) instance = null;
        }
    }
}
