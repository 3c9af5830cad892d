// Stand-in for Unity IAP (UnityEngine.Purchasing), as MGPurchaser.cs and MNNetwork.cs call it.
// There is no store on this machine: UnityPurchasing.Initialize answers on the frame loop with
// OnInitialized and a controller whose products are those the builder was given (no store prices:
// blank price text, price 0, no currency). A purchase ends unpaid, with OnPurchaseFailed
// (PurchasingUnavailable), unless a test has set the next purchase's result through
// StandInStore.SetPurchaseResult; this stand-in never makes up a receipt.
using System;
using System.Collections;
using System.Collections.Generic;
using StandInSupport;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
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
        void InitiatePurchase(Product product, string payload);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        public static StandardPurchasingModule Instance()
        {
            if (_instance == null) _instance = new StandardPurchasingModule();
            return _instance;
        }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>A product's id on each store, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                _byStore[store] = id;
        }

        internal string ForStore(string store)
        {
            string id;
            return store != null && _byStore.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _byStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored here. In Unity IAP, the builder configures the store
        /// from the module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store-specific id is the one given for the store of this platform; with none
            // (no store here), the product id.
            string store = Application.platform == RuntimePlatform.IPhonePlayer ? AppleAppStore.Name
                : Application.platform == RuntimePlatform.Android ? GooglePlay.Name : null;
            string storeId = storeIDs == null ? null : storeIDs.ForStore(store);
            products.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get; private set; }

        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
            enabled = true;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }

        internal ProductMetadata()
        {
            localizedPriceString = "";
            localizedPrice = 0m;
            isoCurrencyCode = "";
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        /// <summary>Null until a purchase of it succeeds.</summary>
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
            // Every product counts as purchasable from the start. In Unity IAP, availability comes
            // from the store's product lookup.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly Product[] _all;

        internal ProductCollection(Product[] all)
        {
            _all = all;
        }

        public Product[] all
        {
            get { return _all; }
        }

        public Product WithID(string id)
        {
            foreach (Product product in _all)
                if (product.definition.id == id) return product;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FrameQueue.EnsureRunner();
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
                products.Add(new Product(definition));
            StandInStore store = new StandInStore(listener, new ProductCollection(products.ToArray()));
            // Initialization always succeeds, even when the builder has no products, so
            // OnInitializeFailed is never called. Unity IAP reports NoProductsAvailable when no
            // product can be bought.
            FrameQueue.Post(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>
    /// The stand-in's store (controller and extensions in one). Stand-in only: tests set the result
    /// of the next purchase with SetPurchaseResult; without that a purchase ends unpaid.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static readonly object _gate = new object();
        private static string _nextReceipt;

        // A fresh boot of the stand-in engine (EngineLoop.Reset) forgets a result set before it.
        static StandInStore()
        {
            EngineLoop.Resetting += () =>
            {
                lock (_gate)
                {
                    _nextReceipt = null;
                }
            };
        }

        /// <summary>Tests only: the next purchase is paid, and ProcessPurchase gets this receipt.</summary>
        public static void SetPurchaseResult(string receipt)
        {
            lock (_gate)
            {
                _nextReceipt = receipt;
            }
        }

        private readonly IStoreListener _listener;
        private readonly ProductCollection _products;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            _products = products;
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        /// <summary>
        /// The payload is ignored in this stub. Unity IAP passes it on to the store with the
        /// purchase.
        /// </summary>
        public void InitiatePurchase(Product product, string payload)
        {
            string receipt;
            lock (_gate)
            {
                receipt = _nextReceipt;
                _nextReceipt = null;
            }
            FrameQueue.EnsureRunner();
            if (receipt == null)
            {
                FrameQueue.Post(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
                return;
            }
            FrameQueue.Post(() =>
            {
                product.receipt = receipt;
                // The PurchaseProcessingResult returned by ProcessPurchase is dropped. Unity IAP
                // keeps a Pending purchase open until it is confirmed.
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T) return (T)(object)this;
            return default(T);
        }

        /// <summary>There is no Apple store to ask: the restore fails.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            FrameQueue.EnsureRunner();
            FrameQueue.Post(() => callback(false));
        }
    }
}
