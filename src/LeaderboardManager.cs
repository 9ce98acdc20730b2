/*
 * Fetches leaderboard data from the REST endpoint and fills the global, friends, chips, winners
 * and prize arrays, then shows the leaderboard dialog. GetLeaderboardData first creates the dialog
 * with a loading flag. Its reply goes through leaderboardCallback, which stores the data, chooses
 * claim or normal mode and fetches pictures for uids not yet cached; the dialog is repopulated
 * after each step. Claim posts contact details and grants either cash or chips, with a banner or
 * animation. Players' ranks are also stored in preferences, and rank movement is broadcast to
 * tagged objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class LeaderboardManager : MonoBehaviour 
{
    private static LeaderboardManager instance = null;
    /// <summary>
    /// Seven days in seconds (604800). It marks remainingTime as not yet set by the server.
    /// </summary>
    private const float INIT_REMAINING_TIME = 7 * 24 * 60 * 60;

    public LeaderboardMode LBMode;
    public LeaderboardClaimImfo userClaimInfo;
    /// <summary>
    /// Field names map straight to the server JSON keys, and the properties give readable names
    /// over them.
    /// </summary>
    public class LeaderboardEntry
    {
        public ulong r;
        public string n;
        public string ln;
        public string p;
        public string u;
        public double s;

        public ulong rank { get { return r; } }
        public string name { get { return n; } }
        public string lName { get { return ln; } }
       /// <summary>
       /// The current user's own picture wins, then a picture fetched into picCache, and only then
       /// the picture sent with the entry.
       /// </summary>
       public string pic 
       { 
                get 
                {
				        if(uid == GameManager.Instance.GetUser().uid)
				            return GameManager.Instance.GetUser().pic;
						else
                        {
                            if (LeaderboardManager.Instance.picCache.ContainsKey(uid))
						        return LeaderboardManager.Instance.picCache[uid];
						    else
							    return p;
                        }
                } 
       }
        public string uid { get { return u; } }
        public double score { get { return s; } }
    }

    public Animation dbAnim;
    public LeaderboardEntry[] GlobalEntries;
    public LeaderboardEntry[] BuddyEntries;
    public LeaderboardEntry[] Winners;
    public LeaderboardEntry[] ChipEntries;
    public LeaderboardPrizeInfo[] Prizes;
    public float remainingTime;
    public float fromTime;
    protected string currentName;
    protected string prevName;
    public bool IsClaimMode = false;
    public bool lobbyClaimed = false;
    public double grantedAmount = 0;
    public class LeaderboardInfo
    {
        public string name;
        public string prev;
        public LeaderboardEntry[] winners;
        public bool claimMode;
        public LeaderboardClaimImfo claimInfo;
        public float remainingTime;
    }
    public class LeaderboardClaimImfo
    {
        public ulong globalRank;
        public ulong friendsRank;
        public float score;
        public LeaderboardPrizeInfo prize;
        public LeaderboardPrizeInfo firstPrize;
    }

    public class LeaderboardData
    {
        public LeaderboardInfo info;
        public LeaderboardEntry[] friends;
        public LeaderboardEntry[] global;
        public LeaderboardEntry[] chips;
        public LeaderboardPrizeInfo[] prizes;
    }
    public class LeaderboardPrizeInfo
    {
        public double prize;
        public string text;
        public bool isCash;
        public float rank;
    }
    public GameObject leaderboardDialog;
    public GameObject claimDialog;
    public GameObject ChipAnimation;

    private GameObject leaderboardObject;
    private GameObject buttonObject;
    private Dictionary<string, string> picCache;
    private bool haveWinnerInfo = false;

    public static bool leaderBoardFirstTimeFlag = false;

    
    /// <summary>
    /// Starts every array empty so the loops in fetchPics and the dialog can run before any data
    /// arrives. It also clears any stored game rank.
    /// </summary>
    void Start()
    {
        GlobalEntries = new LeaderboardEntry[0];
        BuddyEntries = new LeaderboardEntry[0];
        ChipEntries = new LeaderboardEntry[0];
        Winners = new LeaderboardEntry[0];
        Prizes = new LeaderboardPrizeInfo[0];
        remainingTime = INIT_REMAINING_TIME;
        picCache = new Dictionary<string, string>();
        ResetGameRank();
    }
    
    /// <summary>
    /// Sets leaderBoardFirstTimeFlag the first time the component is found, which makes the first
    /// dialog show its loader.
    /// </summary>
    public static LeaderboardManager Instance
    {
        get
        {
            if (instance == null)
            {
                LeaderboardManager instanceObj = (LeaderboardManager)FindObjectOfType(typeof(LeaderboardManager));
                if (instanceObj != null)
                {
                    instance = instanceObj;
                    leaderBoardFirstTimeFlag = true;
                }
                else
                    Util.LogWarning("LeaderboardManager is not attached to a gameobject");
            }
            return instance;
        }
    }

    /// <summary>
    /// Builds a preference key from the current leaderboard name, a suffix and the user's uid, so
    /// each leaderboard and user gets its own stored rank.
    /// </summary>
    public string GetCurrentLeaderboardName(string key)
    {
        return currentName + key + GameManager.Instance.GetUser().uid;
    }

    /// <summary>
    /// Only fields present in the reply overwrite the stored arrays, so a partial reply keeps the
    /// earlier data. fromTime records when remainingTime was received so later code can work out
    /// the time that has passed.
    /// </summary>
    public void leaderboardCallback(string msg, JsonData data)
    {
        if (msg == "success")
        {
            try
            {
                LeaderboardData ld = JsonMapper.ToObject<LeaderboardData>(data["Data"].ToJson());

                if (ld.global != null)
                    GlobalEntries = ld.global;
                if (ld.friends != null)
                    BuddyEntries = ld.friends;
                if (ld.prizes != null)
                    Prizes = ld.prizes;
                if (ld.chips != null)
                    ChipEntries = ld.chips;
                if (ld.info != null)
                {
                    currentName = ld.info.name;
                    prevName = ld.info.prev;

                    if (ld.info.winners != null)
                        Winners = ld.info.winners;
                    IsClaimMode = ld.info.claimMode;
                    remainingTime = ld.info.remainingTime;
                    fromTime = Time.realtimeSinceStartup;

                    if (ld.info.claimInfo != null)
                        userClaimInfo = ld.info.claimInfo;
                    haveWinnerInfo = true;
                }
            }
            catch (Exception e)
            {
                Util.LogError("exception has occured " + e);
            }
            // This runs even after a parsing exception, so the mode follows whatever IsClaimMode
            // last held.
            if (IsClaimMode)
                LBMode = LeaderboardMode.CLAIM;
            else
                LBMode = LeaderboardMode.NORMAL;
            FetchPicsCall();
        }    
    }

    void leaderboardDialogCallback(string msg, JsonData data)
    {
        leaderboardCallback(msg, data);
        if (msg == "success")
            CreateLeaderboardDialog(false);
    }

    /// <summary>
    /// A Msg of 0 merges the returned uid-to-picture map into the cache, then repopulates any open
    /// dialog so it picks up the new pictures. Exceptions are ignored here.
    /// </summary>
    void picsCallback(string msg, JsonData data)
    {
        if (msg == "success")
        {
            try
            {
                if ((int)data["Msg"] == 0)
                {
                    Dictionary<string, string> picsInfo = JsonMapper.ToObject<Dictionary<string, string>>(data["Data"].ToJson());
                    if (picsInfo.Count > 0)
                    {
                        foreach (string k in picsInfo.Keys)
                        {
                            picCache[k] = picsInfo[k];
                        }
                    }
                    if ( leaderboardObject != null)
                    {
                        leaderboardObject.GetComponent<LeaderBoardDialogBehavior>().RepopulateData();
                    }
                }
            }
            catch (Exception) 
            {
            }
        }
    }

    /// <summary>
    /// Success needs both a "success" transport status and a Msg of 0. Only then is claim mode
    /// cleared and the prize granted.
    /// </summary>
    void claimCallback(string msg, JsonData data)
    {
        bool IsSuccess = false;
        if (msg == "success")
        {
            try
            {
                if ((int)data["Msg"] == 0)
                {
                    IsSuccess = true;
                    LBMode = LeaderboardMode.NORMAL; // Claim Done
                }
            }
            catch (Exception)
            {
            }
        }
        if (IsSuccess)
        {
            LeaderboardManager.Instance.IsClaimMode = false;
            if (userClaimInfo.prize.isCash)
            {
                // cash
                if (GameManager.Instance.GetLoadedLevelName() == "lobby")
                    GameManager.Instance.ShowLobbyBottomBanner("Thank you. We will get in touch with you shortly.", 8);
            }
            else
            {
                LevelData level = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
                // The chip prize is a multiplier on the level's daily bonus. For example, a
                // maxDailyBonus of 1000 and a prize of 2.5 give 2500 chips.
                double amount = level.maxDailyBonus * userClaimInfo.prize.prize;
                StatsManager.Instance.LogEconomyStats(amount, "chips", "leaderboard", string.Empty, string.Empty, string.Empty, string.Empty, 0);
                if (GameManager.Instance.GetLoadedLevelName() == "lobby")
                {
                    GameObject panelObject = GameObject.Find("PopupPanel");
                    if (!panelObject)
                    {
                        panelObject = GameObject.Find("UI Root");
                    }
                    // The chip animation is parented to the popup panel, falling back to the UI
                    // root, and scaled down to fit the lobby.
                    ChipAnimation = NGUITools.AddChild(panelObject, dbAnim.gameObject);
                    ChipAnimation.transform.parent = panelObject.transform;
                    ChipAnimation.transform.localScale = new Vector3(0.1544f, 0.1544f, 0);
                    GameManager.Instance.ShowLobbyBottomBanner("Congratulations! "+Util.GetAbbreviatedValueForAmount(amount, 5, true, true) +" have been added to your account.", 8);
                    grantedAmount = amount;
                    lobbyClaimed = true;
                    GameManager.Instance.GetUser().updateUserData(data["Data"]);
                }
                else
                {
                    // Invalidating a user in this case is needed as UpdateUserData would internally update
                    // the remaining reward collect time and the same would be updated when the lobby downloads the
                    // corresponding data again.
                    // purpose of this is to update the time of next award.
                    GameManager.Instance.GetUser().updateUserData(data["Data"]);
                    GameManager.Instance.ShowIAPAnimation(); // Show achievement
                }
            }
        }
        else
        {
            // claim failed
        }
    }

    /// <summary>
    /// fetchPics returns null when every uid is already cached, and then no coroutine is started.
    /// </summary>
    public void FetchPicsCall()
    {
        IEnumerator rc = fetchPics(picsCallback);
        if (rc != null)
            StartCoroutine(rc);

    }

    private IEnumerator fetchPics(System.Action<string, JsonData> callback)
    {
        string url = Globals.GetRestEndPoint();
        string method = "leaderboardPics";

        SortedDictionary<string, string> sortedDict = new SortedDictionary<string, string>();
        User u = GameManager.Instance.GetUser();
        string allIds = string.Empty;
        // Entries from all three lists are gathered into one comma-separated string. For example,
        // uncached uids a and b give "a,b," before the trailing comma is cut off.
        foreach (LeaderboardEntry le in GlobalEntries)
        {
            if (!picCache.ContainsKey(le.uid))
                allIds += le.uid + ",";
        }
        foreach (LeaderboardEntry le in ChipEntries)
        {
            if (!picCache.ContainsKey(le.uid))
                allIds += le.uid + ",";
        }
        foreach (LeaderboardEntry le in BuddyEntries)
        {
            if (!picCache.ContainsKey(le.uid))
                allIds += le.uid + ",";
        }
        if (allIds.Length < 1)
            return null;
        allIds = allIds.Substring(0, allIds.Length - 1);
        sortedDict.Add("uids", allIds);
        sortedDict.Add("uid", u.uid);
        WWWForm postArgs = GameManager.Instance.BuildPostRequest(sortedDict);
        return Util.DoPost(url + method, postArgs, callback, true);

    }

    private IEnumerator ClaimLeaderboard(System.Action<string, JsonData> callback, string email = "", string phone = "")
    {
        string url = Globals.GetRestEndPoint();
        string method = "leaderboardClaim";

        SortedDictionary<string, string> sortedDict = new SortedDictionary<string, string>();
        User u = GameManager.Instance.GetUser();
        sortedDict.Add("uid", u.uid);
        sortedDict.Add("email", email);
        sortedDict.Add("phone", phone);
        WWWForm postArgs = GameManager.Instance.BuildPostRequest(sortedDict);
        return Util.DoPost(url + method, postArgs, callback, true);
    }

    /// <summary>
    /// The dialog is created in its loading state before the request goes out.
    /// leaderboardDialogCallback later fills it in.
    /// </summary>
    public void GetLeaderboardData()
    {
        CreateLeaderboardDialog(true); // Create LB with Loading flag
        string url = Globals.GetRestEndPoint();
        string method = "leaderboard";

        SortedDictionary<string, string> sortedDict = new SortedDictionary<string, string>();
        User u = GameManager.Instance.GetUser();
        sortedDict.Add("method", "all");
        sortedDict.Add("uid", u.uid);
        sortedDict.Add("token", Facebook.Unity.AccessToken.CurrentAccessToken != null ? Facebook.Unity.AccessToken.CurrentAccessToken.TokenString : string.Empty);
        string winnerInfo = "0";
        // Winner info is asked for when a server-set countdown has under 60 seconds left, or when
        // none has been received yet. For example, remainingTime 100 with 45 seconds passed leaves
        // 55, so "1" is sent.
        if (remainingTime != INIT_REMAINING_TIME && remainingTime - (Time.realtimeSinceStartup - fromTime) < 60)
        {
            winnerInfo = "1";
        }
        else if(!haveWinnerInfo)
        {
            winnerInfo = "1";
        }
        sortedDict.Add("winnerInfo", winnerInfo);
        WWWForm postArgs = GameManager.Instance.BuildPostRequest(sortedDict);
        StartCoroutine(Util.DoPost(url + method, postArgs, leaderboardDialogCallback, true));
    }


    public void Claim(string email="", string phone="")
    {
        StartCoroutine(ClaimLeaderboard(claimCallback, email, phone));
    }

    /// <summary>
    /// Passing true creates the dialog under PopupPanel or UI Root and moves it to the Popup layer
    /// outside the lobby. Passing false clears the first-time flag, hides the loader and
    /// repopulates an existing dialog.
    /// </summary>
    void CreateLeaderboardDialog(bool createOrPopulate = true)
    {
        if (createOrPopulate)
        {
            GameObject panelObject = GameObject.Find("PopupPanel");
            if (!panelObject)
            {
                panelObject = GameObject.Find("UI Root");
            }
            GameObject newDialog = NGUITools.AddChild(panelObject, leaderboardDialog);
            if (GameManager.Instance.GetLoadedLevelName() != "lobby")
                Util.ChangeLayersRecursively(newDialog.transform, "Popup");

            newDialog.transform.localPosition = leaderboardDialog.transform.localPosition;
            leaderboardObject = newDialog;

            if (leaderBoardFirstTimeFlag)
                leaderboardObject.GetComponent<LeaderBoardDialogBehavior>().EnableLoader(true);
        }
        else if (!createOrPopulate)
        {
            leaderBoardFirstTimeFlag = false;
            if (leaderboardObject != null)
            {
                leaderboardObject.GetComponent<LeaderBoardDialogBehavior>().EnableLoader(false);
                leaderboardObject.GetComponent<LeaderBoardDialogBehavior>().RepopulateData();
            }
        }
    }

    public void ShowLeaderboardMovement(ulong currentRank, ulong newRank)
    {
        Dictionary<string, ulong> rankDict = new Dictionary<string, ulong>();
        rankDict["currentRank"] = currentRank;
        rankDict["newRank"] = newRank;

        LbMovementBroadcast(rankDict);
    }

    /// <summary>
    /// Sends the rank dictionary to every object tagged "LbMovement" and its children. Receivers
    /// without a ShowLeaderboardMovement method are skipped without error.
    /// </summary>
    void LbMovementBroadcast(object data)
    {
        GameObject[] allLbGo = GameObject.FindGameObjectsWithTag("LbMovement");
        foreach (GameObject go in allLbGo)
        {
            if (go)
            {
                go.gameObject.BroadcastMessage("ShowLeaderboardMovement", data, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void StoreGlobalRank(ulong rank)
    {
        Util.SetPreferenceAsLong(LeaderboardManager.Instance.GetCurrentLeaderboardName("content_regional(Clone)"), rank);
    }

    public void StoreBuddyRank(ulong rank) 
    {
        Util.SetPreferenceAsLong(LeaderboardManager.Instance.GetCurrentLeaderboardName("content_buddies(Clone)"), rank);
    }

    /// <summary>
    /// The game rank stays valid for 30 seconds of game time; GetGameRank returns 0 after that.
    /// </summary>
    public void StoreGameRank(ulong rank) 
    {
        Util.SetPreferenceAsLong("gameRank", rank);
        Util.SetPreferenceAsLong("gameRankExpiry", (ulong)Time.time + 30);
    }

    public void ResetGameRank() 
    {
        Util.SetPreferenceAsLong("gameRank", 0);
        Util.SetPreferenceAsLong("gameRankExpiry", 0);
    }

    public ulong GetGameRank()
    {
        ulong lastCaptured = Util.GetPreferenceAsLong("gameRankExpiry");
        if (lastCaptured > (ulong)Time.time)
            return Util.GetPreferenceAsLong("gameRank");
        else
            return 0;
    }

    /// <summary>
    /// The leaderboard is active only when the runtime flag "lb_enable" exists and is true.
    /// </summary>
    public bool IsLeaderboardActive()
    {
        JsonData show = RuntimeManager.Instance.GetFlag("lb_enable");
        if (show != null && (bool)show)
            return true;
        else
            return false;
    }

    public void CreateClaimDialog()
    {
        GameObject panelObject = GameObject.Find("PopupPanel");
        if (!panelObject)
        {
            panelObject = GameObject.Find("UI Root");
        }
        GameObject newDialog = NGUITools.AddChild(panelObject, claimDialog);
        newDialog.transform.localPosition = claimDialog.transform.localPosition;
    }
}
