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
	/// <summary>Another player at the table: a plain socket the test acts through; it keeps what it receives.</summary>
	class Other
	{
		public UserRecord User;
		readonly ClientWebSocket ws = new ClientWebSocket();
		public readonly List<string> Got = new List<string>();

		public Other(string name)
		{
			lock (Server.Lock) {
				User = Server.CreateUser(0, "", name, "", null);
			}
			ws.ConnectAsync(new Uri("ws://localhost:8080/join?gType=instant&uid=" + User.Uid), CancellationToken.None).Wait();
			Thread t = new Thread(delegate() {
				byte[] b = new byte[1 << 16];
				try {
					while (true) {
						WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(b), CancellationToken.None).Result;
						lock (Got) {
							Got.Add(Encoding.UTF8.GetString(b, 0, r.Count));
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
				T().Bounds(Seat, out min, out max);
			}
			Send(Seat.Seen ? 15 : 16, (high ? max : min).ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public void Close()
		{
			ws.Abort();
		}
	}

	readonly List<Other> others = new List<Other>();

	public void Dispose()
	{
		foreach (Other o in others) {
			o.Close();
		}
		GameSocketManager.Instance.CloseConnection(true);
		Globals.AppBackground = false;
		lock (Server.Lock) {
			Server.Flags["single_socket"] = false;
		}
		Tables.BotSeats = 3;
		Tables.BotSeconds = 1.5;
		Tables.TurnSeconds = 20;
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

	/// <summary>From the program's start to the own seat at an instant table; others (driven by the test) join after.</summary>
	Game Sit(bool singleSocket = false, int otherPlayers = -1)
	{
		Harness.Begin();
		Harness.StartServer();
		EngineHost.LogSink = l => System.IO.File.AppendAllText("/tmp/table/test.log", l + "\n"); // DEBUG
		EngineHost.ClockSpeed = 3;
		Tables.BotSeats = otherPlayers >= 0 ? 0 : 3;
		Tables.BotSeconds = 0.5;
		lock (Server.Lock) {
			Server.Flags["single_socket"] = singleSocket;
		}
		StartTests.StartToLobby();
		Run("call Lobby InstantPlay");
		Assert.True(EngineHost.RunUntil(() => G != null && G.playerMe.seatPos > 0, 20));
		for (int i = 0; i < otherPlayers; i++) {
			others.Add(new Other(i == 0 ? "Asha" : "Ravi"));
		}
		return G;
	}

	/// <summary>Runs the table until it is the player's turn with the action buttons up; the others act by `act` on theirs.</summary>
	void UntilMyTurn(Action<Other> act)
	{
		Assert.True(EngineHost.RunUntil(delegate {
			Table t = T();
			string turn;
			lock (Server.Lock) {
				turn = t.State == 3 ? t.Turn : null;
			}
			Other o = others.FirstOrDefault(x => x.User.Uid == turn);
			if (o != null) {
				act(o);
				SpinWait.SpinUntil(delegate { lock (Server.Lock) { return t.Turn != turn; } }, 2000);
			}
			return turn == Me && G.gameMenu.activeInHierarchy;
		}, 30));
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
		Action<Other> play = o => { if (o == others[1]) o.Send(14, Q(o.User.Uid)); else o.Bet(false); };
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

	static string Q(string s)
	{
		return "\"" + s + "\"";
	}
}
