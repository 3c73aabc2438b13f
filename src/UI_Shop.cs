/*
 * Base for the shop screens. It holds bindable properties for visibility, lock state, page number,
 * name, price and sprite, and each setter calls NotifyProperty only when the value changes. Awake
 * finds the ScrollSnapRect if none is assigned and routes page changes to the virtual
 * OnNumChangeEvent. Start and SetVisibility(true) call the virtual UpdateShop, which subclasses
 * override to fill the properties. Awake runs before Start, so the page subscription is in place
 * before the first refresh.
 */
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

public class UI_Shop : ObservableBehaviour
{
    [SerializeField]
    private bool _isVisible = true;
    [SerializeField]
    private bool _isLocked;
    [SerializeField]
    private int _num;
    [SerializeField]
    private string _name;
    [SerializeField]
    private int _price;
    [SerializeField]
    private Sprite _sprite;
    public ScrollSnapRect scroll;

    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            if (_isVisible == value)
            {
                return;
            }
            _isVisible = value;
            NotifyProperty("IsVisible", value);
        }
    }
    public bool IsLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            if (_isLocked == value)
            {
                return;
            }
            _isLocked = value;
            // The key is "isLocked" with a lowercase i, so bindings must use that exact key.
            NotifyProperty("isLocked", value);
        }
    }
    public int Num
    {
        get
        {
            return _num;
        }
        set
        {
            if (_num == value)
            {
                return;
            }
            _num = value;
            NotifyProperty("Num", value);
        }
    }
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            if (_name == value)
            {
                // String == compares by value, so setting the same text again raises nothing.
                return;
            }
            _name = value;
            NotifyProperty("Name", value);
        }
    }
    public int Price
    {
        get
        {
            return _price;
        }
        set
        {
            if (_price == value)
            {
                return;
            }
            _price = value;
            NotifyProperty("Price", value);
        }
    }
    public Sprite sprite
    {
        get
        {
            return _sprite;
        }
        set
        {
            // Uses Unity's object equality, so a destroyed sprite and null count as equal here.
            if (_sprite == value)
            {
                return;
            }
            _sprite = value;
            NotifyProperty("sprite", value);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // If there is no assigned or child ScrollSnapRect, scroll stays null and the subscription
        // below throws.
        if (scroll == null)
        {
            scroll = GetComponentInChildren<ScrollSnapRect>();
        }
        scroll.OnPageChangeEvent += OnNumChangeEvent;
    }
    void Start()
    {
        UpdateShop();
    }
    public void SetVisibility(bool isVisible)
    {
        IsVisible = isVisible;
        // Only showing the shop refreshes it. Hiding it just updates IsVisible.
        if (isVisible)
        {
            UpdateShop();
        }
    }
    public virtual void UpdateShop()
    {
    }
    public virtual void OnNumChangeEvent(int pageIndex)
    {

    }
}
