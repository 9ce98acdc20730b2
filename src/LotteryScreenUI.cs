/*
 * Runs the lobby lottery screen. While enabled it listens to LotteryManager's query success, query
 * failure and flush events, and it routes the player between panels through mPanelController. A
 * successful query fills the reusable ticket slots, the previous-winner list and the leader list
 * from the current week data. Tapping the icon opens the home panel, or an announcement when this
 * user has an unseen result from a newer week. Two once-per-second invokes, LotteryEndTimer and
 * ClaimButtonTimer, refresh the countdown labels; LockUI cancels them while the screen is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using DG.Tweening;

public class LotteryScreenUI : UICustomView {

	public UIViewController mPanelController;
	public LobbySceneBtnBehavior mLobbySceneButtonBehavior;

	#region Panels
	public UICustomView mUserTicketsPanel;
	public UICustomView mLotteryPreviousWinnersPanel;
	public UICustomView mLotteryHomePanel;
	public UICustomView mLotteryAnnouncementPanel;
	public UICustomView mLotteryWinnerAnnouncementPanel;
	public UICustomView mLotteryLoserAnnouncementPanel;
	public UICustomView mLotteryWinnerContactFormPanel;
	public UICustomView mLotteryLeaderBoardPanel;
	#endregion

	#region Prefabs
	public GameObject mLotteryTicketPrefab;
	public GameObject mPreviousWinnerPrefab;
	public GameObject mLotteryLeaderPrefab;
	public GameObject mLotteryTicketOnClaimPrefab;
	#endregion

	#region Buttons
	public GameObject mClaimTicketsButton;
	#endregion

	public GameObject mLotteryTimer;
	public GameObject mLoader;

	#region Tables Parents 
	public UIGrid mPreviousWinnersScrollViewContainer;
	public UIGrid mLotteryLeaderScrollViewContainer;
	#endregion

	#region Lottery Announcement Panel 
	public UIRemoteImage mLotteryWinner;
	#endregion

	#region Labels
	public UILabel mUserTicketsButtonLabel;
	public UILabel mClaimTicketsButtonLabel;
	public UILabel mLotteryPrizeLabel;
	public UILabel mLotteryWeekLabel;
	public UILabel mWinnerLabel;
	public UILabel mLotteryCollectionDetailsLabel;
	public UILabel mLotteryEndTimeLabel;
	#endregion

	#region ParticleSystems 
	public ParticleSystem mIconParticleSystem;
	public ParticleSystem mLotteryGiftParticleSystem;
	#endregion

	public GameObject mLobbyBGParticleSystem;

	#region GameObjects 
	public GameObject mClaimTicketButton;
	public GameObject mUserTicketsButton;
	public GameObject mCloseButton;
	public GameObject mBackButton;
	#endregion

	/// <summary>
	/// Parents whose children are fixed ticket slots; a slot counts as free when its name is
	/// "Empty".
	/// </summary>
	public List<Transform> mUserTicketsContainer = new List<Transform>();

	/// <summary>
	/// Assigned in OnEnable, so it refers to the most recently enabled instance, and OnDisable does
	/// not clear it.
	/// </summary>
	public static LotteryScreenUI Instance;

	#region LifeCycle

	void OnEnable() {
		LotteryManager.OnQuerySuccess += OnQuerySuccess;
		LotteryManager.OnQueryFailure += OnQueryFailure;
		// A flush locks the screen behind the loader; the next OnQuerySuccess redraws the screen
		// and stops the loader.
		LotteryManager.OnFlush += LockUI;
		Instance = this;
	}

	void OnDisable() {
		LotteryManager.OnQuerySuccess -= OnQuerySuccess;
		LotteryManager.OnQueryFailure -= OnQueryFailure;
		LotteryManager.OnFlush -= LockUI;
	}

	void OnUpdateConfig() {
		DateTime istTime = Util.GetIstDateTime();
		int hr = istTime.Hour;
		// Uses the first config whose hour range [start_time, end_time) holds the current hour
		// from Util.GetIstDateTime. For example, at 14:30 hr is 14, so a config with start 12 and
		// end 18 matches and its grant_interval is shown.
		LotteryConfig config = LotteryManager.mLotteryConfig.Find(x => hr >= x.start_time && hr < x.end_time);
		string text = string.Format("Collect a ticket every {0} minutes  ", config.grant_interval);
		mLotteryCollectionDetailsLabel.text = text;
	}

	public void StartLoader() {
		mLoader.SetActive(true);
	}

	public void StopLoader() {
		mLoader.SetActive(false);
	}

	/// <summary>
	/// The first fetch starts here, and its result comes back through the handlers hooked in
	/// OnEnable, which Unity runs before Start.
	/// </summary>
	void Start() {
		if (RuntimeManager.Instance.IsLotteryOn()) {
			StartCoroutine(LotteryManager.Instance.QueryServerForData());
		} else {
			Debug.LogError ("LOTTERY IS OFF");
		}
	}
	#endregion

	#region UserInputControl

	public void OnLeaderBoardButtonClick() {
		Util.Log("OnLeaderBoardButtonClick");
		mLotteryGiftParticleSystem.Stop();
		mPanelController.Activate(mLotteryLeaderBoardPanel, UIType.NormalView);
	}

	public void OnUserTicketsButtonClick() {
		Util.Log("OnUserTicketsButtonClick");
		StatsManager.Instance.LogCountStats("flow", "lobby", "lottery", "mytickets", "tap");
		mPanelController.Activate(mUserTicketsPanel, UIType.NormalView);
		mLotteryGiftParticleSystem.Stop();
	}

	public void OnClaimTicketsButtonClick() {
		Util.Log("Claim Tickets");
		StatsManager.Instance.LogCountStats("flow", "lobby", "lottery", "collect", "tap");
		StartLoader();
		// A player who is not on Facebook gets a data flush and a Facebook connect instead of a
		// claim, and the loader started above keeps running.
		if (LoginManager.Instance.LoginNetwork != LoginType.FB) {
			LotteryManager.Instance.FlushData();
			LoginManager.Instance.ConnectToFb();

			return;
		}	
		// OnClaimLottery stops the loader and plays the claim animation.
		LotteryManager.Instance.QueryLotteryTicket(OnClaimLottery);
	}

	public void OnPreviousWinnerButtonClick() {
		Util.Log("OnPreviousWinnerButtonClick");
		StatsManager.Instance.LogCountStats("flow", "lobby", "lottery", "winners", "tap");
		mPanelController.Activate(mLotteryPreviousWinnersPanel, UIType.NormalView);
		mPreviousWinnersScrollViewContainer.Reposition();
		mLotteryGiftParticleSystem.Stop();
	}

	public void OnTermsAndConditionsButtonClick() {
		StatsManager.Instance.LogCountStats("flow", "lobby", "lottery", "tnc", "tap");
		Application.OpenURL("http://www.studio-site.example/terms-and-conditions.html");
	}

	/// <summary>
	/// Close is wired to OnBack here, and the announcement paths later rewire it to OnClose. The
	/// stats call records 1 or 0 for lottery access. If IsEligibleForClick fails, no panel opens.
	/// </summary>
	public void OnLotteryIconButtonClick() {
		UIEventListener.Get(mCloseButton.gameObject).onClick = OnBack;
		mLobbyBGParticleSystem.SetActive(false);
		mIconParticleSystem.gameObject.SetActive(false);
		mLotteryTimer.SetActive(true);
		StartLoader();
		StatsManager.Instance.LogCountStats("flow", "lobby", "lottery", "tap", string.Empty, string.Empty,
			LotteryManager.Instance.CanAccessLottery() ? 1 : 0);
		if (IsEligibleForClick()) {
			OnUpdateConfig();
			mPanelController.Activate(Instance, UIType.BaseView);

			// When the normal flow does not apply, one of three things follows: the winner
			// announcement (hc unset), the already-claimed message (hc set), or the loser
			// announcement.
			if (NormalFlowCondition()) {
				StopLoader();
				mPanelController.Activate(mLotteryHomePanel, UIType.StackedView);
				mLotteryGiftParticleSystem.Play();
			}
			else 
			{
				mPanelController.ShowBaseView();
				LotteryWeekData data = LotteryManager.Instance.GetLotteryWeekData();
				
				if(data.IsLotteryWinner(GameManager.Instance.GetUser().uid)) {
					
					if(!data.GetLotteryWinner().hc) {
						StopLoader();
						OnWinLottery();
					} else {
						StopLoader();
						StartCoroutine(mLobbySceneButtonBehavior.ShowVariationScreenMsg("You have already claimed your prize !!", 2f));
					}
				} else {
					StopLoader();
					OnLoseLottery();
				}
			}
			
		} else {
			StopLoader();
		}
	}

	public void OnClaimLotteryPrizeButtonClicked() {
		mPanelController.ShowBaseView();
		mLotteryGiftParticleSystem.Stop();
		mPanelController.Activate(mLotteryWinnerContactFormPanel, UIType.StackedView);
	}

	#endregion

	#region LotteryFlow
	void OnWinLottery() {
		OnLotteryAnnouncement();
		mPanelController.Activate(mLotteryWinnerAnnouncementPanel, UIType.StackedView);
	}

	/// <summary>
	/// The shared announcement panel is stacked first, and the caller then stacks the winner or
	/// loser panel on top. The week label shows the number of previous winners. Close is rewired so
	/// that leaving the announcement flushes the controller instead of stepping back.
	/// </summary>
	void OnLotteryAnnouncement() {
		StopLoader();
		mLotteryGiftParticleSystem.Stop();
		mIconParticleSystem.gameObject.SetActive(false);
		mLotteryTimer.SetActive(false);
		mPanelController.Activate(mLotteryAnnouncementPanel, UIType.StackedView);
		LotteryWeekData data = LotteryManager.Instance.GetLotteryWeekData();
		SetText(mWinnerLabel, data.GetLotteryWinner().nm);
		SetText(mLotteryWeekLabel, data.mPreviousWinners.Count().ToString());
		mLotteryWinner.mUrl = data.GetLotteryWinner().pic;
		UIEventListener.Get(mCloseButton.gameObject).onClick = OnClose;
	}

	void OnLoseLottery() {
		OnLotteryAnnouncement();
		mPanelController.Activate(mLotteryLoserAnnouncementPanel, UIType.StackedView);
	}

	void OnClaimLottery(string[] tickets) {
		StopLoader();
		// Spawns a ticket under the claim button. Its show animation scales it to full size and
		// bounces it up to local Y 18. It then shrinks and flies on a Catmull-Rom path through
		// (-78, 64) to the tickets button while fading out, and it is destroyed when the fade
		// ends.
		UICustomView mClaimedTicket = NGUITools.AddChild(mClaimTicketButton, mLotteryTicketOnClaimPrefab).GetComponent<UICustomView>();
		mClaimedTicket.ShowAnimation = () => 
		{
			// Runs as the animation starts, so the button switches to its countdown state
			// immediately if no further claim is allowed.
			HandleClaimButton();
			mClaimedTicket.gameObject.transform.DOScale(Vector3.one, 1f);
			mClaimedTicket.gameObject.transform.DOLocalMoveY(18f, 1f).SetEase(Ease.OutBounce).OnComplete(() =>
			{
				mClaimedTicket.transform.DOScale(Vector3.zero, 1f);
				mClaimedTicket.transform.DOLocalPath(
					new Vector3[]{
						mClaimedTicket.transform.localPosition, 
						new Vector3(-78f, 64f, 0f), 
						mUserTicketsButton.transform.localPosition
					} ,
					1f,
					PathType.CatmullRom, 
					PathMode.Sidescroller2D
				)
				;

				Util.UIRectFade(mClaimedTicket.mUIRect, 1f, 0f).OnComplete(() => 
					{
						Destroy(mClaimedTicket.gameObject);
					});
			});
			// ActivatePanel waits on this one-second fade-in. Its completion runs the callback
			// below, which updates the ticket count label after the bounce and before the flight
			// ends.
			return Util.UIRectFade(mClaimedTicket.mUIRect, 1f, 1f);
		};

		mClaimedTicket.mCustomCallBackOnActivate = () => 
			{
				SetText(mUserTicketsButtonLabel, LotteryManager.Instance.GetLotteryWeekData().mUserLotteryTickets.Count().ToString());
			};

		mClaimedTicket.ActivatePanel();
	}

	void OnLotteryWeekOver() {
		if (IsPanelActive) {
			mPanelController.ShowBaseView();
			OnLotteryIconButtonClick();
		}
	}

	public void OnQuerySuccess() {
		DisplayData();
		StopLoader();
	}

	public void ShowUI() {
		Debug.LogError("LotteryManager.Instance.canShowLottery :: " + LotteryManager.Instance.canShowLottery);
		Debug.LogError("Can claim lottery ticket :: " + LotteryManager.Instance.CanClaimLotteryTicket() + " IsPanelActive :: " + IsPanelActive);
		// Acts when a ticket is claimable or the screen is already open. An open screen is first
		// returned to its base view, so the icon flow restarts cleanly.
		if (LotteryManager.Instance.CanClaimLotteryTicket() || IsPanelActive) {
			Debug.LogError("Inside Show UI condition");
			if(IsPanelActive) {
				mPanelController.ShowBaseView();
			}
			OnLotteryIconButtonClick();
			LotteryManager.Instance.canShowLottery = false;
		}
	}

	bool IsEligibleForClick() {
		List<bool> l = new List<bool>();
		l.Add(LotteryManager.Instance.IsLotteryWeekDataAvailable());
		l.Add(RuntimeManager.Instance.IsLotteryIconOn());
		l.Add(!LotteryManager.Instance.isQuerying);
		// The three checks are: week data present, icon switched on, and no query in flight.
		// Aggregate ANDs them; the list always has three entries, so no seed is needed.
		var result = l.Aggregate((x, y) => x && y);
		Util.LogError("IsEligibleForClick : " + result);
		if (result) {
			mIconParticleSystem.gameObject.SetActive(true);
		} else {
			mIconParticleSystem.gameObject.SetActive(false);
		}
		return result;
	}

	bool NormalFlowCondition() {
		LotteryWeekData data = LotteryManager.Instance.GetLotteryWeekData();
		User user = GameManager.Instance.GetUser();
		// Returns false only when lastLotteryTime is positive and below the winner's week, and
		// either the user is the winner with hc unset, or the user is not the winner and the
		// HasLoserSeen key was never stored. For example, lastLotteryTime 5, week 6, not the
		// winner and no key gives false, so the loser panel shows; after OnClose stores the key,
		// the same state gives true.
		if (user.lastLotteryTime > 0 && data.GetLotteryWinner() != null && user.lastLotteryTime < data.GetLotteryWinner().GetWeek()) {
			if (data.IsLotteryWinner(user.uid)) {
				Util.Log("GetLotteryWinner().hc : " + data.GetLotteryWinner().hc);
				if (!data.GetLotteryWinner().hc) {
					Util.Log("Is Winner And Not Claimed : " + true);
					return false;
				}
			} else if (!PlayerPrefs.HasKey("HasLoserSeen")) {
				Util.Log("Is Loser UI Prompted First Time : " + false);
				return false;
			}
		}
		Util.Log("NormalFlowCondition : " + true);
		return true;
	}

	void DisplayData() {
		LotteryWeekData data = LotteryManager.Instance.GetLotteryWeekData();

		SetText(mUserTicketsButtonLabel, data.mUserLotteryTickets.Count.ToString());
		SetText(mLotteryPrizeLabel, data.mLotteryDetails.mLotteryPrize);
		// Cancelling first keeps repeated query successes from stacking several end timers.
		CancelInvoke("LotteryEndTimer");
		InvokeRepeating("LotteryEndTimer", 0f, 1f);
		// Tables are cleared before refilling so that rows are not duplicated.
		FlushTables();

		if (data.mUserLotteryTickets.Any()) {
			AddTicketsToScrollView(data.mUserLotteryTickets.ToArray());
		}
	
		if (data.mPreviousWinners.Any()) {
			AddPreviousWinnersToScrollView(data.mPreviousWinners.ToArray());
		}

		if (LotteryManager.Instance.mLotteryLeaders.Any()) {
			AddLeadersToScrollView(LotteryManager.Instance.mLotteryLeaders.ToArray());
		}
		HandleClaimButton();
	}

	public void FlushTables() {
		FlushUserTicketsContainer();
		FlushPreviousWinnersContainer();
		FlushLotteryLeadersContainer();
	}

	public void FlushUserTicketsContainer() {
		// Slots are reused rather than destroyed. Each one is dimmed, its label cleared, and it is
		// renamed "Empty", the marker AddTicketsToScrollView looks for.
		foreach (Transform parent in mUserTicketsContainer) {
			foreach (Transform child in parent) {
				child.GetComponent<UISprite>().color = new Color(0, 0, 0, 35f);
				child.GetComponent<UISprite>().alpha = 0.2f;
				child.GetComponentInChildren<UILabel>().text = string.Empty;
				child.name = "Empty";
			}
		}
	}

	public void FlushPreviousWinnersContainer() {
		mPreviousWinnersScrollViewContainer.gameObject.DestroyChildren();
		mPreviousWinnersScrollViewContainer.repositionNow = true;
	}

	public void FlushLotteryLeadersContainer() {
		mLotteryLeaderScrollViewContainer.gameObject.DestroyChildren();
		mLotteryLeaderScrollViewContainer.repositionNow = true;
	}

	void OnQueryFailure() {
		StopLoader();
		StartCoroutine(mLobbySceneButtonBehavior.ShowVariationScreenMsg("Lottery Is Unavailable Right Now Please Try Again Later...", 5f));
		Util.Log("Lottery Query Failed");
	}

	public void LockUI() {
		if (IsPanelActive) {
			// CancelInvoke with no name stops both repeating timers. The loader stays on until a
			// query handler stops it.
			CancelInvoke();
			mLotteryTimer.SetActive(false);
			mPanelController.ShowBaseView();
			mIconParticleSystem.Stop();
			mLotteryGiftParticleSystem.Stop();
			StartLoader();
		}
	}

	void HandleClaimButton() {
		
		// In the claimable state, the button is enabled and pulses endlessly with a tween tagged
		// HeartThrobButton, and the countdown invoke is cancelled. Otherwise the tagged tween is
		// killed with complete set to true, which snaps the scale to its end, and ClaimButtonTimer
		// runs every second.
		if (LotteryManager.Instance.CanClaimLotteryTicket()) {
			mClaimTicketsButton.GetComponent<UIButton>().isEnabled = true;
			mClaimTicketsButton.GetComponent<UICustomView>().ActivateControl();
			SetText(mClaimTicketsButtonLabel, "Claim Ticket");
			mClaimTicketsButton.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 1f, 1, 1f).SetLoops(-1, LoopType.Restart).SetId("HeartThrobButton");
			CancelInvoke("ClaimButtonTimer");
		} else {
			DOTween.Kill("HeartThrobButton", true);
			mClaimTicketsButton.GetComponent<UIButton>().isEnabled = false;
			mClaimTicketsButton.GetComponent<UICustomView>().DeactivateControl();
			InvokeRepeating("ClaimButtonTimer", 0f, 1f);
		}
	}

	void ClaimButtonTimer() {
		TimeSpan timeLeft = LotteryManager.Instance.TimeLeftForLotteryTicketClaim();
		// Parts are not zero-padded: 1 h 5 m 9 s shows "Claim In 1:5:9".
		string text = string.Format("Claim In {0}:{1}:{2} ", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
		SetText(mClaimTicketsButtonLabel, text);
		if (LotteryManager.Instance.CanClaimLotteryTicket()) {
			HandleClaimButton();
		}
	}

	void LotteryEndTimer() {
		if (LotteryManager.Instance.IsLotteryWeekDataAvailable()) {
			TimeSpan timeLeft = LotteryManager.Instance.GetLotteryWeekData().GetTimeSpanLeftForAnnouncement();
			// The hour part uses TotalHours, so 1 day 2 h 3 m 7 s shows "26:3:7". All TimeSpan
			// components share the span's sign, so a time already passed leaves the last text in
			// place.
			if (timeLeft.Seconds >= 0) {
				string text = string.Format("{0}:{1}:{2} ", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
				SetText(mLotteryEndTimeLabel, text);
			}
		}
	}

	void AddTicketsToScrollView(params string[] tickets) {
		int k = 0;
		Util.Log("tickets.Length : " + tickets.Length);
		// Fills free slots in container order and renames each one "Ticket : k". It returns after
		// the last ticket; any tickets beyond the slot count are not placed.
		foreach (Transform parent in mUserTicketsContainer) {
			foreach (Transform child in parent) {
				if (child.name.Equals("Empty")) {
					child.GetComponent<UISprite>().color = Color.white;
					child.GetComponentInChildren<UILabel>().text = tickets[k];
					child.name = "Ticket : " + k;
					k++;
					if (k > tickets.Length - 1) {
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds one row per winner in order, then repositions the grid once.
	/// </summary>
	void AddPreviousWinnersToScrollView(params LotteryWinner[] winners) {
		int k = 0;
		foreach (LotteryWinner winner in winners) {
			GameObject Instance = NGUITools.AddChild(mPreviousWinnersScrollViewContainer.gameObject, mPreviousWinnerPrefab);
			Instance.SetActive(true);
			Instance.GetComponent<LotteryWinnerDetails>().SetData(winner);
			Instance.name = "Winner : " + k;
			k++;
		}
		mPreviousWinnersScrollViewContainer.Reposition();
	}

	void AddLeadersToScrollView(params LotteryLeader[] leaders) {
		int k = 0;
		foreach (LotteryLeader leader in leaders) {
			GameObject Instance = NGUITools.AddChild(mLotteryLeaderScrollViewContainer.gameObject, mLotteryLeaderPrefab);
			Instance.SetActive(true);
			LotteryLeaderDetails detail = Instance.GetComponent<LotteryLeaderDetails>();
			detail.SetData(leader);
			Instance.name = "Leader : " + k;

			// Row 0 is styled as the current user: it gets the "(YOU)" prefix and yellow labels,
			// and a rank of 0 shows as "-". Row 1 shows the rank picture.
			if (k == 0) {
				LotteryLeaderDetails myRank = Instance.GetComponent<LotteryLeaderDetails>();
				myRank.mName.text = "(YOU)" + myRank.mName.text;

				if (leader.GetRank() == 0) {
					myRank.mRank.text = "-";
				}
				myRank.mName.color = Color.yellow;
				myRank.mRank.color = Color.yellow;
				myRank.mLevel.color = Color.yellow;
				myRank.mTickets.color = Color.yellow;
			}

			if (k == 1) {
				LotteryLeaderDetails myRank = Instance.GetComponent<LotteryLeaderDetails>();
				myRank.mRankPic.SetActive(true);
			}

			k++;
			mLotteryLeaderScrollViewContainer.repositionNow = true;
		}
	}

	public void OnClose(GameObject go = null) {
		mIconParticleSystem.gameObject.SetActive(true);
		mIconParticleSystem.Play();
		mLotteryGiftParticleSystem.Stop();
		if (mLotteryLoserAnnouncementPanel.IsPanelActive) {
			// Checked before Flush. NormalFlowCondition tests only whether the key exists, so the
			// stored 0 just marks the loser result as seen.
			PlayerPrefs.SetFloat("HasLoserSeen", 0);
		}
		mPanelController.Flush();
		mLobbyBGParticleSystem.SetActive(true);
		StopLoader();
	}

	public void OnBack(GameObject go = null) {
		Debug.Log(mPanelController.mPanelStack.Count);
		// With the home panel on top, Back ends the session through OnClose. Otherwise it pops one
		// level and resumes the gift effect if home is now on top.
		if(mPanelController.mPanelStack.Count > 0 && mPanelController.mPanelStack.Peek().mPanel == mLotteryHomePanel) {
			OnClose();
		} else {
			mPanelController.Back();
			if(mPanelController.mPanelStack.Count> 0 && mPanelController.mPanelStack.Peek().mPanel == mLotteryHomePanel) {
				mLotteryGiftParticleSystem.Play();
			}
		}
		StopLoader();
	}
	#endregion
}
