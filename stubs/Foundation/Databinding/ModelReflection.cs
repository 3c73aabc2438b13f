// Stand-in for the Foundation data-binding library (outside code): reading members and running commands by name, the wrapper for plain objects, and the hidden coroutine runner of plain models.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Foundation.Databinding
{
    /// <summary>
    /// Members are looked up by name on the model's runtime type: a public property, else a public field,
    /// else a public method (invoked). Command runs a method (an IEnumerator method as a coroutine) or sets
    /// a property or field. Arguments are converted to the parameter's type, so a button's string "SCPack"
    /// reaches an ItemClass parameter and "true" a bool one.
    /// </summary>
    internal static class ModelReflection
    {
        private const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance;

        public static object GetValue(object target, string name, object argument, bool hasArgument)
        {
            if (target == null || string.IsNullOrEmpty(name))
            {
                return null;
            }
            var type = target.GetType();
            var property = FindProperty(type, name);
            if (property != null && property.CanRead)
            {
                return property.GetValue(target);
            }
            var field = type.GetField(name, Flags);
            if (field != null)
            {
                return field.GetValue(target);
            }
            var method = FindMethod(type, name, hasArgument);
            if (method != null)
            {
                return Invoke(target, method, argument, hasArgument);
            }
            Debug.LogWarning("[Databinding] " + type.Name + " has no member " + name);
            return null;
        }

        public static void Command(object target, string name, object argument, bool hasArgument)
        {
            if (target == null || string.IsNullOrEmpty(name))
            {
                return;
            }
            var type = target.GetType();
            var method = FindMethod(type, name, hasArgument);
            if (method != null)
            {
                var result = Invoke(target, method, argument, hasArgument);
                var routine = result as IEnumerator;
                if (routine != null)
                {
                    var behaviour = target as MonoBehaviour;
                    if (behaviour != null)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                    else
                    {
                        FoundationRunner.Run(routine);
                    }
                }
                return;
            }
            var property = FindProperty(type, name);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, ConvertTo(argument, property.PropertyType));
                return;
            }
            var field = type.GetField(name, Flags);
            if (field != null)
            {
                field.SetValue(target, ConvertTo(argument, field.FieldType));
                return;
            }
            Debug.LogWarning("[Databinding] " + type.Name + " has no command " + name);
        }

        /// <summary>
        /// The most derived declaration wins, so a property hidden with "new" does not make the lookup
        /// ambiguous.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, Flags | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// With an argument, a method taking parameters is preferred; without one, a method whose
        /// parameters all have defaults (or none) is.
        /// </summary>
        private static MethodInfo FindMethod(Type type, string name, bool hasArgument)
        {
            MethodInfo fallback = null;
            foreach (var method in type.GetMethods(Flags))
            {
                if (method.Name != name || method.IsGenericMethodDefinition)
                {
                    continue;
                }
                var parameters = method.GetParameters();
                bool fits = hasArgument
                    ? parameters.Length >= 1 && AllOptionalFrom(parameters, 1)
                    : AllOptionalFrom(parameters, 0);
                if (fits)
                {
                    return method;
                }
                fallback = fallback ?? method;
            }
            return fallback;
        }

        private static bool AllOptionalFrom(ParameterInfo[] parameters, int start)
        {
            for (int i = start; i < parameters.Length; i++)
            {
                if (!parameters[i].IsOptional)
                {
                    return false;
                }
            }
            return true;
        }

        private static object Invoke(object target, MethodInfo method, object argument, bool hasArgument)
        {
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i == 0 && hasArgument)
                {
                    values[i] = ConvertTo(argument, parameters[i].ParameterType);
                }
                else if (parameters[i].IsOptional)
                {
                    values[i] = parameters[i].DefaultValue;
                }
                else
                {
                    values[i] = DefaultOf(parameters[i].ParameterType);
                }
            }
            try
            {
                return method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                // The method's own exception is what matters, not the reflection wrapper.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                return null;
            }
        }

        public static object ConvertTo(object value, Type type)
        {
            if (value == null)
            {
                return DefaultOf(type);
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (underlying.IsEnum)
                {
                    var text = value as string;
                    return text != null ? Enum.Parse(underlying, text, true) : Enum.ToObject(underlying, value);
                }
                if (underlying == typeof(string))
                {
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    return Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[Databinding] can't convert " + value + " to " + type.Name + ": " + e.Message);
            }
            return value;
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>
    /// Lets a binding context hold an object that is not a model (a string, a list, any plain class): its
    /// members can be read, but it never sends changes.
    /// </summary>
    internal sealed class PlainModel : IObservableModel
    {
        public readonly object Target;

        public PlainModel(object target)
        {
            Target = target;
        }

        public event Action<ObservableMessage> OnBindingUpdate;

        public void NotifyProperty(string memberName, object value)
        {
            OnBindingUpdate?.Invoke(new ObservableMessage { Name = memberName, Sender = Target, Value = value });
        }

        public object GetValue(string memberName)
        {
            return ModelReflection.GetValue(Target, memberName, null, false);
        }

        public object GetValue(string memberName, object argument)
        {
            return ModelReflection.GetValue(Target, memberName, argument, true);
        }

        public void Command(string memberName)
        {
            ModelReflection.Command(Target, memberName, null, false);
        }

        public void Command(string memberName, object argument)
        {
            ModelReflection.Command(Target, memberName, argument, true);
        }
    }

    /// <summary>
    /// Plain models (ObservableObject) are not on any GameObject, so their coroutines run on one hidden,
    /// lasting object made when first needed (and made again if a reset destroyed it).
    /// </summary>
    [AddComponentMenu("")]
    internal sealed class FoundationRunner : MonoBehaviour
    {
        private static FoundationRunner _instance;

        public static Coroutine Run(IEnumerator routine)
        {
            if (_instance == null)
            {
                var go = new GameObject("[Foundation coroutines]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<FoundationRunner>();
            }
            return _instance.StartCoroutine(routine);
        }
    }
}
