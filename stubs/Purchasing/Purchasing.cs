// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: it answers unpaid. Initialising
// succeeds with nothing owned and a restore finds nothing. Only a test's own call to StoreHost can make
// the store unavailable or a product owned.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) => this.definition = definition;

        /// <summary>
        /// Only the definition is carried, while Unity IAP's Product also has metadata, a receipt
        /// and a transactionID.
        /// </summary>
        public ProductDefinition definition { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) => purchasedProduct = product;

        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored in this stub, while Unity IAP uses them to choose the store
        /// implementation.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    /// <summary>
    /// This declares nothing here, while Unity IAP's controller exposes the products and
    /// InitiatePurchase, so no purchase can be started through it.
    /// </summary>
    public interface IStoreController { }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers on a later frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
            => Engine.Later(0, () =>
            {
                if (StoreHost.Available) listener.OnInitialized(new Store(), new Store(listener, builder.products));
                else listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
            });
    }

    sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
    {
        readonly IStoreListener listener;
        readonly List<ProductDefinition> products;

        public Store(IStoreListener listener = null, List<ProductDefinition> products = null)
        {
            this.listener = listener;
            this.products = products;
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        /// <summary>Replays the purchases the player owns, then reports success.</summary>
        public void RestoreTransactions(Action<bool> callback) => Engine.Later(0, () =>
        {
            foreach (var product in products.Where(p => StoreHost.Owned.Contains(p.id)))
                listener.ProcessPurchase(new PurchaseEventArgs(new Product(product)));
            callback(true);
        });
    }

    /// <summary>The store's own side. Only a test's own call may change these.</summary>
    public static class StoreHost
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.Resetting += () => { Available = true; Owned.Clear(); };

        public static bool Available { get; set; } = true;
        public static List<string> Owned { get; } = new List<string>();

        /// <summary>A product as the store hands it to a listener.</summary>
        public static Product Product(string id) => new Product(new ProductDefinition(id, ProductType.NonConsumable));
    }
}
