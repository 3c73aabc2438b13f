// Stand-in for the Foundation data-binding library (outside code): BindingContext, which holds the model for the binders below it and relays the model's change messages to them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Foundation.Databinding
{
    /// <summary>
    /// Where the model comes from: MonoBinding = a behaviour (ViewModel; by default the model behaviour
    /// on this same object, e.g. the screen or window itself), MockBinding = set by code through DataInstance (list
    /// items), PropBinding = the member PropertyName of the parent context's model, followed as it changes.
    /// </summary>
    [AddComponentMenu("Foundation/Databinding/BindingContext")]
    public class BindingContext : MonoBehaviour
    {
        public enum BindingContextMode
        {
            None,
            MonoBinding,
            MockBinding,
            PropBinding
        }

        public BindingContextMode ContextMode = BindingContextMode.MonoBinding;
        public MonoBehaviour ViewModel;
        public string PropertyName;

        [NonSerialized]
        private object _dataInstance;
        [NonSerialized]
        private IObservableModel _model;
        [NonSerialized]
        private BindingContext _parent;
        [NonSerialized]
        private List<BindingBase> _binders;
        [NonSerialized]
        private List<BindingContext> _children;

        private List<BindingBase> Binders
        {
            get { return _binders ?? (_binders = new List<BindingBase>()); }
        }

        private List<BindingContext> Children
        {
            get { return _children ?? (_children = new List<BindingContext>()); }
        }

        public IObservableModel Model
        {
            get { return _model; }
        }

        public BindingContext Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The object shown. Setting it moves the relay to the new model and has every binder and child
        /// context pull from it. Objects that send no changes are wrapped so their members can be read.
        /// </summary>
        public object DataInstance
        {
            get { return _dataInstance; }
            set
            {
                if (_model != null)
                {
                    _model.OnBindingUpdate -= Relay;
                }
                _dataInstance = value;
                _model = value == null ? null : (value as IObservableModel ?? new PlainModel(value));
                if (_model != null)
                {
                    _model.OnBindingUpdate += Relay;
                }
                foreach (var binder in Binders.ToArray())
                {
                    binder.Model = _model;
                }
                foreach (var child in Children.ToArray())
                {
                    child.PullFromParent();
                }
            }
        }

        protected virtual void Awake()
        {
            if (ContextMode == BindingContextMode.MonoBinding && _dataInstance == null)
            {
                var viewModel = ViewModel != null ? (object)ViewModel : FindViewModel();
                if (viewModel != null)
                {
                    DataInstance = viewModel;
                }
            }
        }

        protected virtual void OnEnable()
        {
            if (ContextMode == BindingContextMode.PropBinding)
            {
                var parent = transform.parent == null ? null : FindFrom(transform.parent);
                if (parent != _parent)
                {
                    if (_parent != null)
                    {
                        _parent.Children.Remove(this);
                    }
                    _parent = parent;
                    if (_parent != null)
                    {
                        _parent.Children.Add(this);
                    }
                }
                PullFromParent();
            }
        }

        protected virtual void OnDisable()
        {
            if (_parent != null)
            {
                _parent.Children.Remove(this);
                _parent = null;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_model != null)
            {
                _model.OnBindingUpdate -= Relay;
            }
        }

        public void SubscribeBinder(BindingBase binder)
        {
            if (!Binders.Contains(binder))
            {
                Binders.Add(binder);
            }
            binder.Model = _model;
        }

        public void UnsubscribeBinder(BindingBase binder)
        {
            Binders.Remove(binder);
        }

        /// <summary>
        /// What the widgets below show now: "member = value" for each bound member, members of nested
        /// contexts with their path ("UserProfile.Inventory.SoftCurrency").
        /// </summary>
        public List<KeyValuePair<string, object>> CurrentValues()
        {
            var values = new List<KeyValuePair<string, object>>();
            var prefix = Path;
            foreach (var binder in Binders)
            {
                foreach (var info in binder.GetBindingInfos())
                {
                    if (info.HasValue && !string.IsNullOrEmpty(info.MemberName))
                    {
                        values.Add(new KeyValuePair<string, object>(prefix + info.MemberName, info.LastValue));
                    }
                }
            }
            foreach (var child in Children)
            {
                values.AddRange(child.CurrentValues());
            }
            return values;
        }

        private string Path
        {
            get
            {
                if (ContextMode != BindingContextMode.PropBinding || _parent == null)
                {
                    return string.Empty;
                }
                return _parent.Path + PropertyName + ".";
            }
        }

        private void Relay(ObservableMessage message)
        {
            foreach (var binder in Binders.ToArray())
            {
                if (binder != null)
                {
                    binder.OnBindingMessage(message);
                }
            }
            foreach (var child in Children.ToArray())
            {
                if (child != null && child.PropertyName == message.Name)
                {
                    child.DataInstance = message.Value;
                }
            }
        }

        private void PullFromParent()
        {
            if (ContextMode != BindingContextMode.PropBinding)
            {
                return;
            }
            DataInstance = _parent == null || _parent._model == null || string.IsNullOrEmpty(PropertyName)
                ? null
                : _parent._model.GetValue(PropertyName);
        }

        private object FindViewModel()
        {
            var model = GetComponent<ObservableBehaviour>();
            return model != null ? model : null;
        }

        /// <summary>
        /// The nearest context on the given transform or its ancestors.
        /// </summary>
        public static BindingContext FindFrom(Transform start)
        {
            for (var t = start; t != null; t = t.parent)
            {
                var context = t.GetComponent<BindingContext>();
                if (context != null)
                {
                    return context;
                }
            }
            return null;
        }
    }
}
