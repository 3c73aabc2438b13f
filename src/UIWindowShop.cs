using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Items;
using Assets.Scripts.User;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// The shop: one tab per item class (balls, avatars, coin packs, gem packs) listing the catalog's
/// items with their price, owned and selected state. A row's button buys its item, or chooses it
/// when it is an owned ball or avatar; the choice is saved in the settings.
/// </summary>
public class UIWindowShop : UIWindow
{
    /// <summary>
    /// Items of the current tab; each row binds to its BaseItem (DisplayName, Icon, PriceString,
    /// Owned, Selected, IsInTransaction...).
    /// </summary>
    public ObservableList<BaseItem> Items = new ObservableList<BaseItem>();

    private ItemClass _currentItemClass;
    private UserProfile _userProfile;
    private bool _waitsForStore;
    private readonly List<BaseItem> _notBuyableItems = new List<BaseItem>();

    public ItemClass CurrentItemClass
    {
        get { return _currentItemClass; }
        private set
        {
            _currentItemClass = value;
            NotifyProperty("CurrentItemClass", value);
        }
    }

    /// <summary>
    /// The player, for the shown coin and gem balances.
    /// </summary>
    public UserProfile UserProfile
    {
        get { return _userProfile; }
        private set
        {
            _userProfile = value;
            NotifyProperty("UserProfile", value);
        }
    }

    /// <summary>
    /// Shows the tab of itemClass. Before the store has arrived the tab stays empty and fills when
    /// it does.
    /// </summary>
    public void Initialize(ItemClass itemClass)
    {
        CurrentItemClass = itemClass;

        if (ShopManager.instance.IsStoreDownloaded)
        {
            Refresh();
            return;
        }

        Items.Clear();
        if (!_waitsForStore)
        {
            _waitsForStore = true;
            ShopManager.instance.OnStoreDownloaded += OnStoreDownloaded;
        }
    }

    /// <summary>
    /// Lists an item that has no store price (currency "NA") once the player got it, so it can be
    /// chosen here.
    /// </summary>
    public void AddNotBuyableItem(BaseItem item)
    {
        if (!_notBuyableItems.Contains(item))
        {
            _notBuyableItems.Add(item);
        }

        if (item.ItemClass == CurrentItemClass && !Items.Contains(item))
        {
            Items.Add(item);
        }
    }

    public void OnTabClick(ItemClass itemClass)
    {
        Initialize(itemClass);
    }

    /// <summary>
    /// A row's button: an owned ball or avatar becomes the current one; anything else is bought
    /// (BaseItem.Buy asks for more funds when they are short). Items bought once, like emotes, do
    /// nothing when owned; packs can be bought again.
    /// </summary>
    public void OnItemClick(string itemId)
    {
        BaseItem item;
        if (!ShopManager.instance.AllItemsDictionary.TryGetValue(itemId, out item))
        {
            Debug.LogWarning("[UIWindowShop] Unknown item: " + itemId);
            return;
        }

        SelectableItem selectable = item as SelectableItem;
        if (selectable != null && selectable.Owned)
        {
            Choose(selectable);
            return;
        }

        if (item.Owned && !(item is CurrencyPack) && !(item is BundleItem))
        {
            return;
        }

        item.Buy();
    }

    private void OnStoreDownloaded(ShopManager shopManager)
    {
        _waitsForStore = false;
        Refresh();
    }

    private void Refresh()
    {
        UserProfile = UserProfileManager.instance.CurrentUser;
        SyncSelection();

        Items.Clear();
        foreach (BaseItem item in ShopManager.instance.AllItems)
        {
            if (IsListed(item))
            {
                Items.Add(item);
            }
        }

        foreach (BaseItem item in _notBuyableItems)
        {
            if (item.ItemClass == CurrentItemClass && !Items.Contains(item))
            {
                Items.Add(item);
            }
        }
    }

    /// <summary>
    /// Enabled items of the tab for this version, owned or with a store price that can be paid.
    /// </summary>
    private bool IsListed(BaseItem item)
    {
        return item.ItemClass == CurrentItemClass
            && item.IsEnabled
            && item.IsVersionAvailable
            && (item.Owned || (item.Currency != null && !item.IsNotBuyable));
    }

    /// <summary>
    /// Marks the ball and avatar stored in the settings as selected, the others not.
    /// </summary>
    private void SyncSelection()
    {
        if (UserProfile == null || UserProfile.Settings == null)
        {
            return;
        }

        foreach (SelectableItem item in ShopManager.instance.AllItems.OfType<SelectableItem>())
        {
            bool selected;
            if (item.ItemClass == ItemClass.Ball)
            {
                selected = item.ItemId == UserProfile.Settings.Ball;
            }
            else if (item.ItemClass == ItemClass.Avatar)
            {
                selected = item.ItemId == UserProfile.Settings.Avatar;
            }
            else
            {
                continue;
            }

            if (item.Selected != selected)
            {
                item.Selected = selected;
            }
        }
    }

    /// <summary>
    /// Selects the item and saves it as the current ball or avatar, as a purchase does.
    /// </summary>
    private void Choose(SelectableItem item)
    {
        item.Select();

        UserProfileSettings settings = UserProfileManager.instance.CurrentUser.Settings;
        if (item.ItemClass == ItemClass.Ball && settings.Ball != item.ItemId)
        {
            settings.Ball = item.ItemId;
        }
        else if (item.ItemClass == ItemClass.Avatar && settings.Avatar != item.ItemId)
        {
            settings.Avatar = item.ItemId;
        }
    }
}
