using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using System.Linq;
using Facebook.Unity;
using LitJson;

/// <summary>
/// Sends player activity to the game server, either one report per call or grouped into batches,
/// and sends retention and other events to Facebook app events.
/// </summary>
public class StatsManager : MonoBehaviour, IDisposable, IReceiver
{
	/// <summary>
	/// A batch goes out once more than this many messages are queued, so each batch holds batchCnt
	/// + 1 = 4 messages.
	/// </summary>
	const int batchCnt = 3;
	private static StatsManager instance;

	public static Action OnStartSession;
	public static Action OnEndSession;

	private int snId;
	private int gameId;
	private int clientId;

	private string userId = string.Empty;
	private string deviceName;
	private string deviceId;
	private string cityName;
	private string stateName;
	private string countryName;
	private static string installReferrer = string.Empty;

	public static string inviteReferralSource = "push_notif";
	public static string inviteAffiliate = string.Empty;
	public static string inviteCreative = string.Empty;
	public static string inviteGType = "cgp";
	public static string inviteDate = string.Empty;

	public static string referralSource = "direct";
	public static string affiliate = string.Empty;
	public static string creative = string.Empty;
	public static string sent_date = string.Empty;

	public static bool IsPushNotifTrig = false;
	public static bool IsInviteNotifTrig = false;
	public static bool messageSent = true;

	private static bool sessionExists;

	public static int sampleRate = 10;
	private static int mSessionCounter = 0;

	private Queue<StatsMessage> statsQueue = new Queue<StatsMessage>();
	private object queueLock = new object();

	// using for session length
	private static DateTime pauseSessionStart = DateTime.MinValue;
	private static DateTime pauseSessionEnd = DateTime.MinValue;

	/// <summary>
	/// SendEvent indexes this map directly, so an Events value without an entry throws
	/// KeyNotFoundException.
	/// </summary>
	private static Dictionary<Events, string> fbEventMap = new Dictionary<Events, string>() { 
		{Events.INSTALL, "Install_" } ,
		{Events.DAY1, "DAY1"} ,
		{Events.DAY2, "DAY2"} ,
		{Events.DAY7, "DAY7"} ,
		{Events.RATE, AppEventName.Rated},
		{Events.LEVELUP, AppEventName.AchievedLevel},
		{Events.CHECKOUT, AppEventName.InitiatedCheckout},
		{Events.PURCHASED, "fb_mobile_purchase"},
		{Events.FTUE_DONE, "fb_mobile_tutorial_completion"},
		{Events.FTUE_GAMES, "games_played_ftue"},
		{Events.FRESHER_DAY1_GAMES, "games_played_first_day"},
		{Events.FRESHER_DAY1_SESSION, "sessions_first_day"},
		{Events.FRESHER_GAMES_1_SESSION, "games_played_first_session"},
		{Events.PURCHASE_ATTEMPT, "Purchase_attempt"},
		{Events.PURCHASE_FAIL, "Purchase_fail"},
		{Events.REVENUE, "revenue"},
		{Events.MARKETPLACE_VIEW, "marketplace_view"},
		{Events.FACEBOOK_CONNECT, "Facebook_Connect"}
	};

	void Awake()
	{
		DontDestroyOnLoad(this);
		sessionExists = false;
		gameId = 1;
		deviceId = PlatformGlobals.DeviceId;
	}

	void OnEnable()
	{
		HandleNativeKeys.OnApplicationResumed += IncreaseSessionCounter;
	}

	void OnDisable()
	{
		HandleNativeKeys.OnApplicationResumed -= IncreaseSessionCounter;
	}

	/// <summary>
	/// Runs on every application resume, so the counter counts resumes since launch, not sessions
	/// logged to the server.
	/// </summary>
	private void IncreaseSessionCounter()
	{
		mSessionCounter++;
	}

	public static int GetSessionCounter()
	{
		return StatsManager.mSessionCounter;
	}

	// Use this for initialization
	void Start()
	{
		AddObservers();
	}

	// main session tracking
	public void pauseSession(bool paused)
	{
		if (paused)
		{
			pauseSessionStart = System.DateTime.Now;
		}
		else
		{
			if (DateTime.MinValue != pauseSessionStart)
			{
				pauseSessionEnd = System.DateTime.Now;
			}
		}
	}

	/// <summary>
	/// Reports "session started" and DAU only when no session is open, and raises OnStartSession on
	/// every call either way.
	/// </summary>
	public void StartSession()
	{
		Util.Log("-------------------------------(pauseSessionEnd - pauseSessionStart).TotalMinutes > 1 : " + (pauseSessionEnd - pauseSessionStart).TotalMinutes);
		// A pause longer than one minute closes the old session first. For example, paused at
		// 10:00:00 and resumed at 10:01:30 gives 1.5 minutes, so a new session is counted. While
		// either stamp is still MinValue the difference is zero or negative, so nothing is closed.
		if ((pauseSessionEnd - pauseSessionStart).TotalMinutes > 1)
			EndSession();
		Util.Log("------------------------------- if (!sessionExists) : " + sessionExists);
		// If there is no session exists now. Session should be saved only on SN login.
		if (!sessionExists)
		{						
			// Without a logged-in user nothing is sent, sessionExists stays false and the pause
			// stamps are not reset, so a later call can still start the session.
			if (null == GameManager.Instance.GetUser())
			{
				Util.Log("------------------------------- null == GameManager.Instance.GetUser() ");
				return;
			}

			//Log count as a new session started
			string networkCarrier = string.Empty;
			NetworkReachability connectionType = Application.internetReachability;
			if (connectionType == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				networkCarrier = "Carrier";
			}
			else if (connectionType == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				networkCarrier = "WiFi";
			}
			Instance.LogCountStats("session", "started", string.Empty, string.Empty, string.Empty, string.Empty, 37);
			Instance.LogDauStats("direct", "", "", networkCarrier, "1.26");
			sessionExists = true;
			Util.Log("-------------------------------------------------------------------------------------------Start Session----------------------------");
			Util.Log("--------------------------------------------------------------------------StatsManager.IsUserInDay(0) : " + StatsManager.IsUserInDay(0));

			if (OnStartSession != null)
				OnStartSession();
		}
		else {
			Util.Log("-------------------------------------------------------------------------------------------Start Session----------------------------");
			Util.Log("--------------------------------------------------------------------------StatsManager.IsUserInDay(0) : " + StatsManager.IsUserInDay(0));
			if (OnStartSession != null)
				OnStartSession();
		}
		// Clearing the stamps after every start stops the same pause from ending a session twice.
		pauseSessionEnd = DateTime.MinValue;
		pauseSessionStart = DateTime.MinValue;
	}

	/// <summary>
	/// OnEndSession is raised even when the session is not closed below.
	/// </summary>
	public void EndSession()
	{
		Util.Log("-------------------------------------------------------------------------------------------End Session----------------------------");
		if(OnEndSession != null)
			OnEndSession();

		// A pause has begun and the app has not resumed yet. The session stays open so that
		// StartSession can decide from the pause length.
		if (DateTime.MinValue != pauseSessionStart && DateTime.MinValue == pauseSessionEnd)
			return;

		if (sessionExists) {
			Instance.LogCountStats("session", "ended", string.Empty, string.Empty, string.Empty, string.Empty, 37);
		    sessionExists = false;
		}
	}

	public static void SetDauSource(string src, string crtv, string aff, string date)
	{
		referralSource = src;
		creative = crtv;
		affiliate = aff;
		sent_date = date;
	}

	public void LogPushInvites()
	{
		if (IsInviteNotifTrig)
		{
			IsInviteNotifTrig = false;
			LogDauStats(inviteReferralSource, inviteAffiliate, inviteCreative, inviteGType);
			LogMessageStats(inviteReferralSource, inviteAffiliate, inviteCreative, "open", inviteGType, inviteDate);
		}
	}

	public static void SetInviteSource(string src, string aff, string crtv, string gtype, string date)
	{
		inviteReferralSource = src;
		inviteCreative = crtv;
		inviteAffiliate = "invite";
		inviteDate = date;
		inviteGType = gtype;
		IsInviteNotifTrig = true;
	}

	public void LogPushDau()
	{
		if (IsPushNotifTrig)
		{
			IsPushNotifTrig = false;
			LogDauStats(referralSource, affiliate, creative);
			if (!messageSent)
			{
				LogMessageStats(referralSource, affiliate, creative, "open", "", sent_date);
				messageSent = true;
			}
			referralSource = "direct";
			affiliate = "";
			creative = "";
		}
	}

	/// <summary>
	/// Reads the user id and login network once. The Log*Stats methods that use the cached userId
	/// or snId need this to have run first.
	/// </summary>
	public void InitStats()
    {	
		userId = GameManager.Instance.GetUser().uid;
		snId = (int)LoginManager.Instance.LoginNetwork;
		deviceName = SystemInfo.deviceModel;

		string deviceType = SystemInfo.deviceType.ToString();
		Util.Log("Device Type - " + deviceType);

		clientId = PlatformGlobals.ClientId;
		cityName = string.Empty;
		stateName = string.Empty;
		countryName = string.Empty;
			
		// Ending before starting ensures any session left open is closed and a fresh "session
		// started" is logged for this user.
		EndSession ();
		StartSession ();

		SendRetentionEvents ();
    }

	public void SendRetentionEvents()
	{
		User logedInUser = GameManager.Instance.GetUser();
		// installDate, now and span are not used here. IsUserInDay works out the same values
		// itself.
		DateTime installDate = Util.UnixTimeStampToDateTime (logedInUser.createdTime);
		DateTime now = Util.UnixTimeStampToDateTime (GameManager.Instance.GetServerTime ());
		TimeSpan span = now.Subtract (installDate);

		// This check also stamps today as sent whenever it returns false. A day with no DAY1/2/7
		// match is therefore still marked, and at most one retention check runs per day.
		if (IsRetentionSentForDay())
			return;
		
		// Only one event can fire per call, and the day values are exclusive. A user at span.Days
		// == 3 sends nothing.
		if(IsUserInDay(1))
		{
			SendEvent(Events.DAY1);
		}
        else if (IsUserInDay(2))
        {
			SendEvent(Events.DAY2);
        }
        else if (IsUserInDay(7))
        {
			SendEvent (Events.DAY7);
		}
	}

	/// <summary>
	/// span.Days counts whole days and drops the remainder. For example, 36 hours after install
	/// gives 1, and 23 hours gives 0. It uses server time, not the device clock.
	/// </summary>
	public static bool IsUserInDay(int day)
	{
		User logedInUser = GameManager.Instance.GetUser();
		DateTime installDate = Util.UnixTimeStampToDateTime(logedInUser.createdTime);
		DateTime now = Util.UnixTimeStampToDateTime(GameManager.Instance.GetServerTime());
		TimeSpan span = now.Subtract(installDate);

		if(span.Days == day)
		{
			Util.Log("IsUserInDay : " + true);
			Util.Log("User Is In Day : " + span.Days);
			return true;
		}
		else
		{
			Util.Log("IsUserInDay : " + false);
			Util.Log("User Is In Day : " + span.Days);
			return false;
		}
	}

	/// <summary>
	/// valueToSum and fbparams are passed straight to FB.LogAppEvent. Events missing from
	/// fbEventMap throw before anything is sent.
	/// </summary>
	public static void SendEvent(Events eventType, float valueToSum = 0, Dictionary<string, object> fbparams = null)
	{				
        string eventName = fbEventMap[eventType];

		FB.LogAppEvent(eventName, valueToSum, fbparams);
		Util.Log("<color=yellow> ================================ Tracked Event : "+eventType+" Event Name : "+eventName+" Value To Sum : "+valueToSum+"   ===================================</color>");
	}

	public static void SendLastLoginEvent(string date)
	{
		Dictionary<string, object> fbparams = new Dictionary<string, object>() { { "date", date } };
		FBWrapper.Instance.LogEvent("lastlogin", 0, fbparams);
	}

    /// <summary>
	/// Returns the singleton Instance of this class. If an instance of this type is not
	/// present it tries to find an instance if it is present in project.
    /// If it fails to find then it creates a new gameobject and attaches this script
    /// as a component
	/// </summary>
	public static StatsManager Instance
	{
		get {
			if(instance == null) {
                StatsManager instanceInScene = (StatsManager) FindObjectOfType(typeof(StatsManager));
                if(instanceInScene != null){
                    instance = instanceInScene;
                } else {
                    Util.LogError("Stats Manager is not attached to a gameobject");
                    instanceInScene = new StatsManager();
					instance = instanceInScene;
                }
			}
			return instance;
		}
	}

	public void LogUserStats(long iapPurchase = 0)
	{
		UserStats userStats = new UserStats();

		if (null == GameManager.Instance.GetUser())
			return;

		userStats.user_id = userId;
		userStats.sn_id = snId;
		userStats.sn_uid = GameManager.Instance.GetUser().snuid;
		userStats.iap_purchase = iapPurchase;

		userStats.device = deviceName;

		userStats.client_id = PlatformGlobals.ClientId;
		userStats.city = cityName;
		userStats.state = stateName;
		userStats.country = countryName;

		string userStatObj = LitJson.JsonMapper.ToJson(userStats);

		DoStatsPostCall(userStatObj, "mysql.users");
	}

    public void LogCountStats(string counter, string kingdom = "", string phylum = "", string className = "", string family = "", string genus = "", double value = 0, double value2 = 0, double value3 = 0, double value4 = 0)
	{
		bool isVariationTcg = false;
		CountStats countStats = new CountStats();

		//For JTP
		if (GameManager.Instance.isJumpTeenPatti())
		{
			if ("nolimits" == kingdom)
				kingdom = "jump";
			if ("game_nolimits" == kingdom)
				kingdom = "game_jump";
			if ("game_nolimits" == phylum)
				phylum = "game_jump";
		}
		
		if (null == GameManager.Instance.GetUser())
			return;

		countStats.user_id = userId;
		countStats.game_id = gameId;
		countStats.client_id = PlatformGlobals.ClientId;
		countStats.sn_id = (int)LoginManager.Instance.LoginNetwork;
		countStats.counter = counter;

		// Any kingdom starting with "game_" is reported as "variation". For game actions, phylum
		// is replaced with the current variation game type.
		if(kingdom.StartsWith("game_"))
		{
			isVariationTcg = true;
			kingdom = "variation";
			if(counter == "game_action")
				phylum = GameManager.Instance.GetVariationGameType();
		}
		if(kingdom == "game")
		{
			isVariationTcg = true;
			kingdom = "cgp";
		}
		if(counter == "event" && phylum.StartsWith("game_"))
		{
			isVariationTcg = true;
			phylum = "variation";
		}

		countStats.kingdom = kingdom;
		countStats.phylum = phylum;
		countStats.class_name = className;
		countStats.family = family;
		countStats.genus = genus;
		countStats.value = value;
		countStats.value2 = value2;
		countStats.value3 = value3;
		countStats.value4 = value4;

		// value5 marks game-related counters: 0 means not a game, 1 a regular game, 2 a private
		// game.
		if (isVariationTcg)
		{
			if (PrivateGameManager.Instance.PrivateGame)
				countStats.value5 = 2;
			else
				countStats.value5 = 1;
		}
		else
		{
			countStats.value5 = 0;
		}

		Util.Log("Uuser login type is " + countStats.sn_id);
		string countStatObj = LitJson.JsonMapper.ToJson(countStats);
		Util.Log(countStatObj.ToString());
		DoStatsPostCall(countStatObj, "mysql.count");
	}

	/// <summary>
	/// Sends the counter for about rate percent of calls. The one-frame wait delays the send until
	/// the next frame.
	/// </summary>
	public IEnumerator LogCountSample(string counter, int rate, string kingdom = "", string phylum = "", string className = "", string family = "", string genus = "", double value = 0, double value2 = 0, double value3 = 0, double value4 = 0)
	{
		yield return null;

		if (null == GameManager.Instance.GetUser())
			yield break;

		string user = GameManager.Instance.GetUser().uid;
		// uid + counter must be at least one character long. An empty string gives empty base64,
		// and BitConverter.ToInt32 then throws for lack of 4 bytes.
		string seedString = user + counter;
		char[] charValues = seedString.ToCharArray();
		byte[] bytes = new byte[seedString.Length * 2];
		Buffer.BlockCopy(charValues, 0, bytes, 0, bytes.Length);
		string b64Val = System.Convert.ToBase64String(bytes);
		char[] encoding = b64Val.ToCharArray();
		byte[] outbytes = new byte[b64Val.Length];
		Buffer.BlockCopy(encoding, 0, outbytes, 0, outbytes.Length);
		// The seed comes from the first two base64 characters (UTF-16, 4 bytes) plus the current
		// millisecond (0–999). Users do not get a fixed yes or no; the outcome varies from call to
		// call.
		int seed = BitConverter.ToInt32(outbytes, 0);
		seed += System.DateTime.UtcNow.Millisecond;
		System.Random r = new System.Random(seed);
		int randNum = r.Next(100);
		// Next(100) returns 0–99 and the test is inclusive, so rate 10 passes for 11 of 100
		// values, and rate 100 or more always passes.
		if (randNum <= rate)
		{
			Util.Log("logging for " + counter);
			LogCountStats(counter, kingdom, phylum, className, family, genus, value, value2, value3, value4);
		}
	}

	public void StartLogSample(string counter, int rate = 0, string kingdom = "", string phylum = "", string className = "", string family = "", string genus = "", double value = 0, double value2 = 0, double value3 = 0, double value4 = 0)
	{
		// Zero means "use the default", so a caller cannot ask for a 0% rate through this method.
		if (rate == 0)
			rate = sampleRate;

		StartCoroutine(Instance.LogCountSample(counter, rate, kingdom, phylum, className, family, genus, value, value2, value3, value4));
	}

	public void LogEconomyStats(double amount, string currency, string kingdom, string phylum = "", string className = "", string family = "", string genus = "", double value = 0)
	{
		if (null == GameManager.Instance.GetUser())
			return;

		if(GameManager.Instance.isJumpTeenPatti())
		{
			if ("game_nolimits" == phylum)
				phylum = "game_jump";
		}

		EconomyStats economyStats = new EconomyStats();

		economyStats.user_id = userId;
		economyStats.game_id = gameId;
		economyStats.sn_id = (int)LoginManager.Instance.LoginNetwork;
		economyStats.client_id = PlatformGlobals.ClientId;
		economyStats.kingdom = kingdom;
		economyStats.phylum = phylum;
		economyStats.currency = currency;

		// Same mapping as for count stats: "game_*" phyla become "variation" and "game" becomes
		// "cgp". Only the value sent changes; the local phylum keeps its original text for the
		// checks below.
		if (phylum.StartsWith("game_"))
		{
			economyStats.phylum = "variation";
		}
        else if (phylum == "game")
        {
            economyStats.phylum = "cgp";
        }

		economyStats.class_name = className;
		// An empty class name is filled from the mapped phylum. Any other phylum leaves it empty.
		if(className == string.Empty)
		{
			if(economyStats.phylum == "variation")
			{
				economyStats.class_name = GameManager.Instance.GetVariationGameType();
			}
			else if(economyStats.phylum == "cgp")
			{
				economyStats.class_name = "cgp";
			}
		}

		economyStats.family = family;
		// An empty family defaults to "real".
		if(family == string.Empty)
			economyStats.family = "real";

		economyStats.genus = genus;
		
		economyStats.amount = amount;
		economyStats.value = value;

        //For push notifications
        if (kingdom == "lcb" || kingdom == "fb_invite")
        {
            economyStats.genus = PrivateGameManager.Instance.PrivateGame ? "private" : "regular";
        }
		
		string eventObj = LitJson.JsonMapper.ToJson(economyStats);
		DoStatsPostCall(eventObj, "mysql.economy");
	}

	public void LogPaymentStats(string currency, string transactioId, string provider, string status, string kingdom, int phylum, string className, string family, string genus, double amount)
	{
		PaymentStats paymentStats = new PaymentStats();

		if (null == GameManager.Instance.GetUser())
			return;

		paymentStats.user_id = userId;
		paymentStats.game_id = gameId;
		paymentStats.sn_id = snId;
		paymentStats.client_id = PlatformGlobals.ClientId;
		paymentStats.currency = currency;
		paymentStats.trans_id = transactioId;
		paymentStats.provider = provider;
		paymentStats.status = status;
		paymentStats.kingdom = kingdom;
		paymentStats.phylum = phylum;
		paymentStats.class_name = className;
		paymentStats.family = family;
		paymentStats.genus = genus;
		paymentStats.amount = amount;

		string paymentObj = LitJson.JsonMapper.ToJson(paymentStats);

		DoStatsPostCall(paymentObj, "mysql.payment");
	}

	public void LogDauStats(string source, string affiliate = "", string creative = "" ,string family = "" ,string genus = "")
	{
		DauStats authStats = new DauStats();

		if (null == GameManager.Instance.GetUser())
			return;

		Util.Log("Inside dau stats source affiliate and creative are " + source + " " + affiliate + " " + creative);
		authStats.user_id = userId;
		authStats.game_id = gameId;
		authStats.client_id = PlatformGlobals.ClientId;
		authStats.sn_id = (int)LoginManager.Instance.LoginNetwork;
		authStats.source = source;
		authStats.affiliate = affiliate;
		authStats.creative = creative;
		authStats.family = family;
		// genus is always sent as "1.26"; the genus argument is not used.
		authStats.genus = "1.26";

		string authStatsObj = LitJson.JsonMapper.ToJson(authStats);
		Util.Log(authStatsObj.ToString());

		// The stored timestamp limits DAU to one report per day. It is written before the post, so
		// a failed post is not retried that day.
		ulong lastLogin = Util.GetPreferenceAsLong(Globals.SERVER_TIME_PREF);
		ulong serverTimeStamp = GameManager.Instance.GetServerTime();
		DateTime now = Util.UnixTimeStampToDateTime(serverTimeStamp);
		// Zero means no DAU has been stored yet, so the first DAU always goes out.
		if (lastLogin != 0)
		{
			int daysSinceLogin = 0;
			DateTime lastLoginDate = Util.UnixTimeStampToDateTime(lastLogin);
			daysSinceLogin = Util.DaysBetween(lastLoginDate, now);
			// don't log dau more than once in the same day!
			if (daysSinceLogin < 1)
			{
				return;
			}
		}

		// Send last login event
		SendLastLoginEvent(now.ToShortDateString());

		Util.SetPreferenceAsLong(Globals.SERVER_TIME_PREF, serverTimeStamp);

		DoStatsPostCall(authStatsObj, "mysql.dau");
	}

	/// <summary>
	/// This report bypasses batching and posts straight to logstatsbasic. It does not check for a
	/// logged-in user, so userId may still be empty.
	/// </summary>
	public void LogMessageStats(string channel, string category = "", string subCategory = "", string family = "", string genus = "", string date = "")
	{
		MessageStats messageStats = new MessageStats();

		Util.Log("Inside message stats source affiliate and creative are " + channel + " " + category + " " + subCategory);
		messageStats.user_id = userId;
		messageStats.game_id = gameId;
		messageStats.client_id = PlatformGlobals.ClientId;
		messageStats.sn_id = (int)LoginManager.Instance.LoginNetwork;
		messageStats.channel = channel;
		messageStats.category = category;
		messageStats.subcategory = subCategory;
		messageStats.family = family;
		messageStats.genus = genus;
		messageStats.date = date;
		messageStats.device_id = deviceId;
		string messageStatsObj = LitJson.JsonMapper.ToJson(messageStats);

		Util.Log("The message stats data is " + messageStatsObj.ToString());

		string rest_end_point = Globals.GetRestEndPoint();
		string post_url = "logstatsbasic";

		SortedDictionary<string, string> postVars = new SortedDictionary<string, string>();
		postVars.Add("json", messageStatsObj);
		postVars.Add("tag", "mysql.message");
		WWWForm postData = GameManager.Instance.BuildPostRequest(postVars);
		CommonBehavior.Instance.SimpleDoPost(rest_end_point + post_url, postData);
	}

	/// <summary>
	/// Keyed by device id rather than user id, so it can be sent before login.
	/// </summary>
	public void LogInstallStats(string source, string affiliate = "", string creative = "" , string family = "", string genus = "")
	{
		InstallStats installStats = new InstallStats();

		installStats.device_id = PlatformGlobals.DeviceId;
		installStats.game_id = gameId;
		installStats.client_id = PlatformGlobals.ClientId;
		installStats.sn_id = (int)LoginManager.Instance.LoginNetwork;
		installStats.source = source;
		installStats.affiliate = affiliate;
		installStats.creative = creative;
		installStats.family = family;
		installStats.genus = genus;

		string installStatsObj = LitJson.JsonMapper.ToJson(installStats);

		Util.Log("The message stats data is " + installStatsObj.ToString());

		string rest_end_point = Globals.GetRestEndPoint();
		string post_url = "logstatsbasic";

		SortedDictionary<string, string> postVars = new SortedDictionary<string, string>();
		postVars.Add("json", installStatsObj);
		postVars.Add("tag", "mysql.install");

		WWWForm postData = GameManager.Instance.BuildPostRequest(postVars);
		CommonBehavior.Instance.SimpleDoPost(rest_end_point + post_url, postData);
	}

	public void LogAssociateStats()
	{
		AssociateStats associateStat = new AssociateStats();

		// Links the device id to the user. Without a logged-in user it sends sn_id -1 and an empty
		// to_id.
		if (null != GameManager.Instance.GetUser())
		{
			associateStat.sn_id = snId;
			associateStat.to_id = userId;
			
		}
		else
		{
			associateStat.sn_id = -1;
			associateStat.to_id = string.Empty;
		}
		
		associateStat.from_id = deviceId;
		associateStat.game_id = gameId;

		string userStatObj = LitJson.JsonMapper.ToJson(associateStat);

		Util.Log("The users stats data is " + userStatObj.ToString());

		string rest_end_point = Globals.GetRestEndPointNS();
		string post_url = "logstatsbasic";

		SortedDictionary<string, string> postVars = new SortedDictionary<string, string>();
		postVars.Add("json", userStatObj);
		postVars.Add("tag", "mysql.associate");

		WWWForm postData = GameManager.Instance.BuildPostRequest(postVars);
		CommonBehavior.Instance.SimpleDoPost(rest_end_point + post_url, postData);
	}

	public void LogStatsOnFirstLaunch()
	{
		StartCoroutine(LogStatsOnFirstLaunchAsync());
	}

	IEnumerator LogStatsOnFirstLaunchAsync()
	{
		// Waits one frame before reading preferences and posting.
		yield return null;

		Util.Log("Make install stats call");
		bool isFirstLaunch = Util.GetPreferenceAsBool("FirstLaunch", true);
		if (isFirstLaunch)
		{
			installReferrer = Util.GetPreferenceAsString("referrer", "");
			if (string.Empty == installReferrer)
			{
				LogInstallStats("direct");
			}
			else
			{
				LogInstallStats("referral", installReferrer, "request");
			}
			// The flag is cleared only after the install and associate calls are issued, so they
			// are made at most once per install.
			Util.SetPreferenceAsBool("FirstLaunch", false);
			LogAssociateStats();
		}
        // The stored referrer is removed on every launch, so only the first launch can use it.
        Util.DeletePreference("referrer");
    }
	//PostCall functions
	void DoStatsPostCall(string userStatObj, string tag)
	{
		Util.Log("The users stats data is " + userStatObj.ToString());

		//Batched stats is active, only log batched stats
		JsonData flags = RuntimeManager.Instance.GetFlag("stats_batched");
		// A missing or false "stats_batched" flag means each report is posted on its own.
		if (flags != null && (bool)flags)
		{
			lock (queueLock)
			{
				// The queue is flushed before the current message is added, so the newest message
				// always waits for a later call. For example, calls 1–4 queue, and call 5 sends
				// those four and queues itself.
				if (statsQueue.Count > batchCnt)
				{
					var array = statsQueue.ToArray();
					string b = LitJson.JsonMapper.ToJson(array);
					DoStatsBatched(b);
					statsQueue.Clear();
				}
				StatsMessage m = new StatsMessage ();
				m.msg = userStatObj;
				m.tag = tag;
				statsQueue.Enqueue (m);
			}
		}
		else
		{ //stats is not active, only log regular stats
			// When batching is off, anything still queued from an earlier batched period is
			// flushed first, so it is not held indefinitely.
			if (statsQueue.Count > 0)
			{
				var array = statsQueue.ToArray();
				string b = LitJson.JsonMapper.ToJson(array);
				DoStatsBatched(b);
				statsQueue.Clear();
			}
			DoStatsRegular(userStatObj, tag);
		}
	}

	void DoStatsRegular(string userStatObj, string tag )
	{
		string rest_end_point = Globals.GetRestEndPointNS();
		string post_url = "logstats";

		SortedDictionary<string, string> postVars = new SortedDictionary<string, string>();
		postVars.Add("json", userStatObj);
		postVars.Add("tag", tag);
		postVars.Add("uid", userId);

		WWWForm postData = GameManager.Instance.BuildPostRequest(postVars);
		CommonBehavior.Instance.SimpleDoPost(rest_end_point + post_url, postData);
	}

	void DoStatsBatched(string data)
	{
		string rest_end_point = Globals.GetRestEndPointNS();
		string post_url = "logstatsbatched";

		SortedDictionary<string, string> postVars = new SortedDictionary<string, string>();
		postVars.Add("json", data);
		postVars.Add("uid", userId);

		WWWForm postData = GameManager.Instance.BuildPostRequest(postVars);
		CommonBehavior.Instance.SimpleDoPost(rest_end_point + post_url, postData);
	}

	/// <summary>
	/// Returns true only if a retention check already ran today. Whenever it returns false it also
	/// stores the current server time, so the next call on the same day returns true.
	/// </summary>
	private static bool IsRetentionSentForDay()
	{
		ulong lastSent = Util.GetPreferenceAsLong(Globals.RETENTION_PREF);
		ulong serverTimeStamp = GameManager.Instance.GetServerTime();
		DateTime now = Util.UnixTimeStampToDateTime(serverTimeStamp);
		if (lastSent != 0)
		{
			DateTime lastSentDate = Util.UnixTimeStampToDateTime(lastSent);
			// Math.Abs treats a stored time that is later than now, for example after server time
			// moves back, like an earlier day.
			int daysSinceSent = Math.Abs(Util.DaysBetween(lastSentDate, now));
			if (daysSinceSent > 0)
			{
				Util.SetPreferenceAsLong(Globals.RETENTION_PREF, serverTimeStamp);
				return false;
			}
			return true;
		}
		Util.SetPreferenceAsLong(Globals.RETENTION_PREF, serverTimeStamp);
		return false;
	}

	/// <summary>
	/// Field names become JSON keys through LitJson, so renaming a field changes the data the
	/// server receives.
	/// </summary>
	private class StatsMessage {
		public string tag;
		public string msg; //Json console, do not modify variables!
	}

	private class UserStats
	{
		public string user_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
		public string sn_uid; //Json console, do not modify variables!
		public long iap_purchase; //Json console, do not modify variables!
		public string city; //Json console, do not modify variables!
		public string state; //Json console, do not modify variables!
		public string country; //Json console, do not modify variables!
		public string device; //Json console, do not modify variables!
		public int client_id; //Json console, do not modify variables!
	}

	private class CountStats
	{
		public string user_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
		public int client_id; //Json console, do not modify variables!
		public int game_id; //Json console, do not modify variables!
		public string counter; //Json console, do not modify variables!

		public string kingdom; //Json console, do not modify variables!
		public string phylum; //Json console, do not modify variables!
		public string class_name; //Json console, do not modify variables!
		public string family; //Json console, do not modify variables!
		public string genus; //Json console, do not modify variables!
		public double value; //Json console, do not modify variables!
		public double value2; //Json console, do not modify variables!
		public double value3; //Json console, do not modify variables!
		public double value4; //Json console, do not modify variables!
		public double value5; //Json console, do not modify variables!
	}

	private class EconomyStats
	{
		public string user_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
		public int client_id; //Json console, do not modify variables!
		public int game_id; //Json console, do not modify variables!
		public double amount; //Json console, do not modify variables!
		public string currency; //Json console, do not modify variables!
		public string counter; //Json console, do not modify variables!
		public string kingdom; //Json console, do not modify variables!
		public string phylum; //Json console, do not modify variables!
		public string class_name; //Json console, do not modify variables!
		public string family; //Json console, do not modify variables!
		public string genus; //Json console, do not modify variables!
		public double value; //Json console, do not modify variables!
	}

	private class PaymentStats
	{
		public string user_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
		public int client_id; //Json console, do not modify variables!
		public int game_id; //Json console, do not modify variables!
		public double amount; //Json console, do not modify variables!
		public string currency; //Json console, do not modify variables!
		public string provider;
		public string trans_id; //Json console, do not modify variables!
		public string status; //Json console, do not modify variables!
		public string counter; //Json console, do not modify variables!
		public string kingdom; //Json console, do not modify variables!
		public int phylum; //Json console, do not modify variables!
		public string class_name; //Json console, do not modify variables!
		public string family; //Json console, do not modify variables!
		public string genus; //Json console, do not modify variables!
	}

	private class DauStats
	{
		public string user_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
		public int client_id; //Json console, do not modify variables!
		public int game_id; //Json console, do not modify variables!
		public string source; //Json console, do not modify variables!
		public string affiliate; //Json console, do not modify variables!
		public string creative; //Json console, do not modify variables!
		public string family; //Json console, do not modify variables!
		public string genus; //Json console, do not modify variables!
	}

	private class MessageStats
	{
		public string user_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
		public int client_id; //Json console, do not modify variables!
		public int game_id; //Json console, do not modify variables!
		public string family; //Json console, do not modify variables!
		public string genus; //Json console, do not modify variables!

		public string channel; //Json console, do not modify variables!
		public string category; //Json console, do not modify variables!
		public string subcategory; //Json console, do not modify variables!
		public string date; //Json console, do not modify variables!
		public string device_id; //Json console, do not modify variables!
	}

	private class InstallStats
	{
		public int game_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
		public int client_id; //Json console, do not modify variables!
		public string source; //Json console, do not modify variables!
		public string affiliate; //Json console, do not modify variables!
		public string creative; //Json console, do not modify variables!
		public string family; //Json console, do not modify variables!
		public string genus; //Json console, do not modify variables!
		public string device_id; //Json console, do not modify variables!
	}

	private class AssociateStats
	{
		public int game_id; //Json console, do not modify variables!
		public string from_id; //Json console, do not modify variables!
		public string to_id; //Json console, do not modify variables!
		public int sn_id; //Json console, do not modify variables!
	}

	public void Dispose()
	{
		NotificationManager.Instance.RemoveObserver(GameEvent.LEVEL_CHANGED, this);
		Util.Log("Script was destroyed");
	}

	public void AddObservers()
	{
        NotificationManager.Instance.AddObserver(GameEvent.LEVEL_CHANGED, this);		
	}

    public void OnNotify(GameEvent evnt, JsonData data) 
	{
        switch (evnt)
        {
            case GameEvent.LEVEL_CHANGED:
                break;
            default:
                break;
        }
	}

	/// <summary>
	/// Returns 0 when there is no active game and boot selection did not trigger the current state.
	/// </summary>
	public double GetBootAmountForStats()
	{
		double retVal = 0;
		Game activeGame = GameManager.Instance.GetGame();
		if(activeGame != null)
			retVal = activeGame.BootAmount;
		else
		{
			if(GameManager.Instance.OORType == OORTrigger.BOOTSELECTION)
				retVal = Convert.ToDouble(GameManager.Instance.selectedNoLimitBoot);
		}
		return retVal;
	}

	void OnDestroy()
	{
		Dispose();
	}
}
