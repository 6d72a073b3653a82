// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the products and never takes payment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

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
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() => instance;
	}

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> m_Dic = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (var store in stores)
				m_Dic[store] = id;
		}

		public string Get(string store) => m_Dic.TryGetValue(store, out var id) ? id : null;
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => m_Dic.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Only the price text is kept. Unity's metadata also carries a title, a description, a
		/// currency code and a numeric price.
		/// </summary>
		public ProductMetadata(string priceString) { localizedPriceString = priceString; }
		public string localizedPriceString { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Every product reports that it can be bought, whereas in Unity this depends on what the
		/// store returned for that product.
		/// </summary>
		public bool availableToPurchase => true;
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		internal bool pending;
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] products) { all = products; }

		public Product[] all { get; }
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		ConfigurationBuilder() { }

		/// <summary>
		/// The modules are ignored, whereas in Unity they decide which store the builder
		/// configures.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, storeIDs?.Get(UnityPurchasing.StoreName) ?? id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// The store the stand-in plays (a desktop store: ids registered for the App Store do not apply).
		internal const string StoreName = "fake";
		static Store store;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			store = new Store(listener, builder.products);
			// The listener is answered before Initialize returns, whereas Unity answers later,
			// once the store replies.
			if (builder.products.Count == 0)
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
			else
				listener.OnInitialized(store, store);
		}

		// Test-only: the store reports a paid purchase of productId to the listener; returns what the listener answered.
		public static PurchaseProcessingResult TestCompletePurchase(string productId)
		{
			if (store == null)
				throw new InvalidOperationException("UnityPurchasing is not initialized");
			var product = store.products.WithID(productId) ?? throw new ArgumentException("unknown product " + productId);
			product.transactionID = Guid.NewGuid().ToString("N");
			product.receipt = "{\"Store\":\"" + StoreName + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
			var result = store.listener.ProcessPurchase(new PurchaseEventArgs(product));
			product.pending = result == PurchaseProcessingResult.Pending;
			return result;
		}

		// Test-only: whether the last purchase of productId is still waiting for ConfirmPendingPurchase.
		public static bool TestIsPending(string productId) => store?.products.WithID(productId)?.pending ?? false;

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			internal readonly IStoreListener listener;

			internal Store(IStoreListener listener, List<ProductDefinition> definitions)
			{
				this.listener = listener;
				// Listed as Unity's fake (editor) store lists them: every product at $0.01, none owned.
				products = new ProductCollection(definitions.Select(d => new Product(d,
					new ProductMetadata("$0.01"))).ToArray());
			}

			public ProductCollection products { get; }

			// Nobody pays here: every purchase the game starts is declined.
			public void InitiatePurchase(Product product)
			{
				listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
			}

			public void ConfirmPendingPurchase(Product product)
			{
				if (product != null)
					product.pending = false;
			}

			public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

			/// <summary>
			/// Reports success at once and delivers no purchase again. Unity on the App Store sends
			/// each restored transaction to ProcessPurchase.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(true);
		}
	}
}
