/*
 * Controls the lobby scene. Awake is skipped when GameManager marks a new table; otherwise it sets
 * up labels, music, analytics and first-run dialogs. Start registers for insurance-expiry
 * notifications, shows pending toasters and may refetch user details. Bonus grants go through
 * DoDBFlow, which plays a chip animation and hands off to DestroyGOOnceDone. That coroutine writes
 * the final balance and passes it to chipTweener. Update shows the tweener's abbreviated value
 * until it finishes and then chipAmoutText, so each balance path sets that text. The observer
 * added in Start is removed in Dispose, which OnDestroy calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class Lobby : MonoBehaviour, IDisposable, IReceiver
{
	public UILabel onlineTextCentre;

	public UILabel onlineTextRight;

	public UILabel levelText;

	public UILabel chipsAmt;

	public UILabel fbLoginChipAmount;

	public UITexture pic;

	public Animation dbAnim;

	public GameObject particleEffectsGameObject;

	public UILabel vowText;

	public UIWidget fbLoginTab;

	/// <summary>
	/// Created at the end of Start and null until then. While it is null, Update leaves the chip
	/// label alone.
	/// </summary>
	protected ChipTweener chipTweener;

	/// <summary>
	/// Text shown once the tweener has finished.
	/// </summary>
	protected string chipAmoutText;

	private void Awake()
	{
		// All of this setup is skipped when GameManager flags a new table, but Start still runs in
		// full.
		if (!GameManager.Instance.isNewTable) {
			Debug.LogError("AWAKE FOR LOBBY CONDITION");
			Util.Log("Time at lobby awake " + Util.UnixTimeNow());
			Util.Log("Inside lobby awake");
			ScriptManager.Instance.InLobby();
			if (LoginManager.Instance.LoginNetwork == LoginType.FB) {
				fbLoginTab.gameObject.SetActive(false);
			}
			LevelData levelData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
			string maxChipAmount = Util.GetAbbreviatedValueForAmount(levelData.maxDailyBonus);
			fbLoginChipAmount.text = "Get " + maxChipAmount + " Chips!";
			// The first-run dialog is used up here. It becomes either the Facebook hard-gate
			// dialog with the bonus amount or the tutorial dialog.
			if (GameManager.Instance.displayFtueDialog) {
				GameManager.Instance.displayFtueDialog = false;
				if (RuntimeManager.Instance.ShowFBHardGate()) {
					string msg = string.Format("Connect to Facebook And Get {0} Chips As Bonus!", maxChipAmount);
					PrivateGameManager.Instance.TriggerFBHardgateDialog(msg);
				} else {
					GameManager.Instance.ShowFTUEDialog();
				}
			}
			StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "enter", string.Empty, string.Empty, string.Empty, 0.0, 0.0);
			GoogleAnalytics.Instance.LogScreen(GameManager.Instance.GetLoadedLevelName());
			UpdateUserMetricDetails();
			levelText.text = "Level " + GameManager.Instance.GetUser().level;
			DisplayNoOnline();
			SoundManager.Instance.LoadMusicAndPlay("sfx/MusicLobby", 1f);
			StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(GameManager.Instance.GetUser().pic, pic));
			// Records the balance at session start, then clears the flag so later lobby entries
			// keep the first value.
			if (Globals.Flags[GameFlags.GAME_FLAG_SET_SESSION_START_CHIPS]) {
				GameManager.Instance.GetUser().sessionStartChips = GameManager.Instance.GetUser().ChipsCur;
				Globals.Flags[GameFlags.GAME_FLAG_SET_SESSION_START_CHIPS] = false;
			}
			UpdateVariationTexts();
			Util.Log("Session count is  " + Util.GetPreferenceAsInt("rateus_session_count"));
			if (GameManager.Instance.GetFlag(GameManager.Instance.SHOW_RATEUS_DIALOG)) {
				Util.Log("Session count is  " + Util.GetPreferenceAsInt("rateus_session_count"));
				GameManager.Instance.ShowRateUsFlowDialog();
				GameManager.Instance.SetFlag(GameManager.Instance.SHOW_RATEUS_DIALOG, flag: false);
			}
			StatsManager.Instance.LogPushDau();
			StatsManager.Instance.LogPushInvites();
			GameManager.Instance.ResetPollTimer = DateTime.Today;
		}
	}

	private void DisplayNoOnline()
	{
		// A random value from 40000 to 74999, since Random.Range's int upper bound is exclusive.
		// It is not read from a server.
		int numOnline = UnityEngine.Random.Range(40000, 75000);
		// Facebook users have their login tab hidden in Awake, so the count goes in the right
		// label. Other users get the centre label.
		if (LoginManager.Instance.LoginNetwork == LoginType.FB) {
			onlineTextRight.gameObject.SetActive(true);
			onlineTextRight.text = numOnline + " Players online!";
		} else {
			onlineTextCentre.gameObject.SetActive(true);
			onlineTextCentre.text = numOnline + " Players online!";
		}
	}

	private void Start()
	{
		Util.Log("Session start chips is " + GameManager.Instance.GetUser().sessionStartChips);
		// The observer added here is removed in Dispose through OnDestroy.
		AddObservers();
		StatsManager.Instance.SendRetentionEvents();
		GameManager.Instance.OORType = OORTrigger.NONE;
		StarterPackManager.Instance.ShowStarter();
		// ShowToasters may start the bonus animation before chipTweener exists. This works because
		// DestroyGOOnceDone yields at least one frame before using it.
		ShowToasters();
		GameManager.Instance.CheckStarterPackBlinkTrigger(StarterPackTriggerFlags.STARTER_FLAG_LOBBY);
		if (GameManager.Instance.HasPendingInvite == InviteState.INVITE_MIGRATION_WAIT) {
			GameManager.Instance.HasPendingInvite = InviteState.INVITE_NONE;
		}
		// A one-shot refetch requested elsewhere. The flag is cleared at once, before the reply
		// arrives.
		if (GameManager.Instance.UpdateLobbyBalance) {
			StartCoroutine(GameManager.Instance.FetchUserDetails(GameManager.Instance.GetUser().uid, UpdateUserDetails));
			GameManager.Instance.UpdateLobbyBalance = false;
		}
		chipTweener = new ChipTweener(1.0);
	}

	private void UpdateUserDetails(string msg, JsonData jData)
	{
		// Only the literal "success" updates the user; any other message is just logged.
		if (msg == "success") {
			GameManager.Instance.GetUser().updateUserData(jData["Data"]);
		} else {
			Util.Log("Force Update on Lobby Failed.");
		}
	}

	private void Update()
	{
		if (GameManager.Instance.LoadInitActions) {
			GameManager.Instance.LoadPendingInitActions();
		}
		// When a rate-us grant has succeeded and the server flags carry a rate-us amount, that
		// amount becomes the pending bonus and ShowToasters runs the bonus flow. Both preferences
		// are then cleared, so this happens once per grant.
		if (Util.GetPreferenceAsBool(GameManager.Instance.RATEUS_FG_SUCCESS) && GameManager.Instance.GetUser().flgs.ContainsKey("rateus")) {
			GameManager.Instance.rateusFlowBonus = GameManager.Instance.GetUser().flgs["rateus"];
			ShowToasters();
			Util.SetPreferenceAsBool(GameManager.Instance.RATEUS_DONE, value: false);
			Util.SetPreferenceAsBool(GameManager.Instance.RATEUS_FG_SUCCESS, value: false);
		}
		GameManager.Instance.ProcessInvites();
		// While counting, the label shows the tweener's current abbreviated amount; once finished
		// it shows chipAmoutText.
		if (chipTweener != null && chipTweener.IsFinished()) {
			chipsAmt.text = chipAmoutText;
		} else if (chipTweener != null) {
			chipsAmt.text = chipTweener.GetAbrAmount();
		}
	}

	public void UpdateVariationTexts()
	{
		vowText.text = GameManager.Instance.GetVariationGameType().ToUpper();
	}

	public void ShowIAPAnimationInLobby()
	{
		// The label shows the balance before the purchase first, and after popups close the
		// purchase total is cleared and the full balance set. With 5000 chips and a 2000 purchase,
		// it shows 3000, then 5000.
		chipAmoutText = Util.GetAbbreviatedValueForAmount(GameManager.Instance.GetUser().ChipsCur - GameManager.Instance.totalIapAmount);
		StartCoroutine(ShowIAPAfterPopup());
	}

	private IEnumerator ShowIAPAfterPopup()
	{
		// Checks every two seconds until no popup is active.
		while (GameManager.Instance.isPopupActive()) {
			yield return new WaitForSeconds(2f);
		}
		GameManager.Instance.totalIapAmount = 0.0;
		chipAmoutText = Util.GetAbbreviatedValueForAmount(GameManager.Instance.GetUser().ChipsCur);
		// Half the chip label's character count, by integer division, is passed along; an
		// eight-character label gives 4.
		StartCoroutine(CommonBehavior.Instance.ShowIAPAnimation("vfx/iap_sparkle_lobby", particleEffectsGameObject, chipsAmt.text.Length / 2));
	}

	public void DoDBFlow()
	{
		// The bonus animation is cloned under the UI Root and scaled down. DestroyGOOnceDone
		// removes it after it plays.
		GameObject uiRootObj = GameObject.Find("UI Root");
		GameObject db = NGUITools.AddChild(uiRootObj, dbAnim.gameObject);
		db.transform.parent = uiRootObj.transform;
		db.transform.localScale = new Vector3(0.1544f, 0.1544f, 0f);
		// The branches are checked in order and only the first match runs: daily plus rate-us
		// bonus with no migration bonus, then daily bonus alone, then migration bonus, then
		// rate-us bonus alone.
		if (GameManager.Instance.migrateBonusGranted == 0.0 && GameManager.Instance.DailyBonus > 0.0 && GameManager.Instance.rateusFlowBonus > 0.0) {
			chipAmoutText = GameManager.Instance.GetUser().GetCurChipsToAbreviatedString();
			GameManager.Instance.ShowLobbyBottomBanner("Congratulations, you got a total of Rs " + Util.GetAbbreviatedValueForAmount(GameManager.Instance.DailyBonus + GameManager.Instance.rateusFlowBonus) + " chips as Daily Bonus and for Rating Us.", 6f);
			StatsManager.Instance.LogEconomyStats(GameManager.Instance.rateusFlowBonus, "chips", "rate_us");
			StatsManager.Instance.LogEconomyStats(GameManager.Instance.DailyBonus, "chips", "daily_bonus");
			StatsManager.Instance.LogCountStats("event", "daily_bonus", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Instance.DailyBonus);
			// The start excludes the rate-us bonus, but both bonuses are added. With ChipsCur
			// 12000, rate-us 2000 and daily 3000, the end value is 10000 + 5000 = 15000.
			StartCoroutine(DestroyGOOnceDone(db, GameManager.Instance.GetUser().ChipsCur - GameManager.Instance.rateusFlowBonus, GameManager.Instance.DailyBonus + GameManager.Instance.rateusFlowBonus));
			// Cleared now. DailyBonus is cleared in DestroyGOOnceDone after the animation.
			GameManager.Instance.rateusFlowBonus = 0.0;
		} else if (GameManager.Instance.migrateBonusGranted == 0.0 && GameManager.Instance.DailyBonus > 0.0) {
			chipAmoutText = GameManager.Instance.GetUser().GetCurChipsToAbreviatedString();
			if (RuntimeManager.Instance.ShouldShowDailyBonusAmount()) {
				GameManager.Instance.ShowLobbyBottomBanner("Congratulations! You've collected your daily bonus of " + Util.GetAbbreviatedValueForAmount(GameManager.Instance.DailyBonus) + " chips.", 6f);
			} else {
				GameManager.Instance.ShowLobbyBottomBanner("Congratulations! You've collected your daily bonus.", 6f);
			}
			StatsManager.Instance.LogEconomyStats(GameManager.Instance.DailyBonus, "chips", "daily_bonus");
			StatsManager.Instance.LogCountStats("event", "daily_bonus", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Instance.DailyBonus);
			GoogleAnalytics.Instance.LogMetric("cm" + 5, (int)GameManager.Instance.DailyBonus);
			// Here the daily bonus is added on top of the current balance.
			StartCoroutine(DestroyGOOnceDone(db, GameManager.Instance.GetUser().ChipsCur, GameManager.Instance.DailyBonus));
		} else if (GameManager.Instance.migrateBonusGranted > 0.0) {
			// The label first shows the balance without the migration bonus but with the daily
			// bonus, while the end value adds both. ChipsCur 20000, migration 8000 and daily 1000
			// give the label 13000 and the end value 12000 + 9000 = 21000.
			chipAmoutText = Util.GetAbbreviatedValueForAmount(GameManager.Instance.GetUser().ChipsCur - GameManager.Instance.migrateBonusGranted + GameManager.Instance.DailyBonus);
			GameManager.Instance.ShowLobbyBottomBanner("Congratulations! " + Util.GetAbbreviatedValueForAmount(GameManager.Instance.migrateBonusGranted) + " chips have been added to your account.", 8f);
			StatsManager.Instance.LogEconomyStats(GameManager.Instance.migrateBonusGranted, "chips", "fb_bonus");
			StartCoroutine(DestroyGOOnceDone(db, GameManager.Instance.GetUser().ChipsCur - GameManager.Instance.migrateBonusGranted, GameManager.Instance.DailyBonus + GameManager.Instance.migrateBonusGranted));
			GameManager.Instance.migrateBonusGranted = 0.0;
		} else if (GameManager.Instance.rateusFlowBonus > 0.0) {
			// The start is the balance minus the rate-us bonus, so the end value comes back to
			// ChipsCur.
			chipAmoutText = Util.GetAbbreviatedValueForAmount(GameManager.Instance.GetUser().ChipsCur - GameManager.Instance.rateusFlowBonus);
			GameManager.Instance.ShowLobbyBottomBanner("Thanks for rating Real Teen Patti. We have added  " + Util.GetAbbreviatedValueForAmount(GameManager.Instance.rateusFlowBonus) + " chips to your balance", 6f);
			StatsManager.Instance.LogEconomyStats(GameManager.Instance.rateusFlowBonus, "chips", "rate_us");
			StartCoroutine(DestroyGOOnceDone(db, GameManager.Instance.GetUser().ChipsCur - GameManager.Instance.rateusFlowBonus, GameManager.Instance.rateusFlowBonus));
			GameManager.Instance.rateusFlowBonus = 0.0;
		}
		// These stats are logged whether or not any bonus branch ran.
		if (GameManager.Instance.PlayerLevelledUp) {
			StatsManager.Instance.LogCountStats("event", "level up", GameManager.Instance.GetLoadedLevelName(), "daily_bonus", string.Empty, string.Empty, (long)(ulong)GameManager.Instance.GetUser().level);
		}
		StatsManager.Instance.LogCountStats("game_stats", "chips", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Instance.GetUser().ChipsCur);
		StatsManager.Instance.LogCountStats("game_stats", "level", string.Empty, string.Empty, string.Empty, string.Empty, (long)(ulong)GameManager.Instance.GetUser().level);
	}

	private IEnumerator ShowLevelUpAnimationAsync(float duration)
	{
		yield return new WaitForSeconds(duration);
		GameManager.Instance.ShowLevelUpAnimation();
	}

	private IEnumerator DestroyGOOnceDone(GameObject go, double current, double diff)
	{
		// Waits one frame at a time until the clip stops; go must have an Animation component or
		// this check throws. Then it destroys the object and sets the balance to current + diff.
		// It hands the tweener both current + diff and current, and clears DailyBonus whichever
		// bonus this was for.
		do {
			yield return null;
		}
		while ( go.GetComponent<Animation>().isPlaying);
		UnityEngine.Object.Destroy(go);
		chipTweener.SetFinalValue(current + diff, current);
		GameManager.Instance.GetUser().ChipsCur = current + diff;
		chipAmoutText = Util.GetAbbreviatedValueForAmount(current + diff);
		GameManager.Instance.DailyBonus = 0.0;
	}

	private void UpdateUserMetricDetails()
	{
		User user = GameManager.Instance.GetUser();
		string payerStat = "Non Paying";
		if (user.isPayer) {
			payerStat = "Paying";
		}
		GoogleAnalytics.Instance.LogDimension("cd" + 0, payerStat);
		// Stats types other than these three log no second dimension.
		switch (user.statsType) {
		case "new":
			GoogleAnalytics.Instance.LogDimension("cd" + 2, "New User");
			break;
		case "current":
			GoogleAnalytics.Instance.LogDimension("cd" + 2, "Current User");
			break;
		case "return":
			GoogleAnalytics.Instance.LogDimension("cd" + 2, "Returning User");
			break;
		}
	}

	private void ShowToasters()
	{
		// The message of the day is shown only when motd_show is true and the preference named by
		// motd_flag is still false.
		JsonData MOTD_Show = RuntimeManager.Instance.GetFlag("motd_show");
		JsonData MOTD_Flag = RuntimeManager.Instance.GetFlag("motd_flag");
		if (MOTD_Show != null && (bool)MOTD_Show && MOTD_Flag != null && !Util.GetPreferenceAsBool((string)MOTD_Flag)) {
			GameManager.Instance.ShowMotdDialog();
		}
		chipAmoutText = GameManager.Instance.GetUser().GetCurChipsToAbreviatedString();
		Util.Log("The rate us flow bonus in show toaster is " + GameManager.Instance.rateusFlowBonus);
		// A pending bonus with no lobby error runs the bonus flow and marks the lobby as entered.
		// On later entries, the low-balance check runs unless a rate-us dialog is pending. A lobby
		// error shows the error instead.
		if ((GameManager.Instance.DailyBonus > 0.0 || GameManager.Instance.migrateBonusGranted > 0.0 || GameManager.Instance.rateusFlowBonus > 0.0) && !GameManager.Instance.HasLobbyError) {
			DoDBFlow();
			Globals.Flags[GameFlags.GAME_FLAG_LOBBY_ENTRY_NOT_FIRST] = true;
		} else if (Globals.Flags[GameFlags.GAME_FLAG_LOBBY_ENTRY_NOT_FIRST] && !GameManager.Instance.GetFlag(GameManager.Instance.SHOW_RATEUS_DIALOG) && !GameManager.Instance.HasLobbyError) {
			GameManager.Instance.CheckLowChipBalance(GameFlags.GAME_FLAG_SHOWN_LOBBY_LCB);
		} else if (!GameManager.Instance.HasLobbyError) {
			Globals.Flags[GameFlags.GAME_FLAG_LOBBY_ENTRY_NOT_FIRST] = true;
		} else {
			GameManager.Instance.ShowLobbyError();
		}
	}

	public void UpdateUserData()
	{
		// A lobby claim reuses DestroyGOOnceDone on the leaderboard's chip animation, with the
		// granted amount as the increase. With 9000 chips after a 1000 grant, the count runs from
		// 8000 to 9000.
		if (LeaderboardManager.Instance.lobbyClaimed) {
			LeaderboardManager.Instance.lobbyClaimed = false;
			StartCoroutine(DestroyGOOnceDone(LeaderboardManager.Instance.ChipAnimation, GameManager.Instance.GetUser().ChipsCur - LeaderboardManager.Instance.grantedAmount, LeaderboardManager.Instance.grantedAmount));
		} else {
			chipAmoutText = GameManager.Instance.GetUser().GetCurChipsToAbreviatedString();
			LevelData levelData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
			fbLoginChipAmount.text = "Get " + Util.GetAbbreviatedValueForAmount(levelData.maxDailyBonus) + " Chips!";
		}
		StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(GameManager.Instance.GetUser().pic, pic));
	}

	private void OnApplicationPause(bool pause)
	{
	}

	private void ShowLobbyMessage(string msg)
	{
		GameManager.Instance.ShowLobbyBottomBanner(msg, 8f);
	}

	public void AddObservers()
	{
		NotificationManager.Instance.AddObserver(GameEvent.INSURANCE_EXPIRY, this);
	}

	public void OnNotify(GameEvent evnt, JsonData data)
	{
		GameEvent gameEvent = evnt;
		// InsuranceMode 0 is ignored. Mode 1 reports games left, and any other mode reports
		// seconds left; each clears its matching dialog flag.
		if (gameEvent == GameEvent.INSURANCE_EXPIRY && InsuranceManager.Instance.InsuranceMode != 0) {
			if (InsuranceManager.Instance.InsuranceMode == 1) {
				Util.Log("Got Insurance game update Event: Showing lobby message");
				ShowLobbyMessage("Your current insurance expires in  " + InsuranceManager.Instance.insuranceGameLeft + " games");
				InsuranceManager.Instance.shouldDisplayInsuranceGameDialog = false;
			} else {
				Util.Log("Got Insurance time update Event: Showing lobby message");
				ShowLobbyMessage("Your current insurance expires in " + InsuranceManager.Instance.insuranceTimeLeft + " seconds");
				InsuranceManager.Instance.shouldDisplayInsuranceTimeDialog = false;
			}
		}
	}

	public void Dispose()
	{
		NotificationManager.Instance.RemoveObserver(GameEvent.INSURANCE_EXPIRY, this);
	}

	private void OnDestroy()
	{
		Dispose();
	}
}
