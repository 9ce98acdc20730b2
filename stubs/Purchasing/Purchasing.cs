// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that declines every purchase unless a test pays the next one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }
	public interface IStoreConfiguration { }
	public interface IStoreExtension { }

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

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

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	/// <summary>Store-specific product ids, keyed by store name.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				byStore[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return byStore.GetEnumerator(); }
	}

	public class StandardPurchasingModule : IPurchasingModule, IGooglePlayConfiguration
	{
		static StandardPurchasingModule instance;
		internal string publicKey;

		public static StandardPurchasingModule Instance()
		{
			if (instance == null)
				instance = new StandardPurchasingModule();
			return instance;
		}

		public void SetPublicKey(string key) { publicKey = key; }
	}

	public class ConfigurationBuilder
	{
		readonly IPurchasingModule module;
		internal readonly List<Product> products = new List<Product>();

		ConfigurationBuilder(IPurchasingModule module) { this.module = module; }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder(first);
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			return (T)module;
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = id;
			foreach (KeyValuePair<string, string> kv in storeIDs)
				if (kv.Key == GooglePlay.Name)
					storeId = kv.Value;
			products.Add(new Product(new ProductDefinition(id, storeId, type)));
			return this;
		}
	}

	public class ProductDefinition
	{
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
		public string localizedPriceString { get; internal set; }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
		public decimal localizedPrice { get; internal set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata { localizedTitle = definition.id, localizedDescription = string.Empty, isoCurrencyCode = "INR", localizedPriceString = "0" };
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		readonly List<Product> list;

		internal ProductCollection(List<Product> list) { this.list = list; }

		public Product[] all { get { return list.ToArray(); } }

		public Product WithID(string id)
		{
			foreach (Product p in list)
				if (p.definition.id == id)
					return p;
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

		public Product purchasedProduct { get; private set; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			StandInStore store = new StandInStore(listener, new ProductCollection(builder.products));
			listener.OnInitialized(store, store);
		}

		/// <summary>Not part of Unity IAP: only a test may make the next purchase pay.</summary>
		public static class StandIn
		{
			internal static bool payNext;

			public static void PayNextPurchaseForTest() { payNext = true; }
		}
	}

	internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;

		internal StandInStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		public void RestoreTransactions(Action<bool> callback) { callback(true); }

		public void InitiatePurchase(Product product)
		{
			if (!UnityPurchasing.StandIn.payNext) {
				Debug.Log("IAP stand-in: purchase of " + product.definition.id + " declined");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			UnityPurchasing.StandIn.payNext = false;
			product.transactionID = "GPA.standin-" + Guid.NewGuid().ToString("N");
			product.receipt = CrossPlatformValidator.Issue(product.definition.storeSpecificId, product.transactionID, Application.bundleIdentifier);
			Debug.Log("IAP stand-in: purchase of " + product.definition.id + " paid by the test, " + product.transactionID);
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
				ConfirmPendingPurchase(product);
		}

		public void ConfirmPendingPurchase(Product product)
		{
			product.receipt = null;
			product.transactionID = null;
		}
	}
}
