/*
 * Checks the login scene from program start: the first-launch routing, guest and Facebook sign-in,
 * sign-in errors and the name dialog. StartToLogin makes a new install, sets the server's
 * ftue_flow answer and starts the scenes until the Facebook button exists; tests then click and
 * check the connect posts, toasters and the server's user maps. Begin resets the server before
 * taking mark, so Sent sees only this test's posts, and with facebook it logs the Facebook SDK in
 * first so the start finds a session. Dispose restores network reachability and ftue_flow 1, which
 * are shared between tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The login scene: first-launch routing, guest and Facebook sign-in, sign-in errors, no network, and the
// name and avatar dialog.
public class LoginTests : System.IDisposable
{
	/// <summary>
	/// Object path of the name and avatar dialog instance; children are addressed as Dialog +
	/// "/name" or "/error".
	/// </summary>
	const string Dialog = "anonCreateDialog(Clone)";
	/// <summary>
	/// Count of server posts when Begin ran; Sent skips them.
	/// </summary>
	int mark;

	public void Dispose()
	{
		EngineHost.NetworkReachable = true;
		lock (Server.Lock) {
			// Puts back the value tests without a flow argument rely on.
			Server.Flags["ftue_flow"] = 1;
		}
	}

	/// <summary>A new install whose getspecificflag answers ftue_flow = flow, run to the login scene.</summary>
	void StartToLogin(int flow)
	{
		Begin();
		lock (Server.Lock) {
			Server.Flags["ftue_flow"] = flow;
		}
		Scenes.Register();
		Scenes.Start();
		AtLogin(20);
	}

	/// <summary>Runs until the login scene is up and its first frame (Start) has run.</summary>
	static void AtLogin(float seconds)
	{
		Assert.True(EngineHost.RunUntil(() => Scene() == "login" && Commands.Find("FB_Button") != null, seconds));
		EngineHost.Frame();
	}

	/// <summary>A new program start (with facebook: holding a Facebook session).</summary>
	void Begin(bool facebook = false)
	{
		Harness.Begin();
		Harness.StartServer();
		lock (Server.Lock) {
			// Reset happens before mark is read, so mark counts whatever the reset leaves.
			Server.Reset();
			mark = Server.Received.Count;
		}
		if (facebook) {
			// Logs in before the program starts, so startup already holds a Facebook session.
			FB.LogInWithReadPermissions();
		}
	}

	List<Post> Sent(string method)
	{
		lock (Server.Lock) {
			return Server.Received.Skip(mark).Where(p => p.Method == method).ToList();
		}
	}

	static string Scene()
	{
		return SceneManager.GetActiveScene().name;
	}

	static bool InLobby()
	{
		// The lobby counts as entered once the balance label has text.
		return !string.IsNullOrEmpty(StartTests.Label("chipsAmt"));
	}

	static string Toaster()
	{
		return StartTests.Label("toaster(Clone)/content");
	}

	static UserRecord Me()
	{
		lock (Server.Lock) {
			return Server.Users[GameManager.Instance.GetUser().uid];
		}
	}

	/// <summary>The name and avatar dialog, opened from the own profile's edit control (a Facebook player's).</summary>
	static void OpenDialog()
	{
		Assert.True(EngineHost.RunUntil(() => Commands.Find("profile").GetComponent<UIEventListener>() != null, 5));
		Commands.Run("click profile");
		Assert.True(EngineHost.RunUntil(() => Commands.Find("edit_profile") != null, 5));
		Commands.Run("click edit_profile");
		Assert.True(EngineHost.RunUntil(() => Commands.Find(Dialog + "/name") != null, 5));
	}

	[Fact]
	public void FlowTwoOpensTheLoginSceneWhereTheGuestButtonSignsIn()
	{
		StartToLogin(2);
		Assert.Empty(Sent("connect"));
		Commands.Run("click Guest_Button");
		Assert.Equal("Entering Game...", StartTests.Label("LoadingStatus/message"));
		Assert.True(EngineHost.RunUntil(InLobby, 30));
		Post connect = Sent("connect").Single();
		Assert.Equal("0", connect.Form["nid"]);
		Assert.Equal("1", connect.Form["create"]);
		lock (Server.Lock) {
			// A guest sign-in stores the new player under this device's id on the server.
			Assert.Same(Me(), Server.UsersByDevice[PlatformGlobals.DeviceId]);
		}
	}

	[Fact]
	public void FacebookSignInCreatesAnUnknownPlayerFromTheProfileAndIsRememberedOnTheNextStart()
	{
		StartToLogin(3);
		string data = EngineHost.DataPath;
		Commands.Run("click FB_Button");
		Assert.Equal("Connecting to Facebook...", StartTests.Label("LoadingStatus/message"));
		Assert.True(EngineHost.RunUntil(InLobby, 30));
		List<Post> connects = Sent("connect");
		// An unknown Facebook player takes two connects: the first has no create field, the second
		// has create=1 and the profile's first name; the server keeps the profile's last name too.
		Assert.Equal(2, connects.Count);
		Assert.Equal("1", connects[0].Form["nid"]);
		Assert.False(connects[0].Form.ContainsKey("create"));
		Assert.Equal("1", connects[1].Form["create"]);
		Assert.Equal("Ravi", connects[1].Form["first_name"]);
		Assert.Equal("Ravi", GameManager.Instance.GetUser().name);
		Assert.Equal(LoginType.FB, LoginManager.Instance.LoginNetwork);
		UserRecord ravi = Me();
		lock (Server.Lock) {
			Assert.Same(ravi, Server.UsersByFacebook[connects[0].Form["snuid"]]);
			Assert.Equal("Kumar", ravi.LastName);
		}

		// The next start finds the saved session: straight back in with Facebook, the same player.
		EngineHost.Reset();
		EngineHost.DataPath = data;
		StartTests.StartToLobby();
		connects = Sent("connect");
		Assert.Equal(3, connects.Count);
		Assert.Equal("1", connects[2].Form["nid"]);
		Assert.False(connects[2].Form.ContainsKey("create"));
		Assert.Same(ravi, Me());
	}

	[Fact]
	public void ACancelledFacebookLoginStaysOnTheLoginSceneWithItsToaster()
	{
		StartToLogin(2);
		// The next Facebook login is refused, so no connect is sent and the guest option stays.
		FB.StandIn.CancelNextLogin = true;
		Commands.Run("click FB_Button");
		Assert.True(EngineHost.RunUntil(() => Toaster() == "Login not successfull", 10));
		Assert.Equal("login", Scene());
		Assert.False(FB.IsLoggedIn);
		Assert.Empty(Sent("connect"));
		Assert.NotNull(Commands.Find("Guest_Button"));
	}

	[Fact]
	public void AFailedConnectLandsOnTheLoginSceneWithTheErrorAndTheGuestButtonThenSignsIn()
	{
		Begin();
		// With the first-launch flow marked done and the server stopped, the start's connect fails
		// and the login scene shows the toaster.
		Util.SetPreferenceAsBool("ftueFlowDone", true);
		Server.Stop();
		try {
			Scenes.Register();
			Scenes.Start();
			AtLogin(20);
			Assert.Equal("No Internet Connectivity!", Toaster());
		} finally {
			// Restarts the server even if an assert above failed, so the rest of this test and
			// later tests have it.
			Server.Start();
		}
		mark = 0;
		Commands.Run("click Guest_Button");
		Assert.True(EngineHost.RunUntil(InLobby, 30));
		// A later guest sign-in that succeeds leaves no stored login error.
		Assert.Equal(string.Empty, GameManager.Instance.LoginError);
	}

	[Fact]
	public void WithoutNetworkTheLoginSceneShowsNoInternetConnectivity()
	{
		EngineHost.NetworkReachable = false;
		StartToLogin(2);
		// Speeds up the engine clock so the reachability toaster shows within the wait.
		EngineHost.ClockSpeed = 10;
		Assert.True(EngineHost.RunUntil(() => Toaster() == "No Internet Connectivity!", 10));
		Assert.Equal(string.Empty, GameManager.Instance.LoginError);
		Assert.False(Globals.Connected);
	}

	[Fact]
	public void AFormerFacebookPlayerWithoutASessionGetsTheLoginSceneWithoutTheGuestOption()
	{
		Begin();
		Util.SetPreferenceAsBool("ftueFlowDone", true);
		// A remembered Facebook sign-in with no session hides the guest button and sends no
		// connect.
		Util.SetPreferenceAsBool("fbSignedIn", true);
		Scenes.Register();
		Scenes.Start();
		AtLogin(20);
		Assert.Null(Commands.Find("Guest_Button"));
		Assert.Empty(Sent("connect"));
	}

	[Fact]
	public void TheNameDialogSavesTheChosenNameAndAvatarAndTheProfileShowsIt()
	{
		Begin(true);
		StartTests.StartToLobby();
		OpenDialog();
		// The name field starts as first and last name joined by a space.
		Assert.Equal(GameManager.Instance.GetUser().name + " " + GameManager.Instance.GetUser().lastName, StartTests.Label(Dialog + "/name"));
		Commands.Run("click anushka");
		Commands.Run("type " + Dialog + "/name Raj");
		// A three-letter name shows the length error and sends no profile update.
		Assert.Equal("Name should contain atleast 5 characters", StartTests.Label(Dialog + "/error"));
		Assert.Empty(Sent("updateuserprofile"));
		Commands.Run("type " + Dialog + "/name Rajni Kant");
		// A valid name closes the dialog; the server then holds the name, the chosen avatar's
		// gender and that avatar's picture URL from Globals.picURL.
		Assert.True(EngineHost.RunUntil(() => Commands.Find(Dialog) == null, 10));
		UserRecord me = Me();
		Assert.Equal("Rajni Kant", me.Name);
		Assert.Equal("female", me.Gender);
		Assert.Equal(Globals.picURL["anushka"], me.Pic);
		Assert.Equal("Rajni Kant", GameManager.Instance.GetUser().name);
		Commands.Run("click profile");
		Assert.True(EngineHost.RunUntil(() => StartTests.Label("player_stats_ui(Clone)/userName") == "Rajni Kant", 5));
	}

	/// <summary>
	/// Random whose ranged Next always returns maxValue - 1, so any random pick from a list takes
	/// its last entry; Next(0, 5) returns 4.
	/// </summary>
	class TopPick : System.Random
	{
		public override int Next(int minValue, int maxValue)
		{
			return maxValue - 1;
		}
	}

	[Fact]
	public void DefaultNamesFollowTheAvatarsGenderReachTheLastNameAndPassTheLengthCheck()
	{
		Begin(true);
		StartTests.StartToLobby();
		OpenDialog();
		// Swaps UnityEngine.Random's private static generator for TopPick; the finally block puts
		// the original back so later code gets normal randomness.
		FieldInfo rng = typeof(UnityEngine.Random).GetField("rng", BindingFlags.NonPublic | BindingFlags.Static);
		object real = rng.GetValue(null);
		rng.SetValue(null, new TopPick());
		try {
			Commands.Run("type " + Dialog + "/name Name");
			Assert.Equal("Name should contain atleast 5 characters", StartTests.Label(Dialog + "/error"));
			Commands.Run("click virat");
			// Each avatar click fills in a default name for that avatar's gender, with TopPick
			// always the last in its list.
			Assert.Equal("Dancer", StartTests.Label(Dialog + "/name"));
			Commands.Run("click anushka");
			Assert.Equal("Adorable", StartTests.Label(Dialog + "/name"));
			Commands.Run("click salman");
			// Only the last of two clicks decides the name.
			Commands.Run("click obama");
			Assert.Equal("Dawood", StartTests.Label(Dialog + "/name"));
		} finally {
			rng.SetValue(null, real);
		}
		Commands.Run("type " + Dialog + "/name Raj Kumar");
		// Raj Kumar fails because its first word has fewer than 4 characters, although the whole
		// name is longer.
		Assert.Equal("First name should contain atleast 4 characters", StartTests.Label(Dialog + "/error"));
		Commands.Run("type " + Dialog + "/name Diva");
		Assert.True(EngineHost.RunUntil(() => Commands.Find(Dialog) == null, 10));
		Assert.Equal("Diva", Me().Name);
	}
}
