/*
 * Displays one chip package in the store and starts its purchase on click. LoadInfo stores the
 * item and package number, and it must run before any click, since HandleClick reads the stored
 * item. Load picks a plain or discount price layout from oldPrice and marks best deals. It also
 * loads a chip image whose path depends on the package number and on whether a sale is on.
 */
using UnityEngine;
using LitJson;

public class IAPItemController : MonoBehaviour {
	/// <summary>
	/// The highest package number that has its own image. Larger numbers reuse the last image.
	/// </summary>
	private const int TOTAL_NO_OF_PACKAGES_DISPLAYED = 8;

	public UILabel cost;
	public UILabel oldCost;
	public UILabel newCost;
	public UILabel discountPercentLabel;
	public UIWidget normalMode;
	public UIWidget discountMode;
	public UISprite bestDealSprite;
	public UITexture chipStackTexture;
	public UITexture chipTexture;
	public UILabel sacheText;
	public UILabel chips;
	public UIWidget bestDealBorder;
	public RemoteImage remoteImg;
	uint packageNumber; // To show images on basis of packageNumber
	PaymentItem iapItemInfo;

	void Awake () {
		UIEventListener.Get(this.gameObject).onClick += HandleClick;
	}

	public void LoadInfo (PaymentItem pi, uint pkgNumber) {
		iapItemInfo = pi;
		packageNumber = pkgNumber;
		Load();
	}

	void Load() {
		chips.text = iapItemInfo.description;

		// An oldPrice of 0 means there is no discount.
		if( iapItemInfo.oldPrice == 0 ) {
			normalMode.gameObject.SetActive (true);
			discountMode.gameObject.SetActive (false);
			cost.text = "Rs." + iapItemInfo.newPrice.ToString();
		}
		else {
			normalMode.gameObject.SetActive (false);
			discountMode.gameObject.SetActive (true);
			newCost.text = "Now Rs." + iapItemInfo.newPrice.ToString();
			string spacing = iapItemInfo.oldPrice.ToString ();
			oldCost.text = "Was Rs."+ spacing;
			// The strikethrough line is sized to the digit count of the old price.
			oldCost.gameObject.GetComponent<LabelStrikethroughController>().ResizeLine(spacing.Length);
			// The percent off is truncated. Old 100 and new 75 give 25. Old 300 and new 199 give
			// 33.67, shown as 33.
			uint disc = (uint)(((float)(iapItemInfo.oldPrice-iapItemInfo.newPrice)/iapItemInfo.oldPrice)*100);
			discountPercentLabel.text = disc + "%\nOFF!";
		}

		bestDealSprite.gameObject.SetActive(false);
		if (iapItemInfo.bestDeal) {
			bestDealBorder.gameObject.SetActive (true);
			bestDealSprite.gameObject.SetActive(true);
			sacheText.text = "Most\nPopular";
			sacheText.fontSize = 21;
		 }

		// For example, package 10 becomes 8, giving chips_08.png or chips_iap2_08.png.
		if( packageNumber > TOTAL_NO_OF_PACKAGES_DISPLAYED) {
			packageNumber = TOTAL_NO_OF_PACKAGES_DISPLAYED;
		}

		if (GameManager.Instance.PaymentsMgr.IsSaleOn()){
			string chipsNew = "images/marketplace/chips_0"+packageNumber+".png";
			chipTexture.gameObject.SetActive(true);
			chipStackTexture.gameObject.SetActive(false);
			remoteImg.LoadPicToUITexure(Util.GetServerUrl(chipsNew), chipTexture);
		}
		else{
			string chipsStack = "images/marketplace/chips_iap2_0"+packageNumber+".png";
			chipTexture.gameObject.SetActive(false);
			chipStackTexture.gameObject.SetActive(true);
			remoteImg.LoadPicToUITexure(Util.GetServerUrl(chipsStack), chipStackTexture);
		}
	}

	public void SetBestDealSprite() {
		bestDealSprite.gameObject.SetActive (true);
		bestDealBorder.gameObject.SetActive (true);
		// Unlike the best deal text in Load, this keeps the current font size.
		sacheText.text = "Best\nValue";
	}

	public void HandleClick (GameObject go) {
		// The payment mode uses the same oldPrice test as Load, so discounted items are bought as
		// a sale.
		if (iapItemInfo.oldPrice != 0) {
			GameManager.Instance.PaymentsMgr.SetPaymentMode("sale");
		} else {
			GameManager.Instance.PaymentsMgr.SetPaymentMode("buy chips");
		}
		GameManager.Instance.marketDialogGameObj.GetComponent<MarketPlaceController>().CheckTwiceIsNiceFlow();
		UnityIAPManager.GetInstance().BuyProductID(iapItemInfo.itemName);
	}
}
