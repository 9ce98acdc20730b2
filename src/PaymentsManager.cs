/*
 * Keeps the in-app purchase catalogue as a table of PaymentItem entries keyed by each item's
 * itemIdx, filled from IAPConfigManager.IAP_DATA_INFO, and serves lookups, the displayed package
 * list and a sale check from it. The class is abstract: a platform subclass supplies Setup and
 * Teardown, and GetPaymentsManager finds it as the shared instance. A purchase call records the
 * item in mCurrentItem, raises the static OnPurchaseAttempt event and logs an "attempt" stat
 * tagged with paymentMode. Insurance and starter items are not in the table;
 * GetItemFromPackageName builds them on demand from their own managers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using LitJson;


public abstract class PaymentsManager : MonoBehaviour
{
	public const string STARTER_PACK_PURCHASE = "starter";
	
	public const string INSURANCE_PACK_PURCHASE = "insurance";
	/// <summary>
	/// Holds the name and price of the most recent purchase attempt; each PurchaseProduct or
	/// PurchaseProductOther call replaces it.
	/// </summary>
	public struct CurrentItem
	{
		public string mItemName;
		public double mItemPrice;
	}
	public abstract void Setup();
	public abstract void Teardown();

	/// <summary>
	/// Entries are keyed by PaymentItem.itemIdx, so a later item with the same index replaces an
	/// earlier one.
	/// </summary>
	private Dictionary<int, PaymentItem> paymentItems = new Dictionary<int, PaymentItem>();
	protected PaymentCallbackType callback;

	public Action twiceIsNiceCallBack;

	public string PurchaseTypeOther = string.Empty;
	protected PaymentPurchaseType purchaseType;

	public static Action<double, string> OnPurchaseAttempt;

	public static Action<double, string> OnPurchaseSuccess;

	public static Action<double, string> OnPurchaseFail;
	
	public CurrentItem mCurrentItem;
	private const int TOTAL_NO_OF_PACKAGES_DISPLAYED = 8;
	/// <summary>
	/// Sent as a field of every purchase stat; SetPaymentMode changes it for all later purchase
	/// logs.
	/// </summary>
	protected string paymentMode = "buy chips";
	protected PaymentsManager()
	{

	}

	protected static PaymentsManager instance = null;

	#region OVERRIDES

	public virtual void Start()
	{
		// Keeps the manager alive across scene loads; subclasses that override Start need to call
		// this base version to keep that behaviour.
		DontDestroyOnLoad(this);
	}

	public void SetPaymentMode(string mode)
	{
		paymentMode = mode;
	}

	/// <summary>
	/// Rows are merged into the table, not swapped in: indexes already present are overwritten, and
	/// entries missing from the new data stay. Nothing happens while IAP_DATA_INFO is null.
	/// </summary>
	public virtual void UpdateIAPData()
	{
		if (IAPConfigManager.IAP_DATA_INFO != null)
		{
			for (int i = 0; i < IAPConfigManager.IAP_DATA_INFO.Count; i++)
			{
				PaymentItem pItem = PaymentsManager.GetPaymentItem(IAPConfigManager.IAP_DATA_INFO[i]);
            	paymentItems[pItem.itemIdx] = pItem;
			}
			GameManager.Instance.GeneralBroadcaster("MarketPlaceIcon", "UpdateLabel");
		}
	}
	public virtual void Init()
	{
		UpdateIAPData();
	}

	/// <summary>
	/// idx must already be in the table, because GetItem returns null for an unknown index and the
	/// price is read straight from the result.
	/// </summary>
	public virtual void PurchaseProduct(int idx, PaymentCallbackType cbDelegate)
	{
		PaymentItem pItem = GetItem(idx);
		mCurrentItem = new CurrentItem();
        mCurrentItem.mItemPrice = pItem.newPrice;
        mCurrentItem.mItemName = pItem.itemName;
        OnPurchaseAttempt.SafeInvoke(pItem.newPrice, pItem.itemName);
        StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), GameManager.Instance.CheckNormalOrOOR(), paymentMode, "attempt", pItem.itemName, (int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats(), 0, 0);
	}

	public virtual void PurchaseProductOther(string product_name, double cost, PaymentCallbackType cbDelegate)
	{
        mCurrentItem = new CurrentItem();
        mCurrentItem.mItemPrice = cost;
        mCurrentItem.mItemName = product_name;
		OnPurchaseAttempt.SafeInvoke(cost, product_name);
		// This path logs fixed values ("marketplace", "purchase", 99999) instead of the per-item
		// fields that PurchaseProduct sends.
		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "marketplace",paymentMode, "purchase", "attempt", 
		                                    99999, 0, 0, 0);
	}

	public virtual PaymentItem GetItem(int idx)
	{
		if (paymentItems.ContainsKey(idx))
		{
			return paymentItems[idx];
		}
		return null;
	}

	/// <summary>
	/// notAllowToAdd starts at 1 and rises by one per added package, so the loop stops once 8 are
	/// added: after the eighth add it is 9, which is greater than 8. A package is included only
	/// when its levelsAllowed entry at the user's current level is true.
	/// </summary>
	public virtual PaymentItem[] GetValidPackages()
	{
		uint notAllowToAdd = 1;
		List<PaymentItem> tempPaymentList = new List<PaymentItem>();

		foreach(KeyValuePair<int, PaymentItem> payment in paymentItems)
		{
			if(notAllowToAdd > TOTAL_NO_OF_PACKAGES_DISPLAYED)
			{
				break;
			}

			if(payment.Value.levelsAllowed[GameManager.Instance.GetUser().level])
			{
				tempPaymentList.Add(payment.Value);
				notAllowToAdd++;
			}
		}
		return tempPaymentList.ToArray();
	}

	public PaymentItem GetOriginalIAPPackage(int twiceIsNiceID)
	{
		foreach (KeyValuePair<int, PaymentItem> payment in paymentItems)
		{
			if (payment.Value.twiceIsNicePkg == twiceIsNiceID)
			{
				return payment.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks only at the packages GetValidPackages would show, and counts any oldPrice above zero
	/// as a sale.
	/// </summary>
	public bool IsSaleOn()
	{
		PaymentItem[] packagesArray = GetValidPackages();
		foreach (PaymentItem item in packagesArray)
		{
			if (item.oldPrice > 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Regular returns null when no name matches. Insurance always returns a new item: if several
	/// insurance entries match, the last one wins, and if none match, the item comes back empty
	/// rather than null. Starter copies StarterPackManager's current values, and the (int) cast
	/// drops the fraction, so a price of 4.99 becomes 4.
	/// </summary>
	public virtual PaymentItem GetItemFromPackageName(string itemName, PaymentPurchaseType en = PaymentPurchaseType.Regular)
	{
		switch (en)
		{
			case PaymentPurchaseType.Regular:
				foreach (KeyValuePair<int, PaymentItem> payment in paymentItems)
				{
					if (payment.Value.itemName == itemName)
					{
						return payment.Value;
					}
				}
				break;
			
			case PaymentPurchaseType.Insurance:
				PaymentItem InsuranceCachedPurchase = new PaymentItem();
				foreach (InsuranceOuter outerIns in InsuranceManager.Instance.insuranceOuter)
				{
					if (outerIns.product_id == itemName)
					{
						InsuranceCachedPurchase.itemName = outerIns.product_id;
						InsuranceCachedPurchase.twiceIsNicePkg = -1;
						InsuranceCachedPurchase.newPrice = outerIns.amt;
					}
				}
				return InsuranceCachedPurchase;
			
			case PaymentPurchaseType.Starter:
				PaymentItem cachedPurchase = new PaymentItem();
				string starterPackName = StarterPackManager.Instance.ProductId;
				cachedPurchase.itemName = starterPackName;
				cachedPurchase.chips = StarterPackManager.Instance.Chips;
				cachedPurchase.newPrice = (int)StarterPackManager.Instance.NewPrice;
				cachedPurchase.twiceIsNicePkg = -1;
				return cachedPurchase;
		}
		return null;
	}

	public static PaymentsManager GetPaymentsManager()
	{
		// Uses Unity's object truth test, so an instance that has been destroyed also counts as
		// missing and is looked up again.
		if(instance)
		{
			return instance;
		}
		if (instance == null)
		{
			// Only an AndroidPaymentsManager in the scene is looked for. When none exists, a
			// warning is logged and null is returned.
			AndroidPaymentsManager obj = (AndroidPaymentsManager)FindObjectOfType(typeof(AndroidPaymentsManager));
			if (obj != null)
			{
				instance = obj;
			}
			else
			{
				Util.LogWarning("AndroidPaymentsManager is not attached to a gameobject");
			}
		}
		return instance;
	}

	public static PaymentItem GetPaymentItem(string[] jsonStr)
	{
		PaymentItem Item;
		string msg = string.Empty;
		Item = PaymentItem.ToObject(jsonStr);
		return Item;
	}

	public virtual void PurchaseGranted(string msg, JsonData jData)
	{

	}
    #endregion OVERRIDES
}
