/*
 * Holds the session state that lasts across scene loads: the user, the current Game, the selected
 * game type, and the invite and private-table state. It drives startup from InitGame through
 * LoadLobby. PlayInstant and PlayVariation open the persistent game socket, send a join request
 * and wait for the first non-poll message. Socket callbacks are forwarded to the current Game only
 * while isInGame is set. Update polls the invite endpoint; QueueInvites and ProcessInvites turn
 * replies into invite dialogs. Most Show* methods put an NGUI prefab under PopupPanel, or under UI
 * Root when PopupPanel is absent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;

public class GameManager : MonoBehaviour {
	private static bool OpenIABInitted = false;
	public const string GAME_TYPE_INSTANT = Constants.GAME_TYPE_INSTANT, GAME_TYPE_NOLIMITS = Constants.GAME_TYPE_NO_LIMITS;
	
	// Game Socket Callbacks
	public delegate void CallBackForTableInfo (GameInfoType input);

	public MarketTab marketDialogMode = MarketTab.BUYCHIPSTAB;

	/// <summary>
	/// LoadLobby adds 0.25 to its timeout counter on each wait. Once the counter passes 5.0, any
	/// init action other than key 2 that is still INIT is forced to PENDING, so the lobby can load.
	/// </summary>
	private const float INIT_ACTION_MAX_DURATION = 5.0f; 
	/// <summary>
	/// Seconds that PendingActionsTimeout waits before it sets shouldLoadInitActions again, so
	/// pending init actions can be started once more.
	/// </summary>
	private const float PENDING_ACTION_TIMEOUT = 20f;
	public ChatDialogBehavior chatUI;
	public ProfileController playerProfile;
	public ProfileController playerProfilenodb;
	public ProfileController playerProfilenodetails;
	public SettingsDialogBehavior settingsDialog;
	public InfoTabBehavior infoTab;
	public MarketPlaceController marketDialog;
	public ExitToLobby exitDialog;
	public ExitDialogBehavior exitOptionsDialog;
	public RateUsFlowBehaviour rateUsFlowDialog;
	public MuteDialogBehavior muteUIDialog;
	public FtueDialogBehavior ftueDialog;
	public InviteFriendDialogBehavior inviteFriendsDialog;
	public InviteDialogBehavior inviteDialog;
	public OORDialogBehavior oorDialog;
	public MotdBehavior motdFlowDialog;
    public TwiceIsNiceDialogBehavior tinfDialogBehaviour;
    public NoLimitBootSelectionController noLimitBootDialog;

	public Toaster toaster;
	/// <summary>
	/// The toaster created by the fblogin path of ShowToaster. It is kept so that the next fblogin
	/// toast can close it first, which leaves at most one such toast on screen.
	/// </summary>
	private Toaster toGlobal;

	public InfoBox infoBox;

	public LobbyBottomBannerController bottomBanner;
	
	/// <summary>
	/// When true, SendJoinGameRequest adds an fSwitch field to the join message. ReloadGameNewTable
	/// sets it before switching tables.
	/// </summary>
	public bool fSwitch = false;
	public bool displayFtueDialog = false;
	public bool isElligibleForTwiceIsNice = false;
    public PaymentItem twiceIsNicePackage = null;
    public string selectedNoLimitBoot;
	private bool playerLevelledUp = false;
	public double migrateBonusGranted = 0;
	public double rateusFlowBonus = 0;
	public double totalIapAmount = 0;
	
	private PaymentsManager paymentsMgr;
	
	/// <summary>
	/// Value of Time.realtimeSinceStartup, truncated to whole seconds, at the moment SetServerTime
	/// was last called. GetServerTime measures elapsed time from this point.
	/// </summary>
	private ulong startTime;
	/// <summary>
	/// Server clock value received in InitGame. GetServerTime extrapolates forward from it.
	/// </summary>
	private ulong serverTime;

	public jumpTracking JumpType; 
	public GameObject connectOverlay;
	public GameInfoDialogBehavior gameStartDialog;

	/// <summary>
	/// Cached by the Instance getter after the first successful FindObjectOfType lookup.
	/// </summary>
	private static GameManager instance;
	private User user;
	private Game game;
	private double dailyBonus;
	/// <summary>
	/// Awake sets this to DateTime.Today, which is midnight. The first Update therefore usually
	/// sees well over 30 seconds elapsed and runs the poll check at once.
	/// </summary>
	private	DateTime startPollTimer;
	private bool shouldLoadInitActions = false;
	private bool isbackToLobby = false;
	public bool forwardWSMessages = false;
	public bool isInGame = false;
	/// <summary>
	/// Named boolean switches read through GetFlag and written through SetFlag. A name that was
	/// never set reads as false.
	/// </summary>
	private Dictionary<string, bool>  flags = new Dictionary<string, bool>();
	public bool isFirstMessageRecieved = false;
	public bool PlayerJoinedMessageRecieved = false;
	public bool isToggledHasStarterFlag = false;
	//Notification Manager
	public static Action OnViewMarketPlace;
	public static Action OnGetUserData;
	
	private string lobbyError = string.Empty;
	public string LoginError = string.Empty;
	[HideInInspector]
	public Dictionary<int, InitActionState> initActions = new Dictionary<int, InitActionState>();
	public List<string> blockedUsers = new List<string>();
	/// <summary>
	/// Level number to LevelData, filled by InitLevelConfig from LevelConfigManager data.
	/// </summary>
	private Dictionary<uint, LevelData> levelConfig = new Dictionary<uint, LevelData>();
	/// <summary>
	/// Levels that GetLevelData was asked for but did not have. Each level is added at most once.
	/// </summary>
	private List<uint> fetchingLevelConfig = new List<uint>();
	private bool playMusic = true;
	/// <summary>
	/// Taken from XtraData in InitGame. BuildURL and BuildPostRequest send it as apptoken only when
	/// it is non-empty.
	/// </summary>
	private string appToken = string.Empty;
	private string deviceToken = string.Empty;
	/// <summary>
	/// Variation name to its rules text and art, filled by InitVariationConfig.
	/// </summary>
	private Dictionary<string, VariationData> variationConfig = new Dictionary<string, VariationData>();
	
	#region Invite_Vars
	/// <summary>
	/// INVITE_MIGRATION_WAIT makes ProcessInvites hold the queue until the InvitationManager
	/// migration timer expires. ResetGamePrivateSettings leaves this value in place.
	/// </summary>
	private InviteState hasPendingInvite = InviteState.INVITE_NONE;
	private string gameId = string.Empty;
	private bool isCGP = true;
	private string inviterName = string.Empty;
	#endregion

	/// <summary>
	/// Minimum number of seconds between two invite polls in PollGameInvites.
	/// </summary>
	private float pollTimeDiff = 30.0f;

	private string loadingText = "Loading ...";

	public bool isGameReloadForReconnect;


    /// <summary>
    /// Filled in Start with four socket message types, each mapped to true.
    /// </summary>
    public Dictionary<Message, bool> GameStartMessages = new Dictionary<Message, bool>();
	public string PrevGameId = " ";
	public bool playerInGame = false;
	private bool enteredgameFromLobby = true;

	public string LoadTableMethodName = "LoadNoLimit";

	/// <summary>
	/// Preference keys used by the rate-us flow in InitGame, SetUser, CheckRateUsDialog and
	/// RateUsFlowCount.
	/// </summary>
	public string SHOW_RATEUS_DIALOG = "show_rate_us";
	public string RATE_US_CANCEL = "rate_us_cancel";
	public string RATEUS_SESSION_COUNT = "rateus_session_count";
	public string RATEUS_DONE = "rateus_done";
	public string RATEUS_FG_SUCCESS = "rateus_success_fg";
	public string RATEUS_BG_SUCCESS = "rateus_success_bg";
	private bool isjumpteenpatti = false;

	public bool IsJumpTeenPatti{
		get{
			return isjumpteenpatti;
		}
	}

	public bool EnteredGameFromLobby{
		get{
			return enteredgameFromLobby;
		}
		set{
			enteredgameFromLobby = value;
		}
	}

	public bool isNewTable = false;
	public bool isVariation = false;
	public bool isLoadJump = false;
	public bool isLoadNoLimits = false;
	public bool isPurchase = false;
	public bool isReloadGameRC = false;

    public bool isFreeGiftDone = true;

    public GameObject newTableMessage;

    private bool hasInsurance = false;
    private bool hasStarter = false;
    private bool updateLobbyBalance = false;

	public bool HasInsurance{
		get{
			return hasInsurance;
		}
		set{
			hasInsurance = value;
		}
	}

	public bool HasStarter{
		get{
			return hasStarter;
		}
		set{
			hasStarter = value;
		}
	}

	public bool IsBackToLobby{
		get{
			return isbackToLobby;
		}
		set{
			isbackToLobby = value;
		}
	}
	
	public bool LoadInitActions{
		get{
			return shouldLoadInitActions;
		}
	}

	public bool UpdateLobbyBalance{
		get{
			return updateLobbyBalance;
		}
		set{
			updateLobbyBalance = value;
		}
	}
	
	public PaymentsManager PaymentsMgr{
		get{
			return paymentsMgr;
		}
	}

	public InviteState HasPendingInvite{
		get{
			return hasPendingInvite;
		}
		set{
			hasPendingInvite = value;
		}
	}
	
	public string GameId {
		get {
			return gameId;
		} 
		set {
			gameId = value;
		}
	}
	
	public bool CGP{
		get{
			return isCGP;
		}
		set{
			isCGP = value;
		}
	}
	
	public string Inviter{
		get{
			return inviterName;
		}
		set{
			inviterName = value;
		}
	}
	
	public double DailyBonus{
		get{
			return dailyBonus;
		}
		set{
			dailyBonus = 0;
		}
	}
	
	public string DeviceToken{
		get{
			return deviceToken;
		}
		set{
			deviceToken = value;
		}
	}
	
	public bool PlayerLevelledUp{
		get{
			return playerLevelledUp;
		}
		set{
			playerLevelledUp = value;
		}
	}
	
	/// <summary>
	/// The getter reads the stored "music" preference and falls back to the in-memory field only
	/// when nothing is stored. The setter writes both, so the two agree after any assignment.
	/// </summary>
	public bool PlayMusic{
		get
		{
			return Util.GetPreferenceAsBool("music", playMusic);
		}
		set
		{
			Util.SetPreferenceAsBool("music", value);
			playMusic = value;
		}
	}
	
	private bool playSound = true;
	public bool PlaySound{
		get
		{
			return Util.GetPreferenceAsBool("sound", playSound);
		}
		set
		{
			Util.SetPreferenceAsBool("sound", value);
			playSound = value;
		}
	}
	
	private bool playVibration = true;
	public bool PlayVibration{
		get
		{
			return Util.GetPreferenceAsBool("vibration", playVibration);
		}
		set
		{
			Util.SetPreferenceAsBool("vibration", value);
			playVibration = value;
		}
	}
	
	private string gType = string.Empty;
	public string GType{
		get{
			return gType;
		}
		set{
			gType = value;
		}
	}

	/// <summary>
	/// Number of sessions CheckRateUsDialog requires before the dialog may show: 3 once the
	/// RATE_US_CANCEL preference is true, otherwise 2.
	/// </summary>
	public int RateUsFlowCount{
		get{
			if(Util.GetPreferenceAsBool(RATE_US_CANCEL, false))
				return 3;
			else
				return 2;
		}
	}
	
	/// <summary>
	/// True while BackToLobby has stored an error that ShowLobbyError has not yet shown and
	/// cleared.
	/// </summary>
	public bool HasLobbyError{
		get{
			if(lobbyError.Equals(string.Empty))
				return false;
			else return true;
		}
	}
	
	private Texture2D buttonTexture;
	
	/// <summary>
	/// Creates a 1x1 grey texture on first use and returns the same texture on every later call.
	/// </summary>
	private Texture2D getButtonTexture()
	{
		if (buttonTexture == null) {
			buttonTexture = new Texture2D(1, 1);
			buttonTexture.SetPixel(0, 0, Color.grey);
			buttonTexture.Apply();
		}
		return buttonTexture;
	}

	private OORTrigger oorTrigger;
	public OORTrigger OORType{
		get{
			return oorTrigger;
		}
		set{
			oorTrigger = value;
		}
	}

	/// <summary>
	/// Label passed to stats logging: "marketplace" when OORType is NONE, and "oor" for any other
	/// trigger.
	/// </summary>
	public string CheckNormalOrOOR(){
		if(OORType == OORTrigger.NONE)
			return "marketplace";
		else
			return "oor";
	}
	
	//Starts built in functions
	void Start () {
		ResourceManager.Init();
        SetGameStartMessages();
    }

	/// <summary>
	/// DontDestroyOnLoad keeps this manager, and the socket callbacks bound to it, alive through
	/// the lobby and game scene loads. The screen is kept awake, frames are capped at 30 per
	/// second, and remote log flushing starts.
	/// </summary>
	void Awake () {
		DontDestroyOnLoad(this);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 30;
		StartCoroutine(StartLogRemote());
		startPollTimer = DateTime.Today;
		}
	
	public DateTime ResetPollTimer {
		set {
			startPollTimer = value;
		}
	}
	/// <summary>
	/// Lazily finds the scene's GameManager and caches it. If none exists, a warning is logged and
	/// null is returned, and the lookup is retried on the next access.
	/// </summary>
	public static GameManager Instance {
		get
		{
			if(instance == null)
			{
				GameManager found = (GameManager)FindObjectOfType(typeof(GameManager));
				if(found != null ){
					instance = found;
					}else{
					Util.LogWarning("GameManager is not attached to a gameobject");		
					}
				}
			return instance;
			}
	}
	
	/// <summary>
	/// Runs the poll check every frame. A request is only sent once pollTimeDiff seconds have
	/// passed.
	/// </summary>
	void Update(){
		PollGameInvites(new Action<string, JsonData>(GameInviteCallback));
	}

	void onDestroy () {
		if(GameSocketManager.Instance.isSocketConnected && GameSocketManager.Instance != null) {
			GameSocketManager.Instance.CloseConnection(true);
		}
	}

	/// <summary>
	/// Resets both received-message flags and the socket's connected flag, and clears the old event
	/// handlers before closing the previous connection. It then binds this manager's handlers and
	/// opens a new socket. Play* callers wait on isFirstMessageRecieved, so it must be false before
	/// the new socket delivers anything.
	/// </summary>
	public void CreatePersistentSocket(bool shouldClean =  true) {
		instance.PlayerJoinedMessageRecieved = false;
		GameSocketManager.Instance.isSocketConnected = false;
		isFirstMessageRecieved = false;
		GameSocketManager.Instance.ResetGameEvents();
		GameSocketManager.Instance.CloseConnection(shouldClean);
		Util.Log("Connecting the Game Socket Messaage listeners");
		GameSocketManager.Instance.AddGameEvents(new GameSocketManager.OnSockOpen(onOpen), new GameSocketManager.OnSockMessage (onMessage), new GameSocketManager.OnSockError (onError), new GameSocketManager.OnSockClose (onClose), new GameSocketManager.OnSockPing(onPingRecieved) );
		GameSocketManager.Instance.CreateAndKeepGameSocket();
	}

	/// <summary>
	/// Closes the socket with its clean flag set when the application exits.
	/// </summary>
	private void OnApplicationQuit() {
		GameSocketManager.Instance.CloseConnection(true);
	}

    /// <summary>
    /// On a "success" reply, passes the Data node to QueueInvites. A parse failure is logged and
    /// swallowed, so a bad reply never stops later polls.
    /// </summary>
    public void GameInviteCallback(string msg, JsonData data){
        if(msg == "success"){
            try{
                QueueInvites(data["Data"]);
            }catch(Exception){
                Util.LogWarning("Cannot read invites");
            }
        }else{
            Util.LogWarning("Bad response to Game Invite Poll");
        }
    }
	
	/*
	* Showing the Invite Dialog from Lobby to user
	* Get Invitation and then Show Invitation Dialog 
	*
	* 1 - Get Invitation if its game type is instant and nolimits
	* 2 - If we get an invitation then instantiate the invitation popup
	*/

	public void ShowInviteDialog()
    {
		// Only instant, nolimits or jump invites get a dialog. Any other game type leaves the
		// invite at the head of the queue.
		if (InvitationManager.Instance.GType == "instant" || InvitationManager.Instance.GType == "nolimits" || InvitationManager.Instance.IsJumpTP)
        {
			CreateInviteDialog();
			UpdateInvite();
		}

	}

	/// <summary>
	/// Instantiates the invite prefab under PopupPanel, or under UI Root when PopupPanel is
	/// missing. The same parent choice is repeated by the other Show* helpers.
	/// </summary>
	GameObject CreateInviteDialog()
	{
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiInvite = NGUITools.AddChild(root, inviteDialog.gameObject);
		return uiInvite;
	}

	void UpdateInvite()
    {
        // Looks the instance up by its "(Clone)" name, which Unity gives to objects instantiated
        // from a prefab. If it is not found, the invite state is reset.
        GameObject uiInvite = GameObject.Find("invite_dialog_ui(Clone)");
		if(!uiInvite) {
			ResetInviteSettings();
			return;
		}

		InviteDialogBehavior dialogBehavior = uiInvite.GetComponent<InviteDialogBehavior>();
		// GetLoadedLevelName returns "lobby" only when no game type is selected. Any selected type
		// makes it return a game scene name, which takes the in-game invite path.
		if(Instance.GetLoadedLevelName() == "lobby") {
			dialogBehavior.UpdateRegularInvite();
		}else{
			dialogBehavior.UpdateGameInvite();
		}
	}

	/*
	* Read the invitation list and enqueue each readable invite
	*/
	public void QueueInvites(JsonData data)
    {
		// Converts the node back to JSON text and maps it to InviteMsgData. Each entry of invites
		// is itself a JSON string and is parsed on its own. An unreadable entry is logged and
		// skipped, and the loop goes on to the next one.
		string strData = data.ToJson();
		Util.Log(strData);
		InviteMsgData invitationData = JsonMapper.ToObject<InviteMsgData>(strData);
		Util.Log(invitationData.invites.Length.ToString());

        if (invitationData.invites.Length > 0){
			foreach(string invitationMsg in invitationData.invites){
					try {
						InviteMsg invitation = JsonMapper.ToObject<InviteMsg>(invitationMsg);
                        InvitationManager.Instance.Enqueue(invitation);
					}catch(Exception) {
						Util.LogWarning("Continue to next invite as invite data :" + invitationMsg + " is unreadable");
					}
			}

		}
	}

	/// <summary>
	/// Copies the head invite into InvitationManager so the dialog and SendJoinGameRequest can read
	/// it. The inviter's first name is capitalised first.
	/// </summary>
	public void ProcessNextInvite(InviteMsg invite)
	{	
		InvitationManager.Instance.PrivateGame = invite.pgame;
		InvitationManager.Instance.GType = invite.gType;
        InvitationManager.Instance.GameId = invite.gid;
		InvitationManager.Instance.Inviter = Util.UppercaseFirst(invite.fname);
		InvitationManager.Instance.CID = invite.cid;
		InvitationManager.Instance.InviterPic = invite.invitedPic;
		InvitationManager.Instance.IsJumpTP = invite.jtp;
		Debug.LogError("Invite JTP (MSG) :: "+invite.jtp);
	}
	
	// Game Invitation Methods
	// Invitation Polling every 30s
	public void PollGameInvites(Action<string, JsonData> callback){
		DateTime currentTime = DateTime.Now;
		if ((float)currentTime.Subtract(startPollTimer).TotalSeconds >= pollTimeDiff) {
			User u = GetUser();
			if(u != null){
				StartCoroutine(FetchGameInvites(callback));
			}
			startPollTimer = DateTime.Now;
		}
	}

	/// <summary>
	/// Does nothing while an invitation is already active. The queue head is peeked, not removed.
	/// It is dequeued here only when it targets the game the player is already in; otherwise it
	/// stays queued while its dialog is shown.
	/// </summary>
	public void ProcessInvites()
    {
		if(!InvitationManager.Instance.HasInvitation){
			if(Instance.HasPendingInvite == InviteState.INVITE_MIGRATION_WAIT){
                Util.Log("Waiting for the user to come out of migration flow");
                // Once the migration timer has expired, the waiting invite is dropped and the rest
                // of the queue is checked in this same call.
                if (InvitationManager.Instance.HasMigrationTimeoutExpired())
                {
					DequeueInviteOnMigrateFail();
				}else
                {
					Util.Log("Migration timer in progress");
					return;
				}
			}
			if(InvitationManager.Instance.HasInvites())
            {
                if (isPopupActive())
                {
					Util.Log("pop up is active so not reading the invites now");
					return;
				}
				User u = Instance.GetUser();
                if (u == null)
                {
					Util.Log("User data is not available, skipping processing the invites");
					return;
				}

                Util.Log("Processing Next Invite in Queue");


				InviteMsg invite = InvitationManager.Instance.Peek();
				ProcessNextInvite(invite);
                if (InvitationManager.Instance.GameId != Instance.GameId)
                {
					ShowInviteDialog();
                }else
                {
                    Util.Log("Invitation Game Id : " + InvitationManager.Instance.GameId);
					ResetInviteSettings();
					InvitationManager.Instance.Dequeue();
					return;
				}
			}
		}else{
			return;
		}
	}
		
	/// <summary>
	/// Returns DoPost's enumerator for the caller to run as a coroutine. GetUser() must not be
	/// null; PollGameInvites checks this before starting it.
	/// </summary>
	public System.Collections.IEnumerator FetchGameInvites(Action<string, JsonData> callback){
		string baseUrl = Globals.GetRestEndPoint();
		string method = "getInvite";
		SortedDictionary<string, string> qs = new SortedDictionary<string, string>();
		qs.Add("uid", Instance.GetUser().uid);
		WWWForm f = Instance.BuildPostRequest(qs);
		return Util.DoPost (baseUrl + method , f, callback, true); 
	}
	
	/// <summary>
	/// Waits in 1 second steps until remote logging is initialised. It then flushes queued messages
	/// every 3 seconds and stops as soon as LogRemote becomes false.
	/// </summary>
	IEnumerator StartLogRemote() {
		while(!LogRemoteManager.Instance.Inited) {
			yield return new WaitForSeconds(1);
		}
		
		while(LogRemoteManager.Instance.LogRemote) {
			yield return new WaitForSeconds(3);
			LogRemoteManager.Instance.ProcessMessage();
		}
	}
	
	/// <summary>
	/// Rebuilds initActions as key 0 = FIN and key 2 = INIT. Key 1 is PENDING for the FB login
	/// network, which also marks pending actions for loading; for other networks key 1 is FIN.
	/// </summary>
	private void Setup(){
		if(initActions.Count > 0)
			initActions.Clear();

		initActions.Add(0, InitActionState.FIN);
		initActions.Add(2, InitActionState.INIT);

		if(LoginManager.Instance.LoginNetwork == LoginType.FB){
			initActions.Add(1, InitActionState.PENDING);
			shouldLoadInitActions = true;
		}else{
			initActions.Add(1, InitActionState.FIN);
		}
	}
	
	/// <summary>
	/// Setup must run before LoadLobby starts, because LoadLobby reads initActions. SetUser must
	/// come before CheckForDailyBonus and the preference writes, which dereference user. A missing
	/// ServerTime is ignored.
	/// </summary>
	public void InitGame(JsonData jData){
		Setup();
		LevelConfigManager.LoadLocalLevelData();
		
		User u = new User();
		u.Deserialize(jData["Data"]);
		try{
			ulong serverTime = (ulong) Util.GetLongFromJsonData(jData["Data"]["ServerTime"]);
			instance.SetServerTime(serverTime);
		} catch(Exception){
		}
		
		SetUser(u);

		// rv and db are read in one try block, so a failure reading rv also skips the daily bonus
		// adjustment.
		try{
			int runtimeVersion = (int)jData["Data"]["rv"];
			RuntimeManager.Instance.CheckRuntimeVersion(runtimeVersion);
			double db = Util.GetDoubleFromJsonData(jData["Data"]["db"]);
			CheckForDailyBonus(db);
		}catch(Exception){
		}

		IAPConfigManager.LoadLocalIAPData();
		paymentsMgr = PaymentsManager.GetPaymentsManager();
		paymentsMgr.Init();
		paymentsMgr.Setup();

		// The XtraData cast requires a string. The value becomes the apptoken sent on later
		// requests.
		appToken = (string)jData["XtraData"];
		Util.SetPreferenceAsString("user_id", GetUser().uid);
		Util.SetPreferenceAsInt("sn_id", (int)LoginManager.Instance.LoginNetwork);

		InitLevelConfig();
		InitVariationConfig();

		//Check for Relogin Success
		if(user.hasRatedUs() && Util.GetPreferenceAsBool(RATEUS_DONE, false) && Util.GetPreferenceAsBool(RATEUS_BG_SUCCESS, false)){ 
			Util.Log("Inside rate us call back else clause " + Util.GetPreferenceAsBool(RATEUS_DONE,false));
			rateusFlowBonus = user.flgs["rateus"];
			Util.SetPreferenceAsBool(instance.RATEUS_DONE, false);
			Util.SetPreferenceAsBool(instance.RATEUS_BG_SUCCESS, false);
		}else
		{
			Util.Log("Inside rate us call back if clause " + Util.GetPreferenceAsBool(RATEUS_DONE, false));
		}

		// These two calls are made only while the FTUE preference is false.
		if(!Util.GetPreferenceAsBool("FTUE", false)){
			StartCoroutine(FriendsManager.Instance.GetFriendInfoFromServer(new Action<string, JsonData>(FriendsManager.Instance.friendsCallback), "getfriends"));
			StartCoroutine(doPostInit(new Action<string, JsonData>(postInitCallback)));
		}

		StartCoroutine(LoadLobby());
        // Facebook-style invite cooldown data is fetched only for the FB login network.
        if (LoginManager.Instance.LoginNetwork == LoginType.FB){
			StartCoroutine(FriendsManager.Instance.GetFriendInfoFromServer(new Action<string, JsonData>(FriendsManager.Instance.FbCooldownCallback), "getfbinvitescooldown"));
		}
	}

	/// <summary>
	/// Tears down payments whenever this component is disabled, if InitGame created a payments
	/// manager.
	/// </summary>
	void OnDisable() {
		if(paymentsMgr){
			paymentsMgr.Teardown();
		}
	}

    /// <summary>
    /// Sends the postInit request for the current user. Like the other Fetch methods, it returns
    /// DoPost's enumerator.
    /// </summary>
    private System.Collections.IEnumerator doPostInit(Action<string, JsonData> callback){
		string baseUrl = Globals.GetRestEndPoint();
		string method = "postInit";
		SortedDictionary<string, string> qs = new SortedDictionary<string, string>();
		qs.Add("uid",  user.uid);
		WWWForm f = Instance.BuildPostRequest(qs);
		return Util.DoPost (baseUrl + method , f, callback, true);
    }

	/// <summary>
	/// The three fields are read in one try block, so a failure keeps the defaults for that field
	/// and every later one. An empty engagement skips LogStats. Claim mode is false unless lcm was
	/// read successfully.
	/// </summary>
	protected void postInitCallback(String msg, JsonData jData){
		if(msg.Equals("success")){
			string playerEngagement = string.Empty;
			bool claimModeEnabled = false;

			try {
				playerEngagement = (string)jData["Data"]["engagement"];
				claimModeEnabled = (bool)jData["Data"]["lcm"];
				blockedUsers = JsonMapper.ToObject<List<string>>(jData["Data"]["mu"].ToJson());
			}catch(Exception e){
				Util.LogException(e);
			}

			if(playerEngagement.Length>0){
				user.Engagement = playerEngagement;
				LogStats(user.Engagement);
			}

			LeaderboardManager.Instance.IsClaimMode = claimModeEnabled;
		}

	}
	
	/// <summary>
	/// Loads a fixed JSON array of per-variation rules text, prefab names and images. Each entry is
	/// mapped to VariationData and stored under its name, so a repeated name overwrites the earlier
	/// entry. The jump entry reuses the no-limit text.
	/// </summary>
	public void InitVariationConfig(){
		JsonData arr = JsonMapper.ToObject<JsonData>(
			@"[
							{
								'name': 'instant',
							    'prefab': 'handRankOneStatement',
							    'heading': 'HAND RANKS',
							    'description':'Highest hand wins. Ranking from High to Low',
							    'description2': '',
							    'description3': '',
							    'description4': '',

							    'image': 'hand_ranks/hand_rank',
							    'lobbytext':'INSTANT PLAY'
						    },
						    {
						    	'name': 'mufli',
						    	'prefab': 'handRankTwoStatement',
						    	'heading': 'MUFLI RULES',
						    	'description': 'Lowest hand wins. Ranking from Low to High',
						    	'description2': 'If you have nothing, great you win!',
						    	'description3': '',
							    'description4': '',

						    	'image': 'hand_ranks/hand_rank_mufli',
						    	'lobbytext':'MUFLI'
						    },
						    {
						    	'name': 'onecard',
						    	'prefab': 'handRankNoStatement',
						    	'heading': 'ONE CARD RULES',
						    	'description': '',
						    	'description2': '',
						    	'description3': '',
							    'description4': '',

						    	'image': 'hand_ranks/hand_rank_onecard',
						    	'lobbytext':'ONE CARD'
						    },
						    {
						    	'name': 'nolimits',
						    	'prefab': 'handRankTwoStatement',
						    	'heading': 'NO LIMIT RULES',
						    	'description': 'No Max Pot Limit, Highest Hand Wins.',
						    	'description2': 'Ranking From High To Low.',
						    	'description3': '',
							    'description4': '',

						    	'image': 'hand_ranks/hand_rank',
						    	'lobbytext':'NO LIMIT'
						    },
						    {
						    	'name': 'allopen',
						    	'prefab': 'handRankTwoStatement',
						    	'heading': 'ALL OPEN RULES',
						    	'description': 'Highest hand wins. Ranking from High to Low',
						    	'description2': 'You can see everyones cards, except yours!',
						    	'description3': '',
							    'description4': '',

						    	'image': 'hand_ranks/hand_rank',
						    	'lobbytext':'ALL OPEN'
						    },
						    {
						    	'name': 'stud',
						    	'prefab': 'handRankOneStatement',
						    	'heading': 'STUD RULES',
						    	'description': 'Highest hand wins. Ranking from High to Low',
						    	'description2': '',
						    	'description3': '',
							    'description4': '',

						    	'image': 'hand_ranks/hand_rank',
						    	'lobbytext':'STUD'
						    },
						    {
						    	'name': '555',
						    	'prefab': 'handRankFourStatement',
						    	'heading': '555 RULES',
						    	'description': 'The player with cards closest to 555 wins.',
						    	'description2': 'Ace is assumed to be 1.',
						    	'description3': 'King, Queen and Jack are assumed to be 0.',
						    	'description4': 'Incase of tie high card wins.',

						    	'image': 'hand_ranks/hand_rank_555',
						    	'lobbytext':'555'
						    },
						    {
               'name': 'ak47',
              'prefab': 'handRankTwoStatement',
              'heading': 'AK47 RULES',
              'description': 'Highest hand wins. Ranking from High to Low.',
              'description2': 'Ace, King, 4 and 7 are all Jokers!',
              'description3': '',
              'description4': '',

              'image': 'hand_ranks/hand_rank',
              'lobbytext':'AK 47'
             },
             {
               'name': 'fourcard',
              'prefab': 'handRankTwoStatement',
              'heading': 'FOUR CARD RULES',
              'description': 'Highest hand wins. Ranking from High to Low.',
              'description2': 'Best of 3 Cards Considered.',
              'description3': '',
              'description4': '',

              'image': 'hand_ranks/hand_rank',
              'lobbytext':'FOUR CARD'
										},
										{
												'name': 'allblind',
												'prefab': 'handRankTwoStatement',
												'heading': 'BLIND RULES',
												'description': 'Highest hand wins. Ranking from High to Low.',
												'description2': 'Only Blind No Chaal!',
												'description3': '',
												'description4': '',

												'image': 'hand_ranks/hand_rank',
												'lobbytext':'BLIND'
										},
										{
												'name': 'flexi',
												'prefab': 'handRankTwoStatement',
												'heading': 'FLEXI RULES',
												'description': 'Highest hand wins. Ranking from High to Low.',
												'description2': 'Hit flexi button to get new set of cards.',
												'description3': '',
												'description4': '',

												'image': 'hand_ranks/hand_rank',
												'lobbytext':'FLEXI'
										},
										{
												'name': 'hukam',
												'prefab': 'handRankTwoStatement',
												'heading': 'HUKAM RULES',
												'description': 'Highest hand wins. Ranking from High to Low.',
												'description2': 'Community card is joker.',
												'description3': '',
												'description4': '',

												'image': 'hand_ranks/hand_rank',
												'lobbytext':'HUKAM'
										},
										{
												'name': 'highlow',
												'prefab': 'handRankTwoStatement',
												'heading': 'HIGH LOW SPLIT RULES',
												'description': 'Pot is split between Best & Worst Hand.',
												'description2': 'Ranking from High to Low.',
												'description3': '',
												'description4': '',

												'image': 'hand_ranks/hand_rank',
												'lobbytext':'HIGH LOW'
										},
						    {
						    	'name': 'jump',
						    	'prefab': 'handRankTwoStatement',
						    	'heading': 'NO LIMIT RULES',
						    	'description': 'No Max Pot Limit, Highest Hand Wins.',
						    	'description2': 'Ranking From High To Low.',
						    	'description3': '',
							    'description4': '',

						    	'image': 'hand_ranks/hand_rank',
						    	'lobbytext':'JUMP'
						    }

						    
						  ]");

		for(int i=0; i<arr.Count; i++){
			VariationData vd = JsonMapper.ToObject<VariationData>(arr[i].ToJson());
			variationConfig[vd.name] = vd;
		}
	}
	
	/// <summary>
	/// Returns null for a name that InitVariationConfig did not load.
	/// </summary>
	public VariationData GetVariationConfig(string name){
		if(variationConfig.ContainsKey(name)){
			return variationConfig[name];
		}
		return null;
	}

	/// <summary>
	/// Maps "high", "med" and "low" to labels. Any other value leaves the label empty, and custom
	/// dimension cd1 is skipped. The creation time for cd3 is shifted by 19800 seconds, which is 5
	/// hours 30 minutes. The level goes to cd4.
	/// </summary>
	private void LogStats(string engagement){
		string engagementLevel = string.Empty;
		switch(engagement){
		case "high":
			engagementLevel = "Highly Engaged";
			break;
		case "med":
			engagementLevel = "Medium Engaged";
			break;
		case "low":
			engagementLevel = "Low Engaged";
			break;
		}

		if(engagementLevel.Length>0) {
			GoogleAnalytics.Instance.LogDimension("cd"+1,engagementLevel);
		}

		string dateString =  Util.UnixTimeStampToDateTime(user.createdTime).AddSeconds (19800).ToString(); //19800 IST TIMEZONCE
		GoogleAnalytics.Instance.LogDimension("cd"+3,dateString);
		GoogleAnalytics.Instance.LogDimension("cd"+4,user.level.ToString());
	}

	/*
	 * if it returns false, skip processing the touches
	 */
	public bool ShouldProcessTouch(int fingerIndex, Vector2 position){
		if(UICamera.hoveredObject){
			return false;
		}
		return true;
	}
	
	public User GetUser() {
		return user;
	}

	/*
	 * This is called after an init call or update user call.
	 * Handle all new user object related setup here
	 */
	public bool SetUser(User newUser){
		if(newUser != null){
			user = newUser;
			StatsManager.Instance.InitStats();
			if(!StatsManager.messageSent) {
				StatsManager.Instance.LogMessageStats(StatsManager.referralSource, StatsManager.affiliate, StatsManager.creative, "open",  "", StatsManager.sent_date);
				StatsManager.messageSent = true;
			}
			StatsManager.Instance.LogUserStats(0);
			StatsManager.Instance.LogDauStats(StatsManager.referralSource, StatsManager.affiliate, StatsManager.creative, "","");

			int currentRateusSessionCount = Util.GetPreferenceAsInt(RATEUS_SESSION_COUNT);
			Util.SetPreferenceAsInt(RATEUS_SESSION_COUNT, ++currentRateusSessionCount);

			ExtensionMethods.SafeInvoke(OnGetUserData);
			return true;
		}
		return false;
	}

	public Game GetGame(){
		return game;
	}
	
	public void SetGame(Game newGame){
		game = newGame;
	}

	/// <summary>
	/// Instant play fixes gType to "instant" and clears the jump flag. On the persistent-socket
	/// path it marks the socket connected right after creating it, sends the join request, and
	/// yields each frame until the first non-poll message or a terminate request. Private games
	/// skip the socket path and load the "game" scene directly.
	/// </summary>
	public IEnumerator PlayInstant()
    {
		Util.LogError("in play instant");
		gType = "instant";
		isjumpteenpatti = false;
		CGP = true;

		if(RuntimeManager.Instance.ShouldCreatePersistentSocket() && !IsPrivateGame())
		{
			isFirstMessageRecieved = false;
			instance.PlayerJoinedMessageRecieved = false;
			if(!GameSocketManager.Instance.IsSocketConnected())
			{
				CreatePersistentSocket(true);
				GameSocketManager.Instance.isSocketConnected = true;
			} 
			
			if(GameSocketManager.Instance.isSocketConnected)
			{
				gType = "instant";
				SendJoinGameRequest();
                while (!isFirstMessageRecieved && !GameSocketManager.Instance.TerminateConnection)
				{
					yield return null;
				}
			}	
        }


        if (IsPrivateGame())
        {
            AsyncOperation ao = Application.LoadLevelAsync("game");
            ao.allowSceneActivation = true;
        }

		yield return null;
    }
	
	/// <summary>
	/// "jump" becomes gType "nolimits" with the jump flag set. An empty name is resolved through
	/// GetVariationGameType. Example: gName "" with the votd flag "jump" gives gType "nolimits" and
	/// isjumpteenpatti true, and a private game would load "game_nolimits".
	/// </summary>
	public IEnumerator PlayVariation(string gName = "")
    {

		Debug.LogError("PLAY VARIATION CALLED, GAME TYPE :: "+gName);
		Util.Log("in play variation");
		gType = gName;
		if(gType == "jump")
        {
			gType = "nolimits";
			isjumpteenpatti = true;
			Debug.LogError("gType :: "+gType+" isJumpTP :: "+isjumpteenpatti);
		}else
		{
			isjumpteenpatti = false;
		}

		if(gType == string.Empty){
			gType = GetVariationGameType();
			if(gType == "jump"){
				isjumpteenpatti = true;
				gType = "nolimits";
			}
		}

		CGP = false;

		if(RuntimeManager.Instance.ShouldCreatePersistentSocket() && !IsPrivateGame()){
			isFirstMessageRecieved = false;
			instance.PlayerJoinedMessageRecieved = false;
			if(!GameSocketManager.Instance.IsSocketConnected()){
				CreatePersistentSocket(true);
				GameSocketManager.Instance.isSocketConnected = true;

			}
			
			if(GameSocketManager.Instance.isSocketConnected){
				// With no name given, the variation is resolved again just before the join request
				// is sent.
				if(gName == string.Empty){
					gType = GetVariationGameType();
					if(gType == "jump"){
						isjumpteenpatti = true;
						gType = "nolimits";
					}
				}
				SendJoinGameRequest();
				while(!isFirstMessageRecieved & !GameSocketManager.Instance.TerminateConnection)
				{
					yield return null;
				}
			}	
		}

		if (IsPrivateGame())
		{
			AsyncOperation ao = Application.LoadLevelAsync("game_" + gType);
			ao.allowSceneActivation = true;
		}
		
		yield return null;
		
	}

	public IEnumerator PlayPrivate(){
		Util.Log("in play private");
		AsyncOperation ao = Application.LoadLevelAsync("game");
		ao.allowSceneActivation = true;
		yield return null;
	}

	/// <summary>
	/// Besides answering, this sets GameSocketManager.PrivateInvite: true for an invited player in
	/// a private game, false for the table creator and for public games. Each call rewrites it.
	/// </summary>
	public bool IsPrivateGame(){
		if(PrivateGameManager.Instance.PrivateGame || InvitationManager.Instance.PrivateGame){
			GameSocketManager.Instance.PrivateInvite = (true);
			if(PrivateGameManager.Instance.Creator) 
				GameSocketManager.Instance.PrivateInvite = (false); 
			return true;
		}
		GameSocketManager.Instance.PrivateInvite = (false);
		return false;
	}

	/// <summary>
	/// gid comes from the active invitation unless a reconnect replaces it with PrevGameId and adds
	/// putback. A private-table creator instead sends lvl from NextGame and has gid removed. After
	/// sending, the invitation state is cleared so the next join does not reuse it.
	/// </summary>
	public void SendJoinGameRequest(){

		Debug.LogError("SENDING GAME JOIN REQUEST");
		Dictionary<string, object> joinData = new Dictionary<string, object>();
        joinData["uid"] = Instance.GetUser().uid;

		if(Instance.fSwitch){
			joinData["fSwitch"] = true;
		}

		if(InvitationManager.Instance.HasInvitation){
			joinData["gid"] = InvitationManager.Instance.GameId;
			joinData["cid"] = InvitationManager.Instance.CID;
		} else {
			joinData["cid"] = Instance.GetUser().uid;
		}

		if(Instance.GType == "nolimits" && Instance.IsJumpTeenPatti){
			joinData["isjump"] = true;
		}

		if(Instance.isGameReloadForReconnect && Instance.PrevGameId != string.Empty)
        {
			Util.Log("In sending game id in joinmsg for reconnect to same table "+ Instance.PrevGameId.ToString());
			joinData["gid"] = Instance.PrevGameId;
			joinData["putback"] = true;
		}

        joinData["gType"] = Instance.GType;
		Debug.LogError("GAMEMANAGER INSTANCE GType :: "+GType);

		// Only no-limit joins carry the boot amount chosen in the boot selector.
		if(Instance.GType == "nolimits")
        {
			joinData["boot"] = Instance.selectedNoLimitBoot;
			Debug.LogError("BOOT FOR NO LIMIT :: "+joinData["boot"]);
		}

		joinData["pvt"] = IsPrivateGame();

		if(IsPrivateGame() && PrivateGameManager.Instance.Creator){
            Util.Log(PrivateGameManager.Instance.NextGame.ToString());
			JsonData g = PrivateGameManager.Instance.NextGame;
			joinData["lvl"] = g["lvl"].ToString();
			if(joinData.ContainsKey("gid")){
				joinData.Remove("gid");
			}
		}

        string msg = Util.ConstructJsonMessage(Message.MESSAGE_JOIN_GAME, joinData, string.Empty);
        GameSocketManager.Instance.SendMessage(msg);
		Debug.LogError("GAMESOCKET MGR SEND MSG :: "+msg);
        InvitationManager.Instance.HasInvitation = false;
        InvitationManager.Instance.CID = string.Empty;
        InvitationManager.Instance.InviterPic = string.Empty;
	}

	/// <summary>
	/// Reads game.BootAmount, so a current Game is required. The uid is passed as the third
	/// argument to ConstructJsonMessage instead of inside the data map.
	/// </summary>
	public void SendCheckForTableRequest()
	{
		Debug.LogError("SENDING SendCheckForTableRequest");
		Dictionary<string, object> joinData = new Dictionary<string, object>();

		joinData["fSwitch"] = true;

		if (Instance.GType == "nolimits" && Instance.IsJumpTeenPatti)
		{
			joinData["isjump"] = true;
		}

		joinData["gType"] = Instance.GType;
		Debug.LogError("GAMEMANAGER INSTANCE GType :: " + GType);
		joinData["boot"] = game.BootAmount.ToString();

		string msg = Util.ConstructJsonMessage(Message.MESSAGE_GAMEACTION_CHECK_FOR_NEW_TABLE, joinData, Instance.GetUser().uid);
		GameSocketManager.Instance.SendMessage(msg);

		Debug.LogError("GAMESOCKET MGR SEND MSG :: " + msg);
    }

    // End of Invitation Manager Methods
	public string BuildURL(string baseUrl, string method, SortedDictionary<string, string> qs){
		qs["udid"] = PlatformGlobals.DeviceId;
		//Do not use reimburse reduction of time as it will mess up the time with network delays
		qs["et"] = Util.UnixTimeNow(60).ToString();

		if(!String.IsNullOrEmpty(appToken)){
			qs["apptoken"] = appToken;
		}
		
		qs["mh"] = Util.GetHash(qs, qs["udid"] + "<hash-salt>" + qs["udid"]);
		return Util.BuildURL(baseUrl, method, qs);
	}
	
	/// <summary>
	/// Same signing steps as BuildURL, but the result is a POST form. Every REST call in this class
	/// goes through it.
	/// </summary>
	public WWWForm BuildPostRequest(SortedDictionary<string, string> qs){
		qs["udid"] = PlatformGlobals.DeviceId;
		//Do not use reimburse reduction of time as it will mess up the time with network delays
		qs["et"] = Util.UnixTimeNow(60).ToString();

		if(!String.IsNullOrEmpty(appToken)){
			qs["apptoken"] = appToken;
		}
		
		qs["mh"] = Util.GetHash(qs, qs["udid"] + "<hash-salt>" + qs["udid"]);
		return Util.BuildPostRequest(qs);
	}
	
	/// <summary>
	/// Clears the load request, then handles each PENDING entry: it starts one timeout coroutine
	/// per entry, and for key 1 it requests invitable friends. Entry states are not changed here.
	/// </summary>
	public void LoadPendingInitActions() {
		shouldLoadInitActions = false;
		
		foreach(KeyValuePair<int, InitActionState> entry in initActions) {
			if(entry.Value != InitActionState.PENDING) continue;
			StartCoroutine(PendingActionsTimeout());
			
			switch(entry.Key) {
			case 1:
				MFSManager.Instance.GetInvitableFriends();
				break;
			}
		}
	}
	
	/// <summary>
	/// After 20 seconds, asks for pending actions to be loaded again.
	/// </summary>
	IEnumerator PendingActionsTimeout() {
		yield return new WaitForSeconds(PENDING_ACTION_TIMEOUT);
		shouldLoadInitActions = true;
	}
	
	/// <summary>
	/// Scans keys from Count-1 down to 0. While key 2 is INIT it waits 0.5 seconds per pass, adds
	/// 0.25 to the timeout and does not move on, so it leaves this loop only when another path
	/// changes key 2's state. Any other INIT key makes the scan wait 0.25 seconds and restart from
	/// the top until the timeout passes 5.0, and then it is forced to PENDING.
	/// </summary>
	IEnumerator LoadLobby() {
        
		int i = initActions.Count -1 ;
		float timeout = 0;
		while(i >= 0) {
			Util.Log("Checking initactions of " + i + " with state : " + initActions[i].ToString());
			
			if(i == 2 && initActions[i] == InitActionState.INIT){
				timeout += 0.25f;
				yield return new WaitForSeconds(0.5f);
			}else{
				if(initActions[i] == InitActionState.INIT){
					if(timeout > INIT_ACTION_MAX_DURATION){
						//forcing this local actions into pending state, so that lobby gets loaded
						shouldLoadInitActions = true;
						initActions[i] = InitActionState.PENDING;
						Util.Log("Forcing initactions of " + i + " with state init to pending");
					}else{
						yield return new WaitForSeconds(0.25f);
						timeout += 0.25f;
						i=initActions.Count-1;
					}
				}
				i--;
			}
		}

		// On a first-run session where the show_ftue flag is absent or true, the ftue_flow value
		// is logged. Flows 1 and 3 also set isNewTable. The lobby is then loaded, and yield break
		// skips the socket setup below.
		JsonData showFtueDialog = RuntimeManager.Instance.GetFlag("show_ftue");
		if(Util.GetPreferenceAsBool("FTUE", false)){
			if(showFtueDialog == null || (bool) showFtueDialog){
				int ftueFlowValue = (int)Util.GetLongFromJsonData(RuntimeManager.Instance.GetFlag("ftue_flow"));
				StatsManager.Instance.LogCountStats("flow","FTUE_flow","","","","",Convert.ToDouble(ftueFlowValue),0,0,0);
				if(ftueFlowValue == 1 || ftueFlowValue == 3){
                    //Don't call ShowFTUEDialog() method here. Call it in Lobby scene, that is in lobby Start() function
					isNewTable = true;
					Application.LoadLevel("lobby");
				}else{
					Application.LoadLevel("lobby");
				}
                yield break;
			}
		}
		if(Util.GetPreferenceAsBool("FTUE", false)){
			Util.SetPreferenceAsBool("FTUE", false);
		}

		// Opens the persistent socket before the lobby loads, if it is not already marked
		// connected.
		if (RuntimeManager.Instance.ShouldCreatePersistentSocket() && !GameSocketManager.Instance.isSocketConnected)
		{
			CreatePersistentSocket(true);
			GameSocketManager.Instance.isSocketConnected = true;
		}

		Application.LoadLevel("lobby");
	}
	
	/// <summary>
	/// While playerInGame is set, only TerminateConnection is cleared. Otherwise the return flags
	/// are set, any error is stored for ShowLobbyError, the lobby is loaded, and the current Game
	/// leaves or closes before its component is destroyed.
	/// </summary>
	public void BackToLobby(string error = "") {
		if(playerInGame){
			GameSocketManager.Instance.TerminateConnection = false;
			return;
		}

		Util.Log("in back to lobby");
		Instance.IsBackToLobby = true;
		instance.EnteredGameFromLobby = true;
		isNewTable = false;
		Instance.isGameReloadForReconnect = false;
		
		if(!error.Equals(string.Empty)){
			lobbyError = error;
		}

		Application.LoadLevel("lobby");
		
		if(game){
			if(RuntimeManager.Instance.ShouldCreatePersistentSocket()){
				game.LeaveGame();
			}else{
				game.CloseGame();
			}
			DestroyImmediate(game);
			game = null;
		}

		InvitationManager.Instance.HasInvitation = false;
		return;
	}
	
	/// <summary>
	/// Shows a stored lobby error once and clears it.
	/// </summary>
	public void ShowLobbyError(){
		if(!lobbyError.Equals(string.Empty)){
			Instance.ShowLobbyBanner(lobbyError);
			lobbyError = string.Empty;
		}
	}
	
	/// <summary>
	/// Picks the prefab: the daily-bonus profile when that amount should show, the no-details
	/// profile for another player at a no-limit table, and the no-daily-bonus profile otherwise.
	/// The dialog is scaled to 0.4.
	/// </summary>
	GameObject CreateProfileDialog(bool shouldShowDBAmount = true, bool userIsMe = true){
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject uiProfile;
		if(shouldShowDBAmount){
			uiProfile = NGUITools.AddChild(root, playerProfile.gameObject);
		}else if(GType == "nolimits" && !userIsMe){
			uiProfile = NGUITools.AddChild(root, playerProfilenodetails.gameObject);
		}else{
			uiProfile = NGUITools.AddChild(root, playerProfilenodb.gameObject);
		}
		uiProfile.transform.localScale = new Vector3(0.4f, 0.4f, 0f);
		return uiProfile;
	}

	public void ShowInviteFriendsDialog()
    {
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiSuggestion = NGUITools.AddChild(root, inviteFriendsDialog.gameObject);
		InviteFriendsManager.Instance.inviteFriendDialog = uiSuggestion;
		uiSuggestion.transform.parent = root.transform;
		uiSuggestion.transform.localPosition = new Vector3(0f,0f,0f);
	}
	
	/// <summary>
	/// An empty id or your own uid opens your profile. It is filled at once when your level data is
	/// cached, or after getleveldata replies. Another player's profile is filled after getuserdata
	/// replies. Nothing opens while a popup is active or before a user exists.
	/// </summary>
	public void ShowProfileDialog(string userId = ""){
		if(isPopupActive()){
			return;
		}
		if(user != null){
			if(user.uid == userId || userId == string.Empty){
				CreateProfileDialog(RuntimeManager.Instance.ShouldShowDailyBonusAmount());
				if(levelConfig.ContainsKey(user.level)){
					DisplayLevelDetails();
				}else{
					StartCoroutine(FetchLevelDetails(userId, user.level, new Action<string, JsonData>(LevelDetailsCallback)));
				}
			}
			else{
				CreateProfileDialog(RuntimeManager.Instance.ShouldShowDailyBonusAmount(),false);
				StartCoroutine(FetchUserDetails(userId, new Action<string, JsonData>(UserDetailsCallback)));
			}
		}

	}
	
	/// <summary>
	/// Opens without the isPopupActive check and passes the target uid and mute choice to the
	/// dialog.
	/// </summary>
	public void ShowMuteConfirmationDialog(string uid, bool mute){

		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiMute = NGUITools.AddChild(root, muteUIDialog.gameObject);
		uiMute.transform.parent = root.transform;
		uiMute.transform.localPosition = new Vector3(0f,0f,0f);
		uiMute.GetComponent<MuteDialogBehavior>().SetParams(uid, mute);
	}

	/// <summary>
	/// True only when rate_us is absent or true, both rateus_fctr_new and rateus_msg are present,
	/// the user has not rated, RATEUS_DONE is false, and the session count has reached
	/// RateUsFlowCount. Example: 2 sessions and no earlier cancel gives a threshold of 2, so it
	/// returns true. Only the presence of the two message flags is checked.
	/// </summary>
	public bool CheckRateUsDialog(){
		JsonData enableRateUs = RuntimeManager.Instance.GetFlag("rate_us");

		JsonData showRateUsDialog = RuntimeManager.Instance.GetFlag("rateus_msg");

		JsonData rateUsOnsessionCount = RuntimeManager.Instance.GetFlag("rateus_fctr_new");

		bool enableRateUsInSettings = true;

		if(enableRateUsInSettings){
			if(enableRateUs == null || (bool) enableRateUs){
				if(rateUsOnsessionCount != null && showRateUsDialog != null  && !user.hasRatedUs() && !Util.GetPreferenceAsBool(RATEUS_DONE, false) && Util.GetPreferenceAsInt(RATEUS_SESSION_COUNT) >= RateUsFlowCount){
					return true;
				}
			}
		}
		return false;
	}

	public void ShowRateUsFlowDialog(){		
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiRateUs = NGUITools.AddChild(root, rateUsFlowDialog.gameObject);
		uiRateUs.transform.parent = root.transform;
		uiRateUs.transform.localPosition = new Vector3(0f,0f,0f);
	}
	
	/// <summary>
	/// Opens even while another popup is active.
	/// </summary>
	public void ShowTwiceIsNiceDialog(){		
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiTwiceisnice = NGUITools.AddChild(root, tinfDialogBehaviour.gameObject);
		uiTwiceisnice.transform.parent = root.transform;
		uiTwiceisnice.transform.localPosition = new Vector3(0f,0f,0f);
	}

	public void ShowFTUEDialog(){
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiFtue = NGUITools.AddChild(root, ftueDialog.gameObject);
		uiFtue.transform.parent = root.transform;
		uiFtue.transform.localPosition = new Vector3(0f,0f,0f);
	}

	/// <summary>
	/// Clears the stored first-run preference and records that the first-run dialog should be
	/// displayed.
	/// </summary>
	public void ClearFtueFlag(){
		displayFtueDialog = true;
		Util.SetPreferenceAsBool("FTUE", false);
	}

	public void ShowMotdDialog(){		
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiMotd = NGUITools.AddChild(root, motdFlowDialog.gameObject);
		uiMotd.transform.parent = root.transform;
		uiMotd.transform.localPosition = new Vector3(0f,0f,0f);
	}

	public bool GetFlag(string flagMember) {
			if(flags.ContainsKey(flagMember)) {
					return flags[flagMember];
					}
              
			return false;
	}

    /// <summary>
    /// Registers the message types treated as game-start messages.
    /// </summary>
    private void SetGameStartMessages()
    {
        GameStartMessages.Add(Message.MESSAGE_GAME_STARTING, true);
        GameStartMessages.Add(Message.MESSAGE_GAME_PROGRESS, true);
        GameStartMessages.Add(Message.MESSAGE_GAME_BROADCAST, true);
        GameStartMessages.Add(Message.MESSAGE_GAME_CHANGETURN, true);
    }


    public void SetFlag(string flagName, bool flag) {
        flags[flagName] = flag;
	}
	
	/// <summary>
	/// Loads the "settings_ui" prefab by name through ResourceManager and adds it under the popup
	/// root.
	/// </summary>
	public void ShowSettingsDialog(bool show = true){
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject uiSettings;
		
		GameObject prefab = ResourceManager.LoadPrefab("settings_ui");
		uiSettings = NGUITools.AddChild(root, prefab);
	}
	
	public void ShowInfoTab(){
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiInfoTab;
		
		Vector3 pos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		float camHeight = UnityEngine.Screen.height;
		float camWidth = UnityEngine.Screen.width;
		pos.x -= camWidth/2;
		pos.y -= camHeight/2;
		
		uiInfoTab = NGUITools.AddChild(root, infoTab.gameObject);
	}
	
	/// <summary>
	/// Requires a current Game. Its main menu panel is hidden by setting alpha to 0 while chat
	/// opens.
	/// </summary>
	public void ShowChatUI(){
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		

		Vector3 pos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		float camHeight = UnityEngine.Screen.height;
		float camWidth = UnityEngine.Screen.width;
		pos.x -= camWidth/2;
		pos.y -= camHeight/2;
		
		GameObject uiChat = NGUITools.AddChild(root, chatUI.gameObject);
		game.mainMenu.GetComponent<UIPanel>().alpha = 0;
	}
	
	/// <summary>
	/// Does nothing in scenes without a BottomBanner object. The copy takes the prefab's local
	/// position.
	/// </summary>
	public void ShowLobbyBottomBanner(string msg, float duration = 8f){
		GameObject root = GameObject.Find("BottomBanner");
		if (root) {
			GameObject uiBanner = NGUITools.AddChild(root, bottomBanner.gameObject);
			uiBanner.transform.localPosition = bottomBanner.gameObject.transform.localPosition;
			LobbyBottomBannerController lbbController = uiBanner.GetComponent<LobbyBottomBannerController>();
			lbbController.ShowText(msg, duration);
		}
	}

	/// <summary>
	/// Opens even over other popups. It is placed at y = 93 with 12-point text.
	/// </summary>
	public void ShowLobbyBanner(string msg, float duration = 5.0f){
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject uiInfoBox = NGUITools.AddChild(root, infoBox.gameObject);
		uiInfoBox.transform.parent = root.transform;
		InfoBox ibController = uiInfoBox.GetComponent<InfoBox>();
		ibController.ShowText(msg, duration);
		uiInfoBox.transform.localPosition = new Vector3(0f,93f,0f);
		uiInfoBox.GetComponentInChildren<UILabel>().fontSize =12;
		
	}
	
	public void ShowTableExitDialog(){
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		NGUITools.AddChild(root, exitDialog.gameObject);
	}
	
	/// <summary>
	/// If the connect overlay is up, a request to exit only asks that overlay to close.
	/// </summary>
	public void ShowExitOptionsDialog(){
		var connectOverlay = GameObject.Find("connect_overlay(Clone)");
		if(connectOverlay)
		{
			connectOverlay.gameObject.SendMessage("ClosePopup", null,  SendMessageOptions.DontRequireReceiver);
			return;
		}

		if(isPopupActive()){
			return;
		}

		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject exitDialog = NGUITools.AddChild(root, exitOptionsDialog.gameObject);
		exitDialog.transform.parent = root.transform;
		exitDialog.transform.localPosition = new Vector3(0f,0f,0f);
	}
	
	/// <summary>
	/// Ordinary toasts are independent, so several can be on screen at once. The fblogin path
	/// closes the previous fblogin toast and keeps the new one in toGlobal.
	/// </summary>
	public void ShowToaster(string msg, float duration = 1f, float closeAfter = 2f, bool fblogin = false){

		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiToast = NGUITools.AddChild(root, toaster.gameObject);
		uiToast.transform.parent = root.transform;
		if(!fblogin){
			Toaster toastBehavior = uiToast.GetComponent<Toaster>();
			toastBehavior.ShowToaster(msg, duration, closeAfter);
			uiToast.transform.localScale = new Vector3(0.55f, 0.55f, 0f);
		}
		//Local instance for facebook login
		if(fblogin){
			if(toGlobal != null){
				toGlobal.CloseToaster();
				toGlobal = null;
			}
			toGlobal = uiToast.GetComponent<Toaster>();
			toGlobal.ShowToaster(msg, duration, closeAfter);
			uiToast.transform.localScale = new Vector3(0.55f, 0.55f, 0f);

		}
	}

	/// <summary>
	/// Returns "free" only for ONLYBUY earning with no sale running, and "above" otherwise. The
	/// value fills the low-chip message template.
	/// </summary>
	private string GetEarningModeStringForLCB(){
		if(GetRunTimeEarningActivity() == EarningActivity.ONLYBUY && !paymentsMgr.IsSaleOn())
			return "free";
		else 
			return "above";
	}

	/// <summary>
	/// Fires at most once per flag. Only a loss counts: for example, starting the session with 1000
	/// chips and now holding 400 gives -600, a ratio of 0.6 ≥ 0.5, so the blink is notified and the
	/// flag is set.
	/// </summary>
	public void CheckStarterPackBlinkTrigger(StarterPackTriggerFlags flag){
		if (Globals.StarerFlags[flag]) {
			return;
		}
		double iapAmount = user.ChipsCur - user.sessionStartChips;
		if (iapAmount < 0) {
			double lossRatio = Math.Abs(iapAmount)/ user.sessionStartChips;		
				Debug.LogError("Chiploss ratio is " +lossRatio );
			if (lossRatio >= 0.5) {
				NotificationManager.Instance.Notify (GameEvent.STARTER_PACK_BLINK, null);
				Globals.StarerFlags [flag] = true;
			}	
		}
	}
	
	/// <summary>
	/// Fires at most once per flag and needs the lcb_cutoff flag and level data for the user's
	/// level. Example: cutoff 0.8, session start 10000 and level starting balance 5000 give
	/// thresholds of 2000 and 1000. Chips ≤ 2000 or &lt; 1000 trigger it.
	/// </summary>
	public void CheckLowChipBalance(GameFlags lcbValues){
		if(Globals.Flags[lcbValues])
			return;
		
		JsonData lcbFlag = RuntimeManager.Instance.GetFlag("lcb_cutoff");
		double LCB_Percentage = (double) lcbFlag;
		double chipsAlert = LCB_Percentage * user.sessionStartChips;
		double levelAlert = LCB_Percentage * GetLevelData(user.level).startingBal;
		chipsAlert = user.sessionStartChips - chipsAlert;
		levelAlert = GetLevelData(user.level).startingBal - levelAlert;
		
		if(chipsAlert >= user.ChipsCur || user.ChipsCur < levelAlert){
			// The alert runs only for users with enough valid invitable friends or for anonymous
			// users.
			if(MFSManager.Instance.GetValidInvitableFriendsCount() >= Globals.DEFAULT_INVITE_COUNT || LoginManager.Instance.LoginNetwork == LoginType.ANON){
				GameObject free_Chips_gift_button = GameObject.Find("chips");
				ChipsButtonBehavior chipsButtonBehavior = free_Chips_gift_button.GetComponent<ChipsButtonBehavior>();
				chipsButtonBehavior.DoFreeChipsAnim();
                base.StartCoroutine(PlayLCBSound());
				Globals.Flags[GameFlags.GAME_FLAG_IN_LCB_MODE] = (true);
				
				string message = ResourceManager.Get(ResourceConstants.LOW_CHIP_MESSAGE_SKELETON,new string[]{"interaction_mode",GetEarningModeStringForLCB()});
				// In-game flags show the message through the table dealer animation. Lobby flags
				// show a 7 second banner instead.
				if(lcbValues == GameFlags.GAME_FLAG_SHOWN_GAME_LCB || lcbValues == GameFlags.GAME_FLAG_SHOWN_VARIATION_LCB)
				{
					game.SendMessage("DealerLcbAnimation",message);
				}else{
					ShowLobbyBanner(message, 7.0f);
				}
				StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate ,  Instance.GetLoadedLevelName()  ,"lcb","display",string.Empty,string.Empty,user.level, 0,(long)user.ChipsCur,0));
				Globals.Flags[lcbValues] = (true);
			}
		}
	}

	/// <summary>
	/// Plays the low-chip sound three times, one second apart.
	/// </summary>
	public IEnumerator PlayLCBSound()
    {
		int sfxCount = 1;
        while (sfxCount <= 3)
        {
            SoundManager.Instance.PlaySound("sfx/LcbSound");
            yield return new WaitForSeconds(1f);

            sfxCount++;
        }
    }

    public GameObject marketDialogGameObj = null;

	/// <summary>
	/// overidePopup allows the market to open over another popup. The new instance is kept in
	/// marketDialogGameObj. The tab is assigned before ShowTab so the right tab renders, and the
	/// current low-chip mode is passed on.
	/// </summary>
	public void ShowMarketDialog(string dialogMsg = "", bool overidePopup = false,MarketTab en = MarketTab.BUYCHIPSTAB) {

		Debug.Log("CALLING SHOW MARKET DIALOG");
		if(isPopupActive() && !overidePopup){
			return;
		}

		GameObject root = GameObject.Find("PopupPanel"); 
		if(!root)
			root = GameObject.Find("UI Root");
		var marketPlaceCameraOffset = Camera.main.WorldToScreenPoint(gameObject.transform.position);
		float camHeight = UnityEngine.Screen.height;
		float camWidth = UnityEngine.Screen.width;
		marketPlaceCameraOffset.x -= camWidth/2;
		marketPlaceCameraOffset.y -= camHeight/2;

		GameObject uiMarketPlace = NGUITools.AddChild(root, marketDialog.gameObject);
		uiMarketPlace.transform.parent = root.transform;
		marketDialogGameObj = uiMarketPlace;


		MarketPlaceController marketPlaceController = uiMarketPlace.GetComponent<MarketPlaceController>();

		marketPlaceController.Oor_Message = dialogMsg;
		marketPlaceController.CurrentTab = en;
		marketPlaceController.ShowTab(dialogMsg);
		MFSManager.Instance.lcbMode = Globals.Flags[GameFlags.GAME_FLAG_IN_LCB_MODE];
        
		Util.Log("Trigger End");
		ExtensionMethods.SafeInvoke(OnViewMarketPlace);
	}

	/// <summary>
	/// Vibrates if the vibration preference is on, clears the out-of-chips trigger and plays the
	/// turn alert.
	/// </summary>
	public void UpdateMyTurn()
    {
		if(PlayVibration)
			Handheld.Vibrate();
		
		OORType = OORTrigger.NONE;
		SoundManager.Instance.PlaySound("sfx/PlayerTurnAlert");
	}
	
	/// <summary>
	/// Requests data for the given level. Only the current user's uid and the level are sent.
	/// </summary>
	public IEnumerator FetchLevelDetails(string userId, uint level, Action<string, JsonData> callback){
		string baseUrl = Globals.GetRestEndPoint();
		string method = "getleveldata";
		SortedDictionary<string, string> qs = new SortedDictionary<string, string>();
		qs.Add("uid",  user.uid);
		qs.Add("level",  level.ToString());
		WWWForm f = Instance.BuildPostRequest(qs);
		return Util.DoPost (baseUrl + method , f, callback, true); 
	}

	/// <summary>
	/// The current Game leaves or closes but is not destroyed here. fSwitch is set for the next
	/// join, and the load flags record what to reopen after the lobby scene loads: instant clears
	/// isVariation, jump sets isLoadJump, and any other type sets isLoadNoLimits.
	/// </summary>
	public void ReloadGameNewTable()
	{
		isNewTable = true;
		var currentGameType = gType;

		if (RuntimeManager.Instance.ShouldCreatePersistentSocket())
		{
			Debug.LogError("INSIDE RELOAD GAME NEW TABLE, LEAVE GAME CALLED");
			game.LeaveGame();
		}
		else
		{
			Debug.LogError("INSIDE RELOAD GAME NEW TABLE, CLOSE GAME CALLED");
			game.CloseGame();
		}

		fSwitch = true;

		if(currentGameType == "instant" || currentGameType == "instant")
		{
			isVariation = false;

		}else if(currentGameType == "nolimits" && IsJumpTeenPatti)
		{
			isVariation = true;
			isLoadJump = true;
			isLoadNoLimits = false;
		}else
		{
			isVariation = true;
			isLoadNoLimits = true;
			isLoadJump = false;
		}

		SceneManager.LoadScene("lobby");
		Debug.LogError("RELOADING SCENE WITH FLAG, VARIATION GAME TYPE :: "+currentGameType);
    }

	/// <summary>
	/// The game type is captured before teardown and the matching Play* coroutine is started again.
	/// With no type, playerInGame is cleared first so that BackToLobby does not return early, and
	/// the socket's terminate reason is shown.
	/// </summary>
	public void ReloadGameForReconnect(){
		string gameType = gType;
		if(game){
			if(RuntimeManager.Instance.ShouldCreatePersistentSocket()){
				game.LeaveGame();
			}else{
				game.CloseGame();
			}
			DestroyImmediate(game);
			game = null;
		}

		if(gameType != string.Empty) {
			if(gameType == "instant" || gameType == "instant"){
				StartCoroutine(PlayInstant());
			}else if(gameType == "nolimits" && IsJumpTeenPatti){
				StartCoroutine(PlayVariation("jump"));
			}else {
				StartCoroutine(PlayVariation(gameType));
			}
		}else {
			playerInGame = false;
			BackToLobby(GameSocketManager.Instance.TerminateReason);
			
		}
  	}

	/// <summary>
	/// The reply body is not used. On success the open profile is redrawn from the cached user.
	/// </summary>
	public void LevelDetailsCallback(String msg, JsonData jData){
		if(msg == "success"){
			DisplayLevelDetails();
		}
	}

	/// <summary>
	/// Looks for the profile variant that matches the current daily-bonus setting. It does nothing
	/// if that dialog has already been closed.
	/// </summary>
	private void DisplayLevelDetails(){
		GameObject uiProfile;
		bool shouldShowDBAmount = RuntimeManager.Instance.ShouldShowDailyBonusAmount();
		if(shouldShowDBAmount){
			uiProfile = GameObject.Find("player_stats_ui(Clone)");
		}else{
			uiProfile = GameObject.Find("player_stats_ui_nodb(Clone)");
		}
		if(!uiProfile){
			return;
		}
		ProfileController pcontroller = uiProfile.GetComponent<ProfileController>();

		pcontroller.UpdateUserDetails(user);
		
	}
	
	/// <summary>
	/// ruid is the requester, guid is the profile being viewed, and short=1 is sent with the
	/// request.
	/// </summary>
	public IEnumerator FetchUserDetails(string userId, Action<string, JsonData> callback){
		string baseUrl = Globals.GetRestEndPoint();
		string method = "getuserdata";
		SortedDictionary<string, string> qs = new SortedDictionary<string, string>();
		qs.Add("ruid",  user.uid);
		qs.Add("guid",  userId);
		qs.Add("short",  "1");
		WWWForm f = Instance.BuildPostRequest(qs);
		return Util.DoPost (baseUrl + method , f, callback, true); 
	}
	
	/// <summary>
	/// Tries the three profile variants in turn and fills whichever is open. It does nothing if
	/// none is open.
	/// </summary>
	private void UserDetailsCallback(String msg, JsonData jData){
		GameObject uiProfile = GameObject.Find("player_stats_ui(Clone)");
		if(!uiProfile){
			uiProfile = GameObject.Find("player_stats_ui_nodb(Clone)");
		}
        if (!uiProfile)
        {
			uiProfile = GameObject.Find("player_stats_ui_nodetails(Clone)");
        }
		if(!uiProfile){
			return;
		}
		ProfileController pcontroller = uiProfile.GetComponent<ProfileController>();
		
		pcontroller.UpdateUserShortDetails(jData["Data"]);	
	}
	
	/// <summary>
	/// Returns cached data, or null for an unknown level while recording that level once in
	/// fetchingLevelConfig.
	/// </summary>
	public LevelData GetLevelData(uint level){
		if(levelConfig.ContainsKey(level)){
			return levelConfig[level];
		}else{
			if(!fetchingLevelConfig.Contains(level)){
				fetchingLevelConfig.Add(level);
			}
		}
		return null;
	}
	
	/// <summary>
	/// Sends methodName to every object with the given tag and to all of its children. Receivers
	/// are optional.
	/// </summary>
	public void GeneralBroadcaster(string tagName, string methodName){
		GameObject[] tagged = GameObject.FindGameObjectsWithTag(tagName);
		foreach(GameObject go in tagged){
			if(go) go.gameObject.BroadcastMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
		}
	}


	// Function to send broadcast to Free Gift Buttom
	public void DealerDanceBroadcast(bool disableButton = false){
	
		// Finding gift butoon in Level UI (Bottom)
		GameObject[] tagged = GameObject.FindGameObjectsWithTag("GiftButton");

		foreach(GameObject go in tagged){
			go.gameObject.BroadcastMessage("CheckFreeGift", "100",SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Refreshes every UserListener-tagged object, and by default also triggers its lobby IAP
	/// animation.
	/// </summary>
	public void UpdateUserBroadcast(bool showIAP = true){
		GameObject[] tagged = GameObject.FindGameObjectsWithTag("UserListener");
		foreach(GameObject go in tagged){
			if(go){
				go.gameObject.BroadcastMessage("UpdateUserData", null, SendMessageOptions.DontRequireReceiver);
				if(showIAP){
					go.gameObject.BroadcastMessage("ShowIAPAnimationInLobby", null, SendMessageOptions.DontRequireReceiver);	
				}
			}
		}
	}
	
	public void ShowLevelUpAnimation(){
		if(playerLevelledUp)
			StartCoroutine(CommonBehavior.Instance.ShowLevelUpAnimation());
	}
	
	/// <summary>
	/// Plays the in-game animation with an amount of 0, then refreshes user listeners.
	/// </summary>
	public void ShowIAPAnimation(Action<JsonData> callback= null, JsonData data = null) {
		ShowInGameIAPAnimation(0,callback,data);
		UpdateUserBroadcast();
	}
	
	/// <summary>
	/// Runs only when GetLoadedLevelName reports "game" or a "game_" scene, and needs the current
	/// Game's playerMe.
	/// </summary>
	public void ShowInGameIAPAnimation(double amount=0,Action<JsonData> callback= null, JsonData data = null){
		string levelName = Instance.GetLoadedLevelName();
		if(levelName == "game" || levelName.StartsWith("game_")){
			game.playerMe.PlayerShowIAPAnimation(amount,null, callback, data);
		}
	}
	
	/// <summary>
	/// A positive bonus is stored and taken off the current chips, with a floor of zero. For
	/// example, 5000 chips with a 1000 bonus become 4000, and 500 chips become 0.
	/// </summary>
	private void CheckForDailyBonus(double db){
		if(db>0){
			dailyBonus = db;
			if(user.ChipsCur > dailyBonus)
				user.ChipsCur -= dailyBonus;
			else
				user.ChipsCur = 0;
		}
	}
	
	/// <summary>
	/// Does nothing when no level data has been loaded. A later entry for the same level replaces
	/// an earlier one.
	/// </summary>
	public void InitLevelConfig(){
		if(LevelConfigManager.LEVEL_DATA_INFO != null){
			foreach(string[]level in LevelConfigManager.LEVEL_DATA_INFO){
				LevelData lev = LevelData.ToObject(level);
				levelConfig[lev.level] = lev;
			}
		}
	}
	
	/// <summary>
	/// Example: 1,000,000 received when realtime was 10 seconds, asked at 70 seconds, gives
	/// 1,000,060. Seconds are whole, because both times are truncated to ulong.
	/// </summary>
	public ulong GetServerTime(){
		return serverTime - startTime + (ulong)Time.realtimeSinceStartup;
	}
	
	public void SetServerTime(ulong st){
		serverTime = st;
		startTime = (ulong)Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// The prefab must carry a NoLimitBootSelectionController, which is given gameName. The dialog
	/// keeps the prefab's local position.
	/// </summary>
	public void ShowDialog(GameObject prefab, string gameName = ""){
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject uiMain;
		uiMain = NGUITools.AddChild(root, prefab);
		uiMain.transform.parent = root.transform;
		uiMain.transform.localPosition = prefab.transform.localPosition;
		uiMain.GetComponent<NoLimitBootSelectionController>().SetGameTypeOfTheSelector(gameName);
	}

    /// <summary>
    /// Logs the buy-chips view with the current trigger and boot amount. The market opens only when
    /// a message is supplied.
    /// </summary>
    public void HandleOORFlow(string msg = "")
    {
		StatsManager.Instance.LogCountStats("flow", GType, CheckNormalOrOOR() ,"buy chips", "view", "", (int)Instance.OORType, StatsManager.Instance.GetBootAmountForStats() ,0,0);

		marketDialogMode = MarketTab.BUYCHIPSTAB;
		if (msg != string.Empty)
		{
			StarterPackManager.Instance.ShowMarket(msg);
		}
	} 

	/// <summary>
	/// Reuses the table-exit prefab as a yes/no dialog with the given message and callbacks.
	/// </summary>
	public void ShowConfirmationDialog(string msg, Action yesCallback, Action noCallback){
		if(isPopupActive())
		{
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject uiExit = NGUITools.AddChild(root, exitDialog.gameObject);
		uiExit.GetComponent<ExitToLobby>().LoadDialog(msg, yesCallback, noCallback, true,false);
	}
	
	/// <summary>
	/// True while any active object is tagged "Popup". Most Show* methods use it to avoid stacking
	/// dialogs.
	/// </summary>
	public bool isPopupActive(){
		GameObject[] popUp = GameObject.FindGameObjectsWithTag("Popup");
		if(popUp.Length >0)
			return true;
		else 
			return false;
	}
	
	/// <summary>
	/// The remote votd flag wins over vod, and "555" is the fallback. A variation is returned only
	/// if its game scene is in the build. For "jump", game_nolimits is checked first. Example: votd
	/// "mufli" with game_mufli present returns "mufli". Flag values must be strings.
	/// </summary>
	public string GetVariationGameType(){
		// Remote flag has higher priority
		JsonData votd = RuntimeManager.Instance.GetFlag("votd");
		if(votd != null){
			string variation = (string) votd;
			if(variation == "jump"){
				string jumpScene = "nolimits";
				if(Application.CanStreamedLevelBeLoaded("game_"+jumpScene)){
					return variation;
				}
			}
			if(Application.CanStreamedLevelBeLoaded("game_"+variation)){
				return variation;
			}
		}

		JsonData vod = RuntimeManager.Instance.GetFlag("vod");
		if(vod != null){
			string variation = (string) vod;
			if(variation == "jump"){
				string jumpScene = "nolimits";
				if(Application.CanStreamedLevelBeLoaded("game_"+jumpScene)){
					return variation;
				}
			}
			if(Application.CanStreamedLevelBeLoaded("game_"+variation)){
				return variation;
			}
		}

		return "555";
	}

	/// <summary>
	/// Tears down any current Game, then sets the lobby reload flags for the invited game type.
	/// Invites of other types get only the teardown.
	/// </summary>
	public void JoinGame(){
        if (game != null)
        {
			if (RuntimeManager.Instance.ShouldCreatePersistentSocket())
			{
				game.LeaveGame();
			}
			else
			{
				game.CloseGame();
			}
			DestroyImmediate(game);
			game = null;
		}
		Debug.LogError("GTYPE AT JOINGAME INVITATIONMANAGER, RELOAD SCENE :: "+InvitationManager.Instance.GType);
		if(InvitationManager.Instance.GType == "instant")
		{
			Instance.isNewTable = true;
			Instance.isVariation = false;
			Application.LoadLevel("lobby");

        }else if(InvitationManager.Instance.GType == "nolimits" && !InvitationManager.Instance.IsJumpTP)
        {
			Instance.isNewTable = true;
			Instance.isVariation = true;
			instance.isLoadNoLimits = true;
			Application.LoadLevel("lobby");
        } else if(InvitationManager.Instance.IsJumpTP)
		{
			Instance.isNewTable = true;
			Instance.isVariation = true;
			instance.isLoadJump = true;
			Application.LoadLevel("lobby");
		}
  	} 
	
	
	/// <summary>
	/// Clears every invite field copied into InvitationManager by ProcessNextInvite.
	/// </summary>
	public void ResetInviteSettings(){
        InvitationManager.Instance.GameId = string.Empty;
        InvitationManager.Instance.GType = string.Empty;
        InvitationManager.Instance.PrivateGame = false;
        InvitationManager.Instance.HasInvitation = false;
        InvitationManager.Instance.CID = string.Empty;
        InvitationManager.Instance.Inviter = string.Empty;
        InvitationManager.Instance.InviterPic = string.Empty;
        InvitationManager.Instance.IsJumpTP = false;
	}

	/// <summary>
	/// Returns the manager and PrivateGameManager to public-table defaults. A migration wait is
	/// kept, so a held invite survives the reset.
	/// </summary>
	public void ResetGamePrivateSettings() {
		if(HasPendingInvite != InviteState.INVITE_MIGRATION_WAIT){ 
			HasPendingInvite = InviteState.INVITE_NONE;
		}
		GameId = string.Empty;
		CGP = true;
		GType = string.Empty;
		PrivateGameManager.Instance.Creator = false;
		PrivateGameManager.Instance.PrivateGame = false;
		PrivateGameManager.Instance.NextGame = null;
		if(Instance.GetUser() != null)
			PrivateGameManager.Instance.GameLevel = (int)Instance.GetUser().level;
		PrivateGameManager.Instance.SelectStakesLocked = false;
		PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_NONE;
		PrivateGameManager.Instance.FirstLoad = true;
		PrivateGameManager.Instance.AdminMsg = string.Empty;
		PrivateGameManager.Instance.AdminName = string.Empty;
		PrivateGameManager.Instance.AdminPic = string.Empty;
	}

	public void ResetInviteAndPrivateSettings() {
		ResetInviteSettings();
		ResetGamePrivateSettings();
	}

	/// <summary>
	/// Users who are not anonymous always have access. For anonymous users, a missing
	/// private_table_all flag or a boolean false denies access, and any other value grants it.
	/// </summary>
	public bool HasPrivateTableAccessForUser(){
		if(LoginManager.Instance.LoginNetwork == LoginType.ANON){
			JsonData isPrivateAllowedForGuest = RuntimeManager.Instance.GetFlag("private_table_all");
			if(isPrivateAllowedForGuest == null || (isPrivateAllowedForGuest.IsBoolean && !(bool)isPrivateAllowedForGuest))
				return false; 
			else 
				return true;
		}
		return true;
	
	}

	/// <summary>
	/// Drops the held invite only while a migration wait is active.
	/// </summary>
	public void DequeueInviteOnMigrateFail(){
		if(HasPendingInvite == InviteState.INVITE_MIGRATION_WAIT){
			HasPendingInvite = InviteState.INVITE_NONE;
            InvitationManager.Instance.Dequeue();
            ResetInviteSettings();
        }
	}
	
	/// <summary>
	/// Matches the earning_activity flag ignoring case. FB is returned when the flag is absent or
	/// unrecognised.
	/// </summary>
	public EarningActivity GetRunTimeEarningActivity(){
		JsonData activity = RuntimeManager.Instance.GetFlag("earning_activity");
		if(activity == null)
			return EarningActivity.FB;
		string v = (string)activity;
		switch(v.ToLower()){
            case "fb":
                return EarningActivity.FB;
            case "onlybuy":
                return EarningActivity.ONLYBUY;
            case "active_video":
                return EarningActivity.ACTIVE_VIDEO;
            case "all":
                return EarningActivity.ALL;
		}
		return EarningActivity.FB;
	}

	/// <summary>
	/// isPurchase applies to one grant only: it is added to the request and then cleared.
	/// </summary>
	public void GrantChipsToUser(double addChips,Action<string, JsonData> callback) {
		string baseUrl = Globals.GetRestEndPoint();
		string method = "grantchips";
		SortedDictionary<string, string> qs = new SortedDictionary<string, string>();
		qs.Add("uid",  GetUser().uid);
		qs.Add("chips",  addChips.ToString());
		if (isPurchase) {
			qs.Add ("isPurchase", "true");
			instance.isPurchase = false;
		}
		WWWForm f = Instance.BuildPostRequest(qs);
		StartCoroutine(Util.DoPost(baseUrl + method, f, callback, true));
	}

	/// <summary>
	/// Adds the connect overlay unless another popup is already up.
	/// </summary>
	public void CreateConnectOverlay(){
		if(isPopupActive()){
			return;
		}
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		GameObject go = NGUITools.AddChild(root, connectOverlay);
	}
	/// <summary>
	/// Deactivates the overlay before destroying it, so it disappears this frame.
	/// </summary>
	public void DestroyConnectOverlay(){

		GameObject gamostartdialog = GameObject.Find("connect_overlay(Clone)");
		if(gamostartdialog){
			Util.SetActive(gamostartdialog, false);
			Destroy(gamostartdialog);
		}
	}

	/// <summary>
	/// Skipped only when the player is rejoining the same game id and a popup is already showing.
	/// </summary>
	public void ShowGameStartDialog() {
		if(instance.PrevGameId == instance.GameId && isPopupActive()){
			return;
		}

		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject go = NGUITools.AddChild(root, gameStartDialog.gameObject);
		go.GetComponent<GameInfoDialogBehavior>().LoadGameInfo("Syncing with Players ...", null, 25);
	}
	

	public void DestroyGameStartDialog(){
		
		GameObject gamostartdialog = GameObject.Find("game_info_dialog(Clone)");
		if(gamostartdialog){
			Util.SetActive(gamostartdialog, false);
			Destroy(gamostartdialog);
		}
	}
	
	/// <summary>
	/// Maps the action label to an out-of-chips trigger. Any unlisted label becomes PLAY.
	/// </summary>
	public void SetOORTrigger(string action){
		OORTrigger oorTrigger = OORTrigger.PLAY;
		if(action == "Chaal")
			oorTrigger = OORTrigger.CHAAL;
		else if(action == "Tip")
			oorTrigger = OORTrigger.TIP;
		else if(action == "Blind")
			oorTrigger = OORTrigger.BLIND;
		else if(action == "Sideshow")
			oorTrigger = OORTrigger.SIDESHOW;
		else if(action == "Show")
			oorTrigger = OORTrigger.SHOW;
		else if(action == "Gift")
			oorTrigger = OORTrigger.GIFT;
		else if(action == "Flexi")
			oorTrigger = OORTrigger.FLEXI;
		else if(action == "Boot Amount")
			oorTrigger = OORTrigger.BOOT;
		
		this.oorTrigger = oorTrigger;
	}
	
	
	/// <summary>
	/// When isReloadGameRC is set, the dialog is created without a message and the flag is cleared,
	/// so only one suppression happens. The coroutine then waits 2 seconds and ends.
	/// </summary>
	public IEnumerator showCannotCreateNewTableUI()
	{
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject gamostartdialog = NGUITools.AddChild(root, gameStartDialog.gameObject);

		if(!isReloadGameRC){
			if(isjumpteenpatti){
				gamostartdialog.GetComponent<GameInfoDialogBehavior>().LoadGameInfo("Cant jump, only one table available", null, 18);
			}else{
				gamostartdialog.GetComponent<GameInfoDialogBehavior>().LoadGameInfo("Only one table available", null, 18);
			}
        }else{
			Debug.LogError("Reload Game RC, dont show one table msg");
			isReloadGameRC = false;
		}
		yield return new WaitForSeconds(2);
    }


	/// <summary>
	/// Shows the new-table notice for 3 seconds, then asks the caller to show the default start
	/// info.
	/// </summary>
	public IEnumerator showReconnectedToNewTableUI(Action<GameInfoType> ShowTableInfo)
	{
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		
		GameObject gamostartdialog = NGUITools.AddChild(root, gameStartDialog.gameObject);

		gamostartdialog.GetComponent<GameInfoDialogBehavior>().LoadGameInfo("Bad connectivity. Joining a new table", null, 18);
		
		yield return new WaitForSeconds(3);

		ShowTableInfo (GameInfoType.GAME_DEFAULT_START);
	}

	public void ShowLoadNewTableUI() {
		GameObject root = GameObject.Find("PopupPanel");
		if(!root)
			root = GameObject.Find("UI Root");
		NGUITools.AddChild(root, newTableMessage);
	}
	public void DestroyLoadNewTableUI() {
		GameObject loadnewtableui = GameObject.Find("loading_new_table_ui(Clone)");
		if(loadnewtableui){
			Util.SetActive(loadnewtableui, false);
			Destroy(loadnewtableui);
		}
	}

	/// <summary>
	/// Socket events reach the Game only while isInGame is set.
	/// </summary>
	public void onOpen() {
		if(isInGame){
			Instance.GetGame().onOpen();
		}
	}

	/// <summary>
	/// A poll message marks the socket connected. The first message of any other type sets
	/// isFirstMessageRecieved, which ends the wait loops in PlayInstant and PlayVariation. Poll
	/// messages are forwarded to the Game as well.
	/// </summary>
	public void onMessage(JsonData data) {
		if((int)data["Msg"] == (int)Message.MESSAGE_POLL) {
			GameSocketManager.Instance.isSocketConnected = true;
		} else if(!isFirstMessageRecieved){
			isFirstMessageRecieved = true;
		}
		
		if(isInGame){
			game.onMessage(data);
		}

	}


	public void onPingRecieved(){
		if(isInGame){
			game.onPingRecieved();
		}
	}
	
	/// <summary>
	/// Clearing the connected flag makes the next Play* call create a new socket.
	/// </summary>
	void onClose(){ 
		GameSocketManager.Instance.isSocketConnected = false;
		if(isInGame){
			game.onClose();
		} 
	}
	//while error connecting
	void onError() {
		if(isInGame){
			game.onError();
		}
	}

	/// <summary>
	/// Jump play is stored as the "nolimits" type with the jump flag set, so both must hold.
	/// </summary>
	public bool isJumpTeenPatti()
    {
		if(GType == "nolimits" && IsJumpTeenPatti)
		{
			return true;
		}else
		{
			return false;
		}
	}

	/// <summary>
	/// While the lobby scene is loaded and a game type is selected, this returns the scene that
	/// type uses. For example, "instant" gives "game" and "mufli" gives "game_mufli". With no type
	/// it returns "lobby". Outside the lobby it returns the real scene name.
	/// </summary>
	public string GetLoadedLevelName()
    {
		if(Application.loadedLevelName == "lobby")
        {
			if(gType == "instant")
			{
				return "game";
			}else if(gType == string.Empty){
				return "lobby";
			}
			else
			{
				return "game_"+gType;
			}

		}else
		{
			return Application.loadedLevelName;
		}
	}

}
