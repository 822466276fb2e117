// Part of the Unity engine stand-in: Unity IAP. The store sets up a frame later with the products asked for, and every
// purchase fails as not paid (PaymentDeclined), so nothing is ever paid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum AndroidStore { NotSpecified, GooglePlay, AmazonAppStore, XiaomiMiPay, TizenStore }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}

		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }
	}

	public class Product
	{
		public Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; set; }
		public string transactionID { get; set; }
		public string receipt { get; set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		private readonly Product[] _products;

		public ProductCollection(IEnumerable<Product> products) { _products = products.ToArray(); }

		public Product[] all { get { return _products; } }
		public Product WithID(string id) { return _products.FirstOrDefault(p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return _products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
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
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return _instance; }
	}

	public class ConfigurationBuilder
	{
		private readonly HashSet<ProductDefinition> _products = new HashSet<ProductDefinition>();

		private ConfigurationBuilder() { }

		/// <summary>
		/// Both module arguments are ignored here and every call gives a new, empty builder,
		/// whereas Unity uses the modules to pick the store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public HashSet<ProductDefinition> products { get { return _products; } }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			_products.RemoveWhere(p => p.id == id);
			_products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Engine.NextFrame(() => listener.OnInitialized(new StandInStoreController(listener, builder), new StandInExtensionProvider()));
		}
	}

	// A store that lists the configured products but takes no money: every purchase fails as not paid, a frame later.
	public class StandInStoreController : IStoreController
	{
		private readonly IStoreListener _listener;

		public StandInStoreController(IStoreListener listener, ConfigurationBuilder builder)
		{
			_listener = listener;
			// Each product gets fixed metadata here: an empty price string, its id as title, an
			// empty description, EUR and a price of 0, where Unity fills these from the store.
			products = new ProductCollection(builder.products.Select(d =>
				new Product(d, new ProductMetadata("", d.id, "", "EUR", 0m)) { availableToPurchase = true }));
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product) { Engine.NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined)); }
		public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }
		/// <summary>
		/// Unity tells the store the transaction is finished; this stub does nothing.
		/// </summary>
		public void ConfirmPendingPurchase(Product product) { }
	}

	public class StandInExtensionProvider : IExtensionProvider, IAppleExtensions
	{
		public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
		/// <summary>
		/// Reports failure at once, on the calling frame, without restoring anything, where Unity
		/// asks Apple's store to restore past purchases.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(false); }
	}
}
