// Stand-in for the Foundation data-binding library (outside code): BindingBase, the base of every binder (a component that shows a model member on a widget).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Foundation.Databinding
{
    /// <summary>
    /// A binder describes each thing it shows with a public BindingInfo field: the scene sets MemberName
    /// (the model member), the binder's Init sets Action (what to do with a value). When enabled, the
    /// binder joins the nearest BindingContext on itself or above, pulls every member's current value,
    /// then takes the value sent with each change message of that name.
    /// </summary>
    public abstract class BindingBase : MonoBehaviour
    {
        [Serializable]
        public class BindingInfo
        {
            /// <summary>The binder's own name for this binding, e.g. "Label".</summary>
            public string BindingName;
            /// <summary>The model member shown, set by the scene, e.g. "UserName".</summary>
            public string MemberName;
            public BindingFilter Filters;
            public Type[] FilterTypes;

            public Action<object> Action { get; set; }

            /// <summary>The last value given to this binding (what the widget shows now).</summary>
            public object LastValue { get; internal set; }
            public bool HasValue { get; internal set; }
        }

        public enum BindingFilter
        {
            Properties,
            Commands
        }

        private static readonly Dictionary<Type, FieldInfo[]> InfoFields = new Dictionary<Type, FieldInfo[]>();

        [NonSerialized]
        private BindingContext _context;
        [NonSerialized]
        private IObservableModel _model;

        public BindingContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Given by the context; a new model is pulled from at once.
        /// </summary>
        public IObservableModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                if (value != null)
                {
                    OnBindingRefresh();
                }
            }
        }

        /// <summary>
        /// Sets each BindingInfo's Action (binders call it from Awake; it may be called again).
        /// </summary>
        public abstract void Init();

        protected virtual void OnEnable()
        {
            FindContext();
        }

        protected virtual void OnDisable()
        {
            if (_context != null)
            {
                _context.UnsubscribeBinder(this);
            }
            _context = null;
            _model = null;
        }

        /// <summary>
        /// The nearest context on this object or an ancestor, active or not.
        /// </summary>
        public void FindContext()
        {
            var context = BindingContext.FindFrom(transform);
            if (context == _context)
            {
                return;
            }
            if (_context != null)
            {
                _context.UnsubscribeBinder(this);
            }
            _context = context;
            if (_context != null)
            {
                _context.SubscribeBinder(this);
            }
        }

        /// <summary>
        /// Pulls the current value of every bound member from the model.
        /// </summary>
        public virtual void OnBindingRefresh()
        {
            if (_model == null)
            {
                return;
            }
            foreach (var info in GetBindingInfos())
            {
                if (info.Filters == BindingFilter.Commands || string.IsNullOrEmpty(info.MemberName))
                {
                    continue;
                }
                Deliver(info, _model.GetValue(info.MemberName));
            }
        }

        /// <summary>
        /// A change sent by the model: every binding of that member gets the value sent.
        /// </summary>
        public virtual void OnBindingMessage(ObservableMessage message)
        {
            foreach (var info in GetBindingInfos())
            {
                if (info.Filters != BindingFilter.Commands && info.MemberName == message.Name)
                {
                    Deliver(info, message.Value);
                }
            }
        }

        public BindingInfo[] GetBindingInfos()
        {
            var type = GetType();
            FieldInfo[] fields;
            if (!InfoFields.TryGetValue(type, out fields))
            {
                var found = new List<FieldInfo>();
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.FieldType == typeof(BindingInfo))
                    {
                        found.Add(field);
                    }
                }
                fields = found.ToArray();
                InfoFields[type] = fields;
            }
            var infos = new List<BindingInfo>(fields.Length);
            foreach (var field in fields)
            {
                var info = field.GetValue(this) as BindingInfo;
                if (info != null)
                {
                    infos.Add(info);
                }
            }
            return infos.ToArray();
        }

        /// <summary>
        /// A value of another simple type is converted when the binding names one type (an int for a
        /// float fill). A failing widget is logged, so the model's code that sent the change goes on.
        /// </summary>
        protected void Deliver(BindingInfo info, object value)
        {
            if (value != null && info.FilterTypes != null && info.FilterTypes.Length == 1)
            {
                var type = info.FilterTypes[0];
                if (type != null && !type.IsInstanceOfType(value) && value is IConvertible
                    && (type.IsPrimitive || type.IsEnum || type == typeof(string)))
                {
                    value = ModelReflection.ConvertTo(value, type);
                }
            }
            info.LastValue = value;
            info.HasValue = true;
            if (info.Action == null)
            {
                return;
            }
            try
            {
                info.Action(value);
            }
            catch (Exception e)
            {
                Debug.LogError("[" + GetType().Name + "] " + name + " could not show " + info.MemberName + ": " + e);
            }
        }
    }
}
