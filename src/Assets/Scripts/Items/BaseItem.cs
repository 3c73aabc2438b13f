/*
 * Models a PlayFab catalog item and its purchase flow. The nested factory turns a CatalogItem into
 * the subclass that matches its item class, and a separate helper copies the item's first
 * virtual-currency price. Buy checks the local balance, then either opens the not-enough-funds
 * window or runs a ShopManager transaction behind a wait overlay. OnSuccess or OnCancel clear
 * IsInTransaction to end the wait. OnBoughtInstance applies a purchase locally, then notifies
 * listeners, sound, achievements and analytics. Display names follow the language through a static
 * localization event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Foundation.Databinding;
using ZenleRix;
using PlayFab.ClientModels;
using UnityEngine;
using InitData = Core.InitData;

namespace Assets.Scripts.Items
{
    [Serializable]
    public class BaseItem : ObservableObject
    {
        public class ItemFactory
        {
            public ItemFactory()
            {
            }

            /// <summary>
            /// Enum.Parse throws on a null or unknown class name; the catch turns that into a
            /// logged error and a null result. Every parsed class not listed in the switch falls to
            /// the default branch and becomes a CurrencyPack.
            /// </summary>
            internal static BaseItem CreateItem(CatalogItem catalogItem)
            {
                try
                {
                    var itemClass = (ItemClass)Enum.Parse(typeof(ItemClass), catalogItem.ItemClass);

                    switch (itemClass)
                    {
                        case ItemClass.Avatar:
                            return new SelectableItem(catalogItem, itemClass);
                        case ItemClass.Ball:
                            return new BallItem(catalogItem, itemClass);
                        case ItemClass.Emote:
                            return new BaseItem(catalogItem, itemClass);
                        case ItemClass.Bundle:
                            return new BundleItem(catalogItem, itemClass);
                        default:
                            return new CurrencyPack(catalogItem, itemClass);
                    }
                }
                catch (Exception)
                {
                    Debug.LogError("Can't parse item " + catalogItem.ItemId);

                    return null;
                }
            }

            /// <summary>
            /// Uses whichever entry the dictionary enumerates first. An empty dictionary yields the
            /// default pair, so Currency becomes null and Price becomes 0. For the not-available
            /// code, Price keeps its previous value, and IsNotBuyable reports the item as not
            /// buyable.
            /// </summary>
            public static void AddPricesToItem(BaseItem baseItem, Dictionary<string, uint> virtualCurrencyPrices)
            {
                baseItem.Currency = virtualCurrencyPrices.FirstOrDefault().Key;

                if (baseItem.Currency == InitData.InitData.NOT_AVAILABLE)
                    return;

                baseItem.Price = (ObscuredInt)(int)virtualCurrencyPrices.FirstOrDefault().Value;
            }
        }

        protected readonly CatalogItem _catalogItem;
        private UserProfileInventory _inventory;
        private bool _isInTransaction;
        private string _displayName;
        protected bool _owned;
        private Dictionary<string, string> _customData = new Dictionary<string, string>();

        public event Action<BaseItem> onBoughtInstance;
        public event Action onTransactionSuccess;

        public bool IsEnabled { get; set; }
        public string Version { get; set; }
        public bool IsVersionAvailable
        {
            get
            {
                // True when no version is set, or when CompareVersion of the release version
                // against Version is not negative.
                return string.IsNullOrEmpty(Version) || !(VersionManager.CompareVersion(BuildInfo.instance.ReleaseVersion, Version) < 0);
            }
        }

        public BaseItem(CatalogItem catalogItem, ItemClass itemClass)
        {
            _catalogItem = catalogItem;

            // The static event keeps a reference to every constructed item, so each item
            // relocalizes its name when the language changes.
            LocalizationService.OnLanguageChanged += OnLanguageChanged;

            ItemClass = itemClass;
            // The key has the form Item.<class>.<id>.Name; for a ball it is Item.Ball.<id>.Name.
            DisplayName = LocalizationService.Instance.Get(string.Format("Item.{0}.{1}.Name", ItemClass, ItemId));

            if (catalogItem.CustomData != null)
            {
                // Custom data is a JSON object with string values. Without custom data, IsEnabled
                // stays false and Version stays null. bool.Parse accepts only true or false text,
                // in any letter case, and throws on anything else.
                _customData = PlayFab.Json.PlayFabSimpleJson.DeserializeObject<Dictionary<string, string>>(catalogItem.CustomData);

                string isEnabled = string.Empty;

                if (_customData.TryGetValue("IsEnabled", out isEnabled))
                {
                    IsEnabled = bool.Parse(isEnabled);
                }

                string version = string.Empty;

                if (_customData.TryGetValue("Version", out version))
                {
                    Version = version;
                }

            }

            // Icons load only for enabled items that are not bundles; every other item keeps a
            // null Icon.
            if (IsEnabled && itemClass != ItemClass.Bundle)
                Icon = ResourcesManager.LoadItemIcon(ItemClass, ItemId);
        }

        public UserProfileInventory Inventory
        {
            // Cached on the first read from the current user and reused afterwards.
            get { return _inventory ?? (_inventory = UserProfileManager.instance.CurrentUser.Inventory); }
        }

        public virtual bool IsAvailable
        {
            // Compares the price with the balance of the item's own currency: a price of 100 SC
            // against a soft balance of 80 gives false. Real-money items always pass. Any other
            // code, including not-available or null, fails.
            get
            {
                if (Currency == InitData.InitData.SOFT_CURRENCY)
                    return (int)Price <= Inventory.SoftCurrency;

                if (Currency == InitData.InitData.HARD_CURRENCY)
                    return (int)Price <= Inventory.HardCurrency;

                if (Currency == InitData.InitData.REAL_MONEY_CURRENCY)
                    return true;

                return false;
            }
        }

        public virtual bool IsNotBuyable
        {
            get
            {
                return Currency == InitData.InitData.NOT_AVAILABLE;
            }
        }

        public bool IsInTransaction
        {
            get { return _isInTransaction; }
            set
            {
                _isInTransaction = value;
                NotifyProperty("IsInTransaction", value);
            }
        }

        public ItemClass ItemClass { get; private set; }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyProperty("DisplayName", value);
            }
        }

        public string StoreId { get; private set; }

        public ObscuredInt Price { get; private set; }

        public virtual string PriceString
        {
            get
            {
                // A zero price shows as an empty string rather than as 0 with a currency icon.
                if ((int)Price == 0)
                {
                    return string.Empty;
                }

                return string.Format("{0:n0}", Price) + " " + TMPSpriteStrings.GetCurrency(Currency);
            }
        }

        public bool CanBeBoughtWithRealMoney { get { return Currency == InitData.InitData.REAL_MONEY_CURRENCY; } }

        public string Currency { get; private set; }

        public virtual bool Owned
        {
            get { return _owned; }
            protected set
            {
                _owned = value;
                    NotifyProperty("Owned", value);
            }
        }

        public int Quantity
        {
            get
            {
                // Bundles report the amount of their first bundled currency (0 without one); other
                // items count as one.
                return _catalogItem.Bundle != null ? (int)(_catalogItem.Bundle.BundledVirtualCurrencies?.FirstOrDefault().Value ?? 0) : 1;
            }
        }

        public Sprite Icon { get; set; }

        public string ItemId
        {
            get { return _catalogItem.ItemId; }
        }

        public string Description { get { return _catalogItem.Description; } }

        public string CatalogVersion
        {
            get { return _catalogItem.CatalogVersion; }
        }

        public virtual void OnLanguageChanged(LocalizationService service)
        {
            DisplayName = LocalizationService.Instance.Get(string.Format("Item.{0}.{1}.Name", ItemClass, ItemId));
        }

        public virtual void OnAddInstanceToInventory(ItemInstance instance)
        {
            Owned = true;
        }

        public virtual void OnBoughtInstance(UserProfileInventory inventory, ItemInstance item)
        {
            if (inventory == null)
            {
                inventory = UserProfileManager.instance.CurrentUser.Inventory;
            }

            // The deduction is local only and applies only to soft or hard currency; real-money
            // purchases change no balance. After the balance changes, the item notifies listeners,
            // plays the sound, reports the achievement and logs analytics, in that order.
            if (Currency == InitData.InitData.SOFT_CURRENCY)
            {
                inventory.SoftCurrency -= (int)Price;
            }
            else if (Currency == InitData.InitData.HARD_CURRENCY)
            {
                inventory.HardCurrency -= (int)Price;
            }

            if (onBoughtInstance != null)
            {
                onBoughtInstance(this);
            }

            SoundManager.instance.PlaySound(SoundId.Buy);

            AchievementManager.OnPurchase(ItemClass);

            AnalyticsManager.LogItemBought(ItemId, (int)Price, Currency);
        }

        public override string ToString()
        {
            // Pads the id to 20 characters so that listed items line up.
            return $"{ItemId.PadRight(20)} - {Price.ToString()} {Currency}";
        }

        public virtual void Buy()
        {
            // When funds are short, the window's action opens the shop on packs of the missing
            // currency: hard-currency packs for HC prices and soft-currency packs otherwise.
            if (!IsAvailable)
            {
                UIWindowNotEnoughFunds window = UIWindowManager.instance.GetWindow<UIWindowNotEnoughFunds>(UIWindowId.NotEnoughFunds);
                window.Initialize(Currency == InitData.InitData.HARD_CURRENCY, () =>
               {
                   var shop = UIWindowManager.instance.GetWindow<UIWindowShop>(UIWindowId.Shop);
                   shop.Initialize(Currency == InitData.InitData.HARD_CURRENCY ? ItemClass.HOPack : ItemClass.SCPack);
                   shop.Open();
               });

                window.Open();
                return;
            }

            ShopManager.Transaction transaction = new ShopManager.Transaction();
            transaction.onSuccess += OnSuccess;
            transaction.onFail += transaction1 => OnCancel();
            // The wait overlay stays up while IsInTransaction is true. The transaction's success
            // and fail handlers lead to OnSuccess and OnCancel, and both of those clear the flag.
            IsInTransaction = true;
            UIWaitForCondition.Instantiate(() => !IsInTransaction, null, UIScreenManager.instance.GetTopScreenRect());

            transaction.Buy(this);
        }

        public virtual void OnSuccess(ShopManager.Transaction transaction)
        {
            IsInTransaction = false;

            if (onTransactionSuccess != null)
                onTransactionSuccess();
        }

        public virtual void OnCancel()
        {
            IsInTransaction = false;
        }
    }
}
