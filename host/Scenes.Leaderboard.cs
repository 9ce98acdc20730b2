// The leaderboard (prefab "leaderboardDialog" with its tabs and rows, the cash claim prefab "claimDialog"), the lobby's
// leaderboard icon, and the weekly lottery: the lobby's lottery icon and the lottery screen with its panels.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Each entry maps a prefab name to a builder that receives the new object and adds the
	/// children and components the handler's fields point at.
	/// </summary>
	static void RegisterLeaderboard()
	{
		Fills["leaderboardDialog"] = LeaderboardDialog;
		Fills["leaderboard_row"] = LeaderboardRow;
		// The player's own row is built like any row, plus a UICenterOnChild added disabled so it
		// has no effect until something enables it.
		Fills["leaderboard_row_me"] = delegate(GameObject go) {
			LeaderboardRow(go);
			go.AddComponent<UICenterOnChild>().enabled = false;
		};
		Fills["claimDialog"] = delegate(GameObject go) {
			ClaimDialogBehavior c = go.AddComponent<ClaimDialogBehavior>();
			// The claim dialog keeps the inputs' labels rather than the inputs; both start with
			// empty default text.
			c.emailInfo = LbInput(go.transform, "email", "").label;
			c.mobileInfo = LbInput(go.transform, "phone", "").label;
			c.errorMsg = LbLabel(go.transform, "error", "");
			// The error line exists from the start but stays hidden until the dialog shows it.
			c.errorMsg.gameObject.SetActive(false);
			c.submit = Button(go.transform, "submit");
			c.close = Button(go.transform, "close");
		};
		// Winner rows need only a widget; their details component comes with the prefab as made in
		// LobbyLeaderboard.
		Fills["lottery_winner_row"] = delegate(GameObject go) { go.AddComponent<UIWidget>(); };
		Fills["lottery_leader_row"] = delegate(GameObject go) {
			go.AddComponent<UIWidget>();
			// GetComponent relies on the LotteryLeaderDetails given to this prefab where
			// LobbyLeaderboard makes it; the rank picture starts hidden.
			go.GetComponent<LotteryLeaderDetails>().mRankPic = Child(go.transform, "rank_pic");
			go.GetComponent<LotteryLeaderDetails>().mRankPic.SetActive(false);
		};
		// The flying ticket starts fully transparent, so Show does not list it until its alpha is
		// raised.
		Fills["lottery_ticket_fly"] = delegate(GameObject go) { go.AddComponent<UIWidget>().alpha = 0f; };
	}

	/// <summary>Tabs named as LeaderBoardDialogBehavior.HandleClick tells them apart; the global list and the claim
	/// views under the global tab; the Facebook panel, loader and buddies / chips tabs hidden at first.</summary>
	static void LeaderboardDialog(GameObject go)
	{
		// The dialog's fields are filled in the order below; the loop at the end decides which
		// parts start hidden.
		LeaderBoardDialogBehavior d = go.AddComponent<LeaderBoardDialogBehavior>();
		Transform t = go.transform;
		d.buddiesButton = LbTab(t, "buddies_button", "Buddies");
		d.regionalButton = LbTab(t, "regional_button", "Global");
		// The global tab's text is read from the label LbTab put under it.
		d.regionalButtonLabel = d.regionalButton.GetComponentInChildren<UILabel>();
		d.chipsButton = LbTab(t, "chips_button", "Chips");
		d.close = Button(t, "close");
		d.firstPrize = LbLabel(t, "first_prize", "");
		d.secondPrize = LbLabel(t, "second_prize", "");
		d.thirdPrize = LbLabel(t, "third_prize", "");
		// Three tab containers; after the final loop only the regional one stays active.
		d.regionalTab = Child(t, "regional_tab").AddComponent<UIWidget>();
		d.buddiesTab = Child(t, "buddies_tab").AddComponent<UIWidget>();
		d.chipsTab = Child(t, "chips_tab").AddComponent<UIWidget>();
		// The regional tab holds three sub-tabs: ranks (shown at first), winner and claim_other
		// (hidden by the final loop).
		d.regionalRanksSubTab = Child(d.regionalTab.transform, "ranks").AddComponent<UIWidget>();
		d.regionalScrollView = Child(d.regionalRanksSubTab.transform, "regional_scroll");
		// The movable title row sits inside the ranks sub-tab, so it scrolls with the list, unlike
		// the fixed title panel built further down.
		d.movableTitleFields = Child(d.regionalRanksSubTab.transform, "title_fields").AddComponent<UIWidget>();
		d.scoreLabelRegional = LbLabel(d.movableTitleFields.transform, "score_title", "");
		d.winnerSubTab = Child(d.regionalTab.transform, "winner").AddComponent<UIWidget>();
		d.winnerSubTab.gameObject.AddComponent<LeaderboardWinnerTabController>();
		d.claimOtherSubTab = Child(d.regionalTab.transform, "claim_other").AddComponent<UIWidget>();
		d.claimOtherSubTab.gameObject.AddComponent<LeaderboardClaimOtherController>();
		d.buddiesScrollView = Child(d.buddiesTab.transform, "buddies_scroll");
		d.chipsScrollView = Child(d.chipsTab.transform, "chips_scroll");
		d.remainingTimeWidget = Child(t, "remaining").AddComponent<UIWidget>();
		d.remainingTimeLabel = LbLabel(d.remainingTimeWidget.transform, "remaining_time", "");
		d.immovableTitlePanel = Child(t, "title_panel").AddComponent<UIPanel>();
		d.immovableTitleFields = Child(d.immovableTitlePanel.transform, "fixed_title_fields").AddComponent<UIWidget>();
		d.titleRank = LbLabel(d.immovableTitleFields.transform, "title_rank", "RANK");
		d.titleGamesWon = LbLabel(d.immovableTitleFields.transform, "title_games_won", "");
		// The buddies score label is the same label as titleGamesWon, so writing either field
		// changes one label.
		d.scoreLabelBuddies = d.titleGamesWon;
		d.titleRankChip = LbLabel(d.immovableTitleFields.transform, "title_chips", "CHIPS");
		d.fbLoginPanel = Child(t, "fb_panel").AddComponent<UIPanel>();
		d.fbPanelText = LbLabel(d.fbLoginPanel.transform, "fb_panel_text", "");
		d.fbLoginButton = Button(d.fbLoginPanel.transform, "fb_button");
		d.loader = Child(t, "loader").AddComponent<UIPanel>();
		d.ftuePanel = Child(t, "ftue").AddComponent<UIPanel>();
		d.ftuePanel.gameObject.AddComponent<LeaderboardFTUEController>();
		// Both row prefabs carry LeaderboardContentController, which LeaderboardRow fetches with
		// GetComponent.
		d.leaderboardContent = Prefab("leaderboard_row", typeof(LeaderboardContentController));
		d.leaderboardContentMe = Prefab("leaderboard_row_me", typeof(LeaderboardContentController));
		// The content containers are bare prefabs with no component added.
		d.regionalContentContainer = Prefab("content_regional", null);
		d.buddiesContentContainer = Prefab("content_buddies", null);
		d.chipsContentContainer = Prefab("content_chips", null);
		// The regional tab, its ranks sub-tab, the title panel, the remaining-time widget and the
		// first-time panel stay active.
		foreach (Component c in new Component[] { d.buddiesTab, d.chipsTab, d.winnerSubTab, d.claimOtherSubTab, d.fbLoginPanel, d.loader }) {
			c.gameObject.SetActive(false);
		}
	}

	/// <summary>One row: name and score, or name and chips on the chips tab; rank, picture, the rank movement line.</summary>
	static void LeaderboardRow(GameObject go)
	{
		// The controller must already be on the row, put there by the Prefab call that made it.
		LeaderboardContentController c = go.GetComponent<LeaderboardContentController>();
		c.normalTabContainer = Child(go.transform, "normal").AddComponent<UIWidget>();
		c.name = LbLabel(c.normalTabContainer.transform, "name", "");
		c.score = LbLabel(c.normalTabContainer.transform, "score", "");
		c.chipTabContainer = Child(go.transform, "chips").AddComponent<UIWidget>();
		// The chips container reuses the child name "name", so a path such as "chips/name" or
		// "normal/name" tells the two apart for Find.
		c.nameChipTab = LbLabel(c.chipTabContainer.transform, "name", "");
		c.scoreChipTab = LbLabel(c.chipTabContainer.transform, "chips", "");
		c.rank = LbLabel(go.transform, "rank", "");
		c.rankProgressContainer = Child(go.transform, "movement").AddComponent<UIWidget>();
		c.progressedLabel = LbLabel(c.rankProgressContainer.transform, "moved", "");
		// The movement line stays hidden until a rank change is shown.
		c.rankProgressContainer.gameObject.SetActive(false);
	}

	/// <summary>A leaderboard button's icon (lobby and table HUD): claim ribbon, blinking icon, rank badge; tagged for the
	/// rank broadcast.</summary>
	public static void LbIcon(GameObject lb)
	{
		lb.tag = "LbMovement";
		LeaderboardIconController icon = lb.AddComponent<LeaderboardIconController>();
		icon.icon = Child(lb.transform, "icon").AddComponent<UISprite>();
		// The icon gets an Animation for its blinking.
		icon.icon.gameObject.AddComponent<Animation>();
		icon.ribbon = Child(lb.transform, "claim_ribbon").AddComponent<UISprite>();
		icon.lbMovement = Child(lb.transform, "lb_movement").AddComponent<UIWidget>();
		icon.number = LbLabel(icon.lbMovement.transform, "lb_movement_number", "");
		// The rank badge starts hidden.
		icon.lbMovement.gameObject.SetActive(false);
	}

	/// <summary>The lobby's leaderboard icon, the lottery screen and the lottery icon that opens it.</summary>
	static void LobbyLeaderboard(LobbySceneBtnBehavior lobby)
	{
		// The lobby's icon is built by the same LbIcon the table HUD uses.
		LbIcon(lobby.leaderboardButton.gameObject);

		Transform ui = lobby.transform;
		// The lottery screen is a faded view directly under the lobby, so it stays active yet
		// hidden until its alpha is raised.
		LotteryScreenUI s = LbView<LotteryScreenUI>(ui, "LotteryScreen");
		Transform st = s.transform;
		s.mPanelController = s.gameObject.AddComponent<UIViewController>();
		s.mLobbySceneButtonBehavior = lobby;
		// The background particles belong to the lobby root, not the lottery screen.
		s.mLobbyBGParticleSystem = Child(ui, "lobby_bg_particles");
		// This one particle system is later handed to the lottery icon and the lobby as well, so
		// all three refer to the same object.
		s.mIconParticleSystem = Child(ui, "lottery_icon_particles").AddComponent<ParticleSystem>();
		s.mLotteryGiftParticleSystem = Child(st, "gift_particles").AddComponent<ParticleSystem>();
		s.mLoader = Child(st, "lottery_loader");
		s.mLoader.SetActive(false);
		s.mCloseButton = Button(st, "lottery_close").gameObject;
		s.mBackButton = Button(st, "lottery_back").gameObject;
		// The back button's click goes straight to OnBack through UIEventListener, while the other
		// buttons bind by method name through LbButton.
		UIEventListener.Get(s.mBackButton).onClick = s.OnBack;
		s.mLotteryTimer = Child(st, "timer");
		s.mLotteryEndTimeLabel = LbLabel(s.mLotteryTimer.transform, "end_time", "");
		s.mPreviousWinnerPrefab = Prefab("lottery_winner_row", typeof(LotteryWinnerDetails));
		s.mLotteryLeaderPrefab = Prefab("lottery_leader_row", typeof(LotteryLeaderDetails));
		// The claim-ticket prefab and the ticket prefab are the same object.
		s.mLotteryTicketOnClaimPrefab = s.mLotteryTicketPrefab = Prefab("lottery_ticket_fly", typeof(UICustomView));

		Transform home = (s.mLotteryHomePanel = LbView<UICustomView>(st, "HomePanel")).transform;
		s.mLotteryCollectionDetailsLabel = LbLabel(home, "collect_details", "");
		s.mLotteryPrizeLabel = LbLabel(home, "prize", "");
		// The home prize picture starts shown and is kept to share with the lottery icon below.
		UIRemoteImage homePic = LbView<UIRemoteImage>(home, "home_prize_pic", false);
		// Both claim-ticket fields hold the same object, and its label sits under that button.
		s.mClaimTicketsButton = s.mClaimTicketButton = LbButton(LbView<UICustomView>(home, "claim_ticket", false).gameObject, s, "OnClaimTicketsButtonClick");
		s.mClaimTicketsButtonLabel = LbLabel(s.mClaimTicketsButton.transform, "claim_ticket_label", "");
		s.mUserTicketsButton = LbButton(Child(home, "my_tickets"), s, "OnUserTicketsButtonClick");
		s.mUserTicketsButtonLabel = LbLabel(s.mUserTicketsButton.transform, "tickets_count", "");
		LbButton(Child(home, "previous_winners"), s, "OnPreviousWinnerButtonClick");
		LbButton(Child(home, "lottery_leaders"), s, "OnLeaderBoardButtonClick");
		LbButton(Child(home, "terms"), s, "OnTermsAndConditionsButtonClick");

		Transform tickets = (s.mUserTicketsPanel = LbView<UICustomView>(st, "TicketsPanel")).transform;
		// Ten ticket slots: two rows of five, each row added to mUserTicketsContainer; every slot
		// is named "Empty", so Find by that name returns the last slot of the second row.
		for (int r = 0; r < 2; r++) {
			Transform row = Child(tickets, "ticket_row" + r).transform;
			s.mUserTicketsContainer.Add(row);
			for (int i = 0; i < 5; i++) {
				GameObject slot = Child(row, "Empty");
				slot.AddComponent<UISprite>();
				LbLabel(slot.transform, "number", "");
			}
		}
		s.mLotteryPreviousWinnersPanel = LbView<UICustomView>(st, "WinnersPanel");
		s.mPreviousWinnersScrollViewContainer = Child(s.mLotteryPreviousWinnersPanel.transform, "winners_grid").AddComponent<UIGrid>();
		s.mLotteryLeaderBoardPanel = LbView<UICustomView>(st, "LeadersPanel");
		s.mLotteryLeaderScrollViewContainer = Child(s.mLotteryLeaderBoardPanel.transform, "leaders_grid").AddComponent<UIGrid>();

		Transform ann = (s.mLotteryAnnouncementPanel = LbView<UICustomView>(st, "AnnouncementPanel")).transform;
		s.mWinnerLabel = LbLabel(ann, "winner_name", "");
		s.mLotteryWeekLabel = LbLabel(ann, "week", "");
		s.mLotteryWinner = LbView<UIRemoteImage>(ann, "winner_pic", false);
		s.mLotteryWinnerAnnouncementPanel = LbView<UICustomView>(st, "WinnerPanel");
		// The winner and loser panels carry fixed texts that are not kept in fields.
		LbLabel(s.mLotteryWinnerAnnouncementPanel.transform, "won_text", "You won this week's lottery!");
		LbButton(Child(s.mLotteryWinnerAnnouncementPanel.transform, "claim_prize"), s, "OnClaimLotteryPrizeButtonClicked");
		s.mLotteryLoserAnnouncementPanel = LbView<UICustomView>(st, "LoserPanel");
		LbLabel(s.mLotteryLoserAnnouncementPanel.transform, "lost_text", "Better luck next week!");
		s.mLotteryWinnerContactFormPanel = LbView<UICustomView>(st, "ContactForm");
		// The contact form is its own component on the ContactForm panel, and its inputs show the
		// default texts until something is typed.
		ClaimLotteryForm form = s.mLotteryWinnerContactFormPanel.gameObject.AddComponent<ClaimLotteryForm>();
		form.mEmailId = LbInput(s.mLotteryWinnerContactFormPanel.transform, "lottery_email", "Email Address");
		form.mMobileNumber = LbInput(s.mLotteryWinnerContactFormPanel.transform, "lottery_phone", "Mobile Number");
		// Submit calls the form's method, not the lottery screen's.
		LbButton(Child(s.mLotteryWinnerContactFormPanel.transform, "lottery_submit"), form, "OnSubmitButtonClick");

		// The lottery icon uses LbView's default fade, so it starts at alpha 0 and Show omits it
		// until something raises its alpha.
		LotteryIcon li = LbView<LotteryIcon>(ui, "lotteryIcon");
		LbButton(li.gameObject, s, "OnLotteryIconButtonClick");
		li.mPrize = LbLabel(li.transform, "lottery_prize", "");
		li.mLobbyScreenLotteryIconPrizePic = LbView<UIRemoteImage>(li.transform, "icon_prize_pic", false);
		// The icon and the home panel point at the same prize picture.
		li.mLotteryHomePanelPrizePic = homePic;
		li.mIconParticleSystem = s.mIconParticleSystem;
		lobby.lotteryIcon = li;
		lobby.mlotteryIconParticleSystem = s.mIconParticleSystem;
		// Views that are not buttons never read mButton: point it at the close button rather than a new child.
		foreach (UICustomView v in ui.GetComponentsInChildren<UICustomView>(true)) {
			if (v.mButton == null) {
				v.mButton = s.mCloseButton.GetComponent<UIButton>();
			}
		}
		// The prize and winner pictures load as soon as their address is set.
		foreach (UIRemoteImage pic in new UIRemoteImage[] { homePic, li.mLobbyScreenLotteryIconPrizePic, s.mLotteryWinner }) {
			pic.isLoadOnRecieveUrl = true;
			pic.isLoadOnVisible = false;
		}
	}

	/// <summary>A view on a widget (its mUIRect and mWidget); panels start faded out, pictures and buttons shown.</summary>
	static T LbView<T>(Transform parent, string name, bool faded = true) where T : UICustomView
	{
		GameObject go = Child(parent, name);
		// The widget is added before T, so it is already on the object when T is added; faded sets
		// alpha 0, otherwise 1.
		go.AddComponent<UIWidget>().alpha = faded ? 0f : 1f;
		return go.AddComponent<T>();
	}

	/// <summary>go made a button whose click calls target's method, as an inspector binding would.</summary>
	static GameObject LbButton(GameObject go, MonoBehaviour target, string method)
	{
		// NGUI routes clicks through colliders, so without the BoxCollider the button would never
		// be clicked.
		go.AddComponent<BoxCollider>();
		// The EventDelegate names the method as text, which is how an inspector binding stores it;
		// a name the target lacks only fails when clicked.
		go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
		return go;
	}

	static UIButton LbTab(Transform parent, string name, string text)
	{
		UIButton b = Button(parent, name);
		// Each tab gets the small tab sprite as its look and a child named "label" for its text.
		b.gameObject.AddComponent<UISprite>().spriteName = "tab_small_up";
		LbLabel(b.transform, "label", text);
		return b;
	}

	static UILabel LbLabel(Transform parent, string name, string text)
	{
		UILabel l = Child(parent, name).AddComponent<UILabel>();
		l.text = text;
		return l;
	}

	/// <summary>An input whose label shows the default text until something is typed.</summary>
	static UIInput LbInput(Transform parent, string name, string defaultText)
	{
		UIInput input = Child(parent, name).AddComponent<UIInput>();
		// The input's label is a child named "label" holding the default text.
		input.label = LbLabel(input.transform, "label", defaultText);
		return input;
	}
}
