using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;
using SCard = GameServer.Card;

// The variation tables from the program's start, as a player opens them: AK47 from the lobby's variation button, the
// others as a private table created with that type (the server's variation of the day), the no-limit and jump tables
// from the lobby's boot dialog. The other player is a plain socket the test acts through, or bots.
public class VariationTests : IDisposable
{
	TableTests.Other other, second;
	readonly List<string> log = new List<string>();

	public void Dispose()
	{
		foreach (TableTests.Other o in new[] { other, second }.Where(o => o != null)) {
			o.Close();
		}
		GameSocketManager.Instance.CloseConnection(true);
		EngineHost.LogSink = Console.WriteLine;
		Tables.BotSeats = 3;
		Tables.BotSeconds = 1.5;
		Tables.WinnerSeconds = 5;
		Tables.ClosingSeconds = 3.5;
		lock (Server.Lock) {
			Server.Reset();
		}
	}

	static string Me { get { return GameManager.Instance.GetUser().uid; } }

	static Game G { get { return GameManager.Instance.GetGame(); } }

	static Table T()
	{
		lock (Server.Lock) {
			return Tables.All.FirstOrDefault(t => t.Seats.Any(s => s.Uid == Me));
		}
	}

	static Seat MySeat()
	{
		lock (Server.Lock) {
			return T().Seats.First(s => s.Uid == Me);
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

	/// <summary>From the program's start to the lobby (with facebook: holding a Facebook session), the log kept; bots fill
	/// the tables up to `bots` + 1 seats.</summary>
	void ToLobby(int bots, bool facebook = false)
	{
		Harness.Begin(log);
		Harness.StartServer();
		EngineHost.ClockSpeed = 3;
		Tables.BotSeats = bots == 0 ? 0 : bots + 1;
		Tables.BotSeconds = 0.5;
		if (facebook) {
			Facebook.Unity.FB.LogInWithReadPermissions();
		}
		StartTests.StartToLobby();
	}

	/// <summary>The variation's table opened from the lobby (with chips: holding that many), the own seat taken; another player (a
	/// socket) joins: AK47 from the lobby's variation button, another type as a Facebook player's private table created with
	/// it as the variation of the day.</summary>
	void Sit(string type, double chips = 0)
	{
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Flags["votd"] = type;
		}
		ToLobby(0, type != "ak47");
		if (chips > 0) {
			lock (Server.Lock) {
				Server.Users[Me].Chips = chips;
			}
		}
		if (type == "ak47") {
			PrivateTests.Click("variation_1");
		} else {
			PrivateTests.Click("private_table");
			PrivateTests.Click("vod_btn");
			PrivateTests.Click("start_btn");
		}
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0, 20));
		Assert.Equal("game_" + type, GameManager.Instance.GetLoadedLevelName());
		Assert.Equal(type, T().Type);
		other = new TableTests.Other("Asha", type == "ak47" ? "gType=ak47" : "gid=" + T().Gid);
	}

	/// <summary>Until it is the player's turn with the action buttons up; the others play the lowest stake on their turns.</summary>
	void UntilMyTurn(params TableTests.Other[] others)
	{
		if (others.Length == 0) {
			others = new TableTests.Other[] { other };
		}
		Assert.True(EngineHost.RunUntil(delegate {
			Table t = T();
			string turn;
			lock (Server.Lock) {
				turn = t.State == 3 ? t.Turn : null;
			}
			TableTests.Other o = others.FirstOrDefault(x => x.User.Uid == turn);
			if (o != null) {
				o.Bet(false);
				SpinWait.SpinUntil(delegate { lock (Server.Lock) { return t.Turn != turn; } }, 2000);
			}
			return turn == Me && G.gameMenu.activeInHierarchy;
		}, 30));
	}

	int Logged(string line)
	{
		lock (log) {
			return log.Count(l => l == line);
		}
	}

	static Cards MyCards()
	{
		return G.playerMe.cards.GetComponent<Cards>();
	}

	static uint[] Values(List<SCard> cards)
	{
		return cards.Select(c => (uint)c.Value).ToArray();
	}

	static uint[] Shown(Cards c)
	{
		return new Card[] { c.card1, c.card2, c.card3, c.card4 }.Where(x => x != null).Select(x => x.cardValue).ToArray();
	}

	/// <summary>The last message of that number the server sent the player.</summary>
	static JsonNode Sent(int msg)
	{
		lock (Server.Lock) {
			string m = Tables.Conns.First(c => c.User != null && c.User.Uid == Me).Sent.LastOrDefault(x => x.StartsWith("{\"Msg\":" + msg + ","));
			return m == null ? null : JsonNode.Parse(m);
		}
	}

	[Theory]
	[InlineData("ak47", "Ace, King, 4 and 7 are Jokers", 3)]
	[InlineData("555", "The player with cards closest to 555 wins", 3)]
	[InlineData("allblind", "No chaal only blind!", 3)]
	[InlineData("flexi", "You can pay 100 chips to change your cards.", 3)]
	[InlineData("fourcard", "The best of 3 cards is considered for winning hand!", 4)]
	[InlineData("highlow", "Pot split equally between highest and lowest cards", 3)]
	[InlineData("hukam", "Community card is joker for all.", 3)]
	[InlineData("allopen", "You can see everyones cards, except yours!", 3)]
	public void EveryVariationPlaysAHandToItsWinner(string type, string welcome, int cards)
	{
		Sit(type);
		UntilMyTurn();
		Assert.Equal(cards, MySeat().Cards.Count);
		// The cards on screen: the own ones (flexi draws them at a change), on all-open the other's instead.
		if (type == "allopen") {
			lock (Server.Lock) {
				Assert.Equal(Values(T().Seats.First(s => s.User == other.User).Cards), Shown(G.GetPlayer(other.User.Uid).cards.GetComponent<Cards>()));
			}
		} else if (type != "flexi") {
			Assert.Equal(Values(MySeat().Cards), Shown(MyCards()));
		}
		// A blind is taken from the chips and added to the pot once.
		double chips = GameManager.Instance.GetUser().ChipsCur, bet = MySeat().Bet;
		Run("click blind_btn");
		Run("click same");
		Assert.True(EngineHost.RunUntil(() => MySeat().Bet > bet, 10));
		Assert.True(EngineHost.RunUntil(() => Label("PotAmountText") == "₹" + T().Pot.ToString("N0"), 10));
		Assert.Equal(MySeat().Chips, GameManager.Instance.GetUser().ChipsCur);
		UntilMyTurn();
		Run("click show_btn");
		// The winner the server declared: two on high-low, else the player or the other with the hand.
		Assert.True(EngineHost.RunUntil(() => Sent(36) != null, 10));
		JsonNode won = Sent(36);
		string asha = G.GetPlayer(other.User.Uid).Name;
		if (type == "highlow") {
			string[] names = won["XtraData"].AsArray().Select(w => G.GetPlayer(w["uid"].ToString()).Name).ToArray();
			Assert.True(EngineHost.RunUntil(() => Label("info_box/text") == names[0] + " and " + names[1] + " have won the hand.", 15));
		} else if (won["XtraData"]["uid"].ToString() == Me) {
			Assert.True(EngineHost.RunUntil(() => Label("player_me/banner/text") == "WINNER", 15));
		} else {
			string text = type == "555" ? asha + " won with a difference of " + won["Data"] : asha + " won with a ";
			Assert.True(EngineHost.RunUntil(() => Label("info_box/text") != null && Label("info_box/text").StartsWith(text), 15));
		}
		Assert.Equal(1, Logged("Dealer Chat Msg : " + welcome));
	}

	[Theory]
	[InlineData("ak47")]
	[InlineData("hukam")]
	public void JokersAreDrawnAsJokers(string type)
	{
		Sit(type);
		UntilMyTurn();
		Func<uint, bool> joker;
		string pattern;
		if (type == "hukam") {
			uint value = (uint)T().Joker.Value;
			joker = v => v == value;
			Assert.Equal((long)value, (long)G.JokerCard.Value);
			// The community joker slides onto the table.
			Assert.True(EngineHost.RunUntil(() => Commands.Find("hukam_table") != null, 10));
			Assert.Equal(Util.GetSpriteForSuitValueFromNguiAtlas(value), Commands.Find("hukam_table/value").GetComponent<UISprite>().spriteName);
			pattern = ((GameHukam)G).CardValues;
		} else {
			joker = v => v == 1 || v == 13 || v == 4 || v == 7;
			pattern = ((GameAk47)G).CardValues;
		}
		Cards c = MyCards();
		uint[] mine = Values(MySeat().Cards);
		Assert.Equal(string.Concat(mine.Select(v => joker(v) ? "J" : "X")), pattern);
		Card[] shown = { c.card1, c.card2, c.card3 };
		for (int i = 0; i < 3; i++) {
			Assert.Equal(joker(mine[i]), shown[i].suitGo.spriteName == "suit_joker");
		}
	}

	[Fact]
	public void HukamDealFollowsTheDealerAfterAResume()
	{
		Sit("hukam");
		Tables.WinnerSeconds = Tables.ClosingSeconds = 1;
		UntilMyTurn();
		// A resume makes the dealer drop what it does (overRideDealCard); the next hand's cards still go out seat after
		// seat, as the dealer deals them, not all in the frame the boot is collected.
		Run("pause");
		Run("resume");
		List<int> frames = new List<int>();
		Action<string> sink = EngineHost.LogSink;
		EngineHost.LogSink = delegate(string line) {
			sink(line);
			if (line == "collected boot amount" || line == "deal card done") {
				frames.Add(Time.frameCount);
			}
		};
		Run("click pack_btn");
		Assert.True(EngineHost.RunUntil(() => frames.Count == 2, 30));
		Assert.True(frames[1] > frames[0]);
	}

	[Fact]
	public void FlexiChangesTheCardsForTheCharge()
	{
		Sit("flexi");
		UntilMyTurn();
		Run("click player_me/cards");
		Assert.True(EngineHost.RunUntil(() => Commands.Find("change_btn") != null, 10));
		double chips = GameManager.Instance.GetUser().ChipsCur, pot = T().Pot;
		List<SCard> next;
		lock (Server.Lock) {
			next = MySeat().Next;
		}
		Run("click change_btn");
		// The set drawn at the hand's start is dealt, for the charge (into the pot); the other hears of it.
		Assert.True(EngineHost.RunUntil(() => Shown(MyCards()).SequenceEqual(Values(next)), 10));
		Assert.Same(next, MySeat().Cards);
		Assert.Equal(chips - 100, GameManager.Instance.GetUser().ChipsCur);
		Assert.Equal(pot + 100, T().Pot);
		lock (other.Got) {
			Assert.Contains(other.Got, m => m.StartsWith("{\"Msg\":28,") && m.Contains("\"XtraData\":{\"Msg\":59,\"Data\":{") && m.Contains(Me));
		}
	}

	[Fact]
	public void FlexiChangeWithoutTheChipsOpensTheStore()
	{
		Sit("flexi", 150);
		UntilMyTurn();
		Run("click player_me/cards");
		Assert.True(EngineHost.RunUntil(() => Commands.Find("change_btn") != null, 10));
		List<SCard> dealt = MySeat().Cards;
		double chips = GameManager.Instance.GetUser().ChipsCur;
		Run("click change_btn");
		Assert.True(EngineHost.RunUntil(() => Label("marketPlaceMessage") == "You dont have enough chips to change your cards!", 10));
		Assert.Same(dealt, MySeat().Cards);
		Assert.Equal(chips, GameManager.Instance.GetUser().ChipsCur);
	}

	[Fact]
	public void LockedBootTierOpensTheStore()
	{
		ToLobby(0);
		PrivateTests.Click("variation_3");
		Assert.Equal("Jump - Select Boot Amount", Label("noLimitBootDialog(Clone)/title"));
		Assert.Equal(new[] { "₹500", "₹5,000", "₹50,000", "₹500K" }, Enumerable.Range(1, 4).Select(i => Label("choice_" + i + "/amount")));
		// 10,000 chips: the tiers after the first need 25,000, 250,000 and 2,500,000.
		Assert.Null(Commands.Find("choice_1/lock"));
		Assert.NotNull(Commands.Find("choice_2/lock"));
		Run("click choice_2");
		Assert.True(EngineHost.RunUntil(() => Label("marketPlaceMessage") == "Not enough chips! You need atleast ₹25,000", 10));
		Assert.Null(Commands.Find("noLimitBootDialog(Clone)"));
		Assert.Null(T());
		Assert.Null(GameSocketManager.Instance.Connection);
	}

	[Fact]
	public void FromFiveBootTiersTheFirstFourShowWithTheirOwnMinimumBalances()
	{
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Flags["new_nl_boot_amt"] = "5000000,500000,50000,5000,500";
			Server.Flags["new_nl_min_balances"] = "25000000,2500000,250000,25000,2500";
		}
		ToLobby(0);
		PrivateTests.Click("variation_2");
		Assert.Equal(new[] { "₹500", "₹5,000", "₹50,000", "₹500K" }, Enumerable.Range(1, 4).Select(i => Label("choice_" + i + "/amount")));
		// 10,000 chips: the first tier needs 2,500, the second 25,000.
		Assert.Null(Commands.Find("choice_1/lock"));
		Assert.NotNull(Commands.Find("choice_2/lock"));
	}

	[Fact]
	public void NoLimitTableAtTheChosenBoot()
	{
		ToLobby(2);
		PrivateTests.Click("variation_2");
		Run("click choice_1");
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0, 20));
		Table t = T();
		Assert.Equal("nolimits", t.Type);
		Assert.False(t.Jump);
		Assert.Equal(500, t.Boot);
		Assert.Equal(Table.NoLimit, t.PotLimit);
		Assert.Contains("boot=500", GameSocketManager.Instance.Connection.Url.ToString());
		Assert.True(EngineHost.RunUntil(() => Logged("Dealer Chat Msg : Welcome To No Limit Teen Patti ! No Pot Limit Here!") == 1, 20));
	}

	[Fact]
	public void JumpTableFromTheTutorialButtonAndAJumpAfterAnOwnPack()
	{
		ToLobby(4);
		Run("wait 1");
		Run("click PlayJumpTP");
		Assert.Equal("Jump - Select Boot Amount", Label("noLimitBootDialog(Clone)/title"));
		Run("click choice_1");
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0, 20));
		Table first = T();
		Assert.True(first.Jump);
		Assert.Contains("isjump=true", GameSocketManager.Instance.Connection.Url.ToString());
		Assert.True(EngineHost.RunUntil(() => { lock (Server.Lock) { return first.Turn == Me && G.gameMenu.activeInHierarchy; } }, 30));
		Run("click pack_btn");
		// Two others still play: the player asks for another table and is moved there.
		Assert.True(EngineHost.RunUntil(() => T() != null && T() != first && G.playerMe.seatPos > 0, 20));
		Assert.True(T().Jump);
		Assert.Equal(500, T().Boot);
	}

	[Fact]
	public void JumpAfterALostSideshow()
	{
		ToLobby(0);
		Run("call Lobby PlayJump");
		Run("click choice_1");
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0, 20));
		Table first = T();
		string join = "gType=nolimits&isjump=true&boot=500";
		TableTests.Other asha = other = new TableTests.Other("Asha", join), ravi = second = new TableTests.Other("Ravi", join);
		// Ravi, before the player, sees his cards; the player sees, chaals, then asks Ravi, who holds the better hand.
		Assert.True(EngineHost.RunUntil(() => { lock (Server.Lock) { return first.State == 3; } }, 20));
		ravi.Send(17, "\"" + ravi.User.Uid + "\"");
		UntilMyTurn(asha, ravi);
		Run("click player_me/cards");
		Run("click chaal_btn");
		Run("click same");
		Assert.True(EngineHost.RunUntil(() => { lock (Server.Lock) { return first.Turn != Me; } }, 10));
		UntilMyTurn(asha, ravi);
		lock (Server.Lock) {
			MySeat().Cards = new List<SCard> { new SCard { Suit = 0, Value = 2 }, new SCard { Suit = 1, Value = 3 }, new SCard { Suit = 2, Value = 5 } };
			ravi.Seat.Cards = Enumerable.Range(0, 3).Select(i => new SCard { Suit = i, Value = 1 }).ToList();
		}
		string seat = G.GetPlayer(ravi.User.Uid).gameObject.name;
		Run("click sideshow_btn");
		Assert.True(EngineHost.RunUntil(() => { lock (ravi.Got) { return ravi.Got.Any(m => m.StartsWith("{\"Msg\":13,")); } }, 10));
		ravi.Send(37, "\"" + ravi.User.Uid + "\"");
		Assert.True(EngineHost.RunUntil(() => Label(seat + "/banner/text") == "Sideshow Won", 10));
		Assert.True(EngineHost.RunUntil(() => T() != null && T() != first && G.playerMe.seatPos > 0, 20));
		Assert.True(T().Jump);
	}
}
