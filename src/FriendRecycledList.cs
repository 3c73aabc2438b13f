/*
 * Shows two friend lists in one scrolling content rect and keeps only the rows near the viewport
 * alive. Installed friends come first, then invitable friends, with a divider row at the start of
 * each group of _dividerInterval of them. Row positions are computed from counts and prefab
 * heights, not from layout components. A binary search over those positions finds the visible
 * range whenever the content moves. Rows that leave the range go to per-type pools under _pool and
 * are reused, their BindingContext rebound to the item at their new index.
 */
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

    /// <summary>
    /// Used as a divisor throughout, so it must be above zero.
    /// </summary>
    [SerializeField]
    private int _dividerInterval = 25;

    private List<GameObject> _installedFriendsPooled = new List<GameObject>();

    private List<GameObject> _invitableFriendsPooled = new List<GameObject>();

    private List<GameObject> _dividersPooled = new List<GameObject>();

    /// <summary>
    /// Filtered and sorted lists that element indices map onto; the lists ending in All hold the
    /// unfiltered input.
    /// </summary>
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

    /// <summary>
    /// Live rows keyed by element index, not by friend.
    /// </summary>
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

    /// <summary>
    /// A divider opens every group, so there are invitable/interval + 1 of them even when no
    /// invitable friends exist; 30 invitable with interval 25 gives 30 + 2, plus the installed
    /// count.
    /// </summary>
    private int GetElementsCount()
    {
        int invitableCount = _invitableFriendsData.Count;
        return _installedFriendsData.Count + invitableCount + invitableCount / _dividerInterval + 1;
    }

    /// <summary>
    /// Binary search for the lowest index whose bottom (byTop false) or top (byTop true) is greater
    /// than value, capped at the last index. It relies on tops and bottoms growing with the index.
    /// </summary>
    private int GetIndexOfElement(float value, bool byTop)
    {
        int elementsCount = GetElementsCount();
        int low = 0;
        int high = elementsCount - 1;
        while (low < high)
        {
            int middle = (low + high) / 2;
            Vector2 itemTopBottom = GetItemTopBottomAtIndex(middle, out var _);
            float edge = byTop ? itemTopBottom.x : itemTopBottom.y;
            if (value < edge)
            {
                high = middle;
            }
            else
            {
                low = middle + 1;
            }
        }
        return low;
    }

    /// <summary>
    /// Returns top and bottom as distances down from the content top; each invitable group has
    /// interval + 1 slots, with slot 0 as the divider. With 3 installed rows of height 100, spacing
    /// 10 and top padding 20, the section starts at 350. Index 4 is slot 1 of group 0, so with a
    /// divider of height 40 it adds 1*10 + 40 and starts at 400.
    /// </summary>
    private Vector2 GetItemTopBottomAtIndex(int index, out ItemType itemType)
    {
        int installedAbove = Mathf.Min(index, _installedFriendsData.Count);
        float installedTop = installedAbove * _installedFriendRect.sizeDelta.y + installedAbove * _spacing + _padding.top;
        if (index < _installedFriendsData.Count)
        {
            itemType = ItemType.InstalledFriend;
            return new Vector2(installedTop, installedTop + _installedFriendRect.sizeDelta.y);
        }
        index -= _installedFriendsData.Count;
        int group = index / (_dividerInterval + 1);
        int slot = index % (_dividerInterval + 1);
        float sectionOffset = (float)index * _spacing + group * _dividerInterval * _invitableFriendRect.sizeDelta.y + ((slot == 0) ? group : (1 + group)) * _dividerRect.sizeDelta.y + ((slot == 0) ? 0f : ((slot - 1f) * _invitableFriendRect.sizeDelta.y));
        float height = ((slot == 0) ? _dividerRect.sizeDelta.y : _invitableFriendRect.sizeDelta.y);
        itemType = ((slot == 0) ? ItemType.Divider : ItemType.InvitableFriend);
        return new Vector2(installedTop + sectionOffset, installedTop + sectionOffset + height);
    }

    public void Init()
    {
        if (!_isInit)
        {
            _rect = base.gameObject.GetComponent<RectTransform>();
            _viewRect = _rect.parent.GetComponent<RectTransform>();
            // With a prefab missing, _isInit stays false, so Update lays nothing out and a later
            // call retries.
            if (!_installedFriendPrefab || !_invitableFriendPrefab || !_dividerPrefab)
            {
                Debug.LogError("[FriendRecycledListBinder] Prefabs are missing!");
                return;
            }
            _installedFriendRect = _installedFriendPrefab.GetComponent<RectTransform>();
            _invitableFriendRect = _invitableFriendPrefab.GetComponent<RectTransform>();
            _dividerRect = _dividerPrefab.GetComponent<RectTransform>();
            // Templates are moved out of the content rect and hidden, so they are never treated as
            // rows.
            DeactivatePrefab(_installedFriendPrefab);
            DeactivatePrefab(_invitableFriendPrefab);
            DeactivatePrefab(_dividerPrefab);
            _isInit = true;
        }
    }

    private void Update()
    {
        // Rows are reconciled only on frames where the content actually moved.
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
        Vector3 localScale = prefab.transform.localScale;
        prefab.transform.SetParent(base.transform.parent);
        prefab.SetActive(value: false);
        prefab.transform.localScale = localScale;
    }

    public void UpdateFilter(string value)
    {
        _filterString = value;
        // Entries can't be removed from the dictionary while it is being enumerated, so their keys
        // are queued and removed afterwards.
        Queue<int> queue = new Queue<int>();
        foreach (KeyValuePair<int, GameObject> child in _children)
        {
            // Row types come from the current counts, so recycling must happen before the lists
            // are replaced, or a row could go back to the wrong pool.
            GetItemTopBottomAtIndex(child.Key, out var itemType);
            RecyclePrefab(child.Value, itemType);
            queue.Enqueue(child.Key);
        }
        while (queue.Count > 0)
        {
            _children.Remove(queue.Peek());
            queue.Dequeue();
        }
        // Installed goes first: it resets the content height to the installed part, and the
        // invitable update adds to that height.
        UpdateInstalledFriends(_installedFriendsDataAll.FindAll((FriendItem item) => item.Name.StartsWith(value)));
        UpdateInvitableFriends(_invitableFriendsDataAll.FindAll((FriendItem item) => item.Name.StartsWith(value)));
        // FindAll returned new lists, so sorting changes only the filtered copies.
        _installedFriendsData.BubbleSort();
        _invitableFriendsData.BubbleSort();
        // A filter change scrolls back to the top before the rows are rebuilt.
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
        // This equals the top of the first divider.
        _installedFriendsHeight = count * _installedFriendRect.sizeDelta.y + count * _spacing + _padding.top;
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
        // Adds the invitable section: with 30 friends and interval 25 that is 30 rows, 2 dividers,
        // 32 spacings and the bottom padding.
        float height = _rect.sizeDelta.y + count * _invitableFriendRect.sizeDelta.y + (count / _dividerInterval + 1) * _dividerRect.sizeDelta.y + (float)(count + count / _dividerInterval + 1) * _spacing + _padding.bottom;
        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, height);
    }

    public void UpdateOnlineSorting()
    {
        _installedFriendsData.BubbleSort();
        // Only the order changes, not the counts, so each visible row keeps its type and place and
        // just gets the item now at its index.
        foreach (KeyValuePair<int, GameObject> child in _children)
        {
            BindingContext context = child.Value.GetComponent<BindingContext>();
            if (!(context == null))
            {
                context.DataInstance = GetDataInstance(child.Key);
            }
        }
    }

    private void OnPositionChanged(Vector2 anchoredPosition)
    {
        // Y grows downward here, matching the tops and bottoms from GetItemTopBottomAtIndex.
        float viewBottom = anchoredPosition.y + _viewRect.rect.height;
        // First row whose bottom passes the view top, through the first row whose top is past the
        // view bottom, so one extra row stays alive below.
        int firstIndex = GetIndexOfElement(anchoredPosition.y, byTop: false);
        int lastIndex = GetIndexOfElement(viewBottom, byTop: true);
        Queue<int> queue = new Queue<int>();
        foreach (KeyValuePair<int, GameObject> child in _children)
        {
            if (child.Key < firstIndex || child.Key > lastIndex)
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
        // Indices already shown keep their objects; only missing ones are taken from pools and
        // bound.
        for (int i = firstIndex; i <= lastIndex; i++)
        {
            if (!_children.ContainsKey(i))
            {
                Vector2 topBottom = GetItemTopBottomAtIndex(i, out var itemType);
                // Anchored at minus the top, since the content extends downward.
                GameObject row = GetPrefab(itemType, new Vector2(0f, 0f - topBottom.x));
                BindingContext context = row.GetComponent<BindingContext>();
                if (context != null)
                {
                    context.DataInstance = GetDataInstance(i);
                }
                _children.Add(i, row);
            }
        }
    }

    /// <summary>
    /// Dividers get null. With interval 25, relative index 27 is slot 1 of group 1, so 27 - (1 + 1)
    /// = 25, the 26th invitable friend.
    /// </summary>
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
            return null;
        }
        List<FriendItem> invitableFriendsData = _invitableFriendsData;
        index -= 1 + index / (_dividerInterval + 1);
        return invitableFriendsData.ElementAt(index);
    }

    private GameObject GetPrefab(ItemType itemType, Vector2 position)
    {
        GameObject row = null;
        switch (itemType)
        {
            case ItemType.InvitableFriend:
                row = GetFromPoolOrCreate(_invitableFriendsPooled, _invitableFriendPrefab);
                break;
            case ItemType.InstalledFriend:
                row = GetFromPoolOrCreate(_installedFriendsPooled, _installedFriendPrefab);
                break;
            case ItemType.Divider:
                row = GetFromPoolOrCreate(_dividersPooled, _dividerPrefab);
                break;
        }
        row.GetComponent<RectTransform>().anchoredPosition = position;
        return row;
    }

    private GameObject GetFromPoolOrCreate(List<GameObject> list, GameObject prefab)
    {
        // An empty pool yields null, which triggers creating a new row.
        GameObject row = list.FirstOrDefault();
        if (row == null)
        {
            row = UnityEngine.Object.Instantiate(position: Vector3.zero, original: prefab, rotation: _rect.rotation);
        }
        else
        {
            list.Remove(row);
        }
        row.transform.SetParent(_rect);
        // Reparenting keeps world scale, so local scale is reset to the prefab's.
        row.transform.localScale = prefab.transform.localScale;
        row.SetActive(value: true);
        return row;
    }

    /// <summary>
    /// The type must match the one the row was taken out as, because each pool serves a single
    /// prefab.
    /// </summary>
    private void RecyclePrefab(GameObject row, ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.InvitableFriend:
                _invitableFriendsPooled.Add(row);
                break;
            case ItemType.InstalledFriend:
                _installedFriendsPooled.Add(row);
                break;
            case ItemType.Divider:
                _dividersPooled.Add(row);
                break;
        }
        row.transform.SetParent(_pool);
        row.SetActive(value: false);
    }
}
