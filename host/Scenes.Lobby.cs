// The lobby's own content: balance, level, avatar and online labels, the Facebook tab, the daily-bonus chip shower and
// the bottom banner; the settings panel (switches, account and device ids, links, the customer-support form); the
// message of the day and the profile popup. Names are the ones the handlers switch on.
using System;
using UnityEngine;

public static partial class Scenes
{
	static void RegisterLobby()
	{
		// The fill calls GetComponent rather than AddComponent, so the MotdBehavior must already
		// be on the object; the popup tag and the two fields are all it adds.
		Fills["motdFlowDialog"] = go => {
			go.tag = "Popup";
			MotdBehavior m = go.GetComponent<MotdBehavior>();
			m.motdMessage = LobbyLabel(go.transform, "motdMessage", "");
			m.acceptBtn = Button(go.transform, "accept_btn");
		};
		Fills["bottomBanner"] = go => go.GetComponent<LobbyBottomBannerController>().msg = LobbyLabel(go.transform, "msg", "");
		// The chained assignment gives all three profile prefab names the same LobbyProfile
		// wiring, so the own, other and no-details popups share one layout.
		Fills["player_stats_ui"] = Fills["player_stats_ui_nodb"] = Fills["player_stats_ui_nodetails"] = LobbyProfile;
		Fills["settings_unchanged_fields"] = go => {
			SettingsUnchangedFieldsController s = go.GetComponent<SettingsUnchangedFieldsController>();
			s.customerSupportButton = Button(go.transform, "cs_button");
			s.privacyPolicyButton = Button(go.transform, "pp_button");
			s.tosButton = Button(go.transform, "tos_button");
			s.accountInfoLabel = LobbyLabel(go.transform, "accountInfoLabel", "");
			s.deviceInfoLabel = LobbyLabel(go.transform, "deviceInfoLabel", "");
			// The customer-support prefab is made with its controller, and its own children come
			// from the "customer_support_ui" fill registered just below under the same name.
			s.csPrefab = Prefab("customer_support_ui", typeof(CustomerSupportController));
			// LobbyRemoved returns a component whose object is already destroyed, so mSettings
			// reads as empty here and is not the lobby's SettingsUI.
			s.mSettings = LobbyRemoved<SettingsUI>(go.transform);
		};
		Fills["customer_support_ui"] = go => {
			go.tag = "Popup";
			CustomerSupportController c = go.GetComponent<CustomerSupportController>();
			c.emailInfo = LobbyLabel(go.transform, "emailInfo", "");
			// The input edits the very label held in emailInfo, so typed text and the field the
			// controller holds are one object; the problem description is built the same way.
			c.emailInfo.gameObject.AddComponent<UIInput>().label = c.emailInfo;
			c.problemDescription = LobbyLabel(go.transform, "problemDescription", "");
			c.problemDescription.gameObject.AddComponent<UIInput>().label = c.problemDescription;
			c.errorMsg = LobbyLabel(go.transform, "errorMsg", "");
			// The error line starts inactive.
			c.errorMsg.gameObject.SetActive(false);
			c.mailSubmit = Button(go.transform, "submit_button");
			c.customerServiceBackButton = Button(go.transform, "cs_back_but");
		};
	}

	/// <summary>The lobby's labels, Facebook tab, banner holder and settings panel (called from the lobby scene).</summary>
	static void LobbyMain(LobbySceneBtnBehavior lobby)
	{
		// The Lobby component must already sit on the lobby's object, and every label below
		// becomes a child of the lobby's own transform.
		Lobby l = lobby.GetComponent<Lobby>();
		Transform ui = lobby.transform;
		l.levelText = LobbyLabel(ui, "levelText", "");
		l.chipsAmt = LobbyLabel(ui, "chipsAmt", "");
		l.onlineTextCentre = LobbyLabel(ui, "onlineTextCentre", "");
		l.onlineTextRight = LobbyLabel(ui, "onlineTextRight", "");
		// Both online labels start inactive.
		l.onlineTextCentre.gameObject.SetActive(false);
		l.onlineTextRight.gameObject.SetActive(false);
		l.pic = Child(ui, "pic").AddComponent<UITexture>();
		l.fbLoginTab = Child(ui, "fbLoginTab").AddComponent<UIWidget>();
		l.fbLoginChipAmount = LobbyLabel(l.fbLoginTab.transform, "fbLoginChipAmount", "");
		// The existing Facebook login button is moved under the tab, so changing the tab's active
		// state also shows or hides the button with it.
		lobby.fbLogInButton.transform.parent = l.fbLoginTab.transform;
		l.vowText = LobbyLabel(lobby.votdButton.transform, "vowText", "");
		// The cycler gets a one-label array and a three-second interval.
		lobby.votdButton.GetComponent<CycleSprite>().mNamesToCyle = new UILabel[] { l.vowText };
		lobby.votdButton.GetComponent<CycleSprite>().cycleInterval = 3f;
		l.dbAnim = Prefab("daily_bonus_anim", typeof(Animation)).GetComponent<Animation>();
		// The bottom banner holder is created only for its name; no field keeps a reference to it.
		Child(ui, "BottomBanner");
		// The three-button layout shows only when CheckLobbyButtonsLimit picks it.
		lobby.threeBtnContainer.SetActive(false);
		// The shop label's own text (LobbyStore makes the label); ChipsButtonBehavior changes it only to SALE! or BUY!.
		lobby.chipsButton.GetComponent<ChipsButtonBehavior>().freeChips.text = "FREE!";
		// The settings panel is built last, after the chips button and the other lobby fields are
		// in place.
		lobby.mSettingsPanel = LobbySettings(ui);
	}

	/// <summary>The settings panel: faded out and slid aside until the settings button opens it.</summary>
	static SettingsUI LobbySettings(Transform ui)
	{
		GameObject go = Child(ui, "settings_panel");
		UIPanel panel = go.AddComponent<UIPanel>();
		// At alpha zero the panel draws nothing until something raises the alpha again.
		panel.alpha = 0f;
		SettingsUI settings = go.AddComponent<SettingsUI>();
		settings.mUIRect = panel;
		GameObject container = Child(go.transform, "container");
		settings.mWidget = container.AddComponent<UIWidget>();
		settings.mSettingsContainer = container.AddComponent<UIAnchor>();
		// In NGUI a relative offset is a fraction of the anchor's area, so an x of 0.5 on a
		// 1280-pixel-wide screen puts the container 640 pixels to the side.
		settings.mSettingsContainer.relativeOffset = new Vector2(0.5f, 0f);
		SettingsDialogBehavior d = container.AddComponent<SettingsDialogBehavior>();
		d.mSettings = settings;
		d.soundButton = Button(container.transform, "sound_button");
		d.musicButton = Button(container.transform, "music_button");
		d.vibrationButton = Button(container.transform, "vibration_button");
		// All three switches start with the "on_btn" sprite as their normal look.
		foreach (UIButton b in new UIButton[] { d.soundButton, d.musicButton, d.vibrationButton }) {
			b.normalSprite = "on_btn";
		}
		d.settingsMenuBackButton = Button(container.transform, "settings_menu_back_but");
		// One UIButton fills two fields: the dialog's back button is also the SettingsUI's
		// mButton.
		settings.mButton = d.settingsMenuBackButton;
		d.fbLogOut = Button(container.transform, "logo");
		d.logoutText = LobbyLabel(d.fbLogOut.transform, "logoutText", "");
		d.versionNo = LobbyLabel(container.transform, "versionNo", "");
		d.unchangedFieldsContainer = Child(container.transform, "unchangedFieldsContainer");
		// The unchanged-fields prefab is wired by the "settings_unchanged_fields" fill, and
		// unchangedFieldsContainer is the child created just above.
		d.unchangedFieldsPrefabs = Prefab("settings_unchanged_fields", typeof(SettingsUnchangedFieldsController));
		return settings;
	}

	/// <summary>The profile popup (own, other, no-details): a loading spinner, then the container the controller fills.</summary>
	static void LobbyProfile(GameObject go)
	{
		go.tag = "Popup";
		ProfileController p = go.GetComponent<ProfileController>();
		// The loading child stays active while the profile container starts hidden.
		p.loading = Child(go.transform, "loading");
		p.profileContainer = Child(go.transform, "profileContainer");
		p.profileContainer.SetActive(false);
		// Until c is reassigned further down, the stat labels and the action panels are direct
		// children of the popup, not of the profile container.
		Transform c = go.transform;
		p.userName = LobbyLabel(c, "userName", "");
		p.level = LobbyLabel(c, "level", "");
		p.levelTitle = LobbyLabel(c, "levelTitle", "");
		p.levelDB = LobbyLabel(c, "levelDB", "");
		p.gamesWon = LobbyLabel(c, "gamesWon", "");
		p.biggestPotWon = LobbyLabel(c, "biggestPotWon", "");
		p.userReportedLabel = LobbyLabel(c, "userReportedLabel", "");
		p.meChips = Child(c, "meChips").AddComponent<UIWidget>();
		p.levelChips = LobbyLabel(p.meChips.transform, "levelChips", "");
		p.otherChips = Child(c, "otherChips").AddComponent<UIWidget>();
		p.otherLevel = LobbyLabel(p.otherChips.transform, "otherLevel", "");
		p.otherLevelTitle = LobbyLabel(p.otherChips.transform, "otherLevelTitle", "");
		p.otherChipsAmount = LobbyLabel(p.otherChips.transform, "otherChipsAmount", "");
		p.otherGlobalRank = LobbyLabel(p.otherChips.transform, "otherGlobalRank", "");
		p.nextLevel = Child(c, "nextLevel").AddComponent<UIWidget>();
		p.nextLevelNumber = LobbyLabel(p.nextLevel.transform, "nextLevelNumber", "");
		p.nextLevelTitle = LobbyLabel(p.nextLevel.transform, "nextLevelTitle", "");
		p.nextLevelDB = LobbyLabel(p.nextLevel.transform, "nextLevelDB", "");
		p.nextLevelChipsRequired = LobbyLabel(p.nextLevel.transform, "nextLevelChipsRequired", "");
		// Another player's actions: block / unblock and add friend, beside the stats or alone (jump tutorial tables).
		p.otherProfileRightSide = Child(c, "otherProfileRightSide").AddComponent<UIWidget>();
		// Both action layouts start inactive.
		p.otherProfileRightSide.gameObject.SetActive(false);
		p.report = Child(p.otherProfileRightSide.transform, "report").AddComponent<UIWidget>();
		p.reportUserButton = Button(p.report.transform, "report_user");
		p.muteStatus = LobbyLabel(p.reportUserButton.transform, "muteStatus", "Block Player");
		p.addBuddyContainer = Child(p.otherProfileRightSide.transform, "addBuddyContainer").AddComponent<UIWidget>();
		p.addFriendButton = Button(p.addBuddyContainer.transform, "add_friend");
		p.otherProfileSingleSide = Child(c, "otherProfileSingleSide").AddComponent<UIWidget>();
		p.otherProfileSingleSide.gameObject.SetActive(false);
		p.reportUserButtonLateral = Button(p.otherProfileSingleSide.transform, "report_user_lateral");
		p.addBuddyContainerLateral = Child(p.otherProfileSingleSide.transform, "addBuddyContainerLateral").AddComponent<UIWidget>();
		p.addFriendButtonLateral = Button(p.addBuddyContainerLateral.transform, "add_friend_lateral");
		p.JumpTpDescription = Child(c, "JumpTpDescription").AddComponent<UIWidget>();
		// The jump-table description stays active but fully transparent.
		p.JumpTpDescription.alpha = 0f;
		// Best hand ever: one layout per card count, or the no-hand text; shown with the picture once filled.
		c = p.profileContainer.transform;
		p.bheNoHand = LobbyLabel(c, "bheNoHand", "No best hand yet");
		p.cardsBhe = Child(c, "cardsBhe").AddComponent<UIWidget>();
		// There are three best-hand layouts: the default with three cards, then one card, then
		// four.
		p.bestHandEverDefault = LobbyHand(c, "bestHandEverDefault", 3);
		p.bestHandEverOneCard = LobbyHand(c, "bestHandEverOneCard", 1);
		p.bestHandEverFourCard = LobbyHand(c, "bestHandEverFourCard", 4);
		p.pic = Child(c, "pic").AddComponent<UIRemoteImage>();
		p.editProfileBtn = Button(c, "edit_profile");
		p.profilePicBtn = Button(c, "profile_pic");
		// This is the same "anonCreateDialog" prefab the login scene loads, wired by
		// AnonCreateDialog.
		p.anonCreateDialog = Prefab("anonCreateDialog", typeof(LoginScreenBtnBehavior));
		p.closeBtn = Button(go.transform, "close_btn");
	}

	/// <summary>A best-hand layout with count cards; the unused card fields stay empty.</summary>
	static ProfileControllerCardsBehavior LobbyHand(Transform parent, string name, int count)
	{
		ProfileControllerCardsBehavior hand = Child(parent, name).AddComponent<ProfileControllerCardsBehavior>();
		// Each layout starts inactive.
		hand.gameObject.SetActive(false);
		// The array always has four slots, whatever the count.
		Card[] cards = new Card[4];
		for (int i = 0; i < count; i++) {
			cards[i] = Child(hand.transform, "card" + (i + 1)).AddComponent<Card>();
			cards[i].suitGo = Child(cards[i].transform, "suit").AddComponent<UISprite>();
			cards[i].valueGo = Child(cards[i].transform, "value").AddComponent<UISprite>();
		}
		// Slots past count get removed cards. With count 1, card1 is real and card2 to card4 read
		// as empty; with count 3, only card4 does.
		for (int i = count; i < 4; i++) {
			cards[i] = LobbyRemoved<Card>(hand.transform);
		}
		hand.card1 = cards[0];
		hand.card2 = cards[1];
		hand.card3 = cards[2];
		hand.card4 = cards[3];
		return hand;
	}

	/// <summary>A removed component: a field the prefab leaves empty (null to the scripts, not filled by the wiring).</summary>
	static T LobbyRemoved<T>(Transform parent) where T : Component
	{
		T c = Child(parent, "removed").AddComponent<T>();
		// Destroying the GameObject also destroys the component on it, so the returned reference
		// points at a destroyed object, which Unity's overloaded equality treats as null.
		UnityEngine.Object.DestroyImmediate(c.gameObject);
		return c;
	}

	/// <summary>
	/// This puts a UILabel on the child with the given name and sets its starting text, which is
	/// often empty and filled in later by the scripts.
	/// </summary>
	static UILabel LobbyLabel(Transform parent, string name, string text)
	{
		UILabel label = Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}
}
