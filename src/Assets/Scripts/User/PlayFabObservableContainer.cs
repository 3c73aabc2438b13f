/*
 * Wraps a string-keyed dictionary behind an enum-keyed indexer. Each write stores the value,
 * pushes it to the server through the subclass, then raises a binding notification. Converters
 * registered per enum value reshape the notified value; they are static, so all containers of the
 * same closed generic type share them.
 */
using System;
using System.Collections.Generic;
using Foundation.Databinding;

namespace Assets.Scripts.User
{
    public abstract class PlayFabObservableContainer<T1, T2> : ObservableObject where T1 : struct, IConvertible
    {
        static readonly string[] keyNames = Enum.GetNames(typeof(T1));
        static readonly Func<T2, object>[] MainTypeToCustomTypeConverters = new Func<T2, object>[keyNames.Length];

        private Dictionary<string, T2> dataStore;

        public PlayFabObservableContainer(Dictionary<string, T2> data)
        {
            dataStore = data;
        }

        public T2 this[T1 key]
        {
            get
            {
                T2 storedValue;
                // The enum value's hash code, which for Int32-based enums is the value itself,
                // indexes the names array. Missing keys read as default(T2).
                return dataStore.TryGetValue(keyNames[key.GetHashCode()], out storedValue) ? storedValue : default(T2);
            }
            set
            {
                string keyName = keyNames[key.GetHashCode()];
                dataStore[keyName] = value;

                Func<T2, object> converter = MainTypeToCustomTypeConverters[key.GetHashCode()];
                UpdateFieldOnServer(keyName, value);

                NotifyProperty(keyName, (converter == null ? value : converter(value)));
            }
        }

        protected abstract void UpdateFieldOnServer(string key, T2 value);

        protected static void RegisterConverter(T1 type, Func<T2, object> converter)
        {
            MainTypeToCustomTypeConverters[type.GetHashCode()] = converter;
        }
    }
}
