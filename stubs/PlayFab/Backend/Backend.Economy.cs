// Stand-in for the PlayFab backend service: title data, server time, catalog, stores, purchases with virtual currency and Google Play receipts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    public static partial class Backend
    {
        internal static GetTitleDataResult GetTitleData(BackendTransaction tx, GetTitleDataRequest request)
        {
            return new GetTitleDataResult
            {
                Data = TitleContent.TitleData
                    .Where(pair => request.Keys == null || request.Keys.Contains(pair.Key))
                    .ToDictionary(pair => pair.Key, pair => pair.Value)
            };
        }

        internal static GetTimeResult GetTime(BackendTransaction tx, GetTimeRequest request)
        {
            return new GetTimeResult { Time = DateTime.UtcNow };
        }

        private static void CheckCatalogVersion(string catalogVersion)
        {
            if (!string.IsNullOrEmpty(catalogVersion) && catalogVersion != TitleContent.CatalogVersion)
                throw new BackendException(PlayFabErrorCode.CatalogNotFound, "No catalog " + catalogVersion);
        }

        internal static GetCatalogItemsResult GetCatalogItems(BackendTransaction tx, GetCatalogItemsRequest request)
        {
            CheckCatalogVersion(request.CatalogVersion);
            return new GetCatalogItemsResult { Catalog = TitleContent.Copy(TitleContent.Catalog) };
        }

        internal static GetStoreItemsResult GetStoreItems(BackendTransaction tx, GetStoreItemsRequest request)
        {
            CheckCatalogVersion(request.CatalogVersion);
            var store = TitleContent.Store(request.StoreId);
            if (store == null)
                throw new BackendException(PlayFabErrorCode.StoreNotFound, "No store " + request.StoreId);
            return new GetStoreItemsResult { StoreId = request.StoreId, CatalogVersion = TitleContent.CatalogVersion, Store = TitleContent.Copy(store) };
        }

        private static CatalogItem RequireItem(string itemId)
        {
            var item = TitleContent.FindItem(itemId);
            if (item == null)
                throw new BackendException(PlayFabErrorCode.ItemNotFound, "No catalog item " + itemId);
            return item;
        }

        /// <summary>
        /// Buys an item with virtual currency at the store's price (or the catalog's without a
        /// store), as PlayFab checks it: known currency, the exact price, enough funds.
        /// </summary>
        internal static PurchaseItemResult PurchaseItem(BackendTransaction tx, PurchaseItemRequest request)
        {
            var account = Me(tx);
            CheckCatalogVersion(request.CatalogVersion);
            var item = RequireItem(request.ItemId);
            Dictionary<string, uint> prices = item.VirtualCurrencyPrices;
            if (!string.IsNullOrEmpty(request.StoreId))
            {
                var store = TitleContent.Store(request.StoreId);
                if (store == null)
                    throw new BackendException(PlayFabErrorCode.StoreNotFound, "No store " + request.StoreId);
                var storeItem = store.FirstOrDefault(s => s.ItemId == item.ItemId);
                if (storeItem == null)
                    throw new BackendException(PlayFabErrorCode.ItemNotFound, item.ItemId + " is not in store " + request.StoreId);
                prices = storeItem.VirtualCurrencyPrices;
            }

            var currency = request.VirtualCurrency;
            uint price;
            if (currency == null || !TitleContent.StartingCurrencies.ContainsKey(currency) || prices == null || !prices.TryGetValue(currency, out price))
                throw new BackendException(PlayFabErrorCode.WrongVirtualCurrency, item.ItemId + " has no price in " + currency);
            if (request.Price != price)
                throw new BackendException(PlayFabErrorCode.WrongPrice, "The price of " + item.ItemId + " is " + price + " " + currency + ", not " + request.Price);
            if (account.Currency(currency) < price)
                throw new BackendException(PlayFabErrorCode.InsufficientFunds, "Not enough " + currency + " for " + item.ItemId);

            account.AddCurrency(currency, -(int)price);
            return new PurchaseItemResult { Items = Grant(account, item, currency, price, null) };
        }

        /// <summary>
        /// Gives a player an item: its bundle's currencies are credited and its bundled items
        /// granted too. A pack holding only currency is used up at once (not kept in the
        /// inventory); everything granted is returned.
        /// </summary>
        internal static List<ItemInstance> Grant(Account account, CatalogItem item, string unitCurrency, uint unitPrice, string bundleParent)
        {
            var instance = new ItemInstance
            {
                ItemId = item.ItemId,
                ItemInstanceId = BackendTransaction.NewId(),
                ItemClass = item.ItemClass,
                CatalogVersion = item.CatalogVersion,
                DisplayName = item.DisplayName,
                PurchaseDate = DateTime.UtcNow,
                UnitCurrency = unitCurrency,
                UnitPrice = unitPrice,
                BundleParent = bundleParent
            };
            var granted = new List<ItemInstance> { instance };
            var bundle = item.Bundle;
            bool currencyOnly = bundle != null && (bundle.BundledItems == null || bundle.BundledItems.Count == 0);
            if (!currencyOnly)
                account.Inventory.Add(TitleContent.Copy(instance));
            if (bundle != null)
            {
                if (bundle.BundledVirtualCurrencies != null)
                    foreach (var pair in bundle.BundledVirtualCurrencies)
                        account.AddCurrency(pair.Key, (int)pair.Value);
                if (bundle.BundledItems != null)
                    foreach (var id in bundle.BundledItems)
                        granted.AddRange(Grant(account, RequireItem(id), null, 0, instance.ItemInstanceId));
            }
            return granted;
        }

        /// <summary>
        /// Checks a Google Play receipt once: the product must be in the catalog and the receipt
        /// not used before; the product is then granted to the player.
        /// </summary>
        internal static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(BackendTransaction tx, ValidateGooglePlayPurchaseRequest request)
        {
            var account = Me(tx);
            JObject receipt;
            try
            {
                // The request's Signature is never checked against the title's Google Play key, as
                // PlayFab does, so any well-formed JSON naming a catalog product is accepted here.
                receipt = JObject.Parse(request.ReceiptJson ?? string.Empty);
            }
            catch (Exception)
            {
                throw new BackendException(PlayFabErrorCode.InvalidReceipt, "The receipt is not valid JSON");
            }
            var productId = (string)receipt["productId"];
            var item = TitleContent.FindItem(productId);
            if (item == null)
                throw new BackendException(PlayFabErrorCode.InvalidReceipt, "The receipt's product " + productId + " is not in the catalog");
            var key = (string)receipt["purchaseToken"] ?? (string)receipt["orderId"] ?? request.ReceiptJson;
            if (tx.Title.UsedReceipts.Contains(key))
                throw new BackendException(PlayFabErrorCode.ReceiptAlreadyUsed, "This receipt was already used");
            tx.Title.UsedReceipts.Add(key);
            Grant(account, item, "RM", request.PurchasePrice ?? 0, null);
            return new ValidateGooglePlayPurchaseResult();
        }
    }
}
