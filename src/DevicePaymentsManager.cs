/*
 * Base handler for store purchases made on the device. PurchaseProduct records the chosen index
 * and caller callback, checks that the item exists, then passes the request on to PaymentsManager.
 * The failure handlers log a flow stat, fire OnPurchaseFail for the pending item and clear it, and
 * reset the out-of-resources trigger; purchaseFailedEvent also answers the callback with false.
 * GetPackageItemName labels those stats from the shared productIndex.
 */
using UnityEngine;
using System;
using LitJson;

//For Android IAP using OpenIAB

public class DevicePaymentsManager : PaymentsManager 
{
	protected bool OpenIABInitted = false;
	/// <summary>
	/// Static, so one value is shared by every instance. PurchaseProduct writes it and
	/// GetPackageItemName reads it, which lets a later failure name the last attempted package.
	/// </summary>
	protected static int productIndex = 0;
	
	// ---------------------------- OpenIAB Events --------------------------------
	
	public override void Setup ()
	{

	}
	
	public override void Teardown ()
	{
		SetPaymentMode ("buy chips");

	}

	public override void PurchaseProduct (int itemIdx, PaymentCallbackType cbDelegate)
	{
		// Stored before the lookup, so an unknown index is still kept for failure stats.
		productIndex = itemIdx;
        this.callback = cbDelegate;

        PaymentItem m_paymentItem = GetItem(itemIdx);
		// An unknown index is logged and the base purchase step is skipped, but the callback
		// stored above stays in place.
		if (m_paymentItem == null) {
			Util.LogError ("Payment Item with Payment Index  : " + itemIdx + " Not Found");
			return;
		}
		string prodName = m_paymentItem.itemName;
		Util.Log("Purchasing item - " + prodName);
		
		base.PurchaseProduct (itemIdx, cbDelegate);
		
	}
	
	public override void PurchaseProductOther (string package_name, double cost, PaymentCallbackType cbDelegate)
	{
		base.PurchaseProductOther (package_name, cost, cbDelegate);
	}
	
	// ---------------------------- OpenIAB Events --------------------------------
	
	// ----------------------Open IAP events -----------------------------------------
	
	
	virtual protected void billingSupportedEvent ()
	{
		Util.Log ("billingSupportedEvent");
	}
	virtual protected void billingNotSupportedEvent (string error)
	{
		Util.Log ("billingNotSupportedEvent: " + error);
		StatsManager.Instance.LogCountStats ("flow", GameManager.Instance.GetLoadedLevelName (), "purchase", "billing", "not_supported", string.Empty);
	}

	public override void PurchaseGranted (string msg, LitJson.JsonData jData)
	{
	}

	virtual protected void purchaseFailedEvent (int errCode, string error)
	{
		Util.Log ("purchaseFailedEvent: " + error + " Err Code : " + errCode);
		// mCurrentItem is read here before it is reset below, so the fail event carries the price
		// and name of the item being bought.
		OnPurchaseFail.SafeInvoke (mCurrentItem.mItemPrice, mCurrentItem.mItemName);
		mCurrentItem = default(CurrentItem);

         
		StatsManager.Instance.LogCountStats ("flow", GameManager.Instance.GetLoadedLevelName (), GameManager.Instance.CheckNormalOrOOR (), paymentMode, "cancel_" + error + " " + errCode.ToString (), GetPackageItemName (), (int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats ());
        callback(false);
		// Clears the trigger so the next purchase flow is not logged under this one's
		// out-of-resources type.
		GameManager.Instance.OORType = OORTrigger.NONE;
	}
	virtual protected void consumePurchaseFailedEvent (string error)
	{
		Util.Log ("consumePurchaseFailedEvent: " + error);
		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), GameManager.Instance.CheckNormalOrOOR(), paymentMode, "fail_" + error, GetPackageItemName(), (int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats());
		GameManager.Instance.OORType = OORTrigger.NONE;
	}

	private string GetPackageItemName()
	{
		// Falls back to the raw index as text; for example, productIndex 3 with no matching item
		// gives "3".
		string packageName = productIndex.ToString();
		PaymentItem item = GetItem(productIndex);
		if (item != null)
		    packageName = item.itemName;
		return packageName;
	}

}
