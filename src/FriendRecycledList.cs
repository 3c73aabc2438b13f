using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ZenleRix;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

public class FriendRecycledList : MonoBehaviour
{
    [SerializeField]
    private RectOffset _padding;

    [SerializeField]
    private int _spacing;

    [SerializeField]
    private GameObject _installedFriendPrefab;

    [SerializeField]
    private GameObject _invitableFriendPrefab;

    [SerializeField]
    private GameObject _dividerPrefab;

    [SerializeField]
    private Transform _pool;

    [SerializeField]
    private int _dividerInterval = 25;

    private List<GameObject> _installedFriendsPooled = new List<GameObject>();

    private List<GameObject> _invitableFriendsPooled = new List<GameObject>();

    private List<GameObject> _dividersPooled = new List<GameObject>();

    private List<FriendItem> _installedFriendsData = new List<FriendItem>();

    private List<FriendItem> _installedFriendsDataAll = new List<FriendItem>();

    private List<FriendItem> _invitableFriendsData = new List<FriendItem>();

    private List<FriendItem> _invitableFriendsDataAll = new List<FriendItem>();

    private RectTransform _rect;

    private RectTransform _viewRect;

    private float _installedFriendsHeight;

    private RectTransform _installedFriendRect;

    private RectTransform _invitableFriendRect;

    private RectTransform _dividerRect;

    private string _filterString;

    private Vector2 _lastAnchoredPosition = Vector2.zero;

    private Dictionary<int, GameObject> _children = new Dictionary<int, GameObject>();

    private bool _isInit;

    private bool _installedFriendsInited;

    private bool _invitableFriendsInited;

    private enum ItemType
    {
        InvitableFriend = 0,
        InstalledFriend = 1,
        Divider = 2
    }

    private int GetElementsCount()
    {
        int num = _invitableFriendsData.Count;
        // Divider rows come first, then one every _dividerInterval invitable rows, so there are
        // count / interval + 1 of them. With interval 25 and 60 invites there are 3; with 50
        // invites there are also 3, and the last has no rows after it. The count is never below 1.
        return _installedFriendsData.Count + num + num / _dividerInterval + 1;
    }

    /// <summary>
    /// Binary search for the lowest index whose bottom (type false) or top (type true) is greater
    /// than value, capped at the last index. It relies on tops and bottoms growing with the index.
    /// </summary>
    private int GetIndexOfElement(float value, bool type)
    {
        int elementsCount = GetElementsCount();
        int num = 0;
        int num2 = elementsCount - 1;
        while (num < num2)
        {
            int num3 = (num + num2) / 2;
            Vector2 itemTopBottom = GetItemTopBottomAtIndex(num3, out var _);
            float num4 = type ? itemTopBottom.x : itemTopBottom.y;
            if (value < num4)
            {
                num2 = num3;
            }
            else
            {
                num = num3 + 1;
            }
        }
        return num;
    }

    /// <summary>
    /// Returns the row's top in x and bottom in y, as distances down from the content top.
    /// Installed rows come first, then the invitable section, where every (interval + 1)th row is a
    /// divider.
    /// </summary>
    private Vector2 GetItemTopBottomAtIndex(int index, out ItemType itemType)
    {
        int num = Mathf.Min(index, _installedFriendsData.Count);
        float num2 = (float)num * _installedFriendRect.sizeDelta.y + (float)(num * _spacing) + (float)_padding.top;
        if (index < _installedFriendsData.Count)
        {
            itemType = ItemType.InstalledFriend;
            return new Vector2(num2, num2 + _installedFriendRect.sizeDelta.y);
        }
        index -= _installedFriendsData.Count;
        // Group and slot within the invitable section. Slot 0 is that group's divider. With
        // interval 25 and index 27, the group is 1 and the slot is 1, so the row sits below 27
        // spacings, 25 invite rows and 2 dividers.
        int num3 = index / (_dividerInterval + 1);
        int num4 = index % (_dividerInterval + 1);
        float num5 = (float)index * (float)_spacing + (float)(num3 * _dividerInterval) * _invitableFriendRect.sizeDelta.y + (float)((num4 == 0) ? num3 : (1 + num3)) * _dividerRect.sizeDelta.y + ((num4 == 0) ? 0f : (((float)num4 - 1f) * _invitableFriendRect.sizeDelta.y));
        float num6 = ((num4 == 0) ? _dividerRect.sizeDelta.y : _invitableFriendRect.sizeDelta.y);
        itemType = ((num4 == 0) ? ItemType.Divider : ItemType.InvitableFriend);
        return new Vector2(num2 + num5, num2 + num5 + num6);
    }

    public void Init()
    {
        if (!_isInit)
        {
            _rect = base.gameObject.GetComponent<RectTransform>();
            // The parent is taken as the viewport; its height sets how much is visible.
            _viewRect = _rect.parent.GetComponent<RectTransform>();
            if (!_installedFriendPrefab || !_invitableFriendPrefab || !_dividerPrefab)
            {
                Debug.LogError("[FriendRecycledListBinder] Prefabs are missing!");
                return;
            }
            // Row heights are read once from the prefabs, so every row of one type must be the
            // same height.
            _installedFriendRect = _installedFriendPrefab.GetComponent<RectTransform>();
            _invitableFriendRect = _invitableFriendPrefab.GetComponent<RectTransform>();
            _dividerRect = _dividerPrefab.GetComponent<RectTransform>();
            DeactivatePrefab(_installedFriendPrefab);
            DeactivatePrefab(_invitableFriendPrefab);
            DeactivatePrefab(_dividerPrefab);
            _isInit = true;
        }
    }

    private void Update()
    {
        // The scroll position is polled every frame; nothing else triggers a rebuild on scroll.
        if (_isInit && _lastAnchoredPosition != _rect.anchoredPosition)
        {
            _lastAnchoredPosition = _rect.anchoredPosition;
            OnPositionChanged(_rect.anchoredPosition);
        }
    }

    public void Refresh()
    {
        OnPositionChanged(_rect.anchoredPosition);
    }

    private void DeactivatePrefab(GameObject prefab)
    {
        // SetParent keeps world scale, which changes localScale. It is restored because new rows
        // copy the prefab's localScale.
        Vector3 localScale = prefab.transform.localScale;
        prefab.transform.SetParent(base.transform.parent);
        prefab.SetActive(value: false);
        prefab.transform.localScale = localScale;
    }

    public void UpdateFilter(string value)
    {
        _filterString = value;
        Queue<int> queue = new Queue<int>();
        // Each row's type must be found while the old lists are still in place, so it goes back to
        // the right pool. Keys are removed after the loop because a dictionary can't change while
        // it is enumerated.
        foreach (KeyValuePair<int, GameObject> child in _children)
        {
            GetItemTopBottomAtIndex(child.Key, out var itemType);
            RecyclePrefab(child.Value, itemType);
            queue.Enqueue(child.Key);
        }
        while (queue.Count > 0)
        {
            _children.Remove(queue.Peek());
            queue.Dequeue();
        }
        // StartsWith throws on a null filter and matches case-sensitively. Installed must be
        // updated before invitable, because the invitable height is added to the height the
        // installed update sets.
        UpdateInstalledFriends(_installedFriendsDataAll.FindAll((FriendItem item) => item.Name.StartsWith(value)));
        UpdateInvitableFriends(_invitableFriendsDataAll.FindAll((FriendItem item) => item.Name.StartsWith(value)));
        _installedFriendsData.BubbleSort();
        _invitableFriendsData.BubbleSort();
        _rect.anchoredPosition = new Vector2(0f, 0f);
        OnPositionChanged(_lastAnchoredPosition);
    }

    /// <summary>
    /// Goes through UpdateFilter, so rows already shown go back to their pools as the type they
    /// were taken out as, and the new list is filtered by what was typed.
    /// </summary>
    public void UpdateAllInstalledFriends(List<FriendItem> data)
    {
        _installedFriendsDataAll = data;
        UpdateFilter(_filterString ?? string.Empty);
    }

    private void UpdateInstalledFriends(List<FriendItem> data)
    {
        _installedFriendsData = data;
        int count = _installedFriendsData.Count;
        // With 3 rows of height 100, spacing 10 and top padding 20, the height is 350.
        _installedFriendsHeight = (float)count * _installedFriendRect.sizeDelta.y + (float)(count * _spacing) + (float)_padding.top;
        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, _installedFriendsHeight);
    }

    public void UpdateAllInvitableFriends(List<FriendItem> data)
    {
        _invitableFriendsDataAll = data;
        UpdateFilter(_filterString ?? string.Empty);
    }

    private void UpdateInvitableFriends(List<FriendItem> data)
    {
        _invitableFriendsData = data;
        int count = _invitableFriendsData.Count;
        // This adds to the current height, so it is only right straight after
        // UpdateInstalledFriends. With interval 25 and 60 rows: 60 rows, 3 dividers and 63
        // spacings, plus the bottom padding.
        float num = _rect.sizeDelta.y + (float)count * _invitableFriendRect.sizeDelta.y + (float)(count / _dividerInterval + 1) * _dividerRect.sizeDelta.y + (float)(count + count / _dividerInterval + 1) * _spacing + (float)_padding.bottom;
        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, num);
    }

    /// <summary>
    /// Rows keep their place and are only rebound. Only the installed order changes, so the row
    /// type at each index stays the same.
    /// </summary>
    public void UpdateOnlineSorting()
    {
        _installedFriendsData.BubbleSort();
        foreach (KeyValuePair<int, GameObject> child in _children)
        {
            BindingContext component = child.Value.GetComponent<BindingContext>();
            if (!(component == null))
            {
                component.DataInstance = GetDataInstance(child.Key);
            }
        }
    }

    private void OnPositionChanged(Vector2 anchoredPosition)
    {
        float num = anchoredPosition.y + _viewRect.rect.height;
        int indexOfElement = GetIndexOfElement(anchoredPosition.y, type: false);
        // From the first row still showing below the top edge to the first row starting below the
        // bottom edge, both included.
        int indexOfElement2 = GetIndexOfElement(num, type: true);
        Queue<int> queue = new Queue<int>();
        foreach (KeyValuePair<int, GameObject> child in _children)
        {
            if (child.Key < indexOfElement || child.Key > indexOfElement2)
            {
                GetItemTopBottomAtIndex(child.Key, out var itemType);
                RecyclePrefab(child.Value, itemType);
                queue.Enqueue(child.Key);
            }
        }
        while (queue.Count > 0)
        {
            _children.Remove(queue.Peek());
            queue.Dequeue();
        }
        for (int i = indexOfElement; i <= indexOfElement2; i++)
        {
            if (!_children.ContainsKey(i))
            {
                Vector2 vector = GetItemTopBottomAtIndex(i, out var itemType);
                // The top is negated because rows go down the content in list order.
                GameObject prefab = GetPrefab(itemType, new Vector2(0f, 0f - vector.x));
                BindingContext component = prefab.GetComponent<BindingContext>();
                if (component != null)
                {
                    component.DataInstance = GetDataInstance(i);
                }
                _children.Add(i, prefab);
            }
        }
    }

    private object GetDataInstance(int index)
    {
        List<FriendItem> installedFriendsData = _installedFriendsData;
        int count = installedFriendsData.Count();
        if (index < count)
        {
            return installedFriendsData.ElementAt(index);
        }
        index -= count;
        if (index % (_dividerInterval + 1) == 0)
        {
            // Dividers carry no data.
            return null;
        }
        List<FriendItem> invitableFriendsData = _invitableFriendsData;
        // The slot minus the dividers at or above it. With interval 25, slot 27 gives invite 25.
        index -= 1 + index / (_dividerInterval + 1);
        return invitableFriendsData.ElementAt(index);
    }

    private GameObject GetPrefab(ItemType itemType, Vector2 position)
    {
        GameObject gameObject = null;
        switch (itemType)
        {
            case ItemType.InvitableFriend:
                gameObject = GetFromPoolOrCreate(_invitableFriendsPooled, _invitableFriendPrefab);
                break;
            case ItemType.InstalledFriend:
                gameObject = GetFromPoolOrCreate(_installedFriendsPooled, _installedFriendPrefab);
                break;
            case ItemType.Divider:
                gameObject = GetFromPoolOrCreate(_dividersPooled, _dividerPrefab);
                break;
        }
        gameObject.GetComponent<RectTransform>().anchoredPosition = position;
        return gameObject;
    }

    private GameObject GetFromPoolOrCreate(List<GameObject> list, GameObject prefab)
    {
        GameObject gameObject = list.FirstOrDefault();
        if (gameObject == null)
        {
            // New rows take the content's rotation; parent and scale are set below for both new
            // and pooled rows.
            gameObject = UnityEngine.Object.Instantiate(position: Vector3.zero, original: prefab, rotation: _rect.rotation);
        }
        else
        {
            list.Remove(gameObject);
        }
        gameObject.transform.SetParent(_rect);
        gameObject.transform.localScale = prefab.transform.localScale;
        gameObject.SetActive(value: true);
        return gameObject;
    }

    private void RecyclePrefab(GameObject obj, ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.InvitableFriend:
                _invitableFriendsPooled.Add(obj);
                break;
            case ItemType.InstalledFriend:
                _installedFriendsPooled.Add(obj);
                break;
            case ItemType.Divider:
                _dividersPooled.Add(obj);
                break;
        }
        // The pool list must match the type the row was taken out as.
        obj.transform.SetParent(_pool);
        obj.SetActive(value: false);
    }
}
