// Stand-in for the Foundation data-binding library (outside code): ObservableBehaviour, a MonoBehaviour model (screens, windows, widgets) that sends change messages.
using System;
using UnityEngine;

namespace Foundation.Databinding
{
    /// <summary>
    /// Works before Awake too: windows are initialised while still inactive and notify right away.
    /// </summary>
    public class ObservableBehaviour : MonoBehaviour, IObservableModel
    {
        [field: NonSerialized]
        public event Action<ObservableMessage> OnBindingUpdate;

        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void NotifyProperty(string memberName, object value)
        {
            var handler = OnBindingUpdate;
            if (handler != null)
            {
                handler(new ObservableMessage { Name = memberName, Sender = this, Value = value });
            }
        }

        public virtual object GetValue(string memberName)
        {
            return ModelReflection.GetValue(this, memberName, null, false);
        }

        public virtual object GetValue(string memberName, object argument)
        {
            return ModelReflection.GetValue(this, memberName, argument, true);
        }

        public virtual void Command(string memberName)
        {
            ModelReflection.Command(this, memberName, null, false);
        }

        public virtual void Command(string memberName, object argument)
        {
            ModelReflection.Command(this, memberName, argument, true);
        }
    }
}
