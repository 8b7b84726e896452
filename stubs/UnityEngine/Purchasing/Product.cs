// Stand-in for Unity IAP's products and listener types (UnityEngine.Purchasing).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable exists in this stub; Unity also has NonConsumable and Subscription.
    /// </summary>
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    /// <summary>
    /// Fewer reasons than Unity, which also has PurchasingUnavailable, SignatureInvalid,
    /// UserCancelled, DuplicateTransaction and Unknown.
    /// </summary>
    public enum PurchaseFailureReason { ProductUnavailable, ExistingPurchasePending, PaymentDeclined }

    public enum InitializationFailureReason { NoProductsAvailable }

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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get { return true; } }
    }

    /// <summary>The stand-in store has no price list: a product is titled by its id and costs nothing.</summary>
    public class ProductMetadata
    {
        internal ProductMetadata(string title)
        {
            localizedTitle = title;
            localizedDescription = string.Empty;
            isoCurrencyCode = "USD";
            localizedPrice = 0m;
            // Every product's price string reads "0.00 USD".
            localizedPriceString = localizedPrice.ToString("0.00", CultureInfo.InvariantCulture) + " " + isoCurrencyCode;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(string id, ProductType type)
        {
            definition = new ProductDefinition(id, type);
            metadata = new ProductMetadata(id);
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true in this stub; in Unity the store decides.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        /// <summary>
        /// Here an empty receipt still counts as one, while Unity needs a non-empty receipt.
        /// </summary>
        public bool hasReceipt { get { return receipt != null; } }
    }

    public class ProductCollection
    {
        internal ProductCollection(IEnumerable<Product> products)
        {
            set = new HashSet<Product>(products);
        }

        public HashSet<Product> set { get; private set; }

        public Product WithID(string id)
        {
            return set.FirstOrDefault(p => p.definition.id == id);
        }
    }
}
