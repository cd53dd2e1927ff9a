// Billing stand-in for Unity Purchasing (UnityEngine.Purchasing): it initializes with the products the game
// adds; a purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a test has set it to paid, and
// restoring answers with what was paid in this run.
using System;
using System.Collections;
using System.Collections.Generic;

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

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    /// <summary>A product's id in each store: { id, storeName } pairs.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                idByStore[store] = id;
            }
        }

        internal string IdFor(string store, string fallback)
        {
            string id;
            return idByStore.TryGetValue(store, out id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return idByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules passed in are ignored here and every call gives a new empty builder,
            // while in Unity Purchasing the modules choose which store the builder works with.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string specific = storeIDs == null ? id : storeIDs.IdFor(UnityPurchasing.StoreName, id);
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, specific, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; private set; }

        public bool availableToPurchase
        {
            // This stub always answers true, whereas Unity Purchasing sets it from the store's
            // reply for each product, so a product the store does not offer reads false there.
            get { return true; }
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions)
            {
                all.Add(new Product(d));
            }
        }

        /// <summary>The product with this general or store id; null when the store has none.</summary>
        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id) ?? all.Find(p => p.definition.storeSpecificId == id);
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

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Whether the store takes payment. Only tests may set it (through SetPaidForTests); the start never does,
        /// so from the start every purchase answers unpaid.
        /// </summary>
        internal static bool Paid { get; private set; }

        /// <summary>For tests only: makes the store take (or refuse) payment from now on.</summary>
        internal static void SetPaidForTests(bool paid)
        {
            Paid = paid;
        }

        /// <summary>The store this stand-in answers as: Apple's on Apple platforms, otherwise Google's.</summary>
        internal static string StoreName
        {
            get
            {
                RuntimePlatform platform = Application.platform;
                return platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name;
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StoreController controller = new StoreController(listener, builder.products);
            listener.OnInitialized(controller, controller);
        }

        /// <summary>The store, and its extensions: what was paid in this run is what a restore gives back.</summary>
        sealed class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            static readonly List<string> paidThisRun = new List<string>();

            readonly IStoreListener listener;

            internal StoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection(definitions);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!Paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                if (!paidThisRun.Contains(product.definition.id))
                {
                    paidThisRun.Add(product.definition.id);
                }
                // The listener's Complete or Pending answer is ignored here, unlike Unity
                // Purchasing, which keeps a Pending purchase open and hands it back until it is
                // confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (string id in paidThisRun.ToArray())
                {
                    Product product = products.WithID(id);
                    if (product != null && product.definition.type != ProductType.Consumable)
                    {
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                }
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}
