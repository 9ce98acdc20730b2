/*
 * Starter pack offer dialog. Start fills the chip, insurance, gift and price labels from
 * StarterPackManager, and the buy button starts a purchase through the payments manager.
 * PaymentCallback then switches the dialog to its post-buy view, which destroys the market dialog
 * after four seconds. Closing without buying keeps StarterPackManager.OpenMarketPlace set until
 * OnDestroy clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarterPackDialogBehavior : MonoBehaviour {

    /// <summary>
    /// Format templates; {0} and {1} are filled from StarterPackManager values in Start.
    /// </summary>
    private const string CHIPS_CONTAINER_DESC_SKELETON = "Get {0} chips\nworth {1}";    
    private const string INSURANCE_CONTAINER_GAMEDESC_SKELETON = "Get {0}% chips back when\nyou lose, valid for {1} games.";
    private const string INSURANCE_CONTAINER_TIMEDESC_SKELETON = "Get {0}% chips back when\nyou lose, valid for {1}.";
    private const string GIFTS_CONTAINER_DESC_SKELETON = "Get gifts worth\n{0} chips free!";
    /// <summary>
    /// The FIRST and SECOND parts are joined around the gift name list, and only the joined string
    /// is passed to string.Format.
    /// </summary>
    private const string GIFTS_CONTAINER_DESC_SKELETON_FIRST = "Get gifts like ";
    private const string GIFTS_CONTAINER_DESC_SKELETON_SECOND = "worth\n{0} chips free!";


    public UIButton closeButton;
    public UIButton buyButton;
	public UILabel actualPrice = null;
	
    public UIWidget buyModeWidget;
    public UIWidget postBuyModeWidget;
    public UILabel chipsContainerDesc;
    public  UILabel  insuranceContainerDesc;
    public  UILabel  giftsContainerDesc;
    public UILabel buyButtonLabel;

	bool starterPackSuccess;
    public GiftContainer defaultContainer;
    public GiftContainer OneGiftContainer;
    public GiftContainer TwoGiftContainer;
    public GiftContainer ThreeGiftContainer;        

	// Use this for initialization
	void Start () {
        // Handlers are attached before the manager check, so clicks still reach HandleClick when
        // the labels are left unfilled.
        UIEventListener.Get(closeButton.gameObject).onClick += HandleClick;
        UIEventListener.Get(buyButton.gameObject).onClick += HandleClick;
		if(StarterPackManager.Instance == null) {
			Util.LogError("Returning in StarterPack Dialog as instance is not set");
			return;
		}
		chipsContainerDesc.text = string.Format(CHIPS_CONTAINER_DESC_SKELETON,StarterPackManager.Instance.ChipsGrantedStr, StarterPackManager.Instance.OldPriceStr);
		// A game count of zero selects the time-limited wording; InsuredPercentage is a fraction,
		// so 0.25 is shown as 25.
		if(StarterPackManager.Instance.InsuredGameCount == 0) {
			insuranceContainerDesc.text = string.Format(INSURANCE_CONTAINER_TIMEDESC_SKELETON, StarterPackManager.Instance.InsuredPercentage * 100, Util.ConvertToDuration(StarterPackManager.Instance.TimeLeft));
		}else {
			insuranceContainerDesc.text = string.Format(INSURANCE_CONTAINER_GAMEDESC_SKELETON, StarterPackManager.Instance.InsuredPercentage * 100, StarterPackManager.Instance.InsuredGameCount);
		}
	    actualPrice.text = "" + StarterPackManager.Instance.SaleAmount; 
        buyButtonLabel.text = "Rs."+ StarterPackManager.Instance.NewPrice;

        // The strikethrough line is sized from the price text's character count, so this must run
        // after actualPrice.text is set.
        actualPrice.gameObject.GetComponent<LabelStrikethroughController>().ResizeLine(actualPrice.text.Length);
        string giftNames = getGiftNames(StarterPackManager.Instance.FreeGiftMap);
        string finalSkeleton = GIFTS_CONTAINER_DESC_SKELETON_FIRST + giftNames + GIFTS_CONTAINER_DESC_SKELETON_SECOND;
        giftsContainerDesc.text = string.Format(finalSkeleton, StarterPackManager.Instance.FreeGiftsWorth);
    }

    /// <summary>
    /// Builds a comma-joined list of gift display names from GiftManager's config, ending in a
    /// space. For three gifts A, B, C it returns "A,B,C ", for one gift "A ", and for an empty map
    /// an empty string.
    /// </summary>
    string getGiftNames(Dictionary<string, GiftConsumables> cgm)
    {
        string stringVal = string.Empty;int i = 1;
        foreach (KeyValuePair<string, GiftConsumables> entry in cgm)
        {
            string giftId = entry.Key;
            // i <= cgm.Count holds for every entry, since i starts at 1 and rises once per entry.
            if (cgm.Count > 1 && i<=cgm.Count )
            {
                stringVal += GiftManager.Instance.giftConfigMap[giftId].name;
                if (i != cgm.Count)
                {
                    stringVal+= ",";
                }
                else
                {
                    stringVal += " ";
                }
                i++;
            }
            else if (cgm.Count == 1)
            {
                //Handle for 1 
                stringVal += GiftManager.Instance.giftConfigMap[giftId].name + " ";
            }
            
        }
        return stringVal;
        
    }

	/// <summary>
	/// True shows the offer. False shows the post-buy view, puts the market place into purchase
	/// mode and destroys the market dialog four seconds later.
	/// </summary>
	public void Load(bool buyMode) {        
		buyModeWidget.gameObject.SetActive(buyMode);
		postBuyModeWidget.gameObject.SetActive(!buyMode);
		if(!buyMode) {
            GameManager.Instance.marketDialogGameObj.GetComponent<MarketPlaceController>().isInPurchaseMode = true;
			StartCoroutine(ClosePopupAysnc());
		}
	}

    public void HandleClick(GameObject go)
    {
        switch (go.name)
        {

            case "close":
                // Passes the manager's current OpenMarketPlace value, so the flag is kept rather
                // than reset. Destroy is deferred to the end of the frame, after which OnDestroy
                // clears the flag.
                ClosePopup(StarterPackManager.Instance.OpenMarketPlace);
                break;

            case "buy_btn":
                StatsManager.Instance.LogCountStats("flow", "starterpack", GameManager.Instance.GetLoadedLevelName(), "purchase", "initiate");
                // PaymentCallback runs when the payments manager reports the result; on success it
                // hides the loading container shown below.
                PaymentCallbackType callback = new PaymentCallbackType(PaymentCallback);
                GameManager.Instance.PaymentsMgr.PurchaseTypeOther = "starter";

                string productId = StarterPackManager.Instance.ProductId;
                double productPrice = StarterPackManager.Instance.NewPrice;
                GameManager.Instance.PaymentsMgr.PurchaseProductOther(productId, productPrice, callback);
                GameManager.Instance.marketDialogGameObj.GetComponent<MarketPlaceController>().EnableLoadingContainer(true);  
                break;

            default:
                break;
        }
    }




    public void PaymentCallback(bool success) {
        // Success hides the loader and switches to the post-buy view; failure destroys the whole
        // market dialog at once.
        if(success) {
            GameManager.Instance.marketDialogGameObj.GetComponent<MarketPlaceController>().SetMarketPlaceTabStatement(false);
            StatsManager.Instance.LogCountStats("flow", "starterpack", GameManager.Instance.GetLoadedLevelName(), "purchase", "success");
            StarterPackManager.Instance.DisableStarterPackIcon();
			GameManager.Instance.ShowIAPAnimation(null,null);
			GameManager.Instance.marketDialogGameObj.GetComponent<MarketPlaceController>().EnableLoadingContainer(false);
            Load(false);
        }else{
            Destroy(GameManager.Instance.marketDialogGameObj);
        }
    }

    /// <summary>
    /// Waits four seconds of scaled time, then destroys the market dialog. As a coroutine on this
    /// component, it stops if this dialog is destroyed first.
    /// </summary>
    IEnumerator ClosePopupAysnc() {
        yield return new WaitForSeconds(4);
        Destroy(GameManager.Instance.marketDialogGameObj);
    }

    //Only Closing Starter Pack not Market Place

	public void ClosePopup() {
        // Destroy is deferred, so the next line still runs, and OnDestroy follows at the end of
        // the frame.
        Destroy(this.gameObject);
        StarterPackManager.Instance.OpenMarketPlace = false;
	}

    //Only Closing Starter Pack not Market Place and then Open Market Pace if true
    public void ClosePopup(bool showMarket)
    {
        ClosePopup();
        StarterPackManager.Instance.OpenMarketPlace = showMarket;
    }

    void OnDestroy() {
        if(StarterPackManager.Instance.OpenMarketPlace) {
            StarterPackManager.Instance.OpenMarketPlace = false;
        }
    }

    /// <summary>
    /// Shows the gift container that matches the map size and loads the gifts into it. Counts
    /// outside one to four show the default container with nothing loaded.
    /// </summary>
    private void LoadGiftContainer()
    {
        int giftCount = StarterPackManager.Instance.FreeGiftMap.Count;

        switch (giftCount)
        {
            case 1:
                //Load on respective controller
                Util.SetActive(OneGiftContainer.gameObject, true);
                OneGiftContainer.LoadGifts(StarterPackManager.Instance.FreeGiftMap);
                break;
            case 2:
                Util.SetActive(TwoGiftContainer.gameObject, true);
                TwoGiftContainer.LoadGifts(StarterPackManager.Instance.FreeGiftMap);

                break;
            case 3:
                Util.SetActive(ThreeGiftContainer.gameObject, true);
                ThreeGiftContainer.LoadGifts(StarterPackManager.Instance.FreeGiftMap);

                break;
            case 4:
                Util.SetActive(ThreeGiftContainer.gameObject, true);
                ThreeGiftContainer.LoadGifts(StarterPackManager.Instance.FreeGiftMap);

                break;
            default:
                Util.SetActive(defaultContainer.gameObject, true);
                break;
        }
    }

}
