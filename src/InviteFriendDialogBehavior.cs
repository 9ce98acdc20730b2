/*
 * Drives an invite popup with two tabs: game friends, built from the friend manager's buddy
 * entries, and all friends, built from the MFS manager's invitable friends minus those in
 * cooldown. Start wires every button to HandleClick, clears selections and fills the game friends
 * tab. Switching tabs rebuilds the matching list under a fresh copy of the scroll view. Chosen
 * game-friend uids gather in finalInviteList and are sent on invite, while chosen tokens for the
 * other tab gather in the friend manager's finalTokenList. The all friends tab shows at most 25
 * rows, and Update shifts that window one row at a time once a scroll counter in
 * InviteFriendsManager passes 4.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

using System.Collections.Generic;
using LitJson;

public class InviteFriendDialogBehavior : MonoBehaviour
{
	#region - VARIABLES
	public UIButton inviteButton;
	public UIButton closeButton;
	
	public UIButton gameFriendsButton;
	public UIButton allFriendsButton;
	public UIButton selectGamefriends;
	public UIButton selectAllFriends;
	
	public UIPanel scrollview;
	/// <summary>
	/// Copy of the scroll view panel that parents the rows of the shown tab; each Populate method
	/// destroys the old copy first.
	/// </summary>
	private GameObject ContentContainer;
	public GameObject inviteFriendsContent;
	public UIWidget allFriendsTab;
	public UIWidget gameFriendsTab;
	public UIButton statement;
	public UILabel errorMsg;
	public UIWidget loader;
	
	
	/// <summary>
	/// Uids picked on the game friends tab, sent together as one array when invite is tapped.
	/// </summary>
	private List<string> finalInviteList = new List<string>();
	/// <summary>
	/// Rows of the all friends tab; ListController removes a row at one end for each row it adds at
	/// the other.
	/// </summary>
	private ArrayList contentListAll = new ArrayList();
	private List<InviteFriendContentController> contentListFriends = new List<InviteFriendContentController>();
	
	public FBMigrationBehavior fbContainer;
	
	/// <summary>
	/// Cap on rows built at once for the all friends tab; friends past it are reached by shifting
	/// the window in ListController.
	/// </summary>
	private const int maxNoOfPrefabs = 25;
	private int prefabCreatedCount = 0;
	
	/// <summary>
	/// Invitable friends not in cooldown, captured in Start; the all friends rows and
	/// ListController index into this array.
	/// </summary>
	private FriendsData[] MfsFriends;
	
	/// <summary>
	/// Offset of the all friends window into MfsFriends, raised by each upward shift and lowered by
	/// each downward one.
	/// </summary>
	private int top = 0;
	
	/// <summary>
	/// Left true by PopulateFriendsData when every buddy entry was filtered out; decides whether
	/// the list or the statement label shows.
	/// </summary>
	private bool noFriends = true;
	#endregion
	
	#region - MONOBEHAVIOUR METHODS
	void Start()
	{
		UIEventListener.Get(inviteButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(closeButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(gameFriendsButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(allFriendsButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(selectGamefriends.gameObject).onClick += HandleClick;
		UIEventListener.Get(selectAllFriends.gameObject).onClick += HandleClick;
		UIEventListener.Get(statement.gameObject).onClick += HandleClick;
		
		ResetData();
		loader.gameObject.SetActive(false);
		InviteFriendsManager.Instance.ResetData();
		// The cooldown value is divided by 60 to give the minutes shown in this message.
		statement.gameObject.GetComponent<UILabel>().text = "All friends have been invited, \n come back after " + FriendsManager.Instance.inviteCooldown()/60 + " mins to invite again.";
		Util.Log( "No Of Friends in MFS List : " + MFSManager.Instance.invitableFriends.Values.Count.ToString());
		
		int arrcount = MFSManager.Instance.GetValidInvitableFriendsCount();
		Util.Log("Invitable Friend Count : " + arrcount);
		
		// With no buddy entries yet, the loader is shown and a server fetch is started as a
		// coroutine.
		if (FriendsManager.Instance.BuddyEntries == null) {
			loader.gameObject.SetActive(true);
			StartCoroutine(FriendsManager.Instance.GetFriendInfoFromServer(FriendsManager.Instance.friendsCallback,"getfriends"));
		}
		
		List<FriendsData> FriendsList = new List<FriendsData>();
		// Friends whose nameEnc is in cooldown are left out, so MfsFriends holds only those who
		// can be invited now.
		foreach (KeyValuePair<string, FriendsData> pair in MFSManager.Instance.invitableFriends) {
			if (!FriendsManager.Instance.IsInCooldown(pair.Value.nameEnc)) {
				FriendsList.Add(pair.Value);
			}
		}
		
		MfsFriends = FriendsList.ToArray();
		InviteFriendsManager.Instance.InvitableFriendsLength = MfsFriends.Length;
		PopulateFriendsData();
	}
	
	/// <summary>
	/// Empties both selection lists: the token list shared through FriendsManager and the local uid
	/// list.
	/// </summary>
	public void ResetData(){
		FriendsManager.Instance.finalTokenList.Clear();
		finalInviteList.Clear();
	}
	
	void Update()
	{
		if (allFriendsTab.gameObject.activeSelf) {
			//Disable scroll view for fb login
			if ((int)LoginManager.Instance.LoginNetwork == (int)LoginManager.NetworkType.NETWORK_FACEBOOK) {
				return;
			}			
			// Bottom is checked first, so when both counters exceed 4 the downward shift wins this
			// frame; each shift that changes rows lowers its counter by one.
			if (InviteFriendsManager.Instance.MovementIndexBottom > 4) {
					ListController(false);
			} else if (InviteFriendsManager.Instance.MovementIndexTop > 4) {
					ListController(true);
			}
		}
	}
	#endregion

	#region - FRIEND RETRIEVAL
	/// <summary>
	/// Shifts the all friends window by one row. With movementTop true it checks whether the last
	/// friend is already the last row; if not, it drops the first row, raises top and appends
	/// friend number row count plus top. Example: 25 rows show friends 0 to 24 with top 0; after
	/// the drop 24 rows remain and top is 1, so friend 25 is added. With false it mirrors this at
	/// the start: top falls back to 0 and friend 0 is inserted at index 0.
	/// </summary>
	private void ListController (bool movementTop)
	{
		int addElememtAtIndexNo = contentListAll.Count - 1;
		int checkInsertElementIndex = MfsFriends.Length - 1;
		int removeElementAtIndexNo = 0;
		int yPos = -40;
		int checkDeleteElement = contentListAll.Count;
		if (!movementTop) {
			addElememtAtIndexNo = 0;
			checkInsertElementIndex = 0;
			removeElementAtIndexNo = contentListAll.Count - 1;
			yPos = 40;
			checkDeleteElement = 0;
		}
			
		InviteFriendContentController temp = (InviteFriendContentController)contentListAll[addElememtAtIndexNo];
		if (MfsFriends[checkInsertElementIndex].token != temp.element) {
			if (movementTop) {
				InviteFriendsManager.Instance.MovementIndexTop --;
				top ++;
			} else {
				InviteFriendsManager.Instance.MovementIndexBottom--;
				top --;
			}
			temp = (InviteFriendContentController)contentListAll[removeElementAtIndexNo];
			temp.DestoryMe();
			contentListAll.RemoveAt(removeElementAtIndexNo);
			// After the removal the end indices move down by one, and checkDeleteElement becomes
			// the new row count going up and stays 0 going down.
			removeElementAtIndexNo = removeElementAtIndexNo > 0 ? removeElementAtIndexNo -1 : 0 ;
			addElememtAtIndexNo = addElememtAtIndexNo > 0 ? addElememtAtIndexNo -1: 0;
			checkDeleteElement = checkDeleteElement > 0 ? contentListAll.Count: 0; 
			InviteFriendContentController tempAdd = (InviteFriendContentController)contentListAll[addElememtAtIndexNo];
			// The new row's position comes from the row at the adding end.
			Vector3 gpos = tempAdd.gameObject.transform.localPosition;
			// Rows alternate between the columns at x -107 and 107, so flipping x gives the other
			// column; y moves 40 only when the new row starts a new line, which is the left column
			// going up and the right column going down.
			gpos.x = gpos.x * -1;
			if (gpos.x < 0 && movementTop) {
					gpos.y += yPos; 
				} else if (gpos.x > 0 && !movementTop) {
					gpos.y += yPos;
				}
			GameObject content = NGUITools.AddChild(ContentContainer,inviteFriendsContent);
			content.transform.localPosition = gpos;
			InviteFriendContentController  contentBehaviour = content.GetComponent<InviteFriendContentController>();
			if (contentBehaviour != null) {
				contentBehaviour.LoadData(MfsFriends[checkDeleteElement + top].name,MfsFriends[checkDeleteElement + top].picUrl,MfsFriends[checkDeleteElement + top].token,false,selectAllFriends);
				if (movementTop) {
					contentListAll.Add(contentBehaviour);
				} else {
					contentListAll.Insert(0, contentBehaviour);
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the all friends tab from MfsFriends, at most 25 rows, two per line: x alternates
	/// between -107 and 107, and y starts at 30 and drops 40 after each pair. Example: rows land at
	/// (-107,30), (107,30), (-107,-10), (107,-10). It also resets both scroll counters and refills
	/// the token list with every invitable friend not in cooldown.
	/// </summary>
	private void PopulateAllData()
	{
		if (ContentContainer != null) {
			Destroy(ContentContainer);
		}
		ContentContainer = NGUITools.AddChild(allFriendsTab.gameObject,scrollview.gameObject);
		ContentContainer.transform.localPosition = new Vector3(0,0,0);
		InviteFriendsManager.Instance.MovementIndexTop = 0;
		InviteFriendsManager.Instance.MovementIndexBottom = 0;
		AddTokenToList("all");
		contentListAll.Clear();
		float xPos = -107;
		float yPos = 30;
		int rows = 1;
		prefabCreatedCount = 0;
		foreach (FriendsData item in MfsFriends)
		{
			if (prefabCreatedCount >= maxNoOfPrefabs) {
				break;
			}
			prefabCreatedCount ++;
			GameObject content = NGUITools.AddChild(ContentContainer,inviteFriendsContent);
			content.transform.localPosition = new Vector3(xPos,yPos, 0);
			rows++;          
			xPos *= -1;
			if (rows % 2 != 0) {
				yPos = yPos - 40;
			}
			InviteFriendContentController  contentBehaviour = content.GetComponent<InviteFriendContentController>();
			if (contentBehaviour != null) {
				contentBehaviour.LoadData(item.name,item.picUrl,item.token,false,selectAllFriends);
				contentListAll.Add(contentBehaviour);
			}
			
		}
		if (prefabCreatedCount == 1) {
				TogglePanelState(allFriendsTab,false);
				ContentContainer.SetActive(true);
		}
	}
	
	/// <summary>
	/// Rebuilds the game friends tab from BuddyEntries in the same two-column layout, with no row
	/// cap. Entries with an empty name, the current user, anyone in cooldown and anyone already a
	/// player in the current game are skipped. Each listed uid goes into finalInviteList, so every
	/// shown friend starts selected.
	/// </summary>
	private void PopulateFriendsData()
	{
		if (ContentContainer != null) {
			Destroy(ContentContainer);
		}
		contentListFriends.Clear();
		ContentContainer = NGUITools.AddChild(gameFriendsTab.gameObject,scrollview.gameObject);
		ContentContainer.transform.localPosition = new Vector3(0,0,0);
		prefabCreatedCount = 0;
		float xPos = -107;
		float yPos = 30;
		int rows = 1;
		noFriends = true;
		foreach (FriendsManager.FriendEntry item in  FriendsManager.Instance.BuddyEntries)
		{
			if (item.name == string.Empty || item.uid == GameManager.Instance.GetUser().uid || FriendsManager.Instance.IsInCooldown(item.uid) || GameManager.Instance.GetGame().GetPlayer(item.uid) != null) continue;
			GameObject content = NGUITools.AddChild(ContentContainer,inviteFriendsContent);
			content.transform.localPosition = new Vector3(xPos,yPos, 0);
			rows++;          
			xPos *= -1;
			if (rows % 2 != 0) {
				yPos = yPos - 40;
			}
			InviteFriendContentController  contentBehaviour = content.GetComponent<InviteFriendContentController>();
			if (contentBehaviour != null) {
				contentBehaviour.LoadData(item.name,item.pic,item.uid,true,selectGamefriends);
				AddUidToList(item.uid);
				contentListFriends.Add(contentBehaviour);
			}
			prefabCreatedCount ++;
			noFriends = false;
			
		}
		if (prefabCreatedCount == 1) {
				TogglePanelState(gameFriendsTab,false);
				ContentContainer.SetActive(true);
		}
		ShowGameFriendsContainer(!noFriends);
	}
	
	/// <summary>
	/// Sets the active state of the UIPanel objects GetComponentsInChildren finds under parent, a
	/// search that by default leaves out inactive objects.
	/// </summary>
	private void TogglePanelState(UIWidget parent, bool state) 
	{
		UIPanel[] panels = parent.gameObject.GetComponentsInChildren<UIPanel>();
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i].gameObject.SetActive(state);
		}
	}
	
	/// <summary>
	/// When hiding the list, buddy entries that exist but were all filtered out leave the cooldown
	/// text from Start with its collider off. With no entries at all, a no-friends message shows,
	/// and tapping it opens the all friends tab through HandleClick.
	/// </summary>
	private void ShowGameFriendsContainer(bool show = true)
	{
		if (show)
		{
			TogglePanelState(gameFriendsTab,true);
			statement.gameObject.SetActive(false);
			inviteButton.gameObject.SetActive(true);
		}
		else
		{
			TogglePanelState(gameFriendsTab,false);
			
			if(FriendsManager.Instance.BuddyEntries.Count > 0)
			{
				statement.gameObject.SetActive(true);
				statement.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			else
			{
				statement.gameObject.SetActive(true);
				var statement_text = ResourceManager.Get(ResourceConstants.NO_FRIENDS_MESSAGE_SKELETON,"interaction_mode");
				statement.gameObject.GetComponent<UILabel>().text = statement_text;
				statement.gameObject.GetComponent<BoxCollider>().enabled = true;
			}
			inviteButton.gameObject.SetActive(false);
		}
    }
	
	/// <summary>
	/// On a Facebook login the all friends tab is replaced by the migration panel and no list is
	/// built; otherwise the list is built and the invite button shown.
	/// </summary>
	private void ShowFBMigrateOption()
	{
		if ((int)LoginManager.Instance.LoginNetwork == (int)LoginManager.NetworkType.NETWORK_FACEBOOK) {
			fbContainer.gameObject.SetActive(true);
			fbContainer.GetComponent<FBMigrationBehavior>().Activate(MigrateFrom.SCREEN_INVITEFRIENDS);	
			allFriendsTab.gameObject.SetActive(false);
			inviteButton.gameObject.SetActive(false);
		} else {
			PopulateAllData();
			inviteButton.gameObject.SetActive(true);
		}
	
	}
	
	/// <summary>
	/// Undoes the Facebook branch of ShowFBMigrateOption when going back to game friends; other
	/// logins need no change.
	/// </summary>
	private void DisableFBMigrateOption()
	{
		if ((int)LoginManager.Instance.LoginNetwork == (int)LoginManager.NetworkType.NETWORK_FACEBOOK) {
			fbContainer.GetComponent<FBMigrationBehavior>().DeActivate();
			allFriendsTab.gameObject.SetActive(true);
			inviteButton.gameObject.SetActive(true);
		}
	} 
	#endregion
	
	#region - HANDLE CLICK
	/// <summary>
	/// Dispatches on the clicked object's name, so the button GameObjects must carry exactly these
	/// names.
	/// </summary>
	public void HandleClick(GameObject go)
	{
		switch (go.name) {
		case "invite_btn":
			// On the game friends tab, the chosen uids are sent, put on cooldown and logged, and
			// an empty choice shows the error label and keeps the popup open. On the other tab the
			// invite is handed to the MFS manager.
			if (gameFriendsTab.gameObject.activeSelf) {
				if (finalInviteList.Count > 0) {
					GameManager.Instance.GetGame().SendInvite(finalInviteList.ToArray());
					StartCoroutine(FriendsManager.Instance.SetCoolDown(finalInviteList,FriendsManager.Instance.inviteCooldown()));
					StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "invite", "sent", "gamefriends", string.Empty, finalInviteList.Count, 0, 0, 0);
					ClosePopup();
				} else {
					errorMsg.gameObject.SetActive(true);
				}
			} else {
				MFSManager.Instance.LoadInvitableFriendsPreselected();
				ClosePopup();
			}
			break;
		case "close_btn":
			StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "invite", "cancel", string.Empty, string.Empty, 0, 0, 0, 0);
			ClosePopup();
			break;
		case "all_friends_btn":
			// Ignored while that tab or the migration panel already shows, so a repeated tap does
			// not rebuild the list.
			if (!allFriendsTab.gameObject.activeSelf && !fbContainer.gameObject.activeSelf) {
				statement.gameObject.SetActive(false);
				Util.ToggleButtons(gameFriendsButton, allFriendsButton);
				Util.ToggleTab(allFriendsTab, gameFriendsTab);
				ShowFBMigrateOption();
			}
			break;
		case "game_friends_btn":
			if (!gameFriendsTab.gameObject.activeSelf) {
				DisableFBMigrateOption();
				Util.ToggleButtons(gameFriendsButton, allFriendsButton);
				Util.ToggleTab(allFriendsTab, gameFriendsTab);
				PopulateFriendsData();
				ShowGameFriendsContainer(!noFriends);
			}
			break;
		case "select_all_button_friends":
			// The select-all box is itself an InviteFriendContentController above the button;
			// after it toggles, rows are selected only if its tick now shows, and nothing is
			// deselected here.
			InviteFriendContentController temp = selectGamefriends.gameObject.GetComponentInParent<InviteFriendContentController>();
			if (temp != null) {
				temp.SelectAllTapped(true);
				if (temp.tickSprite.gameObject.activeSelf == true) {
					foreach (var content in contentListFriends)
					{
						content.SelectThisOption();
					}
				}
			}
			break;
		case "select_all_button_all":
			InviteFriendContentController temp1 = selectAllFriends.gameObject.GetComponentInParent<InviteFriendContentController>();
			if (temp1 != null) {
				temp1.SelectAllTapped(false);
				if (temp1.tickSprite.gameObject.activeSelf == true) {
					foreach (InviteFriendContentController content in contentListAll)
					{
						content.SelectThisOption();
					}
				}
			}
			break;
		case "statement":
			// Tapping the statement acts like the all friends button; its collider is on only
			// while the no-friends message shows.
			HandleClick(allFriendsButton.gameObject);
			break;
		default:
			break;
		}
	}
	#endregion
	#region - UPDATE LIST
	/// <summary>
	/// The value "all" adds every eligible buddy again, using the filter from PopulateFriendsData
	/// and with no duplicate check; any other uid is added only once.
	/// </summary>
	public void AddUidToList(string uid) {
		if (uid == "all") {
			foreach (FriendsManager.FriendEntry item in FriendsManager.Instance.BuddyEntries) {
				if (item.name == string.Empty || item.uid == GameManager.Instance.GetUser().uid || FriendsManager.Instance.IsInCooldown(item.uid) || GameManager.Instance.GetGame().GetPlayer(item.uid) != null) continue;
				finalInviteList.Add(item.uid);
			}
		} else if(!finalInviteList.Contains(uid)) {
			finalInviteList.Add(uid);
		}
	}
	
	/// <summary>
	/// Removing a uid also clears the tick on the game friends select-all box; "all" is ignored.
	/// </summary>
	public void RemoveUidFromList(string uid) {
		
		if (uid != "all") {
			if (finalInviteList.Contains(uid)) {
				InviteFriendContentController temp = selectGamefriends.gameObject.GetComponentInParent<InviteFriendContentController>();
				if (temp != null) {
					temp.DeselectThisOption();
				}
				finalInviteList.Remove(uid);
			}
		}
		
	}
	
	/// <summary>
	/// The token list lives on FriendsManager; "all" replaces it with the token of each invitable
	/// friend not in cooldown, and any other token is added only once.
	/// </summary>
	public void AddTokenToList(string token) {
		if (token == "all") {
			FriendsManager.Instance.finalTokenList.Clear();
			foreach (KeyValuePair<string, FriendsData> friendData in MFSManager.Instance.invitableFriends) {
				if (!FriendsManager.Instance.IsInCooldown(friendData.Value.nameEnc)) {
					FriendsManager.Instance.finalTokenList.Add(friendData.Value.token);
				}
			}
		} else if (!FriendsManager.Instance.finalTokenList.Contains(token)) {
			FriendsManager.Instance.finalTokenList.Add(token);
		}
	}
	
	/// <summary>
	/// Removing a token also clears the tick on the all friends select-all box; "all" is ignored.
	/// </summary>
	public void RemoveTokenFromList(string token) {
		if (token != "all") {
			if (FriendsManager.Instance.finalTokenList.Contains(token)) {
				InviteFriendContentController temp = selectAllFriends.gameObject.GetComponentInParent<InviteFriendContentController>();
				if (temp != null) {
					temp.DeselectThisOption();
				}
				FriendsManager.Instance.finalTokenList.Remove(token);
			} 
		}
	}
	#endregion
	
	#region - POPUP
	/// <summary>
	/// Clears the manager's dialog reference before destroying the popup, so the manager no longer
	/// points at it.
	/// </summary>
	public void ClosePopup()
	{
		InviteFriendsManager.Instance.inviteFriendDialog = null;
		Destroy(this.gameObject);
	}
	#endregion
}
