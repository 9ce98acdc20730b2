// What the table holds, standing in for its scene content: GameSceneObj (seats, dealer, pot, HUD, action buttons, bet
// bubble, dialogs) and GameScriptsObject (the table class). The lobby holds both inactive until play; the "game" scene
// holds them live. Also the prefabs the table instantiates. Variation, private-table and gift content build on Table().
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The "game" scene and the table's prefabs (called from Register).</summary>
	static void RegisterTable()
	{
		// The game scene builds the shared content and then a table with no lobby, so the
		// lobby-only parts at the end of Table are skipped.
		EngineHost.RegisterScene("game", delegate {
			Common();
			Table(typeof(Game), null);
		});
		// Each load makes a new object with its Animation and ChipFlowAnimController.
		EngineHost.RegisterPrefab("prefabs/Chips_to_balance", delegate {
			GameObject go = new GameObject("Chips_to_balance");
			go.AddComponent<Animation>();
			go.AddComponent<ChipFlowAnimController>();
			return go;
		});
		Fills["game_info_dialog"] = go => go.GetComponent<GameInfoDialogBehavior>().textLbl = TableLabel(go.transform, "text", "");
		// This text is fixed and kept in no field.
		Fills["loading_new_table_ui"] = go => TableLabel(go.transform, "text", "Loading new table...");
		Fills["connect_overlay"] = go => {
			go.tag = "Popup";
			go.AddComponent<ConnectOverlayBehavior>();
			TableLabel(go.transform, "text", "Connecting...");
		};
		Fills["exitOptionsDialog"] = go => {
			go.tag = "Popup";
			ExitDialogBehavior d = go.GetComponent<ExitDialogBehavior>();
			d.backButton = Button(go.transform, "back_button");
			d.exitToLobby = Button(go.transform, "exit_to_lobby");
			d.newTable = Button(go.transform, "new_table");
		};
		Fills["exitDialog"] = go => {
			go.tag = "Popup";
			ExitToLobby d = go.GetComponent<ExitToLobby>();
			d.yesBtn = Button(go.transform, "yes_btn", typeof(UISprite));
			d.noBtn = Button(go.transform, "no_btn", typeof(UISprite));
			TableLabel(d.yesBtn.transform, "text", "Yes");
			TableLabel(d.noBtn.transform, "text", "No");
		};
		Fills["infoTab"] = go => {
			go.tag = "Popup";
			InfoTabBehavior d = go.GetComponent<InfoTabBehavior>();
			d.backButton = Button(go.transform, "back");
			// content_widget is made but kept in no field.
			Child(go.transform, "content_widget");
			d.handRankOneStatement = Prefab("hand_rank_one", typeof(RankPrefabController));
			d.handRankTwoStatement = Prefab("hand_rank_two", typeof(RankPrefabController));
			d.handRankFourStatement = Prefab("hand_rank_four", typeof(RankPrefabController));
			d.handRankNoStatement = Prefab("hand_rank_none", typeof(RankPrefabController));
		};
		Fills["chatUI"] = go => {
			go.tag = "Popup";
			ChatDialogBehavior d = go.GetComponent<ChatDialogBehavior>();
			d.chatUI = Child(go.transform, "chat_panel").AddComponent<UIWidget>();
			d.inputBox = TableLabel(go.transform, "chat_input", "");
			// The chat input is a label with a UIInput whose label is that same label, so typed
			// text lands in inputBox.
			d.inputBox.gameObject.AddComponent<UIInput>().label = d.inputBox;
			d.sendMsg = Button(go.transform, "chat_send");
			d.close = Button(go.transform, "close");
			d.historyElementMe = Prefab("chat_row_me", typeof(ChatHistoryBehavior));
			d.historyElementOthers = Prefab("chat_row_others", typeof(ChatHistoryBehavior));
			// The history rows sit under chat_history/history_elements, which gets a collider.
			Child(Child(go.transform, "chat_history").transform, "history_elements").AddComponent<BoxCollider>();
			GameObject quick = Child(go.transform, "quick_chat");
			quick.AddComponent<BoxCollider>();
			QuickChatController q = quick.AddComponent<QuickChatController>();
			// The quick chat's chatUI is a new widget on the dialog root, not d.chatUI's widget.
			q.chatUI = go.AddComponent<UIWidget>();
			q.btn = Prefab("quick_chat_btn", typeof(BoxCollider));
			Child(quick.transform, "options");
		};
		// All four hand-rank prefabs share one builder whose picture is a destroyed RemoteImage.
		Fills["hand_rank_one"] = Fills["hand_rank_two"] = Fills["hand_rank_four"] = Fills["hand_rank_none"] = go =>
			go.GetComponent<RankPrefabController>().remoteImg = Missing<RemoteImage>();
		Fills["muteUIDialog"] = go => {
			go.tag = "Popup";
			MuteDialogBehavior d = go.GetComponent<MuteDialogBehavior>();
			d.yesBtn = Button(go.transform, "yes_btn");
			d.noBtn = Button(go.transform, "no_btn");
			d.yesLabel = TableLabel(d.yesBtn.transform, "text", "");
			d.noLabel = TableLabel(d.noBtn.transform, "text", "");
		};
		Fills["quick_chat_btn"] = go => TableLabel(go.transform, "text", "");
		Fills["sideshow_ui"] = go => {
			SideshowController d = go.GetComponent<SideshowController>();
			d.acceptBtn = Button(go.transform, "accept_btn");
			d.declineBtn = Button(go.transform, "decline_btn");
		};
		// Both dealer chat bubbles are built the same way, with one empty text label.
		Fills["dealer_chat"] = Fills["dealer_chat_lcb"] = go => TableLabel(go.transform, "text", "");
	}

	/// <summary>The lobby's table, inactive until play, as LobbySceneBtnBehavior starts it.</summary>
	static void TableInLobby(LobbySceneBtnBehavior lobby)
	{
		// With a lobby given, Table also builds the table mat and variation names.
		Game game = Table(typeof(Game), lobby);
		// The dealer is a direct child of the scene object, so its parent is GameSceneObj itself.
		lobby.GameSceneObj = game.dealer.transform.parent.gameObject;
		lobby.GameScriptsObject = game.gameObject;
		lobby.LobbySceneObject = lobby.gameObject;
		// Both objects stay inactive until play activates them.
		lobby.GameSceneObj.SetActive(false);
		lobby.GameScriptsObject.SetActive(false);
	}

	/// <summary>Builds GameSceneObj and GameScriptsObject carrying gameClass (Game or a variation), its fields pointed
	/// at the seats, dealer, pot, HUD and dialogs; returns the table component.</summary>
	public static Game Table(Type gameClass, LobbySceneBtnBehavior lobby)
	{
		// Game adds a UICustomView to the UI Root, which reads the root's panel (NGUI's UI Root carries one).
		GameObject root = GameObject.Find("UI Root");
		// A panel is added only when the root has none, so running this twice never adds a second
		// one.
		if (root.GetComponent<UIPanel>() == null) {
			root.AddComponent<UIPanel>();
		}
		GameObject scene = new GameObject("GameSceneObj");
		Transform s = scene.transform;
		// The MainCamera tag is what Camera.main looks for.
		GameObject cam = Child(s, "Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// Child with a null parent makes a root-level object; the cast needs gameClass to be Game
		// or a subclass of it.
		Game game = (Game)Child(null, "GameScriptsObject").AddComponent(gameClass);
		game.playerMe = Seat<PlayerMe, CardsMe>(s, "player_me");
		game.playerOther1 = Seat<PlayerOther, CardsOther>(s, "player_other1");
		game.playerOther2 = Seat<PlayerOther, CardsOther>(s, "player_other2");
		game.playerOther3 = Seat<PlayerOther, CardsOther>(s, "player_other3");
		game.playerOther4 = Seat<PlayerOther, CardsOther>(s, "player_other4");
		// The dummy seat is built like the other players' seats.
		game.playerDummy = Seat<PlayerOther, CardsOther>(s, "player_me_dummy");
		game.dealer = TableDealer(s);

		GameObject pot = Child(s, "pot");
		PotHandler ph = pot.AddComponent<PotHandler>();
		ph.mPotAmountContainer = Child(pot.transform, "PotTextContainer");
		ph.mPotAmountText = TableLabel(ph.mPotAmountContainer.transform, "PotAmountText", "");
		GameObject stack = Child(pot.transform, "chips_stack");
		// The pot's stack holds ten chip sprites, chip0 to chip9.
		for (int i = 0; i < 10; i++) {
			Child(stack.transform, "chip" + i).AddComponent<UISprite>();
		}
		game.potHandler = ph;

		GameObject info = Child(s, "info");
		game.infoBox = info.AddComponent<InfoBoxController>();
		GameObject box = Child(info.transform, "info_box");
		game.infoBox.infoBox = box.AddComponent<InfoBox>();
		game.infoBox.infoBox.main = box.AddComponent<UIWidget>();
		game.infoBox.infoBox.lbl = TableLabel(box.transform, "text", "");
		// The banner button is a destroyed component; the info box itself starts hidden.
		game.infoBox.infoBox.bannerButton = Missing<UIButton>();
		box.SetActive(false);

		game.tableinfo = Child(s, "table_info").AddComponent<TableInfoDialogBehavior>();
		game.tableinfo.tableType_widget = Child(game.tableinfo.transform, "table_type").AddComponent<UIWidget>();
		// The table-type widget carries its own GameInfoDialogBehavior, apart from game_info
		// below.
		game.tableinfo.tableType_widget.gameObject.AddComponent<GameInfoDialogBehavior>();
		game.tableinfo.gameObject.SetActive(false);
		game.gameInfoDialog = Child(s, "game_info").AddComponent<GameInfoDialogBehavior>();
		game.gameInfoDialog.gameObject.SetActive(false);

		// The HUD (mainMenu) and the action buttons (gameMenu) within it.
		GameObject hud = Child(s, "hud");
		hud.AddComponent<UIPanel>();
		game.mainMenu = hud;
		GameHudBtnBehavior h = hud.AddComponent<GameHudBtnBehavior>();
		h.back_btn = Button(hud.transform, "back_btn");
		// The HUD behaviour and the table share one chat button, as they do the info button below.
		h.chat_btn = game.chatButton = Button(hud.transform, "chat_btn");
		h.chips_btn = Button(hud.transform, "chips");
		// The HUD chips button gets the same animated free-chips label as the lobby's.
		h.chips_btn.gameObject.AddComponent<ChipsButtonBehavior>().freeChips = TableLabel(h.chips_btn.transform, "freeChips", "");
		h.chips_btn.GetComponent<ChipsButtonBehavior>().freeChips.gameObject.AddComponent<Animation>();
		h.infoButton = game.infoButton = Button(hud.transform, "info_button");
		h.leaderboardButton = game.leaderboard_btn = Button(hud.transform, "leaderboard_button", typeof(UIAnchor));
		// The HUD leaderboard button gets the same icon, tag and badge as the lobby's.
		LbIcon(h.leaderboardButton.gameObject);
		h.giftButton = Button(hud.transform, "gift_button", typeof(UIAnchor), typeof(GiftHudIconController));
		h.giftButton.tag = "GiftButton";
		GiftHudIconController gift = h.giftButton.GetComponent<GiftHudIconController>();
		gift.danceIcon = Child(h.giftButton.transform, "dance_icon");
		gift.danceIcon.AddComponent<UISprite>();
		// The dance icon starts hidden; the free and gift icons start shown.
		gift.danceIcon.SetActive(false);
		gift.freeIcon = Child(h.giftButton.transform, "free_icon");
		gift.freeLabel = TableLabel(gift.freeIcon.transform, "free", "");
		gift.giftIcon = Child(h.giftButton.transform, "gift_icon");
		gift.giftIcon.AddComponent<UISprite>();
		h.starterPackButton = Button(hud.transform, "starter_pack_button");
		// UISprite is an NGUI UIWidget, so GetComponent<UIWidget> returns the sprite the extra
		// type put on the button.
		game.settingBtn = Button(hud.transform, "settings_btn", typeof(UISprite)).GetComponent<UIWidget>();
		game.settingBtn.gameObject.SetActive(false);
		GameObject menu = Child(hud.transform, "game_menu");
		game.gameMenu = menu;
		// Five action buttons, each with its loading overlay, inside game_menu.
		game.blindBtn = ActionButton(menu.transform, "blind_btn");
		game.chaalBtn = ActionButton(menu.transform, "chaal_btn");
		game.showBtn = ActionButton(menu.transform, "show_btn");
		game.sideshowBtn = ActionButton(menu.transform, "sideshow_btn");
		game.packBtn = ActionButton(menu.transform, "pack_btn");

		GameObject bubble = Child(s, "bet_bubble");
		BetController bet = bubble.AddComponent<BetController>();
		bet.sameBtn = Button(bubble.transform, "same");
		bet.doubleBtn = Button(bubble.transform, "double");
		bet.sameTxt = TableLabel(bet.sameBtn.transform, "text", "");
		bet.doubleTxt = TableLabel(bet.doubleBtn.transform, "text", "");
		bet.doubleBtnOverlay = Child(bet.doubleBtn.transform, "overlay").AddComponent<UISprite>();
		// The bet bubble starts hidden.
		bubble.SetActive(false);
		game.betController = bet;

		// Only the lobby's table gets the mat, RTP label and variation names, and the table's mat
		// info is the lobby's mat.
		if (lobby != null) {
			lobby.normalMat = Child(s, "table_mat");
			lobby.normalMat.AddComponent<SpriteRenderer>();
			lobby.rtplabel = Child(s, "rtp_label");
			lobby.rtplabel.AddComponent<SpriteRenderer>();
			lobby.normalVarName = Child(s, "instant_name");
			lobby.nolimitsVarName = Child(s, "nolimits_name");
			lobby.jumpVarName = Child(s, "jump_name");
			game.tableMatInfo = lobby.normalMat;
		}
		return game;
	}

	/// <summary>A seat named as Game tells seats apart, with its cards (CardsMe or CardsOther), chat bubble and banner.</summary>
	static P Seat<P, C>(Transform parent, string name) where P : Player where C : Cards
	{
		GameObject go = Child(parent, name);
		// The seat, its join arrow and its sideshow effect each get an Animation.
		go.AddComponent<Animation>();
		P p = go.AddComponent<P>();
		Transform t = go.transform;
		p.join_arrow = Child(t, "join_arrow").AddComponent<UISprite>();
		p.join_arrow.gameObject.AddComponent<Animation>();
		p.sideshowPendingVfxPrefab = Child(t, "sideshow_pending");
		p.sideshowPendingVfxPrefab.AddComponent<UISprite>();
		p.sideshowPendingVfxPrefab.AddComponent<Animation>();
		p.sideshowPendingVfxPrefab.SetActive(false);
		p.playerBanner = Child(t, "banner").AddComponent<UISprite>();
		p.playerBannerStatus = TableLabel(p.playerBanner.transform, "text", "");
		p.playerBanner.gameObject.SetActive(false);
		GameObject chat = Child(t, "chat_box");
		chat.AddComponent<UIWidget>();
		p.chatBox = chat.AddComponent<ChatBox>();
		p.chatBox.msg = TableLabel(chat.transform, "text", "");
		chat.SetActive(false);
		// Each seat gets its own sideshow dialog from the sideshow_ui prefab.
		p.sideShowDialog = Prefab("sideshow_ui", typeof(SideshowController)).GetComponent<SideshowController>();
		GameObject cards = Child(t, "cards");
		p.cards = cards.AddComponent<CardsController>();
		// The cards point back at their seat.
		p.cards.parent = go;
		p.cards.cardsAnimator = cards.AddComponent<Animator>();
		// C is chosen by the caller: CardsMe for player_me, CardsOther for every other seat.
		Cards c = cards.AddComponent<C>();
		c.card1 = Child(cards.transform, "card1").AddComponent<Card>();
		c.card2 = Child(cards.transform, "card2").AddComponent<Card>();
		c.card3 = Child(cards.transform, "card3").AddComponent<Card>();
		// Only three cards are real; card4 is a destroyed Card.
		c.card4 = Missing<Card>();
		return p;
	}

	/// <summary>The dealer: its idle, smoke and whiskey faces (each an Animator that the deal, talk, clap, kiss and
	/// sideshow moves run on), tip button and dance.</summary>
	static Dealer TableDealer(Transform parent)
	{
		GameObject go = Child(parent, "dealer");
		Dealer d = go.AddComponent<Dealer>();
		// The tip button's UISprite is returned as its UIWidget.
		d.tipBtn = Button(go.transform, "tip_btn", typeof(UISprite)).GetComponent<UIWidget>();
		d.dealer = DealerFace(go.transform, "dealer_idle");
		d.dealerSmoke = DealerFace(go.transform, "dealer_smoke");
		d.dealerWhiskey = DealerFace(go.transform, "dealer_whiskey");
		// Only the idle face starts active.
		d.dealerSmoke.gameObject.SetActive(false);
		d.dealerWhiskey.gameObject.SetActive(false);
		d.dealerDanceAnimation = Child(go.transform, "dance");
		d.dealerDanceAnimation.AddComponent<DealerDanceController>();
		return d;
	}

	static DealerAnimatorController DealerFace(Transform parent, string name)
	{
		GameObject go = Child(parent, name);
		// Each face gets its own controller from a fresh DealerMoves call, so the three faces
		// share no state.
		go.AddComponent<Animator>().runtimeAnimatorController = DealerMoves();
		DealerAnimatorController d = go.AddComponent<DealerAnimatorController>();
		// Each face gets its own dealer_chat and dealer_chat_lcb bubbles.
		d.chatBoxDealer = Prefab("dealer_chat", null);
		d.chatBoxDealerLCB = Prefab("dealer_chat_lcb", null);
		return d;
	}

	/// <summary>The dealer's animator states: a move starts from idle on its start trigger plus its own trigger (deals
	/// go seat after seat); the speech bubble shows while talk, kiss, lcb and expressions play.</summary>
	static RuntimeAnimatorController DealerMoves()
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		c.entryState = "dealer_idle";
		// States with no entry in lengths last 1.5 s.
		c.defaultLength = 1.5f;
		// From any state, force_idle returns to idle.
		c.AddTransition("*", "dealer_idle", false, "force_idle");
		// For n = 2, k is "_02": idle goes to dealer_deal_02 on deal_start plus deal_02, and from
		// there on to deal_03, deal_04 or deal_05 on their own triggers; each deal state lasts 0.5
		// s.
		for (int n = 1; n <= 5; n++) {
			string k = "_0" + n;
			c.AddTransition("dealer_idle", "dealer_deal" + k, false, "deal_start", "deal" + k);
			for (int m = n + 1; m <= 5; m++) {
				c.AddTransition("dealer_deal" + k, "dealer_deal_0" + m, true, "deal_0" + m);
			}
			c.lengths["dealer_deal" + k] = 0.5f;
			// Each seat has clap, kiss, sideshow-request and sideshow-win moves, for example
			// dealer_clap_03 on clap_start plus clap_03.
			foreach (string move in new string[] { "clap", "kiss", "ss_req", "ss_win" }) {
				c.AddTransition("dealer_idle", "dealer_" + move + k, false, move + "_start", move + k);
			}
			c.onEnter["dealer_kiss" + k] = "ShowChatBubble";
		}
		foreach (string move in new string[] { "talk", "lcb", "maxpot", "slap", "chappal" }) {
			// Each move's second trigger is its own name, except slap and chappal, whose trigger
			// is dealer_slap or dealer_chappal.
			c.AddTransition("dealer_idle", "dealer_" + move, false, move + "_start", move == "slap" || move == "chappal" ? "dealer_" + move : move);
		}
		c.onEnter["dealer_talk"] = c.onEnter["dealer_lcb"] = "ShowChatBubble";
		// Talk lasts 3 s.
		c.lengths["dealer_talk"] = 3f;
		foreach (string e in new string[] { "dealer_negative", "dealer_positive", "dealer_sad", "dealer_vengeful", "dealer_wink", "dealer_asking" }) {
			// Every expression starts from idle on start_expression plus its own state name and
			// shows the speech bubble.
			c.AddTransition("dealer_idle", e, false, "start_expression", e);
			c.onEnter[e] = "ShowChatBubble";
		}
		return c;
	}

	/// <summary>An action button of the game menu, with the loading overlay Game puts on it while a move is sent.</summary>
	static UIWidget ActionButton(Transform parent, string name)
	{
		UIButton b = Button(parent, name, typeof(UISprite));
		ButtonLoadingController l = Child(b.transform, "loading").AddComponent<ButtonLoadingController>();
		l.overlay = Child(l.transform, "overlay").AddComponent<UISprite>();
		// The overlay and spinner both start hidden.
		l.overlay.gameObject.SetActive(false);
		l.loader = Child(l.transform, "loader").AddComponent<UIWidget>();
		Child(l.loader.transform, "spinner").AddComponent<UISprite>();
		l.loader.gameObject.SetActive(false);
		// The returned widget is the button's UISprite.
		return b.GetComponent<UIWidget>();
	}

	static UILabel TableLabel(Transform parent, string name, string text)
	{
		UILabel l = Child(parent, name).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	/// <summary>A reference the scene file leaves empty: a destroyed component, which Unity code reads as null and
	/// scene wiring leaves alone.</summary>
	static T Missing<T>() where T : Component
	{
		GameObject go = new GameObject("missing");
		T c = go.AddComponent<T>();
		// DestroyImmediate acts at once, unlike Destroy, so the component is already destroyed
		// when the caller stores it.
		UnityEngine.Object.DestroyImmediate(go);
		return c;
	}
}
