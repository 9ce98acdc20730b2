/*
 * Drives the game's leaderboard and weekly lottery from the lobby against an in-process server,
 * and checks the screens against the server's records. Each test calls Start, which gives a fresh
 * engine and data folder through Harness.Begin, resets the server, turns the named flags on, logs
 * in if asked and runs to the lobby; Dispose closes the socket, restores the table timings and
 * resets the server again. Helpers read and change server state under Server.Lock. LastWeek and
 * NextWeek move the server clock a week ahead to reach the week's turn, and several tests restart
 * the program on the same data folder to check what it kept in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

// The leaderboard and the weekly lottery, from the lobby, against the server's week.
public class LeaderboardTests : System.IDisposable
{
	/// <summary>
	/// The dialog's object name; Close and several lookups build child paths from it.
	/// </summary>
	const string Dialog = "leaderboardDialog(Clone)";

	public void Dispose()
	{
		if (GameSocketManager.Instance != null) {
			GameSocketManager.Instance.CloseConnection(true);
		}
		// AHandWonAtTheTable lowers these for quicker tables, so they are set back here for the
		// next test.
		Tables.BotSeats = 3;
		Tables.BotSeconds = 1.5;
		lock (Server.Lock) {
			Server.Reset();
		}
	}

	/// <summary>A fresh server with those flags on; a guest, or the Facebook profile, run to the lobby.</summary>
	static UserRecord Start(bool facebook, params string[] flags)
	{
		// Harness.StartServer starts the server only once per process, so the Reset under the lock
		// is what clears the previous test's users and flags.
		Harness.Begin();
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Reset();
			foreach (string f in flags) {
				Server.Flags[f] = true;
			}
		}
		if (facebook) {
			// Logging in before the start makes the program reach the lobby as the logged-in
			// profile instead of a new guest.
			Facebook.Unity.FB.LogInWithReadPermissions();
		}
		StartTests.StartToLobby();
		// The lobby's buttons take clicks once delayInput has added their listeners.
		Assert.True(Until(() => Commands.Find("chips").GetComponent<UIEventListener>() != null));
		return Me();
	}

	static UserRecord Me()
	{
		lock (Server.Lock) {
			// Looks up the server's record for the program's current uid, so a test can read or
			// change the same player the screens show.
			return Server.Find(GameManager.Instance.GetUser().uid);
		}
	}

	static UserRecord Rival(string name, int won, double chips)
	{
		lock (Server.Lock) {
			UserRecord r = Server.CreateUser(0, "rival-" + name, name, "", null);
			// HandsWon is what the regional tab ranks and shows as the score; Chips is what the
			// chips tab shows.
			r.HandsWon = won;
			r.Chips = chips;
			return r;
		}
	}

	static void Click(string name)
	{
		// Asserting first makes a missing object fail here, by its name, instead of later in a
		// wait.
		Assert.NotNull(Commands.Find(name));
		Commands.Run("click " + name);
	}

	static bool Until(System.Func<bool> cond)
	{
		// Runs the engine until cond holds or 20 seconds pass; a timeout returns false, which
		// callers wrap in Assert.True.
		return EngineHost.RunUntil(cond, 20);
	}

	static List<string> Calls()
	{
		lock (Server.Lock) {
			// Method names of all posts the server received, in arrival order, so tests can
			// compare positions with IndexOf.
			return Server.Received.Select(p => p.Method).ToList();
		}
	}

	/// <summary>Opens the leaderboard and waits for the server's reply and the rows (or that view) it brings.</summary>
	static void Open(string view = "leaderboard_row_me(Clone)")
	{
		// fromTime is read before the click; waiting for it to change means a new reply arrived
		// rather than an earlier one, and the extra Frame lets the rows settle.
		float replied = LeaderboardManager.Instance.fromTime;
		Click("leaderboard");
		Assert.True(Until(() => LeaderboardManager.Instance.fromTime != replied && Commands.Find(view) != null));
		EngineHost.Frame();
	}

	static void Close()
	{
		Click(Dialog + "/close");
		Assert.True(Until(() => Commands.Find(Dialog) == null));
	}

	static LeaderboardContentController MyRow()
	{
		return Commands.Find("leaderboard_row_me(Clone)").GetComponent<LeaderboardContentController>();
	}

	static double DailyBonus()
	{
		return GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level).maxDailyBonus;
	}

	[Fact]
	public void TheLeaderboardShowsRowsPrizesAndTheCountdownThenCloses()
	{
		UserRecord me = Start(false, "lb_enable");
		Rival("Asha", 3, 5000);
		Open();
		Assert.True(Until(() => Calls().Contains("leaderboardPics")));
		List<string> calls = Calls();
		Assert.True(calls.IndexOf("leaderboard") < calls.IndexOf("leaderboardPics"));
		Assert.Equal("₹1,000", StartTests.Label("first_prize"));
		// The second prize is five times the current level's maxDailyBonus, abbreviated the way
		// the program formats amounts.
		Assert.Equal(Util.GetAbbreviatedValueForAmount(5 * DailyBonus(), 5, true, true) + " Chips", StartTests.Label("second_prize"));
		long left;
		lock (Server.Lock) {
			// Seconds left in the server's week. With 302400 left, 302400 / 86400 = 3 gives "3
			// days left"; with 129600 left the quotient is 1, which is not over 1, so "1 day
			// left".
			left = Server.Week + 7 * 86400 - Server.Now;
		}
		Assert.Equal(left / 86400 > 1 ? left / 86400 + " days left" : "1 day left", StartTests.Label("remaining_time"));
		Assert.Equal("Asha", StartTests.Label("content_regional(Clone)/leaderboard_row(Clone)/normal/name"));
		Assert.Equal("3", StartTests.Label("content_regional(Clone)/leaderboard_row(Clone)/normal/score"));
		Assert.Equal(me.Name, MyRow().name.text);
		// The rival's three wins rank it above this new player, who is second.
		Assert.Equal("2", MyRow().rank.text);
		Close();
	}

	[Fact]
	public void TheTabsRebuildTheirListAndAGuestGetsTheFacebookPanelOnBuddies()
	{
		Start(false, "lb_enable");
		Rival("Asha", 0, 50000);
		Open();
		Click("chips_button");
		Assert.Equal("₹50,000", StartTests.Label("content_chips(Clone)/leaderboard_row(Clone)/chips/chips"));
		// A late reply (pictures, data) rebuilds the open tab, not the buddies list.
		Commands.Find(Dialog).GetComponent<LeaderBoardDialogBehavior>().RepopulateData();
		EngineHost.Frame();
		Assert.NotNull(Commands.Find("chips_scroll/content_chips(Clone)"));
		Assert.Equal("2", MyRow().rank.text);

		Click("buddies_button");
		Assert.Equal("Login to see buddy standings.", StartTests.Label("fb_panel_text"));
		Assert.Null(Commands.Find("leaderboard_row_me(Clone)"));
		Click("regional_button");
		Assert.Null(Commands.Find("fb_panel"));
		// On the regional tab, ranked by wins, the rival with none falls below the player, unlike
		// the chips rank of 2.
		Assert.Equal("1", MyRow().rank.text);

		Click("buddies_button");
		Click("fb_button");
		// The login button on the buddies panel leads to a checkMigrate post to the server.
		Assert.True(Until(() => Calls().Contains("checkMigrate")));
	}

	[Fact]
	public void RankMovementShowsOnTheRows()
	{
		Start(false, "lb_enable");
		UserRecord me = Me();
		UserRecord rival = Rival("Asha", 0, 50000);
		lock (Server.Lock) {
			// One win against the rival's none: global rank 1, while the chips tab (rival has more
			// chips) shows rank 2.
			me.HandsWon = 1;
		}
		Open();
		Click("chips_button");
		Close();
		// The chips rank (2) is not kept as the global rank (1).
		Open();
		// An empty movement label shows that viewing the chips tab did not overwrite the stored
		// global rank of 1.
		Assert.Equal("", MyRow().progressedLabel.text);
		Close();
		lock (Server.Lock) {
			// Four rival wins against the player's one push the player from 1 to 2, shown as
			// moving down one place.
			rival.HandsWon = 4;
		}
		Open();
		Assert.Equal("2", MyRow().rank.text);
		Assert.Equal("Moved down 1 place", MyRow().progressedLabel.text);
		Close();
	}

	[Fact]
	public void AHandWonAtTheTableRaisesTheRankAndTheHudIconShowsTheBadge()
	{
		UserRecord me = Start(false, "lb_enable");
		Rival("Asha", 1, 5000);
		// A faster clock, fewer bot seats and quicker bots make the hand finish within the
		// 20-second waits; Dispose restores the table values.
		EngineHost.ClockSpeed = 10;
		Tables.BotSeats = 2;
		Tables.BotSeconds = 0.2;
		Commands.Run("click instant_play");
		// The bot has nothing left to bet once the hand runs, so it packs at its turn; the player plays blind at theirs.
		Table t = null;
		Assert.True(Until(delegate {
			lock (Server.Lock) {
				t = Tables.All.FirstOrDefault(x => x.Seats.Any(y => y.User == me));
				// Waits until the player's table reaches state 3, then empties the bot's chips in
				// the first seat with no user.
				if (t == null || t.State != 3) {
					return false;
				}
				t.Seats.First(x => x.User == null).BotChips = 0;
				return true;
			}
		}));
		// The hand may already be won, or the player's turn has come with the game menu showing;
		// the branch below handles the second case.
		Assert.True(Until(delegate { lock (Server.Lock) { return me.HandsWon == 1 || t.Turn == me.Uid && GameManager.Instance.GetGame().gameMenu.activeInHierarchy; } }));
		bool won;
		lock (Server.Lock) {
			won = me.HandsWon == 1;
		}
		if (!won) {
			Click("blind_btn");
			Click("same");
		}
		// Rank 2 to 1 (MESSAGE_LEADERBOARD_UPDATED): a green plus 1 on the HUD's icon, after its 7 s wait.
		Assert.True(Until(() => StartTests.Label("leaderboard_button/lb_movement/lb_movement_number") == "1"));
		Assert.Equal("icon_plus", Commands.Find("leaderboard_button").GetComponent<LeaderboardIconController>().innerSign.spriteName);
		lock (Server.Lock) {
			// The server agrees: the single win lifted the player from second to first.
			Assert.Equal(1, Server.GlobalRank(me));
		}
	}

	[Fact]
	public void NearTheWeeksEndTheOpenDialogClosesAndFetchesTheBoardAgain()
	{
		Start(false, "lb_enable");
		lock (Server.Lock) {
			// Moves the server clock to 30 seconds before the week's end: adding end - 30 - Now to
			// the offset. If Now is 100000 before the end, the offset grows by 99970.
			Server.ClockOffset += Server.Week + 7 * 86400 - 30 - Server.Now;
		}
		Open();
		GameObject first = Commands.Find(Dialog);
		// Under a minute left, the countdown is in seconds.
		Assert.EndsWith("seconds left", StartTests.Label("remaining_time"));
		EngineHost.ClockSpeed = 10;
		// first == null turns true once the engine destroys the dialog; a second leaderboard post
		// shows the board was fetched again.
		Assert.True(Until(() => first == null && Calls().Count(m => m == "leaderboard") >= 2));
	}

	/// <summary>Me and a rival with those wins this week; then the week turns, the top three get prizes.</summary>
	static UserRecord LastWeek(int mine, int rival)
	{
		UserRecord me = Start(false, "lb_enable");
		Rival("Asha", rival, 5000);
		lock (Server.Lock) {
			me.HandsWon = mine;
			// A week forward makes the week with these wins last week, whose top three have
			// prizes.
			Server.ClockOffset += 7 * 86400;
		}
		return me;
	}

	[Fact]
	public void AChipsPrizeIsClaimedIntoTheBalance()
	{
		// The rival's five wins beat the player's two, so the player places second and gets the
		// chips prize.
		UserRecord me = LastWeek(2, 5);
		double before = me.Chips, prize = 5 * DailyBonus();
		Open("claim_other");
		Assert.Equal("Asha", StartTests.Label("claim_other/winnerName"));
		Assert.Equal("Claim " + Util.GetAbbreviatedValueForAmount(prize, 5, true, true) + " Chips!", StartTests.Label("claim_other/buttonText"));
		Click("claim_other/claimButton");
		Assert.True(Until(() => StartTests.Label("BottomBanner/bottomBanner(Clone)/msg") != null));
		Assert.Equal("Congratulations! " + Util.GetAbbreviatedValueForAmount(prize, 5, true, true) + " have been added to your account.",
			StartTests.Label("BottomBanner/bottomBanner(Clone)/msg"));
		Assert.Equal(before + prize, me.Chips);
		Assert.Null(me.ClaimPrize);
		// EndsWith because the label carries a currency prefix; N0 with the invariant culture
		// writes 1234567 as 1,234,567.
		Assert.True(Until(() => StartTests.Label("chipsAmt").EndsWith((before + prize).ToString("N0", System.Globalization.CultureInfo.InvariantCulture))));
		Assert.True(Until(() => Commands.Find(Dialog) == null));
	}

	[Fact]
	public void ACashPrizeAsksForAValidEmailAndPhone()
	{
		// Five wins against two put the player first, whose prize is cash and needs the claim
		// form.
		UserRecord me = LastWeek(5, 2);
		Open("winner");
		Assert.True(Until(() => StartTests.Label("winner/buttonText") != ""));
		Assert.Equal(":5", StartTests.Label("winner/gamesWon"));
		Assert.Equal("Claim ₹1,000 Cash", StartTests.Label("winner/buttonText"));
		Click("winner/claimButton");
		Assert.True(Until(() => Commands.Find("claimDialog(Clone)") != null));
		Commands.Run("type email ravi-at-example");
		Commands.Run("type phone 9876543210");
		Click("submit");
		Assert.Equal("Error : Please provide a valid Email address.", StartTests.Label("claimDialog(Clone)/error"));
		Commands.Run("type email ravi@example.com");
		Commands.Run("type phone 98");
		Click("submit");
		Assert.Equal("Error : Please provide a valid phone number.", StartTests.Label("claimDialog(Clone)/error"));
		// Both invalid submits are refused before anything is posted to the server.
		Assert.DoesNotContain("leaderboardClaim", Calls());
		Commands.Run("type phone 9876543210");
		Click("submit");
		Assert.True(Until(() => StartTests.Label("BottomBanner/bottomBanner(Clone)/msg") == "Thank you. We will get in touch with you shortly."));
		lock (Server.Lock) {
			Assert.Equal("ravi@example.com", (string)Server.CashClaims.Single()["email"]);
			Assert.Equal("9876543210", (string)Server.CashClaims.Single()["phone"]);
		}
		Assert.Null(me.ClaimPrize);
		Assert.Null(Commands.Find("claimDialog(Clone)"));
	}

	// ---- lottery ----

	static bool Shown(string panel)
	{
		GameObject go = Commands.Find(panel);
		// A panel counts as shown only if its object exists and its UICustomView reports it
		// active.
		return go != null && go.GetComponent<UICustomView>().IsPanelActive;
	}

	static LotteryWeekData Stored()
	{
		// Null until the program has saved a lottery week under this PlayerPrefs key.
		return PlayerPrefs.HasKey("LotteryWeekData") ? ExtensionMethods.LoadData<LotteryWeekData>("LotteryWeekData") : null;
	}

	[Fact]
	public void TheWeekLoadsIntoPreferencesTheIconAndTheHomePanelAlsoAfterARestart()
	{
		Start(false, "enable_lottery", "enable_lottery_icon");
		Assert.True(Until(() => Shown("HomePanel")));
		Assert.Equal(new[] { "fetchAllLotteryWinners", "getLotteryTickets", "getLotteryInfo", "getLotteryLeaders" },
			Calls().Where(m => m.Contains("Lottery")).Take(4));
		string prize;
		long end;
		lock (Server.Lock) {
			// The prize rotates by week number: Week / 604800 counts whole weeks, taken mod 3. A
			// Week of 1209600 gives 2, so the third entry.
			prize = Server.LotteryPrizes[Server.Week / (7 * 86400) % 3];
			end = Server.Week + 7 * 86400;
		}
		Assert.Equal(prize, Stored().mLotteryDetails.mLotteryPrize);
		Assert.Equal(end.ToString(), Stored().mLotteryDetails.mLotteryEndDate);
		Assert.Equal(prize, StartTests.Label("lottery_prize"));
		UIRemoteImage pic = Commands.Find("lotteryIcon").GetComponent<LotteryIcon>().mLobbyScreenLotteryIconPrizePic;
		Assert.EndsWith("images/lotteryprizes/" + prize + ".png", pic.mUrl);
		Assert.True(Until(() => pic.mTexture.mainTexture != null));
		Assert.Equal(prize, StartTests.Label("HomePanel/prize"));
		int hour = Util.GetIstDateTime().Hour;
		// The collect interval depends on the hour in IST: 120 minutes before noon, 60 after.
		Assert.Equal("Collect a ticket every " + (hour < 12 ? 120 : 60) + " minutes  ", StartTests.Label("collect_details"));
		// Days count as hours: over a day left shows more than 24 hours.
		long hours = (end - (long)GameManager.Instance.GetServerTime()) / 3600;
		// Either value is accepted because an hour boundary can pass between this calculation and
		// the label's update.
		Assert.True(Until(() => StartTests.Label("end_time").StartsWith(hours + ":") || StartTests.Label("end_time").StartsWith((hours - 1) + ":")));

		// The next start uses the stored week: no new fetch of it, leaders refreshed, the screen shown again.
		string data = EngineHost.DataPath;
		int calls = Calls().Count;
		// A restart keeps the data folder but resets the engine, so only what the program stored
		// survives.
		EngineHost.Reset();
		EngineHost.DataPath = data;
		StartTests.StartToLobby();
		Assert.True(Until(() => Shown("HomePanel") && StartTests.Label("HomePanel/prize") == prize));
		List<string> again = Calls().Skip(calls).Where(m => m.Contains("Lottery")).ToList();
		Assert.Contains("getLotteryLeaders", again);
		Assert.DoesNotContain("getLotteryInfo", again);
	}

	/// <summary>Collects a ticket from the open home panel and waits for it in its slot.</summary>
	static string Collect()
	{
		Assert.True(Until(() => Shown("HomePanel") && Commands.Find("claim_ticket").GetComponent<UIButton>().isEnabled));
		Click("claim_ticket");
		// A collected ticket shows a count of 1 and starts the "Claim In" countdown on the button.
		Assert.True(Until(() => StartTests.Label("tickets_count") == "1" && StartTests.Label("claim_ticket_label").StartsWith("Claim In ")));
		return Me().Tickets.Single();
	}

	[Fact]
	public void ATicketIsCollectedAfterAGuestIsSentToFacebook()
	{
		Start(false, "enable_lottery", "enable_lottery_icon");
		Assert.True(Until(() => Shown("HomePanel")));
		Click("claim_ticket");
		// The guest's click leads to login; waiting for the profile's name and a chips label means
		// the logged-in lobby is back.
		Assert.True(Until(() => GameManager.Instance.GetUser() != null && GameManager.Instance.GetUser().name == "Ravi" && StartTests.Label("chipsAmt") != null));
		Assert.DoesNotContain("getLottery", Calls());
		string ticket = Collect();
		Assert.Equal(ticket, StartTests.Label("ticket_row0/Ticket : 0/number"));
		// The last lottery post other than getLottery is the leaders refresh that follows a
		// collect.
		Assert.Equal("getLotteryLeaders", Calls().Last(m => m.Contains("Lottery") && m != "getLottery"));
		Assert.Equal(ticket, Stored().mUserLotteryTickets.Single());
	}

	[Fact]
	public void TicketsWinnersLeadersAndTermsOpenAndClose()
	{
		Start(true, "enable_lottery", "enable_lottery_icon");
		Collect();
		System.Text.StringBuilder log = new System.Text.StringBuilder();
		// The log is captured to see the OpenURL the terms button writes; finally restores console
		// output for later tests.
		EngineHost.LogSink = s => log.AppendLine(s);
		try {
			Click("my_tickets");
			Assert.True(Until(() => Shown("TicketsPanel") && !Shown("HomePanel")));
			Click("lottery_back");
			Assert.True(Until(() => Shown("HomePanel") && !Shown("TicketsPanel")));
			Click("previous_winners");
			Assert.True(Until(() => Shown("WinnersPanel")));
			Click("lottery_back");
			Assert.True(Until(() => Shown("HomePanel")));
			Click("lottery_leaders");
			Assert.True(Until(() => Shown("LeadersPanel")));
			Assert.Equal("(YOU)Ravi Kumar", StartTests.Label("Leader : 0/mName"));
			Assert.Equal("1", StartTests.Label("Leader : 0/mRank"));
			Click("lottery_back");
			Assert.True(Until(() => Shown("HomePanel")));
			Click("terms");
			Assert.Contains("OpenURL http", log.ToString());
			Click("lottery_close");
			Assert.True(Until(() => !Shown("LotteryScreen") && !Shown("HomePanel")));
		} finally {
			EngineHost.LogSink = System.Console.WriteLine;
		}
	}

	/// <summary>A Facebook player collects a ticket; a week passes and the app starts again: the stored week's
	/// announcement falls due, the week is flushed and the next one loaded, with this week's draw.</summary>
	static UserRecord NextWeek()
	{
		UserRecord me = Start(true, "enable_lottery", "enable_lottery_icon");
		Collect();
		string data = EngineHost.DataPath;
		lock (Server.Lock) {
			// A week forward, then a restart on the same folder, puts the stored week past its
			// end.
			Server.ClockOffset += 7 * 86400;
		}
		EngineHost.Reset();
		EngineHost.DataPath = data;
		StartTests.StartToLobby();
		Assert.True(Until(() => Shown("WinnerPanel")));
		return me;
	}

	[Fact]
	public void AtTheWeeksEndTheNextWeekLoadsWithTheWinnersAnnouncement()
	{
		UserRecord me = NextWeek();
		LotteryWin win;
		lock (Server.Lock) {
			win = Server.LotteryWinners.Single();
			// After the draw the server holds no tickets for the player, and the stored week is
			// flushed of them too.
			Assert.Empty(me.Tickets);
		}
		Assert.Equal(me.Uid, win.Uid);
		Assert.Equal(win.Week, Stored().GetLotteryWinner().wk);
		Assert.Empty(Stored().mUserLotteryTickets);
		Assert.True(Shown("AnnouncementPanel"));
		Assert.Equal("Ravi Kumar", StartTests.Label("winner_name"));
	}

	[Fact]
	public void TheWinnersClaimFormChecksTheEmailAndSendsWhatWasTyped()
	{
		NextWeek();
		Click("claim_prize");
		Assert.True(Until(() => Shown("ContactForm")));
		Commands.Run("type lottery_email ravi-at-example");
		Click("lottery_submit");
		Assert.Equal("Please Enter A Valid Email Address", StartTests.Label("variationScreenMsg"));
		// Engine time passes between the two submits so the error message can make way for the
		// next one.
		EngineHost.RunFrames(2.5f);
		Commands.Run("type lottery_email ravi@example.com");
		Click("lottery_submit");
		Assert.True(Until(() => StartTests.Label("variationScreenMsg") == "Our Representative Will Get Back To You Shortly"));
		Assert.True(Until(() => Stored() != null && Stored().GetLotteryWinner() != null && Stored().GetLotteryWinner().hc));
		lock (Server.Lock) {
			LotteryWin win = Server.LotteryWinners.Single();
			Assert.True(win.Claimed);
			Assert.Equal("ravi@example.com", win.Email);
			// Only the email was typed, so the phone is sent empty.
			Assert.Equal("", win.Phone);
			Assert.Single(Server.Received, p => p.Method == "lotteryClaim");
		}
	}

	[Fact]
	public void AClaimWhosePostFailsKeepsWhatWasTypedAndShowsNoConfirmation()
	{
		NextWeek();
		Click("claim_prize");
		Assert.True(Until(() => Shown("ContactForm")));
		Commands.Run("type lottery_email ravi@example.com");
		// A stopped server makes the post fail; finally starts it again because
		// Harness.StartServer will not start it a second time.
		Server.Stop();
		try {
			Click("lottery_submit");
			Assert.True(Until(() => Commands.Find("lottery_loader") == null));
			Assert.NotEqual("Our Representative Will Get Back To You Shortly", StartTests.Label("variationScreenMsg"));
			Assert.Equal("ravi@example.com", Commands.Find("lottery_email").GetComponent<UIInput>().value);
		} finally {
			Server.Start();
		}
	}

	[Fact]
	public void ACollectThatFailsStopsTheLoaderAndSaysTheLotteryIsUnavailable()
	{
		Start(true, "enable_lottery", "enable_lottery_icon");
		Assert.True(Until(() => Shown("HomePanel") && Commands.Find("claim_ticket").GetComponent<UIButton>().isEnabled));
		Server.Stop();
		try {
			Click("claim_ticket");
			Assert.True(Until(() => StartTests.Label("variationScreenMsg") == "Lottery Is Unavailable Right Now Please Try Again Later..."));
			// The failure stops the loader and collects nothing, leaving the count at 0.
			Assert.Null(Commands.Find("lottery_loader"));
			Assert.Equal("0", StartTests.Label("tickets_count"));
		} finally {
			Server.Start();
		}
	}
}
