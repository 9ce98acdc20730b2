/*
 * Runs the market popup. It keeps an ordered list of tab names, picks the two-, three- or four-tab
 * container that fits the list's length, and binds each ButtonGroupController in that container to
 * a MarketTab in tabMap. It then fills one clipped scroll panel with the content of the chosen
 * tab: the IAP package grid, free chips, insurance or starter pack. Awake builds the default list
 * and applies the current insurance and starter-pack states by calling OnNotify directly. Start
 * builds the tabs and subscribes to NotificationManager, so later events add or remove tabs and
 * rebuild them. Destroying the object unregisters those observers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MarketPlaceController : MonoBehaviour, IDisposable, IReceiver {

	public GameObject tabPrefab;
	public UIButton marketPlaceBackButton;
	public UIWidget marketPlaceWidget;
	public GameObject loadingContainer;
	public GameObject displayArea;
	public UILabel marketTabStatement;
	public UIWidget saleBanner;
	public UISprite chipsAddedSprite;
	public UILabel chipsAddedLabel;
	public GameObject iapItemPrefab;
	public GameObject freeChipsTabPrefab;
	public GameObject InsuranceUIPrefab;
	public GameObject StarterPackUIPrefab;

	private GameObject tabContainer;
	public UIWidget twoTabContainer;
	public UIWidget threeTabContainer;
	public UIWidget fourTabContainer;
	public UILabel twotab_buychips_message;
	public UILabel threetab_buychips_message;
	public UILabel fourtab_buychips_message;
	public UILabel notab_buychips_message;
	public UILabel marketPlaceMessage;
	private string tab_message;
	private GameObject container;
	public UIWidget blackBg;

	public bool isInPurchaseMode = false;
	public int marketPlaceNumtabs;
	private MarketTab currentActiveTab = MarketTab.NONE;
	public List<string> marketPlaceTabContents = new List<string>();

	private Dictionary<MarketTab, ButtonGroupController> tabMap = new Dictionary<MarketTab, ButtonGroupController>();

	private int NO_OF_PACKAGES_IN_A_ROW = 4;
	private PaymentsManager mgr;
	private string marketMode = "buy chips";

	/// <summary>
	/// Write-only; the stored text decides the tab the CurrentTab setter picks and the text of the
	/// buy-chips labels.
	/// </summary>
	public string Oor_Message {

		set {
			tab_message = value;
		}

	}

	void OnEnable () {
		mgr = GameManager.Instance.PaymentsMgr;
	}

	void OnDisable () {
	}

	public MarketTab CurrentTab
	{
		get { return currentActiveTab; }
		// A non-empty tab_message forces the buy-chips tab, and a listed starter-pack tab comes
		// next; only otherwise is the given value kept. In Awake tab_message is still null, and
		// null != string.Empty, so assigning NONE there stores BUYCHIPSTAB.
		set
		{
			if(tab_message != string.Empty){
				currentActiveTab = MarketTab.BUYCHIPSTAB;
			} else if(marketPlaceTabContents.Contains(Constants.MARKET_UI_TAB_NAMES[MarketTab.STARTERPACKTAB])){
				currentActiveTab = MarketTab.STARTERPACKTAB;
			} else {
				currentActiveTab = value;
			}
		}
	}
		
	void Awake () {
		Util.Log("Awake Triggered");
		CurrentTab = MarketTab.NONE;
		LoadDefaultMarketPlaceDetails();
		// These direct calls run before Start subscribes the observer, so the popup opens with the
		// current insurance and starter-pack states; with tabMap still empty, a false state
		// returns early.
		OnNotify(GameEvent.DISPLAY_INSURANCE, new LitJson.JsonData(InsuranceManager.Instance.ShowInsurancePack));
		OnNotify(GameEvent.DISPLAY_STARTERPACK, new LitJson.JsonData(StarterPackManager.Instance.ShowStarterPack));

		this.name = GameManager.Instance.marketDialog.name;
		UIEventListener.Get(marketPlaceBackButton.gameObject).onClick += HandleMarketClick;
	}

	void Start () {
		Util.Log("Start Triggered");
		GenerateTabs();
		AddObservers();
	}

	public void HideBlackBg(){
		blackBg.gameObject.SetActive(false);
	}

	/// <summary>
	/// Raises the black background, then runs the two-second chips message; HideBlackBg is the only
	/// shown way to lower it.
	/// </summary>
	public void DoChipsAddedSequence(double chips){
		blackBg.gameObject.SetActive(true);
		StartCoroutine(ShowChipsAddedMsg(chips));
	}
	//this should be called when the type is set as none in TABDETAILS
	public void SetMarketPlaceTabStatement(bool state)
	{
		marketTabStatement.gameObject.SetActive(state);
	}

	/// <summary>
	/// Buy-chips is always added first, which the index-1 inserts in AddTab depend on.
	/// </summary>
	private void LoadDefaultMarketPlaceDetails(){
		marketPlaceTabContents.Clear();
		EarningActivity earningType = GameManager.Instance.GetRunTimeEarningActivity();
		AddTab(MarketTab.BUYCHIPSTAB);

		if(earningType == EarningActivity.ACTIVE_VIDEO) {
			AddTab(MarketTab.FREECHIPSTAB);
		}
		Util.Log("Loading default market place tabs");
	}

	/// <summary>
	/// Keeps the order buy-chips, insurance, starter pack, free chips, whatever order the tabs
	/// arrive in. Example: from [Buy, Free], adding the starter pack inserts at 1 to give [Buy,
	/// Starter, Free]; adding insurance then inserts at 1 to give [Buy, Insurance, Starter, Free].
	/// A tab already in the list is ignored.
	/// </summary>
	private void AddTab(MarketTab tab){
		if(!marketPlaceTabContents.Contains(Constants.MARKET_UI_TAB_NAMES[tab]))
		{
			switch(tab)
			{
				case MarketTab.BUYCHIPSTAB:
					marketPlaceTabContents.Insert(0, Constants.MARKET_UI_TAB_NAMES[tab]);
					break;
				case MarketTab.INSURANCETAB:
					marketPlaceTabContents.Insert(1, Constants.MARKET_UI_TAB_NAMES[tab]);
					break;
				case MarketTab.STARTERPACKTAB:
					int index = marketPlaceTabContents.Contains(Constants.MARKET_UI_TAB_NAMES[MarketTab.INSURANCETAB]) ? 2 : 1;
					marketPlaceTabContents.Insert(index, Constants.MARKET_UI_TAB_NAMES[tab]);
					break;
				case MarketTab.FREECHIPSTAB:
					marketPlaceTabContents.Add(Constants.MARKET_UI_TAB_NAMES[tab]);
					break;
				default:
					Util.LogError("Unknow Tab requested for add " + tab);
					break;
			}
		}
		// The count is refreshed even when nothing was added, because GenerateTabs picks its
		// container by this value.
		marketPlaceNumtabs = marketPlaceTabContents.Count;
	}

	private void RemoveTab(MarketTab tab){
		if(marketPlaceTabContents.Contains(Constants.MARKET_UI_TAB_NAMES[tab]))
		{
			marketPlaceTabContents.Remove(Constants.MARKET_UI_TAB_NAMES[tab]);
		}
		marketPlaceNumtabs = marketPlaceTabContents.Count;
	}

	/// <summary>
	/// A non-empty msg replaces the default text. The sprite stays up for two seconds, and then the
	/// friend invite list opens.
	/// </summary>
	IEnumerator ShowChipsAddedMsg(double chips, string msg = "") {
		chipsAddedSprite.gameObject.SetActive(true);
		SoundManager.Instance.PlaySound("sfx/FbInviteChipsAdded");
		if(msg.Length > 0){
			chipsAddedLabel.text = msg;
		} else {
			chipsAddedLabel.text = Util.GetAbbreviatedValueForAmount(chips,5, false, true) + " chips has been added to your balance.";
		}
		yield return new WaitForSeconds(2);
		chipsAddedSprite.gameObject.SetActive(false);

		MFSManager.Instance.ShowInvitableFriendsPreselected();
	}

	/// <summary>
	/// Skips the tab when the user has insurance but the packages never arrived after three or more
	/// retries and the user holds no insurance data, or when the insurance message failed.
	/// </summary>
	public bool shouldSkipInsuranceTab() {
		if(GameManager.Instance.HasInsurance && !InsuranceManager.Instance.insurancePackagesFetched() &&
			InsuranceManager.Instance.insuranceRetryCount >= 3 && GameManager.Instance.GetUser().insuranceUd == null) {
			//Buy Premium Insurance shows an error and there is no details in the backend
			return true;
		}

		if(InsuranceManager.Instance.insuranceMessageError) {
			//Buy Insurance message error!!
			return true;
		}
		//Everything else
		return false;
	}

	/// <summary>
	/// Hides every tab container and clears tabMap, so GenerateTabs rebuilds the mapping from
	/// scratch.
	/// </summary>
	private void ResetAllTabs(){
		twoTabContainer.gameObject.SetActive(false);
		threeTabContainer.gameObject.SetActive(false);
		fourTabContainer.gameObject.SetActive(false);
		tabContainer = null;
		tabMap.Clear();
	}

	public void GenerateTabs(){
		ResetAllTabs();

		// One tab shows the buy-chips content with no tab strip. Any count other than 1 to 4
		// leaves tabContainer null, so no tabs are bound.
		switch(marketPlaceNumtabs)
		{
			case 1:
				displaySingleTabContent("");
			break;
			case 2:
				twoTabContainer.gameObject.SetActive(true);
				tabContainer = twoTabContainer.gameObject;
			break;
			case 3:
				threeTabContainer.gameObject.SetActive(true);
				tabContainer = threeTabContainer.gameObject;
			break;
			case 4:
				fourTabContainer.gameObject.SetActive(true);
				tabContainer = fourTabContainer.gameObject;
			break;
		}
		if(tabContainer != null)
		{
			// The i-th ButtonGroupController is paired with the i-th list entry, so the order of
			// the container's children must match the list order. Each container must hold at
			// least as many buttons as there are tabs.
			ButtonGroupController[] tabArray = tabContainer.GetComponentsInChildren<ButtonGroupController>();
			int i = 0;
			foreach(string tabContent in marketPlaceTabContents)
			{
				MarketTab tabName = Constants.MARKET_UI_TAB_NAMES_REVERSE[tabContent];
				tabMap[tabName] = tabArray[i];
				tabArray[i].Load(tabName);
				i++;
			}

			tabContainer.SetActive(true);
		}
	}

	private void disableBuyChipsLabel() {
		marketPlaceMessage.gameObject.SetActive(false);
	}

	private void enableOneBuyChipsLabel(){
		if(!string.IsNullOrEmpty(tab_message)) {
			marketPlaceMessage.gameObject.SetActive(true);
			marketPlaceMessage.text = tab_message;
		}
	}

	public void LoadDisplayArea(MarketTab tab){

		// Only one content panel exists at a time; the previous tab's panel is destroyed before
		// the new one is made.
		if(container != null){
			Destroy(container);
		}
        Util.Log("Tab to be considered = " + Constants.MARKET_UI_TAB_NAMES[tab]);
		container = NGUITools.AddChild(displayArea);
		container.AddComponent<UIPanel>();
		container.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
		// The panel has a soft-clipped viewport of 500 by 260 centred 40 units down, scrolls only
		// vertically, and draws at depth 200 on the Popup sorting layer.
		container.GetComponent<UIPanel>().SetRect(0,-40,500,260);

		container.AddComponent<UIScrollView>();
		container.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		container.GetComponent<UIPanel>().depth = 200;
		container.GetComponent<UIPanel>().sortingLayerName = "Popup";

		notab_buychips_message.gameObject.SetActive(false);

		// The field is written directly here, so the overrides in the CurrentTab setter do not
		// apply to a tab the user picks.
		currentActiveTab = tab;
		Util.Log("Current Active Tab= " + CurrentTab);

		if(tabMap.ContainsKey(CurrentTab)) {
			tabMap[CurrentTab].EnableTab(true);
		} else {
			Util.LogError("Unable to load display area for : "+ CurrentTab);
		}

		// Every tab other than the one just selected is shown as inactive.
		foreach(KeyValuePair<MarketTab, ButtonGroupController> it in tabMap)
		{
			if(it.Key != tab) {
				it.Value.DisableTab();
			}
		}

		disableBuyChipsLabel();
		switch(tab){
			case MarketTab.BUYCHIPSTAB:
				Util.Log("Invoking Buy Chips UI ");
				enableOneBuyChipsLabel();
				marketTabStatement.text = "MORE CHIPS,MORE FUN!";
				InitPackages();
				break;
			case MarketTab.FREECHIPSTAB:
				Util.Log("Invoking Free Chips UI");
				marketTabStatement.text = "MORE CHIPS,MORE FUN!";
                GoogleAnalytics.Instance.LogScreen("free_chips");
                FreeChipsFlow();
				break;
			case MarketTab.INSURANCETAB:
				Util.Log("Invoking Insurance UI");
				marketTabStatement.text = "GET CHIPS BACK WHEN YOU LOSE!";
				LoadInsuranceUI();
				break;
			case MarketTab.STARTERPACKTAB:
				Util.Log("Invoking StarterPack UI method");
				marketTabStatement.text = "LIMITED TIME OFFER!";
                GoogleAnalytics.Instance.LogScreen("starter_pack");
                LoadStarterPackUI();
                break;
        
		}
    }

    //will be called when there are more than 4 packages or only one tab.
    public void displaySingleTabContent(string dialogMsg = "")
	{
		Util.Log("Displaying Single Tab Content without the tab");
		if(container != null)
		{
			Destroy(container);
		}

		container = NGUITools.AddChild(displayArea);
		container.AddComponent<UIPanel>();
		container.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
		container.GetComponent<UIPanel>().SetRect(0,-40,500,260);

		container.AddComponent<UIScrollView>();
		container.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
		container.GetComponent<UIPanel>().depth = 200;
		container.GetComponent<UIPanel>().sortingLayerName = "Popup";
		container.transform.localPosition = new Vector3(0,25,0);


		Debug.Log("CALLED DISPLAYTAB");
		notab_buychips_message.gameObject.SetActive(true);
		notab_buychips_message.text = tab_message;
		notab_buychips_message.gameObject.transform.localPosition = new Vector3(0,110,0);

			
		marketTabStatement.text = "MORE CHIPS,MORE FUN!";
		InitPackages();
	}

	public void ShowTab(string dialogMsg = "")
	{
		Util.Log("Entering ShowTab: Param = " + dialogMsg);
		// The stored message later makes the CurrentTab setter choose the buy-chips tab.
		tab_message = dialogMsg;
		Util.Log("Marketplace num tabs="+ marketPlaceNumtabs);
		if(marketPlaceNumtabs > 1){
			// With no message, a starter pack that is owned and not yet consumed becomes the tab
			// to open.
			if(GameManager.Instance.HasStarter && !StarterPackManager.Instance.Consumed && dialogMsg == ""){
				GameManager.Instance.marketDialogMode = MarketTab.STARTERPACKTAB;
			}

			// Falls back to the buy-chips tab when the requested tab is not shown.
			if(tabMap.ContainsKey(GameManager.Instance.marketDialogMode)) {
				tabMap[GameManager.Instance.marketDialogMode].EnableTab();
			} else {
				if(tabMap.ContainsKey(MarketTab.BUYCHIPSTAB))
					tabMap[MarketTab.BUYCHIPSTAB].EnableTab();
			}
		}

		if(GameManager.Instance.marketDialogMode == MarketTab.BUYCHIPSTAB || mgr.IsSaleOn()) {
			if(!string.IsNullOrEmpty(dialogMsg)) {
			}
		}
	}

	private void LoadStarterPackUI() {
		// The prefab's close button is turned off while the clone is made, so the instance has no
		// close button, and is then turned back on for other users of the prefab.
		StarterPackUIPrefab.GetComponent<StarterPackDialogBehavior>().closeButton.gameObject.SetActive(false);
		GameObject starterPackUI = NGUITools.AddChild(container, StarterPackUIPrefab);
		StarterPackUIPrefab.GetComponent<StarterPackDialogBehavior>().closeButton.gameObject.SetActive(true);
		starterPackUI.transform.localPosition = StarterPackUIPrefab.transform.localPosition;
		starterPackUI.transform.localScale = StarterPackUIPrefab.transform.localScale;

		// A consumed pack shows the post-purchase widget instead of the buy widget.
		if(StarterPackManager.Instance.Consumed) {
			starterPackUI.GetComponent<StarterPackDialogBehavior>().buyModeWidget.gameObject.SetActive(false);
			starterPackUI.GetComponent<StarterPackDialogBehavior>().postBuyModeWidget.gameObject.SetActive(true);
		}
	}

	private void LoadInsuranceUI()
    {
		GameObject insuranceUI = NGUITools.AddChild(container, InsuranceUIPrefab);
		insuranceUI.transform.localPosition = freeChipsTabPrefab.transform.localPosition;
	}

	private void FreeChipsFlow() {
		GameObject freeChipsUI = NGUITools.AddChild(container, freeChipsTabPrefab);
		freeChipsUI.transform.localPosition = freeChipsTabPrefab.transform.localPosition;
		freeChipsUI.transform.localScale = freeChipsTabPrefab.transform.localScale;
		freeChipsUI.GetComponent<FreeChipsTabController>().Load();
	}

	/// <summary>
	/// Lays the packages out four to a row, 114 units apart, and moves each new row 115 units down.
	/// Example: items 1 to 4 sit at x = -173, -59, 55 and 169 with y = 15; after item 4, 4 % 4 == 0
	/// resets x, and item 5 goes to (-173, -100).
	/// </summary>
	private void InitPackages(){
		float x = -173;
		float y = 15;
		uint j = 1;

		UnityIAPManager.GetInstance().UpdateIAPInfo();
		PaymentItem[] packages = UnityIAPManager.GetInstance().GetValidPackages();
		int maxItemIdx = packages.Length;

		foreach(PaymentItem item in packages) {
			GameObject iapItem = NGUITools.AddChild(container, iapItemPrefab);
			iapItem.transform.localPosition = new Vector3(x,y,0);
			iapItem.transform.localScale = iapItemPrefab.transform.localScale;
			// The drag component lets a drag that starts on an item scroll the panel.
			iapItem.AddComponent<UIDragScrollView>();
			iapItem.GetComponent<UIDragScrollView>().scrollView = container.GetComponent<UIScrollView>();
			// j is 1-based, so the first item gets index 1.
			iapItem.GetComponent<IAPItemController>().LoadInfo(item,j);
			x += 114;
			var extention = ((j)%NO_OF_PACKAGES_IN_A_ROW);
			if(extention == 0)
			{
				x = -173;
				y -= 115;
			}

			// Only the last valid package gets the best-deal sprite.
			if(maxItemIdx == j) {
				iapItem.GetComponent<IAPItemController>().SetBestDealSprite();
			}
			j++;
		}
	}

	public void DisplaySaleBanner(){
		if (mgr.IsSaleOn ()) {
			marketTabStatement.text = "LIMITED TIME SALE! EXPIRES SOON!";
			saleBanner.gameObject.SetActive (true);
			marketMode = "sale";
		}
	}

	/// <summary>
	/// The loading view and the market widget are always shown one at a time.
	/// </summary>
	public void EnableLoadingContainer(bool state){
		marketPlaceWidget.gameObject.SetActive(!state);
		loadingContainer.SetActive(state);
	}

	public void HandleIAPPackageClick(int itemIdx)
	{
		Util.LogError("Purchasing Item index = " + itemIdx);
		EnableLoadingContainer(true);
		// Eligibility is checked before the purchase starts.
		CheckTwiceIsNiceFlow();
		PaymentCallbackType callback = new PaymentCallbackType(PaymentCallback);
		GameManager.Instance.PaymentsMgr.PurchaseProduct(itemIdx,callback);
	}

	/// <summary>
	/// The popup closes whether or not the purchase succeeded; the IAP animation plays only on
	/// success.
	/// </summary>
	public void PaymentCallback(bool success){
		if(success){
			GameManager.Instance.ShowIAPAnimation(null,null);
		}
		ClosePopup ();
	}

	public void CheckTwiceIsNiceFlow() {
		ulong lastPaidTime = GameManager.Instance.GetUser().lastPaidTime;
		LitJson.JsonData twiceIsNiceEnabled = RuntimeManager.Instance.GetFlag("tinf_e");
		LitJson.JsonData twiceIsNiceDaysDiff = RuntimeManager.Instance.GetFlag("tinf_i");
		// If either runtime flag is missing, the check stops and the eligibility flag is not
		// touched.
		if(twiceIsNiceEnabled == null || twiceIsNiceDaysDiff == null)
			return;
		int numDays = (int)twiceIsNiceDaysDiff;
		
		ulong secondsSinceLastPaid = GameManager.Instance.GetServerTime() - lastPaidTime;

		// Whole days since the last payment, rounded down. Example: 277200 seconds is 3.2 days,
		// which gives 3, so the user qualifies when tinf_i is 3 or less.
		int totalDaysSinceLastPurchase = (int)(secondsSinceLastPaid/86400);

		// This only ever sets the flag to true; nothing here clears it.
		if((bool)twiceIsNiceEnabled == true && totalDaysSinceLastPurchase >= numDays ){
			GameManager.Instance.isElligibleForTwiceIsNice = true;
		}
	}

	//Handles the close button click
	public void HandleMarketClick(GameObject go)
	{
		// Dispatches by GameObject name; only the back button is handled.
		switch(go.name){
			case "market_place_back_but":
				GameManager.Instance.ShowLevelUpAnimation();
				GoogleAnalytics.Instance.LogScreen(GameManager.Instance.GetLoadedLevelName(), string.Empty);
				ClosePopup();
				// Turns the prefab's close button back on, in case LoadStarterPackUI left it off.
				StarterPackUIPrefab.GetComponent<StarterPackDialogBehavior>().closeButton.gameObject.SetActive(true);
				break;
		}
	}

	//Close the market place popup
	public void ClosePopup()
	{
		if (LobbySceneBtnBehavior.GetLotteryIconParticleSystem() != null) {
			LobbySceneBtnBehavior.GetLotteryIconParticleSystem ().Play ();
		}
		// Destroying the object runs OnDestroy, which unregisters the observers.
		Destroy(gameObject);
	}

	public void AddObservers() {
		NotificationManager.Instance.AddObserver(GameEvent.DISPLAY_INSURANCE, this);
		NotificationManager.Instance.AddObserver(GameEvent.DISPLAY_STARTERPACK, this);
	}

	public void OnNotify(GameEvent evnt, LitJson.JsonData data) {
		Util.Log("Got Event on Market place Controller : " + evnt + " event Data : " + data);
		switch(evnt) {
		case GameEvent.DISPLAY_INSURANCE:
			bool toShow = Util.GetBoolFromJsonData(data);
			// Whether the tab is shown is judged by tabMap, not by the name list, so before the
			// first GenerateTabs it always counts as not shown.
			bool showing = tabMap.ContainsKey(MarketTab.INSURANCETAB);
			if(toShow == showing) {
				return;
			}
			
			if(toShow) {
				AddTab(MarketTab.INSURANCETAB);
			} else {
				RemoveTab(MarketTab.INSURANCETAB);
			}
			
			GenerateTabs();

			Util.Log("Current active tab is "+ currentActiveTab.ToString());

			// After the rebuild, the previously active tab is highlighted again and the others are
			// dimmed, but only while the display area is active.
			if(displayArea.activeSelf) {
				tabMap[currentActiveTab].EnableTab(true);
				foreach(KeyValuePair<MarketTab, ButtonGroupController> it in tabMap)
				{
					if(it.Key != currentActiveTab) {
						it.Value.DisableTab();
					}
				}
			}
			break;
		case GameEvent.DISPLAY_STARTERPACK:
			// Starter-pack changes are ignored while a purchase is in progress.
			if(!isInPurchaseMode){
				Util.Log("Not in purchase mode");
				bool showStarterPack = Util.GetBoolFromJsonData(data);
				bool startershowing = tabMap.ContainsKey(MarketTab.STARTERPACKTAB);
				if(showStarterPack == startershowing) {
					return;
				}
				
				if(showStarterPack) {
					AddTab(MarketTab.STARTERPACKTAB);
				} else {
					RemoveTab(MarketTab.STARTERPACKTAB);
				}
				
				GenerateTabs();
				
				Util.Log("Current active tab is "+ currentActiveTab.ToString());
				
				if(displayArea.activeSelf) {
					tabMap[currentActiveTab].EnableTab(true);
					foreach(KeyValuePair<MarketTab, ButtonGroupController> it in tabMap)
					{
						if(it.Key != currentActiveTab) {
							it.Value.DisableTab();
						}
					}
				}
			}
			break;
		}
	}

	public void Dispose() {
		NotificationManager.Instance.RemoveObserver(GameEvent.DISPLAY_INSURANCE, this);
		NotificationManager.Instance.RemoveObserver(GameEvent.DISPLAY_STARTERPACK, this);
	}

	void OnDestroy() {
		Dispose();
	}
}
