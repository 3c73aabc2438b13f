/*
 * Builds the shop's item catalog and store prices from PlayFab after login, or from PlayerPrefs
 * copies when offline, and runs single purchases through the nested Transaction class. On login
 * success the catalog is requested. ResultCallback turns its entries into BaseItems, indexes them
 * by ItemId and fires OnCatalogDownloaded. It then either requests the store and caches the
 * catalog JSON, or in offline mode replays the cached store. StoreResultCallback attaches
 * virtual-currency prices to the matching catalog items and fires OnStoreDownloaded, which
 * PurchaseManager uses to initialize its payment platform. The catalog must be loaded first,
 * because prices are looked up in AllItemsDictionary.
 */
using Assets.Scripts.Items;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Assets.Scripts.Managers;
using Assets.Scripts.Tools;
using Assets.Scripts.User;
using ZenleRix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Server side shop manager 
/// </summary>
public class ShopManager : Singleton<ShopManager>
{
    /// <summary>
    /// Used here only in the warning text; the catalog request is sent without a catalog version.
    /// </summary>
    public const string currentCatalog = "Basic";
    /// <summary>
    /// Store id for GetStoreItems; purchases instead use the StoreId carried by each item.
    /// </summary>
    private const string currentStore = "basic";

    public List<BaseItem> AllItems;
    public Dictionary<string, BaseItem> AllItemsDictionary;

    public Action<Transaction> OnTransactionEnd;

    public InitEvent<ShopManager> OnCatalogDownloaded = new InitEvent<ShopManager>();
    public InitEvent<ShopManager> OnStoreDownloaded = new InitEvent<ShopManager>();
    
    public List<StoreItem> Store;

    public bool IsCatalogDownloaded { get; private set; }
    public bool IsStoreDownloaded { get; private set; }

    private UserProfile settings;

    private void Start()
    {
        LoginManager.instance.OnLoginSuccess += OnOnLoginSuccess;
        LoginManager.instance.OnOfflineLogin += OnOfflineLogin;
    }

    private void OnOfflineLogin()
    {
        var data = PlayerPrefs.GetString(OfflineManager.DataSetKey.ShopCatalog.ToString());
        // Replays the catalog cached by the last online ResultCallback, so both paths build items
        // the same way; with none cached yet there is nothing to replay.
        if (!string.IsNullOrEmpty(data))
            ResultCallback(PlayFabSimpleJson.DeserializeObject<GetCatalogItemsResult>(data));
    }

    private void OnOnLoginSuccess()
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), ResultCallback, PlayFabCalls.OnPlayFabCallbackError);
    }

    private void ResultCallback(GetCatalogItemsResult result)
    {
        // Entries the factory turns into null are dropped. ToDictionary throws on a duplicate
        // ItemId, which leaves IsCatalogDownloaded false and skips both events.
        AllItems = result.Catalog.Select(BaseItem.ItemFactory.CreateItem).Where(s=>s!=null).ToList();
        AllItemsDictionary = AllItems.ToDictionary(s => s.ItemId);
        IsCatalogDownloaded = true;

        OnCatalogDownloaded.FireEvents(this);

        if (!OfflineManager.OfflineMode)
        {
            PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest { StoreId = currentStore }, StoreResultCallback, PlayFabCalls.OnPlayFabCallbackError);
            // The catalog is cached only after an online fetch, which creates the ShopCatalog
            // entry that OnOfflineLogin and OfflineSupported rely on.
            PlayerPrefs.SetString(OfflineManager.DataSetKey.ShopCatalog.ToString(), PlayFabSimpleJson.SerializeObject(result));
        }
        else
        {
            var data = PlayerPrefs.GetString(OfflineManager.DataSetKey.BasicStore.ToString());
            if (!string.IsNullOrEmpty(data))
                StoreResultCallback(PlayFabSimpleJson.DeserializeObject<GetStoreItemsResult>(data));
        }
    }

    private void StoreResultCallback(GetStoreItemsResult result)
    {
        Store = result.Store;
        // Offline replays skip this write, so the cached store is never rewritten from itself.
        if (!OfflineManager.OfflineMode)
        {
            PlayerPrefs.SetString(OfflineManager.DataSetKey.BasicStore.ToString(), PlayFabSimpleJson.SerializeObject(result));
        }

        for (int i = 0; i < result.Store.Count; i++)
        {
            InitStoreItem(result.Store[i]);
        }

        Debug.Log("[ShopManager] Shop downloaded");
        IsStoreDownloaded = true;

        if (OnStoreDownloaded != null) 
            OnStoreDownloaded.FireEvents(this);
    }
    
    /// <summary>
    /// Prices are merged into the shared catalog item, so every holder of that BaseItem sees them.
    /// A store entry with no catalog match only logs a warning.
    /// </summary>
    public void InitStoreItem(StoreItem item, bool isPromoStore = false)
    {
        BaseItem baseItem;
        if (AllItemsDictionary.TryGetValue(item.ItemId, out baseItem))
        {
            BaseItem.ItemFactory.AddPricesToItem(baseItem, item.VirtualCurrencyPrices);
        }
        else
        {
            Debug.LogWarning(string.Format("Item {0} is in store {1} but not in catalog {2}", item.ItemId, currentStore, currentCatalog));
        }
    }

    /// <summary>
    /// Items are looked up with the indexer, so an ItemId missing from the catalog throws
    /// KeyNotFoundException, and items processed before it stay in the inventory. The returned list
    /// has one entry per instance, so duplicates repeat the same item.
    /// </summary>
    public static List<BaseItem> AddItemInstances(IEnumerable<ItemInstance> items, bool bought = true)
    {
        List<BaseItem> returnItems = new List<BaseItem>();
        foreach (ItemInstance instance in items)
        {
            var item = ShopManager.instance.AllItemsDictionary[instance.ItemId];
            returnItems.Add(item);
            UserProfileManager.instance.CurrentUser.Inventory.AddItem(item, instance, bought);
        }
        return returnItems;
    }

    public class Transaction
    {
        /// <summary>
        /// Static slot allowing one Transaction in flight across the game. Buy claims it, and
        /// FireSuccess or the owning FireFail releases it.
        /// </summary>
        public static Transaction currentTransaction;

        public Action<Transaction> onSuccess;
        public Action<Transaction> onFail;
        public Action<Transaction> onEnd;

        public BaseItem Item { get; private set; }
        public bool Succeded { get; private set; }
        public string GeneratedId { get; private set; }

        public void Buy(BaseItem item)
        {
            // A rejected second Buy fires this Transaction's fail callbacks but leaves the running
            // one in currentTransaction.
            if (currentTransaction != null)
            {
                Debug.LogWarning("[Transaction] [Buy] Is in the middle of Transaction");
                FireFail();
                return;
            }

            currentTransaction = this;
            if (OfflineManager.OfflineMode)
            {
                Debug.LogWarning("[Transaction] [Buy] Offline mode - cannot buy");
                FireFail();

                OfflineManager.ShowOfflineWindow();
                return;
            }


            Item = item;
            // SC and HC use PlayFab's virtual-currency purchase, with the price truncated to int.
            // RM goes to the payment platform, where a false return from PurchaseManager counts as
            // failure.
            if (item.Currency == "SC" || item.Currency == "HC")
            {
                var purchaseItemRequest = new PurchaseItemRequest
                {
                    CatalogVersion = item.CatalogVersion,
                    StoreId = item.StoreId,
                    Price = (int)item.Price,
                    VirtualCurrency = item.Currency,
                    ItemId = item.ItemId
                };
                
                PlayFabClientAPI.PurchaseItem(purchaseItemRequest, ResultCallback, ErrorCallback);
            }
            else if (item.Currency == "RM")
            {
                if (!PurchaseManager.instance.PurchaseProduct(item, FireSuccess, FireFail))
                    FireFail();
            }
            else
            {
                Debug.LogError("[Transation] [Buy] Item can not be bought");
                FireFail();
            }
        }

        private void ErrorCallback(PlayFabError error)
        {            
            Debug.LogError(error.Error);

            if (error.Error == PlayFabErrorCode.ServiceUnavailable)
            {
                OfflineManager.ShowOfflineWindow();
            }

            FireFail();
        }

        private void FireFail()
        {
            // The check stops a rejected duplicate from clearing the slot held by the transaction
            // that is still running.
            if (currentTransaction == this) currentTransaction = null;
            if (onFail != null) onFail(this);
            if (onEnd != null) onEnd(this);
            if (ShopManager.instance.OnTransactionEnd != null) ShopManager.instance.OnTransactionEnd(this);
        }

        private void FireSuccess()
        {
            Succeded = true;
            currentTransaction = null;
            if (onSuccess != null) onSuccess(this);
            if (onEnd != null) onEnd(this);
            if (ShopManager.instance.OnTransactionEnd != null) ShopManager.instance.OnTransactionEnd(this);
        }

        private void ResultCallback(PurchaseItemResult result)
        {
            // Bundles add nothing to the inventory here and leave GeneratedId null. For other
            // items, GeneratedId is the first instance id, a dash, and the current UTC time in
            // DateTime's default string form.
            if (Item.ItemClass != ItemClass.Bundle)
            {
                ShopManager.AddItemInstances(result.Items);
                ItemInstance firstItem = result.Items.FirstOrDefault();
                if (firstItem != null)
                {
                    GeneratedId = firstItem.ItemInstanceId + "-" + DateTime.UtcNow;
                }
            }

            FireSuccess();
        }
    }
}
