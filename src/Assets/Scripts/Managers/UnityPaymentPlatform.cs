/*
 * Runs in-app purchases through Unity IAP and hands each receipt to PlayFab for validation before
 * the store purchase is confirmed. Initialize registers the shop items as consumables, and
 * UnityPurchasing then calls OnInitialized, which stores the controller and extension provider
 * that IsInitialized and later store calls depend on. PurchaseProduct starts a store purchase.
 * ProcessPurchase unpacks the receipt, leaves the purchase pending and calls
 * CreatePurchaseOnServer. The PlayFab result or error callback then runs the success or fail
 * action, clears currentProduct and confirms the pending purchase, so Initialize must have
 * completed before any purchase can go through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using PlayFab;
using PlayFab.ClientModels;

namespace Assets.Scripts.Managers
{
    using Assets.Scripts.Items;
    using Assets.Scripts.User;

    public class UnityPaymentPlatform : PaymentPlatformBase, IStoreListener
    {
		/// <summary>
		/// Set only by OnInitialized; while it is null, IsInitialized reports false.
		/// </summary>
		private IStoreController m_StoreController;   
		private IExtensionProvider m_StoreExtensionProvider; 
        /// <summary>
        /// Product of the most recent ProcessPurchase call, kept so ServerErrorCallback can confirm
        /// it when PlayFab reports the receipt as already used; that path then clears it.
        /// </summary>
        private Product lastProduct;
        /// <summary>
        /// Matches the JSON layout of a Unity IAP unified receipt, which JsonUtility fills by field
        /// name, so the field names must keep their exact spelling and case.
        /// </summary>
        public class UnityReceipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;

            public static UnityReceipt FromReceipt(string unityReceipt)
            {
                return JsonUtility.FromJson<UnityReceipt>(unityReceipt);
            }

            /// <summary>
            /// On Google Play the Payload is itself a JSON string holding the purchase data and its
            /// signature, so it is parsed a second time.
            /// </summary>
            public UnityReceipt.GooglePayload GetGoogleData()
            {
                return JsonUtility.FromJson<GooglePayload>(Payload);
            }

            /// <summary>
            /// On iOS the payload string is passed on unchanged.
            /// </summary>
            public string GetiOSData()
            {
                return Payload;
            }

            public class GooglePayload
            {
                public string json;
                public string signature;
            }
        }
        public override bool IsAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Filled in ProcessPurchase on iOS only, keyed by the receipt payload; a repeated payload
        /// replaces the earlier entry.
        /// </summary>
        public Dictionary<string, ProductContainer> TransactionsOnPlayFab = new Dictionary<string, ProductContainer>();
        public class ProductContainer
        {
            public Product product;
        }

        #region Init & Shop

        private bool IsInitialized()
		{
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		/// <summary>
		/// Only logs, so the controller stays null; PurchaseProduct then reports failure and
		/// GetPriceForItem falls back to the base price.
		/// </summary>
		public void OnInitializeFailed (InitializationFailureReason error)
		{
            Debug.Log ("OnInitializeFailed InitializationFailureReason:" + error);
		}

        /// <summary>
        /// Returning Pending keeps the transaction open in the store until ConfirmPendingPurchase
        /// is called from a PlayFab callback. The price is sent in hundredths: a localized price of
        /// 4.99 gives (int)499.00 = 499, and any smaller fraction is truncated. On platforms other
        /// than Android and iPhone nothing is sent and the purchase stays pending.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            lastProduct = args.purchasedProduct;

            if (Application.platform == RuntimePlatform.Android)
            {
                UnityReceipt receipt = UnityReceipt.FromReceipt(args.purchasedProduct.receipt);
                UnityReceipt.GooglePayload data = receipt.GetGoogleData();

                CreatePurchaseOnServer(data.json, data.signature, args.purchasedProduct.metadata.isoCurrencyCode, (int)(args.purchasedProduct.metadata.localizedPrice * 100));
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                UnityReceipt receipt = UnityReceipt.FromReceipt(args.purchasedProduct.receipt);
                string iosData = receipt.GetiOSData();

                TransactionsOnPlayFab[iosData] = new ProductContainer() { product = args.purchasedProduct };
                CreatePurchaseOnServer(iosData, args.purchasedProduct.transactionID, args.purchasedProduct.metadata.isoCurrencyCode, (int)(args.purchasedProduct.metadata.localizedPrice * 100));
            }

            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Clears currentProduct and invokes the inherited fail action for a purchase the store
        /// itself rejected.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            currentProduct = null;
            if (onFail != null)
                onFail();

            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        }

        /// <summary>
        /// canMakePayments is inherited state, set here once the store is ready.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("Payment platform initializez: PASS");
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
            canMakePayments = true;
        }

        /// <summary>
        /// The base setup runs on every call, but the store is configured only once; a call after a
        /// successful initialization returns early. Completion arrives asynchronously in
        /// OnInitialized or OnInitializeFailed.
        /// </summary>
        public override void Initialize(List<BaseItem> items)
        {
            base.Initialize(items);

            if (IsInitialized())
                return;


            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (BaseItem item in items)
            {
                // Each item id is used as the store product id and registered as consumable, so it
                // can be bought repeatedly.
                builder.AddProduct(item.ItemId, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Inside this method onFail is the parameter, not the inherited field. A store that is not
        /// ready, an unknown id or an unavailable product fails at once; otherwise the outcome
        /// arrives later through ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public override void PurchaseProduct(BaseItem item, Action onSuccess, Action onFail)
        {
            base.PurchaseProduct(item, onSuccess, onFail);
            if (!IsInitialized())
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
                if (onFail != null)
                    onFail();
                return;
            }
            Product product = m_StoreController.products.WithID(item.ItemId);
           
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Set only when a purchase really starts; ServerErrorCallback uses it to decide
                // whether to report a failure.
                currentProduct = item;
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                if (onFail != null)
                    onFail();
            }
        }


        /// <summary>
        /// Gives the store's localized price text only when the store is ready and knows the id;
        /// otherwise the base value.
        /// </summary>
        public override string GetPriceForItem(string itemId)
        {
            if(IsInitialized())
            {
                var product = m_StoreController.products.WithID(itemId);
                if (product != null)
                    return product.metadata.localizedPriceString;
            }

            return base.GetPriceForItem(itemId);
        }
        #endregion

        #region PlayFab
        public class PlayFabGooglePlayReceipt
        {
            public string packageName;
            public string productId;
            public long purchaseTime;
            public int purchaseState;
            public string purchaseToken;
        }

        /// <summary>
        /// Sends the receipt, signature, currency and price in hundredths, cast to uint, to
        /// PlayFab's Google Play purchase validation; the answer comes back to ServerResultCallback
        /// or ServerErrorCallback.
        /// </summary>
        protected override void CreatePurchaseOnServer(string receipt, string signature, string currency, int priceInPennies)
        {
            base.CreatePurchaseOnServer(receipt, signature, currency, priceInPennies);
            PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest()
            {
                ReceiptJson = receipt,
                Signature = signature,
                CurrencyCode = currency,
                PurchasePrice = (uint)priceInPennies
            }, ServerResultCallback, ServerErrorCallback);
        }

        /// <summary>
        /// Recovers the product id by parsing the request's ReceiptJson, then runs the success
        /// action before clearing currentProduct and confirming the pending store purchase.
        /// Analytics, revenue reporting and the user's TransactionCount are updated after
        /// confirmation, using the store product's localized price, currency and transaction id.
        /// </summary>
        private void ServerResultCallback(ValidateGooglePlayPurchaseResult result)
        {
            Debug.Log("Transaction succeeded on server!");
            var request = result.Request as ValidateGooglePlayPurchaseRequest;

            PlayFabGooglePlayReceipt receipt = JsonUtility.FromJson<PlayFabGooglePlayReceipt>(request.ReceiptJson);

            if (onSuccess != null)
                onSuccess();
            currentProduct = null;
            var product = m_StoreController.products.WithID(receipt.productId);
            m_StoreController.ConfirmPendingPurchase(product);

            AnalyticsManager.LogTransaction(receipt.productId, (double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.transactionID);
            com.adjust.sdk.Adjust.SendRevenue((double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.transactionID);
            UserProfile.Current.Settings.TransactionCount++;
        }

        /// <summary>
        /// The fail action runs only while a purchase started through PurchaseProduct is still
        /// open, so a redelivered receipt with no current product reports nothing. When the receipt
        /// was already used, the last product is confirmed so the store stops holding it as
        /// pending.
        /// </summary>
        private void ServerErrorCallback(PlayFabError error)
        {
            Debug.LogError("Transaction failed on server: " + error.ErrorMessage + "\n" + error.Error);

            if (currentProduct != null)
            {
                if (onFail != null)
                    onFail();
                currentProduct = null;
            }
            if(error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
            {
                m_StoreController.ConfirmPendingPurchase(lastProduct);
                lastProduct = null;
            }
        }
        #endregion

    }
}
