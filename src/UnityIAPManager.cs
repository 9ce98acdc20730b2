/*
 * Builds a Unity Purchasing catalog from the IAP config rows, registering every item as a
 * consumable, and initializes the store with this object as its listener. The store's callbacks
 * set the controller and the initialized flag, which BuyProductID and RestorePurchases need before
 * they do anything. After a purchase, ProcessPurchase checks the receipt on device platforms and
 * then SendIAPSuccessToServer grants chips through GameManager, which reports back to
 * PurchaseGranted. paymentItems, keyed by itemIdx, is the local catalog that all item lookups
 * read. Static events report each attempt, success and failure with a price and an item name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using LitJson;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Implementing IStoreListener makes Unity Purchasing call OnInitialized, OnInitializeFailed,
/// ProcessPurchase and OnPurchaseFailed on this object.
/// </summary>
public class UnityIAPManager:MonoBehaviour,IStoreListener {

	/// <summary>
	/// Set only in OnInitialized, so it stays null until the store has initialized.
	/// </summary>
	public IStoreController controller;
	public IExtensionProvider extensions;
	/// <summary>
	/// Set in Awake, so the most recently awoken instance is the one GetInstance returns.
	/// </summary>
	static UnityIAPManager instance = null;
    Dictionary<int, PaymentItem> paymentItems = new Dictionary<int, PaymentItem>();
	/// <summary>
	/// Set true only by OnInitialized and false by OnInitializeFailed.
	/// </summary>
	bool isInitialized = false;
	private CrossPlatformValidator validator;
	public System.Action twiceIsNiceCallBack;
	/// <summary>
	/// OnPurchaseAttempt and OnPurchaseSuccess get the catalog newPrice, while OnPurchaseFail gets
	/// the store's localized price.
	/// </summary>
	public static System.Action<double, string> OnPurchaseAttempt;
	public static System.Action<double, string> OnPurchaseSuccess;
	public static System.Action<double, string> OnPurchaseFail;
	private Payload OriginalJson;
	/// <summary>
	/// A single slot that each BuyProductID call overwrites, so only the latest caller's handler is
	/// notified of a failure.
	/// </summary>
	private System.Action<int, string> purchaseFailed;

	UnityIAPManager() { }

	private void Awake()
	{
		instance = this;
		
		// This runs before the config is loaded from resources below, so paymentItems is filled
		// here only if IAP_DATA_INFO was already set.
		UpdateIAPInfo ();

		var module = StandardPurchasingModule.Instance();

		var builder = ConfigurationBuilder.Instance(module);
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey ("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

		// Each loaded row becomes a PaymentItem whose itemName serves as both the generic product
		// id and the Google Play id.
		IAPConfigManager.LoadIAPDataFromResources ();

		if (IAPConfigManager.IAP_DATA_INFO != null) 
		{
			foreach (string[] data in IAPConfigManager.IAP_DATA_INFO)
			{
				PaymentItem item = PaymentsManager.GetPaymentItem(data);
				// Registered as Consumable, so the same item can be bought again.
				builder.AddProduct(item.itemName, ProductType.Consumable, new IDs {{item.itemName, GooglePlay.Name}});
			}
		}

		// ProcessPurchase uses this validator to check receipts against the Google Play and Apple
		// tangle data and the app's bundle identifier.
		validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		// Initialization runs asynchronously, and its result arrives through OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		Util.Log("Unity IAP Initialized");
		this.isInitialized = true;
		this.controller = controller;
		this.extensions = extensions;
	}
	
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Util.LogError ("Billing failed to initialize!");
		this.isInitialized = false;
		// Any other failure reason gets only the general error log above.
		switch (error)
		{
		case InitializationFailureReason.AppNotKnown:
			Util.LogError ("Is the app upload proper??");
			break;
		case InitializationFailureReason.PurchasingUnavailable:
			//Ask the user if billing is disabled in device settings.
			Util.Log ("Billing disabled by service API");
			break;
		case InitializationFailureReason.NoProductsAvailable:
			//Developer configuration error; check product metadata.
			Util.Log ("IAP isnt setup for this app");
			break;
		}
	}

	//this method is called after successfull purchaseing of the product from server 
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		// Receipts are checked only on Android, iPhone and macOS players; on every other platform
		// the code goes straight to granting.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			try
			{
				// Validate throws IAPSecurityException for a receipt that fails the check;
				// otherwise it returns the receipts it contains.
				var result = validator.Validate (e.purchasedProduct.receipt);
				Debug.Log ("Receipt is valid. Contents:");
				bool productMatched = false;
				foreach (IPurchaseReceipt productReceipt in result) 
				{
					// The purchase counts as genuine if any receipt in the list carries the
					// product's store-specific id.
					if (productReceipt.productID == e.purchasedProduct.definition.storeSpecificId)
					{
						productMatched = true;
					}
					Debug.Log (productReceipt.productID);
					Debug.Log (productReceipt.purchaseDate);
					Debug.Log (productReceipt.transactionID);
					
					GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
					if (null != google) 
					{
						Debug.Log (google.purchaseState);
						Debug.Log (google.purchaseToken);
					}
					
					AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
					if (null != apple) 
					{
						Debug.Log (apple.originalTransactionIdentifier);
						Debug.Log (apple.cancellationDate);
						Debug.Log (apple.quantity);
					}
				}

				if (!productMatched)
				{
					Util.Log ("Receipt does not contain the purchased product, not unlocking content");
					// Returning Complete finishes the transaction with the store, so it is not
					// delivered again and no chips are granted.
					return PurchaseProcessingResult.Complete;
				}
			} 
			//This acts as receipt validation. If it throws a bsecurity exception etc then its the case of a hack .. so give no reward
			catch (IAPSecurityException) 
			{
				Util.Log ("Invalid receipt, not unlocking content, this is a hack");
				return PurchaseProcessingResult.Complete;
			}		
		}

		Util.Log ("Purchase completed : " + e.purchasedProduct.definition.id);

		UnityIAPManager.GPReceipt receiptGoogle = new UnityIAPManager.GPReceipt();
		// The raw receipt string is parsed with LitJson, and only its Payload field is passed on.
		receiptGoogle = JsonMapper.ToObject<UnityIAPManager.GPReceipt>(e.purchasedProduct.receipt);
		SendIAPSuccessToServer (e.purchasedProduct.definition.id, e.purchasedProduct.transactionID, receiptGoogle.Payload);

		// Complete is returned as soon as the grant request has started; the grant's outcome
		// arrives later in PurchaseGranted.
		return PurchaseProcessingResult.Complete;
	}
	
	public class origJsonStructure {
		public string productId { get; set; }
		public string orderId { get; set; }
	}

	public class Payload {
		public string json{ get; set; }
		public string signature{ get; set; }
	}

	public class GPReceipt {
		public string Store { get; set; }
		public string TransactionID { get; set; }
		public string Payload { get; set; }
		
	}

	void SendIAPSuccessToServer (string productId, string orderId, string receiptfromGP)
	{
		// The lookup uses the Regular search through paymentItems by itemName.
		PaymentItem paymentItem = GetItemFromPackageName(productId);
		double newChipsAmount = paymentItem.chips;
        int amountInRupess = paymentItem.newPrice;

        ExtensionMethods.SafeInvoke(OnPurchaseSuccess, paymentItem.newPrice, paymentItem.itemName);

		GameManager.Instance.isPurchase = true;

		// The grant finishes asynchronously and calls PurchaseGranted with the result.
		GameManager.Instance.GrantChipsToUser (newChipsAmount, PurchaseGranted);


		/*----------------------------stats for IAP client ---------------------------------*/
		LogPurchaseSuccessStats(newChipsAmount, amountInRupess, paymentItem.itemIdx);

		/*------------------for in app rating--------------------------*/
		GameManager.Instance.totalIapAmount += newChipsAmount;

		/*------------------for twice is nice-------------------------*/
		if (paymentItem.twiceIsNicePkg != -1 && GameManager.Instance.isElligibleForTwiceIsNice) 
		{
			// twiceIsNicePkg holds -1 when an item has no follow-up package; otherwise it is an
			// itemIdx key in paymentItems.
			PaymentItem twiceIsNice = GetItem(paymentItem.twiceIsNicePkg);
			if(twiceIsNice != null)
			{
				GameManager.Instance.twiceIsNicePackage = twiceIsNice;
				// The callback is stored on GameManager's PaymentsMgr, not on this instance's
				// twiceIsNiceCallBack.
				GameManager.Instance.PaymentsMgr.twiceIsNiceCallBack = GameManager.Instance.ShowTwiceIsNiceDialog;
			}
		}
	}

	/// <summary>
	/// The metric keys concatenate to "cm11" for the rupee value and "cm1" for the chip count; for
	/// example, 2500.7 chips are logged as 2500.
	/// </summary>
	void LogPurchaseSuccessStats(double amount, int rupeeValue, int itemIdx)
	{
		GoogleAnalytics.Instance.LogMetric("cm" + 11, rupeeValue);
		GoogleAnalytics.Instance.LogMetric("cm" + 1, (int)amount);
		
		GoogleAnalytics.Instance.DoLogEvent("IAP", "Success",string.Empty,rupeeValue);
		
		StatsManager.Instance.LogCountStats("game_stats","chips",string.Empty,string.Empty,string.Empty,string.Empty,(long)GameManager.Instance.GetUser().ChipsCur,0.0,0.0,0.0);
		StatsManager.Instance.LogCountStats("game_stats","level",string.Empty,string.Empty,string.Empty,string.Empty,(long)GameManager.Instance.GetUser().level,0.0,0.0,0.0);
		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),GameManager.Instance.CheckNormalOrOOR(),"regular","purchase", "granted", rupeeValue,itemIdx,(int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats());
	}

	/// <summary>
	/// Only msg "success" updates the user from jData["Data"] and plays the IAP animation, while
	/// OORType is reset to NONE for any message.
	/// </summary>
	public void PurchaseGranted(string msg, JsonData jData)
	{
		Util.Log ("In purchase granted..." + msg + "Jsondata="+jData.ToJson());
		if (msg == "success")
		{
			Util.Log("----------------------------------------------------BEFORE UPDATEUSER DATA----------------------------------------");
			Util.Log("----------------------------------------------------DATA FOR UPDATE USER :: "+jData["Data"]);
			GameManager.Instance.GetUser().updateUserData(jData["Data"]);
			Util.Log("----------------------------------------------------AFTER UPDATEUSER DATA----------------------------------------");
			GameManager.Instance.ShowIAPAnimation(null, null);
		}

		GameManager.Instance.OORType = OORTrigger.NONE;
	}

	/**
	 * This is the callback method called on unity , when purchase fails
	 * We dont have to do anything here.. the payment just fails
	 * this method just logs the failure for monitoring
	 */
	
	public void OnPurchaseFailed (Product i, PurchaseFailureReason p)
	{
		// The store's decimal localized price is converted to double for the event.
		ExtensionMethods.SafeInvoke(OnPurchaseFail, Convert.ToDouble(i.metadata.localizedPrice), i.definition.id);
		ExtensionMethods.SafeInvoke(purchaseFailed, (int)p, p.ToString());

		Util.LogError ("Purchase Failed, product name :: " + i.metadata.localizedTitle + " Reason for failure :: " + p);
	}

	/// <summary>
	/// When productId is not in paymentItems, item is null and the attempt event reports a price of
	/// 0.
	/// </summary>
	public void BuyProductID(string productId, System.Action<int, string> onFail = null)
	{
        PaymentItem item = GetItemFromPackageName(productId);
        purchaseFailed = onFail;

        ExtensionMethods.SafeInvoke(OnPurchaseAttempt, item != null ? item.newPrice : 0, productId);

		// If Purchasing has been initialized ...
		try {
					if (isInitialized) 
					{
						// ... look up the Product reference with the general product identifier and the Purchasing 
						// system's products collection.
						Product product = controller.products.WithID (productId);
			
						// If the look up found a product for this device's store and that product is ready to be sold ... 
						if (product != null && product.availableToPurchase) 
						{
							Util.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
							// ... buy the product. Expect an asychronous response.
							controller.InitiatePurchase (product);
						}  
						else
						{
							Util.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
							// The failure callback receives the PurchaseFailureReason as an int
							// plus a short text code.
							ExtensionMethods.SafeInvoke(purchaseFailed, (int)PurchaseFailureReason.ProductUnavailable, "unavailable");
						}
					} 
					else
					{
						Util.Log ("BuyProductID FAIL. Not initialized.");
						ExtensionMethods.SafeInvoke(purchaseFailed, (int)PurchaseFailureReason.PurchasingUnavailable, "not_initialized");
					}
			
		}
		catch (UnityException e) 
		{
					// Only UnityException is caught here, and purchaseFailed is not called on this
					// path.
					Util.Log ("BuyProductID: FAIL. Exception during purchase. " + e);
		}
	}

	// Restore purchases previously made by this customer. Some platforms automatically restore purchases. Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	public void RestorePurchases () 
	{

		// The extensions field is null until initialization completes, so this early return must
		// come first.
		if (!isInitialized) 
		{
			Util.Log ("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			Util.Log ("RestorePurchases started ...");
			
			// Fetch the Apple store-specific subsystem.
			var apple = extensions.GetExtension<IAppleExtensions> ();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions ((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Util.Log ("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		} 
		else 
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Util.Log ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

    /* 
     *this method is called when a payment item gets changed .. eg: iap gets changed .. insurance etc
     */
	public void UpdateIAPInfo()
	{
        // When IAP_DATA_INFO is null, nothing changes and no broadcast is sent.
        if (IAPConfigManager.IAP_DATA_INFO != null)
        {
            foreach (string[] data in IAPConfigManager.IAP_DATA_INFO)
            {
                PaymentItem item = PaymentsManager.GetPaymentItem(data);
                // The indexer overwrites by itemIdx, so of two rows with the same index the later
                // one wins, and entries for rows no longer present stay in the catalog.
                paymentItems[item.itemIdx] = item;
            }

            //broadcast that user can update his thing
            GameManager.Instance.GeneralBroadcaster("MarketPlaceIcon","UpdateLabel");
        }
	}

    public virtual PaymentItem[] GetValidPackages()
    {
        var list = new List<PaymentItem>();
        foreach (KeyValuePair<int, PaymentItem> data in paymentItems)
        {
            // levelsAllowed is indexed by the user's level, so it must have an entry for every
            // level a user can reach; names containing "_tin" are always excluded.
            if (data.Value.levelsAllowed[GameManager.Instance.GetUser().level] && !data.Value.itemName.Contains("_tin"))
            {
                list.Add(data.Value);
            }
        }
        return list.ToArray();
    }
	
    public PaymentItem GetItemFromPackageName(string itemName, PaymentPurchaseType en = PaymentPurchaseType.Regular)
    {
        // Regular returns the first itemName match from paymentItems or null, Insurance always
        // returns a new item, Starter ignores itemName entirely, and any other type returns null.
        switch (en)
        {
            case PaymentPurchaseType.Regular:
                foreach (KeyValuePair<int, PaymentItem> data in paymentItems)
                {
                    if (data.Value.itemName == itemName)
                        return data.Value;
                }
                break;
            case PaymentPurchaseType.Insurance:
                PaymentItem insur = new PaymentItem();
                // Every matching entry overwrites the fields, so the last match wins; with no
                // match, a default PaymentItem is returned.
                foreach (InsuranceOuter insr in InsuranceManager.Instance.insuranceOuter)
                {
                    if (insr.product_id == itemName)
                    {
                        insur.itemName = insr.product_id;
                        insur.twiceIsNicePkg = -1;
                        insur.newPrice = insr.amt;
                    }
                }
                return insur;
            case PaymentPurchaseType.Starter:
                PaymentItem starter = new PaymentItem();
                starter.itemName = StarterPackManager.Instance.ProductId;
                starter.chips = StarterPackManager.Instance.Chips;
                // The cast truncates, so a NewPrice of 99.9 becomes 99.
                starter.newPrice = (int)StarterPackManager.Instance.NewPrice;
                starter.twiceIsNicePkg = -1;
                return starter;

        }
        return null;
    }

    public PaymentItem GetItem(int idx)
    {
        // Returns null when idx is not a key in paymentItems.
        if (paymentItems.ContainsKey(idx))
        {
            return paymentItems[idx];
        }
        return null;
    }

	static Action<bool>  iy;

	/// <summary>
	/// Returns null until some instance has run Awake.
	/// </summary>
	public static UnityIAPManager GetInstance()
	{
		return instance;    
	}
}
