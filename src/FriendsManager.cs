/*
 * Keeps the player's friend list and per-key invite cooldowns, talking to a REST endpoint through
 * Util.DoPost coroutines. Friend lists arrive in friendsCallback, which replaces BuddyEntries when
 * the result is non-empty and otherwise schedules up to two more "getfriends" fetches. Cooldowns
 * are stored in one dictionary as absolute server-time expiry values. SetCoolDown fills it
 * locally, FbCooldownCallback fills it from the server, and IsInCooldown reads it. AddFriend posts
 * to the server and, on success, appends the added player to BuddyEntries if the current game
 * knows that player.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using LitJson;

public class FriendsManager : MonoBehaviour {

    /// <summary>
    /// These lengths are added to GetServerTime, so they are in its units.
    /// </summary>
    private const ulong DEFAULT_TABLE_INVITE_CD = 1800;  
    private const ulong DEFAULT_FB_INVITE_CD = 86400;  
    private static FriendsManager instance = null;

    public class FriendEntry {
        public string Name;
        public string Pic;
        public string Uid;

        public FriendEntry() { }
        public FriendEntry(string n, string p, string u) { Name = n; Pic = p; Uid = u;}

        public string name { get { return Name; } }
        public string pic { get { return Pic; } }
        public string uid { get { return Uid; } }
    }

    public List<FriendEntry> BuddyEntries = new List<FriendEntry>();
    public List<string> finalTokenList = new List<string>();
    // maintains all the invite cooldown (table and FB)
    Dictionary<string, ulong> cooldownDictionary = new Dictionary<string, ulong>();

    /// <summary>
    /// On first access this finds a FriendsManager in the scene and caches it. If none exists it
    /// logs a warning and returns null, so callers can receive null.
    /// </summary>
    public static FriendsManager Instance {
        get {
            if (instance == null) {
                FriendsManager tmp = (FriendsManager) FindObjectOfType(typeof(FriendsManager));
                if (tmp != null) {
                    instance = tmp;
                } else {
                    Util.LogWarning("FriendsManager is not attached to a gameobject");
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Static and only ever incremented, so the retry budget is shared by every friendsCallback
    /// call.
    /// </summary>
    static ulong getfriends_retry_count = 0;

    /// <summary>
    /// The server flag overrides the default. The JsonData is converted to int before widening to
    /// ulong.
    /// </summary>
    public ulong inviteCooldown() {
        JsonData table_invite_cooldown = RuntimeManager.Instance.GetFlag("table_invite_cooldown");
        if (table_invite_cooldown != null) {
            return ( ulong ) (int) table_invite_cooldown;
        }
        return DEFAULT_TABLE_INVITE_CD;
    }

    /// <summary>
    /// Unity runs SetCoolDown up to its first yield inside StartCoroutine, so the local cooldowns
    /// are set before this returns, whatever the server answers.
    /// </summary>
    public void SetCoolDownForFbInvite(List<string> tokenList) {
        StartCoroutine(SetCoolDown(tokenList, DEFAULT_FB_INVITE_CD));
        StartCoroutine(SendFriendInfoToServer(tokenList));
        
    }

	IEnumerator SendFriendInfoToServer(List<string> tokenList){
		string restAddress = Globals.GetRestEndPoint();
        string method = "setfbinvitescooldown";
		
        SortedDictionary<string, string> reqargs = new SortedDictionary<string, string>();
        reqargs.Add("uid", GameManager.Instance.GetUser().uid);
        // For example, ["a","b"] becomes "a###b".
        string tokens = String.Join("###", tokenList.ToArray());
        reqargs.Add("tokens", tokens);
		WWWForm form = GameManager.Instance.BuildPostRequest(reqargs);
		// This returns the DoPost enumerator for the caller's StartCoroutine to drive. No callback
		// is passed, so the response is ignored.
		return Util.DoPost(restAddress + method, form, null, true);
	}

	/// <summary>
	/// method names the endpoint appended to the base address. Only uid is sent.
	/// </summary>
	public IEnumerator GetFriendInfoFromServer(Action<string,JsonData> callback, string method){
		string restAddress = Globals.GetRestEndPoint();
        
        SortedDictionary<string, string> reqargs = new SortedDictionary<string, string>();
        reqargs.Add("uid", GameManager.Instance.GetUser().uid);
		WWWForm form = GameManager.Instance.BuildPostRequest(reqargs);
		return Util.DoPost(restAddress + method, form, callback, true);
	}

    public void FbCooldownCallback(string msg, JsonData data) {
        if (msg == "success") {
            try {
                // Data must map key to an expiry written as a string. Keys already present are
                // overwritten. If a parse fails, it is logged, and entries stored before it are
                // kept.
                Dictionary<string, string> items = JsonMapper.ToObject<Dictionary<string, string>>(data["Data"].ToJson());
                if ( items.Count > 0 ) {
                    foreach( KeyValuePair<string, string> item in items ) { 
                        // Values are absolute expiry times compared against server time in
                        // IsInCooldown.
                        cooldownDictionary[item.Key] = ulong.Parse(item.Value);
                        Util.Log("Dumping Cool down keys : [ "+item.Key+"]  :  "+ulong.Parse(item.Value) + " Server Time : "+GameManager.Instance.GetServerTime());
                    }
                }
            }
            catch ( System.Exception ex ) {
                Util.LogError("exception has occured " + ex);
            }
        }
    }
	/// <summary>
	/// A retry is requested on a failed request, a Msg other than "0", or an empty list. If an
	/// exception is thrown, the flag keeps whatever it held, so a missing XtraData throws before
	/// the Msg check and no retry happens.
	/// </summary>
	public void friendsCallback(string msg, JsonData data) {
		bool invoke_getfriends = false;
		if (msg == "success") {
			try {
				List<FriendEntry> items = JsonMapper.ToObject<List<FriendEntry>>(data["XtraData"].ToJson());
                if (data["Msg"].ToString() != "0") {
                    invoke_getfriends = true;
                    Util.Log("invoke_getfriends to true,data[Msg] was not 0");
                }
				if ( items.Count >0 ) {
	                // The list is replaced outright, not merged, and the loader is hidden only
	                // when data arrived.
	                BuddyEntries = items; 
                    if (InviteFriendsManager.Instance.inviteFriendDialog != null)
                    {
                        InviteFriendsManager.Instance.inviteFriendDialog.GetComponent<InviteFriendDialogBehavior>().loader.gameObject.SetActive(false);
                    }
	            }
	            else {
                    invoke_getfriends = true;
	            }
			} catch (System.Exception ex) {
				Util.LogError("exception has occured " + ex);
			}
		}
        else {
            invoke_getfriends = true;
        }

        if (invoke_getfriends) {
            getfriends_retry_count++;
            // The count is incremented before the test, so the first two failures retry and the
            // third does not.
            if (getfriends_retry_count <= 2) {
                Util.Log("Trying to Fetch FB friends through coroutine, since there was a failure");
                StartCoroutine(Instance.GetFriendInfoFromServer(Instance.friendsCallback, "getfriends"));
            }
            
        }		
	} 

     public IEnumerator SetCoolDown(List<string> keyList, ulong cdParam) {
        
        // For example, server time 1000 plus 1800 gives an expiry of 2800, which every key in the
        // list shares.
        ulong cdTime = GameManager.Instance.GetServerTime() + cdParam;
        
        foreach( string key in keyList) { 
            if (cooldownDictionary.ContainsKey(key)) {
                cooldownDictionary[key] = cdTime;
            }
            else {
                cooldownDictionary.Add(key, cdTime);
            }
        }
        yield return null;
    }

    public bool IsInCooldown(string key) {
        if (cooldownDictionary.ContainsKey(key)) {
            // The comparison is strict, so at exactly the expiry time the key is no longer cooling
            // down. Unknown keys return false.
            if (GameManager.Instance.GetServerTime() < cooldownDictionary[key]) {
                return true;
            }
            else {
                return false;
            }
        }
        return false;
    }

    public bool IsUserFriend(string uid) {
        foreach(FriendEntry entry in BuddyEntries) {
            if (entry.uid == uid) {
                return true;
            }
        }
        return false;
    }

    public void AddFriend(string friendUid) {
        string restAddress = Globals.GetRestEndPoint();
        string method = "addFriend";
        
        SortedDictionary<string, string> reqargs = new SortedDictionary<string, string>();
        reqargs.Add("uid", GameManager.Instance.GetUser().uid);
        reqargs.Add("friendUid", friendUid);
        WWWForm form = GameManager.Instance.BuildPostRequest(reqargs);
        StartCoroutine(Util.DoPost(restAddress + method, form, AddFriendCallback, true));
    }

    public void AddFriendCallback(string message, JsonData json) {
        if (message == "success") {
            // Data holds the added player's uid. If the current game has no such player, the list
            // stays unchanged even though the server succeeded.
            Player p = GameManager.Instance.GetGame().GetPlayer(json["Data"].ToString());
            if (p != null) {
                FriendsManager.FriendEntry entry = new FriendsManager.FriendEntry(p.name, p.pic, p.uid);
                BuddyEntries.Add(entry);
            }
        }

    }
}
