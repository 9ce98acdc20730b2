/*
 * Popup that offers the stored follow-up purchase package. On Start it fills its labels from the
 * game manager's package and clears both that package and the eligibility flag. It then hooks both
 * buttons to one handler that tells them apart by object name. Buying hands the purchase to the
 * payments manager and closes the popup from its callback; closing logs a stat and destroys the
 * popup.
 */
using UnityEngine;
using System;
using DG.Tweening;


public class TwiceIsNiceDialogBehavior : MonoBehaviour {

	public UIButton buyBtn;
	public UIButton closeBtn;
	public UILabel chipsLabel;
	public UILabel oldRupeeValue;
	public UILabel newRupeeValue;
	public UILabel discountLabel;
	public UILabel discountBanner;
	public UIWidget mainContainer;
	public GameObject loadingContainer;

	private int itemIndex;

	private void Start() 
	{
        UpdateTwiceIsNiceDetails();

		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName (), GameManager.Instance.CheckNormalOrOOR(), "tin", "view", string.Empty, (int)(GameManager.Instance.OORType), StatsManager.Instance.GetBootAmountForStats (), 0, 0);	

		GameManager.Instance.isElligibleForTwiceIsNice = false;

		// Both buttons share a handler that switches on the object name, so an object with any
		// other name gets no response.
		UIEventListener.Get (this.buyBtn.gameObject).onClick += this.HandleIAPPackageClick;
		UIEventListener.Get (this.closeBtn.gameObject).onClick += this.HandleIAPPackageClick;
	}

	void OnEnable()
	{
	}
	
	void OnDisable(){
	}

    private void UpdateTwiceIsNiceDetails()
    {
        PaymentItem item = GameManager.Instance.twiceIsNicePackage;

        // With no package the popup destroys itself straight away.
        if (item == null)
        {
            Util.Log("Twice is nice package not there");
            ClosePopup();
            return;
        }

        PaymentItem originalItem = GameManager.Instance.PaymentsMgr.GetOriginalIAPPackage(item.itemIdx);

        chipsLabel.text = item.description;
        // The discount is rounded to a whole percent: old 99 and new 66 give 33.33, then 33.3,
        // then 33.
        int percent = (int)(Math.Round(Math.Round(((double)(item.oldPrice - item.newPrice)/(float)item.oldPrice) * 100, 1)));

        //Special treatment for DD
        if (originalItem.newPrice == 50)
        {
            uint multiplier = (uint)(item.chips / originalItem.chips);
            discountLabel.text = "Buy Again And Get " + multiplier + "X The Chips At The Same Price!";
        }
        else
        {
            discountLabel.text = "Buy One More For " + percent + "% Off!";
        }
        discountBanner.text = percent.ToString();
        oldRupeeValue.text = "Rs. " + item.oldPrice;
        // The strike-through line is sized to the new label length.
        oldRupeeValue.gameObject.GetComponent<LabelStrikethroughController>().ResizeLine(oldRupeeValue.text.Length);

        newRupeeValue.text = "Buy Now For Rs." + item.newPrice.ToString();
        itemIndex = item.itemIdx;
        // The index is kept for the purchase, and the package is cleared so it is not offered
        // again.
        GameManager.Instance.twiceIsNicePackage = null;
    }

    public void HandleIAPPackageClick(GameObject go)
    {
        switch (go.name)
        {
            case "buy_btn":
                GameManager.Instance.PaymentsMgr.SetPaymentMode("tin");
                loadingContainer.SetActive(true);
                // The main content stays hidden behind the loading view until the payment callback
                // closes the popup.
                mainContainer.gameObject.SetActive(false);
                GameManager.Instance.PaymentsMgr.PurchaseProduct(itemIndex, this.PaymentCallback);
                break;
            case "close_btn":
                StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
                        "marketplace", "tin", "close", string.Empty, 0, 0, 0, 0);
                ClosePopup();
                break;
        }
    }

	public void PaymentCallback(bool success)
	{
        if (success)
        {
            // On success the game manager's purchase effect runs with no prefab or parent; the
            // popup closes either way.
            GameManager.Instance.ShowIAPAnimation(null, null);
        }

        this.ClosePopup();
	}

	private void ClosePopup()
	{
		GameObject.Destroy(this.gameObject);
	}

}
