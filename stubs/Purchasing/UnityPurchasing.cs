// Stand-in for Unity IAP (UnityEngine.Purchasing): there is no store here. Initialization succeeds with the
// configured products on the next frame; every purchase is answered on the next frame as unpaid
// (OnPurchaseFailed with PaymentDeclined) unless a test called StandardPurchasingModule.ApproveNextPurchaseForTest().
// The store plays Google Play's part (store-specific ids and receipts in Google Play's form). It has no price
// list: a product comes with no price or currency, and its title is its product id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// ConfigurationBuilder collects one definition per product id, and Initialize turns them into
    /// Products that a LocalStore hands to the listener as both controller and extension provider.
    /// That store lets one purchase be pending at a time. Each paid purchase uses up one count from
    /// StandardPurchasingModule, gets a receipt from Pay, and then goes to ProcessPurchase.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IPurchasingModule { }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
        internal static int approvedPurchases;

        static StandardPurchasingModule() { Player.ResetHooks.Add(() => approvedPurchases = 0); }

        public static StandardPurchasingModule Instance() { return _instance; }

        /// <summary>
        /// Test-only switch of this stand-in (Unity IAP has no such call): the next purchase is paid.
        /// Only a test's own code may call it; neither the game nor the host does. Player.Reset() clears it.
        /// </summary>
        public static void ApproveNextPurchaseForTest() { approvedPurchases++; }
    }

    /// <summary>Store ids of a product per store: new IDs { { "com.x.y", GooglePlay.Name }, ... }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) _byStore[store] = id;
        }

        internal string For(string store) { string id; return _byStore.TryGetValue(store, out id) ? id : null; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _byStore.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public override string ToString() { return definition.id; }
    }

    public class ProductCollection
    {
        readonly Product[] _products;
        internal ProductCollection(Product[] products) { _products = products; }
        public Product[] all { get { return _products; } }
        /// <summary>Looks a product up by its id, or else by its store-specific id; null when unknown.</summary>
        public Product WithID(string id)
        {
            return _products.FirstOrDefault(p => p.definition.id == id) ?? _products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // With no Google Play entry in storeIDs, the product id itself becomes the
            // store-specific id.
            string storeId = (storeIDs == null ? null : storeIDs.For(GooglePlay.Name)) ?? id;
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers the listener on the next frame: OnInitialized with the products, or NoProductsAvailable.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.products
                .Select(d => new Product(d, new ProductMetadata(null, d.id, null, 0m)))
                .ToArray();
            Player.NextFrame(() =>
            {
                if (products.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                var store = new LocalStore(listener, products);
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>The store behind the controller: it answers purchases on the next frame.</summary>
    class LocalStore : IStoreController, IExtensionProvider
    {
        static int _transactions;
        readonly IStoreListener _listener;
        readonly ProductCollection _products;
        Product _pending;

        internal LocalStore(IStoreListener listener, Product[] products)
        {
            _listener = listener;
            _products = new ProductCollection(products);
        }

        public ProductCollection products { get { return _products; } }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !_products.all.Contains(product) || !product.availableToPurchase)
            {
                Player.NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (_pending != null)
            {
                Player.NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            _pending = product;
            Player.NextFrame(() =>
            {
                _pending = null;
                if (StandardPurchasingModule.approvedPurchases > 0)
                {
                    StandardPurchasingModule.approvedPurchases--;
                    Pay(product);
                    // The listener's answer is ignored here. Unity IAP keeps a purchase answered
                    // with Pending open until it is confirmed, but this stub treats Complete and
                    // Pending alike.
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            });
        }

        /// <summary>Gives the product a receipt in Unity's Google Play form; the signature is not a real store signature.</summary>
        static void Pay(Product product)
        {
            string order = "GPA.local-" + (++_transactions).ToString("D4");
            string json = new JObject
            {
                { "orderId", order },
                { "packageName", Application.identifier },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds },
                { "purchaseState", 0 },
                { "purchaseToken", order }
            }.ToString(Formatting.None);
            string signature;
            using (var sha = SHA256.Create()) signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(json)));
            string payload = new JObject { { "json", json }, { "signature", signature } }.ToString(Formatting.None);
            product.receipt = new JObject
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", order },
                { "Payload", payload }
            }.ToString(Formatting.None);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            object self = this;
            return self is T ? (T)self : default(T);
        }
    }
}
