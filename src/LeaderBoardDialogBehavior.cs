using System;
using System.Linq;
using UnityEngine;

/*LeaderboardDialogBehavior manages the leaderboard dialog with three tabs for regianal, buddies and chip leaderboards.
 Functionalities include
 a. Populating the buddies, regional and chip data received from leaderboardmanager class to there respective tabs
 b. On every tab selection enabling/disabling the relevant read/write area.
 c. Initiating the leaderboard process read/write data area. 
 */
public class LeaderBoardDialogBehavior : MonoBehaviour
{
    #region objects
    public UILabel regionalButtonLabel;		
	public UILabel scoreLabelBuddies;	
	public UILabel scoreLabelRegional;	
	public UILabel remainingTimeLabel;	
	
	public UILabel fbPanelText;		
	public UILabel firstPrize;			
	public UILabel secondPrize;			
	public UILabel thirdPrize;			
    
    public UILabel titleRank;			
	public UILabel titleGamesWon;		
	public UILabel titleRankChip;		

	public UIButton buddiesButton;		
	public UIButton regionalButton;		
	public UIButton chipsButton;		
	public UIButton close;				
	public UIButton fbLoginButton;		

	public UIWidget regionalTab;		
	public UIWidget buddiesTab;			
	public UIWidget chipsTab;			

	public UIWidget regionalRanksSubTab;		
	public UIWidget claimOtherSubTab;			
	public UIWidget winnerSubTab;				
	
	public UIWidget remainingTimeWidget;		
	public UIWidget immovableTitleFields;		
	public UIWidget movableTitleFields;			

	public UIPanel loader;						
	public UIPanel immovableTitlePanel;			
	public UIPanel fbLoginPanel;				
	public UIPanel ftuePanel;					

	public GameObject leaderboardContent;		
	public GameObject leaderboardContentMe;		

	public GameObject buddiesScrollView;		
	public GameObject regionalScrollView;		
	public GameObject chipsScrollView;			

	public GameObject buddiesContentContainer;	
	public GameObject regionalContentContainer;	
	public GameObject chipsContentContainer;	

	private bool leaderboardOver;
	private Quaternion leftButtonAngle;			
	private Quaternion rightButtonAngle;		
	#endregion

    #region variables
    /* Checks if the user in leaderboard moved up or down.*/
    private bool storeRank;
	private bool resetGameRank;
	private GameObject playerMeData = null;		
	private GameObject tempContentContainer;				
	private ulong userGlobalRank;			
	private LeaderboardManager.LeaderboardEntry buddyMe;	
	private LeaderboardManager.LeaderboardEntry globalMe;	
    #endregion

    /*This function registers the click events on buttons of tabs, close and login event*/
    // Use this for initialization
    void Start()
	{
		// Every clickable control routes to the one HandleClick, which dispatches on the
		// GameObject name, so the scene objects must keep the names used in its switch.
		UIEventListener.Get(buddiesButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(regionalButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(chipsButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(close.gameObject).onClick += HandleClick;
		UIEventListener.Get(fbLoginButton.gameObject).onClick += HandleClick;
		
        // The scene's starting rotations of the outer tab buttons are captured once here, so
        // ToggleThreeButtons can return a button to its resting angle after it was flipped as the
        // active tab.
        leftButtonAngle = buddiesButton.gameObject.transform.rotation;
		rightButtonAngle = chipsButton.gameObject.transform.rotation;
		
        regionalButtonLabel.text = "Global";
		scoreLabelBuddies.text = "GAMES WON";
		scoreLabelRegional.text = "GAMES WON";

        // Prizes are loaded before CheckMode so that the prize labels are already filled when
        // either the claim view or the regional list appears.
        LoadAllPrizes();
		CheckMode();
	}

    /*This function gets all prizes applicable and sent to list prize function for populating values. */
    private void LoadAllPrizes()
	{	
		// Any prize array that does not hold exactly three entries leaves all three labels as set
		// in the scene.
		if(LeaderboardManager.Instance.Prizes.Length == 3)
		{
			LoadPrize(LeaderboardManager.Instance.Prizes[0], firstPrize);
			LoadPrize(LeaderboardManager.Instance.Prizes[1], secondPrize);
			LoadPrize(LeaderboardManager.Instance.Prizes[2], thirdPrize);
		}
	}
    
    /*This function loads individual prize information onto the label containing cash data by amount and level */
    private void LoadPrize(LeaderboardManager.LeaderboardPrizeInfo lPrize, UILabel label)
	{
        if(lPrize.isCash)
		{
			// Cash prizes show the prize value itself, while other prizes are scaled by the
			// player's level below.
			label.text = Util.GetAbbreviatedValueForAmount((long)lPrize.prize, 5, true, true);
		}
		else
		{
			LevelData lData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
			// A chip prize is a multiplier on the current level's maximum daily bonus, so the same
			// prize shows more chips at higher levels; a bonus of 2000 and a prize of 2.5 give
			// 5000 chips, and the cast to long drops any fraction.
			long totalChipAmount = (long)(lData.maxDailyBonus * lPrize.prize);
			label.text = Util.GetAbbreviatedValueForAmount(totalChipAmount, 5, true, true) + " Chips";
		}
	}

	/*Checks from where this function is called, if its not from claim mode then, start the leaderboard again from 1st regional position
    else it looks for the claim process*/
    public void CheckMode()
	{
	
        if(LeaderboardManager.Instance.LBMode == LeaderboardMode.CLAIM)
		{
			LoadClaimData();
		}
        else if(!Util.GetPreferenceAsBool("leaderboardFTUESeen", false))
		{
			PopulateRegional(false);
		}
		else
		{
			PopulateRegional();
		}

	}

   #region claim handling Process
    /*This function brings up claim features for the leaderboard.
    If the user is the winner then brings up the winner tab else shows the runner up tab
    definition of winner: user with most points in the leaderboard list */
    private void LoadClaimData()
	{
		regionalRanksSubTab.gameObject.SetActive(false);
		remainingTimeWidget.gameObject.SetActive(false);

		// The claim view is chosen only by global rank: rank 1 gets the winner panel and every
		// other rank, including zero, gets the runner-up panel.
		userGlobalRank = LeaderboardManager.Instance.userClaimInfo.globalRank;
		
        // check if its winner
		if(userGlobalRank == 1)
		{
			winnerSubTab.gameObject.SetActive(true);
			LeaderboardWinnerTabController lwController = winnerSubTab.gameObject.GetComponent<LeaderboardWinnerTabController>();
			if(lwController != null)
			{
				lwController.LoadWinnerInfo();
			}
		}
        // in case of not the winner then populate own data and leaderboard info
		else
		{
			claimOtherSubTab.gameObject.SetActive(true);
			LeaderboardClaimOtherController lcoController = claimOtherSubTab.gameObject.GetComponent<LeaderboardClaimOtherController>();
			if(lcoController != null)
			{
				lcoController.LoadClaimOtherInfo();
			}
		}
	}

    #endregion

    /*This function repopulate data for all the tabs. claims by checking active tabs that which one is active and calls only that respective 
     popluate functions */
    public void RepopulateData()
	{
        // Set before repopulating so ClosePopup saves the ranks shown now; PopulateData clears it
        // again when the manager still holds a pending game rank.
        storeRank = true;
		
        //Repopulate the prizes
        LoadAllPrizes();
		
        // Only the open tab is rebuilt.
        if(regionalTab.gameObject.activeSelf)
		{
			// Checking for the user state and resetting the mode accordingly - for claim mode it does not
			// need to repopluate as the display is static at that time.
			
            if(LeaderboardManager.Instance.LBMode != LeaderboardMode.CLAIM)
			{
				PopulateRegional();
			}
			else
			{
				LoadClaimData();
			}
		}
		else if(chipsTab.gameObject.activeSelf)
		{
			PopulateChips();
		}
		else
		{
			PopulateBuddies();
		}   
   }

    /*populate data in for particular tab. */
    private void PopulateData(GameObject contentContainer, LeaderboardManager.LeaderboardEntry[] rankList, bool doScroll = true)
	{
        
        // Row layout starts at y 5 and moves down 50 per row, with the player's own row taking 10
        // more, so a list of rank 1, the player, then rank 3 sits at 5, -45 and -105.
        float initialPos = 5.0f;

		//Change initialPos for buddies being 2nd tab in this dialog
		if(contentContainer.name == (buddiesContentContainer.name+"(Clone)"))
			initialPos = 65.0f;

        float value;
        foreach (LeaderboardManager.LeaderboardEntry entry in rankList)
        {
            value = 0;
            // Rows with an empty name are skipped, and the skipped rows take no vertical space.
            if (entry.name == string.Empty)
                continue;
            
            GameObject go;
			
            if (entry.uid == GameManager.Instance.GetUser().uid)
            {
                go = NGUITools.AddChild(contentContainer, leaderboardContentMe);
                
                value = 10;

				// The player's own row shows the name and picture held for the local user, not the
				// ones sent in the entry.
				entry.n = Util.UppercaseFirst(GameManager.Instance.GetUser().name);
				entry.p = GameManager.Instance.GetUser().pic;
            }
            else
            {
                go = NGUITools.AddChild(contentContainer, leaderboardContent);
                
            }

            go.transform.localPosition = new Vector3(0, initialPos, 0);

            initialPos = initialPos - 50f - value;

		  LeaderboardContentController ltController = go.gameObject.GetComponent<LeaderboardContentController>();
            if (ltController != null)
            {
                ltController.LoadContent(entry.name, entry.score, entry.rank, entry.pic, contentContainer.name);

                if (entry.uid == GameManager.Instance.GetUser().uid)
                {
                    playerMeData = go;
                    UICenterOnChild centerOnController = go.GetComponent<UICenterOnChild>();
                    
                	
					if (centerOnController != null && doScroll)
                    {
						// if not the first entry and not the claim mode then scroll otherwise scrolling should not be done 
                        if(contentContainer.name == (buddiesContentContainer.name + "(Clone)") && entry.rank > 4)
                        {
                            centerOnController.enabled = true;
                        }
                        else if (contentContainer.name == (regionalContentContainer.name+"(Clone)") && entry.rank > 1)
							{
								centerOnController.enabled = true;
							}
                    }
					
                    ulong oldRank;
                    // A nonzero game rank from the manager takes priority over the saved rank, and
                    // it also disables saving ranks on close and asks for a reset instead.
                    if(LeaderboardManager.Instance.GetGameRank() != 0)
                    {
                        oldRank = LeaderboardManager.Instance.GetGameRank();
                        resetGameRank = true;
                        storeRank = false;
                    }
                    else
                    {
                        oldRank = Util.GetPreferenceAsLong(LeaderboardManager.Instance.GetCurrentLeaderboardName(contentContainer.name));
                    }

                    
                    // Once a game rank is in use, the buddies row shows no movement, since
                    // EnableRankProgress returns at once on a current rank of zero.
                    if(resetGameRank && contentContainer.name == (buddiesContentContainer.name+"(Clone)"))
                    {
                        ltController.EnableRankProgress(0,0);
                    }
                    else
                    {
                        ltController.EnableRankProgress(entry.rank, oldRank);
                    }
					
					if(contentContainer.name == (buddiesContentContainer.name+"(Clone)"))
					{
						buddyMe = entry;
					}
					else if(contentContainer.name == (regionalContentContainer.name+"(Clone)"))
					{
						globalMe = entry;
					}
                }
            }
        }

        /*
         if call is from leaderboard FTUE then show new contents else only dismiss the FTUE. 
        */
        if(!doScroll)
        {
            if(!Util.GetPreferenceAsBool("leaderboardFTUESeen", false))
            {
                LeaderboardFTUEController ftueController = ftuePanel.GetComponent<LeaderboardFTUEController>();
                if(ftueController != null)
                {
                    ftueController.DoFTUE();
                }
                
                Util.SetPreferenceAsBool("leaderboardFTUESeen", true);
            
            }

        }

        /*
        This block of code prevents the repositioning of the leaderboard block to the center of the tabs in case of regional leaderboard
        when ranks are fetched in succession and user is present in the leaderboard.
        */
        if(playerMeData != null)
        {
            UICenterOnChild centerOnController = playerMeData.GetComponent<UICenterOnChild>();
        
            if (centerOnController != null)
            {
                centerOnController.enabled = false;
                
            }
        }
    }
   
    /*this function enables the login tab if user is not logged in fb. This is done generally in case of buddies leaderboard 
     Though this situation rarely occurs that we have an un-logged in user */
    private void SetAnon()
	{
		if(regionalTab.gameObject.activeSelf)
		{
			fbPanelText.text = "Login to claim your prize.";
		}
		else if(buddiesTab.gameObject.activeSelf)
		{
			fbPanelText.text = "Login to see buddy standings.";
		}
       
	}

    /*populate data for buddies tab. the populate function is called with parameters for the particular tab*/
    private void PopulateBuddies()
    {
		// Each tab shares tempContentContainer, so switching tabs destroys the previous list
		// before another is built.
		if(tempContentContainer != null)
        {
        	Destroy(tempContentContainer);
        }
        
        
        // Anonymous users get the login panel instead of a buddies list, and the old container is
        // destroyed either way.
        if(LoginManager.Instance.LoginNetwork == LoginType.ANON)
        {
			fbLoginPanel.gameObject.SetActive(true);
			SetAnon();
        }
        else
        {
			
			tempContentContainer = NGUITools.AddChild(buddiesScrollView, buddiesContentContainer);
			

			// The clone takes the prefab's own local position, so the list lines up with the
			// layout set in the scene.
			tempContentContainer.transform.localPosition = buddiesContentContainer.transform.localPosition;
			PopulateData(tempContentContainer, LeaderboardManager.Instance.BuddyEntries);
			
			immovableTitlePanel.gameObject.SetActive(true);
			titleRank.gameObject.SetActive(true);
			titleGamesWon.gameObject.SetActive(true);
			titleRankChip.gameObject.SetActive(false);
            
        }
    }

    /*populate data for regional tab. the populate function is called with parameters for the particular tab */
    private void PopulateRegional(bool doScroll = true)
	{
		if(tempContentContainer != null)
		{
			Destroy(tempContentContainer);
		}

		tempContentContainer = NGUITools.AddChild(regionalScrollView, regionalContentContainer);
		tempContentContainer.transform.localPosition = regionalContentContainer.transform.localPosition;
		PopulateData(tempContentContainer, LeaderboardManager.Instance.GlobalEntries, doScroll);
		
		
		// The regional tab hides the fixed header so CheckTitleFields can choose between it and
		// the scrolling one.
		immovableTitlePanel.gameObject.SetActive(false);
		titleRank.gameObject.SetActive(true);
		titleGamesWon.gameObject.SetActive(true);
		titleRankChip.gameObject.SetActive(false);
		
	}

    /*populate data for chips tab. the populate function is called with parameters for the particular tab*/
    private void PopulateChips()
	{

		if(tempContentContainer != null)
		{
			Destroy(tempContentContainer);
		}
	
		tempContentContainer = NGUITools.AddChild(chipsScrollView, chipsContentContainer);
		tempContentContainer.transform.localPosition = chipsContentContainer.transform.localPosition;
		PopulateData(tempContentContainer, LeaderboardManager.Instance.ChipEntries);
		
		
		immovableTitlePanel.gameObject.SetActive(true);
		titleRank.gameObject.SetActive(false);
		titleGamesWon.gameObject.SetActive(false);
		titleRankChip.gameObject.SetActive(true);
	}

    /*The button controller for close and three tabs. If there is change in tab data is re-populated 
     If clicked is on close button the leaderboard is closed with a slide transition */
	public void HandleClick(GameObject go)
	{ 
		switch (go.name)
		{
			case "buddies_button":
				if(!buddiesTab.gameObject.activeSelf)
				{
					remainingTimeWidget.gameObject.SetActive(false);
					Util.ToggleTab(regionalTab,chipsTab,buddiesTab);
					ToggleThreeButtons(buddiesButton,regionalButton,chipsButton,buddiesButton);
					PopulateBuddies();
				}
				break;
			case "regional_button":
				if(!regionalTab.gameObject.activeSelf)
				{
					Util.ToggleTab(buddiesTab,chipsTab,regionalTab);
					ToggleThreeButtons(buddiesButton,regionalButton,chipsButton,regionalButton);
					fbLoginPanel.gameObject.SetActive(false);
					// In claim mode the regional tab is not rebuilt, which leaves the claim
					// sub-tab from the first load in place.
					if(LeaderboardManager.Instance.LBMode == LeaderboardMode.CLAIM)
					{
						remainingTimeWidget.gameObject.SetActive(false);
					}
					else
					{
						remainingTimeWidget.gameObject.SetActive(true);
						PopulateRegional();
					}
				}
				break;
			case "chips_button":
				if(!chipsTab.gameObject.activeSelf)
				{
					remainingTimeWidget.gameObject.SetActive(false);
					fbLoginPanel.gameObject.SetActive(false);
					Util.ToggleTab(regionalTab,buddiesTab,chipsTab);
					ToggleThreeButtons(buddiesButton,regionalButton,chipsButton,chipsButton);
					PopulateChips();
				}
				break;
			case "fb_button":
			    // The migration check runs before the popup starts to slide away.
			    MigrationManager.Instance.checkMigrate(ConstantsAndEnums.MigrationEntry.LEADERBOARD);
			   ClosePopup();
			    break;
			case "close":
				ClosePopup();
				break;
		}
	}

    /*This function controls the rotation and transition of buttons between tabs. Tab UI has buttons which toggles with angles and position. 
     The functionality is controlled here on a tab click event*/
    private void ToggleThreeButtons(UIButton left,UIButton center,UIButton right,UIButton activeButton)
	{			
		string upActiveState = "tab_small_up";
		string downActiveStateCenter = "tab_up_center";
		Quaternion leftAngle = Quaternion.Euler(new Vector3(0,180f,0));
		Quaternion rightAngle = Quaternion.Euler(new Vector3(0,0,0));
		
		left.GetComponent<UISprite>().spriteName = upActiveState;
		center.GetComponent<UISprite>().spriteName = downActiveStateCenter;
		right.GetComponent<UISprite>().spriteName = upActiveState;
		left.gameObject.transform.rotation = leftButtonAngle;
		left.GetComponentInChildren<UILabel>().gameObject.transform.rotation = leftButtonAngle;
		right.gameObject.transform.rotation = rightButtonAngle;
		right.GetComponentInChildren<UILabel>().gameObject.transform.rotation = rightAngle;
		left.GetComponentInChildren<UILabel>().color = Colors.COLOR_BUTTON_INACTIVE_BLUE;
		center.GetComponentInChildren<UILabel>().color = Colors.COLOR_BUTTON_INACTIVE_BLUE;
		right.GetComponentInChildren<UILabel>().color = Colors.COLOR_BUTTON_INACTIVE_BLUE;
		
		// Turning "up" into "down" gives the pressed look: tab_small_up becomes tab_small_down and
		// tab_up_center becomes tab_down_center.
		activeButton.GetComponent<UISprite>().spriteName = activeButton.GetComponent<UISprite>().spriteName.Replace("up","down");
		
		// The outer buttons turn to a set angle when active, and their labels are reset to zero
		// rotation so the text does not show mirrored.
		if(activeButton.name == left.name)
		{
			activeButton.gameObject.transform.rotation = leftAngle;
			activeButton.GetComponentInChildren<UILabel>().gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
		}
		else if(activeButton.name == right.name)
		{
			activeButton.gameObject.transform.rotation = rightAngle;
			activeButton.GetComponentInChildren<UILabel>().gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
		}
		activeButton.GetComponentInChildren<UILabel>().color = Colors.COLOR_WHITE;

	}
	
	/* This function controls the remaing time label text handling. The class finds out the end time from leaderboard manager and shows 
     label in presentable format. also it closes the leaderboard at end time and brings data for the new leaderboard */
    private void UpdateRemainingTime()
	{
		// Remaining seconds are the server countdown minus the real time passed since fromTime;
		// this can turn negative after the end.
		TimeSpan time=TimeSpan.FromSeconds(LeaderboardManager.Instance.remainingTime + LeaderboardManager.Instance.fromTime - Time.realtimeSinceStartup);
		string remainingTimeText = string.Empty;
		
		// Each unit is counted down to one before the next smaller one is used, so 1 day 5 hours
		// reads "1 day left" and 90 seconds reads "1 minute left".
		if(time.Days > 1)
		{
			remainingTimeText = string.Format("{0:D1} days left", time.Days);
		}
		else if(time.Days > 0)
		{
			remainingTimeText = "1 day left";
		}
		else if(time.Hours > 1)
		{
			remainingTimeText = string.Format("{0:D1} hours left", time.Hours);
		}
		else if(time.Hours > 0)
		{
			remainingTimeText = "1 hour left";
		}
		else if(time.Minutes > 1)
		{
			remainingTimeText = string.Format("{0:D1} minutes left", time.Minutes);
		}
		else if(time.Minutes > 0)
		{
			remainingTimeText = "1 minute left";
		}
		else
		{
			remainingTimeText = string.Format("{0:D1} seconds left", time.Seconds);
		}
		remainingTimeLabel.text = remainingTimeText;
		
		// Duration() takes the absolute value, so this also fires just after the end; fromTime
		// above zero keeps an unset timer from closing the popup, and leaderboardOver makes the
		// refresh happen only once.
		if(time.Duration() < TimeSpan.FromSeconds(10) && LeaderboardManager.Instance.fromTime > 0 && !leaderboardOver)
		{
			leaderboardOver = true;
			LeaderboardManager.Instance.GetLeaderboardData();
			ClosePopup();
		}		
	}
	
	/*This function checks if the two title fields are in laps and if the regional title need to be brought forward */
    private void CheckTitleFields()
	{
		if(regionalTab.gameObject.activeSelf)
		{
			// When the scrolling header moves above the fixed one, the fixed panel is shown
			// instead so one title row stays visible.
			if(movableTitleFields.gameObject.transform.position.y > immovableTitleFields.gameObject.transform.position.y)
			{
				if(movableTitleFields.gameObject.activeSelf)
				{
					movableTitleFields.gameObject.SetActive(false);
				}
				if(!immovableTitlePanel.gameObject.activeSelf)
				{
					immovableTitlePanel.gameObject.SetActive(true);
				}
			}
			else
			{
				if(!movableTitleFields.gameObject.activeSelf)
				{
					movableTitleFields.gameObject.SetActive(true);
				}
				
				if(immovableTitlePanel.gameObject.activeSelf)
				{
					immovableTitlePanel.gameObject.SetActive(false);
				}
			}
		}
	}
	
    /*brings in loader if enabled by caller function */
	public void EnableLoader(bool flag = true)
	{
		loader.gameObject.SetActive(flag);
	}

    /*The update function of monoBehavior updates with the time function to change the time label and also checks for title field in 
     every update tick */
    void Update()
	{
		UpdateRemainingTime();
		CheckTitleFields();
	}

    /*closePopup is the dialog close function. It slides the popup towards left. Also calls the store game rank and reset game rank function
     in case there has been a change in the rankings of particular user current game session */
    public void ClosePopup()
	{
		// Ranks are saved only if nothing in this session cleared storeRank, so the next opening
		// can show how far the player moved.
		if(storeRank)
		{
			if(buddyMe != null)
			{
				LeaderboardManager.Instance.StoreBuddyRank((ulong) buddyMe.rank);
			}
			
			if(globalMe != null)
			{
				LeaderboardManager.Instance.StoreGlobalRank((ulong)globalMe.rank);
			}
		}
		
		if(resetGameRank)
		{
			LeaderboardManager.Instance.ResetGameRank();
		}
		
        // The object is destroyed by name through "Destroy" once the 0.25 second slide to x = -300
        // ends; oneShot removes the callback after a single call.
        EventDelegate closeFinished = new EventDelegate(this, "Destroy");
		closeFinished.oneShot = true;
		TweenPosition.Begin(gameObject, 0.25f, new Vector3(-300,0,0)).onFinished.Add(closeFinished);
	}

    /*closes dialog and destroys object */
    void Destroy()
	{
		Destroy(gameObject);
	}
}
