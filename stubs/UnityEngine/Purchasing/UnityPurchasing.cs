// Stand-in for Unity IAP's entry points (UnityPurchasing, ConfigurationBuilder, StandardPurchasingModule) and its store: purchases are unpaid unless a test says otherwise.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products[id] = type;
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Test-only: when set, the store takes payment for a purchase; off by default and after EngineLoop.Reset.</summary>
        public static bool TestStorePays;

        static UnityPurchasing()
        {
            EngineLoop.OnReset += () => TestStorePays = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (KeyValuePair<string, ProductType> entry in builder.products)
            {
                products.Add(new Product(entry.Key, entry.Value));
            }
            var store = new Store(listener, new ProductCollection(products));
            EngineLoop.Post(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(store, store);
                }
            });
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly HashSet<Product> pending = new HashSet<Product>();

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                // The outcome reaches the listener at a later frame. A product still waiting for
                // ConfirmPendingPurchase is refused before payment is considered, and while
                // TestStorePays is off every known product is declined.
                EngineLoop.Post(() =>
                {
                    if (product == null)
                    {
                        listener.OnPurchaseFailed(new Product(productId, ProductType.Consumable), PurchaseFailureReason.ProductUnavailable);
                    }
                    else if (pending.Contains(product))
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    }
                    else if (!TestStorePays)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                    else
                    {
                        Pay(product);
                        if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                        {
                            pending.Add(product);
                        }
                    }
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                // Only lifts the block on buying the product again; nothing is sent to a store,
                // and a product that is not pending is ignored.
                pending.Remove(product);
            }

            /// <summary>Gives the product a receipt in Google Play's form; the stand-in cannot sign it.</summary>
            static void Pay(Product product)
            {
                // Each paid purchase replaces the product's transactionID and receipt, so only the
                // latest one is kept.
                product.transactionID = Guid.NewGuid().ToString("N");
                string json = JsonConvert.SerializeObject(new
                {
                    orderId = product.transactionID,
                    productId = product.definition.storeSpecificId,
                    purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    purchaseState = 0,
                    purchaseToken = product.transactionID
                });
                string payload = JsonConvert.SerializeObject(new { json = json, signature = string.Empty });
                product.receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = product.transactionID, Payload = payload });
                Debug.Log("Store: paid " + product.definition.id);
            }
        }
    }
}
