using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The store and its offers from the program's start. Every purchase the program makes answers unpaid; only a
// test's own PayNextPurchaseForTest makes the next one pay.
public class StoreTests : IDisposable
{
	const string Market = "market_place_ui(Clone)";
	int mark;

	public void Dispose()
	{
		if (GameSocketManager.Instance != null) {
			GameSocketManager.Instance.CloseConnection(true);
		}
		Tables.BotSeconds = 1.5;
		Tables.WinnerSeconds = 5;
		lock (Server.Lock) {
			Server.Reset();
		}
	}

	/// <summary>The program started again on the same device.</summary>
	static void Restart(string data)
	{
		EngineHost.Reset();
		EngineHost.DataPath = data;
		StartTests.StartToLobby();
		Assert.True(Until(() => Commands.Find("chips").GetComponent<UIEventListener>() != null));
	}

	/// <summary>Insurance cover of that many games, at ip 50%, held by the player on the server.</summary>
	static void Cover(UserRecord u, int games)
	{
		lock (Server.Lock) {
			u.Insurance = new System.Text.Json.Nodes.JsonObject { ["ip"] = 0.5, ["ist"] = Server.Now, ["itl"] = 0, ["ig"] = games, ["iis"] = 1 };
		}
	}

	/// <summary>A fresh server with these flags (name, value pairs); a new guest (or the Facebook profile) run to the lobby.</summary>
	UserRecord Start(bool facebook, params object[] flags)
	{
		Harness.Begin();
		Harness.StartServer();
		EngineHost.ClockSpeed = 3;
		lock (Server.Lock) {
			Server.Reset();
			for (int i = 0; i < flags.Length; i += 2) {
				Server.Flags[(string)flags[i]] = System.Text.Json.Nodes.JsonValue.Create(flags[i + 1]);
			}
		}
		if (facebook) {
			Facebook.Unity.FB.LogInWithReadPermissions();
		}
		StartTests.StartToLobby();
		Assert.True(Until(() => Commands.Find("chips").GetComponent<UIEventListener>() != null));
		lock (Server.Lock) {
			mark = Server.Received.Count;
			return Server.Find(GameManager.Instance.GetUser().uid);
		}
	}

	static bool Until(Func<bool> cond, float seconds = 20)
	{
		return EngineHost.RunUntil(cond, seconds);
	}

	static void Click(string name)
	{
		Assert.NotNull(Commands.Find(name));
		Commands.Run("click " + name);
	}

	static string Label(string name)
	{
		return StartTests.Label(name);
	}

	List<Post> Sent(string method)
	{
		lock (Server.Lock) {
			return Server.Received.Skip(mark).Where(p => p.Method == method).ToList();
		}
	}

	static double Chips(UserRecord u)
	{
		lock (Server.Lock) {
			return u.Chips;
		}
	}

	static List<GameObject> Packages()
	{
		return EngineHost.AllObjects().Where(go => go.activeInHierarchy && go.name == "iap_item_ui(Clone)").ToList();
	}

	static string Text(GameObject go, string child)
	{
		return go.transform.Find(child).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheStoreOpensFromTheLobbyTheTableAndTheOutOfChipsFlowWithItsTabs()
	{
		UserRecord me = Start(false);
		Click("chips");
		// A starter pack on offer takes the first view: its tab, "LIMITED TIME OFFER!" and the pack's texts.
		Assert.True(Until(() => Label("marketTabStatement") == "LIMITED TIME OFFER!"));
		Assert.Equal(new string[] { "Buy Chips", "Insurance", "Starter Pack" },
			new string[] { Label("tab_1/tabName"), Label("tab_2/tabName"), Label("tab_3/tabName") });
		Assert.Equal("Get 50,000 chips\nworth 250", Label("chipsContainerDesc"));
		Assert.Equal("Rs.50", Label("buyButtonLabel"));
		Click("tab_2");
		Assert.Equal("GET CHIPS BACK WHEN YOU LOSE!", Label("marketTabStatement"));
		Assert.Equal("Insurance for 24 hours !", Label("insurance_item_1/insuredGamesText"));
		Assert.Equal("Get 75% chips back when you lose.", Label("insurance_item_2/insuredPrecentText"));
		Click("tab_1");
		Assert.Equal("MORE CHIPS,MORE FUN!", Label("marketTabStatement"));
		List<GameObject> packs = Packages();
		Assert.Equal(6, packs.Count);
		Assert.Equal("Rs.10", Text(packs[0], "normalMode/cost"));
		Assert.Equal("Best\nValue", Text(packs[5], "bestDealSprite/sacheText"));
		Click("market_place_back_but");
		EngineHost.Frame();
		Assert.Null(Commands.Find(Market));

		// At a table short of the boot: the out-of-chips flow with its reason; then the HUD's shop button.
		lock (Server.Lock) {
			me.Chips = 50;
		}
		Restart(EngineHost.DataPath);
		Commands.Run("click instant_play");
		Assert.True(Until(() => Label("marketPlaceMessage") != null));
		Assert.StartsWith("You dont have enough chips to make ", Label("marketPlaceMessage"));
		Assert.Equal("MORE CHIPS,MORE FUN!", Label("marketTabStatement"));
		Assert.Equal(6, Packages().Count);
		Click("market_place_back_but");
		EngineHost.Frame();
		Click("hud/chips");
		Assert.True(Until(() => Commands.Find(Market) != null));
	}

	[Fact]
	public void AChipPackageIsDeclinedAndOnlyATestsPaymentGrantsItsChips()
	{
		UserRecord me = Start(false);
		double chips = Chips(me);
		Click("chips");
		Click("tab_1");
		NGUIHost.Click(Packages()[1]);
		EngineHost.RunFrames(2);
		Assert.Empty(Sent("grantchips"));
		Assert.Equal(chips, Chips(me));

		UnityPurchasing.StandIn.PayNextPurchaseForTest();
		NGUIHost.Click(Packages()[1]);
		Assert.True(Until(() => Chips(me) == chips + 120000));
		Assert.Equal("true", Sent("grantchips")[0].Form["isPurchase"]);
		// The sparkle waits for the store to close; then the lobby shows the new balance.
		Click("market_place_back_but");
		Assert.True(Until(() => Commands.Find("iap_sparkle_lobby(Clone)") != null));
		Assert.True(Until(() => Label("chipsAmt") == "130K"));
	}

	[Fact]
	public void TheStarterPackIsOfferedAndItsPurchaseThroughTheAndroidStoreEndsUnpaid()
	{
		UserRecord me = Start(false);
		lock (Server.Lock) {
			Assert.Contains(Server.Received, p => p.Method == "getstarterpack" && p.Form["uid"] == me.Uid);
		}
		Click("starter_pack_button");
		Assert.True(Until(() => Label("chipsContainerDesc") == "Get 50,000 chips\nworth 250"));
		Assert.Equal("Get 50% chips back when\nyou lose, valid for 20 games.", Label("insuranceContainerDesc"));
		Assert.Equal("Get gifts like Rose worth\n300 chips free!", Label("giftsContainerDesc"));
		Assert.Equal("100", Label("actualPrice"));
		Click("buy_btn");
		// The store declines: the payments manager's failure reaches the dialog, which closes the store.
		Assert.True(Until(() => Commands.Find(Market) == null));
		Assert.Empty(Sent("grantchips"));
		lock (Server.Lock) {
			Assert.Equal(0, me.StarterPaid);
		}
		Assert.NotNull(Commands.Find("starter_pack_button"));
	}

	[Fact]
	public void InsuranceIsOfferedItsPurchaseEndsUnpaidItsCoverCountsDownAndALossIsRefunded()
	{
		UserRecord me = Start(false);
		string data = EngineHost.DataPath;
		Click("chips");
		Click("tab_2");
		Assert.Equal("Rs. 200", Label("insurance_item_2/price"));
		Click("insurance_item_2");
		EngineHost.RunFrames(1);
		Assert.Empty(Sent("grantchips"));
		lock (Server.Lock) {
			Assert.Null(me.Insurance);
		}

		// Under ten games of cover left: the lobby's banner.
		Cover(me, 5);
		Restart(data);
		Assert.True(Until(() => Label("bottomBanner(Clone)/msg") == "Your current insurance expires in  5 games"));

		// Ten games left: a lost hand at the table is refunded, and the cover then falls under ten games.
		Cover(me, 10);
		Restart(data);
		Assert.Null(Label("bottomBanner(Clone)/msg"));
		Tables.BotSeconds = 0.2;
		Tables.WinnerSeconds = 1;
		Commands.Run("click instant_play");
		Assert.True(Until(delegate {
			lock (Server.Lock) {
				Table t = Tables.All.FirstOrDefault(x => x.Seats.Any(y => y.User == me));
				return t != null && t.State == 3 && t.Turn == me.Uid && GameManager.Instance.GetGame().gameMenu.activeInHierarchy;
			}
		}));
		double chips = Chips(me);
		Click("pack_btn");
		Assert.True(Until(() => Label("game_info/textLbl") == "50 Has Been Refunded As Part Of Insurance Policy"));
		Assert.Equal(chips + 50, Chips(me));
		Assert.True(Until(() => Label("game_info/textLbl") == "Your current insurance expires in  9 games"));
	}

	[Fact]
	public void AfterAPaidPackageTheTwiceIsNiceOfferFollowsAndItsPurchaseEndsUnpaid()
	{
		UserRecord me = Start(false, "tinf_e", true);
		Click("chips");
		Click("tab_1");
		UnityPurchasing.StandIn.PayNextPurchaseForTest();
		NGUIHost.Click(Packages()[2]);
		Assert.True(Until(() => Sent("grantchips").Count == 1));
		Click("market_place_back_but");
		// Two seconds after the sparkle: the offer of the package's repeat at its price.
		Assert.True(Until(() => Label("discountLabel") == "Buy One More For 30% Off!"));
		Assert.Equal("Rs. 100", Label("oldRupeeValue"));
		Assert.Equal("Buy Now For Rs.70", Label("newRupeeValue"));
		double chips = Chips(me);
		Click("buy_btn");
		Assert.True(Until(() => Commands.Find("tinfDialogBehaviour(Clone)") == null));
		Assert.Single(Sent("grantchips"));
		Assert.Equal(chips, Chips(me));
	}

	static Game G { get { return GameManager.Instance.GetGame(); } }

	/// <summary>From the table back to the lobby: the HUD's back button, "exit to lobby", then yes.</summary>
	static void LeaveTable()
	{
		Assert.True(Until(() => G != null && G.playerMe.seatPos > 0));
		Click("back_btn");
		Click("exit_to_lobby");
		Click("yes_btn");
	}

	[Fact]
	public void RatingTheAppPaysItsBonusWhichTheLobbyAnnouncesOnReturn()
	{
		UserRecord me = Start(false, "rate_us", true);
		// The offer comes from the second session on, when the player leaves a table.
		Restart(EngineHost.DataPath);
		Commands.Run("click instant_play");
		LeaveTable();
		Assert.True(Until(() => Label("rateUsFlowDialog(Clone)/msg") == "Enjoying the game? Rate us and get 2,000 chips!"));
		double chips = Chips(me);
		Click("sure_btn");
		Assert.True(Until(() => Commands.Find("rateUsFlowDialog(Clone)") == null));
		Assert.Equal(chips + 2000, Chips(me));
		// Back from the store page (the app was in the background): the bonus banner.
		Commands.Run("pause");
		Commands.Run("resume");
		Assert.True(Until(() => Label("bottomBanner(Clone)/msg") == "Thanks for rating Real Teen Patti. We have added  2,000 chips to your balance"));
	}

	[Fact]
	public void TheFirstTimeQuestionFollowsTheTutorialTable()
	{
		Harness.Begin();
		Harness.StartServer();
		EngineHost.ClockSpeed = 3;
		lock (Server.Lock) {
			Server.Reset();
			Server.Flags["show_ftue"] = true;
		}
		Scenes.Register();
		Scenes.Start();
		// A new player is taken to a table first; the question waits for the lobby.
		LeaveTable();
		Assert.True(Until(() => Label("ftueDialog(Clone)/question") == "Do you know how to play the game?"));
		EngineHost.Frame();
		Click("no_btn");
		EngineHost.Frame();
		Assert.Null(Commands.Find("ftueDialog(Clone)"));
		Assert.False(GameManager.Instance.displayFtueDialog);
	}

	[Fact]
	public void FacebookFriendsInvitedFromTheFreeChipsTabEarnTheDailyInviteChips()
	{
		UserRecord me = Start(true, "earning_activity", "active_video");
		Assert.True(Until(() => MFSManager.Instance.fbInviteFriendsListLoadComplete && MFSManager.Instance.invitableFriends.Count == 7));
		double chips = Chips(me), daily = Server.LevelOf(me.Level).InviteChips;
		Click("chips");
		Click("tab_4");
		// Five of the seven friends get the app request, then (two seconds after the banner) the other two.
		Assert.True(Until(() => Label("chipsAddedLabel") == Util.GetAbbreviatedValueForAmount(5 * daily / 7, 5, false, true) + " chips has been added to your balance."));
		Assert.True(Until(() => Sent("setfbinvitescooldown").Count > 0));
		Assert.Equal(5, Sent("setfbinvitescooldown")[0].Form["tokens"].Split(new string[] { "###" }, StringSplitOptions.None).Length);
		Assert.True(Until(() => Sent("grantchips").Count == 2 && Chips(me) >= chips + daily - 2));
		Assert.Equal(7, MFSManager.Instance.invitableFriends.Count - MFSManager.Instance.GetValidInvitableFriendsCount());
	}

	[Fact]
	public void TheServerRefusesAStoreGrantThatMatchesNoPackageAndAPaidStarterPackIsNoLongerOffered()
	{
		UserRecord me = Start(false);
		lock (Server.Lock) {
			Dictionary<string, string> form = new Dictionary<string, string> { { "uid", me.Uid }, { "chips", "12345" }, { "isPurchase", "true" } };
			Assert.Equal(44, (int)Server.Call("grantchips", form)["Msg"]);
			Assert.Equal(10000, me.Chips);
			me.StarterPaid = Server.Now;
		}
		Restart(EngineHost.DataPath);
		Click("chips");
		Assert.True(Until(() => Commands.Find(Market) != null));
		Assert.Null(Commands.Find("starter_pack_button"));
		Assert.True(Until(() => Label("twoTabContainer/tab_2/tabName") == "Insurance"));
		Assert.Equal("MORE CHIPS,MORE FUN!", Label("marketTabStatement"));
	}
}
