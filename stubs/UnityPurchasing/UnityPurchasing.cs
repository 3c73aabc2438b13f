// Stand-in for Unity IAP (UnityEngine.Purchasing, billing service client): a store selling the title's real-money items in US dollars that answers every purchase unpaid (declined).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata { localizedPriceString = string.Empty, localizedTitle = string.Empty, localizedDescription = string.Empty, isoCurrencyCode = string.Empty };
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        private readonly List<Product> list;

        internal ProductCollection(List<Product> list)
        {
            this.list = list;
        }

        public Product[] all { get { return list.ToArray(); } }

        public Product WithID(string id)
        {
            return list.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (Products.All(p => p.id != id))
                Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>
        /// Off: every purchase is declined. Only a test's own code may turn it on; then a purchase
        /// is paid and ProcessPurchase gets the product with a Google Play test receipt.
        /// </summary>
        public static bool TestAnswersPaid;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Looks the configured products up in the store on a later frame. Products the store
        /// does not sell stay unavailable; with none on sale initialization fails.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Console.WriteLine("[UnityIAP] Initialize with " + builder.Products.Count + " product(s): " + string.Join(", ", builder.Products.Select(p => p.id)));
            var products = builder.Products.Select(d => new Product(d)).ToList();
            EngineLoop.NextFrame(() =>
            {
                var store = new GooglePlayStoreStandIn(listener, new ProductCollection(products));
                store.LoadPrices();
                if (!products.Any(p => p.availableToPurchase))
                {
                    Console.WriteLine("[UnityIAP] initialization failed: no products available");
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>The device's store: purchases are declined unless a test says paid.</summary>
    internal class GooglePlayStoreStandIn : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;
        private readonly HashSet<Product> pending = new HashSet<Product>();

        public GooglePlayStoreStandIn(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        /// <summary>
        /// The store sells, in US dollars, the products that the title's stores (the PlayFab
        /// stand-in's Stores.json) price in real money ("RM", in cents): RM 99 is $0.99.
        /// </summary>
        internal void LoadPrices()
        {
            var cents = new Dictionary<string, int>();
            var path = Path.Combine(AppContext.BaseDirectory, "stubs", "PlayFab", "Stores.json");
            if (File.Exists(path))
            {
                foreach (var store in JObject.Parse(File.ReadAllText(path).Replace("STARTER_PACK_ID", SpecialOfferManager.STARTER_PACK_ID)).Properties())
                {
                    var items = store.Value as JArray;
                    if (items == null) continue;
                    foreach (var item in items)
                    {
                        var rm = item["VirtualCurrencyPrices"] != null ? item["VirtualCurrencyPrices"]["RM"] : null;
                        if (rm != null && item["ItemId"] != null && !cents.ContainsKey((string)item["ItemId"]))
                            cents[(string)item["ItemId"]] = (int)rm;
                    }
                }
            }

            foreach (var product in products.all)
            {
                int price;
                if (!cents.TryGetValue(product.definition.id, out price))
                {
                    Console.WriteLine("[UnityIAP] product " + product.definition.id + " is not sold by the store");
                    continue;
                }
                product.metadata.localizedPrice = price / 100m;
                product.metadata.isoCurrencyCode = "USD";
                product.metadata.localizedPriceString = "$" + product.metadata.localizedPrice.ToString("0.00", CultureInfo.InvariantCulture);
                product.metadata.localizedTitle = product.definition.id;
                product.availableToPurchase = true;
            }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Console.WriteLine("[UnityIAP] InitiatePurchase with no product");
                return;
            }
            Console.WriteLine("[UnityIAP] InitiatePurchase " + product.definition.id + " (" + product.metadata.localizedPriceString + ")");
            EngineLoop.NextFrame(() =>
            {
                if (!product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (pending.Contains(product))
                {
                    Console.WriteLine("[UnityIAP] " + product.definition.id + " has a purchase pending");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                if (!StandardPurchasingModule.TestAnswersPaid)
                {
                    Console.WriteLine("[UnityIAP] payment declined: " + product.definition.id + " (unpaid)");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                MakeTestReceipt(product);
                Console.WriteLine("[UnityIAP] paid (test): " + product.definition.id + ", transaction " + product.transactionID);
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    pending.Add(product);
                else
                    Console.WriteLine("[UnityIAP] purchase complete: " + product.definition.id);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product == null) return;
            Console.WriteLine("[UnityIAP] ConfirmPendingPurchase " + product.definition.id + (pending.Remove(product) ? string.Empty : " (was not pending)"));
        }

        /// <summary>A Unity IAP receipt around a Google Play purchase: Payload holds the purchase json and its signature.</summary>
        private static void MakeTestReceipt(Product product)
        {
            var orderId = "GPA.TEST-" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
            var purchase = JsonConvert.SerializeObject(new
            {
                orderId = orderId,
                packageName = Application.bundleIdentifier,
                productId = product.definition.id,
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                purchaseState = 0,
                purchaseToken = Guid.NewGuid().ToString("N")
            });
            string signature;
            // This is a plain SHA-256 hash of the purchase json. Google Play signs the json with
            // RSA, so this value would not verify against the app's Play public key.
            using (var sha = SHA256.Create())
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(purchase)));
            product.transactionID = orderId;
            product.receipt = JsonConvert.SerializeObject(new
            {
                Store = "GooglePlay",
                TransactionID = orderId,
                Payload = JsonConvert.SerializeObject(new { json = purchase, signature = signature })
            });
        }
    }
}
