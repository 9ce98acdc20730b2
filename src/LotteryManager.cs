/*
 * Fetches a weekly lottery's state from a REST server, caches it in PlayerPrefs and schedules a
 * refetch when the week ends. The singleton runs one LotteryQuery per registered endpoint, one
 * after another, and saves the combined results as a LotteryWeekData only when every endpoint
 * returned data; otherwise it retries after a delay. Once a week is stored, later calls only
 * refresh the leaders and arm a timer that flushes the stored week and fetches the next one.
 * Ticket claims run their own query and append the returned tickets to the stored week.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Linq;

public class LotteryManager : GenericSingleton<LotteryManager>
{
	protected override bool IsPersistant {get{return true;}}
	/// <summary>
	/// OnQuerySuccess fires after a full fetch is saved or after a leader refresh; OnQueryFailure
	/// fires when retries run out or a ticket claim returns no data.
	/// </summary>
	public static Action OnQuerySuccess;
	public static	Action	OnQueryFailure;
	public static Action OnFlush;
	public LotteryWeekData _mLotteryWeekData = null;

	private Dictionary<LotteryEndPoint,JsonData> mQueryData = new Dictionary<LotteryEndPoint,JsonData> ();
	/// <summary>
	/// Decremented on each failed full fetch; starting at 3, failures leave 2, 1 and 0 and each
	/// schedules a retry, and the fourth failure reaches -1 and raises OnQueryFailure.
	/// </summary>
	public int RETRY_COUNTER = 3; 
	public List<LotteryLeader> mLotteryLeaders = new List<LotteryLeader>();
	/// <summary>
	/// One reusable query per endpoint in mQueries, built in Awake; the leader refresh and ticket
	/// claim use separate instances.
	/// </summary>
	private Dictionary<LotteryEndPoint, LotteryQuery> mLotteryQueries = new Dictionary<LotteryEndPoint, LotteryQuery>();
	public List<LotteryEndPoint> mQueries = new List<LotteryEndPoint>();
	/// <summary>
	/// The endpoints must be registered before the query map is built from them, and both before
	/// the base singleton setup runs.
	/// </summary>
	protected override void Awake ()
	{
		mQueries.Add (LotteryEndPoint.GET_PREVIOUS_WINNERS);
		mQueries.Add (LotteryEndPoint.GET_USER_TICKETS);
		mQueries.Add (LotteryEndPoint.GET_LOTTERY_INFO);
		mQueries.Add (LotteryEndPoint.GET_LOTTERY_LEADERS);
		_mLotteryWeekData = null;
		foreach (var ep in mQueries) {
			mLotteryQueries [ep] = new LotteryQuery (ep);
		}
		canShowLottery = true;
		base.Awake();

	}

	void OnEnable ()
	{
		LotteryConfigManager.OnConfigUpdate += UpdateLotteryConfig;
		MigrationManager.OnMigrate += FlushData;
	}

	void OnDisable ()
	{
		LotteryConfigManager.OnConfigUpdate -= UpdateLotteryConfig;
		MigrationManager.OnMigrate -= FlushData;
	}

	public static List<LotteryConfig> mLotteryConfig = new List<LotteryConfig>();

	/// <summary>
	/// Rebuilds the static config list from the local JSON array; if that JSON is null, the
	/// previous list is kept as is.
	/// </summary>
	public static void UpdateLotteryConfig ()
	{
		LotteryConfigManager.LoadLocalConfig ();
		JsonData LOTTERY_CONFIG = LotteryConfigManager.LOTTERY_CONFIG_INFO;

		if (LOTTERY_CONFIG != null) {
			mLotteryConfig = new List<LotteryConfig>();
			Util.Log ("jsonConfig json Count is " + LOTTERY_CONFIG.Count);

			for (int index = 0; index < LOTTERY_CONFIG.Count; index++) {
				LotteryConfig config = LotteryConfig.ToObject (LOTTERY_CONFIG [index]);
				mLotteryConfig.Add (config);
			}
		}
	}
	void Start ()
	{
		UpdateLotteryConfig ();
	}

	public bool CanAccessLottery ()
	{
		if(Facebook.Unity.FB.IsLoggedIn)
		{
			return true;
		}

		return false;
	}

	public bool IsLotteryWeekDataAvailable ()
	{
		if(GetLotteryWeekData() != null)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Runs only while the lottery or its icon is switched on, and does a full fetch only when no
	/// week is stored.
	/// </summary>
	public IEnumerator QueryServerForData ()
	{
		Util.LogError("QueryServerForData() : " + GameManager.Instance.GetUser().uid);

		// A stored week is not fetched again: its announcement is scheduled and the leaders are
		// refreshed. FlushData or the announcement clears it for the next fetch.
		{
			if (RuntimeManager.Instance.IsLotteryOn() || RuntimeManager.Instance.IsLotteryIconOn())
			{
				if(GetLotteryWeekData() == null)
				{
					Util.Log ("Querying Server For Data");
					isQuerying = true;
					// The banner shows only when the lottery is on and the icon is off.
					if(!RuntimeManager.Instance.IsLotteryOn() || RuntimeManager.Instance.IsLotteryIconOn()) 
					{
						Util.LogError("LOTTERY SWITCHED OFF");
					}
					else
					{
						Util.LogError ("LOTTERY SWITCHED ON");
						GameManager.Instance.ShowLobbyBanner ("Processing lottery data. Please try again after sometime.", 5f);
					}

					// Each endpoint's coroutine is awaited before the next starts, so the requests
					// go out in sequence.
					foreach (LotteryEndPoint ep in mLotteryQueries.Keys) {
						yield return StartCoroutine (mLotteryQueries [ep].Query ());
					}

					StartCoroutine (CheckIfQueriesOver ());
				}
				else
				{
					StartCoroutine(ScheduleLotteryAnnouncement());
					QueryLotteryLeaders();
				}
			}
		}
	}

	/// <summary>
	/// Refreshes leaders with a new query; the else branch runs only if the leaders endpoint is not
	/// in mQueries, and then reports success without a request.
	/// </summary>
	private void QueryLotteryLeaders ()
	{
		if (mQueries.Contains (LotteryEndPoint.GET_LOTTERY_LEADERS)) {
			mLotteryLeaderQuery = new LotteryQuery (LotteryEndPoint.GET_LOTTERY_LEADERS);
			StartCoroutine (mLotteryLeaderQuery.Query (OnGetLotteryLeaders));
		} else {
			OnQuerySuccess.SafeInvoke ();

			if (canShowLottery)
			{
				LotteryScreenUI.Instance.ShowUI ();
			}
		}
	}

	/// <summary>
	/// Polls once per frame until isQuerying drops, then evaluates the results.
	/// </summary>
	public IEnumerator CheckIfQueriesOver ()
	{
		while (isQuerying) {
			CheckIfQueryOver ();
			yield return null;
		}
		OnQueryFinish ();
	}

	/// <summary>
	/// Claimable once server time reaches the user's next claim time; with next 1000 and now 1000
	/// the difference is 0, so true.
	/// </summary>
	public bool CanClaimLotteryTicket ()
	{
		DateTime mNextLotteryClaimTime = Util.UnixTimeStampToDateTime (GameManager.Instance.GetUser().nextLotteryTime);
		DateTime mCurrentTime = Util.UnixTimeStampToDateTime (GameManager.Instance.GetServerTime ());
		TimeSpan timeLeft = mNextLotteryClaimTime.Subtract (mCurrentTime);
		if (timeLeft.TotalSeconds <= 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Negative once the claim time has passed.
	/// </summary>
	public TimeSpan TimeLeftForLotteryTicketClaim ()
	{
		DateTime mNextLotteryClaimTime = Util.UnixTimeStampToDateTime (GameManager.Instance.GetUser().nextLotteryTime);
		DateTime mCurrentTime = Util.UnixTimeStampToDateTime (GameManager.Instance.GetServerTime ());
		return 	mNextLotteryClaimTime.Subtract (mCurrentTime);
	}

	/// <summary>
	/// All four endpoints must have data for the week to be saved; a partial result is discarded
	/// and retried.
	/// </summary>
	private void OnQueryFinish()
	{
		isQuerying = false;
		if (HasQueryDataCondition ()) {
			SaveQueryData ();
			OnQuerySuccess.SafeInvoke ();
			LotteryScreenUI.Instance.ShowUI ();
			// Later leader refreshes then update data without reopening the lottery screen.
			canShowLottery = false;
			StartCoroutine(ScheduleLotteryAnnouncement());
		} else {
			foreach (LotteryEndPoint ep in mLotteryQueries.Keys) {
				Util.Log (" End Point : " + mLotteryQueries [ep].GetEndPoint () + " Is Data Success " + mLotteryQueries [ep].IsQueryDataSucess ());
			}
			RETRY_COUNTER--;
			if(RETRY_COUNTER >= 0)
			{
				StartCoroutine(QueryServerForDataWithDelay(60f));
			}
			else
			{
				OnQueryFailure.SafeInvoke();
			}
		}
	}

	/// <summary>
	/// The retry checks only IsLotteryOn, not the icon switch.
	/// </summary>
	private IEnumerator QueryServerForDataWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(RuntimeManager.Instance.IsLotteryOn())
		{
			StartCoroutine (QueryServerForData ());
		}
	}

	/// <summary>
	/// Leaders go into mLotteryLeaders, not into the stored week.
	/// </summary>
	private void SaveQueryData ()
	{
		List<LotteryWinner> prevLotteryWinners = GetPreviousLotteryWinners (mLotteryQueries [LotteryEndPoint.GET_PREVIOUS_WINNERS].GetQueryData ());
		List<string> mUserLotteryTickets = GetUserLotteryData (mLotteryQueries [LotteryEndPoint.GET_USER_TICKETS].GetQueryData ());
		LotteryDetails mLotteryDetails = GetLotteryDetails (mLotteryQueries [LotteryEndPoint.GET_LOTTERY_INFO].GetQueryData ());
		if (mQueries.Contains (LotteryEndPoint.GET_LOTTERY_LEADERS)) {
			mLotteryLeaders = GetLotteryLeaders (mLotteryQueries [LotteryEndPoint.GET_LOTTERY_LEADERS].GetQueryData ());
		}

		// The first save with an empty week makes GetLotteryWeekData return a non-null cached
		// object to fill before the second save.
		SaveLotteryWeekData (new LotteryWeekData ());
		var mLotteryWeekData = GetLotteryWeekData ();
		mLotteryWeekData.mPreviousWinners 	= prevLotteryWinners;
		mLotteryWeekData.mUserLotteryTickets = mUserLotteryTickets;
		mLotteryWeekData.mLotteryDetails = mLotteryDetails;
		SaveLotteryWeekData (mLotteryWeekData);
		mQueryData.Clear ();
	}
	/// <summary>
	/// Also listed in the Inspector context menu; clearing the stored week lets the next
	/// QueryServerForData do a full fetch.
	/// </summary>
	[ContextMenu("FlushData")]
	public void FlushData()
	{
		Util.Log ("Flushed Data");
		this._mLotteryWeekData = null;
		PlayerPrefs.DeleteKey ("LotteryWeekData");
		mLotteryLeaders.Clear ();
		OnFlush.SafeInvoke();
	}
	/// <summary>
	/// The cache is emptied and refilled through GetLotteryWeekData, so afterwards it holds what
	/// loads back from PlayerPrefs.
	/// </summary>
	public void SaveLotteryWeekData (LotteryWeekData data)
	{
		_mLotteryWeekData = null;
		data.SaveData ("LotteryWeekData");
		GetLotteryWeekData ();
	}
	/// <summary>
	/// Guards against arming two announcement timers at once.
	/// </summary>
	public bool isAnnouncementScheduled = false;
	/// <summary>
	/// Expects a stored week, since its end date sets the wait.
	/// </summary>
	IEnumerator ScheduleLotteryAnnouncement ()
	{
		Debug.LogError("LOTTERY ANNOUNCEMENT SCHEDULED ENTER");
		
		if(isAnnouncementScheduled)
		{
			yield return null;
		}
		else
		{
			Debug.LogError("LOTTERY ANNOUNCEMENT SCHEDULED (isAnnouncementScheduled is false)");
			isAnnouncementScheduled = true;

			LotteryWeekData lotteryWeekData = GetLotteryWeekData();
			// The time left is clamped at zero, so a week that already ended waits only the extra
			// 2 seconds.
			yield return  new WaitForSeconds(lotteryWeekData.GetTimeLeftForAnnouncement() + 2);
		
			Util.Log ("ScheduleLotteryAnnouncement()");
			PlayerPrefs.DeleteKey ("HasLoserSeen");
			FlushData();
			isAnnouncementScheduled = false;
			StartCoroutine(QueryServerForData ());
		}
	}
		
	/// <summary>
	/// Loads lazily from PlayerPrefs and returns null when nothing is stored.
	/// </summary>
	public LotteryWeekData GetLotteryWeekData ()
	{
		if (_mLotteryWeekData == null) {
			if (PlayerPrefs.HasKey ("LotteryWeekData")) {
				_mLotteryWeekData = ExtensionMethods.LoadData<LotteryWeekData>("LotteryWeekData");
			} else {
				_mLotteryWeekData = null;
			}
		}
		return _mLotteryWeekData;
	}
	private List<LotteryWinner> GetPreviousLotteryWinners (JsonData jData)
	{
		List<LotteryWinner> mLotteryWinners = new List<LotteryWinner> ();
		if (jData ["Data"] != null) {
			for (int index = 0; index < jData["Data"].Count; index++) {
				string serializedData = jData ["Data"] [index].ToJson ();
				LotteryWinner lotteryWinner = JsonMapper.ToObject<LotteryWinner> (serializedData);
				mLotteryWinners.Add (lotteryWinner);
			}
			// Sorts newest week first by comparing y to x, so GetLotteryWinner's index 0 is the
			// latest winner.
			mLotteryWinners.Sort(delegate(LotteryWinner x, LotteryWinner y) {       
				return	Util.ConvertToTimestamp(DateTime.Parse(y.wk)).CompareTo(Util.ConvertToTimestamp(DateTime.Parse(x.wk))) ;
			});
		}
		return mLotteryWinners;
	}
	private List<LotteryLeader> GetLotteryLeaders (JsonData jData)
	{
		List<LotteryLeader> lotteryLeaders = new List<LotteryLeader> ();
		if (jData ["Data"] != null) {
			for (int index = 0; index < jData["Data"].Count; index++) {
				string serializedData = jData["Data"][index].ToJson ();
				LotteryLeader lotteryWinner = JsonMapper.ToObject<LotteryLeader> (serializedData);
				lotteryLeaders.Add (lotteryWinner);
			}
		}
		return lotteryLeaders;
	}

	private List<string> GetUserLotteryData (JsonData jData)
	{
		List<string> mUserLotteryTickets = new List<string>();
		if (jData ["Data"] != null) {
				
			// Data is a comma-separated string; empty pieces are dropped, so "12,34," gives "12"
			// and "34", and ",," gives no tickets.
			string[] dataArray = ((string)jData["Data"])
				.Split(new char[] { ',' })
					.ToList()
					.Where(x => x != string.Empty)
					.ToArray();
			
			if (dataArray.Any()) {
				mUserLotteryTickets.AddRange(dataArray);
			}
		}

		return mUserLotteryTickets;
	}

	/// <summary>
	/// sd and ed are stored as strings and later read back as Unix timestamps by LotteryWeekData.
	/// </summary>
	private LotteryDetails GetLotteryDetails (JsonData jData)
	{
		LotteryDetails lotteryDetails = new LotteryDetails ();
		if (jData ["Data"] != null) {
			lotteryDetails.mLotteryStartDate = jData ["Data"] ["sd"].ToString();
			lotteryDetails.mLotteryEndDate = jData ["Data"] ["ed"].ToString();	
			lotteryDetails.mLotteryPrize = jData ["Data"] ["lp"].ToString();	
		}
		return lotteryDetails;
	}

	/// <summary>
	/// IsQueryOver returns true while a request is in flight, so isQuerying stays true only while
	/// every endpoint reports that.
	/// </summary>
	private void CheckIfQueryOver ()
	{
		List<bool> completionStatusList = new List<bool> ();
		foreach (LotteryEndPoint ep in mLotteryQueries.Keys) {
			completionStatusList.Add (mLotteryQueries [ep].IsQueryOver ());
		}
		// Aggregate throws on an empty list; Awake registers four endpoints, so it has entries
		// here.
		bool isOver = completionStatusList.Aggregate ((x, y) => x && y);
		isQuerying = isOver;
	}

	private bool HasQueryDataCondition ()
	{
		List<bool> hasData = new List<bool> ();
		foreach (LotteryEndPoint ep in mLotteryQueries.Keys) {
			hasData.Add (mLotteryQueries [ep].IsQueryDataSucess ());
		}
		bool hasDataCondition = hasData.Aggregate ((x, y) => x && y);
		Util.Log ("HasQueryDataCondition : " + hasDataCondition);
		return hasDataCondition;
	}

	/// <summary>
	/// Keeps the previous leaders when the refresh returned no data, but still reports success.
	/// </summary>
	private void OnGetLotteryLeaders ()
	{
		if (mLotteryLeaderQuery.GetQueryData () != null)
			mLotteryLeaders =  GetLotteryLeaders (mLotteryLeaderQuery.GetQueryData ());
		OnQuerySuccess.SafeInvoke ();
		if (canShowLottery)
		{
			LotteryScreenUI.Instance.ShowUI ();
		}
	}

	/// <summary>
	/// Only one claim is tracked: a second call before the first returns replaces the query and its
	/// callback.
	/// </summary>
	public void QueryLotteryTicket (Action<string[]> callBack)
	{
		isQuerying = true;
		mLotteryClaimTicketQuery = new LotteryQuery (LotteryEndPoint.GET_LOTTERY_TICKET);
		OnQueryTicketCompleteCallBack = callBack;
		StartCoroutine (mLotteryClaimTicketQuery.Query (OnQueryLotteryTicket));
	}

	/// <summary>
	/// On failure the callback is not invoked; only OnQueryFailure fires.
	/// </summary>
	private void OnQueryLotteryTicket ()
	{
		isQuerying = false;
		if (mLotteryClaimTicketQuery.GetQueryData () == null) {
			OnQueryFailure.SafeInvoke ();
			return;
		}
		Util.Log ("GetUserLotteryData : Success ");
		// Expects a stored week, as its ticket list is appended to.
		var mLotteryWeekData = GetLotteryWeekData ();
		GameManager.Instance.GetUser().updateUserData (mLotteryClaimTicketQuery.GetQueryData () ["Data"]);
		// XtraData is split on commas without dropping empty pieces, and the same array is passed
		// to the callback.
		string[] XtraData = ((string)mLotteryClaimTicketQuery.GetQueryData () ["XtraData"]).Split(new char[]{ ',' });
		if (XtraData.Count() > 0) {
			mLotteryWeekData.mUserLotteryTickets.AddRange(XtraData);
		}
		SaveLotteryWeekData (mLotteryWeekData);
		QueryLotteryLeaders ();
		OnQueryTicketCompleteCallBack.SafeInvoke (XtraData);
	}
	/// <summary>
	/// Shared by the full fetch and the ticket claim.
	/// </summary>
	public bool isQuerying = false;
	public bool mGetLotteryLeaders = false;
	Action<string[]> OnQueryTicketCompleteCallBack;
	LotteryQuery mLotteryLeaderQuery;
	LotteryQuery mLotteryClaimTicketQuery;

	[HideInInspector]
	public bool canShowLottery = false;
}

/// <summary>
/// Posts one endpoint's form and holds the parsed JSON, or null after a failure.
/// </summary>
public class LotteryQuery
{
	private	JsonData		mQueryData;
	private	LotteryEndPoint	mQuery;
	private	bool			isQuerying;
	Action mCustomCallback;
	public LotteryQuery()
	{}

	public LotteryQuery(LotteryEndPoint endPoint)
	{
		mQuery = endPoint;
		LotteryQueryFormData.ResetFormData ();

	}

	/// <summary>
	/// Data is cleared before each request, so a failed retry reports no data instead of the
	/// previous result.
	/// </summary>
	public	IEnumerator	Query(Action callBack = null)
	{
		LotteryQueryFormData.ResetFormData ();
		isQuerying = true;
		mCustomCallback = callBack;
		mQueryData = null;
		var baseURL = Globals.GetRestEndPoint();
		// The form fields for this endpoint are copied into a dictionary sorted by key before the
		// request is built.
		var query = new SortedDictionary<string, string>(LotteryQueryFormData.mQueries[mQuery].ToDictionary (x => x.Key, x => x.Value));
		WWWForm form = GameManager.Instance.BuildPostRequest(query);
		yield return Util.DoPost(baseURL + mQuery.GetDescription(), form, OnQueryFinish, true);
	}
	/// <summary>
	/// Only the message "success" stores the data; either way the in-flight flag is cleared and any
	/// callback runs.
	/// </summary>
	public virtual void OnQueryFinish(string msg, JsonData jData)
	{
		if(string.Equals(msg,"success"))
		{
			Util.Log(mQuery + ": Success ");
			Util.Log(jData.ToJson());
			mQueryData = jData;
		}
		else
		{
			Util.Log(mQuery + " : Failed :" + msg);
		}
		isQuerying = false;
		mCustomCallback.SafeInvoke();

	}
	public	JsonData	GetQueryData()
	{
		return mQueryData;
	}
	public	bool IsQueryOver()
	{
		return isQuerying;
	}
	public	bool IsQueryDataSucess()
	{
		Util.Log (mQueryData == null ? "null" : mQueryData.ToJson ());
		return mQueryData == null ? false : true;
	}
	public	LotteryEndPoint	GetEndPoint()
	{
		return mQuery;
	}
}

/// <summary>
/// Stored in PlayerPrefs under "LotteryWeekData" through SaveData and LoadData.
/// </summary>
[Serializable]
public class LotteryWeekData {
	public LotteryDetails mLotteryDetails;
	[SerializeField] public	List<string> mUserLotteryTickets = new List<string>();
	[SerializeField] public	List<LotteryWinner> mPreviousWinners = new List<LotteryWinner>();
	/// <summary>
	/// Returns the first entry, which is the newest after the sort in GetPreviousLotteryWinners, or
	/// null when there are none.
	/// </summary>
	public LotteryWinner GetLotteryWinner ()
	{
		if (mPreviousWinners.Count > 0) {
			return mPreviousWinners [0];
		}
		return null;
	}
	public DateTime GetLotteryStartDate ()
	{
		return Util.UnixTimeStampToDateTime (Convert.ToDouble (mLotteryDetails.mLotteryStartDate));
	}
	public DateTime GetLotteryEndDate ()
	{
		return Util.UnixTimeStampToDateTime (Convert.ToDouble (mLotteryDetails.mLotteryEndDate));
	}
	public bool IsLotteryWinner(string uid)
	{
		LotteryWinner winner = GetLotteryWinner();
		return winner != null && string.Equals(uid, winner.uid);
	}
	/// <summary>
	/// True from the exact end second onward, measured against server time.
	/// </summary>
	public bool IsLotteryWeekOver()
	{
		DateTime mLotteryEndDate = GetLotteryEndDate();
		DateTime mCurrentTime = Util.UnixTimeStampToDateTime(GameManager.Instance.GetServerTime());
		var timeLeft = mCurrentTime.Subtract(mLotteryEndDate);

		bool isOver = timeLeft.TotalSeconds >= 0 ? true : false;
		if(isOver)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Clamped at zero: an end 100 seconds away gives 100, one 30 seconds past gives 0.
	/// </summary>
	public float GetTimeLeftForAnnouncement()
	{
		DateTime mLotteryEndDate = GetLotteryEndDate();
		DateTime mCurrentTime = Util.UnixTimeStampToDateTime(GameManager.Instance.GetServerTime());
		var timeLeft = mLotteryEndDate.Subtract(mCurrentTime);
		var totalSeconds = timeLeft.TotalSeconds >= 0 ? timeLeft.TotalSeconds : 0;
		return (float)totalSeconds;
	}
	/// <summary>
	/// Unlike GetTimeLeftForAnnouncement, this is not clamped and goes negative after the end.
	/// </summary>
	public TimeSpan GetTimeSpanLeftForAnnouncement()
	{
		DateTime mLotteryEndDate = GetLotteryEndDate();
		DateTime mCurrentTime = Util.UnixTimeStampToDateTime(GameManager.Instance.GetServerTime());
		var timeLeft = mLotteryEndDate.Subtract(mCurrentTime);
		return timeLeft;
	}
}
[Serializable]
public class LotteryWinner 
{
	public string wk;
	public string pic;
	public string nm;
	public string ln;
	public string lp;
	public string uid;
	public bool hc;

	public LotteryWinner()
	{}
	/// <summary>
	/// Fills wk, nm, ln, lp and hc from week, name, ticketNumber, prize and hasClaimed.
	/// </summary>
	public LotteryWinner(string week, string pic, string name, string ticketNumber, string prize, string uid,bool hasClaimed)
	{
		this.wk = week;
		this.pic = pic;
		this.nm = name;
		this.ln = ticketNumber;
		this.lp = prize;
		this.uid = uid;
		this.hc = hasClaimed;
	}
	/// <summary>
	/// Parses wk the same way the winner sort does; an unparsable value makes DateTime.Parse throw.
	/// </summary>
	public ulong GetWeek ()
	{
		return Util.ConvertToTimestamp (DateTime.Parse (this.wk));
	}
}
