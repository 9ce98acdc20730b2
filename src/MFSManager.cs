/*
 * Drives FB friend invites and friend lists for the logged-in player, and does nothing when the
 * login network is not FB. Friend data arrives through page-by-page callbacks into
 * invitableFriends, keyed by an encoded name, and into fbTokenToEncMap, which links each friend id
 * to that key. Both invite flows pick a batch of at most Globals.DEFAULT_INVITE_COUNT recipients
 * into fbInviteTempList and fbMaskedTokenList, send one app request, and their callbacks read
 * those same lists, so a new batch must not be picked before the previous request's callback has
 * run. The gifting flow turns a successful request into a chip grant and a marketplace animation,
 * while the preselected flow sends batch after batch from FriendsManager.finalTokenList.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using LitJson;

public class MFSManager : MonoBehaviour
{
		/// <summary>
		/// Chips from the last successful gifting invite, kept so OnInviteChipsGrantedCallback can
		/// report them once the server grant returns.
		/// </summary>
		public double addedChips;
		/// <summary>
		/// When set, invite sends, receives, cancels and level-ups are also logged under the lcb
		/// flow.
		/// </summary>
		public bool lcbMode;
		/// <summary>
		/// Number of recipients in the last successful gifting invite, reported with a level-up
		/// event.
		/// </summary>
		public int recipientCount;
		/// <summary>
		/// Set only when a page of invitable friends carries a paging object with no next link.
		/// </summary>
		public bool fbInviteFriendsListLoadComplete;
		/// <summary>
		/// Keyed by the Base64 of the UTF-32 bytes of a friend's space-free first plus last name,
		/// so two friends with the same name share one entry and the later one wins.
		/// </summary>
		public Dictionary<string, FriendsData> invitableFriends = new Dictionary<string, FriendsData> ();
		/// <summary>
		/// Friend id to name with spaces removed, rebuilt on each successful AllFriendsCallback.
		/// </summary>
		public Dictionary<string, string>  friendsIdsToNames = new Dictionary<string, string>();
		/// <summary>
		/// Reverse of friendsIdsToNames; when two friends share a name the later id wins.
		/// </summary>
		public Dictionary<string, string> friendsNamesToIds = new Dictionary<string,string>();

		/// <summary>
		/// Recipient ids of the batch in flight; the callbacks use its count for chip amounts.
		/// </summary>
		private List<string> fbInviteTempList = new List<string> ();
		/// <summary>
		/// Encoded-name keys of the batch in flight, handed to FriendsManager to start the cooldown
		/// after a successful send.
		/// </summary>
		private List<string> fbMaskedTokenList = new List<string>();
		/// <summary>
		/// Friend id to invitableFriends key, letting token-based batches find the keys the
		/// cooldown needs; entries are only added or overwritten, never removed.
		/// </summary>
		private Dictionary<string, string> fbTokenToEncMap = new Dictionary<string, string>();

		private static MFSManager instance = null;
		/// <summary>
		/// Keeps the component alive across scene loads so its maps and batch lists survive.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(this);
		}

		/// <summary>
		/// Finds the first scene instance lazily and caches it; when none exists it logs a warning
		/// and returns null.
		/// </summary>
		public static MFSManager Instance
		{
			get
			{


				if (instance == null)
				{
					MFSManager manager = (MFSManager)FindObjectOfType(typeof(MFSManager));
					if (manager != null)
					{
						instance = manager;
					}
					else
					{
						Util.LogWarning("MFSManager is not attached to a gameobject");
					}
				}

				return instance;
			}
		}

		public void ShowInviteNonAppUsers ()
		{
			LoginType loginNetwork = LoginManager.Instance.LoginNetwork;
			if (loginNetwork != LoginType.FB)
				return;

			FBWrapper.Instance.ShowInviteNonAppUsers (appInviteCallback);
		}

		/// <summary>
		/// Only logs the outcome; a null result is ignored, and a cancelled key takes precedence
		/// over a request key.
		/// </summary>
		private void appInviteCallback (IResult result)
		{	
			Util.Log ("appRequestCallback");
			if (result != null) {
				Dictionary<string, object> dict2 = Json.Deserialize (result.RawResult) as Dictionary<string, object>;
				object cancel = 0;
				if (dict2.TryGetValue ("cancelled", out cancel)) {
					Util.Log ("Request cancelled");
				} else if (dict2.TryGetValue ("request", out cancel)) {
					Util.Log ("Request sent");
				}
			}
		}

		/// <summary>
		/// Sends the next batch of preselected tokens from FriendsManager.finalTokenList without a
		/// chip reward. Each batch is removed from that list up front, and
		/// FbInvitableFriendsNoCashCallback calls this method again after a successful send, so the
		/// list is drained batch by batch until it is empty or a request fails.
		/// </summary>
		public void LoadInvitableFriendsPreselected ()
		{
			int i = 0;
			fbInviteTempList.Clear ();
			fbMaskedTokenList.Clear();

			foreach (string friend in FriendsManager.Instance.finalTokenList) {
				// Stops once i reaches the first nonzero multiple of DEFAULT_INVITE_COUNT, so a
				// batch holds at most that many; with 5, entries 0 to 4 are taken and the loop
				// breaks at i = 5.
				if (i % Globals.DEFAULT_INVITE_COUNT == 0 && i != 0) {
					break;
				}
				fbInviteTempList.Add (friend);
				// Tokens never seen in an invitable-friends page get no masked entry, so they are
				// sent but no cooldown is set for them.
				if(fbTokenToEncMap.ContainsKey(friend)) {
					fbMaskedTokenList.Add(fbTokenToEncMap[friend]);
				}
				i += 1;
			}


			// Removal runs after the loop because the list cannot change while it is being
			// enumerated.
			foreach (string token in fbInviteTempList) {
				FriendsManager.Instance.finalTokenList.Remove (token);
			}
		
			// An empty finalTokenList ends the chain without any request.
			if (fbInviteTempList.Count > 0) {

				string message = Util.UppercaseFirst (GameManager.Instance.GetUser ().name) + (PrivateGameManager.Instance.PrivateGame ? " has invited you to a Private Table in Real Teen Patti" : " has invited you to a table in Real Teen Patti");
				string title = "Invite Your Friends To Your Private Table";
				DoFbAppRequest(message, fbInviteTempList, title, FbInvitableFriendsNoCashCallback);
				StartCoroutine(StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "invite", "sent", "fbfriends", string.Empty, fbInviteTempList.Count, 0, 0, 0));

			}
		}

		/// <summary>
		/// Sends a rewarded invite to up to DEFAULT_INVITE_COUNT invitable friends who are not in
		/// cooldown, with the reward shown in the request title.
		/// </summary>
		public void ShowInvitableFriendsPreselected ()
		{
		
			 
			int i = 0;
			LevelData lvlData = GameManager.Instance.GetLevelData (GameManager.Instance.GetUser ().level);
			double tmpInviteChips = lvlData.maxDailyInviteChips;
			string title = string.Empty;
			string message = GameManager.Instance.GetUser ().name + " has gifted you Rs 10000 in Real Teen Patti";
			fbInviteTempList.Clear ();
			fbMaskedTokenList.Clear();
			foreach (KeyValuePair<string, FriendsData> friend in invitableFriends) {	
				// i counts only friends actually picked, so friends in cooldown are skipped
				// without using up batch slots.
				if (i % Globals.DEFAULT_INVITE_COUNT == 0 && i != 0) {
					break;
				}
				if (!FriendsManager.Instance.IsInCooldown(friend.Value.nameEnc)) {
					fbInviteTempList.Add (friend.Value.token);
					fbMaskedTokenList.Add(friend.Key);
					i += 1;
				}
			}

			if (fbInviteTempList.Count > 0) {
				
				// Reward is the batch's share of the level's daily invite chips over all invitable
				// friends, cooldown ones included, truncated to a whole number: 5 picked out of 50
				// with 100000 daily gives 10000.
				long chips = (long)(fbInviteTempList.Count * tmpInviteChips / (double)invitableFriends.Count);
				title = "Get " + chips + " Chips!";
				DoFbAppRequest(message, fbInviteTempList, title, FbInvitableFriendsCallback);
				if (lcbMode) {
					StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "lcb", "send", string.Empty, string.Empty, (long)fbInviteTempList.Count, 0, (double)chips, 0));
				} 
				
				StatsManager.Instance.LogCountStats ("flow", GameManager.Instance.GetLoadedLevelName (), "marketplace", "free chips", "fb_invite", "send", (long)fbInviteTempList.Count, 0, (double)chips, 0);
			
			} else {
				// With nobody to invite, only the marketplace dimming is removed and no request is
				// sent.
				GameObject exitDlgObject = GameObject.Find ("market_place_ui(Clone)");
				if (exitDlgObject != null) {
					MarketPlaceController exitController = exitDlgObject.GetComponent<MarketPlaceController> ();
					exitController.HideBlackBg ();
				}
			}

		
		}

		/// <summary>
		/// Passes null for filters, excluded ids and maximum recipients, and a fixed data string.
		/// </summary>
		public void DoFbAppRequest(string message, List<string> inviteList, string title, FacebookDelegate<IAppRequestResult> callback) {
			FB.AppRequest(message, inviteList.ToArray(), null, null, null, "data", title, callback);
		}

		#region facebook invite and migrate call back

		/// <summary>
		/// Any error, an error or cancelled key, or a missing to list clears the whole remaining
		/// token list, ending the batch chain; a success with recipients starts the cooldown and
		/// sends the next batch.
		/// </summary>
		public void FbInvitableFriendsNoCashCallback (IResult response)
		{
		
			Dictionary<string, object> dict2 = Json.Deserialize (response.RawResult) as Dictionary<string, object>;


			if (string.IsNullOrEmpty (response.Error) && !dict2.ContainsKey("error") && !dict2.ContainsKey("cancelled") && dict2.ContainsKey("to")) {

				List<object> toResponse = (List<object>)dict2["to"];
				if (toResponse.Count > 0) {
					Util.Log ("in toResponse..the count is " + toResponse.Count);
					FriendsManager.Instance.SetCoolDownForFbInvite (fbMaskedTokenList);
					// The next batch clears fbInviteTempList and fbMaskedTokenList, so the
					// cooldown must be set before this call.
					LoadInvitableFriendsPreselected ();
					StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "invite", "received", "fbfriends", string.Empty, toResponse.Count, 0, 0, 0));


				}
			} else {
				FriendsManager.Instance.finalTokenList.Clear ();
				Util.LogWarning ("Invite call back returned error.");
			}
		}

		/// <summary>
		/// The marketplace dimming is always hidden first; on success the chips are granted and
		/// animated, otherwise a cancel is logged when present and the marketplace popup is closed.
		/// </summary>
		private void FbInvitableFriendsCallback (IResult response)
		{

			GameObject exitDlgObject = GameObject.Find ("market_place_ui(Clone)");
			if (exitDlgObject != null) {
				MarketPlaceController exitController = exitDlgObject.GetComponent<MarketPlaceController> ();
				exitController.HideBlackBg ();
			}

			Dictionary<string, object> dict2 = Json.Deserialize (response.RawResult) as Dictionary<string, object>;


			if (string.IsNullOrEmpty (response.Error) && !dict2.ContainsKey("error") && !dict2.ContainsKey("cancelled") && dict2.ContainsKey("to")) {

				List<object> toResponse = (List<object>)dict2["to"];
				if (toResponse.Count > 0) {
					Util.Log ("in toResponse..the count is " + toResponse.Count);
					FriendsManager.Instance.SetCoolDownForFbInvite (fbMaskedTokenList);
					LevelData lvlData = GameManager.Instance.GetLevelData (GameManager.Instance.GetUser ().level);
					double tmpInviteChips = lvlData.maxDailyInviteChips;
					double tmpChipsGranted = 0;
					// Same formula as the title in ShowInvitableFriendsPreselected but kept as a
					// double, and based on the picked count, not on how many recipients the
					// response lists.
					tmpChipsGranted = (double)((double)fbInviteTempList.Count * tmpInviteChips) / invitableFriends.Count;
					
					if (lcbMode) {
						GoogleAnalytics.Instance.LogMetric ("cm" + 14, toResponse.Count);
						// Instant games log without the variation game type; other game types
						// include it.
						if (GameManager.Instance.GType == "instant" || GameManager.Instance.GType == "instant") {
							StatsManager.Instance.LogEconomyStats (tmpChipsGranted, "chips", "lcb", GameManager.Instance.GetLoadedLevelName (), string.Empty, string.Empty, string.Empty, fbInviteTempList.Count);
						} else {
							StatsManager.Instance.LogEconomyStats (tmpChipsGranted, "chips", "lcb", GameManager.Instance.GetLoadedLevelName (), GameManager.Instance.GetVariationGameType (), string.Empty, string.Empty, fbInviteTempList.Count);
						}
						StartCoroutine (StatsManager.Instance.LogCountSample ("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "lcb", "receive", string.Empty, string.Empty, (long)toResponse.Count, 0, tmpChipsGranted, 0));
					} else {
						if (GameManager.Instance.GType == "instant" || GameManager.Instance.GType == "instant") {
							StatsManager.Instance.LogEconomyStats (tmpChipsGranted, "chips", "fb_invite", GameManager.Instance.GetLoadedLevelName (), string.Empty, string.Empty, string.Empty, fbInviteTempList.Count);
						} else {
							StatsManager.Instance.LogEconomyStats (tmpChipsGranted, "chips", "fb_invite", GameManager.Instance.GetLoadedLevelName (), GameManager.Instance.GetVariationGameType (), string.Empty, string.Empty, fbInviteTempList.Count);
						}
						StatsManager.Instance.LogCountStats ("flow", GameManager.Instance.GetLoadedLevelName (), "marketplace", "free chips", "fb_invite", "receive", (long)toResponse.Count, 0, tmpChipsGranted, 0);
					}
					// Kept for the level-up event logged in OnInviteChipsGrantedCallback.
					recipientCount = toResponse.Count;
					GameManager.Instance.GrantChipsToUser (tmpChipsGranted, OnInviteChipsGrantedCallback);
					// do chips animation
					addedChips = tmpChipsGranted;
					if (exitDlgObject != null) {
						MarketPlaceController exitController = exitDlgObject.GetComponent<MarketPlaceController> ();
						exitController.DoChipsAddedSequence (tmpChipsGranted);
					}

				}
			} else {
				if (dict2 != null && dict2.ContainsKey ("cancelled")) {
					if (lcbMode) {
						StatsManager.Instance.LogCountStats ("flow", GameManager.Instance.GetLoadedLevelName (), "lcb", "cancel", string.Empty, string.Empty, 0, 0, 0, 0);
					}
					StatsManager.Instance.LogCountStats ("flow", GameManager.Instance.GetLoadedLevelName (), "marketplace", "free chips", "fb_invite", "cancel", 0, 0, 0, 0);
				}

				if (exitDlgObject != null) {
					MarketPlaceController exitController = exitDlgObject.GetComponent<MarketPlaceController> ();
					exitController.ClosePopup ();
				}
			}
		}

		/// <summary>
		/// On a success message updates the local user from the server's Data node and records the
		/// granted amount; current chips and level are logged whatever the message.
		/// </summary>
		private void OnInviteChipsGrantedCallback (string msg, JsonData jData)
		{
			Util.Log ("in OnInviteChipsGrantedCallback..." + msg);


			if (msg == "success") {
				GameManager.Instance.GetUser ().updateUserData (jData ["Data"]);

				GoogleAnalytics.Instance.LogMetric ("cm" + 2,(int)addedChips);
			}

			StatsManager.Instance.LogCountStats ("game_stats", "chips", string.Empty, string.Empty, string.Empty, string.Empty, GameManager.Instance.GetUser ().ChipsCur, 0, 0, 0);
			StatsManager.Instance.LogCountStats ("game_stats", "level", string.Empty, string.Empty, string.Empty, string.Empty, (long)GameManager.Instance.GetUser ().level, 0, 0, 0);
			// The level-up event is logged only for lcb invites.
			if (GameManager.Instance.PlayerLevelledUp && lcbMode) {
				StatsManager.Instance.LogCountStats ("event", "level up", GameManager.Instance.GetLoadedLevelName (), "lcb", recipientCount.ToString (), string.Empty, (long)GameManager.Instance.GetUser ().level, 0, 0, 0);
			}
		}
		#endregion

		#region friends and paging
		/// <summary>
		/// On non-FB logins marks init action 1 finished at once so startup does not wait for a
		/// friends load; otherwise the map is emptied before the paged reload starts.
		/// </summary>
		public void GetInvitableFriends()
		{
			LoginType loginNetwork = LoginManager.Instance.LoginNetwork ;

			if(loginNetwork != LoginType.FB) {
				GameManager.Instance.initActions[1] = InitActionState.FIN;
				return;
			}

			invitableFriends.Clear ();
			FBWrapper.Instance.GetInvitableFriends (InvitableFriendsCallback);
		}
		private void InvitableFriendsCallback (IResult response)
		{	Util.Log("In Invitable Friends callback..." + response.Error +" - "+ response.ToString());
			// Marked finished before the error check, so a failed request still releases the init
			// step; later pages keep loading in the background.
			GameManager.Instance.initActions[1] = InitActionState.FIN;
			// unblock facebook getting invitable friends
			if (string.IsNullOrEmpty (response.Error)) {
				
				Util.Log ("calling InviteFriendsPagingCallback...");
				StartCoroutine (InviteFriendsPagingCallback (response.RawResult));
			}
		}

		/// <summary>
		/// Parses one page into invitableFriends and fbTokenToEncMap, then downloads the next page
		/// URL and starts a fresh coroutine for it, so pages load as a chain of coroutines. A
		/// failed download stops the chain without setting fbInviteFriendsListLoadComplete.
		/// </summary>
		private IEnumerator InviteFriendsPagingCallback (string response)
		{
			Dictionary<string,object> dict2 = Json.Deserialize(response) as Dictionary<string,object>;



			if(dict2!=null) {

				List<object> friends = (List<object>)dict2["data"];
			
				for(int i = 0;i<friends.Count;i++) {
					
					Dictionary<string,string> friendDict =  FBWrapper.Instance.DeserializeJSONProfile(Json.Serialize(friends[i]));
				
					
					string tempId = friendDict["id"];
					string tempName = friendDict["first_name"]+friendDict["last_name"];
					tempName = tempName.Replace(" ", string.Empty);
					// For example, first name "A B" and last name "C" give "ABC", whose UTF-32
					// bytes in Base64 become the key; FriendsManager cooldowns are checked against
					// this same key.
					string tempName64Enc = Convert.ToBase64String(System.Text.Encoding.UTF32.GetBytes(tempName)); 
					FriendsData friendsData = new FriendsData ();
					friendsData.name = tempName;
					friendsData.nameEnc = tempName64Enc;
						friendsData.token = tempId;
						friendsData.picUrl = friendDict ["picture"];
					
						Util.Log ("Adding tempid to InviteFriendsPagingCallback - " + tempName64Enc + " --- " + tempName);
						if (invitableFriends.ContainsKey (tempName64Enc))
							invitableFriends [tempName64Enc] = friendsData;
						else
							invitableFriends.Add (tempName64Enc, friendsData);

						// Each id maps to the key of its latest entry, which
						// LoadInvitableFriendsPreselected uses to find cooldown keys.
						if(fbTokenToEncMap.ContainsKey(tempId))
							fbTokenToEncMap[tempId] = tempName64Enc;
						else
							fbTokenToEncMap.Add(tempId, tempName64Enc);

				}
				
				if(dict2.ContainsKey("paging")) {
					Dictionary<string,object> pagingData = (Dictionary<string,object>)dict2["paging"];
					if(pagingData.ContainsKey("next")) {
						string url = (string)pagingData["next"];
						WWW www = new WWW(url);
						// Polls the download every half second so the frame is not blocked.
						while(!www.isDone) {
							yield return new WaitForSeconds(0.5f);
						}
						
						if(string.IsNullOrEmpty(www.error)) {
							Util.Log("paging data - "+www.text);
							StartCoroutine (InviteFriendsPagingCallback(www.text));
						}
						else
							Util.Log("paging data error - "+www.error);
						
					} else {
						Util.Log("no next data - ");
						fbInviteFriendsListLoadComplete = true;
					}
				}
			} else {
				Util.Log("no paging data ");

			}
				Util.Log ("Final invitable count -- " + invitableFriends.Count);
		}

		public void GetAllFriends()
		{
			LoginType loginNetwork = LoginManager.Instance.LoginNetwork ;
			
			if(loginNetwork != LoginType.FB)
				return;
			
			FBWrapper.Instance.GetAllFriends (AllFriendsCallback);
		}
		
		/// <summary>
		/// Rebuilds both name maps from one response; ids must be unique, since Add rejects a
		/// repeated key.
		/// </summary>
		private void AllFriendsCallback (IResult response)
		{
			if (string.IsNullOrEmpty (response.Error)) {
				friendsIdsToNames.Clear ();
				friendsNamesToIds.Clear ();
				Dictionary<string, object> dict2 = Json.Deserialize (response.RawResult) as Dictionary<string, object>;
				List<object> friends = (List<object>)dict2 ["data"];
				for (int i = 0; i < friends.Count; i++) {
					Dictionary<string, object> friend = (Dictionary<string, object>)friends [i];
					string id = (string)friend ["id"];
					string friendName = ((string)friend ["name"]).Replace (" ", string.Empty); 
					friendsIdsToNames.Add (id, friendName);
					friendsNamesToIds [friendName] = id;
				}
			}
		}

		/// <summary>
		/// Uses the same cooldown filter as ShowInvitableFriendsPreselected, so a nonzero result
		/// means that method will find someone to invite.
		/// </summary>
		public int GetValidInvitableFriendsCount()
		{
			int retVal = 0;
			foreach (KeyValuePair<string, FriendsData> friend in invitableFriends) {	
				if (!FriendsManager.Instance.IsInCooldown (friend.Value.nameEnc)) {
					retVal += 1;
				}
			}
			return retVal;
		}

		#endregion

}
