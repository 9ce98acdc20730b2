// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): accepts only receipts the store stand-in issued.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
	public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, GooglePurchaseState purchaseState)
		{
			this.productID = productID;
			this.transactionID = transactionID;
			this.packageName = packageName;
			this.purchaseToken = purchaseToken;
			purchaseDate = purchaseTime;
			this.purchaseState = purchaseState;
		}

		public string productID { get; private set; }
		public string transactionID { get; private set; }
		public string packageName { get; private set; }
		public string purchaseToken { get; private set; }
		public DateTime purchaseDate { get; private set; }
		public GooglePurchaseState purchaseState { get; private set; }
	}

	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public string transactionID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
		public string originalTransactionIdentifier { get; internal set; }
		public DateTime cancellationDate { get; internal set; }
		public int quantity { get; internal set; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	public class CrossPlatformValidator
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly Dictionary<string, GooglePlayReceipt> issued = new Dictionary<string, GooglePlayReceipt>();
		readonly string appBundleId;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			this.appBundleId = appBundleId;
		}

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			GooglePlayReceipt receipt;
			lock (issued) {
				if (unityIAPReceipt == null || !issued.TryGetValue(unityIAPReceipt, out receipt))
					throw new IAPSecurityException("Receipt was not issued by the store");
			}
			if (receipt.packageName != appBundleId)
				throw new IAPSecurityException("Receipt is for another app: " + receipt.packageName);
			return new IPurchaseReceipt[] { receipt };
		}

		// Called by the store stand-in for a purchase a test paid: the receipt in Unity IAP's Google Play form.
		internal static string Issue(string productId, string orderId, string packageName)
		{
			GooglePlayReceipt receipt = new GooglePlayReceipt(productId, orderId, packageName, Guid.NewGuid().ToString("N"), DateTime.UtcNow, GooglePurchaseState.Purchased);
			Dictionary<string, object> data = new Dictionary<string, object>();
			data["orderId"] = orderId;
			data["packageName"] = packageName;
			data["productId"] = productId;
			data["purchaseTime"] = new DateTimeOffset(receipt.purchaseDate).ToUnixTimeMilliseconds();
			data["purchaseState"] = 0;
			data["purchaseToken"] = receipt.purchaseToken;
			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload["json"] = JsonSerializer.Serialize(data, options);
			payload["signature"] = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
			Dictionary<string, object> unity = new Dictionary<string, object>();
			unity["Store"] = GooglePlay.Name;
			unity["TransactionID"] = orderId;
			unity["Payload"] = JsonSerializer.Serialize(payload, options);
			string text = JsonSerializer.Serialize(unity, options);
			lock (issued) {
				issued[text] = receipt;
			}
			return text;
		}
	}
}
