/*
 * Keeps the player's currency balances and owned items and exposes them to data binding. The
 * constructor seeds the balances, then matches the raw item instances to the shop catalog once the
 * catalog is downloaded. That step builds the item lookup and the owned-ball list and raises the
 * initialization events. Each currency setter also keeps a tweened value that counts up after a
 * gain, with static change events for both the real and tweened values. AddItem records purchases
 * and applies their selection side effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Items;
using Assets.Scripts.User;
using Assets.Scripts.Utilities;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation.Databinding;
using ZenleRix;
using PlayFab.ClientModels;
using UnityEngine;

[Serializable]
public class UserProfileInventory : ObservableObject
{
    /// <summary>
    /// Raw item instances from the constructor, kept until OnStoreDownloaded can match them to
    /// catalog items.
    /// </summary>
    [SerializeField] private List<ItemInstance> initialItems;
    private IEnumerator _delayedSetBallCoroutine;
    public event Action<int> onOwnedBallsChanged;
    public event Action onInventoryInitialized;
    /// <summary>
    /// Set at the end of the constructor, so the starting balances snap into place rather than
    /// animate.
    /// </summary>
    private bool _isInitialized;
    public int SoftCurrencyGrowth;

    /// <summary>
    /// This list and the dictionary below hold the same items, one per ItemId; the private AddItem
    /// keeps them in step.
    /// </summary>
    [SerializeField] private List<ItemInstance> AllItems = new List<ItemInstance>();

    private Dictionary<string, ItemInstance> AllItemsDictionary = new Dictionary<string, ItemInstance>();

    public int OwnedBallsCount
    {
        get { return _ownedBalls.Count; }
    }

    /// <summary>
    /// Filled in OnStoreDownloaded from owned catalog balls and grown by purchases; its order
    /// drives GetNextBall.
    /// </summary>
    private List<BallItem> _ownedBalls = new List<BallItem>();

    /// <summary>
    /// Stored as an ObscuredInt and converted to int through the property.
    /// </summary>
    private ObscuredInt _sc = 0;

    //Exposed for tweening
    public int _tweenedSC;

    public int SoftCurrency
    {
        get { return _sc; }
        // The comparison reads the old balance, because _sc is assigned after it. For example,
        // going from 100 to 150 notifies a growth of 50, and the tweened value holds at 100 for 2
        // seconds, then eases to 150 over 1 second. A loss, or any set before initialization,
        // snaps the tweened value instead.
        set
        {
            // Actualizo el growth solo despues de haber sido inicializado 
            // la primera vez que se abre el Inventario y si es una ganancia 
            if (_isInitialized && SoftCurrency < value)
            {
                NotifyProperty("SoftCurrencyGrowth", value - SoftCurrency);

                LeanTween.value(TweenedSoftCurrency, value, 1f)
                    .setEaseOutCubic()
                    .setOnUpdate(ChangeTweenedSoftCurrency)
                    .setDelay(2f);
            }
            else
            {
                TweenedSoftCurrency = value;
            }

            _sc = value;
            OnSoftCurrencyChanged.Invoke(this, new EventArgs<int>(value));
            NotifyProperty("SoftCurrency", value);

        }
    }

    /// <summary>
    /// Each static event starts with an empty handler, so Invoke never meets a null delegate;
    /// NonSerialized applies to the backing field.
    /// </summary>
    [field: NonSerialized]
    public static event EventHandler<EventArgs<int>> OnSoftCurrencyChanged = (a, b) => { };
    [field: NonSerialized]
    public static event EventHandler<EventArgs<int>> OnHardCurrencyChanged = (a, b) => { };
    [field: NonSerialized]
    public static event EventHandler<EventArgs<int>> OnTweenedSoftCurrencyChanged = (a, b) => { };
    [field: NonSerialized]
    public static event EventHandler<EventArgs<int>> OnTweenedHardCurrencyChanged = (a, b) => { };

    public void ChangeTweenedSoftCurrency(float value)
    {
        // Tween update callback; the float is truncated, so 123.9 shows as 123.
        TweenedSoftCurrency = (int)value;
    }

    public int TweenedSoftCurrency
    {
        get { return _tweenedSC; }
        set
        {
            _tweenedSC = value;
            OnTweenedSoftCurrencyChanged.Invoke(this, new EventArgs<int>(value));
            NotifyProperty("TweenedSoftCurrency", value);
        }
    }

    public string SoftCurrencyString
    {
        // Prefixes a rich-text sprite tag to the balance for display.
        get { return "<sprite index=0> " + SoftCurrency; }
    }

    private ObscuredInt _hardCurrency = 0;
    public int HardCurrencyGrowth;

    //Exposed for tweening
    public int _tweenedHC;

    public int HardCurrency
    {
        get { return _hardCurrency; }
        // Same rules as SoftCurrency, applied to the hard currency and its own tween.
        set
        {
            // Actualizo el growth solo despues de haber sido inicializado 
            // la primera vez que se abre el Inventario y si es una ganancia   
            if (_isInitialized && HardCurrency < value)
            {
                NotifyProperty("HardCurrencyGrowth", value - HardCurrency);

                LeanTween.value(TweenedHardCurrency, value, 1f)
                    .setEaseOutCubic()
                    .setOnUpdate(ChangeTweenedHardCurrency)
                    .setDelay(2f);
            }
            else
            {
                TweenedHardCurrency = value;
            }

            _hardCurrency = value;
            OnHardCurrencyChanged.Invoke(this, new EventArgs<int>(value));            
            NotifyProperty("HardCurrency", value);
        }
    }

    public int TweenedHardCurrency
    {
        get { return _tweenedHC; }
        set
        {
            _tweenedHC = value;
            OnTweenedHardCurrencyChanged.Invoke(this, new EventArgs<int>(value));
            NotifyProperty("TweenedHardCurrency", value);
        }
    }

    public void ChangeTweenedHardCurrency(float value)
    {
        TweenedHardCurrency = (int)value;
    }


    public string HardCurrencyString
    {
        get { return "<sprite index=1> " + HardCurrency; }
    }

    public BallItem GetNextBall(bool direction, BallItem currentBall)
    {
        // Steps one place forward or back and wraps at both ends: with 3 balls, forward from index
        // 2 gives 0 and back from 0 gives 2. A ball not in the list (index -1) goes to 0 forward
        // or to the last ball back. At least one owned ball is required.
        var index = _ownedBalls.IndexOf(currentBall);
        var newIndex = index + (direction ? 1 : -1);
        newIndex = newIndex < 0 ? _ownedBalls.Count - 1 : (newIndex >= _ownedBalls.Count ? 0 : newIndex);

        return _ownedBalls[newIndex];
    }

    public UserProfileInventory(List<ItemInstance> inventory, Dictionary<string, int> virtualCurrency,
        Dictionary<string, VirtualCurrencyRechargeTime> virtualRecharge, ShopManager shopManager)
    {
        initialItems = inventory;
        // Only the keys "SC" and "HC" are read; a missing key leaves that balance at 0.
        if (virtualCurrency.ContainsKey("SC"))
        {
            SoftCurrency = virtualCurrency["SC"];
        }
        if (virtualCurrency.ContainsKey("HC"))
        {
            HardCurrency = virtualCurrency["HC"];
        }

        // Items are resolved now if the catalog is already downloaded, otherwise when the shop
        // raises OnStoreDownloaded.
        if (shopManager.IsStoreDownloaded)
        {
            OnStoreDownloaded(shopManager);
        }
        else
        {
            shopManager.OnStoreDownloaded += OnStoreDownloaded;
        }
        _isInitialized = true;
    }

    public void OnStoreDownloaded(ShopManager shopManager)
    {
        foreach (ItemInstance item in initialItems)
        {
            BaseItem baseItem;
            // Instances whose ItemId has no catalog entry are logged and skipped.
            if (shopManager.AllItemsDictionary.TryGetValue(item.ItemId, out baseItem))
            {
                AddItem(baseItem, item);
            }
            else
            {
                Debug.LogError("[UserProfileInventory] [OnCatalogDownloaded] You have an item that does not exist in the catalog: " + item.ItemId);
            }
        }

        foreach (var baseItem in shopManager.AllItems)
        {
            if (baseItem.ItemClass == ItemClass.Ball)
            {
                // Owned balls are listed now. Unowned ones get a handler that adds them to the
                // list and fires onOwnedBallsChanged when they are bought.
                if (baseItem.Owned)
                    _ownedBalls.Add(baseItem as BallItem);
                else
                {
                    baseItem.onBoughtInstance += (it) =>
                    {
                        _ownedBalls.Add(it as BallItem);
                        if (onOwnedBallsChanged != null) onOwnedBallsChanged(OwnedBallsCount);
                    };
                }
            }
        }

        // onOwnedBallsChanged receives the final count, then onInventoryInitialized fires.
        if (onOwnedBallsChanged != null) onOwnedBallsChanged(OwnedBallsCount);

        if (onInventoryInitialized != null) onInventoryInitialized();
    }

    public void AddItem(BaseItem baseItem, ItemInstance item, bool bought = false)
    {
        AddItem(item);
        baseItem.OnAddInstanceToInventory(item);
        // These steps run only for purchases: the item's bought handler runs, and a selectable
        // item is selected and stored as the current ball or avatar setting by its class. If it is
        // not buyable, it is also added to the shop window.
        if (bought)
        {
            baseItem.OnBoughtInstance(this, item);
            if (baseItem is SelectableItem)
            {
                (baseItem as SelectableItem).Select();
                if (baseItem.ItemClass == ItemClass.Ball)
                {
                    UserProfileManager.instance.CurrentUser.Settings.Ball = baseItem.ItemId;
                }
                if (baseItem.ItemClass == ItemClass.Avatar)
                {
                    UserProfileManager.instance.CurrentUser.Settings.Avatar = baseItem.ItemId;
                }
                if (baseItem.IsNotBuyable)
                {
                    UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop).AddNotBuyableItem(baseItem);
                }
            }
        }
    }

    private void AddItem(ItemInstance item)
    {
        ItemInstance itemInventory;
        // A repeated ItemId is only logged. The new instance replaces the old one in the
        // dictionary, and in the list the old entry is removed and the new one appended at the
        // end.
        if (AllItemsDictionary.TryGetValue(item.ItemId, out itemInventory))
        {
            Debug.Log("[UserProfileInventory] [AddItem] Duplicated item: " + item.ItemId);
        }

        AllItemsDictionary[item.ItemId] = item;

        // If have the same Item in AllItems, delete
        var repeated = AllItems.FirstOrDefault(o => o.ItemId == item.ItemId);
        if (repeated != null)
        {
            AllItems.Remove(repeated);
        }
        AllItems.Add(item);
    }

    public ItemInstance GetItem(string itemId)
    {
        ItemInstance item;
        // Unknown ids return null.
        return AllItemsDictionary.TryGetValue(itemId, out item) ? item : null;
    }
}
