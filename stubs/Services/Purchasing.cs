// Stand-in for the Unity IAP billing SDK: a local store that lists the configured products and answers unpaid unless a test makes it pay; not the vendor's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IGooglePlayConfiguration
	{
		void SetPublicKey(string key);
	}

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	/// <summary>Store-specific ids of one product: { storeSpecificId, storeName } pairs.</summary>
	public class IDs : IEnumerable
	{
		internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, string storeName) { byStore[storeName] = id; }

		public IEnumerator GetEnumerator() { return byStore.GetEnumerator(); }
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		StandardPurchasingModule() {}
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder : IGooglePlayConfiguration
	{
		internal readonly List<(string id, IDs ids)> products = new List<(string, IDs)>();
		internal string googlePlayPublicKey;

		ConfigurationBuilder() {}

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public T Configure<T>()
		{
			if (this is T config) return config;
			throw new NotSupportedException("billing stand-in: no configuration " + typeof(T).Name);
		}

		void IGooglePlayConfiguration.SetPublicKey(string key) { googlePlayPublicKey = key; }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.RemoveAll(p => p.id == id);
			products.Add((id, storeIDs));
			return this;
		}
	}

	public class ProductDefinition
	{
		public readonly string id;
		public readonly string storeSpecificId;

		public ProductDefinition(string id, string storeSpecificId)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		/// <summary>
		/// Always true in this stub; in Unity IAP a product that the store does not offer reports
		/// false.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public bool hasReceipt { get; internal set; }

		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection
	{
		readonly List<Product> list;

		internal ProductCollection(List<Product> list) { this.list = list; }

		public Product WithID(string id) { return list.Find(p => p.definition.id == id); }

		internal bool Contains(Product product) { return list.Contains(product); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	/// <summary>
	/// Test hook. Only tests call it: nothing in the program or the host may. With paying false the
	/// store declines every payment; SetReceipt makes a product come with a receipt (a restored
	/// purchase) in the controllers made after the call.
	/// </summary>
	public static class TestStore
	{
		public static bool paying;
		internal static readonly HashSet<string> receipts = new HashSet<string>();

		public static void SetReceipt(string productId) { receipts.Add(productId); }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			bool apple = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
			string storeName = apple ? AppleAppStore.Name : GooglePlay.Name;
			var list = new List<Product>();
			foreach (var p in builder.products)
			{
				string storeId;
				if (p.ids == null || !p.ids.byStore.TryGetValue(storeName, out storeId)) storeId = p.id;
				list.Add(new Product(new ProductDefinition(p.id, storeId)) { hasReceipt = TestStore.receipts.Contains(p.id) });
			}
			Debug.Log("[store] initialising with " + list.Count + " products");
			PlayerLoop.Post(() => {
				if (list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else listener.OnInitialized(new StoreController(listener, new ProductCollection(list)), new ExtensionProvider());
			});
		}

		class StoreController : IStoreController
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; }

			public StoreController(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public void InitiatePurchase(Product product)
			{
				if (product == null || !products.Contains(product))
				{
					Debug.Log("[store] purchase failed: unknown product");
					PlayerLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
				}
				else if (TestStore.paying)
				{
					Debug.Log("[store] paid: " + product.definition.storeSpecificId);
					product.hasReceipt = true;
					// The PurchaseProcessingResult returned by ProcessPurchase is ignored in this
					// stub, so Pending changes nothing, whereas Unity IAP keeps a pending purchase
					// open and delivers it again until it is confirmed.
					PlayerLoop.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
				}
				else
				{
					Debug.Log("[store] payment declined: " + product.definition.storeSpecificId);
					PlayerLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
				}
			}
		}

		class ExtensionProvider : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>()
			{
				if (this is T extension) return extension;
				throw new NotSupportedException("billing stand-in: no extension " + typeof(T).Name);
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				// Always calls back false and restores nothing, whereas the Apple store's restore
				// calls back true on success and hands each restored purchase to ProcessPurchase.
				Debug.Log("[store] restore transactions: none");
				PlayerLoop.Post(() => callback(false));
			}
		}
	}
}
