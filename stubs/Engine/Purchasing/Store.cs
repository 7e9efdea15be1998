// Stand-in for UnityEngine.Purchasing's store (billing library, headless): initializes with the builder's products and answers every purchase unpaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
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

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		StandardPurchasingModule() { }
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		internal IPurchasingModule[] modules;

		ConfigurationBuilder(IPurchasingModule[] modules) { this.modules = modules; }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder(new[] { first }.Concat(rest ?? new IPurchasingModule[0]).ToArray());
		}

		/// <summary>Adds a product; adding an id twice keeps the first.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!definitions.Exists(d => d.id == id)) definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Answers at once: OnInitialized with the builder's products (all available, priced "$0.99", "$1.99"... in the order
		/// added), or OnInitializeFailed(NoProductsAvailable) when the builder has none.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.definitions.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var products = builder.definitions.Select((d, i) => new Product(d, new ProductMetadata("$" + i + ".99"), true)).ToList();
			var store = new StandInStore(listener, new ProductCollection(products));
			listener.OnInitialized(store, store);
		}
	}

	// The one store: purchases are answered on the engine's next timer run (the next Engine.Step), as a store answers
	// later; declined unless Headless.StoreStandIn.ApprovePurchase approved one first.
	sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;

		internal StandInStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			if (product == null) throw new ArgumentNullException(nameof(product));
			Headless.StoreStandIn.Requested(product.definition.id);
			bool known = products.WithID(product.definition.id) == product && product.availableToPurchase;
			bool approved = known && Headless.StoreStandIn.TakeApproval(product.definition.id);
			Answer(() =>
			{
				if (!known) listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				else if (!approved) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				else
				{
					product.receipt = Headless.StoreStandIn.NewReceipt(product.definition.id);
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				}
			});
		}

		public T GetExtension<T>() { return this is T extension ? extension : default(T); }

		/// <summary>Nothing was ever bought here, so there is nothing to restore: calls back false.</summary>
		public void RestoreTransactions(Action<bool> callback) { Answer(() => callback?.Invoke(false)); }

		static void Answer(Action action)
		{
			Headless.Engine.Schedule(0f, () =>
			{
				try { action(); }
				catch (Exception e) { Headless.Engine.LogException(e); }
			});
		}
	}
}
