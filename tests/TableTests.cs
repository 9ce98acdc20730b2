using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// Table play from the program's start: the lobby's instant play (as its inspector binding calls it), then the table
// through host commands. The other players are the server's bots, or players the test drives through plain sockets.
public class TableTests : IDisposable
{
	/// <summary>Another player at the table: a plain socket the test acts through; it keeps what it receives. `join`: the
	/// join query (VariationTests uses it too).</summary>
	internal class Other
	{
		public UserRecord User;
		readonly ClientWebSocket ws = new ClientWebSocket();
		public readonly List<string> Got = new List<string>();

		public Other(string name, string join = "gType=instant")
		{
			lock (Server.Lock) {
				User = Server.CreateUser(0, "", name, "", null);
				User.Chips = 1000000;
			}
			Connect(ws, "join?" + join + "&uid=" + User.Uid, Got);
		}

		/// <summary>Opens the socket at that path of the server stand-in and keeps every text it receives in got.</summary>
		internal static void Connect(ClientWebSocket ws, string path, List<string> got)
		{
			ws.ConnectAsync(new Uri("ws://localhost:8080/" + path), CancellationToken.None).Wait();
			Thread t = new Thread(delegate() {
				byte[] b = new byte[1 << 16];
				try {
					while (true) {
						WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(b), CancellationToken.None).Result;
						lock (got) {
							got.Add(Encoding.UTF8.GetString(b, 0, r.Count));
						}
					}
				} catch (Exception) {
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		public Seat Seat { get { lock (Server.Lock) { return Tables.All.SelectMany(t => t.Seats).FirstOrDefault(s => s.User == User); } } }

		public void Send(int msg, string data)
		{
			string json = "{\"Msg\":" + msg + ",\"Data\":" + data + ",\"XtraData\":\"" + User.Uid + "\"}";
			ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}

		/// <summary>A blind or chaal (as seen) of the lowest or highest stake the table allows now.</summary>
		public void Bet(bool high)
		{
			double min, max;
			lock (Server.Lock) {
				Tables.All.First(t => t.Seats.Contains(Seat)).Bounds(Seat, out min, out max);
			}
			Send(Seat.Seen ? 15 : 16, (high ? max : min).ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public void Close()
		{
			ws.Abort();
		}
	}

	readonly List<Other> others = new List<Other>();
	readonly List<string> log = new List<string>();

	public void Dispose()
	{
		foreach (Other o in others) {
			o.Close();
		}
		GameSocketManager.Instance.CloseConnection(true);
		Globals.AppBackground = false;
		EngineHost.LogSink = Console.WriteLine;
		Tables.BotSeats = 3;
		Tables.BotSeconds = 1.5;
		Tables.TurnSeconds = 20;
		Tables.WinnerSeconds = 5;
		Tables.ClosingSeconds = 3.5;
		Server.Reset();
	}

	static string Me { get { return GameManager.Instance.GetUser().uid; } }

	static Game G { get { return GameManager.Instance.GetGame(); } }

	/// <summary>The server's table the player sits at.</summary>
	static Table T()
	{
		lock (Server.Lock) {
			return Tables.All.FirstOrDefault(t => t.Seats.Any(s => s.Uid == Me));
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

	/// <summary>From the program's start to the lobby, the log kept; public tables get this many bot seats.</summary>
	void ToLobby(int botSeats, bool singleSocket = false)
	{
		Harness.Begin(log);
		Harness.StartServer();
		EngineHost.ClockSpeed = 3;
		Tables.BotSeats = botSeats;
		Tables.BotSeconds = 0.5;
		lock (Server.Lock) {
			Server.Flags["single_socket"] = singleSocket;
		}
		StartTests.StartToLobby();
	}

	/// <summary>From the program's start to the own seat at an instant table; others (driven by the test) join after.</summary>
	Game Sit(bool singleSocket = false, int otherPlayers = -1)
	{
		ToLobby(otherPlayers >= 0 ? 0 : 3, singleSocket);
		Run("click instant_play");
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0, 20));
		for (int i = 0; i < otherPlayers; i++) {
			others.Add(new Other(i == 0 ? "Asha" : "Ravi"));
		}
		return G;
	}

	/// <summary>Runs the table until `until` holds; the others act by `act` on their turns.</summary>
	void Drive(Action<Other> act, Func<bool> until, float seconds = 30)
	{
		string acted = null;
		Assert.True(EngineHost.RunUntil(delegate {
			Table t = T();
			string turn;
			lock (Server.Lock) {
				turn = t != null && t.State == 3 ? t.Turn : null;
			}
			Other o = others.FirstOrDefault(x => x.User.Uid == turn);
			if (o != null && turn != acted) {
				act(o);
				acted = turn;
				SpinWait.SpinUntil(delegate { lock (Server.Lock) { return t.Turn != turn; } }, 1000);
			} else if (turn != acted) {
				acted = null;
			}
			return until();
		}, seconds));
	}

	/// <summary>Until it is the player's turn with the action buttons up (the menu stays up, overlaid, after a bet until
	/// the client has read the next turn).</summary>
	void UntilMyTurn(Action<Other> act)
	{
		Drive(act, delegate { lock (Server.Lock) { return T().Turn == Me && G.gameMenu.activeInHierarchy
			&& !G.gameMenu.GetComponentsInChildren<ButtonLoadingController>().Any(l => l.overlay.gameObject.activeInHierarchy); } });
	}

	/// <summary>The player's bet through the bubble (button, then "same" or "double"), until the server has taken it.</summary>
	void MyBet(string button, string choice)
	{
		Run("click " + button);
		Run("click " + choice);
		Assert.True(EngineHost.RunUntil(delegate { lock (Server.Lock) { return T().Turn != Me; } }, 10));
	}

	bool Logged(string line)
	{
		lock (log) {
			return log.Contains(line);
		}
	}

	/// <summary>An active label shows exactly this text.</summary>
	static bool Shown(string text)
	{
		return EngineHost.AllObjects().Any(go => go.activeInHierarchy && go.GetComponent<UILabel>() != null && go.GetComponent<UILabel>().text == text);
	}

	static void Pack(Other o)
	{
		o.Send(14, Q(o.User.Uid));
	}

	static void See(Other o)
	{
		o.Send(17, Q(o.User.Uid));
		SpinWait.SpinUntil(() => o.Seat.Seen, 2000);
	}

	[Fact]
	public void JoinsPlaysAHandAndTheWinnerIsDeclared()
	{
		Sit(false, 2);
		Assert.Equal("Syncing with Players ...", Label("game_info_dialog(Clone)/text"));
		Table t = T();
		Assert.Equal("₹" + t.Boot.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Label("table_info/bootAmt"));
		Run("click game_info_dialog(Clone)");
		// Ravi packs, Asha plays blind; the player plays blind, sees, and asks for the show.
		Action<Other> play = o => { if (o == others[1]) Pack(o); else o.Bet(false); };
		UntilMyTurn(play);
		double chips = GameManager.Instance.GetUser().ChipsCur;
		Run("click blind_btn");
		Run("click same");
		Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetUser().ChipsCur == chips - t.Boot, 10));
		Run("click player_me/cards");
		UntilMyTurn(play);
		Assert.Null(Commands.Find("blind_btn"));
		Assert.NotNull(Commands.Find("chaal_btn"));
		bool iWin;
		lock (Server.Lock) {
			iWin = Table.Compare(Table.Score(t.Seats.First(x => x.Uid == Me).Cards), Table.Score(others[0].Seat.Cards)) > 0;
		}
		Run("click show_btn");
		Assert.True(EngineHost.RunUntil(() => iWin ? Label("player_me/banner/text") == "WINNER"
			: Label("info_box/text") != null && Label("info_box/text").StartsWith("Asha won with a "), 15));
	}

	[Fact]
	public void JoinsOnTheKeptSocketAndLeavesWithTheLeaveMessage()
	{
		Sit(true);
		WebSocketSharp.WebSocket socket = GameSocketManager.Instance.Connection;
		Assert.Contains("/createSocket?", socket.Url.ToString());
		lock (Server.Lock) {
			Assert.Equal(3, T().Seats.Count);
		}
		Run("click back_btn");
		Run("click exit_to_lobby");
		Assert.Equal("Do you really want to abandon this game?", Label("exitDialog(Clone)/lbl"));
		Run("click yes_btn");
		Assert.True(EngineHost.RunUntil(() => Label("chipsAmt") != null && T() == null, 10));
		Assert.Same(socket, GameSocketManager.Instance.Connection);
	}

	[Fact]
	public void TheBackKeyAsksToAbandonThenTheLobby()
	{
		Sit();
		Run("back");
		Assert.Equal("Do you really want to abandon this game?", Label("exitDialog(Clone)/lbl"));
		Run("click yes_btn");
		Assert.True(EngineHost.RunUntil(() => Label("chipsAmt") != null && GameManager.Instance.GetGame() == null && T() == null, 10));
		Assert.Null(GameSocketManager.Instance.Connection);
	}

	[Fact]
	public void OthersComeAndGo()
	{
		Sit();
		others.Add(new Other("Asha"));
		Assert.True(EngineHost.RunUntil(() => Logged("Dealer Chat Msg : Asha has joined the table."), 10));
		Assert.NotNull(G.GetPlayer(others[0].User.Uid));
		others[0].Close();
		Assert.True(EngineHost.RunUntil(() => Shown("Asha has left the table"), 10));
		Assert.Null(G.GetPlayer(others[0].User.Uid));
	}

	[Fact]
	public void DoubleStakeFromTheBubbleThenPackAndTheNextHandStarts()
	{
		Sit(false, 2);
		Action<Other> blind = o => o.Bet(false);
		UntilMyTurn(blind);
		Table t = T();
		double chips = GameManager.Instance.GetUser().ChipsCur, pot;
		lock (Server.Lock) {
			pot = t.Pot;
		}
		Run("click blind_btn");
		Assert.Equal("₹100", Label("bet_bubble/same/text"));
		Assert.Equal("₹200", Label("bet_bubble/double/text"));
		Run("click double");
		Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetUser().ChipsCur == chips - 200 && Label("PotAmountText") == "₹" + (pot + 200).ToString("N0"), 10));
		UntilMyTurn(blind);
		Run("click pack_btn");
		Assert.True(EngineHost.RunUntil(() => Shown("Guest1 has packed"), 10));
		Drive(o => { if (o == others[0]) Pack(o); else o.Bet(false); }, () => Shown("Ravi Wins"));
		Assert.True(EngineHost.RunUntil(() => Shown("Game Starting.."), 10));
		Assert.True(EngineHost.RunUntil(() => Shown("Collecting boot amount...") && G.playerMe.State == PlayerState.PLAYER_STATE_BLIND, 20));
	}

	[Fact]
	public void MaxStakeIsToldAndABetWithoutTheChipsOpensTheStore()
	{
		Sit(false, 2);
		// The others raise on every turn, the player follows; at the table's max chaal the bubble has no double.
		while (true) {
			UntilMyTurn(o => o.Bet(true));
			Run("click blind_btn");
			if (Commands.Find("bet_bubble/double/overlay") != null) {
				break;
			}
			Run("click same");
			Assert.True(EngineHost.RunUntil(delegate { lock (Server.Lock) { return T().Turn != Me; } }, 10));
		}
		Assert.True(EngineHost.RunUntil(() => Shown("Max Blind Limit Reached"), 10));
		Assert.Equal(Util.GetAbbreviatedValueForAmount(G.MaxChaal, 3, true, true), Label("bet_bubble/same/text"));
		double chips = GameManager.Instance.GetUser().ChipsCur;
		Assert.True(chips < G.MaxChaal);
		Run("click same");
		Assert.True(Shown("You dont have enough chips to make that Blind."));
		Assert.Equal(chips, GameManager.Instance.GetUser().ChipsCur);
	}

	[Fact]
	public void NoChipsForTheBootOpensTheStore()
	{
		Harness.Begin();
		Harness.StartServer();
		StartTests.StartToLobby();
		lock (Server.Lock) {
			Server.Users[Me].Chips = 50;
		}
		Run("click instant_play");
		Assert.True(EngineHost.RunUntil(() => Shown("You dont have enough chips to make a play."), 20));
		lock (Server.Lock) {
			Assert.Equal(3, T().Seats.First(x => x.Uid == Me).Ps);
		}
	}

	[Fact]
	public void SideshowAskedAcceptedAndWon()
	{
		Sit(false, 2);
		// Seats go Guest1, Asha, Ravi; Ravi (before the player) has seen his cards.
		Action<Other> play = o => { if (o == others[1] && !o.Seat.Seen) See(o); o.Bet(false); };
		UntilMyTurn(play);
		Run("click player_me/cards");
		MyBet("chaal_btn", "same");
		UntilMyTurn(play);
		Assert.NotNull(Commands.Find("sideshow_btn"));
		Run("click sideshow_btn");
		Assert.True(EngineHost.RunUntil(() => others[1].Got.Any(m => m.StartsWith("{\"Msg\":13,") && m.Contains("\"XtraData\":\"" + others[1].User.Uid)), 10));
		bool iWin;
		lock (Server.Lock) {
			iWin = Table.Compare(Table.Score(T().Seats.First(x => x.Uid == Me).Cards), Table.Score(others[1].Seat.Cards)) > 0;
		}
		others[1].Send(37, Q(others[1].User.Uid));
		string ravi = G.GetPlayer(others[1].User.Uid).gameObject.name;
		Assert.True(EngineHost.RunUntil(() => Label(ravi + "/banner/text") == "Sideshow Accepted", 10));
		Assert.True(EngineHost.RunUntil(() => Label((iWin ? "player_me" : ravi) + "/banner/text") == "Sideshow Won", 10));
	}

	[Fact]
	public void SideshowRequestRejectedThenLeftToTheTimer()
	{
		Sit(false, 2);
		// Asha sits after the player and asks him once both have seen; Ravi keeps playing blind.
		int asked = 0;
		Action<Other> play = delegate(Other o) {
			if (o == others[0] && !o.Seat.Seen) {
				See(o);
			}
			if (o == others[0] && T().Seats.First(x => x.Uid == Me).Seen) {
				o.Send(13, Q(o.User.Uid));
				asked++;
			} else {
				o.Bet(false);
			}
		};
		UntilMyTurn(play);
		Run("click player_me/cards");
		MyBet("chaal_btn", "same");
		Drive(play, () => Shown("Sideshow request from Asha?"));
		Run("click decline_btn");
		Assert.True(EngineHost.RunUntil(() => Label("player_me/banner/text") == "Sideshow Rejected", 10));
		Assert.True(EngineHost.RunUntil(() => Commands.Find("player_me/banner") == null, 10));
		UntilMyTurn(play);
		MyBet("chaal_btn", "same");
		Drive(play, () => asked == 2 && Shown("Sideshow request from Asha?"));
		Assert.True(EngineHost.RunUntil(() => Label("player_me/banner/text") == "Sideshow Rejected" && Commands.Find("sideshow_ui(Clone)") == null, 15));
	}

	[Fact]
	public void TipTheDealer()
	{
		Sit(false, 1);
		Assert.True(EngineHost.RunUntil(() => Logged("Dealer Chat Msg : Welcome Guest1") && Commands.Find("tip_btn") != null && G.dealer.IsIdleActive(), 20));
		double chips = GameManager.Instance.GetUser().ChipsCur;
		// Asha's tip is thanked and leaves the player's balance alone.
		others[0].Send(20, "100");
		Assert.True(EngineHost.RunUntil(() => Label("dealer_chat(Clone)/text") == "Thanks Asha!", 10));
		Assert.Equal(chips, GameManager.Instance.GetUser().ChipsCur);
		Assert.True(EngineHost.RunUntil(() => G.dealer.IsIdleActive() && Commands.Find("dealer_chat(Clone)") == null, 10));
		Run("click tip_btn");
		Assert.True(EngineHost.RunUntil(() => Label("dealer_chat(Clone)/text") == "Thanks Guest1!", 10));
		Assert.Equal(chips - G.BootAmount, GameManager.Instance.GetUser().ChipsCur);
		lock (Server.Lock) {
			Assert.Equal(100 + G.BootAmount, T().Tips);
		}
	}

	[Fact]
	public void ChatQuickChatHistoryAndTheDealersReply()
	{
		// The dealer answers a quick chat only when idle; with gifting on it asks for a gift at random times
		// (DealerAnimatorController.Update) and drops the answer meanwhile.
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Flags["gift_enable"] = false;
		}
		Sit(false, 0);
		Run("click chat_btn");
		Run("type chat_input hello table");
		Run("click chat_send");
		Assert.Equal("hello table", Label("player_me/chat_box/text"));
		Assert.True(EngineHost.RunUntil(() => Commands.Find("player_me/chat_box") == null, 10));
		Assert.True(Logged("Dealer Chat Msg : hello table"));
		Assert.NotEqual("hello table", Label("dealer_chat(Clone)/text"));
		Run("click chat_btn");
		Run("click QC_ID_1");
		Assert.Null(Commands.Find("chatUI(Clone)"));
		Assert.True(EngineHost.RunUntil(() => Label("dealer_chat(Clone)/text") == QuickChat.QuickChatDealerInfo[QuickChatID.QC_ID_REPLY_1], 10));
		others.Add(new Other("Asha"));
		Assert.True(EngineHost.RunUntil(() => G.GetPlayer(others[0].User.Uid) != null, 10));
		others[0].Send(32, Q("hi Guest1"));
		string asha = G.GetPlayer(others[0].User.Uid).gameObject.name;
		Assert.True(EngineHost.RunUntil(() => Label(asha + "/chat_box/text") == "hi Guest1", 10));
		Run("click chat_btn");
		Assert.Equal(new[] { "hello table", "Play Fast!" }, EngineHost.AllObjects().Where(x => x.name == "chat_row_me(Clone)").Select(x => x.transform.Find("msg").GetComponent<UILabel>().text));
		Assert.Equal("hi Guest1", Label("chat_row_others(Clone)/msg"));
	}

	[Fact]
	public void AChatSentWhileTheLastShowsKeepsItsFullTimeAndReachesTheDealerOnce()
	{
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Flags["gift_enable"] = false;
		}
		Sit(false, 0);
		foreach (string text in new[] { "one", "two" }) {
			Run("click chat_btn");
			Run("type chat_input " + text);
			Run("click chat_send");
			Run("wait 1.5");
		}
		// 3.5 s after "one": the fade that its own timer starts would have hidden the box by now.
		Run("wait 0.5");
		Assert.Equal("two", Label("player_me/chat_box/text"));
		Assert.True(EngineHost.RunUntil(() => Commands.Find("player_me/chat_box") == null, 10));
		lock (log) {
			Assert.Equal(1, log.Count(l => l == "Dealer Chat Msg : two"));
			Assert.DoesNotContain("Dealer Chat Msg : one", log);
		}
	}

	[Fact]
	public void RulesAndHandRanks()
	{
		Sit();
		Run("click info_button");
		Assert.Equal("HAND RANKS", Label("infoTab(Clone)/content_widget/hand_rank_one(Clone)/heading"));
		Run("click back");
		Run("wait 0.5");
		Assert.Null(Commands.Find("infoTab(Clone)"));
	}

	[Fact]
	public void ProfileFromASeatAddFriendBlockAndUnblock()
	{
		Sit(false, 1);
		Other asha = others[0];
		Assert.True(EngineHost.RunUntil(() => G.GetPlayer(asha.User.Uid) != null, 10));
		string seat = G.GetPlayer(asha.User.Uid).gameObject.name;
		Run("click " + seat);
		Assert.True(EngineHost.RunUntil(() => Label("player_stats_ui(Clone)/userName") == "Asha", 10));
		Run("click add_friend");
		Assert.True(EngineHost.RunUntil(() => { lock (Server.Lock) { return Server.Users[Me].Friends.Contains(asha.User.Uid); } }, 10));
		Assert.Equal("Block Player", Label("report_user/muteStatus"));
		Run("click report_user");
		Run("click yes_btn");
		Assert.True(EngineHost.RunUntil(() => { lock (Server.Lock) { return Server.Users[Me].Muted.Contains(asha.User.Uid); } }, 10));
		Run("click " + seat);
		Assert.True(EngineHost.RunUntil(() => Label("report_user/muteStatus") == "Unblock Player", 10));
		Run("click report_user");
		Run("click yes_btn");
		Assert.True(EngineHost.RunUntil(() => { lock (Server.Lock) { return !Server.Users[Me].Muted.Contains(asha.User.Uid); } }, 10));
	}

	[Fact]
	public void NewTableFromTheExitOptionsSwitchesTables()
	{
		Sit();
		string gid = T().Gid;
		Run("click back_btn");
		Run("click new_table");
		Assert.True(EngineHost.RunUntil(() => Shown("Loading new table..."), 10));
		Assert.True(EngineHost.RunUntil(() => T() != null && T().Gid != gid && GameManager.Instance.GameId == T().Gid && !Shown("Loading new table..."), 10));
		Assert.True(Logged("<color=green>GSM - On Message data - {\"Msg\":75,\"Data\":0,\"XtraData\":\"" + Me + "\"}</color>"));
	}

	[Fact]
	public void ALostConnectionShowsTheOverlayThenANewTable()
	{
		Sit();
		// The watchdog's 20 s without a ping, made short; the connection goes silent (nothing more arrives, no ping).
		EngineHost.SetField(G, "maxPingWaitTime", 3000L);
		string gid = T().Gid;
		lock (Server.Lock) {
			Tables.Conns.First(c => c.User.Uid == Me).Out.Writer.TryComplete();
		}
		Assert.True(EngineHost.RunUntil(() => Shown("Connecting..."), 15));
		// Then a new table. ("Bad connectivity. Joining a new table" is not shown: the lobby's OnDestroy clears
		// isGameReloadForReconnect when ReloadGameNewTable reloads the lobby, before the new join.)
		Assert.True(EngineHost.RunUntil(() => T() != null && T().Gid != gid && GameManager.Instance.GameId == T().Gid && !Shown("Connecting..."), 20));
	}

	/// <summary>An invitation accepted in the lobby whose table the server refuses: full (five players), gone, or a bad id.</summary>
	[Fact]
	public void AnInvitationToAFullGoneOrInvalidTableEndsWithTheLobbyBanner()
	{
		ToLobby(0);
		others.Add(new Other("Asha"));
		string gid = null;
		Assert.True(SpinWait.SpinUntil(() => others[0].Seat != null, 5000));
		lock (Server.Lock) {
			gid = Tables.All.First(t => t.Seats.Contains(others[0].Seat)).Gid;
		}
		for (int i = 0; i < 4; i++) {
			others.Add(new Other("P" + i, "gid=" + gid));
		}
		Assert.True(SpinWait.SpinUntil(() => others.All(o => o.Seat != null), 5000));
		Invite(gid, "Asha's Table Already Has 5 Players!");
		Invite("g999", "Asha Has Left The Table He Invited You To");
		Invite("x", "Could not connect to server, Please check your network connection!");
	}

	void Invite(string gid, string banner)
	{
		lock (Server.Lock) {
			Server.Users[Me].Invites.Add("{\"gid\":\"" + gid + "\",\"pgame\":false,\"gType\":\"instant\",\"fname\":\"asha\",\"lname\":\"\",\"cid\":\""
				+ others[0].User.Uid + "\",\"invitedPic\":\"\",\"inviterId\":\"" + others[0].User.Uid + "\",\"jtp\":false}");
		}
		GameManager.Instance.ResetPollTimer = DateTime.Today;
		Assert.True(EngineHost.RunUntil(() => Shown("Asha has invited you to a table"), 10));
		Run("wait 0.1"); // the dialog's Start (which wires its buttons) runs on the frame after it opens
		Run("click accept_btn");
		Assert.True(EngineHost.RunUntil(() => Shown(banner) && Label("chipsAmt") != null && GameManager.Instance.GetGame() == null, 15));
		lock (Server.Lock) {
			Assert.Null(T());
		}
	}

	[Fact]
	public void AJoinTheServerRefusesWithAnErrorEndsWithTheLobbyBanner()
	{
		ToLobby(3);
		// The server restarts, so the guest is unknown to it: the join is answered with MESSAGE_ERROR.
		Server.Reset();
		Run("click instant_play");
		Assert.True(EngineHost.RunUntil(() => Shown("Could not connect to server, Please check your network connection!") && Label("chipsAmt") != null && G == null, 20));
	}

	[Fact]
	public void SpectatingPastTheLimitEndsInTheLobby()
	{
		ToLobby(3);
		Tables.WinnerSeconds = Tables.ClosingSeconds = 1;
		lock (Server.Lock) {
			Server.Users[Me].Chips = 50;
		}
		Run("click instant_play");
		Assert.True(EngineHost.RunUntil(() => Logged("in back to lobby"), 60));
		// The lobby's start has run (its input comes on a second time) and has joined no new table.
		Assert.True(EngineHost.RunUntil(delegate { lock (log) { return log.Count(l => l == "Input enabled") == 2; } }, 10));
		Assert.True(Shown("You dont have enough chips to make a play"));
		Assert.Null(G);
		Assert.Null(T());
	}

	[Fact]
	public void TheMaxPotNoticeGoesBeforeTheQueuedOnes()
	{
		Sit(false, 2);
		UntilMyTurn(o => o.Bet(true));
		Run("click pack_btn");
		// The others raise until the pot limit; each raise queues a notice.
		Drive(o => o.Bet(true), () => Logged("Pot limit has been reached"));
		EngineHost.Frame();
		Assert.Equal("Max Pot Limited Reached", Label("info_box/text"));
	}

	[Fact]
	public void ANewPlayersFirstGameIsScripted()
	{
		Harness.Begin(log);
		Harness.StartServer();
		EngineHost.ClockSpeed = 3;
		Tables.BotSeats = 0;
		lock (Server.Lock) {
			Server.Flags["show_ftue"] = true;
		}
		// The tutorial routing takes the new guest from the start straight to a table: the tutorial table.
		Scenes.Register();
		Scenes.Start();
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0, 30));
		others.Add(new Other("Asha", "gid=" + T().Gid));
		System.Text.Json.Nodes.JsonNode steps = System.Text.Json.Nodes.JsonNode.Parse(Table.FtueSteps);
		Func<int, string, bool> spoken = (i, text) => Logged("Dealer Chat Msg : " + (string)steps[i][text]);
		UntilMyTurn(o => o.Bet(false));
		Assert.True(spoken(0, "pre_text"));
		Run("click pack_btn");
		Assert.True(spoken(0, "error_text"));
		Assert.Equal(PlayerState.PLAYER_STATE_BLIND, G.playerMe.State);
		MyBet("blind_btn", "same");
		Assert.True(spoken(0, "post_text"));
		Assert.True(EngineHost.RunUntil(() => spoken(1, "pre_text"), 10));
		Run("click player_me/cards");
		Assert.True(spoken(1, "post_text"));
		UntilMyTurn(o => o.Bet(false));
		Assert.True(spoken(2, "pre_text"));
		MyBet("chaal_btn", "same");
		Assert.True(spoken(2, "post_text"));
	}

	[Fact]
	public void PausedThroughTwoUnattendedPacksTheTableIsLeft()
	{
		Sit(false, 2);
		Tables.TurnSeconds = 1;
		Tables.WinnerSeconds = Tables.ClosingSeconds = 1;
		Run("pause");
		Run("resume");
		Assert.True(Logged("In On ReloadGame"));
		Assert.Same(G, GameManager.Instance.GetGame());
		// While paused no frame runs; the socket's messages are handled in the background.
		Run("pause");
		string acted = null;
		Assert.True(SpinWait.SpinUntil(delegate {
			string turn;
			lock (Server.Lock) {
				turn = T() == null || T().State != 3 ? null : T().Turn;
			}
			Other o = others.FirstOrDefault(x => x.User.Uid == turn);
			if (o != null && turn != acted) {
				o.Bet(false);
			}
			acted = turn;
			return GameSocketManager.Instance.Connection == null;
		}, 40000));
		Assert.True(SpinWait.SpinUntil(() => T() == null, 5000));
		Run("resume");
		Assert.True(EngineHost.RunUntil(() => Label("chipsAmt") != null && GameManager.Instance.GetGame() == null, 10));
	}

	static string Q(string s)
	{
		return "\"" + s + "\"";
	}
}
