// Stand-ins for the engine's scene loading (UnityEngine.SceneManagement), its ad service
// (UnityEngine.Advertisements) and its app store (UnityEngine.Purchasing). The ad service is ready
// once initialised and online and answers on a later frame; the store refuses every purchase
// unless a test's own call makes it pay.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    public class AsyncOperation
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Unlike Unity's SceneManager, which starts loading the scene, this only records the
        /// request in Engine.loading and returns that same object.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.loading = new AsyncOperation { sceneName = sceneName };
            return Engine.loading;
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // The result of the next ad shown; a test may set it to Skipped or Failed.
        public static ShowResult nextResult = ShowResult.Finished;

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId) { isInitialized = true; }
        public static bool IsReady() => isInitialized && Application.internetReachability != NetworkReachability.NotReachable;

        public static void Show(ShowOptions options)
        {
            ShowResult result = nextResult;
            nextResult = ShowResult.Finished;
            Console.WriteLine("[ad] " + result);
            Engine.Post(() => options.resultCallback?.Invoke(result));
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum AppStore { GooglePlay }
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public class StandardPurchasingModule
    {
        /// <summary>
        /// Unlike Unity, this ignores the store argument and returns a new module on each call.
        /// </summary>
        public static StandardPurchasingModule Instance(AppStore store) => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        /// <summary>
        /// The product type is dropped here, and only the ID is kept.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) { productIds.Add(id); return this; }
    }

    public static class UnityPurchasing
    {
        // Makes the store pay for the next purchase; only a test's own call sets it.
        public static bool payNextPurchase;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Engine.Post(() => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
                return;
            }
            // Unity IAP gets its products from the store, but here the prices come from
            // StorePrices.json next to the binary. Every product is priced in USD, and products
            // not listed in that file are left out.
            Dictionary<string, decimal> prices = JsonSerializer.Deserialize<Dictionary<string, decimal>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StorePrices.json")));
            Store store = new Store(listener);
            foreach (string id in builder.productIds.Where(prices.ContainsKey))
                store.products.all.Add(new Product
                {
                    definition = new ProductDefinition { id = id, storeSpecificId = id },
                    metadata = new ProductMetadata { localizedPrice = prices[id], isoCurrencyCode = "USD", localizedPriceString = "$" + prices[id].ToString(System.Globalization.CultureInfo.InvariantCulture) }
                });
            Engine.Post(() => listener.OnInitialized(store, null));
        }

        class Store : IStoreController
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                bool pays = payNextPurchase;
                payNextPurchase = false;
                // A purchase is declined unless payNextPurchase was set. The flag is cleared
                // either way, so each paid purchase needs its own call.
                if (!pays || product == null)
                {
                    Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                string order = Guid.NewGuid().ToString("N");
                string json = JsonSerializer.Serialize(new { orderId = order, packageName = "game", productId, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), purchaseState = 0, purchaseToken = order });
                string payload = JsonSerializer.Serialize(new { json, signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) });
                product.receipt = JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = order, Payload = payload });
                Engine.Post(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
            }
        }
    }
}
