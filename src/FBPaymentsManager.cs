/*
 * Runs purchases through the Facebook Canvas pay dialog and confirms them with the game server.
 * Both purchase entry points open the dialog with the item's fbUrl and route the result to
 * PaymentCallback. If the result has no error and its raw JSON carries a payment_id, the raw
 * result is posted with the user id and product id to the "verifyiapfb" endpoint, and the reply
 * goes to PurchaseGranted. On a confirmed grant it updates the user, fires the success event, logs
 * analytics, may queue the twice-is-nice offer, and answers the callback with true. selectedIdx
 * carries the chosen item from the purchase call to both later steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Facebook.Unity;

public class FBPaymentsManager : PaymentsManager 
{

	/// <summary>
	/// Holds the last parsed pay response; set back to null when parsing fails.
	/// </summary>
	private JsonData fbResponse = null;
	/// <summary>
	/// -1 until PurchaseProduct sets it; PaymentCallback and PurchaseGranted use it to find the
	/// item.
	/// </summary>
	private int selectedIdx = -1;

	public override void Setup ()
	{
	
	}
	public override void Teardown ()
	{
	
	}
	
	public override void Init ()
	{
		base.Init();
	}
	
	public override void PurchaseProduct (int itemIdx, PaymentCallbackType cbDelegate)
	{
		Util.Log ("OnBuyCoins...." + itemIdx.ToString ());
        this.callback = cbDelegate;
        selectedIdx = itemIdx;
		PaymentItem m_paymentItem = GetItem (itemIdx);
		string format = m_paymentItem.fbUrl;

		FacebookDelegate<IPayResult> ps = PaymentCallback;
		// Asks for quantity 1 and leaves the other optional pay arguments null; ps receives the
		// result.
		FB.Canvas.Pay (format, "purchaseitem", 1, null, null, null, null, null, ps);
		base.PurchaseProduct(itemIdx, cbDelegate);
	}
	
	public override void PurchaseProductOther (string product_name, double cost, PaymentCallbackType cbDelegate)
	{
        this.callback = cbDelegate;
        Util.Log("In PurchaseProductOther...." + product_name);
		// Looks the item up by package name among Regular purchase items instead of by index.
		PaymentItem m_paymentItem = GetItemFromPackageName(product_name, PaymentPurchaseType.Regular);
		string format = m_paymentItem.fbUrl;
		FacebookDelegate<IPayResult> ps = PaymentCallback;
		FB.Canvas.Pay (format, "purchaseitem", 1, null, null, null, null, null, ps);

		base.PurchaseProductOther(product_name, cost, cbDelegate);
	}
	
	/// <summary>
	/// Returns true only when the text parses and payment_id is not null. A parse or lookup failure
	/// caught below ends in the same false result as a cancel, after fbResponse is cleared.
	/// Exception types other than the three caught here are not handled.
	/// </summary>
	private bool DeserializePaymentResponse (string text)
	{
		Util.Log ("DeserializePaymentResponse...");
		
		try {
			
			Util.Log ("Payment Successfull - " + text);
			fbResponse = JsonMapper.ToObject (text);
			
			// if the payment_id doesnt exist means the user cancelled the order
			if (fbResponse ["payment_id"] == null) {
				Debug.LogError ("USER CANCELLED THE ORDER");
				return false;
			}
			
			Debug.LogError ("PAYMENT ID IS :: " + fbResponse ["payment_id"]);
			return true;
			
		} catch (InvalidCastException ex) {
			Util.Log ("InvalidCastException");
			Util.Log (ex.Message);
			Util.Log (ex.StackTrace);
		} catch (System.Collections.Generic.KeyNotFoundException ex) {
			Util.Log ("KeyNotFoundException");
			Util.Log (ex.Message);
			Util.Log (ex.StackTrace);
		} catch (NullReferenceException ex) {
			Util.Log ("NullReferenceException");
			Util.Log (ex.Message);
			Util.Log (ex.StackTrace);
		}
		
		Debug.LogError ("USER CANCELLED THE ORDER");

		fbResponse = null;
		
		return false;
	}
	
	private void PaymentCallback (IPayResult response)
	{
		
		// Thanks to short-circuit evaluation the response is parsed only when Error is empty.
		// Cancelled is checked only when this test fails.
		if (string.IsNullOrEmpty (response.Error) && DeserializePaymentResponse (response.RawResult)) {
				
			PaymentItem m_paymentItem = GetItem (selectedIdx);
			// A missing item stops here without calling the callback.
			if (m_paymentItem == null)
				return;

			
			string productId = m_paymentItem.itemName;
			string signure = response.RawResult;
			string serverUrl = Globals.GetRestEndPoint ();
			string appEndpoint = "verifyiapfb";
			
			// Keys are handed to BuildPostRequest in sorted order; the raw pay result is sent as
			// "oj".
			SortedDictionary<string, string> postData = new SortedDictionary<string, string> ();
			postData.Add ("uid", GameManager.Instance.GetUser ().uid);
			postData.Add ("oj", signure);
			postData.Add ("productId", productId);
			
			WWWForm form = GameManager.Instance.BuildPostRequest (postData);
			// The post runs as a coroutine, and PurchaseGranted receives the reply's status string
			// and parsed data when it arrives.
			StartCoroutine (Util.DoPost (serverUrl + appEndpoint, form, PurchaseGranted));
			
		} else if (response.Cancelled){
			Debug.LogError ("TRANSACTION WAS CANCELLED BY THE USER");
			Util.Log ("TRANSACTION WAS CANCELLED BY THE USER");
		}else{
			Util.Log ("Payment error");
		}
	}
	
	public override void PurchaseGranted (string msg, LitJson.JsonData jData)
	{
		Util.Log ("in purchase granted..." + msg);
		// A non-"success" status logs "grant_error". A success whose Msg is not 43 logs the Msg
		// value itself, cast to string.
		if (msg == "success") {
			if ((int)jData ["Msg"] == 43) {
				GameManager.Instance.GetUser ().updateUserData (jData ["Data"]);
				PaymentItem m_paymentItemtemp = GetItem (selectedIdx);
				// The item is looked up again by name. Its newPrice and itemIdx feed the success
				// event and flow stats, while chips and revenue below come from the index-based
				// item.
				PaymentItem m_paymentItem = GetItemFromPackageName(m_paymentItemtemp.itemName, PaymentPurchaseType.Regular);


				Util.Log("---------------------------------Before Calling Purchase Success Callback");

				OnPurchaseSuccess.SafeInvoke (m_paymentItem.newPrice, m_paymentItem.itemName);

				Util.Log("---------------------------------After Calling Purchase Success Callback");




				// Read from the reply data just passed to updateUserData.
				int LevelBeforePurchase = (int)jData["Data"]["lvl"];
				double chipsBuyAmount = m_paymentItemtemp.chips;
				int revenueAmount = m_paymentItemtemp.newPrice;

				GoogleAnalytics.Instance.LogMetric ("cm" + 11, revenueAmount);
				GoogleAnalytics.Instance.LogMetric ("cm" + 1, (int)chipsBuyAmount);

				GoogleAnalytics.Instance.DoLogEvent ("IAP", "Success", string.Empty, revenueAmount);

				// PlayerLevelledUp is set by updateUserData when the reply raises the user's
				// level.
				if (GameManager.Instance.PlayerLevelledUp) {
					StatsManager.Instance.LogCountStats ("event", "level up", GameManager.Instance.GetLoadedLevelName (), "iap", m_paymentItem.itemIdx.ToString (), string.Empty, (long)LevelBeforePurchase);
				}
				StatsManager.Instance.LogCountStats ("game_stats", "chips", "", "", "", "", (long)GameManager.Instance.GetUser ().ChipsCur);
				StatsManager.Instance.LogCountStats ("game_stats", "level", "", "", "", "", (long)GameManager.Instance.GetUser ().level);
				StatsManager.Instance.LogCountStats ("flow", GameManager.Instance.GetLoadedLevelName (), GameManager.Instance.CheckNormalOrOOR (), paymentMode, "purchase", "granted", m_paymentItem.newPrice, m_paymentItem.itemIdx, (int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats ());

				// Accumulates chips bought, not money spent.
				GameManager.Instance.totalIapAmount += chipsBuyAmount;

				// A twiceIsNicePkg of -1 means no follow-up package. The offer is queued only when
				// the user is eligible and that item exists. The dialog action is stored here, not
				// shown.
				if(m_paymentItem.twiceIsNicePkg != -1 && GameManager.Instance.isElligibleForTwiceIsNice)
				{

					PaymentItem twiceIsNicePaymentItem= GetItem(m_paymentItem.twiceIsNicePkg);
					if(twiceIsNicePaymentItem != null)
					{
						GameManager.Instance.twiceIsNicePackage = twiceIsNicePaymentItem;
						twiceIsNiceCallBack = new Action( GameManager.Instance.ShowTwiceIsNiceDialog );
					}
				}
                // Only this path answers the callback; the failure and unknown-Msg branches return
                // without calling it.
                callback(true);

			} else {
				StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), GameManager.Instance.CheckNormalOrOOR(), paymentMode, (string)jData ["Msg"], string.Empty, (int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats());
			}
		} else {
			StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), GameManager.Instance.CheckNormalOrOOR(), paymentMode, "grant_error", string.Empty, (int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats());
		}
		
		// Runs on every reply, so the trigger never outlives one grant attempt.
		GameManager.Instance.OORType = OORTrigger.NONE;
	}
	
	
	
	
	
}
