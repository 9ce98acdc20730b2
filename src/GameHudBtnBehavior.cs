/*
 * Drives the in-game HUD buttons and the starter pack icon. Awake routes all seven buttons to
 * HandleHudClick, which dispatches by GameObject name to dialogs, stats and gift actions. Start
 * registers for the DISPLAY_STARTERPACK notification and may hide the leaderboard button.
 * OnDestroy removes the observer again through Dispose. Instance finds the scene's copy on first
 * use and caches it.
 */
using UnityEngine;
using System;
using LitJson;

public class GameHudBtnBehavior : MonoBehaviour,IDisposable,IReceiver {

	public UIButton back_btn;
	public UIButton chat_btn;
	public UIButton chips_btn;
	public UIButton infoButton;
	public UIButton leaderboardButton;
	public UIButton giftButton;
	public UIButton starterPackButton;
	private static GameHudBtnBehavior instance;

	/// <summary>
	/// The lookup repeats whenever the cached object is null or destroyed, since Unity's == null is
	/// true for destroyed objects.
	/// </summary>
	public static GameHudBtnBehavior Instance
	{
		get
		{
			if(instance == null)
			{
				GameHudBtnBehavior manager = (GameHudBtnBehavior)FindObjectOfType (typeof(GameHudBtnBehavior));
				//Manager is already attached to a game object
				if (manager != null)
				{
					instance = manager;
				}
				else //This is a fresh copy
				{
					Util.LogError("Gift Manager is not attached to a gameobject");
					manager = new GameHudBtnBehavior();
					instance = manager;
				}
			}
			return instance;
		}
	}

	void Awake()
	{
		UIEventListener.Get(back_btn.gameObject).onClick += HandleHudClick;
		UIEventListener.Get(chat_btn.gameObject).onClick += HandleHudClick;
		UIEventListener.Get(chips_btn.gameObject).onClick += HandleHudClick;
		UIEventListener.Get(infoButton.gameObject).onClick += HandleHudClick;
		UIEventListener.Get(leaderboardButton.gameObject).onClick += HandleHudClick;
		UIEventListener.Get(giftButton.gameObject).onClick += HandleHudClick;
		UIEventListener.Get(starterPackButton.gameObject).onClick += HandleHudClick;
	}

	void Start () 
	{
		AddObservers ();
		DisplayLeaderboard();
	}

	/// <summary>
	/// Private tables keep the layout unchanged. Otherwise an inactive leaderboard is hidden and
	/// the gift button takes over its anchor offset, so no gap is left.
	/// </summary>
	void DisplayLeaderboard()
	{
		if(PrivateGameManager.Instance.PrivateGame || InvitationManager.Instance.PrivateGame)
		{
			return;
		}
		if (!LeaderboardManager.Instance.IsLeaderboardActive())
		{
			Vector2 leaderboardOffset = leaderboardButton.gameObject.GetComponent<UIAnchor>().relativeOffset;
			leaderboardButton.gameObject.SetActive(false);
			giftButton.gameObject.GetComponent<UIAnchor>().relativeOffset = leaderboardOffset;
		}
	}

	public void HandleHudClick (GameObject go)
	{
		// Every HUD click resets OORType to NONE before dispatching, whichever button was pressed.
		GameManager.Instance.OORType = OORTrigger.NONE;
		switch (go.name) {
		case "back_btn":
			// Private tables get the table exit dialog and an exit attempt stat. Other tables get
			// the exit options dialog and a display stat.
			if(PrivateGameManager.Instance.PrivateGame)
			{
				GameManager.Instance.ShowTableExitDialog();
				StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "back", "exit", "attempt", string.Empty, 0, 0, 0, 0 );

			}
			else
			{
				GameManager.Instance.ShowExitOptionsDialog();
				StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "back", string.Empty, "display", string.Empty, 0, 0, 0, 0 );
			}
			break;
		case "chat_btn":
			GameManager.Instance.ShowChatUI();			
			break;

		case "starter_pack_button":
			StatsManager.Instance.LogCountStats("flow","starterpack", GameManager.Instance.GetLoadedLevelName(), "icon", "click", string.Empty, 0, 0, 0, 0);
			StarterPackManager.Instance.ShowStarterPackDialog(true);
			break;

		case "chips":
			// The lcb flag is checked twice: once to log the tap before the market opens, and once
			// to stop the free-chips animation after it.
			if (Globals.Flags [GameFlags.GAME_FLAG_IN_LCB_MODE])
				StatsManager.Instance.LogCountStats("flow",GameManager.Instance.GetLoadedLevelName(), "lcb", "tap", string.Empty,string.Empty,GameManager.Instance.GetUser().level,0,GameManager.Instance.GetUser().ChipsCur,0);
			
			GameManager.Instance.ShowMarketDialog(string.Empty,false,MarketTab.BUYCHIPSTAB);
			
			if (Globals.Flags [GameFlags.GAME_FLAG_IN_LCB_MODE])
				chips_btn.GetComponent<ChipsButtonBehavior>().StopFreeChipsAnim();			
			break;

		case "info_button":
			GameManager.Instance.ShowInfoTab();
			StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "i_button", "open", string.Empty, string.Empty, 0, 0, 0, 0 );
			break;

		case "leaderboard_button":
			LeaderboardManager.Instance.GetLeaderboardData();
			break;
		case "gift_button":
			// CheckGiftStatus runs before freeGiftAvailable is read. Whether the dance icon is
			// showing then decides between a direct dance with that flag and the gift menu.
			go.GetComponent<GiftHudIconController>().CheckGiftStatus("100");
			bool free = go.GetComponent<GiftHudIconController>().freeGiftAvailable;
			if(go.GetComponent<GiftHudIconController>().IsDanceIconActive())
				GiftManager.Instance.DoDanceDirect(free);
			else
				GiftManager.Instance.ShowGiftMenuDialog();
			break;
		}
	}

	public void EnableDance(bool dance)
	{
		if(dance)
		{
			giftButton.GetComponent<GiftHudIconController>().EnableDanceIcon();
		}
		else
		{
			giftButton.GetComponent<GiftHudIconController>().DisableDanceIcon();
		}
	}

	public void EnableChat(bool enable)
	{
		Util.SetActive(chat_btn.gameObject,enable);
	}

	void OnDestroy()
	{
		Util.LogError("lobby scene on destroy");
		this.Dispose ();
	}
	public void AddObservers()
	{
		NotificationManager.Instance.AddObserver(GameEvent.DISPLAY_STARTERPACK,this);
	}
	
	/// <summary>
	/// Only DISPLAY_STARTERPACK is handled. Its JSON payload is read as a bool that shows or hides
	/// the starter pack button.
	/// </summary>
	public void OnNotify (GameEvent evnt, JsonData data)
	{
		Util.Log("Got Event on StarterPack manager : " + evnt.ToString() + " event Data : " + data);
		switch(evnt)
		{
		case GameEvent.DISPLAY_STARTERPACK :
			bool showIcon = Util.GetBoolFromJsonData(data);
			StarterPackManager.Instance.ShowStarterPackIcon(starterPackButton.gameObject , showIcon);
			break;
		}
	}
	
	/// <summary>
	/// Undoes AddObservers. OnDestroy calls it, so the observer registered in Start is removed when
	/// the HUD is destroyed.
	/// </summary>
	public void Dispose ()
	{
		NotificationManager.Instance.RemoveObserver (GameEvent.DISPLAY_STARTERPACK, this);
	}

}
