/*
 * Runs the chip market popup, with a tab of buyable packages and a free-chips tab for Facebook
 * invites. OnEnable takes the PaymentsManager and shows the sale banner if a sale is on. Start,
 * which Unity calls after OnEnable, uses that manager to lay out one item per valid package and
 * wire the buttons. A package click hides the market and checks the "twice is nice" eligibility.
 * It then starts the purchase, and the payment callback closes the popup. Tab switches and the
 * close call log flow stats. isFreeChipLimitOpened pairs each "limit_reached" view with one close
 * event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MarketPlaceBehavior : MonoBehaviour 
{
	private const string STORE_CUSTOM = "store";
    public UIButton freeChipsButton;
    public UIButton buyChipsButton;
    public UIButton marketPlaceBackButton;
    public UIButton inviteButton;
    public GameObject iapItemPrefab;

	public UIButton fbLogin;
	public UILabel fbLoginChipAmount;
    public UISprite chipsAddedSprite;
    public UILabel chipsAddedLabel;
	public UILabel textMarketPlaceTop;
    public UISprite fallingChip;
    public UILabel freeChipsStatement;
	public UILabel marketTabStatement;
	public UIWidget saleBanner;
    public UIWidget freeChipsTab;
    public UIWidget buyChipsTab;
    public UIWidget marketPlaceTab;
	public UIWidget annonMode;
	public UIWidget fbMode;
	public UIWidget starterTab;
	public UIWidget blackBg;
    public UIWidget marketPlaceWidget;
    public GameObject loadingContainer;
	public UIWidget loader;

    PaymentsManager mgr;

	/// <summary>
	/// This value goes into the view and close stats. It is "sale" once DisplaySaleBanner finds an
	/// active sale.
	/// </summary>
	string marketMode = "buy chips";
	public bool isFreeChipLimitOpened;
	
	void OnEnable()
	{
		// mgr must be set here, before Start, because InitPackages reads it.
		mgr = GameManager.Instance.PaymentsMgr;
		DisplaySaleBanner();
	}

	void OnDisable()
	{

	}

	// custom animation is shown. The complex popup must NOT be visible.
	public void HideBlackBg()
	{
		blackBg.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Callers turn on the black background first. ShowChipsAddedMsg then shows the message for two
	/// seconds.
	/// </summary>
	public void DoChipsAddedSequence(double chips)
	{
		blackBg.gameObject.SetActive(true);
		StartCoroutine(ShowChipsAddedMsg(chips));
	}
	
	public void DoFreeChipsMsg(string msg)
	{
		blackBg.gameObject.SetActive(true);
		StartCoroutine(ShowChipsAddedMsg(0, msg));
	}
	
	IEnumerator ShowChipsAddedMsg(double chips, string msg = "")
	{
		chipsAddedSprite.gameObject.SetActive(true);

		SoundManager.Instance.PlaySound("sfx/FbInviteChipsAdded");

		// A non-empty msg replaces the chip amount text. DoFreeChipsMsg uses this path and passes
		// 0 chips.
		if(msg.Length > 0)
		{
			chipsAddedLabel.text = msg;
		}
		else
		{
			chipsAddedLabel.text = Util.GetAbbreviatedValueForAmount(chips, 5, false, true) + " chips has been added to your balance."; 
		}
		
		// After the two-second message, the invite dialog opens with friends preselected.
		yield return new WaitForSeconds(2f);
		chipsAddedSprite.gameObject.SetActive(false);
		MFSManager.Instance.ShowInvitableFriendsPreselected();
	}
	
	void Start()
	{
		InitPackages();
		loader.gameObject.SetActive(false);
		textMarketPlaceTop.text = "Default Dynamic Text on Top!";

		UIEventListener.Get(freeChipsButton.gameObject).onClick += HandleMarketClick;
        UIEventListener.Get(buyChipsButton.gameObject).onClick += HandleMarketClick;
        UIEventListener.Get(marketPlaceBackButton.gameObject).onClick += HandleMarketClick;
        UIEventListener.Get(inviteButton.gameObject).onClick += HandleMarketClick;
        UIEventListener.Get(fbLogin.gameObject).onClick += HandleMarketClick;

        // modify the UI accordingly.
        if(GameManager.Instance.GetRunTimeEarningActivity() == EarningActivity.NORMAL)
		{				
			LevelData levelData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);

			// annon mode or not
			if(LoginManager.Instance.LoginNetwork == LoginType.ANON && !blackBg.gameObject.activeSelf)
			{
				annonMode.gameObject.SetActive(true);
				fbMode.gameObject.SetActive(false);
				fbLoginChipAmount.text = "Get " + Util.GetAbbreviatedValueForAmount((uint)levelData.maxDailyBonus, 5, true, true) 
					+ " Chips On First Login";
			}

            // The invite button is hidden on both paths. Only the statement text changes,
            // depending on whether the Facebook friends list has loaded.
            inviteButton.gameObject.SetActive(false);
            freeChipsStatement.text = "You have invited all your friends today,\nCome back tomorrow."; 

            if (!MFSManager.Instance.fbInviteFriendsListLoadComplete)
            {
                inviteButton.gameObject.SetActive(false);
                freeChipsStatement.text = "Fetching FB friends, please comeback in a while.";
            }
		}
		else if(GameManager.Instance.GetRunTimeEarningActivity() == EarningActivity.ONLYBUY)
		{
			// In buy-only mode, both tab buttons are hidden.
			Util.SetActive(buyChipsButton.gameObject, false);
			Util.SetActive (freeChipsButton.gameObject, false);
		}

		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "marketplace", marketMode, "view");

		Util.SetActive (starterTab.gameObject, false);
	}
	

	public void DisplaySaleBanner()
	{
		if(mgr.IsSaleOn())
		{
			marketTabStatement.text = "LIMITED TIME SALE! EXPIRES SOON!";
			saleBanner.gameObject.SetActive(true);
			marketMode = "sale";
		}
	}
	
	void InitPackages()
	{
        // Items are laid out 120 apart from x -180 on row y 55. After the fourth item, x resets to
        // -180 and y moves to -65. Items 1 to 4 sit at -180, -60, 60 and 180, and item 5 starts
        // the second row at -180. Every item from the fifth on shares that second row.
        int countPackages = 1;
        float packageX = -180f;
        float packageY = 55f;
        
		// initalize packages
		PaymentItem[] packages = mgr.GetValidPackages();
		foreach(PaymentItem package in packages)
		{
            GameObject obj = NGUITools.AddChild(buyChipsTab.gameObject, iapItemPrefab) as GameObject;
            obj.transform.localPosition = new Vector3(packageX, packageY);
            // countPackages is 1-based, so the first package gets index 1.
            obj.GetComponent<IAPItemController>().LoadInfo(package, (uint)countPackages);
            packageX += 120f;

            // make second row
            if(countPackages == 4)
            {
                packageX = -180f;
                packageY = -65f;
            }

            countPackages++;
		}
    }

    public void HandleIAPPackageClick(int itemIdx)
    {
        Util.LogError ("Purchasing Item index = " + itemIdx);
		marketPlaceWidget.gameObject.SetActive(false);
		// Eligibility is checked before PurchaseProduct, so the flag is already set when the
		// purchase flow runs.
		loadingContainer.SetActive(true);	
		CheckTwiceIsNiceFlow();     
		PaymentCallbackType call = new PaymentCallbackType(PaymentCallback);             
        GameManager.Instance.PaymentsMgr.PurchaseProduct(itemIdx, call);
    }

	// Check if user is eligible for twice is nice offer.
	public void CheckTwiceIsNiceFlow()
	{
		ulong lastPaidTime = GameManager.Instance.GetUser().lastPaidTime;
		JsonData tinf_e = RuntimeManager.Instance.GetFlag("tinf_e");
		JsonData tinf_i = RuntimeManager.Instance.GetFlag ("tinf_i");

		if(tinf_e == null || tinf_i == null)
		{
			return;
		}

		// tinf_i is the minimum gap in days. Whole days are counted by integer division by 86400
		// seconds. A 200000-second gap gives 2 days, which is eligible when tinf_i is 2 and tinf_e
		// is true.
		int tiniInDays = ((int)tinf_i);
		ulong nowSecs = GameManager.Instance.GetServerTime() - lastPaidTime;
		int daysFromLastPayment = (int) (nowSecs / 86400);	// 60 * 60 * 24
		if((bool)tinf_e == true && daysFromLastPayment >= tiniInDays)
		{
			// This only ever sets the flag to true. It never clears it.
			GameManager.Instance.isElligibleForTwiceIsNice = true;
		}
	}

	public void PaymentCallback(bool success)
	{
		if(success)
		{
			GameManager.Instance.ShowIAPAnimation(null, null);
		}
		// The popup closes whether or not the payment succeeded.
		ClosePopup();
	}

	/// <summary>
	/// Finds the level the balance would reach after a package is added, and returns that level's
	/// maxDailyBonus.
	/// </summary>
	double GetNewDBValue(double package)
	{
		double newChipsValue = GameManager.Instance.GetUser().ChipsCur + package;		
		uint level = GameManager.Instance.GetUser().level;
		LevelData data = GameManager.Instance.GetLevelData(level);
		// The loop walks up to the first level whose startingBal is at least the new balance, then
		// steps back one. Suppose 900 chips plus 100 gives 1000, with startingBal 800 at level 4
		// and 1200 at level 5. The loop stops at 5 and returns level 4's bonus. If the levels run
		// out (null), it steps back to the last existing level.
		while(data.startingBal < newChipsValue)
		{
			level++;
			data = GameManager.Instance.GetLevelData(level);
			if(data == null)
			{
				break;
			}
		}

		level--;
		// level is unsigned, so this clamps only 0 up to 1.
		if(level <= 0)
			level = 1;

		data = GameManager.Instance.GetLevelData(level);

		return data.maxDailyBonus;
	}

	/// <summary>
	/// The free-chips tab is chosen only when that mode was requested and no sale is on. Otherwise
	/// a given dialogMsg replaces the statement and hides the sale banner.
	/// </summary>
	public void ShowTab(string dialogMsg = "")
	{
		marketPlaceTab.gameObject.SetActive(true);

		// show free chips on normal earning activity
		if(GameManager.Instance.marketDialogMode == MarketTab.FREECHIPSTAB && !mgr.IsSaleOn())
		{
			OpenFreeChipsTab();
            Util.LogError("Free Chips tab opening");
		}
		else
		{
			if(!string.IsNullOrEmpty(dialogMsg))
			{
				marketTabStatement.text = dialogMsg;
				saleBanner.gameObject.SetActive (false);
			} 
			LogActiveTab();
		}
	}

	public void LogActiveTab()
	{
		// The "view" event is logged when the free tab is showing with fewer invitable friends
		// than DEFAULT_INVITE_COUNT. The flag then lets exactly one matching "close" event follow,
		// either on switching to the buy tab or in ClosePopup.
		if (freeChipsTab.gameObject.activeSelf 
		    && MFSManager.Instance.GetValidInvitableFriendsCount () < Globals.DEFAULT_INVITE_COUNT)
		{
			isFreeChipLimitOpened = true;
			StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "marketplace", "free chips", "limit_reached", "view");
		}

		if (buyChipsTab.gameObject.activeSelf && isFreeChipLimitOpened == true)
		{
			isFreeChipLimitOpened = false;
			StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "marketplace", "free chips", "limit_reached", "close");
		}
	}
	
	void DoInviteFlow()
	{
		Util.ToggleTab(freeChipsTab, buyChipsTab, null);
		Util.ToggleButtons(freeChipsButton, buyChipsButton);

		// handle fb invite request
		if(MFSManager.Instance.GetValidInvitableFriendsCount() >= Globals.DEFAULT_INVITE_COUNT 
			&& MFSManager.Instance.fbInviteFriendsListLoadComplete && LoginManager.Instance.LoginNetwork == LoginType.FB)
		{
			blackBg.gameObject.SetActive(true);
			MFSManager.Instance.ShowInvitableFriendsPreselected();
		}
	}
	
	void MoveToBuyChips()
	{
		HideBlackBg ();
		Util.ToggleTab(buyChipsTab, freeChipsTab, null);
		Util.ToggleButtons(freeChipsButton, buyChipsButton);
	}
	
	void OpenFreeChipsTab()
	{
		DoInviteFlow();
	}
	
	public void HandleMarketClick(GameObject go)
	{
		// The cases match the button GameObject names wired in Start. Clicking the tab that is
		// already open does nothing.
		switch (go.name) 
		{
		    case "free_chips_but":
				if(!freeChipsTab.gameObject.activeSelf)
				{
					OpenFreeChipsTab();
				}
			    break;
				
		    case "buy_chips_but":
			    if(!buyChipsTab.gameObject.activeSelf)
			    {
				    Util.ToggleTab(buyChipsTab, freeChipsTab, null);
				    Util.ToggleButtons(freeChipsButton, buyChipsButton);
					LogActiveTab();
			    };
			    break;
			    
		    case "market_place_back_but":
				GameManager.Instance.ShowLevelUpAnimation();
				GoogleAnalytics.Instance.LogScreen(GameManager.Instance.GetLoadedLevelName(), "");
			    ClosePopup();
			    break;
			        
		    case "fb_button":
				ClosePopup();
				if(MFSManager.Instance.lcbMode)
				{
					StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "lcb", "fb", "attempt", "", GameManager.Instance.GetUser().level, 0, GameManager.Instance.GetUser().ChipsCur, 0);
				}
				// attempt fb migration
			    MigrationManager.Instance.checkMigrate(4);
			    ClosePopup();
			    break;
		}
	}

	public void ClosePopup()
	{
		// Destroy is deferred to the end of the frame, so the stats calls below still run.
		if(this.gameObject != null)
		{
			Destroy(this.gameObject);
		}
		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "marketplace", marketMode, "close");

		if(isFreeChipLimitOpened == true)
		{
			isFreeChipLimitOpened = false;
			StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "marketplace", "free chips", "limit_reached", "close");
		}
	}
}
