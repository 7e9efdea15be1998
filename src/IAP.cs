using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAP : MonoBehaviour, IStoreListener
{
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;


	public static IAP singleton;

	void Awake() {
		// A second copy, for example from reloading a scene, destroys itself so the first instance
		// and its store listener stay in place.
		if (singleton) {
			Destroy(gameObject);
			return;
		}

		singleton = this;
		DontDestroyOnLoad (gameObject);
		
		// The store references are static and outlive scenes, so initialization runs at most once
		// per process.
		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}

	void Start() {

	}

	public void InitializePurchasing() 
	{
		if (IsInitialized())
		{
			return;
		}

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance ());

		// These IDs must match the ones checked in ProcessPurchase and ConfirmPendingPurchase, or
		// a paid receipt grants nothing.
		builder.AddProduct(GoldManager.GetProductIDFromAmount(500), ProductType.Consumable);
		builder.AddProduct(GoldManager.GetProductIDFromAmount(1200), ProductType.Consumable);
		builder.AddProduct(GoldManager.GetProductIDFromAmount(2500), ProductType.Consumable);

		UnityPurchasing.Initialize(this, builder);
	}



	static string kItems = "items_all";
	static string kGooglePlayItems = "com.Comp.Proj.shop.items_all";


	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	// Buy Non-Consumable “items_all” 
	public void BuyNonConsumable()
	{
		// Buy the non-consumable product using its general identifier. Expect a response either 
		// through ProcessPurchase or OnPurchaseFailed asynchronously.
		BuyProductID(kItems);

	}


	/// <summary>
	/// True only means the purchase was started; gold is granted later in ProcessPurchase, or
	/// OnPurchaseFailed reports the failure.
	/// </summary>
	public bool BuyGoldTierOne()
	{
		return BuyProductID(GoldManager.GetProductIDFromAmount(500));
	}

	public bool BuyGoldTierTwo()
	{
		return BuyProductID (GoldManager.GetProductIDFromAmount(1200));
	}

	public bool BuyGoldTierThree()
	{
		return BuyProductID (GoldManager.GetProductIDFromAmount(2500));
	}



	/// <summary>
	/// All failures, including exceptions, come back as false, so callers only need to check the
	/// result.
	/// </summary>
	bool BuyProductID(string productId)
	{
		try
		{
			// If Purchasing has been initialized ...
			if (IsInitialized())
			{
				Product product = m_StoreController.products.WithID(productId);

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase)
				{
					// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
					m_StoreController.InitiatePurchase(product);
					return true;
				}
				else
				{
					Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					return false;
				}
			}
			// Otherwise ...
			else
			{
				// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or reattempting initialization.
				Debug.Log("BuyProductID FAIL. Not initialized.");
				return false;
			}
		}
		catch (Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
			return false;
		}
	}


	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			Debug.Log ("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log ("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var appleCastExtensions = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			appleCastExtensions.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases
				// are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}




	//  
	// --- IStoreListener
	//
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;
	}


	/// <summary>
	/// Throws if called before OnInitialized, because m_StoreController is still null.
	/// </summary>
	public Product GetProductWithID(string id)
	{
		return m_StoreController.products.WithID (id);
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Receipts are checked locally against the store keys and this bundle identifier before
		// any gold is granted.
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try
		{
			var result = validator.Validate(args.purchasedProduct.receipt);

			// For informational purposes, we list the receipt(s)
			foreach (IPurchaseReceipt productReceipt in result) {

				Debug.Log (productReceipt.productID);
				Debug.Log (productReceipt.purchaseDate);
				Debug.Log (productReceipt.transactionID);

				// Matches are ordinal and ignore case; each receipt grants one tier, then moves to
				// the next receipt.
				if (string.Equals(productReceipt.productID, GoldManager.GetProductIDFromAmount(500), StringComparison.OrdinalIgnoreCase))
				{
					if (GoldManager.singleton) {
						GoldManager.singleton.BoughtGold (500);
					}
					continue;
				}
				if (string.Equals(productReceipt.productID, GoldManager.GetProductIDFromAmount(1200), StringComparison.OrdinalIgnoreCase))
				{
					if (GoldManager.singleton) {
						GoldManager.singleton.BoughtGold (1200);
					}
					continue;
				}
				if (string.Equals(productReceipt.productID, GoldManager.GetProductIDFromAmount(2500), StringComparison.OrdinalIgnoreCase))
				{
					if (GoldManager.singleton) {
						GoldManager.singleton.BoughtGold (2500);
					}
					continue;
				}

				// A receipt that matches no tier grants nothing and only ends the loading state.
				if (GoldManager.singleton) {
					GoldManager.singleton.StopLoading ();
				}
			}
		}
		catch (IAPSecurityException)
		{
			Debug.Log("Invalid receipt, not unlocking content");
			if (GoldManager.singleton) {
				GoldManager.singleton.StopLoading ();
			}
			// Complete is returned even for an invalid receipt, so the store does not deliver that
			// purchase again.
			return PurchaseProcessingResult.Complete;
		}
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Grants the same tiers as ProcessPurchase for a given product; an invalid receipt is only
	/// logged and the loading state is left as it is.
	/// </summary>
	public void ConfirmPendingPurchase(Product product)
	{
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try
		{
			var result2 = validator.Validate(product.receipt);

			foreach (IPurchaseReceipt productReceipt in result2) {
				// For informational purposes, we list the receipt(s)
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);

				if (string.Equals(productReceipt.productID, GoldManager.GetProductIDFromAmount(500), StringComparison.OrdinalIgnoreCase))
				{
					if (GoldManager.singleton) {
						GoldManager.singleton.BoughtGold (500);
					}
					continue;
				}
				if (string.Equals(productReceipt.productID, GoldManager.GetProductIDFromAmount(1200), StringComparison.OrdinalIgnoreCase))
				{
					if (GoldManager.singleton) {
						GoldManager.singleton.BoughtGold (1200);
					}
					continue;
				}
				if (string.Equals(productReceipt.productID, GoldManager.GetProductIDFromAmount(2500), StringComparison.OrdinalIgnoreCase))
				{
					if (GoldManager.singleton) {
						GoldManager.singleton.BoughtGold (2500);
					}
					continue;
				}

				if (GoldManager.singleton) {
					GoldManager.singleton.StopLoading ();
				}
			}


		}
		catch (IAPSecurityException)
		{
			Debug.Log("Invalid receipt, not unlocking content");
		}
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// Ends the loading state before logging, so the UI is released whatever the failure
		// reason.
		if (GoldManager.singleton) {
			GoldManager.singleton.StopLoading ();
		}
		Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
