/*
 * Turns game, session, purchase, marketplace and migration events into StatsManager events, and
 * logs purchases to Facebook. The object persists across scene loads and subscribes in OnEnable,
 * unsubscribing in OnDisable. Four first-day trackers are each gated by a preference flag. Once a
 * tracker's end condition is met, it sets its flag and detaches its own handlers, so a later
 * enable does not attach it again. Purchase, marketplace and migration handlers are attached every
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookEventsManager : MonoBehaviour {

	/// <summary>
	/// Games started in first-time user experience mode on day 0 since the last report. It is held
	/// only in memory and reset after each report.
	/// </summary>
	private int mGamesInFTUE = 0;

	private void Awake()
	{
		// Keeps this object, and so its event subscriptions, alive when scenes change.
		DontDestroyOnLoad (this);
	}

	private void OnEnable()
	{
		// Subscriptions follow the component's enabled state; every enable re-adds the handlers
		// that every disable removes.
		SetCallBacks ();
	}

	private void OnDisable()
	{
		RemoveCallbacks ();
	}

	private void SetCallBacks ()
	{


		// Each preference defaults to false and becomes true once its tracker has finished, which
		// skips the subscription from then on.
		if(!Util.GetPreferenceAsBool(Events.FTUE_GAMES.ToString(), false))
		{
			AddFTUE_GAMES_CALLBACKS ();
		}
		
		if(!Util.GetPreferenceAsBool(Events.FRESHER_GAMES_1_SESSION.ToString(), false))
		{
			AddFRESHER_GAMES_1_SESSION_CALLBACKS ();
		}
		
		if(!Util.GetPreferenceAsBool(Events.FRESHER_DAY1_GAMES.ToString(), false))
		{
			AddFRESHER_DAY1_GAMES_CALLBACKS();
		}
		
		if(!Util.GetPreferenceAsBool(Events.FRESHER_DAY1_SESSION.ToString(), false))
		{
			AddFFRESHER_DAY1_SESSION_CALLBACKS();
		}


		UnityIAPManager.OnPurchaseAttempt += TrackPurchaseAttempt;
		UnityIAPManager.OnPurchaseSuccess += TrackPurchaseSuccess;
		UnityIAPManager.OnPurchaseFail += TrackPurchaseFail;
		GameManager.OnViewMarketPlace += TrackMarketPlaceView;

		MigrationManager.OnMigrate += OnMigrate;
	}

	private void OnMigrate ()
	{
		StatsManager.SendEvent (Events.FACEBOOK_CONNECT, 1);
	}

	private void RemoveCallbacks ()
	{

		// All four trackers are detached unconditionally; removing a handler that was never added
		// has no effect on a C# event.
		RemoveFTUE_GAMES_CALLBACKS ();
		RemoveFRESHER_GAMES_1_SESSION_CALLBACKS ();
		RemoveFRESHER_DAY1_GAMES_CALLBACKS ();
		RemoveFFRESHER_DAY1_SESSION_CALLBACKS ();

		UnityIAPManager.OnPurchaseAttempt -= TrackPurchaseAttempt;
		UnityIAPManager.OnPurchaseSuccess -= TrackPurchaseSuccess;
		UnityIAPManager.OnPurchaseFail -= TrackPurchaseFail;


		GameManager.OnViewMarketPlace -= TrackMarketPlaceView;

		MigrationManager.OnMigrate -= OnMigrate;
	}

	private void AddFTUE_GAMES_CALLBACKS ()
	{
		// Games are counted as they start, and the total is reported on the first return to the
		// lobby or table switch.
		Game.OnGameStart += IncreaseFTUEGamesCounter;
		ExitToLobby.OnBackToLobby += TrackFTUEGamesBeforeExit;
		ExitDialogBehavior.OnTableSwitch += TrackFTUEGamesBeforeExit;
		Util.Log ("--------------------------------------------------------------------------AddFTUE_GAMES_CALLBACKS");
	}

	private void RemoveFTUE_GAMES_CALLBACKS ()
	{
		Game.OnGameStart -= IncreaseFTUEGamesCounter;
		ExitToLobby.OnBackToLobby -= TrackFTUEGamesBeforeExit;
		ExitDialogBehavior.OnTableSwitch -= TrackFTUEGamesBeforeExit;
		Util.Log ("--------------------------------------------------------------------------RemoveFTUE_GAMES_CALLBACKS");
	}

	private void AddFRESHER_GAMES_1_SESSION_CALLBACKS ()
	{
		Game.OnGameStart += IncreaseGamesInFirstSessionCounter;
		Util.Log ("--------------------------------------------------------------------------AddFRESHER_GAMES_1_SESSION_CALLBACKS");
	}

	private void RemoveFRESHER_GAMES_1_SESSION_CALLBACKS ()
	{
		Game.OnGameStart -= IncreaseGamesInFirstSessionCounter;
		Util.Log ("--------------------------------------------------------------------------RemoveFRESHER_GAMES_1_SESSION_CALLBACKS");
	}

	private void AddFRESHER_DAY1_GAMES_CALLBACKS ()
	{
		Game.OnGameStart += IncreaseGamesInDay1Counter;
		Util.Log ("--------------------------------------------------------------------------AddFRESHER_DAY1_GAMES_CALLBACKS");
	}

	private void RemoveFRESHER_DAY1_GAMES_CALLBACKS ()
	{
		Game.OnGameStart -= IncreaseGamesInDay1Counter;
		Util.Log ("--------------------------------------------------------------------------RemoveFRESHER_DAY1_GAMES_CALLBACKS");
	}

	private void AddFFRESHER_DAY1_SESSION_CALLBACKS ()
	{
		StatsManager.OnStartSession += IncreaseSessionsInDay1Counter;
		Util.Log ("--------------------------------------------------------------------------AddFFRESHER_DAY1_SESSION_CALLBACKS");
	}
	
	private void RemoveFFRESHER_DAY1_SESSION_CALLBACKS ()
	{
		StatsManager.OnStartSession -= IncreaseSessionsInDay1Counter;
		Util.Log ("--------------------------------------------------------------------------RemoveFFRESHER_DAY1_SESSION_CALLBACKS");
	}
	
	private void IncreaseFTUEGamesCounter ()
	{
		// Only games in first-time mode while the user is in day 0 are counted.
		if(GameManager.Instance.GetGame().isFTUE() && StatsManager.IsUserInDay(0))
		{
			mGamesInFTUE++;
			Util.Log ("--------------------------------------------------------------------------Number Of Games Played In FTUE : " + mGamesInFTUE);
		}
	}

	private void IncreaseGamesInFirstSessionCounter ()
	{
		// Outside day 0 this returns without setting the flag, so the handler stays attached.
		if(!StatsManager.IsUserInDay(0))
			return;
		
		// Any session past the first ends this tracker. Otherwise each game started sends one
		// event of value 1; for example, three games in session 1 send three events.
		if(StatsManager.GetSessionCounter() > 1)
		{
			Util.SetPreferenceAsBool(Events.FRESHER_GAMES_1_SESSION.ToString(), true);
			RemoveFRESHER_GAMES_1_SESSION_CALLBACKS();
		}
		else
		{
			Util.Log ("--------------------------------------------------------------------------Tracked GamesPlayedInFirstSession : ");

			StatsManager.SendEvent (Events.FRESHER_GAMES_1_SESSION, 1);
		}
	}
	
	private void IncreaseGamesInDay1Counter ()
	{
		// The first game started after day 0 ends this tracker without sending anything.
		if(!StatsManager.IsUserInDay(0))
		{
			Util.SetPreferenceAsBool(Events.FRESHER_DAY1_GAMES.ToString(), true);
			RemoveFRESHER_DAY1_GAMES_CALLBACKS();
			return;
		}

		Util.Log ("--------------------------------------------------------------------------Tracked IncreaseGamesInDay1Counter : ");
		StatsManager.SendEvent (Events.FRESHER_DAY1_GAMES, 1);
	}
	
	private void IncreaseSessionsInDay1Counter ()
	{
		// The first session started after day 0 ends this tracker; each day-0 session sends one
		// event of value 1.
		if(!StatsManager.IsUserInDay(0))
		{
			Util.SetPreferenceAsBool(Events.FRESHER_DAY1_SESSION.ToString(), true);
			RemoveFFRESHER_DAY1_SESSION_CALLBACKS();
			return;
		}
		Util.Log ("--------------------------------------------------------------------------Tracked NumberOfSessionsInDay1 : ");
		StatsManager.SendEvent (Events.FRESHER_DAY1_SESSION, 1);
	}
	
	private void TrackFTUEGamesBeforeExit ()
	{
		// Outside day 0 nothing is reported and the tracker stays attached. In day 0 the count is
		// sent even when it is 0, and the tracker still finishes.
		if(!StatsManager.IsUserInDay(0))
			return;
		
		Util.Log ("--------------------------------------------------------------------------Tracked FTUEGamesBeforeExit : " + mGamesInFTUE);
		StatsManager.SendEvent (Events.FTUE_GAMES, mGamesInFTUE);
		mGamesInFTUE = 0;
		Util.SetPreferenceAsBool(Events.FTUE_GAMES.ToString(), true);
		RemoveFTUE_GAMES_CALLBACKS();
	}

	private void TrackPurchaseAttempt (double cost, string itemName)
	{
		Dictionary<string, object> purchaseParams = new Dictionary<string, object>();
		purchaseParams.Add("PackageName", itemName);
		StatsManager.SendEvent(Events.PURCHASE_ATTEMPT, 1, purchaseParams);
		Util.Log ("--------------------------------------------------------------------------TrackPurchaseAttempt");
	}

	private void TrackPurchaseSuccess (double cost, string itemName)
	{
		Dictionary<string, object> purchaseParams = new Dictionary<string, object>();
		purchaseParams.Add("PackageName", itemName);
  		// Revenue is sent with the item cost, narrowed from double to float, as its value.
  		StatsManager.SendEvent(Events.REVENUE, (float)cost, purchaseParams);
		
		// Every purchase is logged to Facebook under the fixed currency code "INR", whatever the
		// store's own currency.
		FB.LogPurchase(
			logPurchase: (float)cost, 
			currency: "INR",
			parameters: purchaseParams);
	
		Util.Log ("--------------------------------------------------------------------------TrackPurchaseSuccess, Item Cost : " + (float)cost + " , Item Name : " + purchaseParams["PackageName"]);
	}

	private void TrackPurchaseFail (double cost, string itemName)
	{
		Dictionary<string, object> purchaseParams = new Dictionary<string, object>();
		purchaseParams.Add("PackageName", itemName);
		StatsManager.SendEvent(Events.PURCHASE_FAIL, 1, purchaseParams);
		Util.Log ("--------------------------------------------------------------------------TrackPurchaseFail");
	}
	
	private void TrackMarketPlaceView ()
	{
		Dictionary<string, object> purchaseParams = new Dictionary<string, object>();
		// The source comes from the scene name using case-sensitive matching: a name containing
		// "lobby" gives "Lobby"; otherwise a name containing "_" gives "Variation", and one
		// without it gives "CGP". For example, "table_holdem" gives "Variation", and "table" gives
		// "CGP".
		string from = GameManager.Instance.GetLoadedLevelName().Contains("lobby") ? "Lobby" : "Variation";
		if(from.Equals("Variation"))
		{
			from = !GameManager.Instance.GetLoadedLevelName().Contains("_") ? "CGP" : from;
		}
		purchaseParams.Add("From", from);
		StatsManager.SendEvent(Events.MARKETPLACE_VIEW, 1, purchaseParams);
		Util.Log ("--------------------------------------------------------------------------TrackMarketPlaceView");
	}
}
