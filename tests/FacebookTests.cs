using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// Facebook and friends from the program's start: a guest connecting Facebook (account choice, restart),
// the hard gate, the buddy list and invite cooldowns, invitable friends with paging and the all-friends tab, app events.
public class FacebookTests : IDisposable
{
	const string Choice = "migrateCreateDialog(Clone)", Invite = "invite_friend_ui(Clone)";
	int mark;

	/// <summary>Each test starts on an empty server: the Facebook profile must not be known from another test.</summary>
	public FacebookTests()
	{
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Reset();
		}
	}

	public void Dispose()
	{
		if (GameSocketManager.Instance != null) {
			GameSocketManager.Instance.CloseConnection(true);
		}
		lock (Server.Lock) {
			Server.Reset();
		}
	}

	/// <summary>A new device (fresh engine, player folder and sign-in stand-in) against the same server, run to the lobby;
	/// with facebook, the device holds a Facebook session already.</summary>
	UserRecord Start(bool facebook = false)
	{
		Harness.Begin();
		Harness.StartServer();
		EngineHost.ClockSpeed = 3;
		if (facebook) {
			FB.LogInWithReadPermissions();
		}
		StartTests.StartToLobby();
		Assert.True(Until(LobbyTakesClicks));
		lock (Server.Lock) {
			mark = Server.Received.Count;
		}
		return Me();
	}

	/// <summary>The program started again on the same device.</summary>
	static void Restart()
	{
		string data = EngineHost.DataPath;
		EngineHost.Reset();
		EngineHost.DataPath = data;
		StartTests.StartToLobby();
		Assert.True(Until(LobbyTakesClicks));
	}

	/// <summary>The lobby's buttons listen once its input is enabled.</summary>
	static bool LobbyTakesClicks()
	{
		GameObject fb = Commands.Find("chips");
		return fb != null && fb.GetComponent<UIEventListener>() != null;
	}

	static UserRecord Me()
	{
		lock (Server.Lock) {
			return Server.Users[GameManager.Instance.GetUser().uid];
		}
	}

	List<Post> Sent(string method)
	{
		lock (Server.Lock) {
			return Server.Received.Skip(mark).Where(p => p.Method == method).ToList();
		}
	}

	static void Run(string command)
	{
		Commands.Run(command);
	}

	/// <summary>A tap on that object once it shows and listens.</summary>
	static void Click(string name)
	{
		Assert.True(Until(delegate {
			GameObject go = Commands.Find(name);
			UIEventListener l = go != null ? go.GetComponent<UIEventListener>() : null;
			UIButton b = go != null ? go.GetComponent<UIButton>() : null;
			Collider c = go != null ? go.GetComponent<Collider>() : null;
			return ((l != null && l.onClick != null) || (b != null && b.onClick.Count > 0)) && (b == null || b.isEnabled) && (c == null || c.enabled);
		}), name);
		Run("click " + name);
	}

	static string Label(string name)
	{
		return StartTests.Label(name);
	}

	static bool Until(Func<bool> cond, float seconds = 20)
	{
		return EngineHost.RunUntil(cond, seconds);
	}

	/// <summary>Back in a lobby signed in with Facebook (the restart through the loading scene is over).</summary>
	static bool InFacebookLobby()
	{
		return LoginManager.Instance.LoginNetwork == LoginType.FB && SceneManager.GetActiveScene().name == "lobby"
			&& !string.IsNullOrEmpty(Label("chipsAmt"));
	}

	/// <summary>The guest taps the lobby's Facebook button; a Facebook id the server does not know yet is linked to the
	/// guest at once and the program restarts signed in with Facebook.</summary>
	UserRecord ConnectNewFacebook()
	{
		UserRecord guest = Start();
		Click("FaceBook_LoginButton");
		Assert.True(Until(InFacebookLobby));
		Assert.True(Until(LobbyTakesClicks));
		Assert.Same(guest, Me());
		return guest;
	}

	static bool Seated()
	{
		Game g = GameManager.Instance != null ? GameManager.Instance.GetGame() : null;
		return g != null && g.playerMe.seatPos > 0;
	}

	/// <summary>From the lobby to the own seat at an instant table; then a tap on an empty seat opens the invite dialog.</summary>
	static void OpenInviteDialog()
	{
		Run("click instant_play");
		Assert.True(Until(Seated));
		Assert.True(Until(delegate {
			GameObject empty = new int[] { 1, 2, 3, 4 }.Select(i => Commands.Find("player_other" + i))
				.FirstOrDefault(go => go != null && string.IsNullOrEmpty(go.GetComponent<PlayerOther>().uid));
			if (empty != null) {
				Run("click " + empty.name);
			}
			return Commands.Find(Invite) != null;
		}));
	}

	static string[] Rows()
	{
		return EngineHost.AllObjects().Where(go => go.activeInHierarchy && go.name == "invite_friend_row(Clone)")
			.Select(go => go.transform.Find("name").GetComponent<UILabel>().text).ToArray();
	}

	static string NameKey(string name)
	{
		return Convert.ToBase64String(Encoding.UTF32.GetBytes(name));
	}

	[Fact]
	public void AGuestConnectingAnExistingFacebookAccountChoosesItAndRestartsSignedInAsIt()
	{
		UserRecord fb = ConnectNewFacebook();
		lock (Server.Lock) {
			fb.Level = 3;
			fb.Chips = 54321;
		}
		UserRecord guest = Start();
		NGUIHost.Click(Commands.Find("FaceBook_LoginButton"));
		Assert.Equal("Connecting to FB", Label("LoadingStatus/message"));
		Assert.True(Until(() => Commands.Find(Choice) != null));
		Assert.Equal(new string[] { "Ravi Kumar", "3", "₹54,321" },
			new string[] { Label("option_1/name"), Label("option_1/level"), Label("option_1/chips") });
		Assert.Equal(new string[] { guest.Name, "1", "₹10,000" },
			new string[] { Label("option_2/name"), Label("option_2/level"), Label("option_2/chips") });
		Click("option_1");
		Assert.Equal("Are you sure you want to go ahead with this account?", Label("confirmDialog(Clone)/lbl"));
		Click("yes_btn");
		Assert.True(Until(InFacebookLobby));
		Assert.Equal("fb", Sent("doMigrate").Single().Form["migrateTo"]);
		Assert.Same(fb, Me());
		Assert.Equal("₹54,321", Label("chipsAmt"));
		Assert.Equal("Level 3", Label("levelText"));
	}

	[Fact]
	public void ACancelledLoginOrAClosedChoiceKeepsTheGuestAndTheGuestChoiceMovesItsProgressToFacebook()
	{
		UserRecord fb = ConnectNewFacebook();
		UserRecord guest = Start();
		FB.StandIn.CancelNextLogin = true;
		Click("FaceBook_LoginButton");
		EngineHost.RunFrames(1);
		Assert.Empty(Sent("checkMigrate"));
		Assert.Null(Commands.Find("overlayToBlockTouch(Clone)"));

		Click("FaceBook_LoginButton");
		Assert.True(Until(() => Commands.Find(Choice) != null));
		Click("close");
		EngineHost.RunFrames(1);
		Assert.Null(Commands.Find(Choice));
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(LoginType.ANON, LoginManager.Instance.LoginNetwork);
		Assert.Empty(Sent("doMigrate"));

		// Asked again, the dialog comes back; the guest's account now becomes the Facebook account.
		Click("FaceBook_LoginButton");
		Assert.True(Until(() => Commands.Find(Choice) != null));
		Click("option_2");
		Click("yes_btn");
		Assert.True(Until(InFacebookLobby));
		Assert.Same(guest, Me());
		lock (Server.Lock) {
			Assert.Same(guest, Server.UsersByFacebook["100000000000001"]);
			Assert.Null(fb.FacebookId);
		}
		Assert.Contains(FB.StandIn.Events, e => e.StartsWith("app event Facebook_Connect 1"));
	}

	[Fact]
	public void TheHardGateAfterTheFirstTableLeadsToFacebook()
	{
		Harness.Begin();
		EngineHost.ClockSpeed = 3;
		lock (Server.Lock) {
			mark = Server.Received.Count;
			Server.Flags["show_ftue"] = true;
			Server.Flags["toggle_ftue_andriod"] = true;
		}
		// A new player starts at the tutorial table; back in the lobby the gate asks for Facebook.
		Scenes.Register();
		Scenes.Start();
		Assert.True(Until(Seated, 30));
		Click("back_btn");
		Click("exit_to_lobby");
		Click("yes_btn");
		Assert.True(Until(() => !string.IsNullOrEmpty(Label("hardgateBehavior(Clone)/message"))));
		Assert.Equal("Connect to Facebook And Get 2,000 Chips As Bonus!", Label("hardgateBehavior(Clone)/message"));
		Click("login_btn");
		Assert.True(Until(InFacebookLobby));
		Assert.Single(Sent("checkMigrate"));
	}

	[Fact]
	public void ATutorialHandIsCountedWhenThePlayerMovesToANewTable()
	{
		Harness.Begin();
		EngineHost.ClockSpeed = 3;
		lock (Server.Lock) {
			Server.Flags["show_ftue"] = true;
		}
		Scenes.Register();
		Scenes.Start();
		Assert.True(Until(() => Seated() && GameManager.Instance.GetGame().playerMe.IsInGame(), 30));
		Click("back_btn");
		Click("new_table");
		Assert.True(Until(() => FB.StandIn.Events.Contains("app event games_played_ftue 1 null")));
	}

	[Fact]
	public void RejectingTheHardGateDropsTheWaitingInvitationAndAFacebookPlayerIsNotAsked()
	{
		Start();
		// As the invitation dialog leaves a private invitation the guest has no access to.
		InvitationManager.Instance.Enqueue(new InviteMsg { inviterId = "100009", gid = "p1", pgame = true, gType = "instant" });
		GameManager.Instance.HasPendingInvite = InviteState.INVITE_MIGRATION_WAIT;
		PrivateGameManager.Instance.TriggerFBHardgateDialog();
		Assert.True(Until(() => !string.IsNullOrEmpty(Label("hardgateBehavior(Clone)/message"))));
		Assert.Equal("You Need To Login To Facebook To Play On A Private Table", Label("hardgateBehavior(Clone)/message"));
		Click("reject_btn");
		EngineHost.RunFrames(1);
		Assert.Null(Commands.Find("hardgateBehavior(Clone)"));
		Assert.False(InvitationManager.Instance.HasInvites());
		Assert.Equal(InviteState.INVITE_NONE, GameManager.Instance.HasPendingInvite);

		Start(true);
		PrivateGameManager.Instance.TriggerFBHardgateDialog();
		EngineHost.RunFrames(1);
		Assert.Null(Commands.Find("hardgateBehavior(Clone)"));
	}

	[Fact]
	public void TheBuddyListAndTheInviteCooldownsLoadAtSignIn()
	{
		UserRecord me = Start(true);
		lock (Server.Lock) {
			foreach (string name in new string[] { "Priya", "Arjun" }) {
				me.Friends.Add(Server.CreateUser(0, name, name, "", null).Uid);
			}
			me.FbCooldowns["tokA"] = Server.Now + 3600;
		}
		Restart();
		Assert.True(Until(() => FriendsManager.Instance.BuddyEntries.Count == 2));
		Assert.Equal(new string[] { "Priya", "Arjun" }, FriendsManager.Instance.BuddyEntries.Select(b => b.Name));
		Assert.True(Until(() => FriendsManager.Instance.IsInCooldown("tokA")));
		Assert.False(FriendsManager.Instance.IsInCooldown("tokB"));
		// The buddies are the game-friends tab of the invite dialog.
		OpenInviteDialog();
		Assert.Equal(new string[] { "Priya", "Arjun" }, Rows());
	}

	[Fact]
	public void CooldownsAnsweredAgainInTheSameRunKeepTheNewOnes()
	{
		UserRecord me = Start(true);
		lock (Server.Lock) {
			me.FbCooldowns["tokA"] = Server.Now + 3600;
		}
		Restart();
		Assert.True(Until(() => FriendsManager.Instance.IsInCooldown("tokA")));
		// Set from another device meanwhile; the player logs out and in again in this run.
		lock (Server.Lock) {
			me.FbCooldowns["tokB"] = Server.Now + 3600;
		}
		Click("Settings/Close_Button");
		Click("logo");
		Click("FB_Button");
		Assert.True(Until(InFacebookLobby));
		Assert.True(Until(() => Sent("getfbinvitescooldown").Count == 2));
		Assert.True(Until(() => FriendsManager.Instance.IsInCooldown("tokB")));
	}

	[Fact]
	public void InvitableFriendsLoadPageByPageAndTheAllFriendsTabInvitesThemInBatches()
	{
		UserRecord me = Start(true);
		Assert.True(Until(() => MFSManager.Instance.fbInviteFriendsListLoadComplete));
		Assert.Equal(7, MFSManager.Instance.invitableFriends.Count);
		OpenInviteDialog();
		Click("all_friends_btn");
		Assert.Equal(new string[] { "Neha Gupta", "Vikram Singh", "Anjali Nair", "Rahul Verma", "Sneha Iyer", "Karan Malhotra", "Pooja Reddy" }, Rows());
		Click("invite_btn");
		Assert.True(Until(() => Sent("setfbinvitescooldown").Count == 2));
		// The two batches' posts go out at once and may arrive in either order.
		Assert.Equal(new int[] { 5, 2 }, Sent("setfbinvitescooldown").Select(p => p.Form["tokens"].Split("###").Length).OrderByDescending(n => n));
		lock (Server.Lock) {
			Assert.Equal(7, me.FbCooldowns.Count);
			Assert.Contains(NameKey("PoojaReddy"), me.FbCooldowns.Keys);
		}
		Assert.Equal(0, MFSManager.Instance.GetValidInvitableFriendsCount());
	}

	[Fact]
	public void AnUntickedFriendStaysInvitableAndACancelledRequestSetsNoCooldown()
	{
		Start(true);
		Assert.True(Until(() => MFSManager.Instance.fbInviteFriendsListLoadComplete));
		OpenInviteDialog();
		Click("all_friends_btn");
		GameObject neha = EngineHost.AllObjects().First(go => go.name == "invite_friend_row(Clone)" && go.transform.Find("name").GetComponent<UILabel>().text == "Neha Gupta");
		NGUIHost.Click(neha.transform.Find("select").gameObject);
		Click("invite_btn");
		Assert.True(Until(() => Sent("setfbinvitescooldown").Count == 2));
		Assert.DoesNotContain(NameKey("NehaGupta"), Sent("setfbinvitescooldown").SelectMany(p => p.Form["tokens"].Split("###")));
		Assert.True(Until(() => Commands.Find(Invite) == null));

		// Next time the tab holds only her; a cancelled request leaves her invitable.
		Assert.True(Until(delegate {
			GameManager.Instance.ShowInviteFriendsDialog();
			return Commands.Find(Invite) != null;
		}));
		Click("all_friends_btn");
		Assert.Equal(new string[] { "Neha Gupta" }, Rows());
		FB.StandIn.CancelNextRequest = true;
		Click("invite_btn");
		EngineHost.RunFrames(1);
		Assert.Equal(2, Sent("setfbinvitescooldown").Count);
		Assert.Empty(FriendsManager.Instance.finalTokenList);
		Assert.Equal(1, MFSManager.Instance.GetValidInvitableFriendsCount());
	}

	[Fact]
	public void AppEventsAndPurchasesAreLogged()
	{
		Start();
		Assert.Contains("app event sessions_first_day 1 null", FB.StandIn.Events);
		Click("chips");
		Assert.True(Until(() => FB.StandIn.Events.Contains("app event marketplace_view 1 {\"From\":\"Lobby\"}")));
		Click("tab_1");
		GameObject pack = null;
		Assert.True(Until(() => (pack = EngineHost.AllObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == "iap_item_ui(Clone)")) != null));
		NGUIHost.Click(pack);
		Assert.True(Until(() => FB.StandIn.Events.Any(e => e.StartsWith("app event Purchase_fail 1 {\"PackageName\":"))));
		Assert.Contains(FB.StandIn.Events, e => e.StartsWith("app event Purchase_attempt 1 {\"PackageName\":"));
		Assert.DoesNotContain(FB.StandIn.Events, e => e.StartsWith("purchase "));

		UnityPurchasing.StandIn.PayNextPurchaseForTest();
		NGUIHost.Click(pack);
		Assert.True(Until(() => FB.StandIn.Events.Any(e => e.StartsWith("purchase ") && e.Contains(" INR {\"PackageName\":"))));
		Assert.Contains(FB.StandIn.Events, e => e.StartsWith("app event revenue "));
	}
}
