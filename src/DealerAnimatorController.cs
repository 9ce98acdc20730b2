/*
 * Drives the dealer's Animator from game events by setting named triggers, and reads the current
 * state each frame to track whether the dealer is idle. DoDealerAnimation is the entry point. It
 * accepts an action only while idle, clears stale triggers and calls SetStartState, which arms
 * checkCallBack so that Update runs the stored callback once the Animator is back in an idle
 * state. Update also switches tipping on and off as idle status changes, sometimes makes the
 * dealer ask for a gift, and tells the game to deal a card part-way through each deal state. Text
 * is stored by ShowDealerText and becomes a chat bubble later in ShowChatBubble; Update removes
 * the bubbles when idle returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This class handles triggering dealers animations
// when they are clicked, based on the different options
// Dealers are Rummy specific - different for variants
public class DealerAnimatorController : MonoBehaviour
{
    /// <summary>
    /// Fetched in Awake from the same GameObject; every trigger and state query below goes through
    /// it, so the component needs an Animator.
    /// </summary>
    protected Animator animator;

    // ANIMATION TYPES
    // Animations
    private const string LCB_ANIMATION = "lcb";
    private const string MAXPOT_ANIMATION = "maxpot";
    private const string CHAT_ANIMATION = "talk";
    private const string IDLE_ANIMATION = "idle";

    // Expressions
    private const string DEALER_NEGATIVE = "dealer_negative";
    private const string DEALER_POSITIVE = "dealer_positive";
    private const string DEALER_SAD = "dealer_sad";
    private const string DEALER_VENGEFUL = "dealer_vengeful";
    private const string DEALER_WINK = "dealer_wink";
    private const string DEALER_ASKING = "dealer_asking";
    private const string DEALER_SLAP = "dealer_slap";
    private const string DEALER_CHAPPAL = "dealer_chappal";

    // Animation Triggers
    private const string CHAT_ANIMATION_START = "talk_start";
    /// <summary>
    /// Each *_start trigger is set together with one per-seat clip trigger from the arrays below;
    /// SetStartState sets the pair.
    /// </summary>
    private const string CLAP_ANIMATION_START = "clap_start";
    private const string DEAL_ANIMATION_START = "deal_start";
    private const string SIDESHOW_REQUEST_ANIMATION_START = "ss_req_start";
    private const string SIDESHOW_WIN_ANIMATION_START = "ss_win_start";
    private const string LCB_ANIMATION_START = "lcb_start";
    private const string MAXPOT_ANIMATION_START = "maxpot_start";
    private const string KISS_ANIMATION_START = "kiss_start";

    // Expression triggers
    private const string EXPRESSION_START = "start_expression";

    private const string DEALER_DEFAULT = "dealer_default";

    // PREFAB RELATED ANIMATIONS
    private const string DEALER_EXIT_PREFAB = "exit_prefab";
    private const string DEALER_SLAP_ENTRY = "slap_start";
    private const string DEALER_CHAPPAL_ENTRY = "chappal_start";
    private const string DEALER_RESTART = "restart_animation";
    private const string DEALER_ANIMATION_START = "entry_animation";
    private const string DEALER_ACTION_CONTINUE = "action_continue";

    // ANIMATION STATES
    private AnimatorStateInfo currentBaseState;
    /// <summary>
    /// Full-path hashes compared with AnimatorStateInfo.nameHash in Update; both the real and the
    /// fake idle state count as idle there.
    /// </summary>
    private int dealerIdleHash = Animator.StringToHash("Base Layer.dealer_idle");
    private int dealerfakeIdleHash = Animator.StringToHash("Base Layer.dealer_fake_idle");
    /// <summary>
    /// One deal state per seat. Reaching 60% of any of them makes Update request a card deal from
    /// the game.
    /// </summary>
    List<int> dealerDealStateHash = new List<int>
    {
        Animator.StringToHash("Base Layer.dealer_deal_01"),
        Animator.StringToHash("Base Layer.dealer_deal_02"),
        Animator.StringToHash("Base Layer.dealer_deal_03"),
        Animator.StringToHash("Base Layer.dealer_deal_04"),
        Animator.StringToHash("Base Layer.dealer_deal_05")
    };
    /// <summary>
    /// Last deal state that already called SetDealCard, so each deal state deals only once even
    /// though Update sees it on many frames.
    /// </summary>
    private int currentNameHash = Animator.StringToHash("Base Layer.dealer_idle");

    private string currentStatePlaying = String.Empty;
    private string currentStartStatePlaying = String.Empty;
    private string text;
    private bool shouldCallBack;
    private bool smokePrefabActive;
    private bool whiskeyPrefabActive;
    private Action callBackToCall;

    private GameObject dealerChatBoxPrefab;
    public GameObject chatBoxDealer;
    public GameObject chatBoxDealerLCB;
    private GameObject go;
    private List<GameObject> chatBoxes = new List<GameObject>();

    // player animation constants
    public const string DEALER_DEAL = "dealer_deal";
    public const string DEALER_IDLE = "dealer_idle";
    public const string DEALER_KISS = "dealer_kiss";
    public const string DEALER_CLAP = "dealer_clap";
    public const string DEALER_LCB = "dealer_lcb";
    public const string DEALER_MAX_POT = "dealer_max_pot";
    public const string DEALER_CHAT = "dealer_talk";
    public const string DEALER_SIDESHOW_WIN = "dealer_ss_tu";
    public const string DEALER_SIDESHOW_REQ = "dealer_ss";
    public const string DEALER_DANCE = "dealer_dance";
    public const string DEALER_DEAL_FLEXI = "dealer_flexi";
    public const string DEALER_SMOKE = "dealer_smoke";
	public const string DEALER_WHISKEY = "dealer_whiskey";

    /// <summary>
    /// Set by SetStartState and cleared once the callback has run on the return to idle.
    /// </summary>
    private bool checkCallBack;

    /// <summary>
    /// Starts true so the first DoDealerAnimation is accepted before Update has read any state.
    /// </summary>
    private bool idleActive = true;
    /// <summary>
    /// Mirrors the last value sent to Dealer.EnableTip, so Update calls it only when idle status
    /// changes rather than every frame.
    /// </summary>
    private bool enableTip = true;

    /// <summary>
    /// Index i holds the clip trigger for seat i+1, so seats 1 to 5 map to indices 0 to 4; the
    /// other arrays follow the same layout.
    /// </summary>
    private static string[] CLAP_ANIMATIONS = { "clap_01",
                                                    "clap_02",
                                                    "clap_03",
                                                    "clap_04",
                                                    "clap_05" };

    private static string[] DEAL_ANIMATIONS = { "deal_01",
                                                    "deal_02",
                                                    "deal_03",
                                                    "deal_04",
                                                    "deal_05" };
    private static string[] KISS_ANIMATIONS = { "kiss_01",
                                                    "kiss_02",
                                                    "kiss_03",
                                                    "kiss_04",
                                                    "kiss_05" };

    private static string[] SIDESHOW_REQUEST_ANIMATIONS = { 
                                                    "ss_req_01",
                                                    "ss_req_02",
                                                    "ss_req_03",
                                                    "ss_req_04",
                                                    "ss_req_05" };

    private static string[] SIDESHOW_WIN_ANIMATIONS = { "ss_win_01",
                                                    "ss_win_02",
                                                    "ss_win_03",
                                                    "ss_win_04",
                                                    "ss_win_05" };

    /// <summary>
    /// Real time, in seconds since startup, after which an idle ask may be rolled; the starting
    /// value of 5 means no ask in the first five seconds.
    /// </summary>
    private float askEndTime = 5.0f;
    private const float IDLE_ASK_DONE_COOLDOWN = 120.0f; // in seconds
    private const float IDLE_ASK_COOLDOWN = 30.0f; // in seconds

    public bool IdleActive
    {
        get { return this.idleActive; }
    }

    // Use this for initialization
    private void Awake ()
    {
        this.animator = this.GetComponent<Animator>();
    }

    // Update is called once per frame
    private void Update ()
    {
        // Read once per frame and kept in a field; DoDealFlexi waits on this cached value rather
        // than querying the Animator itself.
        this.currentBaseState = this.animator.GetCurrentAnimatorStateInfo(0);
        // Copies the current state's normalized progress into the Animator parameter exit_time,
        // where 1.0 means one full pass through the clip.
        this.animator.SetFloat("exit_time", this.currentBaseState.normalizedTime);

        // Being in either idle state is what completes an action: bubbles are removed, the pending
        // callback fires and tipping is re-enabled.
        if (this.currentBaseState.nameHash == this.dealerIdleHash || this.currentBaseState.nameHash == this.dealerfakeIdleHash)
        {
            // destroy all chat bubbles once the animation is complete
            if (this.chatBoxes.Count != 0)
            {
                this.DestroyAllChatBubbles();
            }

            if (this.checkCallBack)
            {
                this.CallBackOnActionComplete();
            }

            this.idleActive = true;

            if (!this.enableTip) // from idle is true
            {
                this.enableTip = true;
                // When no game is loaded the EnableTip call is skipped but enableTip has already
                // changed, so the call is not retried on later frames.
                if (null != GameManager.Instance.GetGame())
                {
                    GameManager.Instance.GetGame().dealer.EnableTip(this.enableTip);
                }
            }
        }
        else
        {
            this.idleActive = false;
            if (this.enableTip)
            {
                this.enableTip = false;
                if (GameManager.Instance.GetGame() != null)
                {
                    GameManager.Instance.GetGame().dealer.EnableTip(this.enableTip);
                }
            }
        }

        // check for idle state active condition to present ask options
        if (!this.smokePrefabActive && 
            !this.whiskeyPrefabActive &&
            HasAskCoolDownExpired() && GiftManager.Instance.IsGiftingActive())
        {
            // Random.Range with int bounds excludes the upper bound, so value is 0 to 9 and the
            // dealer asks on 0 or 1, a 2-in-10 chance per check.
            int value = UnityEngine.Random.Range(0, 10);
            if (value <= 1)
            {
                SetIdleAskCoolDown(DealerAnimatorController.IDLE_ASK_DONE_COOLDOWN);
                CallDealerAsk();
            }
            SetIdleAskCoolDown(DealerAnimatorController.IDLE_ASK_COOLDOWN);
        }

        // check to see if the dealer animations are done for a single deal 
        // to distribute card to all players
        if (!this.idleActive &&
            dealerDealStateHash.Contains(this.currentBaseState.nameHash) &&
            this.currentBaseState.normalizedTime > 0.6f && 
            this.currentBaseState.nameHash != this.currentNameHash)
        {
            if (GameManager.Instance.GetGame() != null)
            {
                // Fires once per deal state: entering deal_02 after deal_03, say, calls this at
                // just over 60% progress, then currentNameHash becomes deal_02's hash and later
                // frames of deal_02 fail the last condition.
                GameManager.Instance.GetGame().SetDealCard();
            }
            this.currentNameHash = this.currentBaseState.nameHash;
        }
    }

    /// <summary>
    /// Only destroys; the list keeps its entries, and Unity's overloaded null check skips bubbles
    /// already destroyed.
    /// </summary>
    public void DestroyAllChatBubbles()
    {
        foreach(GameObject obj in this.chatBoxes)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }
    }

    /// <summary>
    /// Uses realtimeSinceStartup, so the cooldown keeps running while Time.timeScale is 0.
    /// </summary>
    private void SetIdleAskCoolDown(float duration)
    {
        this.askEndTime = Time.realtimeSinceStartup + duration;
    }

    private bool HasAskCoolDownExpired()
    {
        return Time.realtimeSinceStartup > this.askEndTime;
    }
	
    // this method allows any player to trigger whichever dealer action
    // they would like to from any animation
    public void DoDealerAnimation(string action, object data = null, Action callbackOnComplete = null)
    {
        // Clears an expression trigger left set by an earlier request that the Animator never
        // consumed.
        this.ResetTriggers(EXPRESSION_START);
        // Requests that arrive while the dealer is busy are dropped, except a deal, which forces
        // the dealer back to idle instead of animating.
        if (this.idleActive)
        {
            // A null callback leaves any earlier stored callback in place, to be run when this
            // action returns to idle.
            if (callbackOnComplete != null)
            {
                this.callBackToCall = callbackOnComplete;
            }
            switch (action)
            {
                case DEALER_CHAT:
                    this.DoChat(data);
                    break;
                case DEALER_CLAP:
                    this.DoClap(data);
                    break;
                case DEALER_DEAL:
                    this.DoDeal(data);
                    break;
                case DEALER_KISS:
                    this.DoKiss(data);
                    break;
                case DEALER_LCB:
                    this.DoLCB(data);
                    break;
                case DEALER_MAX_POT:
                    this.DoMaxPot();
                    break;
                case DEALER_SIDESHOW_REQ:
                    this.DoSideshowRequest(data);
                    break;
                case DEALER_SIDESHOW_WIN:
                    this.DoSideshowWin(data);
                    break;
                case DEALER_DEAL_FLEXI:
                    // Started by name rather than by IEnumerator so that ReloadDealer can stop it
                    // by the same name.
                    StartCoroutine("DoDealFlexi", data);
                    break;
                case DEALER_SAD:
                case DEALER_NEGATIVE:
                case DEALER_POSITIVE:
                case DEALER_WINK:
                case DEALER_VENGEFUL:
                case DEALER_ASKING:
                    this.DoExpression(action, data);
                    break;
                case DEALER_SLAP:
                    this.DoStaticAction(DEALER_SLAP_ENTRY, DEALER_SLAP);
                    break;
                case DEALER_CHAPPAL:
                    this.DoStaticAction(DEALER_CHAPPAL_ENTRY, DEALER_CHAPPAL);
                    break;
            }
        }
        else if (action == DEALER_DEAL)
        {
            // ReloadDealer sets the same flag, forces idle, removes the latest bubble and stops
            // any running flexi deal.
            GameManager.Instance.GetGame().overRideDealCard = true;
            this.ReloadDealer();
        }
    }

    private void CallDealerAsk()
    {
        int index = UnityEngine.Random.Range(0, DealerChatResponses.DEALER_ASK_MESSAGE.Count);
        // Goes through DoDealerAnimation, so the ask plays only if the dealer is idle; the chosen
        // line becomes the bubble text through DoExpression.
        DoDealerAnimation(DEALER_ASKING, DealerChatResponses.DEALER_ASK_MESSAGE[index], null);
    }

    /// <summary>
    /// Runs the callback at most once, then clears it and checkCallBack so later idle frames do
    /// nothing.
    /// </summary>
    private void CallBackOnActionComplete()
    {
        if (this.callBackToCall != null)
        {
            this.callBackToCall();
            this.callBackToCall = null;
        }
        this.checkCallBack = false;
    }

    /// <summary>
    /// Sets the clip trigger before the start trigger and arms checkCallBack, so the next idle
    /// frame seen by Update completes the action.
    /// </summary>
    public void SetStartState(string startState, string state)
    {
        this.SetState(state);
        this.animator.SetTrigger(startState);
        this.checkCallBack = true;
    }

    public void SetState(string state)
    {
        this.animator.SetTrigger(state);
    }

    public void ResetTriggers(string state)
    {
        this.animator.ResetTrigger(state);
    }

    /// <summary>
    /// data is either null, for the single hukam deal, or a Dictionary&lt;int, Player&gt; that must
    /// contain keys 1 to 5.
    /// </summary>
    public void DoDeal(object data)
    {
        if (data == null)
        {
            this.DoHukamDealCardAnimation();
        }
        else
        {
            Dictionary<int, Player> players = (Dictionary<int, Player>)data;
            // Animator triggers stay set until consumed or reset, so clearing the start trigger
            // and all five seat triggers keeps a leftover one from choosing the wrong clip.
            this.ResetTriggers(DEAL_ANIMATION_START);
            for (int i = 0; i < DEAL_ANIMATIONS.Length; i++)
            {
                this.ResetTriggers(DEAL_ANIMATIONS[i]);
            }
            // Seats are numbered 1 to 5 and the array is 0-based: seat 3 at j = 2 uses deal_03.
            // Players with seatPos -1 or not active in the game get no trigger.
            for (int j = 0; j < 5; j++)
            {
                Player player = players[j + 1];
                if (player.seatPos != -1 && player.IsActiveInGame())
                {
                    this.SetStartState(DEAL_ANIMATION_START, DEAL_ANIMATIONS[j]);
                }
            }
        }
    }

    private void DoHukamDealCardAnimation()
    {
        this.ResetTriggers(DEAL_ANIMATION_START);
        // Index 2 always plays deal_03.
        this.SetStartState(DEAL_ANIMATION_START, DEAL_ANIMATIONS[2]);
    }

    /// <summary>
    /// Deals three times to each present, seated, active seat in order 1 to 5, one animation at a
    /// time; with seats 2 and 4 active it plays deal_02 three times, then deal_04 three times.
    /// Missing keys and null players are skipped.
    /// </summary>
    public IEnumerator DoDealFlexi(object data)
    {
        Dictionary<int, Player> players = (Dictionary<int, Player>)data;
        this.ResetTriggers(DEAL_ANIMATION_START);
        for (int index = 0; index < DEAL_ANIMATIONS.Length; index++)
        {
            this.ResetTriggers(DEAL_ANIMATIONS[index]);
        }
        for (int i = 1; i <= 5; i++)
        {
            if (players.ContainsKey(i))
            {
                Player player = players[i];
                if (player != null && player.seatPos != -1 && player.IsActiveInGame())
                {
                    for (int j = 0; j < 3; j++)
                    {
                        this.SetStartState(DEAL_ANIMATION_START, DEAL_ANIMATIONS[i-1]);
                        yield return null; // wait for current deal animation to start
                        // Loops until Update has seen the dealer back in dealer_idle; the fake
                        // idle state does not end this wait.
                        while (this.currentBaseState.nameHash != this.dealerIdleHash)
                        {
                            yield return null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// data must be a boxed int seat from 1 to 5; 4, for example, plays clap_04.
    /// </summary>
    public void DoClap(object data)
    {
        this.ResetTriggers(CLAP_ANIMATION_START);
        for (int i = 0; i < CLAP_ANIMATIONS.Length; i++)
        {
            this.ResetTriggers(CLAP_ANIMATIONS[i]);
        }
        int idVal = (int)data;
        this.SetStartState(CLAP_ANIMATION_START, CLAP_ANIMATIONS[idVal - 1]);
    }

    /// <summary>
    /// action is compared in lower case, so mixed-case names also set the flags; either flag stops
    /// Update from rolling idle asks.
    /// </summary>
    public void DoContinue(string action)
    {
        if (action.ToLower() == DEALER_SMOKE)
        {
            this.smokePrefabActive = true;
        }
        else if (action.ToLower() == DEALER_WHISKEY)
        {
            this.whiskeyPrefabActive = true;
        }

        this.ResetTriggers(DEALER_ACTION_CONTINUE);
        this.SetState(DEALER_ACTION_CONTINUE);
    }

    /// <summary>
    /// data must be a boxed int seat from 1 to 5, mapped to index seat - 1.
    /// </summary>
    public void DoSideshowRequest(object data)
    {
        this.ResetTriggers(SIDESHOW_REQUEST_ANIMATION_START);
        for (int i = 0; i < SIDESHOW_REQUEST_ANIMATIONS.Length; i++)
        {
            this.ResetTriggers(SIDESHOW_REQUEST_ANIMATIONS[i]);
        }
        int idVal = (int)data;
        this.SetStartState(SIDESHOW_REQUEST_ANIMATION_START, SIDESHOW_REQUEST_ANIMATIONS[idVal - 1]);
    }

    /// <summary>
    /// Same seat rule as the request: data is a boxed int 1 to 5, so 2 plays ss_win_02.
    /// </summary>
    public void DoSideshowWin(object data)
    {
        this.ResetTriggers(SIDESHOW_WIN_ANIMATION_START);
        for (int i = 0; i < SIDESHOW_WIN_ANIMATIONS.Length; i++)
        {
            this.ResetTriggers(SIDESHOW_WIN_ANIMATIONS[i]);
        }
        int idVal = (int)data;
        this.SetStartState(SIDESHOW_WIN_ANIMATION_START, SIDESHOW_WIN_ANIMATIONS[idVal - 1]);
    }

    public void DoKiss(object data)
    {
        this.ResetTriggers(KISS_ANIMATION_START);
        for (int i = 0; i < KISS_ANIMATIONS.Length; i++)
        {
            this.ResetTriggers(KISS_ANIMATIONS[i]);
        }
        // data must be a Dictionary<string, object> holding an int "position" of 1 to 5 and a
        // string "name", which goes into the thank-you text.
        Dictionary<string, System.Object> dictionary = (Dictionary<string, System.Object>)data;
        int position = (int)dictionary["position"];
        string name = (string)dictionary["name"];
        this.SetStartState(KISS_ANIMATION_START, KISS_ANIMATIONS[position - 1]);
        this.ShowDealerText("Thanks " + name + "!");
    }

    // to play kiss sound from event
    public void DoKissSound()
    {
        SoundManager.Instance.PlaySound("sfx/TipKiss");
    }

    /// <summary>
    /// Returns without animating when the message is a user message that is not a recognised quick
    /// chat; otherwise the dealer talks and the reply or the given text is stored for the bubble.
    /// </summary>
    public void DoChat(object data)
    {
        DealerChatController chatController = new DealerChatController();
        chatController.InitQCResponses();
        bool shouldReply = chatController.CheckForChatResponse(data);
        if (!shouldReply)
        {
            return;
        }

        this.ResetTriggers(CHAT_ANIMATION_START);
        this.ResetTriggers(CHAT_ANIMATION);

        this.SetStartState(CHAT_ANIMATION_START, CHAT_ANIMATION);

        // CheckForChatResponse has already ruled out an unknown quick chat, so DoAnimation returns
        // reply text here rather than null.
        string msg = chatController.DoAnimation(data);

        this.ShowDealerText(msg);
    }

    /// <summary>
    /// action is itself the clip trigger, such as dealer_wink, and data must be the string shown in
    /// the bubble.
    /// </summary>
    public void DoExpression(string action, object data)
    {
        this.ResetTriggers(EXPRESSION_START);
        this.ResetTriggers(action);

        this.SetStartState(EXPRESSION_START, action);

        string msg = (string)data;

        this.ShowDealerText(msg);
    }

    /// <summary>
    /// Used for slap and chappal, which show no text.
    /// </summary>
    public void DoStaticAction(string startState, string action)
    {
        this.ResetTriggers(startState);
        this.ResetTriggers(action);

        this.SetStartState(startState, action);
    }

    public void DoMaxPot()
    {
        this.ResetTriggers(MAXPOT_ANIMATION_START);
        this.ResetTriggers(MAXPOT_ANIMATION);

        this.SetStartState(MAXPOT_ANIMATION_START, MAXPOT_ANIMATION);
    }

    public void DoLCB(object data)
    {
        this.ResetTriggers(LCB_ANIMATION_START);
        this.ResetTriggers(LCB_ANIMATION);

        this.SetStartState(LCB_ANIMATION_START, LCB_ANIMATION);

        string msg = (string)data;

        this.ShowDealerText(msg);
    }

    /// <summary>
    /// Only stores the text and chooses the prefab; nothing appears until ShowChatBubble runs.
    /// Messages longer than 30 characters use the larger LCB box, so a 35-character line gets
    /// chatBoxDealerLCB.
    /// </summary>
    public void ShowDealerText(string message)
    {
        this.text = message;
        this.dealerChatBoxPrefab = this.chatBoxDealer;
        if (message.Length > 30)
        {
            this.dealerChatBoxPrefab = this.chatBoxDealerLCB;
        }
    }

    /// <summary>
    /// Needs ShowDealerText to have run first, since it reads the stored prefab and text. The
    /// bubble is parented under the UI Root object, placed at the prefab's own local position and
    /// tracked in chatBoxes so Update can clear it.
    /// </summary>
    public void ShowChatBubble()
    {
        GameObject uiRoot = GameObject.Find("UI Root");

        this.go = NGUITools.AddChild(uiRoot, this.dealerChatBoxPrefab);
        this.go.transform.localPosition = this.dealerChatBoxPrefab.transform.localPosition;
        this.go.GetComponentInChildren<UILabel>().text = this.text;
        this.go.SetActive(true);
        this.chatBoxes.Add(this.go);
    }

    /// <summary>
    /// Removes only the most recently shown bubble; older ones stay until Update clears them on
    /// idle.
    /// </summary>
    public void DisableChatBubble()
    {
        if (this.go != null)
        {
            this.chatBoxes.Remove(this.go);
            GameObject.Destroy(this.go);
        }
    }

    public void ReloadDealer()
    {
        GameManager.Instance.GetGame().overRideDealCard = true;

        this.SetState("force_idle");
        this.DisableChatBubble();
        // Stopping by string name only affects coroutines started by string, which is how
        // DoDealFlexi is started in DoDealerAnimation.
        this.StopCoroutine("DoDealFlexi");
    }

    /// <summary>
    /// Matches the action name exactly, and other names do nothing. The flag it sets suppresses
    /// idle asks until DoExitAnimation clears it.
    /// </summary>
    public void DoEntryAnimation(string action)
    {
        switch (action)
        {
            case DEALER_SMOKE:
                int smokeIndex = UnityEngine.Random.Range(0, DealerChatResponses.DEALER_SMOKE_ENTRY_RESPONSE.Count);
                ShowDealerText(DealerChatResponses.DEALER_SMOKE_ENTRY_RESPONSE[smokeIndex]);
                this.SetState(DEALER_ANIMATION_START);
                this.smokePrefabActive = true;
                break;
            case DEALER_WHISKEY:
                int whiskeyIndex = UnityEngine.Random.Range(0, DealerChatResponses.DEALER_WHISKEY_ENTRY_RESPONSE.Count);
                ShowDealerText(DealerChatResponses.DEALER_WHISKEY_ENTRY_RESPONSE[whiskeyIndex]);
                this.SetState(DEALER_ANIMATION_START);
                this.whiskeyPrefabActive = true;
                break;
        }
    }

    /// <summary>
    /// Ignored unless idle, so both gift flags stay set while an action plays.
    /// </summary>
    public void DoExitAnimation()
    {
        if (this.idleActive)
        {
            this.SetState(DEALER_EXIT_PREFAB);
            this.smokePrefabActive = false;
            this.whiskeyPrefabActive = false;
        }
    }

    /// <summary>
    /// Sets both triggers in the same frame, so the Animator sees restart_animation and
    /// entry_animation together.
    /// </summary>
    public void RestartAnimation()
    {
        this.SetState(DEALER_RESTART);
        this.SetState(DEALER_ANIMATION_START);
    }

    public void DealerWhiskeySound()
    {
        SoundManager.Instance.PlaySound("sfx/DealerWhiskey");
    }

    public void DealerSmokeSound()
    {
        SoundManager.Instance.PlaySound("sfx/DealerSmoke");
    }

    /// <summary>
    /// Checks smoke first, so if both flags are set only the ash tray is shown.
    /// </summary>
    public void EnableStaticGiftObject()
    {
        if (this.smokePrefabActive)
        {
            SmokeController controller = GameManager.Instance.GetGame().dealer.gift.GetComponent<SmokeController>();
            if (controller != null)
            {
                controller.DisplayAshTrayWithCig();
            }
        }
        else if (this.whiskeyPrefabActive)
        {
            WhiskeyController controller = GameManager.Instance.GetGame().dealer.gift.GetComponent<WhiskeyController>();
            if (controller != null)
            {
                controller.DisplayWhiskeyGlass(true);
            }
        }
    }

    public void DisableWhiskeyGlass()
    {
        WhiskeyController controller = GameManager.Instance.GetGame().dealer.gift.GetComponent<WhiskeyController>();
        if (controller != null)
        {
            controller.DisplayWhiskeyGlass(false);
        }
    }

    public void DisableCigarette()
    {
        SmokeController controller = GameManager.Instance.GetGame().dealer.gift.GetComponent<SmokeController>();
        if (controller != null)
        {
            controller.DisplayEmptyAshTray();
        }
    }
}
