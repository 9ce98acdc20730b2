using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using LitJson;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

// Background jobs: server statistics, analytics, the remote log, the event bus, the local cache database,
// remote pictures, music and sounds, the level-up celebration, and pause, resume, back key and quit.
public class BackgroundTests : IDisposable
{
	/// <summary>
	/// The engine data path of the install that Begin started. Restart points a reset host back at
	/// it, so saved files such as localcache.db survive, as they would on one device.
	/// </summary>
	string data;
	/// <summary>
	/// Number of server requests received before this test began. Posts skips that many entries.
	/// </summary>
	int mark;

	public void Dispose()
	{
		// LogRemoteManager.Instance is process-wide, so its flags are cleared here before the
		// server reset to keep them from leaking into the next test.
		LogRemoteManager.Instance.LogRemote = false;
		LogRemoteManager.Instance.Inited = false;
		Server.Reset();
	}

	/// <summary>A new install (fresh process state) against the server stand-in, with these runtime flags ("name=json").</summary>
	void Begin(params string[] flags)
	{
		Harness.Begin();
		Harness.StartServer();
		data = EngineHost.DataPath;
		// Invoking the type initializer runs Globals' static constructor again, which puts its
		// static fields back to their starting values as in a new process.
		typeof(Globals).TypeInitializer.Invoke(null, null);
		// A picture cached by an earlier test would be served without a fetch, and the picture
		// tests count fetches.
		CommonBehavior.textureCache.Clear();
		// The remote log's queue starts empty, as in a new process.
		LogRemoteManager.Instance.Inited = true;
		LogRemoteManager.Instance.LogRemote = false;
		LogRemoteManager.Instance.QueueMessage("");
		LogRemoteManager.Instance.Inited = false;
		// Server state is only read or written under Server.Lock in these tests.
		lock (Server.Lock) {
			mark = Server.Received.Count;
			foreach (string f in flags) {
				// A flag is written "name=json". The text before the first '=' is the key and the
				// rest is parsed as JSON, so "stats_batched=true" stores the boolean true and
				// "ftue_flow=2" stores the number 2.
				Server.Flags[f.Substring(0, f.IndexOf('='))] = JsonNode.Parse(f.Substring(f.IndexOf('=') + 1));
			}
		}
	}

	/// <summary>From the program's start to the lobby, its buttons listening.</summary>
	void ToLobby()
	{
		StartTests.StartToLobby();
		// Reaching the lobby is not enough: the tests click only after the chips button has its
		// UIEventListener.
		Assert.True(Until(() => Commands.Find("chips").GetComponent<UIEventListener>() != null));
	}

	/// <summary>The program started again on the same device.</summary>
	void Restart()
	{
		// Resetting the host and then restoring DataPath drops all in-memory state but keeps the
		// files of the same install.
		EngineHost.Reset();
		EngineHost.DataPath = data;
		typeof(Globals).TypeInitializer.Invoke(null, null);
		ToLobby();
	}

	/// <summary>The log posts received since the test began, as the server's log tells them ("logstats mysql.count counter=…").</summary>
	List<string> Posts()
	{
		lock (Server.Lock) {
			// Only methods starting with "log" are kept. Each becomes its method name plus the
			// server's note on its form, for example "logstats mysql.count counter=flow
			// kingdom=lobby phylum=enter", so tests can match by prefix.
			return Server.Received.Skip(mark).Where(p => p.Method.StartsWith("log")).Select(p => p.Method + Server.PostNote(p.Method, p.Form)).ToList();
		}
	}

	int Count(string post)
	{
		// The match is by prefix. "logstats " with its trailing space counts plain statistics
		// posts but not "logstatsbasic" or "logstatsbatched".
		return Posts().Count(p => p.StartsWith(post));
	}

	bool Until(Func<bool> cond, float seconds = 10)
	{
		return EngineHost.RunUntil(cond, seconds);
	}

	static User Me()
	{
		return GameManager.Instance.GetUser();
	}

	UserRecord MyRecord()
	{
		lock (Server.Lock) {
			// Returns the server's live record for the uid the client holds, so edits made to it
			// under the lock change what the server answers next.
			return Server.Users[Me().uid];
		}
	}

	/// <summary>
	/// A test observer that records every event it is told of. When Fails is set it throws after
	/// recording, which shows whether the bus goes on to the other observers.
	/// </summary>
	class Ear : IReceiver
	{
		public readonly List<GameEvent> Heard = new List<GameEvent>();
		public bool Fails;

		public void OnNotify(GameEvent evnt, JsonData data)
		{
			// The event is recorded before the throw, so a failing ear still counts what it heard.
			Heard.Add(evnt);
			if (Fails) {
				throw new InvalidOperationException("ear");
			}
		}

		public void AddObservers()
		{
		}

		public void Dispose()
		{
		}
	}

	[Fact]
	public void StatisticsRecordTheInstallTheSessionAndTheDailyActiveUser()
	{
		Begin();
		ToLobby();
		// Waits for the lobby's flow post, then expects each start-up statistic exactly once: the
		// install tagged source=direct, the device association by PlatformGlobals.DeviceId, the
		// session start, the daily user and the users post.
		Assert.True(Until(() => Count("logstats mysql.count counter=flow kingdom=lobby phylum=enter") == 1));
		Assert.Equal(1, Count("logstatsbasic mysql.install source=direct"));
		Assert.Equal(1, Count("logstatsbasic mysql.associate from_id=" + PlatformGlobals.DeviceId));
		Assert.Equal(1, Count("logstats mysql.count counter=session kingdom=started"));
		Assert.Equal(1, Count("logstats mysql.dau source=direct"));
		Assert.Equal(1, Count("logstats mysql.users"));
	}

	[Fact]
	public void TheInstallIsSentOnceAndTheDailyUserAndBonusOncePerServerDay()
	{
		Begin();
		ToLobby();
		// A restart on the same server day must not repeat the install or the daily user, and with
		// no new day no daily bonus is logged.
		Restart();
		Assert.True(Until(() => Count("logstats mysql.count counter=flow kingdom=lobby phylum=enter") == 2));
		Assert.Equal(1, Count("logstatsbasic mysql.install"));
		Assert.Equal(1, Count("logstats mysql.dau"));
		Assert.Equal(0, Count("logstats mysql.economy"));

		// Moves the server clock ahead 86400 seconds, one day. The next start falls on a new
		// server day, so one more dau post and a daily bonus of 2000 are expected, but still only
		// one install.
		Server.ClockOffset = 86400;
		Restart();
		Assert.True(Until(() => Count("logstats mysql.economy kingdom=daily_bonus amount=2000") == 1));
		Assert.Equal(2, Count("logstats mysql.dau"));
		Assert.Equal(1, Count("logstatsbasic mysql.install"));
	}

	[Fact]
	public void BatchedStatisticsGoOutInFoursAndTheRestWhenBatchingStops()
	{
		Begin("stats_batched=true");
		ToLobby();
		// The lobby's enter post plus these four clicks give five statistics, and the first batch
		// holds four of them, starting with the lobby flow.
		for (int i = 0; i < 4; i++) {
			Commands.Run("click starter_pack_button");
		}
		Assert.True(Until(() => Count("logstatsbatched") == 1));
		string batch = Posts().First(p => p.StartsWith("logstatsbatched"));
		// Entries are counted by splitting on "mysql.": four entries give five pieces, hence
		// Length - 1.
		Assert.Equal(4, batch.Split(new string[] { "mysql." }, StringSplitOptions.None).Length - 1);
		Assert.StartsWith("logstatsbatched [mysql.count counter=flow kingdom=lobby phylum=enter, ", batch);
		// Plain statistics posts so far, used later to show that posts go out unbatched once the
		// flag is off.
		int regular = Count("logstats ");

		lock (Server.Lock) {
			Server.Flags["stats_batched"] = false;
			Server.FlagsVersion++;
		}
		// The clock runs a hundred times faster only while waiting for the client's own copy of
		// the flag to read false. It goes back to 1 before the next click.
		EngineHost.ClockSpeed = 100;
		Assert.True(Until(() => !(bool)RuntimeManager.Instance.GetFlag("stats_batched")));
		EngineHost.ClockSpeed = 1;
		Commands.Run("click starter_pack_button");
		// The second batch carries what was still queued and ends with the starter pack click.
		// Plain logstats posts follow it.
		Assert.True(Until(() => Count("logstatsbatched") == 2 && Count("logstats ") > regular));
		Assert.Contains("kingdom=starterpack", Posts().Last(p => p.StartsWith("logstatsbatched")));
	}

	[Fact]
	public void AnalyticsHearTheScreensShown()
	{
		Begin();
		// Hits is shared with the analytics code, so it is cleared and read under its own lock. It
		// is cleared before the lobby so only this run's screens are kept.
		lock (GoogleAnalyticsV3.Hits) {
			GoogleAnalyticsV3.Hits.Clear();
		}
		ToLobby();
		Commands.Run("click chips");
		Assert.True(Until(() => Commands.Find("market_place_back_but") != null));
		Commands.Run("click market_place_back_but");
		lock (GoogleAnalyticsV3.Hits) {
			// The first two hits must be the loading and lobby screens, and leaving the market
			// must report the lobby again as the latest hit.
			Assert.Equal(new[] { "screen Loading", "screen Lobby" }, GoogleAnalyticsV3.Hits.Take(2));
			Assert.Equal("screen Lobby", GoogleAnalyticsV3.Hits.Last());
		}
	}

	[Fact]
	public void TheRemoteLogUploadsLoggedLinesInFivesWhileItsFlagIsOn()
	{
		Begin("log_remote=true");
		ToLobby();
		// Two uploads, not just one, show that uploading repeats while the flag stays on. The wait
		// is lengthened to 15 seconds.
		Assert.True(Until(() => Count("logremote") >= 2, 15));
		List<string> lines = new List<string>();
		lock (Server.Lock) {
			foreach (Post p in Server.Received.Skip(mark).Where(p => p.Method == "logremote")) {
				Assert.Equal(Me().uid, p.Form["uid"]);
				string[] batch = JsonMapper.ToObject<string[]>(p.Form["msg"]);
				Assert.Equal(5, batch.Length);
				lines.AddRange(batch);
			}
		}
		Assert.Contains("application started", lines);
	}

	[Fact]
	public void WithTheRemoteLogOffNothingIsUploaded()
	{
		Begin();
		ToLobby();
		// A few frames give any upload a chance to go out before the count is taken.
		EngineHost.RunFrames(4);
		Assert.Equal(0, Count("logremote"));
	}

	[Fact]
	public void FreshRuntimeFlagsReachTheEventBusObservers()
	{
		Begin();
		ToLobby();
		Ear ear = new Ear();
		NotificationManager.Instance.AddObserver(GameEvent.MRT_UPDATE, ear);
		EngineHost.ClockSpeed = 100;
		// MRT_UPDATE is expected once fresh runtime flags arrive, and the faster clock brings that
		// refresh within the wait.
		Assert.True(Until(() => ear.Heard.Contains(GameEvent.MRT_UPDATE)));
	}

	[Fact]
	public void ObserversAreToldOnTheNextFrameAndOneFailingDoesNotStopTheOthers()
	{
		Begin();
		ToLobby();
		Ear failing = new Ear { Fails = true }, other = new Ear();
		NotificationManager.Instance.AddObserver(GameEvent.GAME_UPDATE, failing);
		NotificationManager.Instance.AddObserver(GameEvent.GAME_UPDATE, other);
		// other is registered twice but is expected to hear each notify only once.
		NotificationManager.Instance.AddObserver(GameEvent.GAME_UPDATE, other);
		NotificationManager.Instance.Notify(GameEvent.GAME_UPDATE);
		// Notify only queues the event: nothing reaches an observer until the next frame runs.
		Assert.Empty(other.Heard);
		EngineHost.Frame();
		Assert.Single(failing.Heard);
		// failing threw while being told, yet other still heard, so one failure does not stop
		// delivery to the rest.
		Assert.Single(other.Heard);
		NotificationManager.Instance.RemoveObserver(GameEvent.GAME_UPDATE, failing);
		// A single RemoveObserver takes out other completely, even though it was added twice.
		NotificationManager.Instance.RemoveObserver(GameEvent.GAME_UPDATE, other);
		NotificationManager.Instance.Notify(GameEvent.GAME_UPDATE);
		EngineHost.Frame();
		// The second notify reached no one, so other still holds only its first event.
		Assert.Single(other.Heard);
	}

	[Fact]
	public void TheLocalCacheDatabaseIsCreatedAtStartAndOpensAgain()
	{
		Begin();
		ToLobby();
		Restart();
		// Restart has opened the database a second time. The stored CREATE statement is compared
		// character for character, so any change to the table's schema fails this test.
		string file = Path.Combine(data, "localcache.db");
		Assert.True(File.Exists(file));
		// Pooling=False makes the connection release the file when the using block ends, instead
		// of staying open in a pool.
		using (SqliteConnection c = new SqliteConnection("Data Source=" + file + ";Pooling=False")) {
			c.Open();
			SqliteCommand q = c.CreateCommand();
			q.CommandText = "SELECT sql FROM sqlite_master WHERE name = 'TblNonInvitableFriends'";
			Assert.Equal("CREATE TABLE TblNonInvitableFriends (uid TEXT UNIQUE,timestamp bigint)", q.ExecuteScalar());
		}
	}

	[Fact]
	public void PicturesAreFetchedOnceThenServedFromTheCache()
	{
		Begin();
		ToLobby();
		string url = Me().pic;
		UITexture avatar = Commands.Find("pic").GetComponent<UITexture>();
		Assert.True(Until(() => avatar.mainTexture != null));
		// A width of 1 shows the server's picture was decoded into the avatar.
		Assert.Equal(1, avatar.mainTexture.width);
		Commands.Run("click profile");
		Assert.True(Until(() => Commands.Find("profileContainer/pic") != null));
		UIRemoteImage profilePic = Commands.Find("profileContainer/pic").GetComponent<UIRemoteImage>();
		Assert.True(Until(() => profilePic.mTexture.mainTexture != null));
		// The profile's picture is the very object cached under the user's picture address, and
		// the server saw only one GET for that path, so the second view was served from the cache.
		Assert.Same(CommonBehavior.textureCache[url], profilePic.mTexture.mainTexture);
		lock (Server.Lock) {
			Assert.Equal(1, Server.Gets.Count(g => url.EndsWith("/" + g)));
		}
	}

	[Fact]
	public void AMissingPictureIsTriedFourTimesAndABitsAddressAsksForBots()
	{
		Begin();
		ToLobby();
		lock (Server.Lock) {
			// The user's picture on the server now ends in "nopic/rabbits". After the restart the
			// client is expected to ask four times for "nopic/rabbots", never for the stored
			// address, and to end with no avatar texture.
			MyRecord().Pic = Server.BaseUrl + "nopic/rabbits";
		}
		Restart();
		EngineHost.RunFrames(2);
		lock (Server.Lock) {
			Assert.Equal(4, Server.Gets.Count(g => g == "nopic/rabbots"));
			Assert.DoesNotContain("nopic/rabbits", Server.Gets);
		}
		Assert.Null(Commands.Find("pic").GetComponent<UITexture>().mainTexture);
	}

	[Fact]
	public void LobbyMusicAndSoundsFollowTheSettingsSwitches()
	{
		Begin();
		ToLobby();
		AudioSource music = SoundManager.Instance.musicSrc;
		Assert.Equal("MusicLobby", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.NotNull(SoundManager.Instance.PlaySound("sfx/LevelUp"));

		Commands.Run("click Settings/Close_Button");
		EngineHost.RunFrames(1);
		Commands.Run("click music_button");
		Commands.Run("click sound_button");
		Assert.False(music.isPlaying);
		// With sound switched off, PlaySound gives null instead of a source.
		Assert.Null(SoundManager.Instance.PlaySound("sfx/LevelUp"));
		// Both switches stay off after a restart, so they are kept across launches. Turning music
		// back on plays it at once.
		Restart();
		Assert.False(SoundManager.Instance.musicSrc.isPlaying);
		Assert.Null(SoundManager.Instance.PlaySound("sfx/LevelUp"));

		Commands.Run("click Settings/Close_Button");
		EngineHost.RunFrames(1);
		Commands.Run("click music_button");
		Assert.True(SoundManager.Instance.musicSrc.isPlaying);
	}

	[Fact]
	public void ALevelRaisedOnTheServerIsCelebratedAtTheNextLobbyUserUpdate()
	{
		Begin("enable_lottery=true", "enable_lottery_icon=true");
		Facebook.Unity.FB.LogInWithReadPermissions();
		ToLobby();
		// The lottery home panel must be up with its claim button enabled before the server record
		// is changed, because clicking claim_ticket is what brings the next user update here.
		Assert.True(Until(() => PlayerPrefs.HasKey("LotteryWeekData") && Commands.Find("HomePanel") != null
			&& Commands.Find("HomePanel").GetComponent<UICustomView>().IsPanelActive && Commands.Find("claim_ticket").GetComponent<UIButton>().isEnabled));
		lock (Server.Lock) {
			// Ten hands played: the server's level rule (one level per ten hands).
			MyRecord().HandsPlayed = 10;
			MyRecord().Level = 2;
		}
		Commands.Run("click claim_ticket");
		Assert.True(Until(() => StartTests.Label("BottomBanner/bottomBanner(Clone)/msg") == "Congratulations, you just reached level 2!"));
		Assert.NotNull(Commands.Find("levelUpFX(Clone)"));
		Assert.True(Until(() => StartTests.Label("levelText") == "Level 2", 3));
		// The level-up flag is cleared once the celebration has been shown, and a level statistic
		// is logged.
		Assert.False(GameManager.Instance.PlayerLevelledUp);
		Assert.True(Count("logstats mysql.count counter=game_stats kingdom=level") > 0);
	}

	[Fact]
	public void PauseAndResumeInTheLobbyKeepTheSessionAndTheBackKeyClosesPopupsThenQuits()
	{
		Begin();
		ToLobby();
		// RATEUS_DONE is set first. Pausing must then mark the background success preference, and
		// resuming must mark the foreground one.
		Util.SetPreferenceAsBool(GameManager.Instance.RATEUS_DONE, true);
		Commands.Run("pause");
		Assert.True(Globals.AppBackground);
		Assert.True(Util.GetPreferenceAsBool(GameManager.Instance.RATEUS_BG_SUCCESS));
		Commands.Run("resume");
		Assert.False(Globals.AppBackground);
		Assert.True(Util.GetPreferenceAsBool(GameManager.Instance.RATEUS_FG_SUCCESS));
		EngineHost.RunFrames(1);
		// Pausing and resuming neither start a new session nor end the current one: there is still
		// one start and no end.
		Assert.Equal(1, Count("logstats mysql.count counter=session kingdom=started"));
		Assert.Equal(0, Count("logstats mysql.count counter=session kingdom=ended"));

		Commands.Run("click chips");
		Assert.True(Until(() => Commands.Find("market_place_back_but") != null));
		// back returns true when it closed the open market, and false when nothing was left to
		// close, which is the case where the app quits.
		Assert.True(Commands.Run("back"));
		Assert.True(Until(() => Commands.Find("market_place_back_but") == null));
		Assert.False(Commands.Run("back"));
		EngineHost.ApplicationQuit();
		// Only quitting sends the session-ended post.
		Assert.True(Until(() => Count("logstats mysql.count counter=session kingdom=ended") == 1));
	}

	[Fact]
	public void OnTheLoginScenePauseAndResumeSendNothingAndTheBackKeyQuits()
	{
		Begin("ftue_flow=2");
		// The scenes are started directly instead of through ToLobby, and with ftue_flow set to 2
		// the start is expected to stop at the login scene.
		Scenes.Register();
		Scenes.Start();
		Assert.True(Until(() => Commands.Find("Guest_Button") != null));
		Commands.Run("pause");
		Assert.True(Globals.AppBackground);
		Commands.Run("resume");
		Assert.False(Globals.AppBackground);
		Assert.False(Commands.Run("back"));
		EngineHost.ApplicationQuit();
		EngineHost.RunFrames(1);
		Assert.Equal(1, Count("logstatsbasic mysql.install"));
		// On the login scene the install is the only log post. Pause, resume and quit send no
		// plain statistics.
		Assert.Equal(0, Count("logstats "));
	}
}
