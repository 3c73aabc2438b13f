// Stand-in for the Foundation data-binding library (outside code): ObservableObject, a plain model class that sends change messages.
using System;
using System.Collections;
using UnityEngine;

namespace Foundation.Databinding
{
    [Serializable]
    public class ObservableObject : IObservableModel
    {
        [field: NonSerialized]
        public event Action<ObservableMessage> OnBindingUpdate;

        /// <summary>
        /// Sends the change to every listener (binding contexts, managers). The value sent is what the
        /// binders show, whatever the member's getter returns.
        /// </summary>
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

        /// <summary>
        /// A plain model has no GameObject: its coroutines run on a hidden lasting one.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return FoundationRunner.Run(routine);
        }
    }
}
