using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// Gifts at the table, from the program's start through host commands: the gift menu, the dealer's dance,
// gifts arriving from others with their effects, and the gift catalogue and prices downloaded and MD5-checked.
public class GiftTests : IDisposable
{
	readonly List<string> log = new List<string>();
	ClientWebSocket other;

	public void Dispose()
	{
		if (other != null)
			other.Abort();
		GameSocketManager.Instance.CloseConnection(true);
		EngineHost.LogSink = Console.WriteLine;
		Tables.BotSeats = 3;
		Tables.BotSeconds = 1.5;
		lock (Server.Lock) {
			Server.Flags["gift_enable"] = true;
			Server.Flags.Remove("LevelPrice.csv_md5");
			Server.ConfigEdits.Clear();
		}
	}

	static Game G { get { return GameManager.Instance.GetGame(); } }

	static UserRecord Me { get { lock (Server.Lock) { return Server.Users[GameManager.Instance.GetUser().uid]; } } }

	static double Chips(UserRecord u)
	{
		lock (Server.Lock) {
			return u.Chips;
		}
	}

	static bool Shown(string text)
	{
		return EngineHost.AllObjects().Any(go => go.activeInHierarchy && go.GetComponent<UILabel>() != null && go.GetComponent<UILabel>().text == text);
	}

	bool Logged(string line)
	{
		lock (log) {
			return log.Contains(line);
		}
	}

	static void Run(string command)
	{
		Commands.Run(command);
	}

	/// <summary>From the program's start to the own seat at an instant table (with bots, or alone).</summary>
	void Sit(bool bots = true, Action beforePlay = null)
	{
		Harness.Begin(log);
		Harness.StartServer();
		EngineHost.ClockSpeed = 3;
		Tables.BotSeats = bots ? 3 : 0;
		Tables.BotSeconds = 3;
		StartTests.StartToLobby();
		if (beforePlay != null)
			beforePlay();
		Run("click instant_play");
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0 && (!bots || G.GetPlayersOnTable().Count(p => p != null && p.uid != "") >= 3), 20));
	}

	[Fact]
	public void TheMenuShowsTilesAndRecipientsAndTheGiftIsSentChargedAndPlayed()
	{
		// one free slap (cgm), which the user object brings with the first hand
		Sit(true, delegate { lock (Server.Lock) { Me.FreeGifts["5"] = 1; } });
		Assert.True(EngineHost.RunUntil(() => GiftManager.Instance.GetFreeGiftCount("5") == 1, 20));
		Run("click gift_button");
		Assert.Equal("Rose", StartTests.Label("item_2/name"));
		Assert.Equal("100", StartTests.Label("item_2/price"));
		Assert.Equal("TRY IT!", StartTests.Label("item_2/badge/status"));
		Assert.Equal("FREE", StartTests.Label("item_1/badge/status"));
		Assert.Equal("1,000", StartTests.Label("item_7/price"));

		Run("click item_5");
		Assert.Equal("Me", StartTests.Label("to_1/name"));
		Assert.Contains(StartTests.Label("to_2/name"), G.GetPlayersOnTable().Select(p => p.name));
		Run("click to_1");
		Assert.Equal("FREE", StartTests.Label("total"));
		Run("click to_dealer");
		Assert.Equal("500", StartTests.Label("total"));
		double before = Chips(Me);
		Run("click buy_btn");
		Assert.True(EngineHost.RunUntil(() => Chips(Me) == before - 500, 10));
		lock (Server.Lock) {
			Assert.Equal(0, Me.FreeGifts["5"]);
		}
		string uid = Me.Uid;
		Assert.True(EngineHost.RunUntil(() => Logged("gift clip " + uid + ": DoSlapEffect") && Logged("gift clip dealer: CallDealerSlap"), 20));
		Assert.True(Logged("gift clip dealer: DoSoundEffect"));
	}

	[Fact]
	public void TooFewChipsOpenTheStoreBeforeSendingAndOnTheGiftError()
	{
		Sit();
		lock (Server.Lock) {
			Me.Chips = 300;
		}
		// the client still counts its old chips: the server answers GIFT_ERROR with the user, and the store opens
		Run("click gift_button");
		Run("click item_7");
		Run("click to_dealer");
		Run("click buy_btn");
		Assert.True(EngineHost.RunUntil(() => Shown("You dont have enough chips for a gift!"), 15));
		Assert.Equal(300, GameManager.Instance.GetUser().ChipsCur);
		Assert.Equal(300, Chips(Me));
		// now the client knows: nothing is sent
		Run("click gift_button");
		Run("click item_7");
		Run("click to_dealer");
		Run("click buy_btn");
		Assert.True(Shown("You dont have enough chips for a Grenade!"));
	}

	[Fact]
	public void TheDealerDancesFreeOnceThenForChipsAfterAConfirmationWhenGiftingIsOff()
	{
		Harness.Begin();
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Flags["gift_enable"] = false;
		}
		Sit();
		double before = Chips(Me);
		Run("click gift_button");
		string me = Util.UppercaseFirst(G.playerMe.name) + " has asked the dealer to dance";
		Assert.True(EngineHost.RunUntil(() => Shown(me), 15));
		lock (Server.Lock) {
			Assert.True(Me.Gifts["100"] > Server.Now);
		}
		Assert.Equal(before, Chips(Me));
		// no gifts while the dealer dances
		Assert.True(EngineHost.RunUntil(() => !Commands.Find("gift_button").GetComponent<BoxCollider>().enabled, 10));
		Assert.True(EngineHost.RunUntil(() => Commands.Find("gift_button").GetComponent<BoxCollider>().enabled, 20));
		Assert.True(Logged("Error: CALLING ENDDANCE"));

		Run("click gift_button");
		Assert.Equal("Are you sure you want to spend 2,000?", StartTests.Label("exitDialog(Clone)/lbl"));
		Run("click yes_btn");
		// a hand's boot (100) may be taken meanwhile too
		Assert.True(EngineHost.RunUntil(() => Chips(Me) <= before - 2000 && Chips(Me) >= before - 2200, 10));
	}

	[Fact]
	public void GiftsFromAnotherPlayerFlyToTheDealerAndToMeWithTheirEffects()
	{
		Sit(false);
		UserRecord o;
		lock (Server.Lock) {
			o = Server.CreateUser(0, "", "Asha", "", null);
			o.Chips = 100000;
		}
		other = new ClientWebSocket();
		other.ConnectAsync(new Uri("ws://localhost:8080/join?gType=instant&uid=" + o.Uid), CancellationToken.None).Wait();
		Assert.True(EngineHost.RunUntil(() => G.GetPlayer(o.Uid) != null, 15));
		string me = Me.Uid;
		Send(o.Uid, "{\"id\":\"4\",\"from\":\"" + o.Uid + "\",\"to\":[\"dealer\"],\"free\":0,\"price\":1,\"tryit\":false}");
		// (one at a time: a gift arriving while another flies takes its place, GiftManager.OnAnimFinishedHandler)
		Assert.True(EngineHost.RunUntil(() => G.dealer.dealerSmoke.gameObject.activeSelf, 10));
		Assert.NotNull(G.dealer.gift.GetComponent<SmokeController>());
		Assert.True(Logged("gift clip dealer: DoSoundEffect"));
		Send(o.Uid, "{\"id\":\"7\",\"from\":\"" + o.Uid + "\",\"to\":[\"" + me + "\"],\"free\":0,\"price\":1,\"tryit\":false}");
		// priced from the config at the sender's level (cigar 200, grenade 1000), not from what the message says
		// (and a hand's boot, 100)
		Assert.True(EngineHost.RunUntil(() => Chips(o) <= 100000 - 1200 && Chips(o) >= 100000 - 1300, 10));
		Assert.True(EngineHost.RunUntil(() => Logged("gift clip " + me + ": DoBlastEffect"), 20));
		Assert.True(EngineHost.AllObjects().Any(go => go.name.StartsWith("grenade_blast") && go.transform.parent.parent == G.playerMe.giftContainer.transform));
	}

	void Send(string uid, string gift)
	{
		string json = "{\"Msg\":57,\"Data\":\"" + uid + "\",\"XtraData\":" + gift + "}";
		other.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
	}

	[Fact]
	public void TheCatalogueAndPricesAreDownloadedCheckedByMd5AndKeptWithTheBundledCopyAsFallback()
	{
		Harness.Begin();
		Harness.StartServer();
		string bundled = File.ReadAllText(Path.Combine(Server.ResourcesDir, "gift_data_config/giftConfig_v1.json"));
		lock (Server.Lock) {
			Server.ConfigEdits["GiftConfig_v1.json"] = bundled.Replace("\"Rose\"", "\"Red Rose\"");
			Server.ConfigEdits["LevelPrice.csv"] = "1,150,300,700,1500,3000\n";
			Server.Flags["LevelPrice.csv_md5"] = "0123";
		}
		string data = EngineHost.DataPath;
		// a new process: the download manager's folder is fixed when the class is first used
		typeof(GiftDownloadManager).GetField("giftConfigBaseFileName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, data + "/");
		StartTests.StartToLobby();
		// the config versions are checked with the runtime flags' refresh (every 300 s)
		EngineHost.ClockSpeed = 100;
		Assert.True(EngineHost.RunUntil(() => GiftManager.Instance.giftConfigMap["2"].name == "Red Rose", 20));
		string cached = Directory.GetFiles(data, "GiftConfig_v1.json-*").Single();
		// the prices' MD5 did not match: not stored, the bundled prices stay
		Assert.Empty(Directory.GetFiles(data, "LevelPrice.csv-*"));
		Assert.Equal("100", GiftManager.Instance.giftPriceLevelMap[1].prices[1]);

		// next start: the stored catalogue is read before any download
		EngineHost.Reset();
		EngineHost.DataPath = data;
		Scenes.Register();
		Scenes.Start();
		Assert.True(EngineHost.RunUntil(() => GiftManager.Instance.giftConfigMap.ContainsKey("2"), 5));
		Assert.Equal("Red Rose", GiftManager.Instance.giftConfigMap["2"].name);

		// a stored copy that no longer matches its MD5: the bundled catalogue, and the copy is gone
		File.AppendAllText(cached, " ");
		EngineHost.Reset();
		EngineHost.DataPath = data;
		Scenes.Register();
		Scenes.Start();
		Assert.True(EngineHost.RunUntil(() => GiftManager.Instance.giftConfigMap.ContainsKey("2"), 5));
		Assert.Equal("Rose", GiftManager.Instance.giftConfigMap["2"].name);
		Assert.False(File.Exists(cached));
	}

	[Fact]
	public void ServerRulesTryItOnceFreeDanceADayFreeCountsThenChips()
	{
		UserRecord u = new UserRecord { Chips = 1000, Level = 3 };
		u.FreeGifts["3"] = 1;
		double price;
		JsonNode rose = Server.GiftOf("2"), dance = Server.GiftOf("100"), whiskey = Server.GiftOf("3");
		lock (Server.Lock) {
			Assert.True(Server.TakeGift(u, Gift(true, 0), rose, 2, out price));
			Assert.Equal(1000, u.Chips);
			Assert.True(Server.TakeGift(u, Gift(true, 0), rose, 2, out price));
			Assert.Equal(1000 - 2 * 200, u.Chips);
			Assert.True(Server.TakeGift(u, Gift(false, 1), dance, 1, out price));
			Assert.False(Server.TakeGift(u, Gift(false, 1), dance, 1, out price));
			Assert.Equal(4000, price);
			Assert.True(Server.TakeGift(u, Gift(false, 1), whiskey, 2, out price));
			Assert.Equal(600 - 400, u.Chips);
			Assert.Equal(0, u.FreeGifts["3"]);
			Assert.False(Server.TakeGift(u, Gift(false, 1), whiskey, 1, out price));
			Assert.Equal(200, u.Chips);
		}
	}

	static JsonNode Gift(bool tryIt, int free)
	{
		return JsonNode.Parse("{\"free\":" + free + ",\"tryit\":" + (tryIt ? "true" : "false") + "}");
	}
}
