// Stand-in for Unity In-App Purchasing (namespace UnityEngine.Purchasing): the billing of the game.
// No store is reached. Initialize answers OnInitialized on the engine loop with the products that
// were added to the builder. A purchase answers unpaid: OnPurchaseFailed(product, UserCancelled) on
// the loop, unless a test set StandInStore.NextPurchaseSucceeds for the next purchase, in which case
// ProcessPurchase is called with that product. Prices come from StandInStore.Prices (none by default).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    // The stand-in's own controls, for the host and the tests.
    public static class StandInStore
    {
        // One-shot: when a test sets it, the next InitiatePurchase succeeds and clears it.
        // Nothing in the stand-in or the host sets it.
        public static bool NextPurchaseSucceeds { get; set; }

        // Product id -> store metadata (price). A product with no entry has no price.
        public static readonly Dictionary<string, ProductMetadata> Prices = new Dictionary<string, ProductMetadata>();

        public static void SetPrice(string productId, decimal localizedPrice, string isoCurrencyCode)
        {
            string priceString = localizedPrice.ToString("0.00", CultureInfo.InvariantCulture) + " " + isoCurrencyCode;
            Prices[productId] = new ProductMetadata(priceString, isoCurrencyCode, localizedPrice);
        }
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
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

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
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

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public ProductMetadata()
        {
        }
    }

    public class Product
    {
        private static readonly ProductMetadata noPrice = new ProductMetadata();

        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        // Read from StandInStore.Prices each time, so a price set after initialization shows.
        public ProductMetadata metadata
        {
            get
            {
                ProductMetadata found;
                return StandInStore.Prices.TryGetValue(definition.id, out found) ? found : noPrice;
            }
        }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // Every product is marked available here. In Unity, availability comes from the
            // store's answer during initialization.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> all = new List<Product>();

        // Null when no product has that id.
        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }

        internal void Add(Product product)
        {
            all.Add(product);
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

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules passed in are ignored here; in Unity they decide which store the
            // builder's products are configured for.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!definitions.Exists(d => d.id == id))
            {
                definitions.Add(new ProductDefinition(id, type));
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStoreController controller = new StandInStoreController(listener);
            foreach (ProductDefinition definition in builder.definitions)
            {
                controller.products.Add(new Product(definition));
            }
            Debug.Log("Purchasing: initialize with " + builder.definitions.Count + " products");
            Engine.Post(() => listener.OnInitialized(controller, new StandInExtensionProvider()));
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider
    {
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener listener;
        private readonly ProductCollection collection = new ProductCollection();

        internal StandInStoreController(IStoreListener listener)
        {
            this.listener = listener;
        }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(Product product)
        {
            bool succeeds = StandInStore.NextPurchaseSucceeds;
            StandInStore.NextPurchaseSucceeds = false;
            Debug.Log("Purchasing: purchase of " + (product != null ? product.definition.id : "null")
                + (succeeds ? " succeeds (set by a test)" : " not paid"));
            if (product == null || !succeeds)
            {
                Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled));
                return;
            }
            Engine.Post(() =>
            {
                // The receipt has the Store, TransactionID and Payload keys of a Unity receipt,
                // but its payload is empty. Code that checks a store-signed payload has nothing to
                // verify.
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"\"}";
                // The PurchaseProcessingResult returned here is ignored. In Unity, Pending keeps
                // the transaction open, and it is delivered again until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
    }
}
