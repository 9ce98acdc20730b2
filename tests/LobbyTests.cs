/*
 * Drives the game client through its lobby from start to finish with xUnit facts. Each test gets
 * fresh process state from Harness and a local game server, runs the client into the lobby, then
 * checks labels found by object path, the posts the server recorded, preferences and the captured
 * log. Server-side state (users, flags, clock offset, config edits) is changed under Server.Lock
 * and is usually followed by Restart, which keeps the same data directory so the client comes back
 * as the same device. Sent skips every post received before Begin took its mark, so counts belong
 * to the current test only. Dispose sends logging back to the console and resets the server for
 * the next class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

// The lobby: entering it (balance, level, online count, avatar, daily bonus, message of the day, low-chip
// nudge, shop label, variation of the day), runtime flags and config files, the settings panel and the support form,
// the own profile.
public class LobbyTests : IDisposable
{
	/// <summary>
	/// Lines logged by the program under test, handed to Harness.Begin; every read takes its lock.
	/// </summary>
	readonly List<string> log = new List<string>();
	/// <summary>
	/// Data path of the install made by Begin; Restart puts it back so preferences and saved config
	/// files outlive the new program start.
	/// </summary>
	string data;
	/// <summary>
	/// Number of server posts already recorded when Begin ran; Sent skips that many, so if 40 posts
	/// came from earlier tests only the 41st onward count.
	/// </summary>
	int mark;

	public void Dispose()
	{
		// Begin routed logging into this instance's list, so the console sink is restored before
		// the next test.
		EngineHost.LogSink = Console.WriteLine;
		Server.Reset();
	}

	/// <summary>A new install (fresh process state) with the server stand-in, its log kept.</summary>
	void Begin()
	{
		Harness.Begin(log);
		Harness.StartServer();
		data = EngineHost.DataPath;
		lock (Server.Lock) {
			mark = Server.Received.Count;
		}
	}

	/// <summary>Runs the program to the lobby and until its buttons take taps (LobbySceneBtnBehavior.delayInput).</summary>
	static void Enter()
	{
		StartTests.StartToLobby();
		// Polls for up to 5 seconds until the profile object has a UIEventListener; tests that
		// click right after Enter depend on this wait.
		Assert.True(EngineHost.RunUntil(() => Commands.Find("profile").GetComponent<UIEventListener>() != null, 5));
	}

	/// <summary>The program started again on the same device.</summary>
	void Restart()
	{
		// New process state without the log list, then the old data path before entering, so the
		// program reads the same preferences and files while the server keeps its users.
		Harness.Begin();
		EngineHost.DataPath = data;
		Enter();
	}

	List<Post> Sent(string method)
	{
		lock (Server.Lock) {
			// Filters and copies inside the lock, so callers can count and index the result after
			// the lock is released.
			return Server.Received.Skip(mark).Where(p => p.Method == method).ToList();
		}
	}

	bool Logged(string line)
	{
		lock (log) {
			// Whole-line match, not a substring search.
			return log.Contains(line);
		}
	}

	static UserRecord Me()
	{
		lock (Server.Lock) {
			// Returns the server's live record for the client's uid; tests change it under
			// Server.Lock and then Restart so the client fetches it again.
			return Server.Users[GameManager.Instance.GetUser().uid];
		}
	}

	static string Label(string name)
	{
		return StartTests.Label(name);
	}

	static void Run(string command)
	{
		Commands.Run(command);
	}

	static string Banner()
	{
		// Returns null when no info box is showing, which several tests assert.
		return Label("info_box_ui(Clone)/lbl");
	}

	static UIButton Switch(string name)
	{
		return Commands.Find(name).GetComponent<UIButton>();
	}

	static SettingsUI Settings()
	{
		return Commands.Find("settings_panel").GetComponent<SettingsUI>();
	}

	static string LevelsCsv()
	{
		// Reads the level table the server serves, from its resources folder under the file name
		// ConfigFiles maps LevelConfig.csv to; tests append rows to this text.
		return File.ReadAllText(Path.Combine(Server.ResourcesDir, Server.ConfigFiles["LevelConfig.csv"]));
	}

	// ---- entering the lobby ----

	[Fact]
	public void EnteringTheLobbyShowsBalanceLevelAvatarOnlineCountAndLabels()
	{
		Begin();
		Enter();
		Assert.Equal("Level 1", Label("levelText"));
		Assert.Equal("₹10,000", Label("chipsAmt"));
		// The suffix is stripped so the count parses as a number, and the right-hand online label
		// must not exist at all.
		Assert.InRange(int.Parse(Label("onlineTextCentre").Replace(" Players online!", "")), 40000, 74999);
		Assert.Null(Commands.Find("onlineTextRight"));
		Assert.Equal("Get 2,000 Chips!", Label("fbLoginChipAmount"));
		Assert.Equal("FREE!", Label("chips/freeChips"));
		// The avatar texture arrives asynchronously, so this polls instead of checking once.
		Assert.True(EngineHost.RunUntil(() => Commands.Find("Lobby").GetComponent<Lobby>().pic.mainTexture != null, 5));
		// The variation of the day is flag votd when its table scene exists (else vod, else "555"); the forced
		// four-button layout (limit_lobby_buttons, jump as third variation) then shows the no-limit name on that button.
		Assert.Equal(Application.CanStreamedLevelBeLoaded("game_hukam") ? "hukam" : "555", GameManager.Instance.GetVariationGameType());
		Assert.Equal("NO LIMIT", Label("vowText"));
		Assert.Null(Commands.Find("threeBtnContainer"));
		Assert.Null(Label("bottomBanner(Clone)/msg"));
		Assert.Null(Commands.Find("motdFlowDialog(Clone)"));
	}

	[Fact]
	public void AGuestsBuddyListLoadsInTheLobbyWithoutAnException()
	{
		Begin();
		Enter();
		lock (Server.Lock) {
			// The new friend exists only on the server until Restart makes the client load the
			// buddy list again.
			Me().Friends.Add(Server.CreateUser(0, "Priya", "Priya", "", null).Uid);
		}
		Restart();
		Assert.True(EngineHost.RunUntil(() => FriendsManager.Instance.BuddyEntries.Count == 1, 5));
		lock (log) {
			// Any logged line containing an exception marker fails the test, even if the buddy
			// entry loaded.
			Assert.DoesNotContain(log, l => l.Contains("Exception:"));
		}
	}

	[Fact]
	public void ANewDayPaysTheDailyBonusOnceWithABannerAndTheChipsCountingUp()
	{
		Begin();
		Enter();
		lock (Server.Lock) {
			// Moves the server clock on by 86,400 seconds, one day, so the next entry counts as a
			// new day.
			Server.ClockOffset = 86400;
		}
		Restart();
		Assert.Equal("Congratulations! You've collected your daily bonus of 2,000 chips.", Label("bottomBanner(Clone)/msg"));
		List<string> shown = new List<string>();
		// Samples the balance label every frame until it ends in 12,000 (10,000 plus the 2,000
		// bonus); a first sample of 10,000 and more than two samples show it counted up instead of
		// jumping.
		Assert.True(EngineHost.RunUntil(() => { shown.Add(Label("chipsAmt")); return shown.Last().EndsWith("12,000"); }, 10));
		Assert.Equal("₹10,000", shown[0]);
		Assert.True(shown.Count > 2);
		Assert.Equal(12000, Me().Chips);
		// After the count-up the player's own balance is the server's (the profile shows it).
		Run("click profile");
		Assert.True(EngineHost.RunUntil(() => Label("levelChips") == "₹12,000 Chips", 5));
		// The bonus banner is expected to go away on its own within 5 seconds.
		Assert.True(EngineHost.RunUntil(() => Label("bottomBanner(Clone)/msg") == null, 5));

		// The same day again: no bonus.
		Restart();
		Assert.Equal("₹12,000", Label("chipsAmt"));
		Assert.Null(Label("bottomBanner(Clone)/msg"));
	}

	[Fact]
	public void TheMessageOfTheDayShowsUntilAcceptedAndOpensItsLink()
	{
		Begin();
		lock (Server.Lock) {
			// Set before Enter so the first lobby entry already sees the flag.
			Server.Flags["motd_show"] = true;
		}
		Enter();
		Assert.Equal("Welcome to the table!", Label("motdFlowDialog(Clone)/motdMessage"));
		Run("click accept_btn");
		Assert.True(EngineHost.RunUntil(() => Commands.Find("motdFlowDialog(Clone)") == null, 5));
		// Accepting opens the message's link and stores motd_1 as true; after Restart that
		// preference keeps the dialog from showing again.
		Assert.True(Logged("OpenURL http://localhost:8080/motd"));
		Assert.True(Util.GetPreferenceAsBool("motd_1"));

		Restart();
		EngineHost.RunFrames(0.5f);
		Assert.Null(Commands.Find("motdFlowDialog(Clone)"));
	}

	[Fact]
	public void LowChipsOnALaterLobbyEntryAnimateTheShopButtonWithABanner()
	{
		Begin();
		Enter();
		lock (Server.Lock) {
			// 3,000 chips is well under level 1's 10,000 starting chips; the balance lives on the
			// server, so the client sees it only after Restart.
			Me().Chips = 3000;
		}
		// The first entry of a run does not check the balance.
		Restart();
		EngineHost.RunFrames(0.5f);
		Assert.Null(Banner());
		Assert.Equal("FREE!", Label("chips/freeChips"));

		// Below (1 - lcb_cutoff) of the level's 10,000 starting chips on the next entry.
		Run("load lobby");
		Assert.True(EngineHost.RunUntil(() => Banner() == "Running low on chips? Tap the Free Chips button above to get more chips.", 5));
		Assert.True(Commands.Find("chips/freeChips").GetComponent<Animation>().isPlaying);
		Assert.Equal(MarketTab.FREECHIPSTAB, GameManager.Instance.marketDialogMode);
		Assert.True(Globals.Flags[GameFlags.GAME_FLAG_IN_LCB_MODE]);
	}

	// ---- runtime flags and config files ----

	[Fact]
	public void RuntimeFlagsAreRefreshedEvery300SecondsAndAppliedOnlyWhenNewer()
	{
		Begin();
		Enter();
		Assert.Equal(1, RuntimeManager.Instance.GetCurrentRuntimeVersion());
		// The lobby entry made exactly one flags request.
		Assert.Single(Sent("getruntimeflagsver"));
		lock (Server.Lock) {
			Server.Flags["earning_activity"] = "onlybuy";
		}
		// Speeds up the engine clock so the 300-second refresh falls within the waits below.
		EngineHost.ClockSpeed = 100;
		// Changed without a new version: fetched, not applied.
		Assert.True(EngineHost.RunUntil(() => Sent("getruntimeflagsver").Count == 2, 10));
		EngineHost.RunFrames(30f);
		// The second request reports cv=1, the version held; since the server still says version
		// 1, the changed earning_activity is ignored and the label stays FREE!.
		Assert.Equal("1", Sent("getruntimeflagsver")[1].Form["cv"]);
		Assert.Equal("fb", (string)RuntimeManager.Instance.GetFlag("earning_activity"));
		Assert.Equal("FREE!", Label("chips/freeChips"));

		lock (Server.Lock) {
			// Raising the version makes the next refresh apply the flags, and onlybuy turns the
			// shop label into BUY! after exactly one more request.
			Server.FlagsVersion = 2;
		}
		Assert.True(EngineHost.RunUntil(() => Label("chips/freeChips") == "BUY!", 10));
		Assert.Equal(3, Sent("getruntimeflagsver").Count);
		Assert.Equal(2, RuntimeManager.Instance.GetCurrentRuntimeVersion());
		Assert.Equal("onlybuy", (string)RuntimeManager.Instance.GetFlag("earning_activity"));
	}

	[Fact]
	public void ConfigFilesAreKeptOnlyWhenTheirMd5Matches()
	{
		Begin();
		// Appends a level 21 row to the served table; the MD5 of this exact text names the version
		// the client should keep.
		string a = LevelsCsv() + "21,200000,2000,256000,2048000,100000,40000,Legend\n";
		string iap = File.ReadAllText(Path.Combine(Server.ResourcesDir, Server.ConfigFiles["IAPConfig_v1.csv"]));
		lock (Server.Lock) {
			Server.ConfigEdits["LevelConfig.csv"] = a;
			// Edits a value in the IAP config row that lists levels 1 to 20; the test then expects
			// IsSaleOn and a SALE! label.
			Server.ConfigEdits["IAPConfig_v1.csv"] = iap.Replace("1&2&3&4&5&6&7&8&9&10&11&12&13&14&15&16&17&18&19&20,0,", "1&2&3&4&5&6&7&8&9&10&11&12&13&14&15&16&17&18&19&20,20,");
		}
		Enter();
		// First 8 hex characters of the MD5; the client records them under Latest_Client_Content
		// and uses them in the saved file's name.
		string versionA = Server.Md5(a).Substring(0, 8);
		string fileA = LevelConfigManager.GetFileName("LevelConfig.csv", versionA);
		// Before the first refresh the bundled table has no level 21.
		Assert.Null(GameManager.Instance.GetLevelData(21));
		EngineHost.ClockSpeed = 100;
		// The check runs with the flags already held, so the files come with the first refresh.
		Assert.True(EngineHost.RunUntil(() => Util.GetPreferenceAsString("Latest_Client_Content", "") == versionA, 15));
		Assert.Equal(a, File.ReadAllText(fileA));
		Assert.Equal("Legend", GameManager.Instance.GetLevelData(21).title);
		Assert.True(EngineHost.RunUntil(() => GameManager.Instance.PaymentsMgr.IsSaleOn(), 5));
		Run("load lobby");
		Assert.True(EngineHost.RunUntil(() => Label("chips/freeChips") == "SALE!", 5));

		// A newer file published with a wrong MD5: downloaded, refused; the old copy stays.
		string b = a + "22,200000,2000,256000,2048000,100000,40000,Champion\n";
		// Counts requests so far, so the wait below gives the client three refresh cycles to fetch
		// and check the new file.
		int fetches = Sent("getruntimeflagsver").Count;
		lock (Server.Lock) {
			Server.ConfigEdits["LevelConfig.csv"] = b;
			Server.Flags["LevelConfig.csv_md5"] = new string('0', 32);
			Server.FlagsVersion = 2;
		}
		Assert.True(EngineHost.RunUntil(() => Sent("getruntimeflagsver").Count >= fetches + 3, 20));
		// The flags already name the new version, yet Latest_Client_Content keeps versionA, the
		// old file stays, nothing is saved under the new name and level 22 stays unknown.
		Assert.Equal(Server.Md5(b).Substring(0, 8), RuntimeManager.Instance.GetFlag("LevelConfig.csv").ToString());
		Assert.Equal(versionA, Util.GetPreferenceAsString("Latest_Client_Content", ""));
		Assert.True(File.Exists(fileA));
		Assert.False(File.Exists(LevelConfigManager.GetFileName("LevelConfig.csv", Server.Md5(b).Substring(0, 8))));
		Assert.Null(GameManager.Instance.GetLevelData(22));
	}

	// ---- settings and support ----

	[Fact]
	public void SettingsOpenAndCloseAndKeepTheSwitchesInPreferences()
	{
		Begin();
		Enter();
		EngineHost.RunFrames(0.5f);
		// While the panel is hidden its sound switch does not handle a click.
		Assert.False(NGUIHost.Click(Commands.Find("sound_button")));
		Run("click Settings/Close_Button");
		// Waits for the panel to be active and fully faded in (alpha 1) before tapping its
		// switches.
		Assert.True(EngineHost.RunUntil(() => Settings().IsPanelActive && Settings().mUIRect.alpha == 1f, 3));
		Run("click sound_button");
		Run("click music_button");
		Run("click vibration_button");
		// One click on each switch turns it off, so all three start on for a new install.
		Assert.False(GameManager.Instance.PlaySound || GameManager.Instance.PlayMusic || GameManager.Instance.PlayVibration);
		Assert.Equal("off_btn", Switch("sound_button").normalSprite);
		Assert.Equal("off_btn", Switch("vibration_button").normalSprite);
		Assert.Equal(GameManager.Instance.GetUser().uid, Label("accountInfoLabel"));
		Assert.Equal(PlatformGlobals.DeviceId, Label("deviceInfoLabel"));
		Assert.Equal("LOGIN WITH FACEBOOK", Label("logoutText"));
		Assert.Equal("Version 1.26", Label("versionNo"));
		Run("click pp_button");
		Run("click tos_button");
		Assert.True(Logged("OpenURL http://studio.example/privacy-policy.html"));
		Assert.True(Logged("OpenURL http://studio.example/terms-of-service.html"));
		// Music is switched back on, so after Restart only music shows on_btn; the switch states
		// are read back from preferences.
		Run("click music_button");
		Assert.True(GameManager.Instance.PlayMusic);
		Run("click settings_menu_back_but");
		Assert.True(EngineHost.RunUntil(() => !Settings().IsPanelActive && Settings().mUIRect.alpha == 0f, 3));
		// Once closed and faded to alpha 0, the panel ignores clicks again.
		Assert.False(NGUIHost.Click(Commands.Find("sound_button")));

		Restart();
		EngineHost.RunFrames(0.5f);
		Assert.Equal("off_btn", Switch("sound_button").normalSprite);
		Assert.Equal("on_btn", Switch("music_button").normalSprite);
		Assert.Equal("off_btn", Switch("vibration_button").normalSprite);
	}

	[Fact]
	public void TheSupportFormNeedsAnEmailAndFiveWordsThenSendsIt()
	{
		Begin();
		Enter();
		Run("click Settings/Close_Button");
		Assert.True(EngineHost.RunUntil(() => Settings().IsPanelActive, 3));
		Run("click cs_button");
		Assert.NotNull(Commands.Find("customer_support_ui(Clone)"));
		// Opening the support form closes the settings panel.
		Assert.True(EngineHost.RunUntil(() => !Settings().IsPanelActive, 3));
		Run("type emailInfo not-an-email");
		Run("type problemDescription my chips vanished");
		Run("click submit_button");
		// The email is checked first: with both fields bad, only the email error shows.
		Assert.Equal("Please enter a valid email address", Label("errorMsg"));
		Run("type emailInfo me@example.com");
		Run("click submit_button");
		// Three words fail the five-word rule, and nothing is posted while either check fails.
		Assert.Equal("Your problem description should be atleast 5 words", Label("errorMsg"));
		EngineHost.RunFrames(0.5f);
		Assert.Empty(Sent("sendemail"));

		Run("type problemDescription my chips vanished after the last hand");
		Run("click submit_button");
		// The confirmation banner shows right on submit, and the sendemail post follows within 5
		// seconds.
		Assert.Equal("Our Representative Will Get Back To You Shortly", Banner());
		Assert.True(EngineHost.RunUntil(() => Sent("sendemail").Count == 1, 5));
		Dictionary<string, string> form = Sent("sendemail")[0].Form;
		Assert.Equal("me@example.com", form["email"]);
		Assert.Equal("my chips vanished after the last hand", form["content"]);
		// uid and name come from the server record; version is a separate form field, not the
		// displayed version label.
		Assert.Equal(Me().Uid, form["uid"]);
		Assert.Equal(Me().Name, form["name"]);
		Assert.Equal("37", form["version"]);
		Assert.Null(Commands.Find("customer_support_ui(Clone)"));
	}

	// ---- own profile ----

	[Fact]
	public void TheOwnProfileShowsLevelChipsNextLevelAndGameStats()
	{
		Begin();
		Enter();
		lock (Server.Lock) {
			UserRecord me = Me();
			me.HandsWon = 7;
			me.HandsPlayed = 12;
			me.BiggestPot = 5000;
			// Best hand as JSON cards; the first card (Suit 1, Value 1) is expected to show with
			// the spades and ace sprites.
			me.BestHand = JsonNode.Parse("[{\"Suit\":1,\"Value\":1},{\"Suit\":1,\"Value\":13},{\"Suit\":1,\"Value\":12}]");
		}
		Restart();
		Run("click profile");
		Assert.True(EngineHost.RunUntil(() => Commands.Find("player_stats_ui(Clone)/profileContainer") != null, 5));
		Assert.Equal(Me().Name, Label("userName"));
		Assert.Equal("Level 1", Label("player_stats_ui(Clone)/level"));
		Assert.Equal("Newcomer", Label("levelTitle"));
		Assert.Equal("₹10,000 Chips", Label("levelChips"));
		Assert.Equal("2,000 Chips", Label("levelDB"));
		Assert.Equal("Level 2", Label("nextLevelNumber"));
		Assert.Equal("Beginner", Label("nextLevelTitle"));
		Assert.Equal("10,000 Chips", Label("nextLevelChipsRequired"));
		// Hands won over hands played, so 7 and 12 show as 7/12.
		Assert.Equal("7/12", Label("gamesWon"));
		Assert.Equal("₹5,000 Chips", Label("biggestPotWon"));
		GameObject hand = Commands.Find("bestHandEverDefault");
		Assert.Equal("suit_spades", hand.GetComponent<ProfileControllerCardsBehavior>().card1.suitGo.spriteName);
		Assert.Equal("card_A", hand.GetComponent<ProfileControllerCardsBehavior>().card1.valueGo.spriteName);
		Assert.Null(Commands.Find("bheNoHand"));
		// The next-level figures come from the local level table, not from a getleveldata request.
		Assert.Empty(Sent("getleveldata"));
		Run("click close_btn");
		Assert.True(EngineHost.RunUntil(() => Commands.Find("player_stats_ui(Clone)") == null, 5));
	}

	[Fact]
	public void AServerLevelAboveTheLevelTableIsShownAsTheTopLevelWithoutGetleveldata()
	{
		Begin();
		lock (Server.Lock) {
			// The server serves a table with level 21, but the client uses its bundled table until
			// the first refresh.
			Server.ConfigEdits["LevelConfig.csv"] = LevelsCsv() + "21,200000,2000,256000,2048000,100000,40000,Grandmaster\n";
		}
		Enter();
		lock (Server.Lock) {
			Me().Level = 21;
		}
		// The bundled table stops at 20 (the server's newer file comes with the first refresh, 300 s on): the user
		// object's level is clamped to it, so the own profile never misses its level.
		Restart();
		Assert.Equal("Level 20", Label("levelText"));
		Run("click profile");
		// The profile shows the table's top row and leaves out the next-level section.
		Assert.True(EngineHost.RunUntil(() => Label("levelTitle") == "Legend", 5));
		Assert.Equal("Level 20", Label("player_stats_ui(Clone)/level"));
		Assert.Null(Commands.Find("nextLevelNumber"));
		EngineHost.RunFrames(0.5f);
		Assert.Empty(Sent("getleveldata"));
	}
}
