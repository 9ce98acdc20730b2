/*
 * Maintains one shared game WebSocket: builds the connect or join URL from user, invitation and
 * table settings, opens the socket, and passes its open, message, error, close and ping events on
 * to subscriber events. Each incoming frame is Base64-decoded if it can be, parsed as JSON, pushed
 * onto a bounded queue guarded by queueLock, and also handed straight to ReceiveMessage. Dequeue
 * later pops queued messages, and Dispatch uses reflection to route each one to a static
 * Action<JsonData> field named after its Message value. CloseConnection shuts the socket, clears
 * the queue and, in the foreground, drops the game handlers. A new socket is created only while
 * connection is null.
 */
using UnityEngine;
using WebSocketSharp;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;
using System.Reflection;
using System.Linq;

public class GameSocketManager
{
	public delegate void OnSockOpen ();
	public delegate void OnSockMessage (JsonData data);
	public delegate void OnSockError ();
	public delegate void OnSockClose ();
	public delegate void OnSockPing ();
	private const string PRIVATE_INVITE = "joinpt";
	private const string SIMPLE_INVITE = "join";
	private const string CONNECT_ONLY = "createSocket";

	private const long WS_CONNECT_TIMEOUT = 40000; // 40 sec

	private WebSocket connection;

	private string terminateReason = string.Empty;

	private bool terminateConnection = false;

	private string base_url = string.Empty;

	/// <summary>
	/// Query parameters for the URL being built, cleared after each connect. A SortedDictionary
	/// throws on a duplicate Add, which is why gid is replaced by index or removed before it is
	/// added again.
	/// </summary>
	private SortedDictionary<string, string> qs;

	/// <summary>
	/// URL method passed to BuildURL: CONNECT_ONLY for the persistent socket, SIMPLE_INVITE for a
	/// normal join, and PRIVATE_INVITE when UpdatePrivateGameSettings switches it.
	/// </summary>
	private string method = SIMPLE_INVITE;

	private bool privateinvite = false;

	private string inviterName = string.Empty;

	//Time stamp used to check if connection was opened or failed.
	private DateTime connectionStart;

	//WSS - Failure Flag. Used if incase WSS protocol fails, we need to make sure to use PING-PONG and WS again.
	private bool wss_fail = false;

	//For all  types of keep alive's we need to maintain the session alive.
	public DateTime lastPingRecieved;

	//Maintaining the boolean to get the channel's state. On closure of the connection on both grounds we will maintain this.
	public bool isSocketConnected = false;

	public event OnSockOpen ReceiveOpen;
	public event OnSockMessage ReceiveMessage;
	public event OnSockClose ReceiveClose;
	public event OnSockError ReceiveError;
	// if we are not using websocket
	public event OnSockPing RecievePing;

	/// <summary>
	/// Backing field for GameDisconnected only; IsGameDisconnected() does not read it.
	/// </summary>
	private bool isGameDisconnected = true;
	/// <summary>
	/// Every access in this class takes queueLock; Enqueue caps the queue at 30 entries.
	/// </summary>
	private Queue<JsonData> messageQueue = new Queue<JsonData>();
	private object queueLock = new object();

	#region Download WSS

	/// <summary>
	/// One-way latch: setting true marks WSS as failed, and setting false is ignored, so once set
	/// it stays set for this instance.
	/// </summary>
	public bool WSSFailed {
		get {
			return wss_fail;
		}

		set {
			if (value) {
				wss_fail = true;
			}
		}
	}

	#endregion

	#region switchTable

	public string InviterName {
		get {
			return inviterName;
		}
		set {
			inviterName = value;
		}
	}

	#endregion


	public bool GameDisconnected {
		get {
			return isGameDisconnected;
		}
		set {
			isGameDisconnected = value;
		}
	}

	public bool PrivateInvite {
		get {
			return privateinvite;
		}
		set {
			privateinvite = value;
		}
	}


	// used for waiting table
	private bool isOnlyActivePlayer = false;

	public bool OnlyActivePlayer {
		get {
			return isOnlyActivePlayer;
		}
		set {
			isOnlyActivePlayer = value;
		}
	}

	/// <summary>
	/// CloseConnection resets this to false, so a caller that wants it true after closing must set
	/// it afterwards, as SendQueueMsg does.
	/// </summary>
	public bool TerminateConnection {
		get {
			return terminateConnection;
		}
		set {
			Util.Log ("Terminating Connection Flag Updated from : " + terminateConnection.ToString() + " to : " + value.ToString());
			terminateConnection = value;
		}
	}

	public string TerminateReason {
		get {
			return terminateReason;
		}
		set {
			terminateReason = value;
		}
	}

	public WebSocket Connection {
		get {
			return connection;
		}
	}

	private static GameSocketManager instance = null;

	public static GameSocketManager Instance {
		get {
			if (instance == null) {
				instance = new GameSocketManager ();
			}
			return instance;
		}
	}

	/// <summary>
	/// Pops one message under the lock, then (unless dispatch is false) dispatches it outside the
	/// lock so a handler can enqueue or clear without deadlocking. Returns null when the queue is empty.
	/// </summary>
	public JsonData Dequeue (bool dispatch = true)
	{
		JsonData msg = null;
		lock (queueLock) {

			if (messageQueue.Count > 0) {

				msg = messageQueue.Dequeue ();
			} else {
				return msg;
			}
		}
		// Passing false still removes the message, but leaves routing it to the caller.
		if (dispatch) {
			Dispatch (msg);
		}
		return msg;
	}

	/// <summary>Invokes the static handler field named after the message.</summary>
	public void Dispatch (JsonData msg)
	{
		// Casts the integer "Msg" field to the Message enum and takes its name. A value with no
		// enum member gives its digits as the name, so the field lookup fails and FIELDINFO IS
		// NULL is logged.
		string functionName = ((Message)((int)(msg ["Msg"]))).ToString ();
		if (functionName != null || functionName != string.Empty) {
			Type thisType = this.GetType ();
			if (thisType != null) {
				// GetField with only a name searches public static and instance fields, so it
				// finds the MESSAGE_* slots only if a slot's name equals the enum member name
				// exactly.
				FieldInfo field = thisType.GetField (functionName);
				if (field != null) {
					object systemName = field.GetValue (this);
					if (systemName != null) {
						// The as-cast yields null if the field holds another delegate type.
						Action<JsonData> action = systemName as Action<JsonData>;
						action.SafeInvoke (msg);
					} else {
						Util.LogError ("SYSTEM ACTION NAME IS NULL");
					}
				} else {
					Util.LogError ("FIELDINFO IS NULL");
				}
			} else {
				Util.LogError ("GETTYPE IS NULL");
			}
		} else {
			Util.LogError ("NO DESCRIPTION FOR ENUM TYPE");
		}
	}
	#region handlers
//Opening message from server
	private void SendOpenMsg ()
	{
		if (ReceiveOpen != null) {
			ReceiveOpen ();
		} else {
			Util.Log ("GSM - No Handler for Opening Message Found.");
		}
	}

	public bool IsSocketConnected ()
	{
		// True only while the flag is set and a WebSocket object exists; CloseConnection clears
		// both.
		return isSocketConnected && this.connection != null;
	}

	//This is the Actual Meat from the Game
	private void SendQueueMsg (JsonData data)
	{
		if (ReceiveMessage != null) {
			ReceiveMessage (data);
		} else {
			// With no game handler attached while the app is in the background, the socket is
			// closed and the session marked for termination. TerminateConnection is set after
			// CloseConnection, because CloseConnection resets it to false.
			if (Globals.AppBackground) {
				Util.Log("When Game handlers are disconnected, messages are being recieved in BG");
				CloseConnection(true);
				GameSocketManager.Instance.TerminateConnection = true;
				GameManager.Instance.playerInGame = false;
			}
			Util.Log ("GSM - No Handler for Receiving message Found.");
		}
	}

	//The event of closure/abandoning the game.
	private void SendCloseMsg ()
	{
		if (ReceiveClose != null) {
			ReceiveClose ();
		} else {
			GameSocketManager.Instance.TerminateConnection = true;
			Util.Log ("GSM - No Handler for Closing Message Found.");
		}
	}

	//Error in Socket.
	private void SendErrorMsg ()
	{
		if (ReceiveError != null) {
			ReceiveError ();
		} else {
			// Without an error subscriber, the failure is recorded only as the terminate flag plus
			// a reason that can be shown to the user.
			GameSocketManager.Instance.TerminateReason = "Could not connect to server, Please check your network connection!";
			GameSocketManager.Instance.TerminateConnection = true;
			Util.Log ("GSM - No Handler for Error Message Found.");
		}
	}

	// if we are not using websocket
	private void SendPingMessage ()
	{
		if (RecievePing != null) {
			RecievePing ();
		} else {
			Util.Log ("GSM - No Handler for Ping Message Found.");
		}
	}
	#endregion
	#region socketevents
//Opening function.
	private void onOpen (object sender, EventArgs args)
	{
		Util.Log ("GSM - On Open");
		SendOpenMsg ();

	}

	//Function for Queueing socket messages from server.
	public void onMessage (object sender, MessageEventArgs args)
	{
		NetworkManager nm = new NetworkManager ();
		string decodedData = args.Data;
	
		// Frames may be Base64-encoded or plain JSON: FromBase64String throws FormatException on
		// text that is not Base64, and then the raw text is parsed unchanged.
		try {
			byte[] decodedByteArray = Convert.FromBase64String (args.Data);
			decodedData = System.Text.Encoding.UTF8.GetString (decodedByteArray);
		} catch (FormatException) {
			decodedData = args.Data;
		}


		Util.Log ("<color=green>GSM - On Message data - " + decodedData + "</color>");
		JsonData recvData = JsonMapper.ToObject (decodedData);
		// The same JsonData is both queued for a later Dequeue and handed to ReceiveMessage at
		// once.
		Enqueue (recvData);
		SendQueueMsg (recvData);

	}

		
	//close event overidden.
	private void onClose (object sender, CloseEventArgs args)
	{
		Util.Log ("GSM - On Close - " + args.Reason);

		// A close within 5 seconds of the connect attempt counts as a failed WSS connect. Example:
		// connect at t=0s and close at t=3s gives 3 < 5, so WSSFailed is set. Setting
		// connectionStart to MinValue makes the elapsed time huge, so a later error or close from
		// the same attempt is not counted again.
		if(DateTime.UtcNow.Subtract( connectionStart ).TotalSeconds < 5)
		{
			Instance.WSSFailed = true;
			connectionStart = System.DateTime.MinValue;
		}

		// Cleared before the subscribers run, so they already see the socket as down.
		Instance.isSocketConnected = false;

		SendCloseMsg ();
	}

	//erro caller function.
	private void onError (object sender, WebSocketSharp.ErrorEventArgs args)
	{
		Util.Log ("GSM - On Error - " + args.Message);
		Util.Log ("GSM - Err Received when Application is in : " + (Globals.AppBackground ? "background" : "foreground"));

		// Same 5-second rule as onClose; whichever of the two events fires first uses up the
		// window.
		if(DateTime.UtcNow.Subtract( connectionStart ).TotalSeconds < 5)
		{
			Instance.WSSFailed = true;
			connectionStart = System.DateTime.MinValue;
		}
		Instance.isSocketConnected = false;

		SendErrorMsg ();
	}

	//Callback to ping from server.
	private void onPingRecieved (object sender, EventArgs args)
	{

		lastPingRecieved = System.DateTime.UtcNow;
		Util.Log ("GSM - On Ping - " + lastPingRecieved.ToString ());
		SendPingMessage ();
	}
	#endregion
	#region queuinghandling
	public void Enqueue (JsonData message)
	{
		lock (queueLock) {
			// When the queue is full, the whole backlog is dropped, not just the oldest entry.
			// Example: with 30 messages queued, the next call leaves only the new message.
			if (messageQueue.Count < 30) {
				messageQueue.Enqueue (message);
			} else {
				messageQueue.Clear ();
				messageQueue.Enqueue (message);
			}
		}
	}

	public void PrioritizeMsg (JsonData msg)
	{
		Util.Log ("GSM - Prioritzing the Join Message : " + msg);
		lock (queueLock) {
				// Uses a lower threshold than Enqueue: at 15 or more queued messages the backlog
				// is discarded and the prioritized message stands alone.
				if (messageQueue.Count < 15)
				{
					messageQueue.Enqueue (msg);	
				}
				else 
				{	Util.Log("GSM - Queue Cleared In Prioritzing the Join Message : " + msg);
					messageQueue.Clear();
					messageQueue.Enqueue(msg);
				}
			// Rotates Count - 1 times, so the message just appended ends up at the head and the
			// others keep their order. Example: [A, B] plus P becomes [A, B, P]; i runs 3 then 2,
			// moving A and then B behind P, which gives [P, A, B].
			for (int i = messageQueue.Count; i > 1; i--) {
				JsonData data = messageQueue.Dequeue ();
				messageQueue.Enqueue (data);
			}
		}

	}

	#endregion
	#region functionalwork

	// keep connection alive
	public void CreateAndKeepGameSocket ()
	{
		base_url = Globals.GameSocketEndpoint;
		qs = new SortedDictionary<string, string> ();
		method = CONNECT_ONLY;


		qs.Add ("uid", GameManager.Instance.GetUser().uid);
		qs.Add ("deviceToken", GameManager.Instance.DeviceToken);

        // With an invitation, the invited game's gid and the invitation's cid are sent; otherwise
        // cid falls back to the user's own uid.
        if (InvitationManager.Instance.HasInvitation) {
			qs.Add("gid", InvitationManager.Instance.GameId);
			qs.Add("cid", InvitationManager.Instance.CID);
		} else {
			qs.Add ("cid", GameManager.Instance.GetUser().uid);
		}


		string url = GameManager.Instance.BuildURL (base_url, method, qs);
		Util.Log ("GSM - create private url - " + url);
		CreateConnection (url);
		qs.Clear ();
	}

	public void JoinGame ()
	{
		base_url = Globals.GameSocketEndpoint;
		// Starts as a plain join; UpdatePrivateGameSettings may switch it to PRIVATE_INVITE before
		// the URL is built.
		method = SIMPLE_INVITE;
		PrivateInvite = false;
		qs = new SortedDictionary<string, string> ();

		qs.Add ("uid", GameManager.Instance.GetUser().uid);

		if(GameManager.Instance.fSwitch) {
			qs.Add ("fSwitch", "true");
		}
		UnityEngine.Debug.LogError("JOINGAME GID :: " + InvitationManager.Instance.GameId);

        UnityEngine.Debug.LogError("if (InvitationManager.Instance.HasInvitation) :: " + InvitationManager.Instance.HasInvitation);

        if (InvitationManager.Instance.HasInvitation) {
            UnityEngine.Debug.LogError("HASINVITE");
            qs.Add("gid", InvitationManager.Instance.GameId);
			qs.Add("cid", InvitationManager.Instance.CID);
		} else {
			qs.Add ("cid", GameManager.Instance.GetUser().uid);
		}

		if(GameManager.Instance.GType == "nolimits" && GameManager.Instance.IsJumpTeenPatti){
			qs.Add ("isjump", "true");
		}
		
		if (GameManager.Instance.isGameReloadForReconnect && GameManager.Instance.PrevGameId != string.Empty)
		{
			Util.Log ("In sending game id in joinmsg for reconnect to same table " + GameManager.Instance.PrevGameId);
			// If an invitation gid was already added, the reconnect gid replaces it.
			qs ["gid"] = GameManager.Instance.PrevGameId;
			// Add works here because no earlier step adds putBack.
			qs.Add("putBack", "true");
		}

		// Must run after gid is set and before the URL is built, because for a private-game
		// creator it replaces gid with an empty value and adds lvl.
		UpdatePrivateGameSettings ();


		qs.Add ("gType", GameManager.Instance.GType);

		if(GameManager.Instance.GType == "nolimits")
			{
				qs.Add("boot", GameManager.Instance.selectedNoLimitBoot);
			}

		qs.Add ("deviceToken", GameManager.Instance.DeviceToken);

        string url = GameManager.Instance.BuildURL (base_url, method, qs);
		Util.Log ("GSM - create private url - " + url);
		CreateConnection (url);
		qs.Clear ();
	}

	private void UpdatePrivateGameSettings ()
	{
	
			// Either source of a private game switches the join to PRIVATE_INVITE. For the
			// creator, the level comes from NextGame and gid is forced empty, with Remove first
			// because Add would throw on an existing key. PrivateInvite then goes back to false,
			// while method stays PRIVATE_INVITE.
			if (PrivateGameManager.Instance.PrivateGame || InvitationManager.Instance.PrivateGame) {
				method = PRIVATE_INVITE;
				PrivateInvite = true;
				
				if (PrivateGameManager.Instance.Creator) {
					Util.Log (PrivateGameManager.Instance.NextGame.ToString());
					JsonData data = PrivateGameManager.Instance.NextGame;
				
				qs.Add ("lvl", data ["lvl"].ToString ());
				if (qs.ContainsKey ("gid")) {
					qs.Remove ("gid");
				} 
				qs.Add ("gid", string.Empty);
				PrivateInvite = false;
				}
			}
	}


	private void CreateConnection (string url)
	{
		// A call made while a connection exists does not reconnect: it closes the current socket,
		// leaves the game and returns to the lobby.
		if (connection == null) {

			TerminateConnection = false;
			lock (queueLock) {
				messageQueue.Clear ();
			}

			connection = new WebSocket (url);

			// JoinGame has already read fSwitch into the URL, so creating the socket consumes it.
			GameManager.Instance.fSwitch = false;
			// Copies the invitation into the game state. The invitation is cleared unless the
			// runtime wants a persistent socket, in which case it is kept for the next join.
			if (InvitationManager.Instance.HasInvitation) {
				PrivateGameManager.Instance.PrivateGame = InvitationManager.Instance.PrivateGame;
				GameManager.Instance.GType = InvitationManager.Instance.GType;
				GameManager.Instance.GameId = InvitationManager.Instance.GameId;

				if (!RuntimeManager.Instance.ShouldCreatePersistentSocket ()) {
					InvitationManager.Instance.HasInvitation = false;
					InvitationManager.Instance.CID = string.Empty;
					InvitationManager.Instance.InviterPic = string.Empty;
				}

				this.inviterName = InvitationManager.Instance.Inviter;
			}

			// Handlers are attached before Connect, so events raised by the connect attempt reach
			// them.
			connection.OnOpen += this.onOpen;
			connection.OnMessage += this.onMessage;
			connection.OnError += this.onError;
			connection.OnClose += this.onClose;
			
			// if we are not using websocket
			connection.OnPingRecieved += this.onPingRecieved;

			// Starts the 5-second early-failure window that onClose and onError check.
			connectionStart = System.DateTime.UtcNow;

			this.lastPingRecieved = System.DateTime.UtcNow; //Because connection is EQUIVALENT to a ping.

			connection.Connect (WS_CONNECT_TIMEOUT);
		}
		else
		{
			CloseConnection (true);
			GameManager.Instance.playerInGame = false;
			GameManager.Instance.BackToLobby (string.Empty);

			return;
		}
	}

	public void SendMessage (string msg)
	{
		// Requires an existing connection; after CloseConnection, connection is null.
		connection.Send (msg);
	}

	public void ClearMsgQueue ()
	{
		lock (queueLock) {
			messageQueue.Clear ();
		}
	}

	public void CloseConnection (bool shouldClean = true)
	{
		Util.Log ("GSM - Closing Game Connection...");

		if (connection != null) {
			connection.Close ();
		} else {
			Util.LogWarning("GSM - Close connection called when connection is closed.");
		}

		TerminateConnection = false;
		TerminateReason = string.Empty;
		// Setting connection to null is what lets the next CreateConnection build a new socket
		// instead of returning to the lobby.
		connection = null;

		Instance.isSocketConnected = false;
		
		lock (queueLock) {
			messageQueue.Clear ();
		}

		// Handlers are reset only in the foreground; in the background the current subscribers
		// stay attached.
		if(!Globals.AppBackground)
		{
			GameSocketManager.Instance.ResetGameEvents ();
		}

		
		if (shouldClean) {
			PrivateGameManager.Instance.Creator = false;
			PrivateGameManager.Instance.PrivateGame = false;
			PrivateGameManager.Instance.ReloadInProgress = false;
			GameManager.Instance.ResetGamePrivateSettings ();
		}
	}

	public void ResetGameEvents ()
	{
		Util.Log ("GSM - Resetting Game Event Handlers");

		// RecievePing is not cleared here, so ping handlers from earlier AddGameEvents calls stay
		// subscribed.
		ReceiveClose = null;
		ReceiveOpen = null;
		ReceiveMessage = null;
		
		ReceiveError = null;
	}

	public void AddGameEvents (OnSockOpen o, OnSockMessage m, OnSockError e, OnSockClose c, OnSockPing p)
	{
		Util.Log ("GSM - Adding Game Event Handlers");
		
		// Uses +=, so adding the same handlers twice without a ResetGameEvents in between makes
		// each event call them twice.
		this.ReceiveOpen += o;
		this.ReceiveMessage += m;
		this.ReceiveError += e;
		this.ReceiveClose += c;
		this.RecievePing += p;
	}

	public void CallFuncOnLock (Action callback)
	{
		// Holding queueLock keeps the callback from interleaving with Enqueue, Dequeue or clears
		// on other threads. C# locks are reentrant, so the callback may call those methods on the
		// same thread.
		lock (queueLock) {
			callback ();
		}
	}

	public bool IsGameDisconnected ()
	{
		// Reports disconnected whenever no ReceiveMessage handler is attached, whatever the socket
		// state or the GameDisconnected property says.
		return ReceiveMessage != null ? false : true;
	}

	#region handlers list

	/// <summary>
	/// Slots that Dispatch finds by reflection: each must stay public static and carry exactly the
	/// name of its Message member; null means the message is unhandled.
	/// </summary>
	public static Action<JsonData> MESSAGE_GAMEACTION_GIFT_ERROR = null;
	public static Action<JsonData> MESSAGE_ERROR = null;
	public static Action<JsonData> MESSAGE_GAME_USERUPDATE = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_GIFT = null;
	public static Action<JsonData> MESSAGE_PLAYER_JOINED = null;
	public static Action<JsonData> MESSAGE_WAIT_FOR_PLAYER = null;
	public static Action<JsonData> MESSAGE_GAME_STARTING = null;
	public static Action<JsonData> MESSAGE_GAME_PROGRESS = null;
	public static Action<JsonData> MESSAGE_GAME_CLOSING = null;
	public static Action<JsonData> MESSAGE_GAME_CHANGETURN = null;
	public static Action<JsonData> MESSAGE_GAME_NOCHIPS = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_PRE_SEE = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_SEE = null;
	public static Action<JsonData> MESSAGE_GAME_WINNER = null;
	public static Action<JsonData> MESSAGE_PLAYER_LEFT = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_SIDESHOW_ACCEPTED = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_SIDESHOW_REJECTED = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_SIDESHOW = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_SIDESHOW_RESULT = null;
	public static Action<JsonData> MESSAGE_GAME_ALLCARDS = null;
	public static Action<JsonData> MESSAGE_GAME_BROADCAST = null;
	public static Action<JsonData> MESSAGE_GAME_POT_LIMIT = null;
	public static Action<JsonData> MESSAGE_GAME_FULL = null;
	public static Action<JsonData> MESSAGE_GAME_NOT_FOUND = null;
	public static Action<JsonData> MESSAGE_INVALID_GAME_ID = null;
	public static Action<JsonData> MESSAGE_PLAYERS_DATA = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_CHAAL = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_BLIND = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_SHOW = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_ERROR_SIDESHOW = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_ERROR_SHOW = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_ERROR_CHAAL = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_ERROR_BLIND = null;
	public static Action<JsonData> MESSAGE_GAME_DEALER_SPEAK = null;
	public static Action<JsonData> MESSAGE_PLAYER_INSURANCE_UPDATE = null;
	public static Action<JsonData> MESSAGE_SWITCH_TABLE = null;
	public static Action<JsonData> MESSAGE_SWITCH_STATE = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_CHANGE_CARDS_ERROR = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_CHANGE_CARDS = null;
	public static Action<JsonData> MESSAGE_GAMEACTION_CHECK_FOR_NEW_TABLE = null;
	public static Action<JsonData> MESSAGE_LEADERBOARD_UPDATED = null;
	#endregion
	#endregion
}
