// The store's prefabs: the market popup with its tabs, chip packages, starter pack, insurance and free-chips content,
// and the offers around it (twice-is-nice, rate us, the first-time question, the out-of-chips notice), the purchase
// sparkles. Names are the ones the handlers switch on.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers builders for the store's popups and offers, the sparkle prefabs, and through
	/// StoreParts the market's sub-prefabs.
	/// </summary>
	static void RegisterStore()
	{
		// The market prefab carries the clone's name, so that after MarketPlaceController.Awake renames the copy after the
		// prefab it is still found as "market_place_ui(Clone)" (MFSManager.cs:142, 184).
		Fills["market_place_ui"] = StoreMarket;
		Fills["rateUsFlowDialog"] = go => {
			// StorePopup only tags the object and hands it back; the behaviour itself must already
			// be on the prefab.
			RateUsFlowBehaviour r = StorePopup(go).GetComponent<RateUsFlowBehaviour>();
			r.msg = StoreLabel(go.transform, "msg", "");
			r.sureButton = Button(go.transform, "sure_btn");
			r.nopeButton = Button(go.transform, "nope_btn");
		};
		Fills["ftueDialog"] = go => {
			FtueDialogBehavior f = StorePopup(go).GetComponent<FtueDialogBehavior>();
			// The question text is fixed and kept in no field.
			StoreLabel(go.transform, "question", "Do you know how to play the game?");
			f.yesBtn = Button(go.transform, "yes_btn");
			f.noBtn = Button(go.transform, "no_btn");
		};
		Fills["tinfDialogBehaviour"] = go => {
			TwiceIsNiceDialogBehavior t = StorePopup(go).GetComponent<TwiceIsNiceDialogBehavior>();
			t.mainContainer = Child(go.transform, "mainContainer").AddComponent<UIWidget>();
			Transform main = t.mainContainer.transform;
			t.chipsLabel = StoreLabel(main, "chipsLabel", "");
			// The old price is a struck-through label; the new price and discount labels are
			// plain.
			t.oldRupeeValue = StoreStruck(main, "oldRupeeValue");
			t.newRupeeValue = StoreLabel(main, "newRupeeValue", "");
			t.discountLabel = StoreLabel(main, "discountLabel", "");
			t.discountBanner = StoreLabel(main, "discountBanner", "");
			t.buyBtn = Button(main, "buy_btn");
			t.closeBtn = Button(main, "close_btn");
			t.loadingContainer = Child(go.transform, "loadingContainer");
			// The loading view starts hidden, leaving the main container shown.
			t.loadingContainer.SetActive(false);
		};
		// Both sparkle paths build a fresh object with only a ParticleSystem each time they are
		// loaded.
		EngineHost.RegisterPrefab("vfx/iap_sparkle_lobby", () => StoreSparkle("iap_sparkle_lobby"));
		EngineHost.RegisterPrefab("vfx/iap_sparkle_game", () => StoreSparkle("iap_sparkle_game"));
		StoreParts();
	}

	/// <summary>The lobby's shop button (label "SALE!"/"FREE!"/"BUY!") and starter-pack button (blinking title); the
	/// lobby hears user updates (balance, purchase sparkle).</summary>
	static void LobbyStore(LobbySceneBtnBehavior lobby)
	{
		lobby.gameObject.tag = "UserListener";
		// The shop button's label is an animated child of the chips button, handed to
		// ChipsButtonBehavior.
		UILabel free = StoreLabel(lobby.chipsButton.transform, "freeChips", "");
		free.gameObject.AddComponent<Animation>();
		lobby.chipsButton.gameObject.AddComponent<ChipsButtonBehavior>().freeChips = free;
		UILabel title = StoreLabel(lobby.starterPackButton.transform, "title", "Starter Pack");
		title.gameObject.AddComponent<Animation>();
		lobby.starterPackButton.gameObject.AddComponent<StarterPackButtonController>().titleLabel = title;
		// The starter-pack button starts hidden.
		lobby.starterPackButton.gameObject.SetActive(false);
	}

	static GameObject StoreSparkle(string name)
	{
		// Each call makes a new object; nothing is shared between loads.
		GameObject go = new GameObject(name);
		go.AddComponent<ParticleSystem>();
		return go;
	}

	static GameObject StorePopup(GameObject go)
	{
		// The object is tagged "Popup" and returned, so the call can be chained into GetComponent.
		go.tag = "Popup";
		return go;
	}

	static UILabel StoreLabel(Transform parent, string name, string text)
	{
		UILabel label = Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>A price label with its strike-through line.</summary>
	static UILabel StoreStruck(Transform parent, string name)
	{
		UILabel label = StoreLabel(parent, name, "");
		label.gameObject.AddComponent<LabelStrikethroughController>();
		return label;
	}

	/// <summary>
	/// Deactivates and returns the same object, so hiding and adding a component fit on one line.
	/// </summary>
	static GameObject StoreInactive(GameObject go)
	{
		go.SetActive(false);
		return go;
	}

	static void StoreMarket(GameObject go)
	{
		go.name = "market_place_ui(Clone)";
		MarketPlaceController m = StorePopup(go).GetComponent<MarketPlaceController>();
		m.marketPlaceWidget = Child(go.transform, "marketPlaceWidget").AddComponent<UIWidget>();
		Transform w = m.marketPlaceWidget.transform;
		m.marketPlaceBackButton = Button(w, "market_place_back_but");
		m.marketTabStatement = StoreLabel(w, "marketTabStatement", "");
		// StoreInactive takes a GameObject, so the label's object is hidden and its UILabel
		// fetched back.
		m.marketPlaceMessage = StoreInactive(StoreLabel(w, "marketPlaceMessage", "").gameObject).GetComponent<UILabel>();
		m.notab_buychips_message = StoreInactive(StoreLabel(w, "notab_buychips_message", "").gameObject).GetComponent<UILabel>();
		// Three tab strips with 2, 3 and 4 tabs are built, each starting hidden.
		m.twoTabContainer = StoreTabs(w, "twoTabContainer", 2);
		m.threeTabContainer = StoreTabs(w, "threeTabContainer", 3);
		m.fourTabContainer = StoreTabs(w, "fourTabContainer", 4);
		// Each strip's buy-chips message sits inside that strip, so it hides and shows with it.
		m.twotab_buychips_message = StoreLabel(m.twoTabContainer.transform, "twotab_buychips_message", "");
		m.threetab_buychips_message = StoreLabel(m.threeTabContainer.transform, "threetab_buychips_message", "");
		m.fourtab_buychips_message = StoreLabel(m.fourTabContainer.transform, "fourtab_buychips_message", "");
		m.displayArea = Child(w, "displayArea");
		// The sale banner, loading view, dark background and chips-added sprite start hidden; only
		// the sale banner sits inside marketPlaceWidget.
		m.saleBanner = StoreInactive(Child(w, "saleBanner")).AddComponent<UIWidget>();
		m.loadingContainer = StoreInactive(Child(go.transform, "loadingContainer"));
		m.blackBg = StoreInactive(Child(go.transform, "blackBg")).AddComponent<UIWidget>();
		m.chipsAddedSprite = StoreInactive(Child(go.transform, "chipsAddedSprite")).AddComponent<UISprite>();
		m.chipsAddedLabel = StoreLabel(m.chipsAddedSprite.transform, "chipsAddedLabel", "");
		// These prefabs carry the controllers the StoreParts builders fetch with GetComponent.
		m.iapItemPrefab = Prefab("iap_item_ui", typeof(IAPItemController));
		m.freeChipsTabPrefab = Prefab("free_chips_tab_ui", typeof(FreeChipsTabController));
		m.InsuranceUIPrefab = Prefab("insurance_ui", typeof(InsuranceDialogBehavior));
		m.StarterPackUIPrefab = Prefab("starter_pack_ui", typeof(StarterPackDialogBehavior));
	}

	/// <summary>A tab strip: "tab_1".."tab_n", each a ButtonGroupController with its name label and on/off looks.</summary>
	static UIWidget StoreTabs(Transform parent, string name, int count)
	{
		UIWidget strip = StoreInactive(Child(parent, name)).AddComponent<UIWidget>();
		// Tabs count from 1, so a count of 3 gives tab_1, tab_2 and tab_3.
		for (int i = 1; i <= count; i++) {
			UIButton tab = Button(strip.transform, "tab_" + i);
			ButtonGroupController g = tab.gameObject.AddComponent<ButtonGroupController>();
			g.tabName = StoreLabel(tab.transform, "tabName", "");
			g.enabledTextColor = Color.white;
			// The disabled text colour is mid grey at full opacity; enabled tabs use white.
			g.disabledTextColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
		return strip;
	}

	static void StoreParts()
	{
		Fills["iap_item_ui"] = go => {
			IAPItemController item = go.GetComponent<IAPItemController>();
			// The collider and button make the whole package clickable.
			go.AddComponent<BoxCollider>();
			go.AddComponent<UIButton>();
			item.chips = StoreLabel(go.transform, "chips", "");
			item.normalMode = Child(go.transform, "normalMode").AddComponent<UIWidget>();
			item.cost = StoreLabel(item.normalMode.transform, "cost", "");
			// Discount mode starts hidden, leaving normal mode with its plain cost showing.
			item.discountMode = StoreInactive(Child(go.transform, "discountMode")).AddComponent<UIWidget>();
			item.oldCost = StoreStruck(item.discountMode.transform, "oldCost");
			item.newCost = StoreLabel(item.discountMode.transform, "newCost", "");
			item.discountPercentLabel = StoreLabel(item.discountMode.transform, "discountPercentLabel", "");
			item.bestDealBorder = StoreInactive(Child(go.transform, "bestDealBorder")).AddComponent<UIWidget>();
			item.bestDealSprite = StoreInactive(Child(go.transform, "bestDealSprite")).AddComponent<UISprite>();
			item.sacheText = StoreLabel(item.bestDealSprite.transform, "sacheText", "");
			// The picture's loader: a widget whose first child is the spinner sprite (RemoteImage.Awake reads it).
			item.remoteImg = Child(go.transform, "remoteImg").AddComponent<RemoteImage>();
			item.remoteImg.loader = Child(item.remoteImg.transform, "loader").AddComponent<UIWidget>();
			Child(item.remoteImg.loader.transform, "spinner").AddComponent<UISprite>();
		};
		Fills["starter_pack_ui"] = go => {
			StarterPackDialogBehavior s = go.GetComponent<StarterPackDialogBehavior>();
			s.closeButton = Button(go.transform, "close");
			s.buyModeWidget = Child(go.transform, "buyModeWidget").AddComponent<UIWidget>();
			Transform buy = s.buyModeWidget.transform;
			s.chipsContainerDesc = StoreLabel(buy, "chipsContainerDesc", "");
			s.insuranceContainerDesc = StoreLabel(buy, "insuranceContainerDesc", "");
			s.giftsContainerDesc = StoreLabel(buy, "giftsContainerDesc", "");
			s.actualPrice = StoreStruck(buy, "actualPrice");
			s.buyButton = Button(buy, "buy_btn");
			s.buyButtonLabel = StoreLabel(s.buyButton.transform, "buyButtonLabel", "");
			s.postBuyModeWidget = StoreInactive(Child(go.transform, "postBuyModeWidget")).AddComponent<UIWidget>();
			// The four gift containers are set through reflection by field name, each a hidden
			// child with a GiftContainer; GetField finds only public instance fields.
			foreach (string c in new string[] { "defaultContainer", "OneGiftContainer", "TwoGiftContainer", "ThreeGiftContainer" }) {
				typeof(StarterPackDialogBehavior).GetField(c).SetValue(s, StoreInactive(Child(go.transform, c)).AddComponent<GiftContainer>());
			}
		};
		Fills["insurance_ui"] = go => {
			InsuranceDialogBehavior d = go.GetComponent<InsuranceDialogBehavior>();
			d.loader = StoreInactive(Child(go.transform, "loader")).AddComponent<UIWidget>();
			d.insuranceMessContainer = Child(go.transform, "insuranceMessContainer");
			d.hasInsuranceMessage = StoreLabel(d.insuranceMessContainer.transform, "hasInsuranceMessage", "");
			d.noInsuranceMessContainer = Child(go.transform, "noInsuranceMessContainer");
			d.noInsuranceMessage = StoreLabel(d.noInsuranceMessContainer.transform, "noInsuranceMessage", "");
			d.termsContainer = Child(go.transform, "termsContainer");
			// The terms text carries a {0} slot for the percentage.
			d.terms = StoreLabel(d.termsContainer.transform, "terms", "Insurance gives back {0}% of the chips you lose.");
			d.insuranceItem1 = StoreInsuranceItem(go.transform, "insurance_item_1");
			d.insuranceItem2 = StoreInsuranceItem(go.transform, "insurance_item_2");
		};
		Fills["free_chips_tab_ui"] = go => {
			FreeChipsTabController f = go.GetComponent<FreeChipsTabController>();
			// The anonymous-mode view with its Facebook login starts hidden.
			f.annonMode = StoreInactive(Child(go.transform, "annonMode")).AddComponent<UIWidget>();
			f.fbLoginChipAmount = StoreLabel(f.annonMode.transform, "fbLoginChipAmount", "");
			f.fbLogin = Button(f.annonMode.transform, "fb_login");
			// The free-chips statement starts hidden.
			f.freeChipsStatement = StoreInactive(StoreLabel(go.transform, "freeChipsStatement", "").gameObject).GetComponent<UILabel>();
			f.blackBg = StoreInactive(Child(go.transform, "blackBg")).AddComponent<UIWidget>();
		};
	}

	static GameObject StoreInsuranceItem(Transform parent, string name)
	{
		// Each insurance item is itself a button, with its four labels as children.
		GameObject go = Button(parent, name).gameObject;
		InsuranceItemController item = go.AddComponent<InsuranceItemController>();
		item.insuredGamesText = StoreLabel(go.transform, "insuredGamesText", "");
		item.insuredPrecentText = StoreLabel(go.transform, "insuredPrecentText", "");
		item.gamesValidText = StoreLabel(go.transform, "gamesValidText", "");
		item.price = StoreLabel(go.transform, "price", "");
		return go;
	}
}
