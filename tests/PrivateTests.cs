/*
 * Exercises private tables and invitations across the client and the local game server. The test
 * plays the other side with Peer objects, each a stored server user with its own ClientWebSocket
 * table connection that records every message, and uses REST posts for invitations. Start runs a
 * fresh device to the lobby and returns that player's server record; helpers then click through
 * lobby and table UI and check both the client's state and the server's Tables under Server.Lock.
 * The constructor and Dispose both reset the server, and Dispose also closes peer sockets and the
 * client's game socket and restores the table timings that AdminTableWith shortens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using Xunit;

// Private tables and invitations from the program's start: creating a private table (guest refused), the
// admin changing the stakes, inviting game friends from an empty seat, receiving, accepting and declining invitations.
// The other player is a plain socket and the server's REST, driven by the test.
public class PrivateTests : IDisposable
{
	/// <summary>Another player: a stored user and its own table socket; it keeps what it receives.</summary>
	class Peer
	{
		/// <summary>
		/// Stored server record created under the lock with the given chips; the peer's uid, name
		/// and picture come from it.
		/// </summary>
		public UserRecord User;
		/// <summary>
		/// Opened by Join and only ever aborted, in Close.
		/// </summary>
		readonly ClientWebSocket ws = new ClientWebSocket();
		/// <summary>
		/// Every received message text; Received reads it under its lock.
		/// </summary>
		public readonly List<string> Got = new List<string>();

		public Peer(string name, double chips)
		{
			lock (Server.Lock) {
				User = Server.CreateUser(0, "", name, "", null);
				User.Chips = chips;
			}
		}

		/// <summary>Opens the socket: "joinpt?gid=g1" sits at that table, "joinpt?gid=&amp;lvl=1" creates one.</summary>
		public Peer Join(string query)
		{
			// gType and uid are appended with '&', so the query must already hold its '?' and
			// first parameter.
			TableTests.Other.Connect(ws, query + "&gType=instant&uid=" + User.Uid, Got);
			return this;
		}

		public bool Received(string part)
		{
			lock (Got) {
				// Substring match on raw message text, so patterns must carry JSON quotes and
				// escapes exactly as sent.
				return Got.Any(m => m.Contains(part));
			}
		}

		/// <summary>Invites uid to this player's table as the client's sendInvite does (REST).</summary>
		public void Invite(string uid, string gid, bool pgame)
		{
			// Payload names the inviter as both cid and inviterId with the instant game type; Wait
			// blocks until the server answers, so the invite is stored before the test starts
			// polling.
			string invite = "{\"gid\":\"" + gid + "\",\"pgame\":" + (pgame ? "true" : "false") + ",\"gType\":\"instant\",\"fname\":\"" + User.Name
				+ "\",\"lname\":\"\",\"cid\":\"" + User.Uid + "\",\"invitedPic\":\"" + User.Pic + "\",\"inviterId\":\"" + User.Uid + "\",\"jtp\":false}";
			using (HttpClient http = new HttpClient()) {
				http.PostAsync("http://localhost:8080/sendInvite", new FormUrlEncodedContent(new Dictionary<string, string> {
					{ "uid", User.Uid }, { "friendUid", uid }, { "invite", invite }, { "msg", User.Name + " has invited you to a table" } })).Wait();
			}
		}

		/// <summary>Sends a table message as the client does (Data: the sender, XtraData: the JSON text).</summary>
		public void Send(int msg, string xtra)
		{
			// XtraData is the xtra text as a JSON string literal, so Send(54, "{\"gid\":...}")
			// sends "XtraData":"{\"gid\":...}".
			string json = "{\"Msg\":" + msg + ",\"Data\":\"" + User.Uid + "\",\"XtraData\":" + JsonValue.Create(xtra).ToJsonString() + "}";
			ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}

		public void Close()
		{
			// Abort drops the connection at once; tests then wait for the server to remove the
			// peer from its table.
			ws.Abort();
		}
	}

	/// <summary>
	/// Each peer added here is closed in Dispose.
	/// </summary>
	readonly List<Peer> peers = new List<Peer>();
	readonly List<string> log = new List<string>();

	public PrivateTests()
	{
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Reset();
		}
	}

	public void Dispose()
	{
		foreach (Peer p in peers) {
			p.Close();
		}
		if (GameSocketManager.Instance != null) {
			// Closes the client's game socket when a GameSocketManager exists, so no connection
			// carries over to the next test.
			GameSocketManager.Instance.CloseConnection(true);
		}
		EngineHost.LogSink = Console.WriteLine;
		// Restores turn, winner and closing times after AdminTableWith set them to 4, 1 and 1
		// seconds.
		Tables.TurnSeconds = 20;
		Tables.WinnerSeconds = 5;
		Tables.ClosingSeconds = 3.5;
		lock (Server.Lock) {
			Server.Reset();
		}
	}

	/// <summary>A new device run to the lobby (with facebook: holding a Facebook session).</summary>
	UserRecord Start(bool facebook)
	{
		Harness.Begin(log);
		Harness.StartServer();
		// Runs the engine clock at three times normal speed for the waits that follow.
		EngineHost.ClockSpeed = 3;
		if (facebook) {
			FB.LogInWithReadPermissions();
		}
		StartTests.StartToLobby();
		Assert.True(Until(InLobby));
		lock (Server.Lock) {
			return Server.Users[GameManager.Instance.GetUser().uid];
		}
	}

	/// <summary>
	/// All waits default to 30 seconds.
	/// </summary>
	static bool Until(Func<bool> cond, float seconds = 30)
	{
		return EngineHost.RunUntil(cond, seconds);
	}

	/// <summary>A tap on that object once it shows and listens.</summary>
	internal static void Click(string name)
	{
		Assert.True(Until(delegate {
			GameObject go = Commands.Find(name);
			UIEventListener l = go != null ? go.GetComponent<UIEventListener>() : null;
			// Taps only once the object exists and has a click or press handler; the name is the
			// assert message, so a timeout says which object.
			return l != null && (l.onClick != null || l.onPress != null);
		}), name);
		Commands.Run("click " + name);
	}

	static string Label(string name)
	{
		return StartTests.Label(name);
	}

	bool Logged(string line)
	{
		lock (log) {
			return log.Contains(line);
		}
	}

	/// <summary>The lobby is up and takes taps.</summary>
	static bool InLobby()
	{
		GameObject chips = Commands.Find("chips");
		return chips != null && chips.GetComponent<UIEventListener>() != null;
	}

	static bool Seated()
	{
		Game g = GameManager.Instance.GetGame();
		// A seat position above 0 means seated; no game or position 0 means not seated.
		return g != null && g.playerMe.seatPos > 0;
	}

	static string GidOf(Peer p)
	{
		lock (Server.Lock) {
			// Matches seats by user reference; null once the peer has left every table.
			Table t = Tables.All.FirstOrDefault(x => x.Seats.Any(s => s.User == p.User));
			return t != null ? t.Gid : null;
		}
	}

	/// <summary>Taps an empty seat until the invite-friends dialog opens.</summary>
	static void TapEmptySeat()
	{
		Assert.True(Until(delegate {
			// Taps on every poll, since a tap made before the seat listens opens nothing.
			Commands.Run("click player_other1");
			return Commands.Find("invite_friend_ui(Clone)") != null;
		}));
	}

	static Table MyTable()
	{
		lock (Server.Lock) {
			// Null when this client's uid is seated at no server table.
			return Tables.All.FirstOrDefault(t => t.Seats.Any(s => s.Uid == GameManager.Instance.GetUser().uid));
		}
	}

	/// <summary>From the lobby through the stake dialog (plus taps raise the level) to the own seat at a new private table.</summary>
	static void CreatePrivateTable(int plus = 0)
	{
		Click("private_table");
		// The dialog opens at a boot of ₹100, and each plus tap raises the level by one.
		Assert.True(Until(() => Label("bootAmt") == "₹100 Chips"));
		for (int i = 0; i < plus; i++) {
			Click("plus_btn");
		}
		Click("start_btn");
		Assert.True(Until(Seated));
	}

	[Fact]
	public void AGuestIsRefusedAndAFacebookPlayerCreatesAPrivateTableAtTheChosenStakes()
	{
		lock (Server.Lock) {
			// Only Facebook players may create private tables while this flag is false.
			Server.Flags["private_table_all"] = false;
		}
		Start(false);
		Click("private_table");
		Assert.Equal("You Need To Login To Facebook To Play On A Private Table", Label("variationScreenMsg"));
		EngineHost.RunFrames(2);
		// The guest is still in the lobby two seconds after the refusal.
		Assert.Equal("lobby", GameManager.Instance.GetLoadedLevelName());

		// A second Start is a new device, this time with a Facebook session.
		UserRecord me = Start(true);
		Click("private_table");
		Assert.True(Until(() => Label("bootAmt") == "₹100 Chips"));
		Assert.Equal(new string[] { "₹12,800 Chips", "₹102.4K Chips", "Hukam" }, new string[] { Label("maxChaal"), Label("potLimit"), Label("vod_row/name") });
		Click("plus_btn");
		Click("plus_btn");
		Assert.True(Until(() => Label("bootAmt") == "₹200 Chips" && Label("maxChaal") == "₹25,600 Chips"));
		Click("start_btn");
		Assert.True(Until(Seated));
		Table t = MyTable();
		Assert.True(t.Private);
		// Two plus taps from level 1 give level 3 with a boot of 200; the creator is the table's
		// cid and holds the only seat.
		Assert.Equal(new object[] { 3, 200.0, me.Uid, 1 }, new object[] { t.Level, t.Boot, t.Cid, t.Seats.Count });
		Assert.True(Until(() => Logged("Dealer Chat Msg : Press Invite To Bring Your Friends!")));
	}

	/// <summary>A Facebook player's new private table, short turns, and Priya with those chips seated at it.</summary>
	Peer AdminTableWith(double chips)
	{
		// Short timings so hands cycle within the waits; Dispose puts them back.
		Tables.TurnSeconds = 4;
		Tables.WinnerSeconds = 1;
		Tables.ClosingSeconds = 1;
		Start(true);
		CreatePrivateTable();
		Peer other = new Peer("Priya", chips).Join("joinpt?gid=" + MyTable().Gid);
		peers.Add(other);
		// The peer counts as joined once the client sees more than one active player.
		Assert.True(Until(() => GameManager.Instance.GetGame().GetActivePlayerCount() > 1));
		return other;
	}

	[Fact]
	public void TheAdminRaisesTheStakesWithAWarningAndTheOtherPlayerGetsThemFromTheNextHand()
	{
		// 150 chips is too few for the raised stakes, so the admin gets a warning naming the other
		// player.
		Peer other = AdminTableWith(150);
		Click("settings_btn");
		Assert.True(Until(() => Label("bootAmt") == "₹100 Chips"));
		Click("plus_btn");
		Click("plus_btn");
		Click("update_btn");
		Assert.True(Until(() => Label("warningBehavior(Clone)/msg") == "The Stakes You Set Are Very High It Could Lead To\nPriya\nGetting Kicked Out"));
		lock (Server.Lock) {
			// After the warning the peer gets 10,000 chips so it can stay for the higher-stake
			// hand the test waits for.
			other.User.Chips = 10000;
		}
		Click("proceed_btn");
		// The peer receives message 54 carrying the new boot of 200, and the stake text follows.
		Assert.True(Until(() => other.Received("\"XtraData\":{\"Msg\":54,\"Data\":{\"gid\":\"g1\",\"ba\":200")));
		Assert.True(other.Received("has increased \\n the stakes next game onwards."));
		// The hand running keeps its stakes; the next one starts at the new boot.
		Assert.False(other.Received("{\"Msg\":10,\"Data\":{\"gid\":\"g1\",\"cid\":\"100001\",\"gt\":\"instant\",\"ba\":200"));
		// Up to 60 seconds for the next hand's message 10 with boot 200.
		Assert.True(Until(() => other.Received("{\"Msg\":10,\"Data\":{\"gid\":\"g1\",\"cid\":\"100001\",\"gt\":\"instant\",\"ba\":200"), 60));
		Assert.True(Until(() => Logged("Dealer Chat Msg : Ravi increased the boot amount, chaal and max pot limit.")));
	}

	[Fact]
	public void GameFriendsAreInvitedFromAnEmptySeatAndThenWaitForTheCooldown()
	{
		UserRecord me = Start(true);
		UserRecord friend;
		lock (Server.Lock) {
			friend = Server.CreateUser(0, "", "Priya", "", null);
			// The friend is added on the server; the engine reset below makes the client log in
			// again and load it.
			me.Friends.Add(friend.Uid);
		}
		string data = EngineHost.DataPath;
		EngineHost.Reset();
		EngineHost.DataPath = data;
		StartTests.StartToLobby();
		Assert.True(Until(() => FriendsManager.Instance.BuddyEntries.Count == 1));
		CreatePrivateTable();
		TapEmptySeat();
		Assert.True(Until(() => Label("invite_friend_row(Clone)/name") == "Priya"));
		Click("invite_btn");
		// The invite list is read under the lock because the server writes it.
		Assert.True(Until(() => { lock (Server.Lock) { return friend.Invites.Count == 1; } }));
		Assert.True(Until(() => Label("game_info/textLbl") == "Your friends have been invited!"));
		JsonNode invite = JsonNode.Parse(friend.Invites[0]);
		Assert.Equal(new string[] { "g1", "true", "instant", me.Uid, me.Uid },
			new string[] { (string)invite["gid"], invite["pgame"].ToString(), (string)invite["gType"], (string)invite["cid"], (string)invite["inviterId"] });
		lock (Server.Lock) {
			// The message text the client posted with its sendInvite request.
			Assert.Equal("Ravi  has invited you to a Private Table", Server.Received.Last(p => p.Method == "sendInvite").Form["msg"]);
		}
		// Invited friends rest for table_invite_cooldown (1800 s).
		Assert.True(Until(() => Commands.Find("invite_friend_ui(Clone)") == null));
		// A second tap inside the cooldown shows the statement and no friend rows.
		TapEmptySeat();
		Assert.True(Until(() => Label("statement") == "All friends have been invited, \n come back after 30 mins to invite again."));
		Assert.Null(Label("invite_friend_row(Clone)/name"));
	}

	[Fact]
	public void AnInvitationPolledInTheLobbyIsAcceptedAtTheInvitersPrivateTable()
	{
		UserRecord me = Start(false);
		// joinpt with an empty gid creates a private level 1 table; message 8 shows the peer has
		// sat down.
		Peer inviter = new Peer("Priya", 10000).Join("joinpt?gid=&lvl=1");
		peers.Add(inviter);
		Assert.True(Until(() => inviter.Received("\"Msg\":8,")));
		inviter.Invite(me.Uid, "g1", true);
		// Puts the poll reset time in the past so the invitation poll runs now instead of on its
		// normal schedule.
		GameManager.Instance.ResetPollTimer = DateTime.Today;
		Assert.True(Until(() => Label("inviteLbl") == "Priya has invited you to a Private Table"));
		Click("accept_btn");
		Assert.True(Until(Seated));
		Table t = MyTable();
		Assert.Equal(new object[] { "g1", true, inviter.User.Uid }, new object[] { t.Gid, t.Private, t.Cid });
		Assert.Contains("/joinpt?", GameSocketManager.Instance.Connection.Url.ToString());
		// The client joined through joinpt with the inviter as cid.
		Assert.Contains("cid=" + inviter.User.Uid, GameSocketManager.Instance.Connection.Url.ToString());
		Assert.True(Until(() => inviter.Received("\"XtraData\":\"" + me.Uid + "\"")));
		// The invitee's table is the private one, and follows the admin's change of the game type from the next hand.
		Assert.True(Until(() => Application.loadedLevelName == "game" && Seated()));
		// The peer, as admin, sends message 54 switching the game type to hukam.
		inviter.Send(54, "{\"gid\":\"g1\",\"ba\":100,\"mc\":12800,\"tp\":102400,\"gt\":\"hukam\",\"lvl\":1,\"an\":\"Priya\",\"ap\":\"\",\"am\":\"\"}");
		Assert.True(Until(() => GameManager.Instance.GetGame() is GameHukam && Seated(), 60));
		Assert.Equal("game_hukam", GameManager.Instance.GetLoadedLevelName());
		// Back in the lobby, a plain instant play is no private join.
		Click("back_btn");
		Click("yes_btn");
		Assert.True(Until(InLobby));
		Commands.Run("click instant_play");
		Assert.True(Until(Seated));
		// After leaving, a plain instant play joins through /join? while the loaded level is still
		// the lobby.
		Assert.Contains("/join?", GameSocketManager.Instance.Connection.Url.ToString());
		Assert.Equal("lobby", Application.loadedLevelName);
	}

	[Fact]
	public void ADeclinedInvitationIsDroppedAndAPrivateOneWithoutAccessOpensTheFacebookGate()
	{
		lock (Server.Lock) {
			Server.Flags["private_table_all"] = false;
		}
		UserRecord me = Start(false);
		// A public table for one peer and a private one for the other.
		Peer arjun = new Peer("Arjun", 10000).Join("join?gid=");
		Peer priya = new Peer("Priya", 10000).Join("joinpt?gid=&lvl=1");
		peers.Add(arjun);
		peers.Add(priya);
		Assert.True(Until(() => GidOf(arjun) != null && GidOf(priya) != null));
		arjun.Invite(me.Uid, GidOf(arjun), false);
		GameManager.Instance.ResetPollTimer = DateTime.Today;
		Assert.True(Until(() => Label("inviteLbl") == "Arjun has invited you to a table"));
		Click("decline_btn");
		EngineHost.RunFrames(2);
		// Declining drops the invite, closes the dialog and seats the player nowhere.
		Assert.False(InvitationManager.Instance.HasInvites());
		Assert.Null(Commands.Find("invite_dialog_ui(Clone)"));
		Assert.Null(MyTable());

		priya.Invite(me.Uid, GidOf(priya), true);
		GameManager.Instance.ResetPollTimer = DateTime.Today;
		Assert.True(Until(() => Label("inviteLbl") == "Priya has invited you to a Private Table"));
		Click("accept_btn");
		Assert.True(Until(() => Label("hardgateBehavior(Clone)/message") == "You Need To Login To Facebook To Play On A Private Table"));
		// Accepting a private invite without Facebook holds the invite in INVITE_MIGRATION_WAIT
		// behind the Facebook gate.
		Assert.Equal(InviteState.INVITE_MIGRATION_WAIT, GameManager.Instance.HasPendingInvite);
		Click("reject_btn");
		EngineHost.RunFrames(2);
		// Rejecting the gate drops the invite too.
		Assert.False(InvitationManager.Instance.HasInvites());
		Assert.Null(MyTable());
	}
	[Fact]
	public void AnInvitationAtATableWhoseInviterHasLeftEndsBackInTheLobbyWithTheReason()
	{
		UserRecord me = Start(false);
		Commands.Run("click instant_play");
		Assert.True(Until(Seated));
		Peer priya = new Peer("Priya", 10000).Join("joinpt?gid=&lvl=1");
		peers.Add(priya);
		Assert.True(Until(() => GidOf(priya) != null));
		priya.Invite(me.Uid, GidOf(priya), true);
		GameManager.Instance.ResetPollTimer = DateTime.Today;
		// At a table with other players the dialog also offers "later".
		Assert.True(Until(() => Label("inviteLbl") == "Priya has invited you to a Private Table"));
		// Only at a table does the dialog offer a third, later button.
		Assert.NotNull(Commands.Find("three_buttons/later_btn"));
		priya.Close();
		// Waits for the server to drop the aborted peer before accepting.
		Assert.True(Until(() => GidOf(priya) == null));
		Click("accept_btn");
		// Scans every active label for the reason text instead of a fixed path.
		Assert.True(Until(() => EngineHost.AllObjects().Any(go => go.activeInHierarchy && go.GetComponent<UILabel>() != null
			&& go.GetComponent<UILabel>().text == "Priya Has Left The Table He Invited You To")));
		Assert.Equal("lobby", GameManager.Instance.GetLoadedLevelName());
		Assert.Null(MyTable());
	}

	[Fact]
	public void TheAdminChangesTheGameTypeAndBothTablesPlayTheNewTypeFromTheNextHand()
	{
		Peer other = AdminTableWith(10000);
		Click("settings_btn");
		Assert.True(Until(() => Label("vod_row/name") == "Hukam"));
		// Selecting the variation row switches it from the current type before the update is sent.
		Click("vod_btn");
		Click("update_btn");
		Assert.True(Until(() => other.Received("\"XtraData\":{\"Msg\":54,\"Data\":{\"gid\":\"g1\"")));
		Assert.True(other.Received("has changed \\n[00FE00]Teen Patti Type[-] to [00FE00]Hukam[-]\\n next game onwards."));
		// Up to 60 seconds for the next hand's message 10 with type hukam.
		Assert.True(Until(() => other.Received("{\"Msg\":10,\"Data\":{\"gid\":\"g1\",\"cid\":\"100001\",\"gt\":\"hukam\""), 60));
		// At that closing the table reloads into the hukam table, which gets its join and plays on.
		Assert.True(Until(() => GameManager.Instance.GetGame() is GameHukam && Seated(), 60));
		Assert.True(Logged("Dealer Chat Msg : Ravi has changed game to Hukam Teen Patti"));
		Assert.Equal("game_hukam", GameManager.Instance.GetLoadedLevelName());
	}

	[Fact]
	public void AnInvitationPutOffAtATableIsTakenUpWhenTheHandEnds()
	{
		UserRecord me = Start(false);
		Commands.Run("click instant_play");
		Assert.True(Until(Seated));
		string table = MyTable().Gid;
		Peer priya = new Peer("Priya", 10000).Join("joinpt?gid=&lvl=1");
		peers.Add(priya);
		// The instant table needs more than two active players, so the client is in a running hand
		// when the invite arrives.
		Assert.True(Until(() => GidOf(priya) != null && GameManager.Instance.GetGame().GetNumberOfActivePlayers() > 2));
		priya.Invite(me.Uid, GidOf(priya), true);
		GameManager.Instance.ResetPollTimer = DateTime.Today;
		Assert.True(Until(() => Label("inviteLbl") == "Priya has invited you to a Private Table"));
		Click("three_buttons/later_btn");
		// Later keeps the invite pending as INVITE_LATER instead of dropping it.
		Assert.Equal(InviteState.INVITE_LATER, GameManager.Instance.HasPendingInvite);
		// The bots run out of chips and pack; the player blinds at its turn and stays at its table until the hand ends.
		lock (Server.Lock) {
			foreach (Seat s in MyTable().Seats.Where(x => x.User == null))
				s.BotChips = 0;
		}
		// On this player's turn with the menu showing, it plays blind and then same; it stops once
		// the client sits at the peer's table, up to 120 seconds.
		Assert.True(Until(delegate {
			Table t = MyTable();
			bool mine;
			lock (Server.Lock) {
				mine = t != null && t.Gid == table && t.State == 3 && t.Turn == me.Uid;
			}
			if (mine && GameManager.Instance.GetGame().gameMenu.activeInHierarchy) {
				Commands.Run("click blind_btn");
				Commands.Run("click same");
			}
			return t != null && t.Gid == GidOf(priya);
		}, 120));
		Assert.True(Logged("converting pending invite to go now"));
		// The peer then receives a message carrying the invitee's uid.
		Assert.True(Until(() => priya.Received("\"XtraData\":\"" + me.Uid + "\"")));
	}
}
