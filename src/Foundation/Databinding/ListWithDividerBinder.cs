/*
 * Instantiates one UI item per element of a bound enumerable under this RectTransform. It puts a
 * divider instance before the first item and another after every DividerInterval items. A bound
 * value reaches UpdateSource, optionally one frame late, and Bind then removes the previous
 * children and collection subscriptions before AddAsync builds the items and dividers in order.
 * When the value is an IObservableCollection, its add, insert, remove and clear events keep
 * Children in step afterwards. Children holds the BindingContext of every item and divider in
 * creation order, and OnInsert relies on that order to turn a data index into a position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/ListWithDividerBinder")]
    public class ListWithDividerBinder : BindingBase
    {
        /// <summary>
        /// Raised one frame after AddAsync has built the children for a bind, for each AddAsync run
        /// that is not stopped first.
        /// </summary>
        public event Action onAddAsync;

        /// <summary>
        /// Contexts of every item and divider in creation order; items carry their data in
        /// DataInstance, while dividers are never given one.
        /// </summary>
        protected List<BindingContext> Children = new List<BindingContext>();

        /// <summary>
        /// Collection whose events are subscribed; null when the bound value was a plain enumerable
        /// or nothing at all.
        /// </summary>
        protected IObservableCollection DataList;

        [HideInInspector]
        public BindingBase.BindingInfo SourceBinding = new BindingBase.BindingInfo { BindingName = "DataSource" };

        public bool DelayLoad;

        /// <summary>
        /// Used only to name items; it keeps growing across binds and is never reset.
        /// </summary>
        protected int Index;

        protected bool IsInit;

        protected bool IsLoaded;

        public GameObject LoadingMask;

        /// <summary>
        /// When set, source updates are ignored once a bind has loaded, until a clear resets
        /// IsLoaded.
        /// </summary>
        public bool OneTime;

        public GameObject Prefab;

        public GameObject DividerPrefab;

        /// <summary>
        /// Number of items between dividers; zero or less gives only the leading divider.
        /// </summary>
        public int DividerInterval;

        protected RectTransform RectTransform;

        protected RectTransform PrefabRectTransform;

        protected RectTransform DividerPrefabRectTransform;

        /// <summary>
        /// When set, each new instance is moved to the front of the sibling order, so the list
        /// displays in reverse.
        /// </summary>
        public bool SetAsFirstSibling;

        private void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
            PrefabRectTransform = Prefab ? Prefab.GetComponent<RectTransform>() : null;
            DividerPrefabRectTransform = DividerPrefab ? DividerPrefab.GetComponent<RectTransform>() : null;
            Init();
            if (Application.isPlaying)
            {
                // Both templates are moved out of this transform and deactivated, so clones come
                // from them while the templates themselves are neither shown nor destroyed with
                // the list.
                if (Prefab && DividerPrefab)
                {
                    // SetParent keeps the world transform, which changes localScale under a
                    // differently scaled parent, so each template's scale is saved and restored.
                    Vector3 scale = Prefab.transform.localScale;
                    Vector3 dividerScale = DividerPrefab.transform.localScale;
                    Prefab.transform.SetParent(transform.parent);
                    Prefab.SetActive(false);
                    Prefab.transform.localScale = scale;

                    DividerPrefab.transform.SetParent(transform.parent);
                    DividerPrefab.SetActive(false);
                    DividerPrefab.transform.localScale = dividerScale;

                    // Items receive their data through BindingContext, so a template without one
                    // disables the component.
                    if (Prefab.GetComponent<BindingContext>() == null)
                    {
                        Debug.LogError("template item must have an Root.");
                        enabled = false;
                    }
                }

                if (LoadingMask)
                {
                    LoadingMask.SetActive(false);
                }
            }
        }

        public override void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;

            // Routes bound DataSource values to UpdateSource and configures the binding for
            // properties of IEnumerable type.
            SourceBinding.Action = UpdateSource;
            SourceBinding.Filters = BindingFilter.Properties;
            SourceBinding.FilterTypes = new[] { typeof(IEnumerable) };
        }

        protected void UpdateSource(object value)
        {
            if (OneTime && IsLoaded)
            {
                return;
            }

            if (DelayLoad)
            {
                // A bind still waiting for its frame is replaced, so the newest source is shown.
                StopAllCoroutines();
                StartCoroutine(BindAsync(value));
            }
            else
            {
                Bind(value);
            }
        }

        /// <summary>
        /// Waits one frame before binding; UpdateSource stops any earlier wait, so only the latest
        /// value is bound.
        /// </summary>
        private IEnumerator BindAsync(object data)
        {
            yield return 1;
            Bind(data);
        }

        public void Bind(object data)
        {
            // Unhooks the previous collection so its later events no longer change this list.
            if (DataList != null)
            {
                DataList.OnObjectAdd -= OnAdd;
                DataList.OnObjectInsert -= OnInsert;
                DataList.OnClear -= OnClear;
                DataList.OnObjectRemove -= OnRemove;
            }

            foreach (var child in Children)
            {
                child.DataInstance = null;
                Recycle(child.gameObject);
            }
            DataList = null;

            // OnClear empties Children and resets IsLoaded, so a value that is neither a
            // collection nor an enumerable, including null, leaves the list empty and unloaded.
            OnClear();
            // Stops an AddAsync that is still waiting to raise onAddAsync for the previous data.
            StopAllCoroutines();

            if (data is IObservableCollection)
            {
                DataList = data as IObservableCollection;
                // StartCoroutine runs AddAsync up to its first yield at once, so every current
                // element is added before the events below are subscribed and none is added twice.
                StartCoroutine(AddAsync(DataList.GetObjects()));

                DataList.OnObjectAdd += OnAdd;
                DataList.OnObjectInsert += OnInsert;
                DataList.OnClear += OnClear;
                DataList.OnObjectRemove += OnRemove;
                IsLoaded = true;
            }

            else if (data is IEnumerable)
            {
                var list = data as IEnumerable;
                // A plain enumerable is shown as a snapshot; later changes to it are not tracked.
                StartCoroutine(AddAsync(list.Cast<object>()));
                IsLoaded = true;
            }
        }

        private void OnClear()
        {
            foreach (var child in Children)
            {
                child.DataInstance = null;
                Recycle(child.gameObject);
            }
            Children.Clear();
            // Lets a OneTime binder accept the next source value after the collection has been
            // cleared.
            IsLoaded = false;
        }

        private void OnRemove(object obj)
        {
            // Object == compares references, so the first child holding this exact instance is the
            // one removed.
            var child = Children.FirstOrDefault(o => o.DataInstance == obj);
            if (child != null)
            {
                child.DataInstance = null;
                Children.Remove(child);
                Recycle(child.gameObject);
            }
        }

        private void OnAdd(object obj)
        {
            var item = GetNext();
            var context = item.GetComponent<BindingContext>();
            context.DataInstance = obj;
            item.name = "_Item " + Index++;
            Children.Add(context);
            if (SetAsFirstSibling)
            {
                item.transform.SetAsFirstSibling();
            }
        }

        private void OnAddDivider(int id)
        {
            var item = GetNextDivider();
            var context = item.GetComponent<BindingContext>();
            // Dividers are named by ordinal: divider 0 comes before the first item and divider n
            // follows item number n × DividerInterval.
            item.name = "_Divider " + id;
            Children.Add(context);
            if (SetAsFirstSibling)
            {
                item.transform.SetAsFirstSibling();
            }
        }

        private void OnInsert(int location, object obj)
        {
            var item = GetNext();
            var context = item.GetComponent<BindingContext>();
            context.DataInstance = obj;
            item.name = "_Item " + Index++;
            // location is a data index; Children also holds divider 0 and one divider after every
            // DividerInterval items.
            var index = Math.Min(location + (DividerInterval > 0 ? location / DividerInterval : 0) + 1, Children.Count);
            // Example with DividerInterval 3: Children is [D0, I0, I1, I2, D1, I3, I4], so
            // location 4 gives 4 + 1 + 1 = 6 and the new item lands before I4; the Math.Min clamp
            // appends when the position runs past the end.
            Children.Insert(index, context);
            if (SetAsFirstSibling)
            {
                // In this mode siblings run opposite to Children, so position index maps to Count
                // − 1 − index; with 8 children and index 6 the sibling index is 1.
                item.transform.SetSiblingIndex(Children.Count - 1 - index);
            }
        }

        private IEnumerator AddAsync(IEnumerable<object> objects)
        {
            if (LoadingMask)
            {
                LoadingMask.SetActive(true);
            }
        
            var count = 0;

            // An empty source gets no leading divider, so the list stays completely empty.
            if(objects.Count() != 0)
                OnAddDivider(0);

            // With DividerInterval 3 and seven objects the order is divider 0, three items,
            // divider 1, three items, divider 2, one item.
            foreach (var obj in objects)
            {
                OnAdd(obj);
                count++;
                // A DividerInterval of zero adds no divider after divider 0.
                if (DividerInterval > 0 && count % DividerInterval == 0)
                    OnAddDivider(count / DividerInterval);
            }
        
            if (LoadingMask)
            {
                LoadingMask.SetActive(false);
            }

            // All children exist before this yield; onAddAsync fires one frame later.
            yield return 1;

            if (onAddAsync != null)
            {
                onAddAsync();
            }
        }

        private GameObject GetNext()
        {
            if (RectTransform && PrefabRectTransform)
            {
                // Instances start at the list's position and rotation, become its children, and
                // are given the template's local scale so the parent's scale does not change them.
                var instance = Instantiate(Prefab, RectTransform.position, RectTransform.rotation);
                instance.transform.SetParent(RectTransform);
                instance.transform.localScale = PrefabRectTransform.localScale;
                instance.SetActive(true);
                return instance;
            }
            else
            {
                var instance = Instantiate(Prefab, transform.position, transform.rotation);
                instance.transform.SetParent(RectTransform);
                instance.transform.localScale = Prefab.transform.localScale;
                instance.SetActive(true);
                return instance;
            }
        }

        private GameObject GetNextDivider()
        {
            if (RectTransform && DividerPrefabRectTransform)
            {
                var instance = Instantiate(DividerPrefab, RectTransform.position, RectTransform.rotation);
                instance.transform.SetParent(RectTransform);
                instance.transform.localScale = DividerPrefabRectTransform.localScale;
                instance.SetActive(true);
                return instance;
            }
            else
            {
                var instance = Instantiate(DividerPrefab, transform.position, transform.rotation);
                instance.transform.SetParent(RectTransform);
                instance.transform.localScale = DividerPrefab.transform.localScale;
                instance.SetActive(true);
                return instance;
            }
        }

        private void Recycle(GameObject instance)
        {
            // Instances are destroyed rather than pooled; Unity's Destroy takes effect at the end
            // of the frame.
            Destroy(instance);
        }
    }
}
