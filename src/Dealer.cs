/*
 * Drives the table dealer character. A map ties action names to animator controller objects, and
 * only one of them is shown at a time; a separate object plays the dance. Requests arrive through
 * DoDealerAnimation. A gift action that comes while the dealer is not idle is parked in a single
 * pending slot, which Update replays once idle returns. Smoke and whiskey states end after
 * ACTION_DURATION seconds of real time, but only when game state is neither 1 nor 2; the dealer
 * then goes back to idle with a positive chat line. Awake must run first because it fills the map
 * and sets the current controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using DG.Tweening;

public class Dealer : MonoBehaviour {

	public const string DEALER_DEAL 		= "dealer_deal";
	public const string DEALER_IDLE 		= "dealer_idle";
	public const string DEALER_KISS 		= "dealer_kiss";
	public const string DEALER_CLAP 		= "dealer_clap";
	public const string DEALER_LCB 			= "dealer_lcb";
	public const string DEALER_MAX_POT 		= "dealer_max_pot";
	public const string DEALER_CHAT 		= "dealer_talk";
	public const string DEALER_SIDESHOW_WIN  = "dealer_ss_tu";
	public const string DEALER_SIDESHOW_REQ  = "dealer_ss";
	public const string DEALER_DANCE		= "dealer_dance";
	public const string DEALER_DEAL_FLEXI	= "dealer_flexi";
	public const string DEALER_SMOKE		= "dealer_smoke";
	public const string DEALER_WHISKEY		= "dealer_whiskey";
	public const string DEALER_POSITIVE		= "dealer_positive";
	public const string DEALER_NEGATIVE		= "dealer_negative";
	public const string DEALER_VENGEFUL		= "dealer_vengeful";
	public const string DEALER_SAD			= "dealer_sad";
	public const string DEALER_COY			= "dealer_coy";
	public const string DEALER_ASKING		= "dealer_asking";
	public const string DEALER_SLAP			= "dealer_slap";
	public const string DEALER_CHAPPAL		= "dealer_chappal";

	private const float ACTION_DURATION 	= 120.0f;

	public UIWidget tipBtn;

	/// <summary>
	/// Actions that get queued instead of played when the dealer is busy; this list includes the
	/// dance.
	/// </summary>
	private static List<string> GIFT_ACTIONS 		= new List<string> { DEALER_DANCE, DEALER_SMOKE, DEALER_WHISKEY, DEALER_DEAL };
	public DealerAnimatorController dealer;
	public DealerAnimatorController dealerSmoke;
	public DealerAnimatorController dealerWhiskey;
	/// <summary>
	/// The controller that is shown now; every animation request goes to it unless SetPrefabActive
	/// swaps it.
	/// </summary>
	private DealerAnimatorController currentActiveDealerPrefab;

	private string currentAnimation 	    		= DEALER_IDLE;
	private string previousActionState              = string.Empty;
	/// <summary>
	/// Holds which mapped action, DEALER_IDLE, DEALER_SMOKE or DEALER_WHISKEY, is showing; Update
	/// reads it to decide whether the timeout applies.
	/// </summary>
	private string currentActionState               = string.Empty;
	/// <summary>
	/// Real-time seconds taken when a mapped action starts; Update measures the timeout from here.
	/// </summary>
	private float actionStartTime;
	private float currentTimeSinceStartup;
	private float timeElapsed 						= 0.0f;
	
	private Dictionary<string, DealerAnimatorController> dealerActionPrefabMap = new Dictionary<string, DealerAnimatorController> ();
	public UnityEngine.GameObject dealerDanceAnimation;

	public GameObject gift;
	public UIWidget giftContainer;
	
	public bool isTipAllowed = true;
	
	/// <summary>
	/// Per-action wait before the idle controller is hidden; only the dance has one, 1.5 seconds.
	/// </summary>
	private Dictionary<string, float> dealerIdleDelayMap 		= new Dictionary<string, float>()
	{
		{DEALER_DANCE, 1.5f}
	};

	/// <summary>
	/// While true, IsIdleActive reports false, so gift actions keep queueing until the dance ends.
	/// </summary>
	private bool danceActive 			= false;

	/// <summary>
	/// Each pending slot holds one request and a newer one overwrites it; the entry is a dictionary
	/// with "action", "data" and "callbackOnComplete" keys.
	/// </summary>
	private object queueAnimationObject = null;
	private object queueChatAnimationObject = null;

	public string CurrentAnimation{
		get { return currentAnimation; }
	}
	
	private uint id;
	private string dlrName;
	private double chips;
	
	public uint Id {
		get { return	id;}
		set { id = value;}
	}
	public string	Name {
		get { return	dlrName;}
		set { dlrName = value;}
	}
	public double	Chips {
		get { return	chips;}
		set { chips = value;}
	}
	
	/// <summary>
	/// Returns the mapped delay, for example 1.5 for DEALER_DANCE, and 0 for any other action.
	/// </summary>
	private float IdleDelayTransition (string action)
	{
		if (dealerIdleDelayMap.ContainsKey (action)) 
		{
			return dealerIdleDelayMap [action];
		}
		
		return 0.0f;
	}
	
	// Use this for initialization
	void Start () {
		EnableTip (true);
	}
	
	void Awake ()
	{
		// Both tipBtn and dealer must be assigned in the inspector, or these lines throw.
		UIEventListener.Get(tipBtn.gameObject).onClick += OnTip;

		dealer.gameObject.SetActive (true);
		currentActiveDealerPrefab = dealer;
		currentActionState = DEALER_IDLE;
		dealerActionPrefabMap [DEALER_IDLE] = dealer;
		dealerActionPrefabMap [DEALER_SMOKE] = dealerSmoke;
		dealerActionPrefabMap [DEALER_WHISKEY] = dealerWhiskey;

		// Prepares the dance object up front so that DoDance only has to start it.
		dealerDanceAnimation.GetComponent<DealerAnimationController>().InitDealerAnimation(DEALER_DANCE);
	}


	
	
	// Update is called once per frame
	void Update () {

		// Runs before the timeout check, so a queued gift can start in the same frame idle
		// returns.
		PlayQueuedAnimations ();
		currentTimeSinceStartup = Time.realtimeSinceStartup;
		if(currentActionState == DEALER_SMOKE || currentActionState == DEALER_WHISKEY)
		{
			// Example: smoke starts at 100 s real time; at 220 s the elapsed time is 120, which
			// meets ACTION_DURATION.
			timeElapsed = currentTimeSinceStartup - actionStartTime;
			if(timeElapsed >= ACTION_DURATION && currentActiveDealerPrefab != null && currentActiveDealerPrefab.IdleActive == true)
			{
				// The switch waits while the game is in state 1 or 2 and is retried on every later
				// frame.
				if(GameManager.Instance.GetGame().State != 2 && GameManager.Instance.GetGame().State != 1)
				{
					SwitchToIdle();
				}
			}
		}
	}

	private void PlayQueuedAnimations ()
	{
		// Only one request is replayed per frame, and the gift slot goes before the chat slot.
		if (queueAnimationObject != null || queueChatAnimationObject != null) {
			if (IsIdleActive ()) {

				Dictionary<string , object> map;
				if (queueAnimationObject != null)
				{
					map = (Dictionary<string , object>)queueAnimationObject;
					queueAnimationObject = null;
				}
				else
				{
					map = (Dictionary<string , object>)queueChatAnimationObject;
					queueChatAnimationObject = null;
				}

				DoDealerAnimation ((string) map["action"], map["data"], (Action)map["callbackOnComplete"]);
			}
		}
	}
	
	private void OnTip(GameObject go)
	{
		GameManager.Instance.GetGame().SendMessage ("OnTipDealer");
	}
	
	/// <summary>
	/// A request to enable is ignored when tips are not allowed, but disabling always goes through.
	/// The broadcast flag is the opposite of enable.
	/// </summary>
	public void EnableTip(bool enable)
	{
		if (enable && !isTipAllowed)
			return;

		if (!enable) {
			GameManager.Instance.DealerDanceBroadcast (true);
		} else {
			GameManager.Instance.DealerDanceBroadcast (false);
		}

		// The active state is changed only when it differs from the request.
		if (tipBtn.gameObject.activeSelf != enable)
		{
			Util.SetActive(tipBtn.gameObject, enable);
		}
	}
	
	public void UpdateData (JsonData data)
	{
		chips = Util.GetDoubleFromJsonData (data ["chips"]);
		
		// The id is read as an int and then cast, so in the default unchecked context -1 becomes
		// 4294967295.
		id = (uint)(int)data ["id"];
		Name = (string)data["name"];
	}

	public bool IsIdleActive ()
	{
		if (danceActive) {
			return false;
		}
		return currentActiveDealerPrefab.IdleActive;
	}

	/// <summary>
	/// The call queues when the dealer is busy and the action is a gift. Otherwise the dance has
	/// its own path, and every other action first tries a controller swap and then plays on the
	/// current controller.
	/// </summary>
	public void DoDealerAnimation(string action, object data = null, Action callbackOnComplete = null)
	{
		if (!IsIdleActive () && GIFT_ACTIONS.Contains (action)) {

			//Queue the animation for now
			Dictionary<string , object> map = new Dictionary<string , object> ();
			map ["action"] = action;
			map ["data"] = data;
			map ["callbackOnComplete"] = callbackOnComplete;
			queueAnimationObject = map;
		}
		else {
			if (action != DEALER_DANCE) {
				SetPrefabActive (action);
				// Actions with no mapped controller, such as DEALER_POSITIVE, play on whichever
				// controller is shown.
				currentActiveDealerPrefab.DoDealerAnimation (action, data, callbackOnComplete);
			} else {

				danceActive = true;
				EnableTip(false);

				// The dance starts with zero delay, and the standing dealer exits and is hidden
				// one second later, so the two overlap briefly.
				Invoke("DisableCurrentDealer",1.0f);
				Invoke ("DoDance", 0.0f);
				GameManager.Instance.DealerDanceBroadcast(false);
				GiftManager.Instance.ShowDanceIcon(false);
			}
		}
	}

	/// <summary>
	/// Undoes the dance: clears the busy flag, shows the saved controller again, resumes it and
	/// turns tipping back on.
	/// </summary>
	public void EndDance ()
	{
		Debug.LogError ("CALLING ENDDANCE");
		danceActive = false;
		currentActiveDealerPrefab.gameObject.SetActive (true);
		currentActiveDealerPrefab.DoContinue (currentActiveDealerPrefab.name);
		dealerDanceAnimation.GetComponent<DealerAnimationController> ().StopAnimation ();
		EnableTip (true);
	}

	private void DisableCurrentDealer()
	{
		currentActiveDealerPrefab.DoExitAnimation();
		currentActiveDealerPrefab.gameObject.SetActive (false);
	}

	private void DoDance()
	{
		dealerDanceAnimation.GetComponent<DealerAnimationController> ().DoAnimation(null);
	}

	IEnumerator DelayFor (float sec)
	{
		yield return new WaitForSeconds(sec);
		currentActiveDealerPrefab.EnableStaticGiftObject();
	}
	
	public void stopAnimatingForFtue(string action)
	{
	}

	/// <summary>
	/// When no delay is mapped, waits one frame before the idle controller exits and is hidden.
	/// </summary>
	IEnumerator DisableIdleAnimation(string action)
	{
		float waitTime = IdleDelayTransition (action);
		if (waitTime == 0.0f) {
			yield return null;
		} else {
			yield return new WaitForSeconds(waitTime);
		}
		currentActiveDealerPrefab.DoExitAnimation ();
		currentActiveDealerPrefab.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Polls once per frame, at least once, until the dance stops. It then restores the dealer as
	/// EndDance does, and the callback runs last.
	/// </summary>
	IEnumerator WaitForAnim (string action, Action callbackOnCompletion = null)
	{
		do {
			yield return null;
		} while (dealerDanceAnimation.GetComponent<DealerAnimationController>().IsAnimationPlaying ());
		
		danceActive = false;
		currentActiveDealerPrefab.gameObject.SetActive (true);
		currentActiveDealerPrefab.DoContinue (currentActiveDealerPrefab.name);
		dealerDanceAnimation.GetComponent<DealerAnimationController> ().StopAnimation ();
		EnableTip (true);
		if (callbackOnCompletion != null) {
			callbackOnCompletion ();
		}
	}

	/// <summary>
	/// Only mapped actions swap controllers. The new controller is shown before the old one exits,
	/// and chat bubbles are cleared from the old one.
	/// </summary>
	private void SetPrefabActive(string action)
	{
		if (dealerActionPrefabMap.ContainsKey (action)) {
			currentActiveDealerPrefab.DestroyAllChatBubbles();
			dealerActionPrefabMap [action].gameObject.SetActive (true);
			currentActiveDealerPrefab.DoExitAnimation ();
			currentActiveDealerPrefab = dealerActionPrefabMap [action];
			// Restarts the smoke or whiskey timeout on each swap, including a repeat of the same
			// action.
			actionStartTime = Time.realtimeSinceStartup;
			foreach (KeyValuePair<string, DealerAnimatorController> kvp in dealerActionPrefabMap) {
				if (kvp.Key != action) {
					if (kvp.Value.gameObject.activeSelf) {
						kvp.Value.gameObject.SetActive (false);
					}
				}
			}

			// Repeating the current action restarts its animation instead of playing the entry
			// again.
			if(currentActionState == action)
			{
				currentActiveDealerPrefab.RestartAnimation();
			}
			else
			{
				currentActiveDealerPrefab.DoEntryAnimation(action);
				currentActionState = action;
			}
		}
	}

	private void SwitchToIdle()
	{
		dealerActionPrefabMap [DEALER_IDLE].gameObject.SetActive (true);
		currentActiveDealerPrefab.DoExitAnimation ();
		foreach (KeyValuePair<string, DealerAnimatorController> kvp in dealerActionPrefabMap) {
			if (kvp.Key != DEALER_IDLE) {
				if (kvp.Value.gameObject.activeSelf) {
					kvp.Value.gameObject.SetActive (false);
				}
			}
		}
		// The old state is saved before it is overwritten, so the right chat pool can be chosen
		// below.
		previousActionState = currentActionState;
		currentActiveDealerPrefab = dealerActionPrefabMap [DEALER_IDLE];
		currentActionState = DEALER_IDLE;

		if (previousActionState == DEALER_WHISKEY) {
			// The integer Random.Range excludes its upper bound, so the index stays within 0 to
			// Count-1.
			int whiskeyRNG = UnityEngine.Random.Range(0, DealerChatResponses.DEALER_WHISKEY_RESPONSE.Count);
			DoDealerAnimation(DEALER_POSITIVE, DealerChatResponses.DEALER_WHISKEY_RESPONSE[whiskeyRNG]);

		} else if(previousActionState == DEALER_SMOKE) {
			int smokeRNG = UnityEngine.Random.Range(0, DealerChatResponses.DEALER_SMOKE_RESPONSE.Count);
			DoDealerAnimation(DEALER_POSITIVE, DealerChatResponses.DEALER_SMOKE_RESPONSE[smokeRNG]);
		}

		actionStartTime = 0.0f;
		timeElapsed = 0.0f;
	}
	
	/// <summary>
	/// Creates the gift prefab under giftContainer. Only gifts that are not in GIFT_NO_DISPLAY
	/// replace and destroy the previous gift; other gift objects stay in the container but are not
	/// kept in gift.
	/// </summary>
	public virtual void DisplayGift(string item)
	{
		GameObject giftObj = null;
		GameObject prefab =  GiftManager.Instance.GetPrefabFromResources (item, gameObject.name);
		
		giftObj = NGUITools.AddChild (giftContainer.gameObject,prefab);
		if(giftObj != null)
		{
			if(giftObj.name.Contains("generic_"))
			{
				// Generic prefabs share one model, so the item's own image is put on their
				// texture.
				giftObj.GetComponentInChildren<UITexture>().mainTexture = GiftManager.Instance.GetGiftImage(item);
			}
			giftObj.name = "dealer";
			
			// Copies the prefab's local transform so the child keeps the prefab's placement under
			// the container.
			giftObj.transform.localScale = prefab.transform.localScale;
			giftObj.transform.localPosition = prefab.transform.localPosition;
			giftObj.transform.localRotation = prefab.transform.localRotation;
			
			if(! GiftManager.GIFT_NO_DISPLAY.Contains(item))
				
			{
				if(gift != null)
				{
					Destroy(gift);
				}
				
				gift = giftObj;
			}
		}
	}

	public void ReloadDealer()
	{
		currentActiveDealerPrefab.ReloadDealer ();

		// A dance still showing is stopped so that it does not stay over the reloaded dealer.
		if (dealerDanceAnimation.activeSelf) {
			dealerDanceAnimation.GetComponent<DealerAnimationController> ().StopAnimation ();
		}
	}
}
