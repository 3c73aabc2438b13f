// Stand-in for the Foundation data-binding library (outside code): the change message and the model contract.
using System;

namespace Foundation.Databinding
{
    /// <summary>
    /// One change of a model: the member's name, the model that changed and the value sent with the change.
    /// Binders use Value as sent; they do not read the member again.
    /// </summary>
    public class ObservableMessage
    {
        public string Name;
        public object Sender;
        public object Value;

        public override string ToString()
        {
            return Name + " = " + (Value ?? "null");
        }
    }

    /// <summary>
    /// What a binding context needs from a model: change messages, reading a member by name, and running a
    /// command (method) by name.
    /// </summary>
    public interface IObservableModel
    {
        event Action<ObservableMessage> OnBindingUpdate;
        void NotifyProperty(string memberName, object value);
        object GetValue(string memberName);
        object GetValue(string memberName, object argument);
        void Command(string memberName);
        void Command(string memberName, object argument);
    }
}
