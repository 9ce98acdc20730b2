using UnityEngine;
using System;
using LitJson;

//For Android IAP using OpenIAB
public partial class AndroidPaymentsManager : DevicePaymentsManager
{

	/// <summary>
	/// This field hides the inherited static productIndex, so writes to it are not seen by the base
	/// class methods.
	/// </summary>
	private static int productIndex = 0;
	
	// ---------------------------- OpenIAB Events --------------------------------

	public override void Setup ()
	{
		// Any exception thrown by Teardown is swallowed, so Setup never throws.
		try {
			Teardown ();

		} catch (Exception e) {
		}

	}

	public override void Teardown ()
	{
		SetPaymentMode ("buy chips");

	}

	public override void Init (){
		base.Init ();
	}
	
	/// <summary>
	/// Purchases go to the store through Unity IAP; a failed purchase comes back to purchaseFailedEvent,
	/// which answers the caller's callback with false.
	/// </summary>
	public override void PurchaseProduct (int itemIdx, PaymentCallbackType cbDelegate)
	{
		base.PurchaseProduct (itemIdx, cbDelegate);
		if (GetItem (itemIdx) != null)
			UnityIAPManager.GetInstance ().BuyProductID (GetItem (itemIdx).itemName, purchaseFailedEvent);
	}

	public override void PurchaseProductOther (string package_name, double cost, PaymentCallbackType cbDelegate)
	{
		base.PurchaseProductOther (package_name, cost, cbDelegate);
		callback = cbDelegate;
		UnityIAPManager.GetInstance ().BuyProductID (package_name, purchaseFailedEvent);
	}

	// ---------------------------- OpenIAB Events --------------------------------

	// ----------------------Open IAP events -----------------------------------------


	void billingSupportedEvent ()
	{

	}
	void billingNotSupportedEvent (string error)
	{

	}
	void queryInventoryFailedEvent (string error)
	{

	}
	
	
}
