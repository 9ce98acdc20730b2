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

	}
	
	/// <summary>
	/// These overrides do not call the base class, so purchase requests made through this manager
	/// do nothing.
	/// </summary>
	public override void PurchaseProduct (int itemIdx, PaymentCallbackType cbDelegate)
	{

	}

	public override void PurchaseProductOther (string package_name, double cost, PaymentCallbackType cbDelegate)
	{
		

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
