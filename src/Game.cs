/*
 * Runs one card-table scene. It hooks into the shared socket manager and takes one queued server
 * message per frame through ProcessMessage. Each message goes to GameSocketManager.Dispatch, and
 * SetCallbacks subscribes one handler per message type to that manager's static events. The
 * handlers update the shared table fields (pot, betAmount, state, turnUid) and the seat views, and
 * button taps are turned into JSON messages sent back through SendData. Server snapshots pass
 * through UpdateGameData, which copies the scalar fields and then gives each player entry to a
 * seat found by rotating server positions around the local player's seat. While the app is in the
 * background, QueueMessage applies a reduced set of messages without animations. Animation
 * coroutines set shouldStopProcessing so UpdateGame stops draining the queue until they finish,
 * and the winner handler also starts a four-second timer that clears the flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;


/// <summary>
/// MonoBehaviour for the table scene. IDisposable is used to remove the insurance-expiry observer,
/// and IReceiver supplies OnNotify for that event.
/// </summary>
public class Game : MonoBehaviour, IDisposable, IReceiver {
	// misc
	public GameObject gameMenu;
	public Toaster toaster;
	
	// Players
	public const int MAX_SEAT_POSITION = 5;
	/// <summary>
	/// Seats run from 1 to 5. findPreviousPlayer and UpdatePlayerData use the same bounds as
	/// literals rather than these constants.
	/// </summary>
	public const int MIN_SEAT_POSITION = 1;
	/// <summary>
	/// Local user's seat view. SetupMe moves it into display position 3, which playerDummy holds
	/// until the local user has joined.
	/// </summary>
	public Player playerMe;
	public Player playerOther1;
	public Player playerOther2;
	public Player playerOther3;
	public Player playerOther4;
	/// <summary>
	/// Placeholder for the centre seat before the local player has a seat. It is not in the players
	/// list, so GetPlayer checks it separately, and the status and count loops skip it.
	/// </summary>
	public Player playerDummy;

	// game menu
	public UIWidget chaalBtn;
	/// <summary>
	/// The action buttons are registered by name in gameActionBtnGrp by SetGameHandlers. Their
	/// GameObject names (blind_btn, chaal_btn, pack_btn, show_btn, sideshow_btn) select the branch
	/// in DoGameAction.
	/// </summary>
	public UIWidget packBtn;
	public UIWidget showBtn;
	public UIWidget blindBtn;
	public UIWidget sideshowBtn;
	public UIWidget settingBtn;
	/// <summary>
	/// Shows the user's level. Awake and InitializeGame both write it.
	/// </summary>
	public UILabel levelText;

	// mics ui
	public InfoBoxController infoBox;
	public TableInfoDialogBehavior tableinfo;
	public GameObject mainMenu;
	// Dealer
	public Dealer dealer;

	// betting
	public BetController betController;

	/// <summary>
	/// Draws the pot chips. Handlers call UpdateChips(pot, totalPot) after pot changes and Reset
	/// between games.
	/// </summary>
	public PotHandler potHandler;

	// global info
	protected double bootAmount;
	/// <summary>
	/// Cap applied to both bubble amounts in UpdateBetAmount and compared with the remaining pot
	/// room in ShouldEnableSideshowButton. It is set from each snapshot.
	/// </summary>
	protected double maxChaal;
	/// <summary>
	/// Pot limit from the snapshot's tp field. It is compared with pot in ShouldEnableShowButton
	/// and ShouldEnableSideshowButton.
	/// </summary>
	protected double totalPot;
	/// <summary>
	/// Chips in the current pot. Each snapshot overwrites it, and incoming blind, chaal and
	/// sideshow bets add to it locally so the display stays current between snapshots.
	/// </summary>
	protected double pot;
	/// <summary>
	/// Server game state as an unsigned number, compared with GameState values. ResetGame sets it
	/// to 0, and the background no-players and waiting cases set it to 1.
	/// </summary>
	protected uint state;
	/// <summary>
	/// Game id from the last snapshot. It stays null until the first snapshot, which keeps
	/// UpdateGame from processing invites before that.
	/// </summary>
	protected string gid;
	/// <summary>
	/// Uid whose turn it is. An empty value means no turn, and UpdatePlayerTurn then returns before
	/// touching any timers.
	/// </summary>
	protected string turnUid;
	/// <summary>
	/// Last bet on the table and the base for UpdateBetAmount. Snapshots overwrite it, and so do
	/// incoming blind, chaal and local bet confirmations.
	/// </summary>
	protected double betAmount;
	protected int totalRealPlayers;
	protected int totalBotPlayers;
	/// <summary>
	/// Bot count plus real count, recomputed on every snapshot.
	/// </summary>
	protected int totalPlayersCount;

	/// <summary>
	/// Seat whose turn timer is running. UpdatePlayerTurn stops its timer before moving to the next
	/// seat, and getPreviousActivePlayer starts from it when no uid is passed.
	/// </summary>
	protected Player curPlayer;
	protected string[] chatMessages;
	/// <summary>
	/// Counts packs of the local player that arrive with no tap in between. DoGameAction sets it to
	/// 0 and the pack branch then decrements it to -1, so the server's echo of a manual pack brings
	/// it back to 0. Packs the server makes on its own raise it toward Globals.MaxAutoPack.
	/// </summary>
	protected int autoPackCount = 0;

	/// <summary>
	/// Fraction of TotalPot. Once pot exceeds it, ShouldEnableShowButton offers Show with more than
	/// two players; for example 0.5 with TotalPot 1000 enables Show at pot 501.
	/// </summary>
	protected double forceShowPercentage;
	protected double flexiCharges;
	/// <summary>
	/// Copied from the snapshot's ext.xpot field.
	/// </summary>
	protected double extraPot;
	/// <summary>
	/// Joker card from the snapshot's ext block, exposed through JokerCard.
	/// </summary>
	protected CardStructure jokerCard;

	/// <summary>
	/// Limits the "Max ... Limit Reached" notice in DoGameAction to two showings; game start resets
	/// it to 0.
	/// </summary>
	protected int maxChaalMsgCount = 0;
	/// <summary>
	/// Set on the local join when an objective start is pending. TriggerWelcomeMessage speaks once
	/// while it is set and then clears it.
	/// </summary>
	protected bool hasPlayerJoined = false;
	/// <summary>
	/// Gates the win statistics in UpdateStatDetails, so hand duration is used only when the hand's
	/// start time was recorded.
	/// </summary>
	protected bool hasCollectedBootAmount = false;
	/// <summary>
	/// Reset on game start and set when the local player packs or loses a sideshow.
	/// </summary>
	protected bool isLossEconomyLogged = false;
	/// <summary>
	/// While true, UpdateGame skips ProcessMessage, so queued messages wait behind an animation.
	/// </summary>
	protected bool shouldStopProcessing = false;
	/// <summary>
	/// Tells a hand the client saw start apart from one it joined midway. The progress handler
	/// records the hand start itself when the start message was missed.
	/// </summary>
	protected bool receivedStartMessage = false;
	public UIButton chatButton;
	public UIButton infoButton;
	public UIButton leaderboard_btn;
	/// <summary>
	/// Level-up animation clip.
	/// </summary>
	public Animation levelUpAnim;

	/// <summary>
	/// Copied from the snapshot. When true, userActions holds a scripted list of expected moves and
	/// FtueGameState indexes the next one.
	/// </summary>
	protected bool ftue = false;
	/// <summary>
	/// Set when the FTUE preference is found at startup. It makes the next welcome message a
	/// special one that logs an entry stat once.
	/// </summary>
	protected bool isFTUEFirst = false;
	public UIPanel giftPanel;

	public UIWidget infoGlowWidget;
	public UIWidget settingsGlowWidget;
	public UIWidget danceGlowWidget;

	/// <summary>
	/// Number of uids in the last invite request. GameInviteCallback compares it with the number of
	/// failed uids and then resets it to 0.
	/// </summary>
	private int inviteFriendUidsCount;
	public SpriteRenderer tableBG;
	public GameObject tableMatInfo;
	public GameObject privateTableMat;
	public GameObject jumpTableMat;

	public GameInfoDialogBehavior gameInfoDialog;

    /// <summary>
    /// Handshake with the deal animation. GameStartAnimation waits for SetDealCard to set this,
    /// deals one seat's cards and clears it again.
    /// </summary>
    protected bool dealCard = false;
    /// <summary>
    /// When true, the deal loop stops waiting for SetDealCard. DealCards clears it at the start of
    /// every deal.
    /// </summary>
    public bool overRideDealCard = false;
    
    /// <summary>
    /// Raised with the joining uid just before HandlePlayerJoin runs.
    /// </summary>
    public static Action<string> OnPlayerJoinGame;
	/// <summary>
	/// Raised from the start handler after the spectator check passes. This class also subscribes
	/// its own SwitchOn to it in OnEnable.
	/// </summary>
	public static Action OnGameStart;
	/// <summary>
	/// After a settings change that keeps the variant, this is set to minimumPlayersOnTable. Each
	/// later join on a high-low table then uses up one unit to skip the dealer's announcement.
	/// </summary>
	protected int isLevelChanged = 0;
	
    /// <summary>
    /// Set when server pings stop arriving. It shows the connect overlay, and while it is set
    /// UpdateGame may schedule a table reload.
    /// </summary>
    protected bool blockInput = false;
    /// <summary>
    /// Time of the last ping or of the last half-interval check in UpdateGame.
    /// </summary>
    protected System.DateTime lastCheckedTime;

	/// <summary>
	/// Chat history. QueueMessage(string, string, string) drops the oldest entry once more than 20
	/// are held, so at most 21 remain.
	/// </summary>
	public Queue<ChatHistoryData> chatHistoryDataQueue = new Queue<ChatHistoryData>();
    /// <summary>
    /// Stops more than one reload being scheduled while input is blocked. It is cleared when pings
    /// resume and in Start.
    /// </summary>
    public bool reconnect = false;

	public GameObject lobbyScriptsObject;
	/// <summary>
	/// Which info dialog the next game start should show; GAME_NO_CHANGE means none is pending.
	/// </summary>
	private GameInfoType showObjectiveType;
	/// <summary>
	/// Uids listed in the snapshot's uidJTP field.
	/// </summary>
	public List<string> uidPlayerisInJumpTP;

	protected System.DateTime gameStartTime;
	protected System.DateTime gameCloseTime;
	protected System.DateTime handStartTime;
	protected System.DateTime handEndTime;
	protected System.DateTime turnTimerStart;
	protected System.DateTime turnTimerStop;
	/// <summary>
	/// Durations computed for statistics; they are only assigned in this class.
	/// </summary>
	protected TimeSpan timeBtwGames;
	protected TimeSpan timeBtwHands;

	/// <summary>
	/// Scripted FTUE steps parsed from the snapshot's ua string when ftue is true.
	/// </summary>
	protected List<UserAction> userActions;
	/// <summary>
	/// Index into userActions of the next expected FTUE move. A matching tap advances it, and
	/// ResetGame sets it back to 0 during FTUE.
	/// </summary>
	protected int FtueGameState;
	protected int FtueState;
	/// <summary>
	/// Loaded scene name. TriggerWelcomeMessage and PreSeeCommonBehaviour use it to choose
	/// behaviour per variant.
	/// </summary>
	protected string levelName;

	public CardStructure JokerCard {
		get { return jokerCard; }
	}

	/// <summary>
	/// Its setter logs every transition, which makes the objective state machine traceable in logs.
	/// </summary>
	public GameInfoType ShowObjectiveType {
		get { return showObjectiveType; }
		set {
			Util.Log("Changing Objective Type from : " + showObjectiveType.ToString() + " to : " + value.ToString());
			showObjectiveType = value;
		}
	}

	public double MaxChaal {
		get { return maxChaal; }
	}

	public double BootAmount {
		get { return bootAmount; }
	}

	public double TotalPot {
		get { return totalPot; }
	}

	public double Pot {
		get { return pot; }
	}

	public uint State {
		get { return state; }
	}

	public int TotalRealPlayers {
		get { return totalRealPlayers; }
	}

	public int TotalBotPlayers {
		get { return totalBotPlayers; }
	}

	public int TotalPlayersCount {
		get { return totalPlayersCount; }
	}

	/// <summary>
	/// The seat list filled by InitDefaultPlayerDictionaries, in the order me, other3, other1,
	/// other2, other4.
	/// </summary>
	public List<Player> Players {
		get { return players; }
	}

	/// <summary>
	/// Subscribes to the table-switch and game-start events, adds a UICustomView to UI Root if
	/// missing, and registers the per-message handlers. OnDisable undoes these steps except the
	/// UICustomView.
	/// </summary>
	private void OnEnable() {
		ExitDialogBehavior.OnTableSwitch += SwitchOff;
		Game.OnGameStart += SwitchOn;
		var ui = GameObject.Find("UI Root");
		var customView = ui.GetComponent<UICustomView> ();
		if (customView == null) {
			customView = ui.AddComponent<UICustomView>();
			customView.ActivateControl();
		}
		SetCallbacks();
		
	}

	/// <summary>
	/// Removes the same subscriptions OnEnable added, so a disabled table stops receiving
	/// dispatched messages.
	/// </summary>
	public virtual void OnDisable() {
		Game.OnGameStart -= SwitchOn;
        ExitDialogBehavior.OnTableSwitch -= SwitchOff;
		RemoveCallbacks();
	}

	void SwitchOff ()
	
	{
		Debug.LogError ("DO NOTHING");
	}
	
	void SwitchOn()
	{
		Debug.LogError("DO NOTHING");
	}


	/// <summary>
	/// Marks the scripts as in-game and runs InitGame, so the socket wiring and seat maps exist
	/// before Start adds observers.
	/// </summary>
	void Awake()
	{
		Util.Log ("Time at game awake " + Util.UnixTimeNow (0));
		
		ScriptManager.Instance.InGame();

		InitGame();
		levelText.text = "Level "+GameManager.Instance.GetUser().level;
	}
	
	/// <summary>
	/// Shows the starter pack, clears the reconnect guard, flags the player as in game and
	/// registers for insurance-expiry notifications.
	/// </summary>
	void Start()
	{
		StarterPackManager.Instance.ShowStarter ();
        reconnect = false;
		GameManager.Instance.playerInGame = true;
		AddObservers ();
	}
	/// <summary>
	/// add component from resources
	/// </summary>
	/// <param name="prefabName">Prefab name.</param>
	/// <param name="parent">Parent.</param>
	void AddComponentToObject(string prefabName,GameObject parent)
	{
		// Reparenting keeps the world position, so the prefab's own local position is copied
		// afterwards. Resetting the name removes the "(Clone)" suffix Instantiate adds.
		var tableComponent = Resources.Load (prefabName) as GameObject;
		var gameObj = (GameObject)Instantiate (tableComponent);
		gameObj.transform.parent = parent.transform;
		gameObj.transform.localPosition = tableComponent.transform.localPosition;
		gameObj.name = tableComponent.name;
	}


	/// <summary>
	/// Scales one of the three table mats to full size: the private mat, the jump mat for no-limit
	/// jump games, or the default mat.
	/// </summary>
	protected virtual void SetTable()
	{
		Debug.LogError("CALLED SET TABLE");
		if(PrivateGameManager.Instance.PrivateGame || InvitationManager.Instance.PrivateGame){
				privateTableMat.transform.localScale = new Vector3 (1f, 1f, 1f);
			}
			else if(GameManager.Instance.GType == "nolimits" && GameManager.Instance.IsJumpTeenPatti){
				
				
				if(jumpTableMat != null)
				{
					jumpTableMat.transform.localScale = new Vector3 (1f, 1f, 1f);	
				}
				
			}
			else {
			tableMatInfo.transform.localScale = new Vector3 (1f, 1f, 1f);

			}
	}
	/// <summary>
	/// Clears the last termination state, then shows the private stake dialog instead of joining if
	/// the one-shot preference is set, or else runs InitializeGame. The preference is cleared right
	/// away, so the next load joins normally.
	/// </summary>
	protected virtual void InitGame()
	{
		Debug.LogError("GAME INIT CALLED");

		GameSocketManager.Instance.TerminateConnection = false;
		GameSocketManager.Instance.TerminateReason = string.Empty;
		GameManager.Instance.OORType = OORTrigger.NONE;
		SetTable ();
		if (Util.GetPreferenceAsBool (Globals.SHOW_PRIVATE_STAKE_SETTINGS)) {
			mainMenu.gameObject.SetActive (true);
			Util.SetActive(playerMe.playerPic.gameObject, true);
            StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(GameManager.Instance.GetUser().pic, playerMe.playerPic));
			PrivateGameManager.Instance.ShowStakeDialog (null);
			Util.SetPreferenceAsBool (Globals.SHOW_PRIVATE_STAKE_SETTINGS, false);
			SoundManager.Instance.LoadMusicAndPlay ("sfx/MusicTable", 0.33f);
			
		} else {
			InitializeGame();
		}
		
		// Private tables hide the leaderboard and show the settings button.
		if (PrivateGameManager.Instance.PrivateGame || InvitationManager.Instance.PrivateGame) {
			mainMenu.gameObject.SetActive(true);
			leaderboard_btn.gameObject.SetActive(false);
			settingBtn.gameObject.SetActive(true);
		} else {
			leaderboard_btn.gameObject.SetActive(true);	
		}
	
	}
	
	/// <summary>
	/// Registers this object as the current game, fills the seat maps, resets table state and
	/// connects to the game socket in one of three ways described below. gType is read from
	/// GameManager before and after the connect step.
	/// </summary>
	protected virtual void InitializeGame() 
	{
		GameManager.Instance.SetGame(this);
		GameManager.Instance.marketDialogMode = MarketTab.BUYCHIPSTAB;
		GoogleAnalytics.Instance.LogScreen(GameManager.Instance.GetLoadedLevelName(),string.Empty);
		SoundManager.Instance.LoadMusicAndPlay ("sfx/MusicTable", 0.33f);
		
		if(Util.GetPreferenceAsBool("FTUE"))
		{
			GameManager.Instance.ClearFtueFlag();
			isFTUEFirst =  true;
			GiftManager.Instance.ShowDanceIcon(true);
		}
		levelText.text = "Level "+GameManager.Instance.GetUser().level;
		
		// This must run before ResetGame and SetupPlayers, which walk the players list it fills.
		InitDefaultPlayerDictionaries ();
		ResetGame ();
		
		// During a private reload the local picture stays on screen. Otherwise the local seat is
		// hidden until the join message arrives.
		if(PrivateGameManager.Instance.ReloadInProgress){
			Util.SetActive(playerMe.playerPic.gameObject, true); 
			StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(GameManager.Instance.GetUser().pic, playerMe.playerPic));
		} else {
			playerMe.gameObject.SetActive (false);
		}
		SetupPlayers ();

		// If RuntimeManager determines that socket connection does not need to created in base class, then pick up the socket in Game Scene
		if (GameManager.Instance != null) {
			// Without a persistent socket the scene owns the connection. With one it reuses the
			// shared socket and sends a join through GameManager.
			if (!RuntimeManager.Instance.ShouldCreatePersistentSocket ()) {
				// No connection yet: register every socket handler and ask to join. With a live
				// connection only the message, error and close handlers are added.
				if (GameSocketManager.Instance.Connection == null) {
					GameConnect ();
					GameManager.Instance.PlayerJoinedMessageRecieved = false;
					GameSocketManager.Instance.JoinGame ();
				} else {
					Util.Log ("[InitGame] Reconnecting listeners to New Game Scene");
					GameSocketManager.Instance.ReceiveMessage += new GameSocketManager.OnSockMessage (onMessage);
					GameSocketManager.Instance.ReceiveError += new GameSocketManager.OnSockError (onError);
					GameSocketManager.Instance.ReceiveClose += new GameSocketManager.OnSockClose (onClose);
				}
			} else {
				// Kept in a local field so it can be written back to GameManager after
				// CreatePersistentSocket.
				gType = GameManager.Instance.GType;
				if (PrivateGameManager.Instance.ReloadInProgress) {
					Util.Log("[InitGame] Reconnecting listeners to New Game Scene in private table");
					GameSocketManager.Instance.ReceiveMessage += new GameSocketManager.OnSockMessage (onMessage);
					GameSocketManager.Instance.ReceiveError += new GameSocketManager.OnSockError (onError);
					GameSocketManager.Instance.ReceiveClose += new GameSocketManager.OnSockClose (onClose);
				} else {
					// Creates the shared socket only when it is not connected, then sends the join
					// request.
					if (!GameSocketManager.Instance.isSocketConnected) {
						GameManager.Instance.CreatePersistentSocket (false);
					}
					GameManager.Instance.isInGame = true;
					GameManager.Instance.GType = gType;
					SendJoinGameRequest ();
				}
			}
		}
		levelName = GameManager.Instance.GetLoadedLevelName ();
		
		gType = GameManager.Instance.GType;
	}
	
	public bool IsPrivateGame(){
		return GameManager.Instance.IsPrivateGame ();
	}
	
	//requests to join the game.
	public void SendJoinGameRequest(){
		// Skips the request once the first server message has arrived, so entering the scene again
		// does not send a second join.
		if(GameManager.Instance.isFirstMessageRecieved){
			return;
		}
		GameManager.Instance.SendJoinGameRequest();
	}
	
	//requests to leave the game.
	public void SendLeaveGameRequest()
	{
		// Saves the current game id as the previous one before leaving. HandlePlayerJoin compares
		// the next gid with it to detect landing on the same table.
		GameManager.Instance.PrevGameId = GameManager.Instance.GameId;
		Dictionary<string, object> message = new Dictionary<string, object>();
		message ["uid"] = GameManager.Instance.GetUser ().uid;

		string json = Util.ConstructJsonMessage (Message.MESSAGE_LEAVE_GAME_CONNECTED, message, string.Empty);
		SendData (json);
	}
	
	//Unregister current scene from socket events
	public void GameDisconnect()
	{
		Util.Log ("Disconnecting the game!!!!");
		// Clears the scene's socket callbacks without closing the socket.
		GameSocketManager.Instance.ResetGameEvents ();
	}
	
	//Registeres current scene to socket events.
	public void GameConnect()
	{
		// Resets first so a second call does not stack duplicate callbacks on the socket manager.
		GameSocketManager.Instance.ResetGameEvents ();
		Util.Log ("Connecting the Game Socket Messaage listeners");
        GameSocketManager.Instance.AddGameEvents(new GameSocketManager.OnSockOpen(onOpen), new GameSocketManager.OnSockMessage(onMessage), new GameSocketManager.OnSockError(onError), new GameSocketManager.OnSockClose(onClose),new GameSocketManager.OnSockPing(onPingRecieved));
	}
	
	//socket event to when connection is opened.
	public void onOpen () {
		// Start of the connection, used with gameCloseTime to compute timeBtwGames.
		gameStartTime = System.DateTime.Now;
	}
	
	//socket event to when a message is recieved.
	public void onMessage (JsonData data)  {
		// Foreground messages are drained by ProcessMessage. QueueMessage acts only while the app
		// is in the background.
		QueueMessage(data);
	}

    public void onPingRecieved()
    {

        // Refreshes lastCheckedTime. The stall test in UpdateGame measures
        // GameSocketManager.lastPingRecieved rather than this field.
        lastCheckedTime = System.DateTime.UtcNow;
    }
	
    void ShowOverlay() {
        GameManager.Instance.CreateConnectOverlay();
    }

    void RemoveOverlay() {
        GameManager.Instance.DestroyConnectOverlay();
    }
	
	//socket event to when a connection for game is closed.
	public void onClose () {
		// Clears the in-game flags so a later scene can join again. TerminateConnection makes the
		// next UpdateGame send the player back to the lobby.
		GameManager.Instance.isInGame = false;
		GameManager.Instance.isFirstMessageRecieved = false;
		gameCloseTime = System.DateTime.Now;
		timeBtwGames = gameCloseTime.Subtract (gameStartTime);
		GameSocketManager.Instance.TerminateConnection = true;
		GameManager.Instance.PlayerJoinedMessageRecieved =  false;
	}
	
	//socket event to when an error is triggerd by game socket.
	public void onError () {
		// The reason set here is the text BackToLobby receives on the next UpdateGame.
		GameSocketManager.Instance.TerminateReason = "Could not connect to server, Please check your network connection!";
		GameSocketManager.Instance.TerminateConnection = true;
	}
	
	public void CloseGame() {
		// Saves the game id as previous, then asks the socket manager to close the connection.
		GameManager.Instance.PrevGameId = GameManager.Instance.GameId;
		Util.Log("Closing gamee...");
		GameSocketManager.Instance.CloseConnection(true);
	}
	
	public void LeaveGame() {
		// Clears the socket's message queue before the leave goes out, so messages from this table
		// are not processed after leaving.
		GameManager.Instance.isInGame = false;
		GameManager.Instance.isFirstMessageRecieved = false;
		GameManager.Instance.PrevGameId = GameManager.Instance.GameId;
		GameSocketManager.Instance.ClearMsgQueue();		
		SendLeaveGameRequest();
		GameManager.Instance.PlayerJoinedMessageRecieved =  false;
	}
	
	public bool isFTUE() {
		return ftue;
	}
	
	protected void ResetGame() {
		// Hides the button loaders and clears pot, state, turn and current player. In FTUE it also
		// disables the tip and restarts the script at step 0.
		ApplyGALoadingOverlay(string.Empty, false, false);
		
		pot = 0;
		state = 0;
		turnUid = string.Empty;
		curPlayer = null;

		if (isFTUE ()) {
			if(betController!= null)
			{
				betController.disableTip ();
			}
			FtueGameState = 0;
		}
		
	}
	
	//defines the default dictionaries of players in game.
	protected void InitDefaultPlayerDictionaries() {
		// UpdatePlayerData indexes players by rotated position, so index 0 is the local seat and
		// indices 1 to 4 receive the server seats that follow it, shown at display positions 4, 5,
		// 1 and 2.
		players.Add (playerMe);
		players.Add (playerOther3);
		players.Add (playerOther1);
		players.Add (playerOther2);
		players.Add (playerOther4);
		
		// Display positions are keyed 1 to 5, with the dummy in the centre slot 3 that SetupMe
		// later gives to playerMe.
		DefaultPlayerToPos.Add (playerOther2, 1);
		DefaultPlayerToPos.Add (playerOther4, 2);
		DefaultPlayerToPos.Add (playerDummy, 3);
		DefaultPlayerToPos.Add (playerOther3, 4);
		DefaultPlayerToPos.Add (playerOther1, 5);
		
		// Keyed by seat GameObject name so OnTapPlayer can map a tapped object to its display
		// position.
		DefaultPlayerNameToPos.Add ("player_other2", 1);
		DefaultPlayerNameToPos.Add ("player_other4", 2);
		DefaultPlayerNameToPos.Add ("player_me_dummy", 3);
		DefaultPlayerNameToPos.Add ("player_other3", 4);
		DefaultPlayerNameToPos.Add ("player_other1", 5);
		
		DefaultPosToPlayer.Add (1, playerOther2);
		DefaultPosToPlayer.Add (2, playerOther4);
		DefaultPosToPlayer.Add (3, playerDummy);
		DefaultPosToPlayer.Add (4, playerOther3);
		DefaultPosToPlayer.Add (5, playerOther1);
	}
	
	/// <summary>
	/// All per-frame work happens in UpdateGame, which subclasses may override.
	/// </summary>
	void Update () 
	{
		UpdateGame();
	}
	
	void onDestroy()
	{       
		if (GameManager.Instance) {
			GameManager.Instance.isInGame = false;
			GameManager.Instance.isFirstMessageRecieved = false;
			GameManager.Instance.PlayerJoinedMessageRecieved =  false;
		}
	}
	
	/// <summary>
	/// Variant key such as "instant", "nolimits" or "highlow". Each snapshot's gt field overwrites
	/// it.
	/// </summary>
	protected string gType = string.Empty;
	
	protected string inviterName = string.Empty;
	
	/// <summary>
	/// MaxValue means no processing timeout is pending. The winner handler sets it to the current
	/// time.
	/// </summary>
	protected DateTime ProcessingStartTimer = DateTime.MaxValue;
	/// <summary>
	/// Seconds after a winner message before UpdateGame clears shouldStopProcessing on its own.
	/// </summary>
	protected float ProcessingTimeout = 4;
	
	/// <summary>
	/// Per-frame order: pending invites, the processing timeout, the ping watchdog, a possible
	/// reconnect reload, and finally one message or a return to the lobby.
	/// </summary>
	protected virtual void UpdateGame() 
	{     
		//Invites check
		if(GameManager.Instance.HasPendingInvite == InviteState.INVITE_NOW)
		{
			// An invite accepted now closes this table and joins the invited game. Processing
			// stops so nothing more from this table is handled.
			CloseGame ();
			GameManager.Instance.JoinGame();
			GameManager.Instance.HasPendingInvite =  InviteState.INVITE_NONE;
			shouldStopProcessing = true;
			return;
		}

		// Invites are checked only after a snapshot has set gid, while no automatic pack is
		// outstanding and before the local player has spectated a game.
		if (gid != null && autoPackCount < 1 && this.playerMe.spectatorTurn < 1) {
			//INCOMING INVITE HANDLING
			GameManager.Instance.ProcessInvites ();
		}
		
		//Processing when dealer is doing animation
		if (ProcessingStartTimer != DateTime.MaxValue) {
			// While the timeout runs, the whole frame returns early, skipping the ping checks too.
			// For example, a winner at t=0 blocks frames until just past 4 s, then both flags
			// clear.
			DateTime now = System.DateTime.Now;
			if ((now-ProcessingStartTimer).TotalSeconds > ProcessingTimeout) {
				ProcessingStartTimer = DateTime.MaxValue;
				shouldStopProcessing = false;
			} else
				return;
		}

        bool pingSent = false;
        // With the default 20000 ms wait, this check fires at most every 10 s and refreshes
        // lastCheckedTime.
        if ((System.DateTime.UtcNow - lastCheckedTime).TotalMilliseconds > (this.maxPingWaitTime / 2))
        {

            pingSent = true;
            lastCheckedTime = System.DateTime.UtcNow;
        }

        TimeSpan pingOffset = System.DateTime.UtcNow - GameSocketManager.Instance.lastPingRecieved;

        // Input is blocked only on a check frame, and only when the socket's last ping is at least
        // the full wait old (for example 25000 ms ≥ 20000 ms) and a connection exists.
        if (pingSent == true &&  pingOffset.TotalMilliseconds >= this.maxPingWaitTime && GameSocketManager.Instance.Connection != null)
        {
            Util.Log("Server pings not recieved ... disabling input until recieved");
            blockInput = true;
            ShowOverlay();
        }
        else if (blockInput == true && pingOffset.TotalMilliseconds < this.maxPingWaitTime)
        {
            Util.Log("Server pings recieved ... disabling input until recieved</color>");
            blockInput = false;
            reconnect = false;
            RemoveOverlay();
        }
        
      // A stalled public table with network access reloads a new table once. The flags tell the
      // reload that it is a reconnect and not a lobby entry.
      if (blockInput == true && this.IsInterNetAvilable() == true && reconnect == false && GameManager.Instance.IsPrivateGame() == false)
      {
        Util.LogError("In reloadgame For Reconnecting");
        reconnect = true;
        GameManager.Instance.EnteredGameFromLobby = false;
        GameManager.Instance.isGameReloadForReconnect = true;
			GameManager.Instance.isReloadGameRC = true;
			// The reload is delayed by 0.75 s through Invoke.
			Invoke("ReloadNewTableDelay", 0.75f);
      }

		// Messages are processed only while the connection is wanted, not disconnected and not
		// paused. When paused or disconnected, dealer tipping is turned off instead.
		if (!GameSocketManager.Instance.TerminateConnection) {
			if (!GameSocketManager.Instance.IsGameDisconnected () && shouldStopProcessing == false) {
				//processes message
				ProcessMessage ();
			} else {
				dealer.EnableTip(false);
				dealer.isTipAllowed = false;
			}
		} else if (GameSocketManager.Instance.TerminateConnection) {
			Util.Log("terminate connection is set to true.");
			GameManager.Instance.BackToLobby (GameSocketManager.Instance.TerminateReason);
		}
	}

	/// <summary>
	/// Invoke target for the delayed reload scheduled in UpdateGame.
	/// </summary>
	void ReloadNewTableDelay()
	{
		GameManager.Instance.ReloadGameNewTable();
	}
		

	/// <summary>
	/// Uses Unity's reachability: carrier data or local area network count as available, and
	/// NotReachable does not.
	/// </summary>
	public bool IsInterNetAvilable()
	{
		bool isOn = false;
		switch(Application.internetReachability)
			{
				case NetworkReachability.ReachableViaCarrierDataNetwork:
					isOn = true;
					break;
				case NetworkReachability.ReachableViaLocalAreaNetwork:
					isOn = true;
					break;
				default:
				 isOn = false;
					break;
			}
		return isOn;
	}
	//used to process message recieved from socket in background
	public virtual void QueueMessage(JsonData message) {
		if (Globals.AppBackground) {
			if (playerMe.seatPos == -1) {
				CloseGame ();
			} else if (((int)message ["Msg"]) == (int)Message.MESSAGE_GAME_BROADCAST) {
				// Automatic auto play packing logic
				
				if (((int)message ["XtraData"] ["Msg"]) == ((int)(Message.MESSAGE_GAMEACTION_PACK))) {
					Util.Log ("Pack received on BG");
					if (playerMe.uid == (string)message ["XtraData"] ["Data"]) {
						Util.Log ("Pack is for PlayerMe on BG");
						autoPackCount++;
						// Reaching Globals.MaxAutoPack while in the background closes the socket
						// and marks the player out of the game.
						if (autoPackCount >= Globals.MaxAutoPack) {
							Util.Log ("Got AutoPack Twice in App Background, So closing Connection.");
							GameSocketManager.Instance.CloseConnection (true);
							GameSocketManager.Instance.TerminateConnection = true;
							GameManager.Instance.playerInGame = false;
						} else {
							// Below the limit, a no-limit jump game asks the server for another
							// table after the pack.
							if (GameManager.Instance.GType == "nolimits" && GameManager.Instance.IsJumpTeenPatti) {
								GameManager.Instance.JumpType = jumpTracking.PackedJump;
								GameManager.Instance.SendCheckForTableRequest ();
							}
						}
						Util.Log ("Pack Processed on BG");
					}
				}
			} else if (GameSocketManager.Instance.TerminateConnection) {
				CloseGame ();
			} else {
				ProcessMessageBackground ();
			}
		}
	}

	/// <summary>
	/// Looks for the instantiated invite dialog by its clone name; finding it means it is open.
	/// </summary>
	bool IsInviteDialogActive()
	{
		var invite_dialog = GameObject.Find("invite_friend_ui(Clone)");
		if(invite_dialog)
		{
			return true;
		}
		return false;
	}
	
	// Process message read from socket in background
	protected virtual void ProcessMessageBackground() {
		// Takes the next queued message. An empty queue ends the step, and on public tables a
		// message arriving before the local join triggers a reload instead of being applied.
		JsonData message = null;
		message = GameSocketManager.Instance.Dequeue (false);
		
		if (message == null) {
			return;
		}
		if (!IsPrivateGame() && CheckForCorrectSequence(message)) {
			return;
		}
		Util.Log ("Recieved Message In BG : " + ((Message)(int)(message ["Msg"])).ToString ());
		ProcessInduvidualMessageBackground (message);
	}
	
	// Process individual message in background
	protected virtual void ProcessInduvidualMessageBackground(JsonData message) {
		// Applies only state changes in the background: snapshots, the turn, vacated seats and the
		// local player's data. No animations run here.
		switch ((Message)(int)message ["Msg"]) {
		case Message.MESSAGE_PLAYER_JOINED:
			// A join for a different variant means this scene is wrong, so the connection is
			// closed and terminated.
			if(GameManager.Instance.GType != (string)message ["Data"] ["gt"])
			{
				GameSocketManager.Instance.CloseConnection (true);
				GameManager.Instance.playerInGame = false;
				GameSocketManager.Instance.TerminateConnection = true;
				return;
			}
			UpdateGameData (message ["Data"]);

			break;
			
		case Message.MESSAGE_GAME_STARTING:
			UpdateGameData (message ["Data"]);
			// Watching rather than playing counts a spectator turn. Passing
			// Globals.MaxSpectatorTurn ends the connection.
			if (!playerMe.IsInGame ()) {
				this.playerMe.spectatorTurn++;
				if (this.playerMe.spectatorTurn > Globals.MaxSpectatorTurn) {
					Util.Log ("Spectated more than 2 games, So Terminated Connections when Msg Start is received in BG");
					GameManager.Instance.playerInGame = false;
					GameSocketManager.Instance.TerminateConnection = true;
					return;
				}
			}
			break;
			
		case Message.MESSAGE_GAME_PROGRESS:
			UpdateGameData (message ["Data"]);
			// The turn uid and its start time feed UpdatePlayerTurn when the app returns to the
			// foreground.
			turnUid = (string)message ["XtraData"];
			turnTimerStart = System.DateTime.Now;
			break;
			
		case Message.MESSAGE_GAME_CHANGETURN:
			if (message ["Data"] != null) {
				UpdateGameData (message ["Data"]);
			}
			turnUid = (string)message ["XtraData"];
			turnTimerStart = System.DateTime.Now;
			break;

		case Message.MESSAGE_GAME_BROADCAST:
			HandleBroadcastBackground (message);
			break;

		case Message.MESSAGE_GAME_NOPLAYERS:
			Util.Log ("OnMessageBG - NoPlayers");
			state = 1;
			playerMe.State = PlayerState.PLAYER_STATE_SPECTATOR;
			break;
			
		case Message.MESSAGE_PLAYER_LEFT:
			Util.Log ("OnMessageBG - Player Left");
			// A leaving seat is emptied here: the turn is cleared if it was theirs, and the uid
			// and seat position are blanked.
			Player leftPlr = GetPlayer ((string)message ["XtraData"]);
			if (leftPlr.uid == turnUid)
				turnUid = string.Empty;
			leftPlr.State = PlayerState.PLAYER_STATE_UNKNOWN;
			leftPlr.uid = string.Empty;
			leftPlr.seatPos = -1;
			break;
			
		case Message.MESSAGE_GAME_WAITING:
			Util.Log ("OnMessageBG - Game Waiting");
			state = 1;
			playerMe.State = PlayerState.PLAYER_STATE_SPECTATOR;
			break;
			
		case Message.MESSAGE_GAMEACTION_PRE_SEE:
			PreSeeCommonBehaviour (message, false);
			break;
			
		case Message.MESSAGE_GAMEACTION_CHAAL:
			DoBetAction (message, "Chaal");
			break;
			
		case Message.MESSAGE_GAMEACTION_BLIND:
			DoBetAction (message, "Blind");
			break;
			
		case Message.MESSAGE_GAMEACTION_SIDESHOW:
			// For a sideshow, the local player's data is refreshed only when they are not the one
			// being asked.
			if (playerMe.uid != (string)message ["XtraData"]) {
				playerMe.SetUserData (message ["Data"]);
			}
			break;
			
		case Message.MESSAGE_GAMEACTION_SHOW:
			playerMe.SetUserData (message ["Data"]);
			break;

		// Anything but a successful switch closes and terminates the connection.
		case Message.MESSAGE_SWITCH_TABLE:
			Message action = (Message)(int)message["Data"];
			if (action == Message.MSG_SWITCH_TABLE_SUCCESS) {
				return;
			} else {
				GameSocketManager.Instance.CloseConnection (true);
				GameSocketManager.Instance.TerminateConnection = true;
			}
			break;
		}
	}
	
	/// <summary>
	/// Waits 2 s, or 0.1 s when delay is false, before loading the scene for gType. During a
	/// private reload with delay it first polls every second until the change animation reaches its
	/// chat stage, waits 3 s and has the dealer announce the change.
	/// </summary>
	public System.Collections.IEnumerator CheckAndReloadNewTable(string gType, bool delay = true)
	{
		float wait = 2f;
		if(!delay)
		{
			wait = 0.1f;
		}
		if(PrivateGameManager.Instance.ReloadInProgress && delay) {
			// The polling runs only while a change animation is in progress, that is, when the
			// state is neither END nor NONE.
			if (PrivateGameManager.Instance.GameChangeState != GameChangeAnimState.GAME_CHANGE_ANIM_END &&  PrivateGameManager.Instance.GameChangeState !=  GameChangeAnimState.GAME_CHANGE_ANIM_NONE  ) {
				while(PrivateGameManager.Instance.GameChangeState != GameChangeAnimState.GAME_CHANGE_ANIM_CHAT_START)
				{	
					yield return new WaitForSeconds (1f);
				}
			}
			yield return new WaitForSeconds(3.0f);
			
			PrivateGameManager.Instance.GameChangeState =  GameChangeAnimState.GAME_CHANGE_ANIM_NEW_START;
			// Constants.GAME_TYPE_NAMES turns the variant key into its display name.
			string msg = PrivateGameManager.Instance.AdminName + " has changed game to " + Constants.GAME_TYPE_NAMES[gType]+" Teen Patti";
			TriggerDealerChat(msg);
			
		}
		yield return new WaitForSeconds(wait);
		Util.Log("reloadin to new game type "+gType+" from "+ this.gType);
		// The scene changes only when the variant differs; instant games have their own loader.
		if(this.gType != gType)
		{	if(gType == "instant")
			{
				StartCoroutine(GameManager.Instance.PlayInstant());
			}
			else{
				StartCoroutine(GameManager.Instance.PlayVariation(gType));
			}
		}
	}
	
	/// <summary>
	/// Background version of the broadcast handler. It applies seen-card snapshots, stake changes
	/// and departures without UI work.
	/// </summary>
	protected virtual void HandleBroadcastBackground(JsonData message) {
		JsonData xtraMsg = message ["XtraData"];
		Util.Log("Recieved Message In BG : " + ((Message)(int)(xtraMsg ["Msg"])).ToString ());
		switch ((Message)(int)xtraMsg ["Msg"]) {
		case Message.MESSAGE_GAMEACTION_SEE:
			UpdateGameData (message ["Data"]);
			break;
		case Message.MESSAGE_GAME_UPDATE_SETTINGS:
			bool shouldShowStack = false;
			isLevelChanged = 0;
			// A higher level than the stored one shows the increased-stakes objective, otherwise
			// the decreased one.
			if((int)xtraMsg["Data"]["lvl"] > PrivateGameManager.Instance.GameLevel)
			{
				shouldShowStack = true;
			}
			PrivateGameManager.Instance.NextGame = xtraMsg["Data"];
			PrivateGameManager.Instance.GameLevel = (int)xtraMsg["Data"]["lvl"];
			PrivateGameManager.Instance.AdminName = (string)xtraMsg["Data"]["an"];
			PrivateGameManager.Instance.AdminPic = (string)xtraMsg["Data"]["ap"];
			PrivateGameManager.Instance.AdminMsg = (string)xtraMsg["Data"]["am"];
			PrivateGameManager.Instance.ReloadInProgress = true;
            PrivateGameManager.Instance.SelectStakesLocked = true;
			// A change that keeps the variant is applied in place and ends the reload. A different
			// variant closes the connection so the new scene can load.
			if(((string)xtraMsg["Data"]["gt"]) == gType)
			{
				// Lets the next join messages skip the high-low announcement.
				isLevelChanged = minimumPlayersOnTable;
				PrivateGameManager.Instance.ReloadInProgress = false;
				ShowObjectiveType = shouldShowStack?GameInfoType.GAME_PARAM_INCR:GameInfoType.GAME_PARAM_DECR;
			}
			else
			{
				GameSocketManager.Instance.CloseConnection(true);
				GameManager.Instance.playerInGame = false;
				GameSocketManager.Instance.TerminateConnection = true;
			}
			break;
			
		case Message.MESSAGE_PLAYER_LEFT:
			if (message ["Data"] != null) {
				UpdateGameData (message ["Data"]);
			}
			Util.Log ("OnMessageBG - Player Left");
			Player leftPlr = GetPlayer ((string)xtraMsg ["XtraData"]);
			if (leftPlr.uid == turnUid)
				turnUid = string.Empty;
			leftPlr.State = PlayerState.PLAYER_STATE_UNKNOWN;
			leftPlr.uid = string.Empty;
			leftPlr.seatPos = -1;
			break;
		}
	}
	
	/// <summary>
	/// Empty text is ignored. Otherwise the text and its two flags are packed into a dictionary for
	/// the dealer's talk animation, which calls callbackOnComplete when done.
	/// </summary>
	public virtual void TriggerDealerChat(string msg, bool userMsg = false, bool queueMsg = false, Action callbackOnComplete = null) {
		if(msg.Length == 0)
			return;
		
		Util.Log("Dealer Chat Msg : " + msg);
		Dictionary<string, object> messageData = new Dictionary<string, object>();
		messageData ["msg"] = msg;
		messageData ["userMsg"] = userMsg;
		messageData ["queueMsg"] = queueMsg;
		
		dealer.DoDealerAnimation ("dealer_talk", messageData, callbackOnComplete);
	}
	
	/// <summary>
	/// True while the seats' invite pulse runs; TriggerInviteAnimations reads it so the invite
	/// prompt is not repeated.
	/// </summary>
	protected bool IsInviteHBRunning = false;
	/// <summary>
	/// Starts or stops the invite pulse on every seat in players and records which one was done.
	/// </summary>
	protected virtual void TriggerInviteHBAnim(bool start = true)
	{
		if (start) {
			foreach(Player plr in players)
			{
				plr.StartInviteHBAnimation();
			}
			IsInviteHBRunning =  true;
			
		} else {
			foreach(Player plr in players)
			{
				plr.StopInviteHBAnimation();
			}
			IsInviteHBRunning =  false;
		}
		
	}
	
	
	/// <summary>
	/// The invite prompt is spoken only when starting while the pulse is off, on a private table
	/// that is not reloading. High-low tables ask for three players.
	/// </summary>
	protected virtual void TriggerInviteAnimations(bool start = true)
	{
		if(start && !IsInviteHBRunning)
		{
			// Clears the lone-player flag set by a settings change.
			GameSocketManager.Instance.OnlyActivePlayer =  false;
			if(PrivateGameManager.Instance.PrivateGame &&  !PrivateGameManager.Instance.ReloadInProgress)
			{
				string msg = string.Empty;
				if(gType == "highlow")
				{
					msg = "Press Invite To Bring Your Friends, you need atleast 3 players to start a high low split game";
				}
				else
				{
					msg = "Press Invite To Bring Your Friends!";
				}
				TriggerDealerChat(msg,false,true);
			}
			
		}
		TriggerInviteHBAnim(start);
	}
	
	/// <summary>
	/// Ends any pending private reload by clearing NextGame, then unlocks the stake settings.
	/// </summary>
	protected void ReloadPrivateGameInfoOnJoin(JsonData message)
	{
		if(PrivateGameManager.Instance.ReloadInProgress)
		{
			PrivateGameManager.Instance.ReloadInProgress = false;
			PrivateGameManager.Instance.NextGame = null;
		}
		UnlockPrivateSettings(true);
		
	}
	
	/// <summary>
	/// Returns true when a join belongs to another variant during a private invite or the
	/// lone-player state. The message goes to PrioritizeMsg, this scene leaves or unhooks, and the
	/// variant scene loads after 0.1 s. An exception returns false so normal join handling
	/// continues.
	/// </summary>
	protected virtual bool HandlePrivateTableJoin(JsonData message)
	{
		Util.Log("handling Private Table Join");
		try {
			if(GameSocketManager.Instance.PrivateInvite  || GameSocketManager.Instance.OnlyActivePlayer)
			{
					if(GameManager.Instance.GType != (string)message["Data"]["gt"])
					{
						Util.Log("Priortizing Join message");
						GameSocketManager.Instance.PrioritizeMsg(message);
						if(GameSocketManager.Instance.OnlyActivePlayer)
						{
							GameSocketManager.Instance.OnlyActivePlayer =  false;
						}
						if(RuntimeManager.Instance.ShouldCreatePersistentSocket())
						{
							LeaveGame();
						}
						else
						{
							GameDisconnect ();
						}
						Util.Log("Disconnect triggered in join condition while processing");
						StartCoroutine(CheckAndReloadNewTable((string)message["Data"]["gt"],false));
						
						return true;
					}

			}
		} catch (Exception e) {
			Util.LogError("exception occured "+e);
			
			return false;
		}
		
		return false;
	}
	
	//Handles play player join.
	protected void HandlePlayerJoin(JsonData message) {
		Debug.LogError("HANDLE PLAYER JOIN START");
		GameManager.Instance.DestroyLoadNewTableUI ();
		string uid = (string)message ["XtraData"];

		// A join handed over to another variant scene stops here.
		bool shouldReturn = HandlePrivateTableJoin(message);
		if(shouldReturn)
		{
			return;
		}
		
		
		
		// The local join: the local record comes from Plrs before the button handlers and the seat
		// move, so SetupMe can update playerMe at its new position.
		if (uid == GameManager.Instance.GetUser ().uid) {
			seatSelection = false;
			InitMyData (message ["Data"] ["players"] ["Plrs"]);
			SetGameHandlers ();
			SetupMe (message ["Data"] ["players"] ["Plrs"]);
			
			SetupPlayers ();
			UpdateGameData (message ["Data"]);
			// In a non-jump no-limit game, seats listed in uidJTP show the jump overlay.
			if(gType == "nolimits" && !GameManager.Instance.IsJumpTeenPatti)
			{
				UpdateJumpOverlayforPlayerOthers(message["Data"]["uidJTP"]);
			}

			mainMenu.gameObject.SetActive (true);
			// Between games, a new table gets the start dialog when entered from the lobby, or the
			// reconnected notice after a reload. Midway through a game the start dialog is closed
			// instead.
			if (State == (uint)GameState.GAME_STATE_OVER || State == (uint)GameState.GAME_STATE_WAITING || State == (uint)GameState.GAME_STATE_IDLE ||
			    State == (uint)GameState.GAME_STATE_WAITING_FOR_PLAYER) {
				if(GameManager.Instance.PrevGameId != gid)
				{
					if(GameManager.Instance.EnteredGameFromLobby)
					{
						ShowGameStartMsg(true);
					}
					else if (GameManager.Instance.isGameReloadForReconnect)
					{
						StartCoroutine(GameManager.Instance.showReconnectedToNewTableUI(ShowGameObjective));
					}
				}
			} else {
				//Hide the dialog incase of mid game join
				ShowGameStartMsg(false);
			}
			// Private tables carry level and admin details in the join snapshot.
			if(PrivateGameManager.Instance.PrivateGame)
			{
				PrivateGameManager.Instance.GameLevel = (int)message["Data"]["lvl"];
				PrivateGameManager.Instance.AdminName = (string)message["Data"]["an"];
				PrivateGameManager.Instance.AdminPic = (string)message["Data"]["ap"];
			}
			// A pending reload shows the type-change objective. Otherwise a join that arrives with
			// nothing pending sets the default start objective and the welcome flag.
			if (PrivateGameManager.Instance.ReloadInProgress)
			{
				ShowObjectiveType = GameInfoType.GAME_TYPE_CHANGE;
				hasPlayerJoined = true;
			}
			else if(ShowObjectiveType == GameInfoType.GAME_NO_CHANGE)
			{
				//Game starting has triggered before this join message.
				ShowObjectiveType = GameInfoType.GAME_DEFAULT_START;
				hasPlayerJoined = true;
			}


			// Public tables show the objective for a new table or a lobby entry. Joining a running
			// game cancels the welcome and asks the player to wait.
			if(!PrivateGameManager.Instance.PrivateGame)
			{
				if(gid != GameManager.Instance.PrevGameId || GameManager.Instance.EnteredGameFromLobby)
				{
					ShowGameObjective(GameInfoType.GAME_DEFAULT_START);
				}
				
				Util.Log("Current Game State on Join : " + (GameState)(int)state);
				if (state == (uint)GameState.GAME_STATE_RUNNING) {
					string msg = "Welcome " + playerMe.Name + ", please wait for the next game to begin.";
					TriggerDealerChat (msg);
					hasPlayerJoined = false;
				}
			}

			
			// The joined game becomes the current one, so the next join can tell whether it is the
			// same table.
			GameManager.Instance.GameId = gid;
			GameManager.Instance.GType = gType;
			// At most minimumPlayersOnTable counted entries (ps neither 6 nor 0) means the local
			// player is alone, so they become a spectator and private tables start the invite
			// prompt.
			if(GetNumberOfPlayers(message["Data"]["players"]["Plrs"]) <= minimumPlayersOnTable)
			{
				playerMe.State = PlayerState.PLAYER_STATE_SPECTATOR;
				GameSocketManager.Instance.OnlyActivePlayer = false;
				if(PrivateGameManager.Instance.PrivateGame)
				{
					if(!PrivateGameManager.Instance.ReloadInProgress && !IsInviteHBRunning)
					{
						string msg = string.Empty;
						if(gType == "highlow")
						{
							// Each spent unit of isLevelChanged silences one high-low invite
							// prompt after a stake change.
							if(isLevelChanged > 0)
							{
								msg = string.Empty;
								isLevelChanged--;
							}
							else
							{
								msg = "Press Invite To Bring Your Friends, you need atleast 3 players to start a high low split game";
							}
						}
						else
						{
							msg = "Press Invite To Bring Your Friends!";
						}
						
						TriggerDealerChat(msg);
					}
					
					
					TriggerInviteHBAnim(true);
				}
			}
			else
			{
				GameSocketManager.Instance.InviterName = string.Empty;
				if(PrivateGameManager.Instance.PrivateGame && PrivateGameManager.Instance.FirstLoad && !PrivateGameManager.Instance.Creator)
				{
					ShowGameInfoDialog();
				}
			}
			
			// The pot view is cleared on joining, whichever branch ran.
			potHandler.Reset();

			ReloadPrivateGameInfoOnJoin(message);
			
			// An invite whose inviter is no longer there leaves the local player alone, so the
			// dealer explains and asks for new invites.
			if(GameSocketManager.Instance.PrivateInvite &&  GameSocketManager.Instance.InviterName != string.Empty && GetActivePlayerCount() == minimumPlayersOnTable)
			{
				string msg = "Oops! Seems Like " + GameSocketManager.Instance.InviterName + " Has Left, Press Invite To Bring Your Friends";
				GameSocketManager.Instance.InviterName = string.Empty;
				TriggerDealerChat(msg);
				
			}
			// Rejoining the previous public game without a lobby entry or reconnect means a new
			// table was not found, so that notice is shown.
			if(GameManager.Instance.PrevGameId == gid && !PrivateGameManager.Instance.PrivateGame && !GameManager.Instance.EnteredGameFromLobby && !GameManager.Instance.isGameReloadForReconnect && !GameManager.Instance.isGameReloadForReconnect){
				StartCoroutine(GameManager.Instance.showCannotCreateNewTableUI());
			}
			
		} else {
			// Someone else joined: the invite pulse stops and the snapshot seats them before their
			// seat view is looked up.
			TriggerInviteHBAnim(false);
			UpdateGameData (message ["Data"]);
			Player plr = GetPlayer ((string)message ["XtraData"]);
			if(GameManager.Instance.GType == "nolimits" && !GameManager.Instance.IsJumpTeenPatti) // Store overlay for jumped player who joins back.
			{
				// A returning player listed in uidJTP gets the jump overlay again.
				for(int i = 0 ; i < message["Data"]["uidJTP"].Count ; i++)
				{
					// Player is in List, so show overlay when he returns back.
					if((string)message["Data"]["uidJTP"][i] == plr.uid)
					{
						plr.DisplayJumpOverlay();
					}
				}
			}

			// Joins are announced only when no special objective is pending and no private reload
			// is running.
			if(ShowObjectiveType == GameInfoType.GAME_NO_CHANGE || ShowObjectiveType == GameInfoType.GAME_DEFAULT_START)
			{
				if(!PrivateGameManager.Instance.ReloadInProgress){
					string msg = string.Empty;
					// With fewer than minimumPlayersOnTable + 1 (two) counted players on a
					// high-low table, the announcement adds the three-player rule. During a level
					// change the joiner is marked packed silently instead.
					if (GetNumberOfPlayers (message["Data"]["players"]["Plrs"]) < (minimumPlayersOnTable + 1) && gType == "highlow") {
						if(isLevelChanged == 0)
						{
							plr.DoAction(Message.MESSAGE_PLAYER_JOINED,null);
							msg = Util.UppercaseFirst (plr.name) + " has joined the table, you need atleast 3 players to start a high low split game";
						}
						else
						{
							plr.State = PlayerState.PLAYER_STATE_PACKED;
							isLevelChanged--;
						}
					}else{
						plr.DoAction(Message.MESSAGE_PLAYER_JOINED,null);
						msg = Util.UppercaseFirst (plr.name) + " has joined the table.";
					}
					TriggerDealerChat(msg,false,true);
				}
			}
			GameSocketManager.Instance.InviterName = string.Empty;
			
		}
		Debug.LogError("HANDLE PLAYER JOIN END");
	}
	
	/// <summary>
	/// Runs when the local player is alone: an optional 2.5 s wait, then reset to spectator, unlock
	/// settings, refresh the status and start the invite prompt.
	/// </summary>
	protected System.Collections.IEnumerator TriggerPlayerAloneAnimations(bool wait = false)
	{
		if(wait)
		{
			yield return new WaitForSeconds(2.5f);
		}
		playerMe.Reset ();
		playerMe.State = PlayerState.PLAYER_STATE_SPECTATOR;
		UnlockPrivateSettings(true);
		playerMe.UpdateStatus (null);
		TriggerInviteAnimations(true);
		yield return null;
	}
	/// <summary>
	/// Builds "A, B and C" from the buyers: all names but the last are joined with ", ", the
	/// trailing comma is trimmed and " and " added, then the last name follows. One buyer gives
	/// just "A". The list is cleared afterwards.
	/// </summary>
	public void SendDanceInfoBoxMessage(List<string> danceBuyers)
	{

		// The local player's own purchase shows only their name, whatever else is in the list.
		if(danceBuyers.Contains(this.playerMe.uid))
		{
		    infoBox.ShowText (Util.UppercaseFirst(this.playerMe.name) + " has asked the dealer to dance");
		}
		else
		{
			string[] danceBuyerArray = danceBuyers.ToArray();
				string danceBuyerString = string.Empty;
				int i = 0;

				for(i = 0; i<danceBuyerArray.Length-1;i++)
				{
					danceBuyerString += Util.UppercaseFirst(GetPlayer(danceBuyerArray[i]).name) + ", ";
				}
				if(danceBuyerString != string.Empty)
				{
					danceBuyerString = danceBuyerString.Substring(0,danceBuyerString.Length - 2);
					danceBuyerString += " and ";
				}
				danceBuyerString+= Util.UppercaseFirst(GetPlayer(danceBuyerArray[i]).name);
				infoBox.ShowText(danceBuyerString+ " has asked the dealer to dance");
	
		}	
		danceBuyers.Clear();
	}
	
	/// <summary>
	/// Subscribes to the socket manager's static per-message events. The four action-error messages
	/// share one handler that only hides the button loaders.
	/// </summary>
	private void SetCallbacks()
	{
		GameSocketManager.MESSAGE_GAMEACTION_GIFT_ERROR += processMessageGiftError;
		GameSocketManager.MESSAGE_ERROR += processMessageError;
		GameSocketManager.MESSAGE_GAME_USERUPDATE += processMessageGameUserupdate;
		GameSocketManager.MESSAGE_GAMEACTION_GIFT += processMessageGameactionGift;
		GameSocketManager.MESSAGE_PLAYER_JOINED += processMessagePlayerJoined;
		GameSocketManager.MESSAGE_WAIT_FOR_PLAYER			+= processMessageWaitForPlayer;
		GameSocketManager.MESSAGE_GAME_STARTING			+= processMessageGameStarting;
		GameSocketManager.MESSAGE_GAME_PROGRESS			+= processMessageGameProgress;
		GameSocketManager.MESSAGE_GAME_CLOSING			+= processMessageGameClosing;
		GameSocketManager.MESSAGE_GAME_CHANGETURN			+= processMessageGameChangeturn;
		GameSocketManager.MESSAGE_GAME_NOCHIPS			+= processMessageGameNochips;
		GameSocketManager.MESSAGE_GAMEACTION_SEE			+= processMessageGameActionSee;
		GameSocketManager.MESSAGE_GAMEACTION_PRE_SEE		+= processMessageGameActionPresee;
		GameSocketManager.MESSAGE_GAME_WINNER				+= processMessageGameWinner;
		GameSocketManager.MESSAGE_PLAYER_LEFT				+= processMessagePlayerLeft;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED				+= processMessageGameActionSideshowAccepted;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW_REJECTED				+= processMessageGameActionSideshowRejected;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW				+= processMessageSideshow;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW_RESULT				+= processMessageGameActionSidwshowResult;
		GameSocketManager.MESSAGE_GAME_ALLCARDS				+= processMessageGameAllcards;
		GameSocketManager.MESSAGE_GAME_BROADCAST			+= processMessageGameBroadcast;
		GameSocketManager.MESSAGE_GAME_POT_LIMIT				+= processMessageGamePotLimit;
		GameSocketManager.MESSAGE_GAME_FULL					+= processMessageGameFull;
		GameSocketManager.MESSAGE_GAME_NOT_FOUND			+= processMessageGameNotFound;
		GameSocketManager.MESSAGE_INVALID_GAME_ID			+= processMessageInvalidGameID;
		GameSocketManager.MESSAGE_PLAYERS_DATA				+= processMessagePlayersData;
		
		GameSocketManager.MESSAGE_GAMEACTION_CHAAL				+= processMessageGameActionChaal;
		GameSocketManager.MESSAGE_GAMEACTION_BLIND				+= processMessageGameActionBlind;
		GameSocketManager.MESSAGE_GAMEACTION_SHOW				+= processMessageGameActionShow;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_SIDESHOW				+= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_SHOW				+= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_CHAAL				+= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_BLIND				+= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAME_DEALER_SPEAK				+= processMessageGameDealerSpeak;
		GameSocketManager.MESSAGE_PLAYER_INSURANCE_UPDATE     += processMessagePlayerInsuranceUpdate;
		GameSocketManager.MESSAGE_SWITCH_STATE				+= processMessageSwitchState;
		GameSocketManager.MESSAGE_SWITCH_TABLE				+= processMessageSwitchTable;
		GameSocketManager.MESSAGE_GAMEACTION_CHECK_FOR_NEW_TABLE				+= processMessageGameAvailable;
		GameSocketManager.MESSAGE_LEADERBOARD_UPDATED				+= processMessageLeaderboardUpdated;
	}
	
	/// <summary>
	/// Must mirror SetCallbacks line for line, since static events keep a destroyed scene's
	/// handlers otherwise.
	/// </summary>
	private void RemoveCallbacks()
	{
		GameSocketManager.MESSAGE_GAMEACTION_GIFT_ERROR -= processMessageGiftError;
		GameSocketManager.MESSAGE_ERROR -= processMessageError;
		GameSocketManager.MESSAGE_GAME_USERUPDATE -= processMessageGameUserupdate;
		GameSocketManager.MESSAGE_GAMEACTION_GIFT -= processMessageGameactionGift;
		GameSocketManager.MESSAGE_PLAYER_JOINED -= processMessagePlayerJoined;
		GameSocketManager.MESSAGE_WAIT_FOR_PLAYER			-= processMessageWaitForPlayer;
		GameSocketManager.MESSAGE_GAME_STARTING			-= processMessageGameStarting;
		GameSocketManager.MESSAGE_GAME_PROGRESS			-= processMessageGameProgress;
		GameSocketManager.MESSAGE_GAME_CLOSING			-= processMessageGameClosing;
		GameSocketManager.MESSAGE_GAME_CHANGETURN			-= processMessageGameChangeturn;
		GameSocketManager.MESSAGE_GAME_NOCHIPS				-= processMessageGameNochips;
		GameSocketManager.MESSAGE_GAMEACTION_SEE			-= processMessageGameActionSee;
		GameSocketManager.MESSAGE_GAMEACTION_PRE_SEE		-= processMessageGameActionPresee;
		GameSocketManager.MESSAGE_GAME_WINNER				-= processMessageGameWinner;
		GameSocketManager.MESSAGE_PLAYER_LEFT				-= processMessagePlayerLeft;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED				-= processMessageGameActionSideshowAccepted;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW_REJECTED				-= processMessageGameActionSideshowRejected;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW				-= processMessageSideshow;
		GameSocketManager.MESSAGE_GAMEACTION_SIDESHOW_RESULT				-= processMessageGameActionSidwshowResult;
		GameSocketManager.MESSAGE_GAME_ALLCARDS				-= processMessageGameAllcards;
		GameSocketManager.MESSAGE_GAME_BROADCAST			-= processMessageGameBroadcast;
		GameSocketManager.MESSAGE_GAME_POT_LIMIT				-= processMessageGamePotLimit;
		GameSocketManager.MESSAGE_GAME_FULL					-= processMessageGameFull;
		GameSocketManager.MESSAGE_GAME_NOT_FOUND			-= processMessageGameNotFound;
		GameSocketManager.MESSAGE_INVALID_GAME_ID			-= processMessageInvalidGameID;
		GameSocketManager.MESSAGE_PLAYERS_DATA				-= processMessagePlayersData;
		
		GameSocketManager.MESSAGE_GAMEACTION_CHAAL				-= processMessageGameActionChaal;
		GameSocketManager.MESSAGE_GAMEACTION_BLIND				-= processMessageGameActionBlind;
		GameSocketManager.MESSAGE_GAMEACTION_SHOW				-= processMessageGameActionShow;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_SIDESHOW				-= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_SHOW				-= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_CHAAL				-= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAMEACTION_ERROR_BLIND				-= processMessageGameActionSideshowError;
		GameSocketManager.MESSAGE_GAME_DEALER_SPEAK				-= processMessageGameDealerSpeak;
		GameSocketManager.MESSAGE_PLAYER_INSURANCE_UPDATE -= processMessagePlayerInsuranceUpdate;
		GameSocketManager.MESSAGE_SWITCH_STATE				-= processMessageSwitchState;
		GameSocketManager.MESSAGE_SWITCH_TABLE				-= processMessageSwitchTable;
		GameSocketManager.MESSAGE_GAMEACTION_CHECK_FOR_NEW_TABLE				-= processMessageGameAvailable;
		GameSocketManager.MESSAGE_LEADERBOARD_UPDATED				-= processMessageLeaderboardUpdated;
		
	}

	//An event that is sent when by server when player is waiting for other players in a table to join in.
	private void processMessageWaitForPlayer(JsonData message)
	{
		// Waiting-for-player messages use the same path as the waiting state: reset and possibly
		// the alone prompts.
		HandleGameWaiting ();
	}

	//An event that is sent when player is trying to send some gift item and something went wrong.
	private void processMessageGiftError(JsonData message)
	{
		// On a gift error naming the local uid, the corrected user data in XtraData is applied
		// before the out-of-chips flow runs.
		if((string)message["Data"] == GameManager.Instance.GetUser().uid)
		{
			playerMe.SetUserData(message["XtraData"]);
		}
		GiftManager.Instance.HandleOOROnGift(string.Empty);
	}

	//An event that is sent when by server to tell there is an error with current game.
	private void processMessageError(JsonData message)
	{
		// Any server error ends the session with the generic network message.
		GameSocketManager.Instance.TerminateConnection = true;
		GameManager.Instance.playerInGame = false;
		GameSocketManager.Instance.TerminateReason = "Could not connect to server, Please check your network connection!";			
	}

	//An event that is sent when some stat of user is updated in game by server.
	private void processMessageGameUserupdate(JsonData message)
	{
		// Only updates that name the local uid touch playerMe.
		if((string)message["Data"]["uid"] == GameManager.Instance.GetUser().uid)
		{
			playerMe.SetUserData(message["Data"]);
		}
	}

	//Even that is sent when some some player has send a gift.
	private void processMessageGameactionGift(JsonData message)
	{
		// The sender's own gift also re-enables the free-gift check on the HUD button.
		if((string)message["Data"]["uid"] == this.playerMe.uid)
		{
			playerMe.DoAction(Message.MESSAGE_GAMEACTION_GIFT,message["Data"]);
			GameHudBtnBehavior.Instance.giftButton.GetComponent<GiftHudIconController>().shouldCheckFreeGifts = true;
		}
		// XtraData is serialised and mapped to GiftMessage, and its id selects the gift name for
		// the stat. The number of recipients is the length of its to array.
		GiftMessage giftMessage = LitJson.JsonMapper.ToObject<GiftMessage>(message["XtraData"].ToJson());
		string giftName = GiftManager.Instance.giftConfigMap[giftMessage.id].name;
		int GiftCount = giftMessage.to.Length;
		GiftManager.Instance.DoGiftAnimation(giftMessage);
		StatsManager.Instance.LogCountStats("game_actions", "gifting", GameManager.Instance.GetLoadedLevelName(), giftName, "sent", string.Empty, GiftCount);
	}


	//An event that is sent when some player has joined the game.
	private void processMessagePlayerJoined(JsonData message)
	{
		// Raises OnPlayerJoinGame before HandlePlayerJoin, so listeners see the uid even when the
		// join is handed to another scene.
		Debug.LogError("PLAYER JOIN MSG RECEIVED AND PROCESSED");
		Util.Log ("OnMessage - Player Joined");
		Util.Log("Player Joined : " + (string)message ["XtraData"]);
		ExtensionMethods.SafeInvoke<string>(OnPlayerJoinGame,(string)message ["XtraData"]);
		HandlePlayerJoin (message);
	}

	//An event that triggered when no action is processed during game, either player themselves or other players.
	private void processMessageGameNoPlayers() {
		// Starts the alone animations after 2.5 s when exactly minimumPlayersOnTable players
		// remain active.
		Util.Log ("OnMessage - NoPlayers");
		if(GetActivePlayerCount() == minimumPlayersOnTable) // Let alone
		{
			StartCoroutine(TriggerPlayerAloneAnimations(true));
		}
		
	}

	//An event that is dispataced when the dealer has started the game.
	private void processMessageGameStarting (JsonData message) {
		// New-hand setup: reset the limit notices and the loss flag, and mark the start as seen so
		// the progress handler does not record the hand start again.
		maxChaalMsgCount = 0;
		isLossEconomyLogged = false;
		receivedStartMessage = true;
		Util.Log ("OnMessage - starting");
		// The snapshot is applied with init only after playerMe has its initial data.
		if(playerMe.IsInitialized())
		{
			UpdateGameData (message ["Data"], true);
		}
		TriggerInviteAnimations(false);
		UnlockPrivateSettings(true);
		
		if(PrivateGameManager.Instance.PrivateGame && ShowObjectiveType != GameInfoType.GAME_NO_CHANGE)
		{
			ShowGameObjective(ShowObjectiveType);
		}
		// A player who is not in the hand counts a spectator turn. Past the limit, a pending
		// invite is promoted to run now; otherwise the player returns to the lobby.
		if (!playerMe.IsInGame ()) {
			this.playerMe.spectatorTurn++;
			if (this.playerMe.spectatorTurn > Globals.MaxSpectatorTurn) {
				Util.Log ("Spectated more than 2 games, So Terminated Connections when Msg Start is received");
				GameSocketManager.Instance.TerminateConnection = true;
				GameManager.Instance.playerInGame = false;
				if(GameManager.Instance.HasPendingInvite == InviteState.INVITE_LATER)
				{
					GameManager.Instance.HasPendingInvite = InviteState.INVITE_NOW;
					Util.Log("updating the invite status to invite now incase of spectators");
				}
				else
				{
					GameManager.Instance.BackToLobby("You dont have enough chips to make a play");
				}
				return;
			}
		}
		// Clears the pot and current player before GameStartAnimation collects boot and deals.
		potHandler.Reset();
		curPlayer = null;
		OnGameStart.SafeInvoke();
		StartCoroutine (GameStartAnimation (message ["Data"]));

	}
	

	//An event that is disaptached by server when dealer is dealing cards.
	public virtual void processMessageGameProgress (JsonData message) {					
		// The welcome coroutine is started on every progress message; it speaks only while
		// hasPlayerJoined is set.
		StartCoroutine(TriggerWelcomeMessage());

		// Joining midway leaves receivedStartMessage false. If cards are already present, the hand
		// start is recorded here instead.
		if (!receivedStartMessage && this.playerMe.cards != null) {
			handStartTime = System.DateTime.UtcNow;
			hasCollectedBootAmount = true;
			receivedStartMessage = true;
		} else {
			Util.Log("Message start received");
		}
		// Turn start time; UpdatePlayerTurn subtracts it to tell StartTurn how much of the turn
		// has already gone.
		turnTimerStart = System.DateTime.Now;
		Util.Log ("OnMessage - Game Started");
		UpdateGameData (message ["Data"]);
		// The pot view is refreshed from the snapshot before the turn indicator moves.
		potHandler.UpdateChips (pot, totalPot);
		turnUid = (string)message ["XtraData"];
		Util.Log ("turn uid - "+turnUid);
		UpdatePlayerTurn ();
		
	}


	/// <summary>
	/// An event that is triggered on closing the game.
	/// </summary>
	public virtual void processMessageGameClosing (JsonData message) {
		// The end of a hand clears seat statuses and shows the restart text for wait_after_game
		// milliseconds cut to whole seconds; 3500 shows for 3.
		Util.Log ("OnMessage - Closing Game");
		receivedStartMessage = false;
		foreach(Player plr in GetPlayersOnTable()){
			plr.ResetStatus();
		}
		int waitTime = (int)RuntimeManager.Instance.GetFlag("wait_after_game");
		infoBox.ShowText ("Game Starting..", waitTime/1000);
	
		// With a private reload pending, the scene unhooks from the socket and reloads into
		// NextGame's variant. A missing or unreadable NextGame ends the handler quietly.
		if (PrivateGameManager.Instance.ReloadInProgress) {
			try
			{
				Util.Log("Disconnect triggered in queue close condition");
				GameDisconnect();
				string gType = (string)PrivateGameManager.Instance.NextGame["gt"];
				StartCoroutine( CheckAndReloadNewTable(gType));
			}
			catch(Exception)
			{
				return;
			}
			Util.Log("Started reloadinf the game change");
		} else {
			Util.Log("ReloadProgress is not enabled");
		}
	}

	/// <summary>
	/// An event that is sent whne turn is changed for a specific player in table.
	/// </summary>
	public virtual void processMessageGameChangeturn (JsonData message) {
		// The turn timer restarts first, so delays in applying the snapshot count against the new
		// turn.
		turnTimerStart = System.DateTime.Now;
		if (message ["Data"] != null) {
			UpdateGameData (message ["Data"]);
		}
		turnUid = (string)message ["XtraData"];
		Util.Log ("turn uid - " + turnUid);
		// During FTUE, the pending step's pre-text is spoken when the step is a see step or when
		// it is the local turn.
		if(isFTUE() && userActions != null && userActions.Count > FtueGameState)
		{
			UserAction actionUser = userActions[FtueGameState];
			if(actionUser != null)
			{
				if(actionUser.IsSee() || turnUid == playerMe.uid)
				{
					Util.Log(actionUser.action + " pre text is " + actionUser.getPreText());
					if(actionUser.getPreText().Length > 0)
					{
						TriggerDealerChat(actionUser.getPreText(), false, true);
					}
				}
			}
		}
		UpdatePlayerTurn ();

		potHandler.UpdateChips (pot ,totalPot);
	}

	/// <summary>
	/// An event that is sent when the current table is intsufficient of chips to further continue the game.
	/// </summary>
	private void processMessageGameNochips(JsonData message) {
		// Data is either a boot figure or a snapshot, and a failed number parse applies it as a
		// snapshot. A positive figure below the current boot amount shows the market for "Boot
		// Amount" (for example 500 against 1000); anything else shows it for "play".
		double bootAmount = -1;
		JsonData dataMsg = null;
		try {
			dataMsg = message ["Data"];
			bootAmount = Util.GetDoubleFromJsonData (dataMsg);
		} catch (Exception) {
			Util.Log("Unable to Conver to Double.");
			if (message ["Data"] != null) {
				UpdateGameData (message ["Data"]);
			}
		}

		if (bootAmount > 0
		    && this.bootAmount > bootAmount) {
			DoOORFlow ("Boot Amount");
		} else {
			DoOORFlow ("play");
		}
		playerMe.UpdateStatus(null);
	}

	/// <summary>
	/// An event that is sent when to make a player see(reveal) his cards.
	/// </summary>
	private void processMessageGameActionPresee(JsonData message) {
		// Pre-see data is applied only for the local player, then the card reveal runs with UI
		// updates.
		if ((string)message ["Data"] ["uid"] == GameManager.Instance.GetUser().uid) {
			playerMe.SetUserData (message ["Data"]);
			Util.Log ("MESSAGE_GAMEACTION_PRE_SEE playerme");
			PreSeeCommonBehaviour (message, true);
		}
	}

	/// <summary>
	/// An event that triggered when player wants to see(reveal) his card.
	/// </summary>
	private void processMessageGameActionSee (JsonData message) {
		// Applies the seen-card snapshot and clears the temporary seen state set by OnTapCards.
		Util.Log ("OnMessage - Action,See");
		UpdateGameData (message ["Data"]);
		playerMe.ResetTempState ();
		// The one-card variant plays no card-flip sound.
		if (GameManager.Instance.GetLoadedLevelName () != "game_onecard") {
			SoundManager.Instance.PlaySound ("sfx/SeeCards");
		}
	}

	// =============================================
	
	/// <summary>
	/// An event that is sent to announce a winner for the game.
	/// </summary>
	void processMessageGameWinner(JsonData message) {
		// Starts the win sequence. Processing pauses and the four-second timer starts. The
		// coroutine is started by name so OnReloadGame can stop it with
		// StopCoroutine("WinAnimation").
		ApplyGALoadingOverlay(string.Empty, false, false);
		PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_NONE;  
		// A private reload waits for the win to finish before its change animation continues.
		if (PrivateGameManager.Instance.ReloadInProgress) {
			PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_WINWAIT;
		}
		shouldStopProcessing = true;
		ProcessingStartTimer = DateTime.Now;
		StartCoroutine("WinAnimation", message);
	}
	
	/// <summary>
	/// An event that is sent when a player has left the game.
	/// </summary>
	private void processMessagePlayerLeft(JsonData message) {
		// The local player's own departure is not handled here.
		if (playerMe.uid != ((string)message ["XtraData"])) {
			Player plr = GetPlayer ((string)message ["XtraData"]);
			if (plr) {
				string plrName = plr.name;
				plr.Reset();
				plr.DoAction (Message.MESSAGE_PLAYER_LEFT, null);

				string gameInfoMsg = string.Empty;
				UpdateGameMenuButtons();
				// A departing balance below the boot during a running or closing hand adds an
				// explanation. An empty explanation makes TriggerDealerChat do nothing, so the
				// dealer speaks only in that case.
				double currentChips = Util.GetDoubleFromJsonData(message["Data"]["cc"]);
				if (currentChips < bootAmount) {
					if(State == (uint)GameState.GAME_STATE_RUNNING || State == (uint)GameState.GAME_STATE_CLOSING)
					{
						gameInfoMsg = plrName + " has left the table because he did not have enough chips to make that boot amount";
					}
					
				}
				infoBox.ShowText(Util.UppercaseFirst(plrName) + " has left the table");
				TriggerDealerChat(gameInfoMsg);
			}
		}

		// With fewer than two active players left, the local status is refreshed.
		if (GetActivePlayerCount() < (minimumPlayersOnTable + 1)){
			playerMe.UpdateStatus(null);
		}
	}
	
	/// <summary>
	/// An event that is sent whne side show has been accepted during play, player is askes to see his cards.
	/// </summary>
	private void processMessageGameActionSideshowAccepted(JsonData message) {
		Player plr = GetPlayer((string)message["XtraData"]);
		if(plr)
		{
			// The 3 is passed to the seat's accept action.
			plr.DoAction(Message.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED, 3);
		}
	}
	
	/// <summary>
	/// An event that is sent whne side show has been rejected during play.
	/// </summary>
	private void processMessageGameActionSideshowRejected(JsonData message) {
		Player plr = GetPlayer((string)message["XtraData"]);
		if (plr) {
			plr.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW_REJECTED, null);
		}
	}
	
	/// <summary>
	/// Processes the message sideshow.
	/// </summary>
	/// <param name="message">Message.</param>
	public virtual void processMessageSideshow(JsonData message)
	{
		// The player asked to decide (XtraData) gets the dealer's pointer and the sideshow dialog.
		// The requester (Data.uid) pays betAmount, with a balance animation between the current
		// balance and that balance plus the bet.
		if (playerMe.uid == (string)message ["XtraData"]) {
			Player plr = GetPlayer ((string)message ["Data"]);
			dealer.DoDealerAnimation ("dealer_ss", DefaultPlayerToPos [playerMe], null);
			playerMe.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW, plr);
		} else if (playerMe.uid == (string)message ["Data"] ["uid"]) {
			ApplyGALoadingOverlay(string.Empty, false, false);
			if (this.playerMe.RemoveBetAmount (betAmount)) {
				playerMe.DoBetAnimation (true);
				double currentChips = GameManager.Instance.GetUser ().ChipsCur;
				playerMe.DoStatusAmountAnim (currentChips, (currentChips + betAmount), true);
			}
		}
	}
	
	/// <summary>
	/// An event to animate the winner and loser in case of sideshow.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageGameActionSidwshowResult(JsonData message) {
		// The sideshow result carries objects with uid and cards, so the animation runs in its
		// local-player form.
		StartCoroutine (SideShowWinAnimation(message, true, null));
	}

	/// <summary>
	/// An event thta is sent when all the players in a table reveals their cards.
	/// </summary>
	public virtual void processMessageGameAllcards(JsonData message) {
		// Reveals every hand once there are more than minimumPlayersOnTable entries. A blind local
		// player is flipped and marked seen; other seats flip from their sideshow position.
		dealer.isTipAllowed = false;
		UpdateGameData (message ["XtraData"]);
		JsonData cardsMessage = message ["Data"];
		if (cardsMessage.Count > (minimumPlayersOnTable)) {
			for(int v = 0; v < cardsMessage.Count; v++)
			{
				Player plr = GetPlayer((string)cardsMessage[v]["uid"]);
				if(plr == null) {
					continue;
				}
				if(plr == this.playerMe) {
						if(plr.State == PlayerState.PLAYER_STATE_BLIND)
						{
							plr.cards.SeenToSideShow();
							plr.UpdateCards(cardsMessage[v]["cards"], true);
							plr.State = PlayerState.PLAYER_STATE_SEEN;
						} else if (plr.State == PlayerState.PLAYER_STATE_SEEN) {
							plr.UpdateCards(cardsMessage[v]["cards"], true);
						}
				}
				else {
					plr.cards.SeenToSideShow();
					plr.UpdateCards(cardsMessage[v]["cards"],true);
				}
			}
		}
		potHandler.UpdateChips (pot, totalPot);
	}

	/// <summary>
	/// An event that notifies a player to whether make a call(Chaal),Blind or accept sideshow etc.
	/// </summary>
 	private void processMessageGameBroadcast(JsonData message) {
		// The pot is redrawn before the broadcast handler, which may change pot again.
		potHandler.UpdateChips (pot,totalPot);
		HandleBroadcast (message);
	}
	
	/// <summary>
	/// Data and XtraData are two unsigned values passed to the leaderboard movement.
	/// </summary>
	private void processMessageLeaderboardUpdated (JsonData message) {
		LeaderboardManager.Instance.ShowLeaderboardMovement(Util.GetULongFromJsonData (message ["Data"]), Util.GetULongFromJsonData (message ["XtraData"]));
	}

	/// <summary>
	/// An event that is sent to inform a player that pot limit has been reached no further chaal can be carried out.
	/// </summary>
	private void processMessageGamePotLimit (JsonData message) {
		// Announces the pot cap in the info box and with a dealer animation.
		Util.Log ("Pot limit has been reached");
		infoBox.ShowText ("Max Pot Limited Reached");
		dealer.DoDealerAnimation ("dealer_max_pot", null, null);
	}
	
	

	/// <summary>
	/// An event sent to show a dialog messages that table is full and they cannot join this particular table.
	/// </summary>
	private void processMessageGameFull(JsonData message) {
		// A full table ends the connection. When the player came through an invite, the message
		// names the inviter; otherwise the server text is used, falling back to a default when
		// empty.
		string errMsg = string.Empty;
		GameSocketManager.Instance.TerminateConnection = true;
		GameManager.Instance.playerInGame = false;
		if (GameSocketManager.Instance.InviterName != string.Empty) {
			errMsg = GameSocketManager.Instance.InviterName + "'s Table Already Has 5 Players!";
			GameSocketManager.Instance.InviterName = string.Empty;
		} else {
			errMsg = (string)message ["Data"];
		}
		if (errMsg.Length > 0) {
			GameSocketManager.Instance.TerminateReason = errMsg;
		} else {
			GameSocketManager.Instance.TerminateReason = "Sorry, Game is Full!";
		}
	}

	/// <summary>
	/// An event that indicates that conection game is not found on server.
	/// </summary>
	private void processMessageGameNotFound(JsonData message) {
		// Same flow as the full-table case, with its own texts for an invite and for the fallback.
		string errMsg = string.Empty;
		GameSocketManager.Instance.TerminateConnection = true;
		GameManager.Instance.playerInGame = false;
		if (GameSocketManager.Instance.InviterName != string.Empty) {
			errMsg = GameSocketManager.Instance.InviterName + " Has Left The Table He Invited You To";
			GameSocketManager.Instance.InviterName = string.Empty;
		} else {
			errMsg = (string)message ["Data"];
		}
		if (errMsg.Length > 0) {
			GameSocketManager.Instance.TerminateReason = errMsg;
		} else {
			GameSocketManager.Instance.TerminateReason = "Game Could not be found on server!";
		}
	}
	
	/// <summary>
	/// An event that indicates that conection game id is not valid.
	/// </summary>
	private void processMessageInvalidGameID(JsonData message) {
		// An invalid game id ends the session with the generic network message.
		GameSocketManager.Instance.TerminateConnection = true;
		GameManager.Instance.playerInGame = false;
		GameSocketManager.Instance.TerminateReason = "Could not connect to server, Please check your network connection!";
	}
	
	/// <summary>
	/// An event that is sent when there is a change in boot amount, chaal or max pot limit by admin and there are some users with required amount to continue game in case of private tables.
	/// </summary>
	private void processMessagePlayersData(JsonData message) {
		// Reply to UpdatePrivateGameCallback. Seated players (ps neither 6 nor 0) whose cc is
		// below NextGame's ba are listed, with "You" moved to the front.
		JsonData reloadData = PrivateGameManager.Instance.NextGame;
		JsonData playersList = message ["Data"];
		List<string> insufficientUIds = new List<string>();
		for (int v = 0; v < playersList.Count; v++) {
			JsonData plr = playersList [v];
			if ((int)plr ["ps"] != 6 && (int)plr ["ps"] != 0 && Util.GetDoubleFromJsonData (plr ["cc"]) < Util.GetDoubleFromJsonData (reloadData ["ba"])) {
				if (playerMe.uid == (string)plr ["uid"]) {
					insufficientUIds.Insert (0, "You");
				} else {
					insufficientUIds.Add ((string)plr ["name"]);				
				}
			}

		}
		
		string kickingNamesString = string.Empty;
		// Names are joined as "You, Ann & Bob": all but the last with ", ", the trailing comma
		// trimmed and " & " added, then the last name.
		for(int v = 0; v < insufficientUIds.Count -1 ; v++) {
			kickingNamesString +=  insufficientUIds[v] + ", ";
		}
		if(string.Empty != kickingNamesString) {
			kickingNamesString = kickingNamesString.Substring(0, kickingNamesString.Length - 2);
			kickingNamesString += " & ";
		}

		if(insufficientUIds.Count > 0) {
			kickingNamesString += insufficientUIds[insufficientUIds.Count - 1];
		}
		
		// With anyone at risk, the warning dialog is given SendUpdateGameMessage as its confirm
		// action. Otherwise the update is sent at once.
		if(kickingNamesString.Length > 0) {
			string warningMsg = "The Stakes You Set Are Very High It Could Lead To\n"+kickingNamesString+"\nGetting Kicked Out";
			PrivateGameManager.Instance.ShowStakeWarningDialog(SendUpdateGameMessage, warningMsg);
		} else {
			SendUpdateGameMessage();
		}
	}


	/// <summary>
	/// Processes the message game action chaal.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageGameActionChaal(JsonData message) {
		// Confirmation of the local chaal; the shared bet path deducts and adds to the pot.
		DoBetAction (message, "Chaal");
	}
	
	/// <summary>
	/// Processes the message game action blind.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageGameActionBlind(JsonData message) {
		DoBetAction (message, "Blind");
	}

	/// <summary>
	/// Processes the message game action show.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageGameActionShow(JsonData message) {
		// Deducts the show cost from XtraData and animates the balance when the deduction
		// succeeds.
		ApplyGALoadingOverlay("Show", false, false);
		double betAmount = Util.GetDoubleFromJsonData (message ["XtraData"]);
		if (playerMe.RemoveBetAmount (betAmount)) {
			double currentChips = GameManager.Instance.GetUser().ChipsCur;
			playerMe.DoStatusAmountAnim(currentChips, (currentChips + betAmount), true);
		}
	}

	/// <summary>
	/// Processes the message game action sideshow error.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageGameActionSideshowError(JsonData message) {
		ApplyGALoadingOverlay(string.Empty, false, false);
	}

	/// <summary>
	/// Processes the message game dealer speak.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageGameDealerSpeak(JsonData message) {
		// An empty or unreadable Data is ignored; anything else is spoken and queued.
		string dealerSpeak = string.Empty;
		Util.LogError("DEALER TO SPEAK"+message.ToJson());
		try{
			dealerSpeak = (string)message["Data"];
			if(dealerSpeak.Length > 0)
			{
				TriggerDealerChat(dealerSpeak,false,true);
			}
		}catch(Exception ex) {
			Util.Log("exception trying to make dealer speak "+ex);
		}
	}
	
	/// <summary>
	/// Processes the message player insurance update.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessagePlayerInsuranceUpdate(JsonData message)
	{
		// The sparkle animation applies Data as user data through CallbackFromInsuranceSparkle,
		// while the dialog shows the abbreviated refund from XtraData.
		GameManager.Instance.ShowIAPAnimation(CallbackFromInsuranceSparkle, message["Data"]);
		Util.LogError("Insurance update = " + Util.GetDoubleFromJsonData(message["XtraData"]));
		double refundAmount = Util.GetDoubleFromJsonData(message["XtraData"]);
		// Turning the dialog off and on makes Unity run its enable logic again before new text is
		// loaded.
		gameInfoDialog.gameObject.SetActive(false);
		gameInfoDialog.gameObject.SetActive(true);
		string refundString = Util.GetAbbreviatedValueForAmountAC(refundAmount, 5) + " Has Been Refunded As Part Of Insurance Policy";
		gameInfoDialog.LoadGameInfo(refundString);
	}

	/// <summary>
	/// Processes the message game available.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageGameAvailable(JsonData message)
	{		
		// True means a table is available. Fast switch reuses the socket with a switch request
		// when a game object exists; otherwise the scene reloads.
		bool available= (bool)message["Data"];
		if(available)
		{
			StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "back", "newtable", string.Empty, string.Empty));
			GameManager.Instance.EnteredGameFromLobby = false;
			GameManager.Instance.ShowLoadNewTableUI();
			GameManager.Instance.JumpType = jumpTracking.NewtableJump;
			if(RuntimeManager.Instance.ShouldFastSwitch())
			{
				Game game = GameManager.Instance.GetGame();
				if(null != game)
				{
					game.SendSwitchRequest();
				}
				else
				{
					GameManager.Instance.ReloadGameNewTable();
				}
			}
			else
			{	
				Debug.LogError("RELOAD TABLE NORMAL CALLED");

				GameManager.Instance.ReloadGameNewTable();
			}
		}
		else
		{
			Debug.LogError(" processMessageGameAvailable show dialog"+available);
			//Only perform when on restore only
			if(!GameManager.Instance.isGameReloadForReconnect)
			{
				StartCoroutine(GameManager.Instance.showCannotCreateNewTableUI());
			}
		}
	}

	/// <summary>
	/// Processes the message switch table.
	/// </summary>
	/// <param name="message">Message.</param>
	public virtual void processMessageSwitchTable(JsonData message) {
		// A successful switch clears the pot and table state for the new table. Anything else
		// terminates with the network message.
		Message action = (Message)(int)message["Data"];
		if (action == Message.MSG_SWITCH_TABLE_SUCCESS) {
			potHandler.Reset();
			ResetGame();
		} else {
			GameSocketManager.Instance.TerminateReason = "Could not connect to server, Please check your network connection!";
			GameSocketManager.Instance.TerminateConnection = true;
		}
	}
	
	/// <summary>
	/// Processes the message switch state.
	/// </summary>
	/// <param name="message">Message.</param>
	void processMessageSwitchState(JsonData message) {
		// Logs the jump direction for the local player in jump games, under different stat keys
		// for packed jumps and new-table jumps.
		if(playerMe.uid == (string)message ["XtraData"] && GameManager.Instance.isJumpTeenPatti()) {
			SwitchState state = (SwitchState)(int)message ["Data"];

			if (GameManager.Instance.JumpType == jumpTracking.PackedJump) {
				StatsManager.Instance.LogCountStats ("game_action", "variation", "jump_teenpatti", "jump", state.ToString (), StatsManager.Instance.GetBootAmountForStats ().ToString ());
			} else {
				StatsManager.Instance.LogCountStats("game_action", "jump_teenpatti", "back", "newtable", state.ToString (), StatsManager.Instance.GetBootAmountForStats ().ToString ());
			}
			Util.Log ("switch type up/low/same is"+state.ToString ());
		}
	}
	
	/// <summary>
	/// One switch covering the message types that the separate handlers above cover, with the same
	/// bodies, plus waiting, no-players and create-error. Here the start case does not raise
	/// OnGameStart and the not-found case leaves playerInGame set; unmatched types go to Dispatch.
	/// </summary>
	protected virtual void processIndividualMessage(JsonData message) {
		string errMsg = string.Empty;
		switch ((Message)(int)message ["Msg"]) {
			case Message.MESSAGE_GAMEACTION_GIFT:
				if((string)message ["Data"]["uid"] == this.playerMe.uid)
				{
					playerMe.DoAction(Message.MESSAGE_GAMEACTION_GIFT,message["Data"]);
					GameHudBtnBehavior.Instance.giftButton.GetComponent<GiftHudIconController>().shouldCheckFreeGifts = true;
				}
				GiftMessage giftMessage = LitJson.JsonMapper.ToObject<GiftMessage>(message["XtraData"].ToJson());
				string giftName = GiftManager.Instance.giftConfigMap[giftMessage.id].name;
				int GiftCount = giftMessage.to.Length;
				GiftManager.Instance.DoGiftAnimation(giftMessage);
				StatsManager.Instance.LogCountStats("game_actions", "gifting", GameManager.Instance.GetLoadedLevelName(), giftName, "sent", string.Empty, GiftCount);
				break;
				case Message.MESSAGE_PLAYER_JOINED:
				Util.Log ("OnMessage - Player Joined");
				Util.Log("Player Joined : " + (string)message ["XtraData"]);
			ExtensionMethods.SafeInvoke<string>(OnPlayerJoinGame,(string)message ["XtraData"]);
			
			HandlePlayerJoin (message);
			break;

			case Message.MESSAGE_GAME_NOPLAYERS:
				Util.Log ("OnMessage - NoPlayers");
				if(GetActivePlayerCount() == minimumPlayersOnTable) // Let alone
				{
				StartCoroutine(TriggerPlayerAloneAnimations(true));
			}
			break;
			
			case Message.MESSAGE_GAME_WAITING:
			case Message.MESSAGE_WAIT_FOR_PLAYER:
				HandleGameWaiting();
			break;
			
			case Message.MESSAGE_GAME_STARTING:
				maxChaalMsgCount = 0;
			isLossEconomyLogged = false;
			receivedStartMessage = true;
			Util.Log ("OnMessage - starting");
			if(playerMe.IsInitialized())
			{
				UpdateGameData (message ["Data"], true);
			}
			TriggerInviteAnimations(false);
			UnlockPrivateSettings(true);
			
				if(PrivateGameManager.Instance.PrivateGame && ShowObjectiveType != GameInfoType.GAME_NO_CHANGE)
				{
					ShowGameObjective(ShowObjectiveType);
				}
				
				if (!playerMe.IsInGame ()) {
					this.playerMe.spectatorTurn++;
					if (this.playerMe.spectatorTurn > Globals.MaxSpectatorTurn) {
						Util.Log ("Spectated more than 2 games, So Terminated Connections when Msg Start is received");
						GameSocketManager.Instance.TerminateConnection = true;
						GameManager.Instance.playerInGame = false;
						if(GameManager.Instance.HasPendingInvite == InviteState.INVITE_LATER)
						{
							GameManager.Instance.HasPendingInvite = InviteState.INVITE_NOW;
							Util.Log("updating the invite status to invite now incase of spectators");
						}
						else
						{
							GameManager.Instance.BackToLobby("You dont have enough chips to make a play");
						}
						return;
					}
				}
				potHandler.Reset();
				curPlayer = null;
				StartCoroutine (GameStartAnimation (message ["Data"]));
				break;
				
				case Message.MESSAGE_GAME_PROGRESS:
					StartCoroutine(TriggerWelcomeMessage());
			
				if (!receivedStartMessage && this.playerMe.cards != null) {
				handStartTime = System.DateTime.UtcNow;
				hasCollectedBootAmount = true;
				receivedStartMessage = true;
			} else {
				Util.Log("Message start received");
			}
			turnTimerStart = System.DateTime.Now;
			Util.Log ("OnMessage - Game Started");
			UpdateGameData (message ["Data"]);
			potHandler.UpdateChips (pot, totalPot);
			turnUid = (string)message ["XtraData"];
			Util.Log ("turn uid - "+turnUid);
			UpdatePlayerTurn ();
			break;

		case Message.MESSAGE_GAME_CLOSING:
			Util.Log ("OnMessage - Closing Game");
			receivedStartMessage = false;
			foreach(Player plr in GetPlayersOnTable()){
				plr.ResetStatus();
			}
			int waitTime = (int)RuntimeManager.Instance.GetFlag("wait_after_game");
			infoBox.ShowText ("Game Starting..", waitTime/1000);


			if (PrivateGameManager.Instance.ReloadInProgress) {
				try
				{
					Util.Log("Disconnect triggered in queue close condition");
					GameDisconnect();
					string gType = (string)PrivateGameManager.Instance.NextGame["gt"];
					StartCoroutine( CheckAndReloadNewTable(gType));
				}
				catch(Exception)
				{
					break;
				}
				Util.Log("Started reloadinf the game change");
				}
				else {
				Util.Log("ReloadProgress is not enabled");
				}
				break;
				
			case Message.MESSAGE_GAME_CHANGETURN:
				turnTimerStart = System.DateTime.Now;
			if (message ["Data"] != null) {
				UpdateGameData (message ["Data"]);
			}
			turnUid = (string)message ["XtraData"];
			Util.Log ("turn uid - " + turnUid);
			if(isFTUE() && userActions != null && userActions.Count > FtueGameState)
			{
				UserAction actionUser = userActions[FtueGameState];
				if(actionUser != null)
				{
					if(actionUser.IsSee() || turnUid == playerMe.uid)
					{
						Util.Log(actionUser.action + " pre text is " + actionUser.getPreText());
						if(actionUser.getPreText().Length > 0)
						{
							TriggerDealerChat(actionUser.getPreText(), false, true);
						}
					}
				}
			}
			UpdatePlayerTurn ();
			potHandler.UpdateChips (pot,totalPot);
			break;

		case Message.MESSAGE_GAME_NOCHIPS:
			double dataBootAmount = -1;
			JsonData dataMsg = null;
			try {
				dataMsg = message ["Data"];
				dataBootAmount = Util.GetDoubleFromJsonData (dataMsg);
			} catch (Exception) {
				Util.Log("Unable to Conver to Double.");
				if (message ["Data"] != null) {
					UpdateGameData (message ["Data"]);
				}
			}

			if (dataBootAmount > 0
			    && this.bootAmount > dataBootAmount) {
				DoOORFlow ("Boot Amount");
			} else {
				DoOORFlow ("play");
			}
			playerMe.UpdateStatus(null);
			break;

		case Message.MESSAGE_GAMEACTION_PRE_SEE:
			if ((string)message ["Data"] ["uid"] == GameManager.Instance.GetUser().uid) {
				playerMe.SetUserData (message ["Data"]);
				Util.Log ("MESSAGE_GAMEACTION_PRE_SEE playerme");
				PreSeeCommonBehaviour (message, true);
			}
			break;
		case Message.MESSAGE_GAMEACTION_SEE:
			Util.Log ("OnMessage - Action,See");
			UpdateGameData (message ["Data"]);
			playerMe.ResetTempState ();
			if (GameManager.Instance.GetLoadedLevelName () != "game_onecard") {
				SoundManager.Instance.PlaySound ("sfx/SeeCards");
			}
			break;
		case Message.MESSAGE_GAME_WINNER:
			ApplyGALoadingOverlay(string.Empty, false, false);
			PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_NONE;  
			if (PrivateGameManager.Instance.ReloadInProgress) {
					PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_WINWAIT;
				}
				shouldStopProcessing = true;
				ProcessingStartTimer = DateTime.Now;
				StartCoroutine("WinAnimation", message);
				break;

			case Message.MESSAGE_PLAYER_LEFT:
				if (playerMe.uid != ((string)message ["XtraData"])) {
					Player plr = GetPlayer ((string)message ["XtraData"]);
					if (plr) {
						string plrName = plr.name;
						plr.Reset();
						plr.DoAction (Message.MESSAGE_PLAYER_LEFT, null);

						string gameInfoMsg = string.Empty;
						UpdateGameMenuButtons();
						double currentChips = Util.GetDoubleFromJsonData(message["Data"]["cc"]);
						if (currentChips < bootAmount) {
							if(State == (uint)GameState.GAME_STATE_RUNNING || State == (uint)GameState.GAME_STATE_CLOSING)
							{
							gameInfoMsg = plrName + " has left the table because he did not have enough chips to make that boot amount";
							}
				
						}
						infoBox.ShowText(Util.UppercaseFirst(plrName) + " has left the table");
						TriggerDealerChat(gameInfoMsg);
					}
				}

				if (GetActivePlayerCount() < (minimumPlayersOnTable + 1)){
					playerMe.UpdateStatus(null);
				}
				break;

			case Message.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED:
				Player plr2 = GetPlayer((string)message["XtraData"]);
				if(plr2)
				{
					plr2.DoAction(Message.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED, 3);
				}
				break;
		case Message.MESSAGE_GAMEACTION_SIDESHOW_REJECTED:
			Player plr3 = GetPlayer((string)message["XtraData"]);
				if (plr3) {
					plr3.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW_REJECTED, null);
				}
				break;
		case Message.MESSAGE_GAMEACTION_SIDESHOW:
			if (playerMe.uid == (string)message ["XtraData"]) {
				Player plr = GetPlayer ((string)message ["Data"]);
				dealer.DoDealerAnimation ("dealer_ss", DefaultPlayerToPos [playerMe], null);
				playerMe.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW, plr);
			} else if (playerMe.uid == (string)message ["Data"] ["uid"]) {
				ApplyGALoadingOverlay(string.Empty, false, false);
				if (this.playerMe.RemoveBetAmount (betAmount)) {
					playerMe.DoBetAnimation (true);
					double currentChips = GameManager.Instance.GetUser ().ChipsCur;
					playerMe.DoStatusAmountAnim (currentChips, (currentChips + betAmount), true);
				}
			}
			break;

		case Message.MESSAGE_GAMEACTION_SIDESHOW_RESULT:
			StartCoroutine (SideShowWinAnimation(message, true, null));
			break;

		case Message.MESSAGE_GAME_ALLCARDS:
			dealer.isTipAllowed = false;
			UpdateGameData (message ["XtraData"]);
			JsonData cardsMessage = message ["Data"];
			if (cardsMessage.Count > (minimumPlayersOnTable)) {
				for(int v = 0; v < cardsMessage.Count; v++)
				{
					Player plr = GetPlayer((string)cardsMessage[v]["uid"]);
					if(plr == null) {
						continue;
					}
					if(plr == this.playerMe) {
								if(plr.State == PlayerState.PLAYER_STATE_BLIND)
								{
									plr.cards.SeenToSideShow();
									plr.UpdateCards(cardsMessage[v]["cards"], true);
									plr.State = PlayerState.PLAYER_STATE_SEEN;
								} else if (plr.State == PlayerState.PLAYER_STATE_SEEN) {
									plr.UpdateCards(cardsMessage[v]["cards"], true);
								}
						}
						else {
							plr.cards.SeenToSideShow();
							plr.UpdateCards(cardsMessage[v]["cards"],true);
						}
				}
			}
			potHandler.UpdateChips (pot, totalPot);
				break;

		case Message.MESSAGE_GAME_BROADCAST:
			potHandler.UpdateChips (pot,totalPot);
			HandleBroadcast (message);
			break;

		case Message.MESSAGE_GAME_POT_LIMIT:
			Util.Log ("Pot limit has been reached");
			infoBox.ShowText ("Max Pot Limited Reached");
			dealer.DoDealerAnimation ("dealer_max_pot", null, null);
			break;

		case Message.MESSAGE_LEADERBOARD_UPDATED:
				LeaderboardManager.Instance.ShowLeaderboardMovement(Util.GetULongFromJsonData (message ["Data"]), Util.GetULongFromJsonData (message ["XtraData"]));
				break;

			case Message.MESSAGE_GAME_FULL:
				GameSocketManager.Instance.TerminateConnection = true;
				GameManager.Instance.playerInGame = false;
				if (GameSocketManager.Instance.InviterName != string.Empty) {
				errMsg = GameSocketManager.Instance.InviterName + "'s Table Already Has 5 Players!";
					GameSocketManager.Instance.InviterName = string.Empty;
				} else {
					errMsg = (string)message ["Data"];
				}
				if (errMsg.Length > 0) {
					GameSocketManager.Instance.TerminateReason = errMsg;
				} else {
					GameSocketManager.Instance.TerminateReason = "Sorry, Game is Full!";
				}
				break;

			case Message.MESSAGE_GAME_NOT_FOUND:
				GameSocketManager.Instance.TerminateConnection = true;
				if (GameSocketManager.Instance.InviterName != string.Empty) {
					errMsg = GameSocketManager.Instance.InviterName + " Has Left The Table He Invited You To";
					GameSocketManager.Instance.InviterName = string.Empty;
				} else {
					errMsg = (string)message ["Data"];
				}
				if (errMsg.Length > 0) {
					GameSocketManager.Instance.TerminateReason = errMsg;
				} else {
					GameSocketManager.Instance.TerminateReason = "Game Could not be found on server!";
				}
				break;

			// Create errors and invalid ids share the generic network termination.
			case Message.MESSAGE_CREATE_GAME_ERROR:
			case Message.MESSAGE_INVALID_GAME_ID:
				GameSocketManager.Instance.TerminateConnection = true;
				GameManager.Instance.playerInGame = false;
				GameSocketManager.Instance.TerminateReason = "Could not connect to server, Please check your network connection!";
				break;
				
			case Message.MESSAGE_PLAYERS_DATA:
				JsonData reloadData = PrivateGameManager.Instance.NextGame;
				JsonData playersList = message ["Data"];
				List<string> insufficientUIds = new List<string>();
				for (int v = 0; v < playersList.Count; v++) {
					JsonData plr = playersList [v];
					if ((int)plr ["ps"] != 6 && (int)plr ["ps"] != 0 && Util.GetDoubleFromJsonData (plr ["cc"]) < Util.GetDoubleFromJsonData (reloadData ["ba"])) {
						if (playerMe.uid == (string)plr ["uid"]) {
							insufficientUIds.Insert (0, "You");
						} else {
							insufficientUIds.Add ((string)plr ["name"]);				
						}
					}
					
				}

				string kickingNamesString = string.Empty;
				for(int v = 0; v < insufficientUIds.Count -1 ; v++) {
					kickingNamesString +=  insufficientUIds[v] + ", ";
				}
				if(string.Empty != kickingNamesString) {
					kickingNamesString = kickingNamesString.Substring(0, kickingNamesString.Length - 2);
					kickingNamesString += " & ";
				}

				if(insufficientUIds.Count > 0) {
					kickingNamesString += insufficientUIds[insufficientUIds.Count - 1];
				}
				
				if(kickingNamesString.Length > 0) {
					string warningMsg = "The Stakes You Set Are Very High It Could Lead To\n"+kickingNamesString+"\nGetting Kicked Out";
					PrivateGameManager.Instance.ShowStakeWarningDialog(SendUpdateGameMessage, warningMsg);
				} else {
					SendUpdateGameMessage();
				}
				break;
				
			case Message.MESSAGE_GAMEACTION_CHAAL:
				DoBetAction (message, "Chaal");
				break;
				
			case Message.MESSAGE_GAMEACTION_BLIND:
				DoBetAction (message, "Blind");
				break;

			case Message.MESSAGE_GAMEACTION_SHOW:
				ApplyGALoadingOverlay("Show", false, false);
			double showAmount = Util.GetDoubleFromJsonData (message ["XtraData"]);
			if (playerMe.RemoveBetAmount (showAmount)) {
				double currentChips = GameManager.Instance.GetUser().ChipsCur;
				playerMe.DoStatusAmountAnim(currentChips, (currentChips + showAmount), true);
			}
			break;
			
		case Message.MESSAGE_GAMEACTION_ERROR_BLIND:
		case Message.MESSAGE_GAMEACTION_ERROR_SHOW:
		case Message.MESSAGE_GAMEACTION_ERROR_SIDESHOW:
		case Message.MESSAGE_GAMEACTION_ERROR_CHAAL:
			ApplyGALoadingOverlay(string.Empty, false, false);
			break;
		case Message.MESSAGE_GAME_DEALER_SPEAK:
				string dealerSpeak = string.Empty;
			Util.LogError("DEALER TO SPEAK"+message.ToJson());
			try{
				dealerSpeak = (string)message["Data"];
				if(dealerSpeak.Length > 0)
				{
						TriggerDealerChat(dealerSpeak,false,true);
				}
			}catch(Exception ex) {
				Util.Log("exception trying to make dealer speak "+ex);
			}
			break;
		case Message.MESSAGE_PLAYER_INSURANCE_UPDATE:
			GameManager.Instance.ShowIAPAnimation(CallbackFromInsuranceSparkle, message["Data"]);
			Util.LogError("Insurance update = " + Util.GetDoubleFromJsonData(message["XtraData"]));
			double refundAmount = Util.GetDoubleFromJsonData(message["XtraData"]);
			gameInfoDialog.gameObject.SetActive(false);
			gameInfoDialog.gameObject.SetActive(true);
			string refundString = Util.GetAbbreviatedValueForAmountAC(refundAmount, 5) + " Has Been Refunded As Part Of Insurance Policy";
			gameInfoDialog.LoadGameInfo(refundString);
			break;
		case Message.MESSAGE_SWITCH_TABLE:
			Message action = (Message)(int)message["Data"];
			if (action == Message.MSG_SWITCH_TABLE_SUCCESS) {
				potHandler.Reset();
	            ResetGame();
			} else {
				GameSocketManager.Instance.TerminateReason = "Could not connect to server, Please check your network connection!";
				GameSocketManager.Instance.TerminateConnection = true;
			}
			break;
		case Message.MESSAGE_SWITCH_STATE:
			if(playerMe.uid == (string)message ["XtraData"] && GameManager.Instance.isJumpTeenPatti()) {
				SwitchState switchState = (SwitchState)(int)message ["Data"];

				if (GameManager.Instance.JumpType == jumpTracking.PackedJump) {
					StatsManager.Instance.LogCountStats ("game_action", "variation", "jump_teenpatti", "jump", switchState.ToString (), StatsManager.Instance.GetBootAmountForStats ().ToString ());
				} else {
					StatsManager.Instance.LogCountStats("game_action", "jump_teenpatti", "back", "newtable", switchState.ToString (), StatsManager.Instance.GetBootAmountForStats ().ToString ());
				}
				Util.Log ("switch type up/low/same is"+switchState.ToString ());
			}
			break;
		default:
			// The messages this switch has no case for go to their static handler.
			GameSocketManager.Instance.Dispatch (message);
			break;
		}
	}
	
	/// <summary>
	/// Applied once the insurance sparkle finishes, so the balance changes after the animation.
	/// </summary>
	void CallbackFromInsuranceSparkle(JsonData data)
	{
		playerMe.SetUserData(data);
	}

		
	/// <summary>
	/// On the local turn: with more than two active players, Sideshow is offered only when the
	/// previous player has seen their cards; with two or fewer, Show replaces Sideshow.
	/// </summary>
	void UpdateGameMenuButtons() {
		if(turnUid == playerMe.uid) {
			if(GetNumberOfActivePlayers() > 2) {
				Player plr=	  getPreviousActivePlayer(string.Empty);
					if(plr.State == PlayerState.PLAYER_STATE_SEEN) {
						sideshowBtn.gameObject.SetActive(true);
					} else {
						sideshowBtn.gameObject.SetActive(false);
					}
			} else  {
				sideshowBtn.gameObject.SetActive(false);
				showBtn.gameObject.SetActive(true);
			}
		} 
	}
	
	/// <summary>
	/// Resets the table for waiting. If the local player is the only active one, empty seats are
	/// cleared and the alone prompts start after 2.5 s.
	/// </summary>
	protected virtual void HandleGameWaiting()
	{
		Util.Log("OnMessage - waiting ");
		
			ResetGame ();
		
		potHandler.Reset();
		if(GetActivePlayerCount() == minimumPlayersOnTable) // Let alone
		{
			for (int j=0; j<players.Count; j++) {
				Player plr1 = players [j];
				if(plr1.uid == string.Empty)
				{
					plr1.Reset();
				}
			}
			StartCoroutine(TriggerPlayerAloneAnimations(true));
		}
	}

	/// <summary>
	/// Sends the stake change for the next game. XtraData is NextGame serialised to a JSON string
	/// inside the outer JSON.
	/// </summary>
	protected virtual void SendUpdateGameMessage() {
		Util.Log("In SendUpdateGameMessage");
		
		JsonData reloadData = PrivateGameManager.Instance.NextGame;
		
		Util.Log("Sending update game setting in state : " + state.ToString());
		
		string dataString = reloadData.ToJson();
		
		Dictionary<string, object> message = new Dictionary<string, object>();
		message.Add("Msg", (int)Message.MESSAGE_GAME_UPDATE_SETTINGS);
		message.Add("Data", playerMe.uid);
		message.Add("XtraData", dataString);
		
		string json = LitJson.JsonMapper.ToJson(message);
		Util.Log(json.ToString());
		SendData(json);
	}
	
	/// <summary>
	/// Speaks one welcome line after a join. During a private type change it first moves to
	/// FINAL_CHAT_START and waits 3 s; once in that state it glows the info button and ends the
	/// change.
	/// </summary>
	protected virtual System.Collections.IEnumerator TriggerWelcomeMessage(string message = "")
	{
		if(PrivateGameManager.Instance.PrivateGame &&  PrivateGameManager.Instance.GameChangeState != GameChangeAnimState.GAME_CHANGE_ANIM_END && PrivateGameManager.Instance.GameChangeState !=  GameChangeAnimState.GAME_CHANGE_ANIM_NONE && PrivateGameManager.Instance.GameChangeState !=  GameChangeAnimState.GAME_CHANGE_ANIM_FINAL_CHAT_START)
		{
			Util.Log("Waiting for Game Change State to move to GameChangeAnimState.GAME_CHANGE_ANIM_FINAL_CHAT_START state");
			PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_FINAL_CHAT_START;
			yield return new WaitForSeconds(3f);
		}

		string msg = string.Empty;
		msg = message;
		// A caller-supplied message wins; otherwise the text depends on the scene, or on private
		// versus public and first-time play.
		if(hasPlayerJoined)
		{
			if (msg == string.Empty) {
				if(levelName == "game_allopen")
				{
					msg = "You can see everyones cards, except yours!";
				}
				else if (levelName == "game_mufli") {
					if(PrivateGameManager.Instance.PrivateGame)
					{
						msg = "Lowest Hand Wins!";
					}
					else
					{
						msg = "Welcome to Mufli! Lowest Hand Wins";
					}
				} else if (levelName == "game_nolimits") {
					if(PrivateGameManager.Instance.PrivateGame)
					{
						msg = "No Pot Limit Here!";	
					}
					else
					{
						msg = "Welcome To No Limit Teen Patti ! No Pot Limit Here!";	
					}
					
				} else if (levelName == "game_onecard") {
					msg = "Highest Card Wins, In Case Of Tie Highest Suit Wins";
				} else if (PrivateGameManager.Instance.PrivateGame) {
					if(gType == "instant")
					{
						msg = "Regular Teen Patti Rules Apply";
					}
				} else {
					msg = "Welcome " + playerMe.name;
					// The first FTUE welcome logs the entry stat and replaces the greeting, then
					// clears the flag so this happens once.
					if(isFTUEFirst)
					{
						StatsManager.Instance.LogCountStats("ftue", levelName, "enter", string.Empty, string.Empty, string.Empty);
						msg = "Welcome To Real Teen Patti";
						isFTUEFirst =  false;
					}
				}
			}
			hasPlayerJoined =  false;
			TriggerDealerChat(msg,false,true);
		}
		// Closing the change here lets the next game start with no objective pending.
		if(PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_FINAL_CHAT_START)
		{
			StartGlowAnimation(infoGlowWidget, true);
			PrivateGameManager.Instance.GameChangeState =  GameChangeAnimState.GAME_CHANGE_ANIM_END;
			ShowObjectiveType =  GameInfoType.GAME_NO_CHANGE;
		}
	}


	private void playNextMessage() {

	}

	/// <summary>
	/// Foreground processing of one queued message per frame: the sequence check, then the static
	/// handlers, then stats.
	/// </summary>
	protected virtual void ProcessMessage() {
		JsonData message = null;
		message = GameSocketManager.Instance.Dequeue (false);      
		
		
		if (message == null) {
			return;
		}
		
		// On public tables, a message that should follow the local join but arrives first starts a
		// new-table reload and is dropped.
		if (!IsPrivateGame() && CheckForCorrectSequence(message)) {
			return;
		}
		GameSocketManager.Instance.Dispatch (message);
		// Statistics are taken from the same message after it has been dispatched.
		UpdateStatDetails (message);
	}
	
	/// <summary>
	/// Returns true when the message must be dropped. The local player's own join sets
	/// PlayerJoinedMessageRecieved and passes. A start-type message, or another player's join,
	/// before that flag is set reloads a new table.
	/// </summary>
	public bool CheckForCorrectSequence(JsonData message) {
		if(((int)message ["Msg"]) == (int)Message.MESSAGE_PLAYER_JOINED && (string)message["XtraData"] == GameManager.Instance.GetUser().uid) {
			GameManager.Instance.PlayerJoinedMessageRecieved = true;
			Util.Log("game join message recieved before game start");
			return false;
		}
		if (!GameManager.Instance.PlayerJoinedMessageRecieved && (ShouldMessageComeAfterJoin(message))) {
			Util.Log("game join not Recieved  loading new table");
			GameManager.Instance.ReloadGameNewTable();
			
			return true;
			
		}
		return false;
	}
	
	/// <summary>
	/// On the all-open scene, XtraData lists the other players' cards, which are shown face up; the
	/// local player's own entry is skipped. Elsewhere XtraData holds the local player's cards.
	/// </summary>
	protected virtual void PreSeeCommonBehaviour(JsonData message, bool updateUI = true) {
		if(levelName == "game_allopen")
		{
			
			if (message ["XtraData"] == null) {
				return;
			}
			
			JsonData cardsMessage = message ["XtraData"];
			if (cardsMessage.Count > 0) {
				for (int v=0; v<cardsMessage.Count; v++) {
					Player player = GetPlayer((string)cardsMessage [v]["uid"]);
					
					if(player.uid != this.playerMe.uid)
					{
						// In the background the flip animation is skipped and only the card data
						// is updated.
						if(!Globals.AppBackground)
						player.cards.SeenToPack();
						player.UpdateCards(cardsMessage [v]["cards"], updateUI);
					}
				}
			}

		} else {
			playerMe.UpdateCards(message ["XtraData"], updateUI);
		}
	}
	
	/// <summary>
	/// Records hand timing and results: a local win logs the pot as an int, a local sideshow loss
	/// ends the hand timer, and a closing logs the chips and level.
	/// </summary>
	protected virtual void UpdateStatDetails(JsonData data)
	{
		switch((Message)(int)data["Msg"])
		{
		case Message.MESSAGE_GAME_WINNER:
			if(hasCollectedBootAmount)
			{
				Player plr = GetPlayer((string)data ["XtraData"] ["uid"]);
				handEndTime = System.DateTime.UtcNow;
				timeBtwHands = handEndTime.Subtract(handStartTime);
				if (plr == playerMe)
				{

					GoogleAnalytics.Instance.DoLogEvent("Games Played", GameManager.Instance.GetLoadedLevelName(), "Won", (int)pot);
					
				}
			}
			break;
		case Message.MESSAGE_GAMEACTION_SIDESHOW_RESULT:
			Player looser = GetPlayer((string)data["XtraData"]["uid"]);
			if(playerMe.uid == looser.uid)
			{
				handEndTime = System.DateTime.UtcNow;
				timeBtwHands = handEndTime.Subtract(handStartTime);
				isLossEconomyLogged = true;
			}
			break;
		case Message.MESSAGE_GAME_CLOSING:
			StatsManager.Instance.LogCountStats ("game_stats", "chips", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Instance.GetUser ().ChipsCur);
			StatsManager.Instance.LogCountStats ("game_stats", "level", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Instance.GetUser ().level);
			break;
		}
	}
	
	// Animations
	protected System.Collections.IEnumerator SideShowWinAnimation (JsonData message, bool playerMeInvolved, JsonData data = null) {
		Action animationCompleteCallback = null;
		Action createNewtablecallback = null;
		Player winner, looser;
		if(playerMeInvolved)
		{
			winner = GetPlayer((string)message ["Data"]["uid"]);
			looser = GetPlayer((string)message ["XtraData"]["uid"]);

		}
		else
		{
			winner = GetPlayer((string)message ["Data"]);
			looser = GetPlayer((string)message ["XtraData"]);
		}
		// Only when the local player took part are the opponent's cards revealed.
		if (playerMe.uid == winner.uid || playerMe.uid == looser.uid) {
			if(playerMeInvolved)
			{
				if (playerMe.uid != winner.uid) {
					winner.UpdateCards (message ["Data"] ["cards"], true);
					winner.cards.SeenToSideShow ();
					// A local loss resumes processing when the dealer finishes, and in jump games
					// it asks for a new table after the win animation.
					animationCompleteCallback = HandleInvitesOnHandComplete;

					if(GameManager.Instance.GType == "nolimits" && GameManager.Instance.IsJumpTeenPatti)
					{
						createNewtablecallback = ReloadTableInJumpTP;
					}	

				} else {
					looser.UpdateCards (message ["XtraData"] ["cards"], true);
					looser.cards.SeenToSideShow ();
				}
			}
			
		}
		// The two cards stay visible for 2 s before the result plays.
		yield return new WaitForSeconds (2f);
		winner.StopSideShowAnimation ();
		looser.StopSideShowAnimation ();
		winner.DoSideShowWinAnimation (3, createNewtablecallback);
		dealer.DoDealerAnimation ("dealer_ss_tu", DefaultPlayerToPos [winner],animationCompleteCallback);
		SoundManager.Instance.PlaySound ("sfx/SideShowResult");
		if (playerMe.uid == winner.uid || playerMe.uid == looser.uid) {
			if(winner.uid != playerMe.uid && playerMeInvolved)
			{
				winner.cards.BlindToSeen ();
			}
			
		}
		// The broadcast snapshot is applied after the animation, so the pot and state change once
		// the result has been shown.
		if (data != null) {
			UpdateGameData (data);
		}
	}

	/// <summary>
	/// Shows every active seat's cards, waits 3 s, then declares the winner.
	/// </summary>
	protected System.Collections.IEnumerator WinAnimation(JsonData message) {
		SendMessageToAllPlayers(Message.MESSAGE_GAMEACTION_SHOW, message);
		yield return new WaitForSeconds (3f);
		DeclareWinner (message);
	}
	
	/// <summary>
	/// Sends the pot to the winner's display position. With more than one active player, the dealer
	/// claps and every active seat gets the winner message; with one left, only the winner acts and
	/// their cards are packed away.
	/// </summary>
	protected virtual void DeclareWinner(JsonData message) {
		
		Player winner = GetPlayer ((string)message ["XtraData"] ["uid"]);
		if (!winner) {
			return;
		}

		potHandler.StartWinAnimation (DefaultPlayerToPos [winner]);
		if (GetNumberOfActivePlayers () > minimumPlayersOnTable) {
			if (winner != playerMe) {
				string handName = (string)message ["Data"];
				infoBox.ShowText(GetWinnerMessage(winner, handName), 3.0f);
				int playerPos = DefaultPlayerToPos[winner];
				dealer.DoDealerAnimation ("dealer_clap", playerPos, HandleInvitesOnHandComplete);
				SendMessageToAllPlayers (Message.MESSAGE_GAME_WINNER, message);
			} else {
				int playerPos = DefaultPlayerToPos[winner];
				dealer.DoDealerAnimation ("dealer_clap", playerPos, HandleInvitesOnHandComplete);
				SendMessageToAllPlayers (Message.MESSAGE_GAME_WINNER, message);
			}
		} else {
			int playerPos = DefaultPlayerToPos[winner];
			dealer.DoDealerAnimation ("dealer_clap", playerPos, HandleInvitesOnHandComplete);
			if (winner == playerMe) {
				winner.DoAction (Message.MESSAGE_GAME_WINNER, message);
			} else {
				JsonData otherMsg = message;
				winner.DoWinAction (otherMsg);
				infoBox.ShowText (Util.UppercaseFirst(winner.name) + " Wins", 3.0f);
				if(winner.State !=  PlayerState.PLAYER_STATE_BLIND)
				{
							Debug.LogError("PLAYER ME WINNER SEEN TO PACK");
							winner.cards.SeenToPack();
				}
				else
					winner.cards.BlindToPack(0f);
			}	
		}
	}
	
	/// <summary>
	/// Ends the pause set by the winner handler before its timeout, and converts a deferred invite
	/// after 0.5 s.
	/// </summary>
	protected virtual void HandleInvitesOnHandComplete() {
		shouldStopProcessing = false;
		StartCoroutine(HandlePendingInvitesAsync());
		
	}
	
	/// <summary>
	/// Asks the server for a new table as a packed jump. The EnteredGameFromLobby flag is cleared
	/// first so the next join is not treated as a lobby entry.
	/// </summary>
	public virtual void ReloadTableInJumpTP()
	{
		GameManager.Instance.EnteredGameFromLobby = false;
		GameManager.Instance.JumpType = jumpTracking.PackedJump;
		GameManager.Instance.SendCheckForTableRequest();
	}
	
	/// <summary>
	/// Waits 0.5 s, then promotes an INVITE_LATER to INVITE_NOW so UpdateGame acts on it.
	/// </summary>
	System.Collections.IEnumerator HandlePendingInvitesAsync()
	{
		yield return new WaitForSeconds(0.5f);
		if(GameManager.Instance.HasPendingInvite == InviteState.INVITE_LATER)
		{
			Util.Log("converting pending invite to go now");
			GameManager.Instance.HasPendingInvite = InviteState.INVITE_NOW;
		}
	}
	
	// Processing chat messages 
	protected void QueueMessage(string uid, string name, string msg) {
		ChatHistoryData chatHistoryData = new ChatHistoryData();
		chatHistoryData.uid = uid;
		chatHistoryData.name = name;
		chatHistoryData.msg = msg;
		
		if (chatHistoryDataQueue.Count > 20) {
			chatHistoryDataQueue.Dequeue();
		}
		chatHistoryDataQueue.Enqueue(chatHistoryData);
	}
	
	/// <summary>
	/// Broadcasts wrap the real action in XtraData, whose own Msg, Data and XtraData carry the
	/// details; the outer Data sometimes holds a snapshot.
	/// </summary>
	protected virtual void handleIndividualBroadcast(JsonData message) {
		JsonData xtraMsg = message ["XtraData"];
		switch ((Message)(int)xtraMsg ["Msg"]) {
			case Message.MESSAGE_GAMEACTION_CHAT:
				// The local player's own chat is skipped because OnChatMessage already stored and
				// showed it.
				Player plr = GetPlayer((string)xtraMsg ["XtraData"]);
				string playerName = plr.GetFormattedString(plr.Name);
				if(plr.uid != playerMe.uid)
				{
					QueueMessage(plr.uid, playerName, (string)xtraMsg ["Data"]);
					plr.DoAction(Message.MESSAGE_GAMEACTION_CHAT, (string) xtraMsg ["Data"]);
				}
				break;

			case Message.MESSAGE_GAMEACTION_GIFT:
				Util.Log("MESSAGE_GAMEACTION_GIFT, Gift Response.");
				GiftMessage giftMessage = LitJson.JsonMapper.ToObject<GiftMessage>(xtraMsg["XtraData"].ToJson());
				GiftManager.Instance.DoGiftAnimation(giftMessage);
			
			break;
			
		case Message.MESSAGE_DEALER_TALK:
			string dealerTalk = xtraMsg["Data"].ToString();
			string dealerType = xtraMsg["XtraData"].ToString();
			// The talk key is prefixed with "dealer_" to name the dealer animation.
			dealer.DoDealerAnimation("dealer_"+dealerTalk, dealerType, null);
			break;
			
		// Deducts the tip from the tipper's seat and plays the dealer's thank-you at their display
		// position. With fewer than two active players the pot view is cleared.
		case Message.MESSAGE_GAMEACTION_TIPDEALER:
			plr = GetPlayer((string)xtraMsg["Data"]);
			if (plr == null) {
				return;
			}
			Dictionary<string, object> msg = new Dictionary<string, object>();
			msg ["name"] = plr.Name;
			msg ["position"] = DefaultPlayerToPos [plr];
			plr.RemoveBetAmount(Util.GetDoubleFromJsonData(xtraMsg["XtraData"]));
			plr.DoAction(Message.MESSAGE_GAMEACTION_TIPDEALER, Util.GetDoubleFromJsonData(xtraMsg["XtraData"]));
			dealer.DoDealerAnimation("dealer_kiss", msg, null);
			if((long)GetNumberOfActivePlayers() < (minimumPlayersOnTable + 1))
			{
				potHandler.Reset();
			}
			break;	
			
		// Another player's blind counts as "same" when it equals betAmount. The pot grows by the
		// amount and betAmount becomes it; for example betAmount 100 and a blind of 200 is not
		// "same".
		case Message.MESSAGE_GAMEACTION_BLIND:
			if (playerMe.uid != (string)xtraMsg["Data"]) {
				plr = GetPlayer((string)xtraMsg["Data"]);
				bool same = Util.GetDoubleFromJsonData(xtraMsg["XtraData"]) == betAmount;
				if (plr) {
					plr.DoAction(Message.MESSAGE_GAMEACTION_BLIND, same);
					double blindAmount = Util.GetDoubleFromJsonData(xtraMsg["XtraData"]);
					this.pot += blindAmount;
					betAmount = blindAmount;
					
					potHandler.UpdateChips(pot, totalPot);
					infoBox.ShowText(plr.Name + " played a Blind of " + Util.GetAbbreviatedValueForAmount(blindAmount, 5, true, true));
				}
			}
			
			break;
		// A chaal counts as "same" at double the last bet: with betAmount 100, a chaal of 200 is
		// "same" and 400 is not. The amount is added to pot and becomes the new betAmount.
		case Message.MESSAGE_GAMEACTION_CHAAL:
			if (playerMe.uid != (string)xtraMsg["Data"]) {
				bool same =  Util.GetDoubleFromJsonData (xtraMsg["XtraData"]) == betAmount * 2;
				plr = GetPlayer((string)xtraMsg["Data"]);
				if (plr) {
					plr.DoAction(Message.MESSAGE_GAMEACTION_CHAAL, same);
					double chaalAmount = Util.GetDoubleFromJsonData(xtraMsg["XtraData"]);
					this.pot += chaalAmount;
					betAmount = chaalAmount;
					potHandler.UpdateChips(pot, totalPot);
					infoBox.ShowText(plr.Name + " played a Chaal of " + Util.GetAbbreviatedValueForAmount(chaalAmount, 5, true, true));
				}
			}
			
			break;
			
		// The seen-card snapshot is applied, and the text uses the singular "card" in one-card
		// games.
		case Message.MESSAGE_GAMEACTION_SEE:
			UpdateGameData (message ["Data"]);
			if (GameManager.Instance.GetLoadedLevelName () != "game_onecard") {
				SoundManager.Instance.PlaySound ("sfx/SeeCards");
			}
			plr = GetPlayer((string)xtraMsg["Data"]);
			if (plr) {
				if(GameManager.Instance.GType != "onecard")
				{
				infoBox.ShowText (plr.Name + " has seen the cards", 2f);
			} else {
					infoBox.ShowText (plr.Name + " has seen the card", 2f);
				}
			}
			
			break;
			
		// The requester pays the current betAmount into the pot and stops their timer. The asked
		// player gets the dealer pointer and prompt unless they are local; their dialog is raised
		// by the direct sideshow message.
		case Message.MESSAGE_GAMEACTION_SIDESHOW:
			string sideShowPlayerUid = (string)xtraMsg ["XtraData"];
			plr = GetPlayer((string)xtraMsg ["Data"]);
			if (plr) {
				plr.DoBetAnimation(true);
				plr.StopTurn(false);
			}
			pot += betAmount;
			potHandler.UpdateChips(pot, totalPot);
			if (playerMe.uid != sideShowPlayerUid) {
				Player plrToAsk = GetPlayer(sideShowPlayerUid);
				dealer.DoDealerAnimation ("dealer_ss", DefaultPlayerToPos [plrToAsk], null);
				plrToAsk.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW, null);
			} 
			break;
		case Message.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED:
			string sideShowAcceptedPlayerUid = (string)xtraMsg ["XtraData"];
			Player plr2 = GetPlayer(sideShowAcceptedPlayerUid);
			if(plr2)
			{
				plr2.DoAction(Message.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED, null);
			}
			break;
		case Message.MESSAGE_GAMEACTION_SIDESHOW_REJECTED:
			string sideShowRejectedPlayerUid = (string)xtraMsg ["XtraData"];
			if(message ["Data"] != null){
				UpdateGameData (message ["Data"]);
			}
			Player plr3 = GetPlayer(sideShowRejectedPlayerUid);
			if (plr3) {
				plr3.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW_REJECTED, null);
			}
			
			break;
			
		case Message.MESSAGE_GAMEACTION_SIDESHOW_RESULT:
			StartCoroutine (SideShowWinAnimation(message ["XtraData"], false, message ["Data"]));
			break;
			
		// Counts the local player's packs, which may end the session at the limit unless the
		// invite dialog is open. It also promotes deferred invites, and in jump games with others
		// still in play it looks for a new table after 1.2 s.
		case Message.MESSAGE_GAMEACTION_PACK:
			if(message ["Data"] != null){
				UpdateGameData (message ["Data"]);
			}
			plr = GetPlayer((string)xtraMsg["Data"]);
			if (!plr) {
				break;
			}
			infoBox.ShowText (plr.Name + " has packed");
			
			if (plr.uid == playerMe.uid) {
				autoPackCount ++;
				handEndTime = System.DateTime.UtcNow;
				timeBtwHands = handEndTime.Subtract(handStartTime);
				isLossEconomyLogged = true;
				if(autoPackCount >= Globals.MaxAutoPack && !IsInviteDialogActive())
				{
						GameSocketManager.Instance.TerminateConnection = true;
						GameManager.Instance.playerInGame = false;

				}
				if(GameManager.Instance.HasPendingInvite == InviteState.INVITE_LATER)
				{
					GameManager.Instance.HasPendingInvite = InviteState.INVITE_NOW;
					Util.Log("updating the invite status to invite now incase of pack");
				}
				if (GameManager.Instance.GType == "nolimits" && GameManager.Instance.IsJumpTeenPatti && GetNumberOfActivePlayers () > 1) {
					Invoke ("ReloadTableInJumpTP", 1.2f);
				}
			}
			break;
		// Cancels the sideshow on both seats: XtraData names one and Data the other.
		case Message.MESSAGE_GAMEACTION_SIDESHOW_CANCEL:
			if(message ["Data"] != null){
				UpdateGameData (message ["Data"]);
			}
			plr = GetPlayer((string)xtraMsg["XtraData"]);
			if (plr) {
				plr.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW_CANCEL, null);
				plr = GetPlayer((string)xtraMsg["Data"]);
				plr.DoAction (Message.MESSAGE_GAMEACTION_SIDESHOW_CANCEL, null);
			}
			break;
		// The show request is announced; the cards arrive in the winner flow.
		case Message.MESSAGE_GAMEACTION_SHOW:
			plr = GetPlayer((string)xtraMsg ["Data"]);
			if (plr != null) {
				potHandler.UpdateChips (pot, totalPot);
				infoBox.ShowText (plr.Name + " has asked for a Show");
			}
			break;
		// Stores the next game's settings and locks stake editing. A lone player sets
		// OnlyActivePlayer, so their join can reload straight away; a change that keeps the
		// variant ends the reload and picks the objective.
		case Message.MESSAGE_GAME_UPDATE_SETTINGS:
			bool shouldShowStack = false;
			isLevelChanged = 0;
			if((int)xtraMsg["Data"]["lvl"] > PrivateGameManager.Instance.GameLevel)
			{
				shouldShowStack = true;
			}
			
			PrivateGameManager.Instance.NextGame = xtraMsg["Data"];
			PrivateGameManager.Instance.GameLevel = (int)xtraMsg["Data"]["lvl"];
			PrivateGameManager.Instance.AdminName = (string)xtraMsg["Data"]["an"];
			PrivateGameManager.Instance.AdminPic = (string)xtraMsg["Data"]["ap"];
			PrivateGameManager.Instance.AdminMsg = (string)xtraMsg["Data"]["am"];
			PrivateGameManager.Instance.ReloadInProgress = true;
			UnlockPrivateSettings();
			if(GetActivePlayerCount() < (minimumPlayersOnTable + 1))
			{
				GameSocketManager.Instance.OnlyActivePlayer =  true;
				
			}
			
			if(((string)xtraMsg["Data"]["gt"]) == gType)
			{
				PrivateGameManager.Instance.ReloadInProgress = false;
				isLevelChanged = minimumPlayersOnTable;
				if(!GameSocketManager.Instance.OnlyActivePlayer)
				{
					ShowObjectiveType = shouldShowStack?GameInfoType.GAME_PARAM_INCR:GameInfoType.GAME_PARAM_DECR;
				}
				else
				{
					ShowObjectiveType = GameInfoType.GAME_DEFAULT_START;		
				}
			}
			break;
		// Speaks without queueing, unlike the direct dealer-speak message.
		case Message.MESSAGE_GAME_DEALER_SPEAK:
				try{
				string dealerSpeak = (string)message["Data"];
				if(dealerSpeak.Length > 0)
				{
					Dictionary<string, object> messageData = new Dictionary<string, object> ();
					messageData ["msg"] = dealerSpeak;
					messageData ["userMsg"] = false;
					dealer.DoDealerAnimation ("dealer_talk", messageData, null);
				}
			}catch(Exception ex) {
				Util.Log("exception trying to make dealer speak "+ex);
			}
			break;
		// Departure inside a broadcast: the departing uid is in XtraData.XtraData and their chips
		// in XtraData.Data.cc, and the outer snapshot is applied after the seat reset.
		case Message.MESSAGE_PLAYER_LEFT:
				if (playerMe.uid != ((string)xtraMsg ["XtraData"])) {
					Player leftPlr = GetPlayer ((string)xtraMsg ["XtraData"]);
					if (leftPlr) {
						string plrName = leftPlr.name;
						leftPlr.Reset();
						leftPlr.DoAction (Message.MESSAGE_PLAYER_LEFT, null);

						string gameInfoMsg = string.Empty;
						UpdateGameMenuButtons();
						double currentChips = Util.GetDoubleFromJsonData(xtraMsg["Data"]["cc"]);
						if (currentChips < bootAmount) {
							if(State == (uint)GameState.GAME_STATE_RUNNING || State == (uint)GameState.GAME_STATE_CLOSING)
							{
							gameInfoMsg = plrName + " has left the table because he did not have enough chips to make that boot amount";
							}
				
						}
						infoBox.ShowText(Util.UppercaseFirst(plrName) + " has left the table");
						TriggerDealerChat(gameInfoMsg);
					}
				}
				if(message ["Data"] != null){
					UpdateGameData (message ["Data"]);
				}
	
				if (GetActivePlayerCount() < (minimumPlayersOnTable + 1)){
					playerMe.UpdateStatus(null);
				}
				break;
		}
	}

	// =============================================
	protected virtual void UnlockPrivateSettings(bool unlock = false) {
		if(unlock)
		{
			PrivateGameManager.Instance.SelectStakesLocked = false;
		}
		else
		{
			StartGlowAnimation(settingsGlowWidget);
			PrivateGameManager.Instance.SelectStakesLocked = true;
		}
	}
	
	// Showing broadcasts
	protected virtual void HandleBroadcast(JsonData message) {
		handleIndividualBroadcast (message);
	}
	
	// Game Info message display
	protected void ShowGameInfoDialog() {
		Util.Log("Showing Game Info");
		if(!GameManager.Instance.isPopupActive())
		{
			string gameInfoMsg = Constants.GAME_TYPE_NAMES[gType].ToUpper() + " TEEN PATTI";
			gameInfoDialog.gameObject.SetActive(false);
			gameInfoDialog.gameObject.SetActive(true);
			Util.Log("Showing Game Dialog with Text : " + gameInfoMsg);
			gameInfoDialog.LoadGameInfo(gameInfoMsg, PrivateGameManager.Instance.GameInfoCompletedCallback);
		}
		else
		{
			Util.Log("Unable to Show Game Info");
		}
		
	}
	
	/// <summary>
	/// Public tables only: shows or removes the game-start dialog.
	/// </summary>
	protected void ShowGameStartMsg(bool show = true) {
		if(!PrivateGameManager.Instance.PrivateGame)
		{
			if(show)
			{
				Util.LogError("Showing Game Start from Game Info Clone");
				GameManager.Instance.ShowGameStartDialog();
			} else {
				GameManager.Instance.DestroyGameStartDialog();
			}
		}
	}

	/// <summary>
	/// Opens the table info with boot, max chaal and pot limit, adding the variant name for a type
	/// change, and copies those values to PrivateGameManager. If a popup is open, the change
	/// animation skips ahead to dealing.
	/// </summary>
	protected void ShowGameObjective(GameInfoType gameTypeChanged = GameInfoType.GAME_DEFAULT_START ) {
		Util.Log("Game Objective called when game type change is "+gameTypeChanged);
		if(!GameManager.Instance.isPopupActive())
		{
			tableinfo.gameObject.SetActive(false);
			tableinfo.gameObject.SetActive(true);
			string gameType = string.Empty;
			if(gameTypeChanged == GameInfoType.GAME_TYPE_CHANGE)
			{
				if(PrivateGameManager.Instance.GameChangeState ==  GameChangeAnimState.GAME_CHANGE_ANIM_NEW_START)
				{
					PrivateGameManager.Instance.GameChangeState =  GameChangeAnimState.GAME_CHANGE_ANIM_INFOWAIT;
				}
				gameType = gType;
				ShowObjectiveType = GameInfoType.GAME_NO_CHANGE;
			}
			
			tableinfo.LoadTableInfo(bootAmount, maxChaal, totalPot, gameType);
			PrivateGameManager.Instance.UpdatePrivateGameData(bootAmount,maxChaal,totalPot);
		}
		else
		{
			Util.Log("PopUp is active so info dialog cannot be displayed");
			if(PrivateGameManager.Instance.GameChangeState ==  GameChangeAnimState.GAME_CHANGE_ANIM_NEW_START)
			{
				PrivateGameManager.Instance.GameChangeState =  GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS;
			}
		}
		// A default-start objective is shown once, then cleared.
		if (ShowObjectiveType == GameInfoType.GAME_DEFAULT_START) {
			ShowObjectiveType =  GameInfoType.GAME_NO_CHANGE;
		}
	}

	/// <summary>
	/// Parents a copy of the table info under PopupPanel, or under UI Root when that panel is
	/// missing.
	/// </summary>
	GameObject CreateObjectiveDialog() {
		GameObject root = GameObject.Find("PopupPanel");
		if(!root) {
			root = GameObject.Find("UI Root");
		}
		GameObject clone = NGUITools.AddChild(root, tableinfo.gameObject);
		return clone;
	}

	// Dealer Dealing
	protected virtual void DealCards() {
		overRideDealCard = false;
		dealer.DoDealerAnimation("dealer_deal", DefaultPosToPlayer, null);
	}
	
	// Other Player taps
	public void OnTapPlayer(object data) {
		GameObject go = (GameObject)data;
		Util.Log("OnTapPlayer game " + go.name);
		if (playerMe.seatPos == -1) {
			int pos = DefaultPlayerNameToPos[go.name];
			Player tempPlayer = DefaultPosToPlayer[pos];
			if (tempPlayer.seatPos > 0) {
				return;
			}
			Util.Log("Seat Selected " + pos);
		} else {
			Player plr = go.GetComponent<Player>();
			if (string.IsNullOrEmpty(plr.uid)) {
				GameManager.Instance.ShowInviteFriendsDialog();
				StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "invite", "open", string.Empty, string.Empty,GetNumberOfActivePlayers()));
			} else {
				GameManager.Instance.ShowProfileDialog(plr.uid);
			}
		}
	}
	/// <summary>
	/// Runs the invite post as a coroutine with GameInviteCallback as its result handler.
	/// </summary>
	public void SendInvite(string[] uids) {
		StartCoroutine(SendGameInvite(GameInviteCallback, uids));
	}

	/// <summary>
	/// The body has no yield, so the form is built when SendInvite calls it and only the post from
	/// Util.DoPost runs as the coroutine.
	/// </summary>
	IEnumerator SendGameInvite(Action<string, JsonData> callback, string[] uids) {
		string remote_url = Globals.GetRestEndPoint();
		string method = "sendInvite";
		SortedDictionary<string, string> optionalData = new SortedDictionary<string, string>();
		string uidsString = string.Join(",", uids);
		optionalData.Add("uid", GameManager.Instance.GetUser().uid);
		optionalData.Add("friendUid", uidsString);
		// Stored so the callback can tell whether every friend failed.
		inviteFriendUidsCount = uids.Length;
		InviteMsg inviteMsg = new InviteMsg();
		inviteMsg.gid = gid;
		Debug.LogError("SENDING TO GID :: "+inviteMsg.gid);
		inviteMsg.pgame = PrivateGameManager.Instance.PrivateGame;
		inviteMsg.gType = GameManager.Instance.GType;
		if(GameManager.Instance.IsJumpTeenPatti)
		{
			inviteMsg.jtp = true;

		}
		else
		{
			inviteMsg.jtp =  false;
		}
		inviteMsg.fname = GameManager.Instance.GetUser().name;
		inviteMsg.lname = GameManager.Instance.GetUser().lastName;
		inviteMsg.cid = cid;
		inviteMsg.invitedPic = GameManager.Instance.GetUser().pic;
		inviteMsg.inviterId = GameManager.Instance.GetUser().uid;
		string message = (PrivateGameManager.Instance.PrivateGame)?" has invited you to a Private Table":" has invited you to a table";
		optionalData.Add("invite", LitJson.JsonMapper.ToJson(inviteMsg));
		optionalData.Add("msg", Util.UppercaseFirst(inviteMsg.fname) + " " + message);
		
		WWWForm www = GameManager.Instance.BuildPostRequest(optionalData);
		return Util.DoPost (remote_url + method, www, callback, true);
	}
	
	/// <summary>
	/// A success whose Msg is the gift-error code lists uids that could not be invited. One uid
	/// names that person; a count equal to the request says all failed; otherwise some failed.
	/// Dialogs are skipped while another popup is open.
	/// </summary>
	public void GameInviteCallback(string msg, JsonData data) {
		
		if (msg == "success") {
			if ((int)data ["Msg"] == (int)Message.MESSAGE_GAMEACTION_GIFT_ERROR) {
				if(!GameManager.Instance.isPopupActive())
				{
					JsonData errorUids = data ["Data"];
					string errorMsg = string.Empty;
					if(errorUids.Count == 1)
					{
						errorMsg = errorUids[0] + " is on an older version \n and cannot be invited!";	
					}
					else if(errorUids.Count == inviteFriendUidsCount)
					{
						errorMsg = "All your friends are on an older version \n and cannot be invited!";
					}
					else
					{
						errorMsg = "Some of your friends are on an older version \n and cannot be invited!";
					}
					this.gameInfoDialog.gameObject.SetActive(false);
					this.gameInfoDialog.gameObject.SetActive(true);
					this.gameInfoDialog.LoadGameInfo(errorMsg);
				}
				else
				{
					Util.Log("Invite Friends Success Msg not show because a PopUp is active.");
				}
			} else {
				if(!GameManager.Instance.isPopupActive())
				{
					this.gameInfoDialog.gameObject.SetActive(false);
					this.gameInfoDialog.gameObject.SetActive(true);
					this.gameInfoDialog.LoadGameInfo("Your friends have been invited!");
				}
				else
				{
					Util.Log("Invite Friends Success Msg not show because a PopUp is active.");
				}
			}
		} else {
			Util.LogWarning ("Unable to send invites.");
			
		}
		inviteFriendUidsCount = 0;
	}
	
	/// <summary>
	/// Sends the local uid as the acceptance; the server answers with the accepted and result
	/// messages.
	/// </summary>
	public void OnSideShowAcceptClicked() {
		Util.Log ("Sending side show accept from game...");
		Dictionary<string, object> message = new Dictionary<string, object>();
		message.Add("Msg", (int)Message.MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED);
		message.Add("Data", playerMe.uid);
		message.Add("XtraData", string.Empty);
		string json = LitJson.JsonMapper.ToJson(message);
		SendData(json);
	}
	
	public void OnSideShowRejectClicked() {
		Util.Log ("Sending side show reject from game...");
		Dictionary<string, object> message = new Dictionary<string, object>();
		message.Add("Msg", (int)Message.MESSAGE_GAMEACTION_SIDESHOW_REJECTED);
		message.Add("Data", playerMe.uid);
		message.Add("XtraData", string.Empty);
		string json = LitJson.JsonMapper.ToJson(message);
		SendData(json);
	}
	
	/// <summary>
	/// Tapping the cards while blind sends a see request. During FTUE a step other than see shows
	/// its error instead. The player is marked seen at once with a temporary state, so OnHandleBet
	/// sends a chaal until the server's see message clears it.
	/// </summary>
	public virtual void OnTapCards(object data) {
		GameObject go = (GameObject)data;
		Util.Log("OnTapCards game " + go.name);
		UserAction actionUser = null;
		betController.gameObject.SetActive (false);
		if (playerMe.State == PlayerState.PLAYER_STATE_BLIND) {
			if(isFTUE() && userActions != null && userActions.Count > FtueGameState)
			{
				actionUser = userActions[FtueGameState];
				if(actionUser != null && !actionUser.IsSee())
				{
					TriggerDealerChat(actionUser.getErrorText(),false,true);
					return;
				}
			}
			Dictionary<string, object> message = new Dictionary<string, object>();
			message.Add("Msg", (int)Message.MESSAGE_GAMEACTION_SEE);
			message.Add("Data", playerMe.uid);
			message.Add("XtraData", string.Empty);
			
			string json = LitJson.JsonMapper.ToJson(message);
			
			SendData(json);
			if(actionUser!= null && actionUser.IsSee())
			{
				if(actionUser.getPostText().Length > 0)
				{
					TriggerDealerChat(actionUser.getPostText(), false, true);
				}
				FtueGameState++;
			}
			playerMe.State = PlayerState.PLAYER_STATE_SEEN;
			playerMe.SetTempState ();
			playerMe.UpdateCardAnimation(PlayerState.PLAYER_STATE_BLIND);
			// On the local turn the bet buttons switch right away, so Chaal replaces Blind without
			// waiting for the server.
			if (turnUid == playerMe.uid) {
			if(playerMe.State == PlayerState.PLAYER_STATE_BLIND)
			{
					Util.Log("player state still blind");
					chaalBtn.gameObject.SetActive(false);
					blindBtn.gameObject.SetActive(true);
				}
				else
				{
					Util.Log("player state see");
					chaalBtn.gameObject.SetActive(true);
					blindBtn.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Seated entries (ps neither 6 nor 0) update their seat. Other entries clear their seat, in
	/// the foreground only.
	/// </summary>
	private void UpdatePlayersData(JsonData players, bool init = false) {
		for (int i=0; i<players.Count; i++) {
			JsonData player = players [i];
			if ((int)player ["ps"] != 6 && (int)player ["ps"] != 0) {
				UpdatePlayerData (player, init);
			} else  if(!Globals.AppBackground){
				Player plr = GetPlayer ((string)player ["uid"]);
				if (plr) {
					plr.Reset();
				}
			}
		}
	}

	/// <summary>
	/// Maps a server seat to a view. Once the local player is seated, the view index is (5 - mySeat
	/// + pos) % 5; with mySeat 2, pos 4 gives index 2 (playerOther1) and pos 2 gives 0 (playerMe).
	/// Before seating, the fixed display map is used.
	/// </summary>
	private void UpdatePlayerData(JsonData player, bool init = false) {
		Player plr = null;
		if (this.playerMe.uid == ((string)player ["uid"])) {
			plr = playerMe;
		} else {
			int position = (int)player ["pos"];
			// A pos of -1 is an unseated player and gets no view.
			if(position == -1)
			{
				Util.Log("player pos - 1 -- " +((string)player["uid"]));
				return;
			}
			if (playerMe.seatPos != -1) {
				int totalVacantPlayersCount = 5;//=6- Dummy Player
				int myPosition = playerMe.seatPos;
				position = (totalVacantPlayersCount - myPosition + (int)player ["pos"])%totalVacantPlayersCount;
				plr = players [position];
			} else if(DefaultPosToPlayer.ContainsKey(position)) {
				plr = DefaultPosToPlayer [position];
			}else{
				return;
			}
		}
		// The background path stores data without UI; in the foreground the dummy's status is left
		// alone.
		if(Globals.AppBackground){
			plr.UpdateData(player);
		}else{
			if (plr == playerDummy) {
				return;
			}
			plr.UpdateStatus (player, init);
		}
	}

	/// <summary>
	/// Maps action names to buttons for the loading overlays. Click handlers are added once, the
	/// first time blind has no onClick, so repeat joins do not stack handlers.
	/// </summary>
	private void SetGameHandlers() {
		gameActionBtnGrp.Clear ();
		gameActionBtnGrp["Blind"] = blindBtn.gameObject;
		gameActionBtnGrp["Chaal"] = chaalBtn.gameObject;
		gameActionBtnGrp["Show"] = showBtn.gameObject;
		gameActionBtnGrp["Sideshow"] = sideshowBtn.gameObject;
		gameActionBtnGrp["Packed"] = packBtn.gameObject;
		if (UIEventListener.Get(blindBtn.gameObject).onClick == null) {
			UIEventListener.Get(blindBtn.gameObject).onClick += GetActionHandler();
			UIEventListener.Get(chaalBtn.gameObject).onClick += GetActionHandler();
			UIEventListener.Get(showBtn.gameObject).onClick += GetActionHandler();
			UIEventListener.Get(sideshowBtn.gameObject).onClick += GetActionHandler();
			UIEventListener.Get(packBtn.gameObject).onClick += GetActionHandler();
			if (PrivateGameManager.Instance.PrivateGame) {
				UIEventListener.Get(settingBtn.gameObject).onClick += GetActionHandler();
			}
		}
	}
	
    /// <summary>
    /// Subclasses return their own tap handler; the base routes taps to DoGameAction.
    /// </summary>
    protected virtual UIEventListener.VoidDelegate GetActionHandler(){
        return DoGameAction;
    }
	
	/// <summary>
	/// Initialises playerMe from its own entry and stops at the first match.
	/// </summary>
	protected void InitMyData(JsonData players) {
		for (int i=0; i<players.Count; i++) {
			JsonData player = players [i];
			
			if ((string)player ["uid"] == GameManager.Instance.GetUser().uid) {
				playerMe.Init(player);
				break;
			}
		}
	}

	/// <summary>
	/// Applies a full snapshot. It is ignored when null or empty; otherwise it is mapped through
	/// GameTO, the table fields are copied, and then the seats and dealer data are updated. Jump
	/// games also store the boot as the selected no-limit boot.
	/// </summary>
	protected void UpdateGameData(JsonData gameData, bool init = false) {
		if (gameData == null || gameData.ToJson().Length == 0) {
			return;
		}
		GameTO to = GameTO.ToObject(gameData);
		gid = to.gid;
		bootAmount = to.ba;
		if (GameManager.Instance.isJumpTeenPatti()) {
			GameManager.Instance.selectedNoLimitBoot = to.ba.ToString();
		}
		betAmount = to.bea;
		maxChaal = to.mc;
		totalPot = to.tp;
		pot = to.pot;
		state = to.state;
		totalRealPlayers = to.trp;
		totalBotPlayers = to.tbp;
		forceShowPercentage = to.ext.fsp;
		flexiCharges = to.ext.fc;
		jokerCard = to.ext.jcard;
		extraPot = to.ext.xpot;
		totalPlayersCount = totalBotPlayers + totalRealPlayers;
		ftue = to.ftue;
		FtueState = to.FtueState;
		uidPlayerisInJumpTP = to.uidJTP;
		// The FTUE script arrives as a JSON string; a parse failure is logged and the previous
		// script kept.
		if (ftue) {
			try {
				userActions = LitJson.JsonMapper.ToObject<List<UserAction>>(to.ua);
			} catch (Exception e) {
				Util.LogException(e);
			}
		}
		cid = to.cid;
		gType = to.gt;
		// Seats update after the fields, since UpdatePlayerData reads playerMe.seatPos, which
		// UpdateStatus may have set during this same loop.
		UpdatePlayersData(gameData["players"]["Plrs"], init);
		dealer.UpdateData(gameData["dd"]);
	}
	
	
	/// <summary>
	/// Snapshot shape for LitJson, which fills fields whose names match the JSON keys; ext holds
	/// the extra options.
	/// </summary>
	private class GameTO {
		public string gid;
		public double ba;
		public double bea;
		public double mc;
		public double tp;
		public double pot;
		public uint state;
		public int tbp, trp;
		public string cid;
		public string gt;
		public ExtraOptions ext;
		public bool ftue;
		public string ua;
		public List<string> uidJTP;
		public int FtueState;
		public GameTO() {
			
		}
		
		/// <summary>
		/// Round-trips JsonData through text to use LitJson's typed mapper.
		/// </summary>
		public static GameTO ToObject(JsonData gameData) {
			GameTO to = LitJson.JsonMapper.ToObject<GameTO>(gameData.ToJson());			
			return to;
		}
	}
	
	/// <summary>
	/// The snapshot's ext block: force-show fraction, flexi charges, joker card and extra pot.
	/// </summary>
	private class ExtraOptions {
		public double fsp;
		public double fc;
		public CardStructure jcard;
		public double xpot;
		
		public ExtraOptions() {
			
		}
		
	}
	
	
	/// <summary>
	/// One scripted FTUE step. "*" satisfies every check, and prefix or suffix matching lets
	/// "chaal_max" pass both IsChaal and IsMax.
	/// </summary>
	public class UserAction
	{
		public string action;
		public string pre_text;
		public string post_text;
		public string error_text;
		public string post_action;
		
		public UserAction() {
			
		}
		
		public bool IsSideShow(){
			if(action == "sideshow" || action == "*")
				return true;
			return false;
		}
		
		public bool IsShow(){
			if(action == "show" || action == "*")
				return true;
			return false;
		}
		
		
		public bool IsChaal(){
			if(action.StartsWith("chaal") || action == "*")
				return true;
			return false;
		}
		
		public bool IsBlind(){
			if(action.StartsWith("blind") || action == "*")
				return true;
			return false;
		}
		
		public bool IsSee(){
			if(action.StartsWith("see") || action == "*")
				return true;
			return false;
		}
		
		public bool IsPack(){
			if(action.StartsWith("pack") || action == "*")
				return true;
			return false;
		}
		
		public bool IsMax(){
			if(action.EndsWith("max") || action == "*")
				return true;
			return false;
		}
		
		
		public bool IsMin(){
			if(action.EndsWith("min") || action == "*")
				return true;
			return false;
		}
		
		/// <summary>
		/// Missing error text falls back to a generic refusal; the other getters fall back to empty
		/// strings.
		/// </summary>
		public string getErrorText()
		{
			if(error_text == null || error_text.Length == 0)
			{
				return "I dont think you should do that";
			}
			return error_text;
		}
		
		public string getPreText()
		{
			if(pre_text == null || pre_text.Length == 0)
			{
				return string.Empty;
			}
			return pre_text;
		}
		
		public string getPostText()
		{
			if(post_text == null || post_text.Length == 0)
			{
				return string.Empty;
			}
			return post_text;
		}
		
		public string getPostAction()
		{
			if(post_action == null || post_action.Length == 0)
			{
				return string.Empty;
			}
			return post_action;
		}
	}
	
	/// <summary>
	/// The local chat is stored and shown before sending, which is why the broadcast echo is
	/// ignored.
	/// </summary>
	public void OnChatMessage(object data) {
		string message = (string)data;
		Message msgType = Message.MESSAGE_GAMEACTION_CHAT;
		string json = Util.ConstructJsonMessage(msgType, message, playerMe.uid);
		QueueMessage(playerMe.uid, playerMe.Name, message);
		playerMe.DoAction(msgType, message);
		SendData (json);
	}

	/// <summary>
	/// The selected gift data is sent as it is, with the local uid as sender.
	/// </summary>
	public void OnGiftSelect(object data) {
		Message msgType = Message.MESSAGE_GAMEACTION_GIFT;
		string json = Util.ConstructJsonMessage(msgType, playerMe.uid, data);
		Util.LogError("Gift Request : "+json.ToString());
		SendData (json);
	}
	
	

	public void DealerLcbAnimation(object data){
		dealer.DoDealerAnimation ("dealer_lcb", data, null);
	}
	
	
	
	/// <summary>
	/// Runs the reload inside the socket manager's lock so messages are not processed during the
	/// rebuild.
	/// </summary>
	public void ReloadGame() {
		GameSocketManager.Instance.CallFuncOnLock(OnReloadGame);
	}
	
	/// <summary>
	/// Rebuilds the views after a pause. The win coroutine stops, sound and vibration are muted
	/// while seats reload (every occupied seat in a running game, only the local seat otherwise),
	/// and then the saved settings are restored.
	/// </summary>
	public virtual void OnReloadGame() {
		shouldStopProcessing = false;
		StopCoroutine("WinAnimation");
		// A private change waiting on the win moves on to its chat stage, since the win animation
		// will not finish.
		if (PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_WINWAIT) {
			PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_CHAT_START;
		}
		bool playMusic = GameManager.Instance.PlayMusic;
		bool playSound = GameManager.Instance.PlaySound;
		bool playVibration = GameManager.Instance.PlayVibration;
		GameManager.Instance.PlayMusic = false;
		GameManager.Instance.PlaySound = false;
		GameManager.Instance.PlayVibration = false;
		dealer.ReloadDealer();
		infoBox.ReloadInfoBox ();
		Util.Log("In On ReloadGame");
		if (state == (uint)GameState.GAME_STATE_RUNNING) {
			
			for (int i=0; i<players.Count; i++) {
				Player plr = players [i];
				if(plr.uid != string.Empty)
				{
					
					plr.Reload();
				}
				else
				{
					plr.Reset();
				}
			}
			UpdatePlayerTurn ();
		} else {
			for (int j=0; j<players.Count; j++) {
				Player plr1 = players [j];
				if(plr1.uid == playerMe.uid)
				{
					plr1.Reload();
				}
				else
				{
					plr1.Reset();
				}
			}
			ApplyGALoadingOverlay(string.Empty, false, false);
			// A waiting table also runs the waiting reset, which may start the alone prompts.
			if (state == (uint)GameState.GAME_STATE_WAITING) {
						HandleGameWaiting ();
			}
		}
		// The reload counts as the player being back, so automatic packs start again from zero.
		autoPackCount = 0;
		GameManager.Instance.PlayMusic = playMusic;
		GameManager.Instance.PlaySound = playSound;
		GameManager.Instance.PlayVibration = playVibration;
	}
	
	// Dealer Tip
	public void OnTipDealer() {
		GameManager.Instance.OORType = OORTrigger.NONE;
		Dictionary<string, object> userActionData = new Dictionary<string, object>();
		userActionData["same"] = true;
		
		long tipMultiplier = (int)RuntimeManager.Instance.GetFlag("tip_fctr");
		double amount = bootAmount * tipMultiplier;
		if (playerMe.HasBetAmount(amount)) {
			
			string json = Util.ConstructJsonMessage(Message.MESSAGE_GAMEACTION_TIPDEALER, amount, playerMe.uid);
			userActionData["amount"] = amount;
			dealer.EnableTip(false);
			playerMe.UpdateStatus(null);
			SendData (json);
			GoogleAnalytics.Instance.LogMetric ("cm" + 9, (int)amount);
			GoogleAnalytics.Instance.DoLogEvent("Dealer", "Action", "Tip", (int)amount );
		} else {
			DoOORFlow ("Tip");
		}
	}

	/// <summary>
	/// With the menu visible, the overlay is applied and the menu hidden unless enableGameMenu is
	/// true. With the menu hidden, it is shown and the overlay applied only when enableGameMenu is
	/// true.
	/// </summary>
	private void ApplyGALoadingOverlay(string action, bool show, bool enableGameMenu) {

		if (gameMenu.activeSelf) {
			ApplyLoadingOverlay(action, gameActionBtnGrp, show);
			if(!enableGameMenu) {
				Util.SetActive (gameMenu.gameObject, enableGameMenu);
			}
		} else {
			if(enableGameMenu) {
				Util.SetActive (gameMenu.gameObject, enableGameMenu);
				ApplyLoadingOverlay(action, gameActionBtnGrp, show);
			}
		}
	}
	
	/// <summary>
	/// Showing: the named button gets the overlay and spinner (Packed only the overlay) and the
	/// other visible buttons the overlay alone; an unknown name logs and returns. Hiding clears
	/// every visible button.
	/// </summary>
	private void ApplyLoadingOverlay(string action, Dictionary<string, GameObject> grp, bool show) {
		if(show) {

			if(!grp.ContainsKey(action)) {
				Util.LogError("Button :"+action+" is not in group : "+grp.Keys);
				return;
			}
			if (action == "Packed") {
				if(grp[action].activeSelf)
					grp[action].GetComponentInChildren<ButtonLoadingController>().EnableOverlayOnly();
			} else if(grp[action].activeSelf) {
				grp[action].GetComponentInChildren<ButtonLoadingController>().EnableOverlayAndLoader();
			}

			foreach(KeyValuePair<string, GameObject> entry in grp) {
				if(entry.Key != action) {
					if(entry.Value.activeSelf)
					entry.Value.GetComponentInChildren<ButtonLoadingController>().EnableOverlayOnly();
				}
			}
		} else {
			foreach(KeyValuePair<string, GameObject> entry in grp) {
				if(entry.Value.activeSelf) {
				entry.Value.GetComponentInChildren<ButtonLoadingController>().DisableOverlayAndLoader();
				}
			}
		}
	}
	
	/// <summary>
	/// Sends the bet picked in the bubble. "same" chooses the lower amount and otherwise the
	/// higher, both from UpdateBetAmount. A temporary seen state forces a chaal, and missing funds
	/// open the market.
	/// </summary>
	public void OnHandleBet(object data) {
		betController.gameObject.SetActive (false);
		
		string betAction = string.Empty;
		Dictionary<string, object> userActionData = (Dictionary<string, object>)data;
		bool same = (bool)userActionData["same"];
		string mode = (string)userActionData["mode"];
		double previousBetAmount = betAmount;
		double currentBetAmount = betAmount;
		UpdateBetAmount (playerMe.State, ref previousBetAmount, ref currentBetAmount);
		
		double amount = previousBetAmount;
		// A mode other than the two bet buttons keeps this message type and leaves betAction
		// empty.
		Message betMode = Message.MESSAGE_GAMEACTION_TIPDEALER;
		switch (mode) {
			case "blind_btn":
				betAction = "Blind";
				betMode = Message.MESSAGE_GAMEACTION_BLIND;
				if (!same) {
					amount = currentBetAmount;
					Util.Log ("Betting Double");
				}
				break;
				
			case "chaal_btn":
				betAction = "Chaal";
				betMode = Message.MESSAGE_GAMEACTION_CHAAL;
				if (!same) {
					amount = currentBetAmount;
					Util.Log ("Betting Double");
				}
				break;
		}
		Util.Log ("Betting "+mode + " on " + amount);
		if (playerMe.IsInTempState()) {
			betMode = Message.MESSAGE_GAMEACTION_CHAAL;
			betAction = "Chaal";
			Util.Log("Betting mode changed to as we see user in Temp State , new msg type " + betMode + " on " + amount);
		}
		if (playerMe.HasBetAmount (amount)) {
			string json = Util.ConstructJsonMessage(betMode, amount, playerMe.uid);
			userActionData["amount"] = amount;
			Util.Log("test json - " + json);
			ApplyGALoadingOverlay(betAction, true, true);
			SendData (json);
		} else {
			if(betAction != null) {
				DoOORFlow(betAction);
			} 
		}
	}
	
	/// <summary>
	/// Applies the server's confirmation of a local bet in the foreground. "same" uses double the
	/// old bet for a chaal and the old bet for a blind. The amount becomes betAmount and goes into
	/// the pot if the deduction succeeds, else the market opens.
	/// </summary>
	protected void DoBetAction(JsonData msg, string betState) {
		if(!Globals.AppBackground){
			
			Dictionary<string, object> userActionData = new Dictionary<string, object>();
			double amount = Util.GetDoubleFromJsonData(msg["XtraData"]);
			
			if(betState == "Chaal") {
				userActionData["same"] = (amount == (betAmount * 2));
			} else {
				userActionData["same"] = (amount == betAmount);
			}
			betAmount = amount;
			
			if (playerMe.RemoveBetAmount(amount)) {
				playerMe.DoAction((Message)(int)msg ["Msg"], userActionData);
				this.pot += amount;
				potHandler.UpdateChips(pot, totalPot);
			} else {
				DoOORFlow(betState);
			}
			ApplyGALoadingOverlay(betState, false, false);
		}
	}
	
	protected void DisableGameDialogs() {
		gameInfoDialog.gameObject.SetActive(false);
		tableinfo.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Opens the buy-chips market with the action name in the text and logs the view. Dialogs close
	/// first, and on the local turn the action buttons come back.
	/// </summary>
	protected void DoOORFlow(string action) {
		GameManager.Instance.SetOORTrigger(action);
		StatsManager.Instance.LogCountStats("flow", gType, GameManager.Instance.CheckNormalOrOOR(), "buy chips", "view", string.Empty, (int)GameManager.Instance.OORType, StatsManager.Instance.GetBootAmountForStats(), 0d, 0d);
		GameManager.Instance.marketDialogMode = MarketTab.BUYCHIPSTAB;
		DisableGameDialogs();
		if(action == "play")
			StarterPackManager.Instance.ShowMarket("You dont have enough chips to make a "+ action + ".");
		else
			StarterPackManager.Instance.ShowMarket("You dont have enough chips to make that "+ action + ".");
		if(turnUid == playerMe.uid.ToString())
		{
			ApplyGALoadingOverlay(string.Empty, false, true);
		}
	}
	
	//Write logic for bet amount here .
	private void UpdateBetAmount(PlayerState curMode, ref double min, ref double max) {
		PlayerState prevBetMode = GetPreviousBetMode();
		double betAmount = this.betAmount;
		min = betAmount; // same amount
		max = betAmount; // same amount
		if (curMode == PlayerState.PLAYER_STATE_BLIND) {
			if (prevBetMode == PlayerState.PLAYER_STATE_SEEN) {
				min = betAmount / 2;
				if(min <= 0) {
					min = bootAmount;
				}
				max = betAmount;
			} else {
				min = betAmount;
				max = betAmount * 2;
			}
		} else if (curMode == PlayerState.PLAYER_STATE_SEEN) {
			if (prevBetMode == PlayerState.PLAYER_STATE_SEEN) {
				min = betAmount;
				max = betAmount * 2;
			} else {
				min = betAmount * 2;
				max = betAmount * 4;
			}
		}
		// With maxChaal 300, 200 and 400 become 300 and 300, which DoGameAction reports as the
		// limit being reached.
		if(min > maxChaal || max > maxChaal){
			min = maxChaal;
			max = maxChaal;			
		}
		Util.Log("new bet amount - "+ min + " ---- "+max);
	}
	
	/// <summary>
	/// Scans display positions downward from startPos to endPos, both clamped to 1–5, for an active
	/// seat; start below end returns null. For example 4 to 1 checks 4, 3, 2, 1.
	/// </summary>
	Player findPreviousPlayer(Dictionary<int, Player> players, int startPos, int endPos) {
		startPos = Math.Min(5, Math.Max(1, startPos));
		endPos = Math.Max(1, Math.Min(5, endPos));
		int maxLoop = 6;
		if (startPos < endPos) {
			return null;
		}
		for (int pos = startPos; pos >= endPos && maxLoop > 0; maxLoop--, pos--) {
			if (players.ContainsKey(pos) && players[pos].IsActiveInGame()) {
				return players[pos];
			}
		}
		return null;
	}
	
	// Returns the previous player to take an action
	protected Player getPreviousActivePlayer(string uid = "") {
		Player plr = null;
		CircularList<Player> circPlayer = new CircularList<Player>();
				
		// Put all active players in the circular buffer
		for (int v = 0; v < players.Count; v++) {
			Player player = players [v];
				if (player.seatPos != -1 && player.IsActiveInGame()) {
					circPlayer.Add (player);
				}
			}
		
		// Get current player
		Player currentPlayer = curPlayer;
		if(uid.Length > 0 && GetPlayer(uid) != null){
			currentPlayer = GetPlayer(uid);
		}
		if (currentPlayer != null) { 
			// Get previous active player from circular buffer 
			plr = circPlayer.FindPrev(x => x.uid == currentPlayer.uid);
		
			// if same as current player return null
			if (plr != null && plr.uid == currentPlayer.uid){
				return null;
			}
		}
		
		return plr;
	}
	
	// Returns betting state depending on the previous player to take an action
	private PlayerState GetPreviousBetMode() {
		PlayerState prevBetMode = PlayerState.PLAYER_STATE_BLIND;
		Player plr = getPreviousActivePlayer ();
		if (plr != null) {
			prevBetMode = plr.State;
		}
		Util.Log ("prev bet mode - " + prevBetMode);
		return prevBetMode;
	}
	
	// ==============================
	
	public void DoGameAction(GameObject go) {
		string data = string.Empty;
		autoPackCount = 0;
		UserAction actionUser = null;
		GameManager.Instance.OORType = OORTrigger.NONE;
		switch (go.name) {
		case "blind_btn":
			if(isFTUE() && userActions != null && userActions.Count > FtueGameState)
			{
				actionUser = userActions[FtueGameState];
				if(actionUser != null)
				{
					if(!actionUser.IsBlind())
					{
						if(GameManager.Instance.PlayVibration)
							Handheld.Vibrate();
						TriggerDealerChat(actionUser.getErrorText(),false,true);
						break;
					}
				}
			}
			double previousBetAmount = betAmount;
			double currentBetAmount = betAmount;
			UpdateBetAmount(PlayerState.PLAYER_STATE_BLIND, ref previousBetAmount, ref currentBetAmount);
			betController.ShowBetBubble(go.name, Util.GetAbbreviatedValueForAmount(previousBetAmount, 3, true, true), Util.GetAbbreviatedValueForAmount(currentBetAmount, 3, true, true));
				
				// When both amounts are equal the cap has been hit; the notice appears at most
				// twice a game.
				if (maxChaalMsgCount < 2) {
					if(previousBetAmount == currentBetAmount) {
					infoBox.ShowText ("Max Blind Limit Reached");
						maxChaalMsgCount++;
					}
				}
			if (actionUser != null && actionUser.IsBlind()) {
				if (actionUser.getPostText().Length > 0) {
					TriggerDealerChat(actionUser.getPostText(), false, true);
				}
				FtueGameState++;
			}
			break;
			
		case "chaal_btn":
			if (isFTUE() && userActions != null && userActions.Count > FtueGameState) {
				actionUser = userActions[FtueGameState];
				if(actionUser != null) {
					if (!actionUser.IsChaal()) {
						if (GameManager.Instance.PlayVibration) {
							Handheld.Vibrate();
						}
						TriggerDealerChat(actionUser.getErrorText(), false, true);
						break;
					}
				}
			}
			previousBetAmount = betAmount;
			currentBetAmount = betAmount;
			UpdateBetAmount(PlayerState.PLAYER_STATE_SEEN, ref previousBetAmount, ref currentBetAmount);
			betController.ShowBetBubble(go.name, Util.GetAbbreviatedValueForAmount(previousBetAmount, 3, true, true), Util.GetAbbreviatedValueForAmount(currentBetAmount, 3, true, true));
				if (maxChaalMsgCount < 2) {
					if(previousBetAmount == currentBetAmount) {
					infoBox.ShowText ("Max Chaal Limit Reached");
						maxChaalMsgCount++;
					}
				}
			if (actionUser != null && actionUser.IsChaal()) {
				if (actionUser.getPostText().Length > 0) {
					TriggerDealerChat(actionUser.getPostText(), false, true);
				}
				FtueGameState++;
			}
			break;
			
		case "pack_btn":
			if(isFTUE() && userActions != null && userActions.Count > FtueGameState)
			{
				actionUser = userActions[FtueGameState];
				if(actionUser != null)
				{
					if(!actionUser.IsPack())
					{
						if(GameManager.Instance.PlayVibration)
							Handheld.Vibrate();
						TriggerDealerChat(actionUser.getErrorText(),false,true);
						break;
					}
				}
			}	
			Util.SetActive (gameMenu.gameObject, false);
			
			Util.Log ("Packing");
			// Cancels the increment the server's pack broadcast will cause, so a manual pack
			// leaves the count at zero.
			autoPackCount --;
			data = Util.ConstructJsonMessage(Message.MESSAGE_GAMEACTION_PACK, playerMe.uid, string.Empty);

			playerMe.DoAction (Message.MESSAGE_GAMEACTION_PACK, null);
			if (actionUser != null && actionUser.IsPack()) {
				if (actionUser.getPostText().Length > 0) {
					TriggerDealerChat(actionUser.getPostText(), false, true);
				}
				FtueGameState++;
			}
			
			break;
			
		case "show_btn":
			if (isFTUE() && userActions != null && userActions.Count > FtueGameState) {
				actionUser = userActions[FtueGameState];
				if (actionUser != null) {
					if (!actionUser.IsShow()) {
						if (GameManager.Instance.PlayVibration)
							Handheld.Vibrate();
						TriggerDealerChat(actionUser.getErrorText(), false, true);
						break;
					}
				}
			}
			// Show and sideshow need the current bet. Without it, the market opens and nothing is
			// sent.
			if (playerMe.HasBetAmount(betAmount)) {
				data = Util.ConstructJsonMessage(Message.MESSAGE_GAMEACTION_SHOW, playerMe.uid, string.Empty);
				ApplyGALoadingOverlay("Show", true, true);
			} else {
				DoOORFlow ("Show");
				return;
			}
			if (actionUser != null && actionUser.IsShow()) {
				if (actionUser.getPostText().Length > 0) {
					TriggerDealerChat(actionUser.getPostText(), false, true);
				}
				FtueGameState++;
			}
			break;
			
		case "sideshow_btn":
			if(isFTUE() && userActions != null && userActions.Count > FtueGameState)
			{
				actionUser = userActions[FtueGameState];
				if(actionUser != null)
				{
					if(!actionUser.IsSideShow())
					{
						if(GameManager.Instance.PlayVibration)
							Handheld.Vibrate();
						TriggerDealerChat(actionUser.getErrorText(),false,true);
						break;
					}
				}
			}
			if (playerMe.HasBetAmount(betAmount)) {
				data = Util.ConstructJsonMessage(Message.MESSAGE_GAMEACTION_SIDESHOW, playerMe.uid, string.Empty);
				ApplyGALoadingOverlay("Sideshow", true, true);
			} else {
				DoOORFlow ("Sideshow");
				return;
			}
			if (actionUser != null && actionUser.IsSideShow()) {
				if (actionUser.getPostText().Length > 0) {
					TriggerDealerChat(actionUser.getPostText(), false, true);
				}
				FtueGameState++;
			}
			break;
		case "settings_btn":
			PrivateGameManager.Instance.ShowStakeDialog(UpdatePrivateGameCallback);
			break;
		}
		// An FTUE step with the hint_dance action triggers a dance broadcast and glows the dance
		// button.
		if(actionUser != null && actionUser.getPostAction().Length > 0 && actionUser.getPostAction() == "hint_dance") {
			GameManager.Instance.DealerDanceBroadcast(false);
			StartGlowAnimation(danceGlowWidget, true);
		}
		if(!string.IsNullOrEmpty(data)) {
			SendData(data);
		}
	}
	
	/// <summary>
	/// Takes the centre seat: the dummy is hidden and reset, and playerMe takes display position 3
	/// in all three maps. The local entry is then applied with init. A running game adds a wait
	/// message.
	/// </summary>
	protected void SetupMe(JsonData players) {
		playerDummy.join_arrow.GetComponent<Animation> ().Stop ();
		playerDummy.statusLbl.gameObject.SetActive (false);
		playerDummy.gameObject.SetActive (false);
		playerDummy.Reset ();
		DefaultPlayerToPos [playerMe] = 3;
		DefaultPlayerNameToPos ["player_me"] = 3;
		DefaultPosToPlayer [3] = playerMe;
		playerMe.UpdateStatus (null);
		gameMenu.gameObject.SetActive (false);
		//await for game start
		if (state == (uint)GameState.GAME_STATE_RUNNING) {
			string msg = "Game in progress,Please wait for the next hand!";
			TriggerDealerChat (msg);
		}
		
		for (int i=0; i<players.Count; i++) {
			JsonData player = players [i];
			if ((string)player ["uid"] == GameManager.Instance.GetUser().uid) {
				UpdatePlayerData (player, true);
				break;
			}
		}
		
		Util.Log ("Setup me done..");
	}
	
	/// <summary>
	/// Clears every seat except the local one.
	/// </summary>
	protected void SetupPlayers() {
		foreach (var plr in players) {
			if(plr != playerMe) {
				plr.Reset();
			}
		}
		Util.Log("Setup players done..");
	}
	
	/// <summary>
	/// After 15 s picks a seat with Unity's integer Random.Range, whose upper bound is exclusive,
	/// so seats 1 to 4.
	/// </summary>
	private IEnumerator SelectSeat() {
		yield return new WaitForSeconds(15);
		Util.Log("auto selecting seat");
		TakeSeat(UnityEngine.Random.Range(1, 5));
	}
	
	private void TakeSeat(int selectedSeat) {
		string json = Util.ConstructJsonMessage(Message.MESSAGE_GAMEACTION_SELECTSEAT, GameManager.Instance.GetUser().uid, selectedSeat);
		SendData (json);
	}
	
	/// <summary>
	/// Applies entries with a positive pos to the fixed display map, with no rotation.
	/// </summary>
	private void UpdateSeat(JsonData players) {
		for(int i = 0; i < players.Count; i++) {
			JsonData player = players[i];
			if((int)player["pos"] > 0) {
				Player plr = DefaultPosToPlayer[(int)player["pos"]];
				plr.UpdateStatus(player);
			}
		}
	}
	
	/// <summary>
	/// Moves the turn indicator: finishes the local seat's animation, stops the previous seat's
	/// timer and sets up the buttons on the local turn. It then starts the new seat's timer with
	/// the seconds already used since turnTimerStart.
	/// </summary>
	protected void UpdatePlayerTurn() {
		string turnUid = this.turnUid;
		if (playerMe.IsActiveInGame() && playerMe.GetAnimationState() < 1f) {
			playerMe.FinishAnimationState();
		}
		if (string.IsNullOrEmpty(turnUid)) {
			return;
		}
		// On the local player's own turn ending, the starter pack and low-chip checks run before
		// their timer stops. With no previous seat, curPlayer is seeded from the player before
		// turnUid.
		if (curPlayer) {
            if (curPlayer == playerMe) {

                GameManager.Instance.CheckStarterPackBlinkTrigger(StarterPackTriggerFlags.STARTER_FLAG_GAME);
                betController.gameObject.SetActive(false);
                if (GameManager.Instance.GType == "instant" || GameManager.Instance.GType == "instant") {
                    GameManager.Instance.CheckLowChipBalance(GameFlags.GAME_FLAG_SHOWN_GAME_LCB);
                } else {
                    GameManager.Instance.CheckLowChipBalance(GameFlags.GAME_FLAG_SHOWN_VARIATION_LCB);
                }
            }
			curPlayer.StopTurn(false);
        } else {
			curPlayer = getPreviousActivePlayer(this.turnUid);
		}
		// Local turn, seated: Blind shows while blind and Chaal once seen; Show replaces Sideshow
		// when allowed.
		if (playerMe.uid == turnUid && playerMe.seatPos != -1) {
			GameManager.Instance.UpdateMyTurn();
			if(playerMe.State == PlayerState.PLAYER_STATE_BLIND) {
				chaalBtn.gameObject.SetActive(false);
				blindBtn.gameObject.SetActive(true);
			} else {
				chaalBtn.gameObject.SetActive(true);
				blindBtn.gameObject.SetActive(false);
			}
			
			if(ShouldEnableShowButton()) {
				showBtn.gameObject.SetActive (true);
				sideshowBtn.gameObject.SetActive(false);
			} else {
				showBtn.gameObject.SetActive (false);
                Player prevPlr = curPlayer;
				if (prevPlr != null && !prevPlr.IsActiveInGame()) {
					prevPlr = getPreviousActivePlayer() ;
				}
				// Sideshow needs an active previous player who has seen, the local player seen,
				// room below the pot limit and a variant other than high-low.
				if (prevPlr && ShouldEnableSideshowButton() && prevPlr.State == PlayerState.PLAYER_STATE_SEEN && playerMe.State == PlayerState.PLAYER_STATE_SEEN && prevPlr != playerMe && gType != "highlow") {
					sideshowBtn.gameObject.SetActive (true);							
				} else {
					sideshowBtn.gameObject.SetActive (false);
				}
			}

			ApplyGALoadingOverlay(string.Empty, false, true);
			
			curPlayer = playerMe;
			
		} else {
			ApplyGALoadingOverlay(string.Empty, false, false);
			for (int i=0; i<players.Count; i++) {
				Player plr = players [i];
				if (plr.uid == turnUid) {
					curPlayer = plr;
					break;
				}
			}
			
		}
		// The elapsed time lets StartTurn shorten the countdown by the delay already spent.
		if (curPlayer) {
			turnTimerStop = System.DateTime.Now;
            float previousUserTime = (float)turnTimerStop.Subtract(turnTimerStart).TotalSeconds;
			if (curPlayer.uid == turnUid) {
				curPlayer.StartTurn (previousUserTime);
			} else if (playerDummy.uid == turnUid) {
				curPlayer = playerDummy;
				curPlayer.StartTurn (previousUserTime);
			}	
		} else {
			Util.Log("Updating turn for non existing player - "+turnUid);
		}
	}
	
	/// <summary>
	/// Show is offered with exactly two players in the hand, or when pot exceeds
	/// forceShowPercentage of TotalPot; for example 0.5 and 1000 need a pot over 500.
	/// </summary>
	protected virtual bool ShouldEnableShowButton() {
		if (GetNumberOfActivePlayers () == 2) {
			return true;
		}
		if (pot > forceShowPercentage * TotalPot) {
			return true;
		}
		return false;
	}
	
	public void ShowGameInformationDialog(string msg)
	{
		gameInfoDialog.gameObject.SetActive (false);
		gameInfoDialog.gameObject.SetActive (true);
		gameInfoDialog.LoadGameInfo (msg);
	}
	
	/// <summary>
	/// Sideshow is allowed when the room left under the pot limit is more than one max chaal, or in
	/// no-limit games. With TotalPot 10000 and maxChaal 1000, pot 8000 allows it and pot 9500 does
	/// not.
	/// </summary>
	protected virtual bool ShouldEnableSideshowButton() {
		if (maxChaal < totalPot - pot || gType == "nolimits") {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Counts seats in the hand, blind or seen, excluding the dummy.
	/// </summary>
	public uint GetNumberOfActivePlayers() {
		uint players = 0;
		foreach (Player plr in this.players) {
            if (plr != playerDummy) {
				if (plr.State == PlayerState.PLAYER_STATE_BLIND || plr.State == PlayerState.PLAYER_STATE_SEEN) {
                   players++;
                }
            }
        }
		return players;
	}
	
	/// <summary>
	/// Counts seats with any state except left or unknown, so it includes spectators and packed
	/// players.
	/// </summary>
	public uint GetActivePlayerCount() {
		uint activePlayers = 0;
		foreach (Player plr in players) {
			if (plr != playerDummy && !(plr.State == PlayerState.PLAYER_STATE_LEFT || plr.State == PlayerState.PLAYER_STATE_UNKNOWN)) {
				activePlayers += 1;
			}
		}
		return activePlayers;
	}
	
	/// <summary>
	/// Counts snapshot entries whose ps is neither 6 nor 0.
	/// </summary>
	public uint GetNumberOfPlayers(JsonData players) {
		uint numPlayers = 0;
		for (int i=0; i<players.Count; i++) {
			JsonData player = players [i];
			if ((int)player ["ps"] != 6 && (int)player ["ps"] != 0) {
				numPlayers++;
			}
		}
		return numPlayers;
	}
	
	/// <summary>
	/// Returns null rather than an empty list when no seat is on the table.
	/// </summary>
	public List<Player> GetPlayersOnTable() {
		List<Player> plrs = new List<Player>();
		foreach (Player plr in players) {
			if (plr.IsOnTable()) {
				plrs.Add(plr);
			}
		}
		if (plrs.Count > 0) {
			return plrs;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// The dummy is not in players, so it is checked after the list.
	/// </summary>
	public Player GetPlayer(string uid) {
		foreach (Player plr in players) {
			if (plr.uid == uid) {
				return plr;
			}
		}
		if (playerDummy.uid == uid) {
			return playerDummy;
		}
		return null;
	}
	
	public virtual void SendMessageToAllPlayers(Message msg, object data) {
		foreach (Player plr in players) {
			if (plr.IsActiveInGame()) {
				plr.DoAction(msg, data);
			}
		}
	}
	
	/// <summary>
	/// seatPos is a display position key here; SendMessage does not require a receiver on the seat
	/// object.
	/// </summary>
	public void SendMessageWinAnimationDone(int seatPos) {
		Player plr = DefaultPosToPlayer [seatPos];
		if (plr != null && plr != playerMe) {
			plr.gameObject.SendMessage("SetAnimationDone", null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Plays a boot bet on every active seat. hasCollectedBootAmount becomes true only when the
	/// local player paid, which also starts the hand timer; an unseated viewer sees the dummy pay.
	/// </summary>
	public void CollectBootAmount() {
		hasCollectedBootAmount = false;
		infoBox.ShowText ("Collecting boot amount...", 2f);
		foreach (Player plr in players) {
			if (plr.IsActiveInGame()) {
				plr.DoBetAnimation(true);
				if (plr.uid == playerMe.uid) {
					Util.LogWarning("Collecting boot amount");
					double previousChip = GameManager.Instance.GetUser().ChipsCur;
					playerMe.DoStatusAmountAnim(previousChip - bootAmount, previousChip, true);
					handStartTime = System.DateTime.UtcNow;
					hasCollectedBootAmount = true;
				}
			}
		}
		if (playerMe.seatPos == -1) {
			playerDummy.DoBetAnimation(true);
		}
	}
	
	/// <summary>
	/// Starts a hand: pauses processing, waits for a private change or a stake change, collects
	/// boot, then deals seat by seat as SetDealCard signals. The final snapshot is applied before
	/// processing resumes.
	/// </summary>
	protected virtual IEnumerator GameStartAnimation(JsonData data) {
		shouldStopProcessing = true;
		if(PrivateGameManager.Instance.PrivateGame && PrivateGameManager.Instance.GameChangeState !=  GameChangeAnimState.GAME_CHANGE_ANIM_END && PrivateGameManager.Instance.GameChangeState !=  GameChangeAnimState.GAME_CHANGE_ANIM_NONE) {
			PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS;
			Util.Log("Waiting for Game Change State to move to GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS state");
			if(PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS) {
				PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDSWAIT;	
			}
			yield return new WaitForSeconds(4.5f);
		}
		potHandler.Reset();
		// A stake change, or the first load of a private table, adds 5.5 s so the info dialog can
		// be read.
		if (ShowObjectiveType == GameInfoType.GAME_PARAM_DECR || ShowObjectiveType == GameInfoType.GAME_PARAM_INCR || PrivateGameManager.Instance.FirstLoad) {
			if(PrivateGameManager.Instance.FirstLoad) {
				PrivateGameManager.Instance.FirstLoad = false;
			}
			yield return new WaitForSeconds(5.5f);
		}
		// The boot is collected and cards dealt only when more than minimumPlayersOnTable players
		// are in the hand.
		if (GetNumberOfActivePlayers () > minimumPlayersOnTable) {
			CollectBootAmount();
			yield return new WaitForSeconds(0.5f);
			potHandler.UpdateChips(pot, totalPot);
			Util.Log ("collected boot amount");
			DealCards();
			foreach (KeyValuePair<int, Player> plrPair in DefaultPosToPlayer) {
				if(plrPair.Value.IsActiveInGame()) {
					// In stud the local seat is skipped in this loop.
					if(plrPair.Value.uid == playerMe.uid &&  gType == "stud") {
						continue;	
					}
					// Each seat waits for the deal animation's signal, or for the override, before
					// its cards move.
					while (!dealCard && !overRideDealCard) {
						yield return null;
					}
					plrPair.Value.cards.DealToBlind();
					dealCard = false;
				}
			}
			
			Util.Log ("deal card done");
		}
		if(PrivateGameManager.Instance.GameChangeState ==  GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDSWAIT)
		{
			PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_FINAL_CHAT_START;
		}
		
		dealer.isTipAllowed = true;
		dealer.EnableTip(true);
		if (ShowObjectiveType == GameInfoType.GAME_PARAM_DECR || ShowObjectiveType == GameInfoType.GAME_PARAM_INCR) {
			if(string.Empty != PrivateGameManager.Instance.AdminName) {
				string adminMsg = PrivateGameManager.Instance.AdminName + " " + (ShowObjectiveType == GameInfoType.GAME_PARAM_DECR ? "decreased" : "increased") + " the boot amount, chaal and max pot limit.";

				TriggerDealerChat(adminMsg, false, true);
			}
			ShowObjectiveType = GameInfoType.GAME_NO_CHANGE;
		}
		// The snapshot from the start message is applied last, after the deal animation.
		UpdateGameData (data);
		shouldStopProcessing = false;
	}

	/// <summary>
	/// Called by the deal animation to let the next seat's cards move.
	/// </summary>
	public void SetDealCard() {
		dealCard = true;
	}
	
	
	public bool InSeatSelection() {
		return seatSelection;
	}
	
	public void ResetAutoPackCount() {
		autoPackCount = 0;
	}

	/// <summary>
	/// Every outgoing message goes through the socket manager's send.
	/// </summary>
	public void SendData (string msg) {
			GameSocketManager.Instance.SendMessage(msg);
	}

	/// <summary>
	/// Mufli reports a "High" hand as "Low". One-card names the hand without the " card" suffix.
	/// </summary>
	public virtual string GetWinnerMessage(Player plr, string handName) {
		if (GameManager.Instance.GType == "mufli") {
			if (handName == "High") {
				handName = "Low";
				return plr.Name + " won with a " + handName + " card";
			}
		} else if (GameManager.Instance.GType == "onecard") {
			return plr.Name + " won with a "+handName;
		}

		return plr.Name + " won with a " + handName + " card";
	}
	
	public void  UpdateUserData () {
		playerMe.UpdateUserData();
	}
	
	/// <summary>
	/// With more than one active player, the server is first asked for everyone's chips so
	/// processMessagePlayersData can warn before sending. A lone player sends the update directly.
	/// </summary>
	public void UpdatePrivateGameCallback() {
		if(GetActivePlayerCount() > minimumPlayersOnTable) {
			Util.Log("Sending Players Data message to retrieve all players chip balance Private Game Settings");
			Dictionary<string, object> message = new Dictionary<string, object>();
			message.Add("Msg", (int)Message.MESSAGE_PLAYERS_DATA);
			message.Add("Data", (string)playerMe.uid);
			string json = LitJson.JsonMapper.ToJson(message);
			Util.Log(json.ToString());
			SendData(json);
		} else {
			SendUpdateGameMessage();
		}
	}
	
	private void StartGlowAnimation(UIWidget widget, bool wait = false)
	{
		StartCoroutine(StartWidgetGlow(widget, wait));
	}

    /// <summary>
    /// Hukam deals with no seat map; other variants deal to this one seat's display position.
    /// </summary>
    public void DoDealerDealAnimForSinglePlayer(Player plr,string gameName,Action callbackOnComplete =null)
    {
        if (gameName == "hukam")
        {
            dealer.DoDealerAnimation("dealer_deal",null,callbackOnComplete);
        }
        else
        {
            Dictionary<int, Player> playerdict = new Dictionary<int, Player>();
            var pos = DefaultPlayerToPos[plr];
            playerdict.Add(pos, plr);
            dealer.DoDealerAnimation("dealer_deal", playerdict,callbackOnComplete);
        }
    }
	
	/// <summary>
	/// Optionally waits 3 s, then shows the glow for 5 s and hides it.
	/// </summary>
	System.Collections.IEnumerator StartWidgetGlow(UIWidget widget, bool wait = false) {
		if(wait) {
			yield return new WaitForSeconds(3f);
		}
		widget.gameObject.SetActive(true);
		yield return new WaitForSeconds(5f);
		StopGlowAnimation(widget);
	}
	
	private void StopGlowAnimation(UIWidget widget)
	{
		widget.gameObject.SetActive(false);
	}

	/// <summary>
	/// Tells the server whether the local player is in the background.
	/// </summary>
	private void SendPlayerBGStatus(bool state){
		Dictionary<string, object> message = new Dictionary<string, object>();
		message.Add("Msg", (int)Message.MESSAGE_PLAYER_BACKGROUND);
		message.Add("XtraData", playerMe.uid);
		message.Add("Data", state);
		string json = LitJson.JsonMapper.ToJson(message);
		Util.Log(json.ToString());
		SendData(json);
	}

	/// <summary>
	/// Unity calls this when the app pauses or resumes, so the server sees each change.
	/// </summary>
	public void OnApplicationPause(bool paused) {
		SendPlayerBGStatus (paused);
	}

	/// <summary>
	/// Unloads unused assets, asks the server to move the player to another table, and clears every
	/// seat, any sideshow prompt and the local sideshow dialog.
	/// </summary>
	public void SendSwitchRequest(){
		Resources.UnloadUnusedAssets ();
		Dictionary<string, object> message = new Dictionary<string, object>();
		message.Add("Msg", (int)Message.MESSAGE_SWITCH_TABLE);
		message.Add("Data", playerMe.uid);
		message.Add("XtraData", string.Empty);
		string json = LitJson.JsonMapper.ToJson(message);
		Util.Log(json.ToString());
		SendData(json);
		for (int i=0; i<players.Count; i++) {
			Player plr = players [i];
			if (plr == null) {
				continue;
			}
			plr.Reset();
			plr.StopSideShowPendingAnimation();
			if (playerMe.uid == plr.uid) {
				playerMe.HideSideShowDialog();
			}
		}
	}

	//--------------- Adding observes 

	public void AddObservers(){
		NotificationManager.Instance.AddObserver(GameEvent.INSURANCE_EXPIRY, this);
	}

	/// <summary>
	/// Insurance expiry shows the games or seconds left and clears the manager's matching display
	/// flag.
	/// </summary>
	public void OnNotify(GameEvent evnt, JsonData data){
		switch (evnt) {
		case GameEvent.INSURANCE_EXPIRY:
			if(InsuranceManager.Instance.InsuranceMode != (int)InsuranceMode.NONE){
				if(InsuranceManager.Instance.InsuranceMode == (int)InsuranceMode.GAME){
					Util.Log("Got Insurance game update Event: Showing game info dialog");
					ShowGameInformationDialog("Your current insurance expires in  " + InsuranceManager.Instance.insuranceGameLeft + " games");
					InsuranceManager.Instance.shouldDisplayInsuranceGameDialog = false;
				} else{
					Util.Log("Got Insurance time update Event: Showing game info dialog");
					ShowGameInformationDialog("Your current insurance expires in " + InsuranceManager.Instance.insuranceTimeLeft + " seconds");
					InsuranceManager.Instance.shouldDisplayInsuranceTimeDialog = false;
				}
			}
			break;
		}
	}
	
	public void Dispose() {
		NotificationManager.Instance.RemoveObserver(GameEvent.INSURANCE_EXPIRY, this);
	}

	/// <summary>
	/// Disposing removes the notification observer added in Start.
	/// </summary>
	private void OnDestroy() {
		Dispose ();
		
	}

    /// <summary>
    /// True for any message listed in GameStartMessages and for another player's join.
    /// CheckForCorrectSequence drops these before the local join.
    /// </summary>
    bool ShouldMessageComeAfterJoin(JsonData msg){
		if(GameManager.Instance.GameStartMessages.ContainsKey((Message)(int)msg["Msg"])) {
			return true;
		} else if(((int)msg ["Msg"]) == (int)Message.MESSAGE_PLAYER_JOINED && (string)msg["XtraData"] != GameManager.Instance.GetUser().uid) {
			return true;
			
		}
		return false;
	}

	protected string cid = string.Empty;
	public bool baseProcessMessage = true;
	/// <summary>
	/// Cleared once the local join has been handled.
	/// </summary>
	protected bool seatSelection = true;
	
	/// <summary>
	/// Display position maps; SetupMe replaces the dummy's position 3 with playerMe in each.
	/// </summary>
	protected Dictionary<Player, int> DefaultPlayerToPos = new Dictionary<Player, int>();
	protected Dictionary<int, Player> DefaultPosToPlayer = new Dictionary<int, Player>();
	protected Dictionary<string, int> DefaultPlayerNameToPos = new Dictionary<string, int>();
	
	protected List<Player> players = new List<Player>();


	private List<string> danceBuyers = new List<string>();
	
	/// <summary>
	/// Set to 1: checks with "&lt;= minimumPlayersOnTable" mean the local player is alone, and
	/// "&gt; minimumPlayersOnTable" mean at least two players.
	/// </summary>
	protected int minimumPlayersOnTable = 1;
	
	protected Dictionary<string, GameObject> gameActionBtnGrp = new Dictionary<string, GameObject> ();
	
	/// <summary>
	/// Ping wait in milliseconds; UpdateGame checks at half this interval and blocks input at the
	/// full value.
	/// </summary>
	protected long maxPingWaitTime = 20000;


	/// <summary>
	/// Shows the jump overlay on every seat whose uid appears in the list; an empty list returns at
	/// once.
	/// </summary>
	public void UpdateJumpOverlayforPlayerOthers(JsonData UidList)
	{
		if(UidList.Count == 0) {
			return;
		}

		foreach(Player plr in players) {
			for(int i = 0 ; i < UidList.Count ; i++ ){
				if(plr.uid == (string)UidList[i])
				{
					plr.DisplayJumpOverlay();
				}
			}
		}
	}
}
