/*
 * Abstract Unity base for one seat at a card table. It holds the player's identity, statistics and
 * state parsed from JSON, and drives the seat's visual effects. Timed effects follow one pattern:
 * StartParticleAnimation activates an effect object and starts a coroutine that waits, removes the
 * banner, runs an optional callback, hides the object and may advance PrivateGameManager's
 * game-change state. Card animations choose a CardsController transition from the previous state
 * and the current State. Subclasses supply the abstract betting, status and data members, and
 * picture loading and the purchase animation run as coroutines on this component.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

public abstract class Player : MonoBehaviour
{
    protected User meUser;

    public string uid;
    public string name;
    [HideInInspector] public string pic;
    [HideInInspector] public double betAmt;
    [HideInInspector] public double chipsWon;
    [HideInInspector] public double chipsLost;
    [HideInInspector] public uint handsPlayed;
	[HideInInspector] public uint handsWon;
	[HideInInspector] public PlayerState state;
	/// <summary>
	/// Stays -1 until Init copies the "pos" value from the player JSON.
	/// </summary>
	public int seatPos = -1;
    protected GameObject gift;
    public UIWidget giftContainer;
    public UISprite invite_icon;
    public UISprite player_status;
    public UISprite playerPicHolder;
    public UITexture playerPic;
    public UISprite join_arrow;
    public UISprite outer_ring;
    public CardsController cards;
    public UILabel statusLbl;
    public Animator chipsAnim;
    public UIWidget playerWidget;
    public PlayerTimer playerTimer;
    public ChatBox chatBox;
	public GameObject packPanel;
	public GameObject iapParticleEffects;
	public GameObject profilePanel;
	public string playerChatColor;
    public UISprite playerBanner;
    public UILabel playerBannerStatus;
    public UISprite JumpOverlay;
    protected FTUEState FtueSate;
    public GameObject joinVfxPrefab;
    public GameObject sideshowPendingVfxPrefab;
    public GameObject sideshowWonVfxPrefab;
    public GameObject gameWonVfxPrefab;
    public GameObject particleEffects;
    public SideshowController sideShowDialog;
    protected bool isSetup;
	public uint spectatorTurn;

    /// <summary>
    /// Tint for a pending sideshow ring; the green and red colors are passed in as decision
    /// results, and red alone selects the "Sideshow Rejected" banner text.
    /// </summary>
    private Color glowRingYellow = new Color(1, 0.59F, 0,      1);
    public Color glowRingGreen  = new Color(0, 0.86F, 0.59F, 1);
    public Color glowRingRed    = new Color(1, 0,                   0      , 1);
    /// <summary>
    /// Only ResetStatus writes this here, setting it back to true.
    /// </summary>
    public bool winAnimationDone = true;
	 

    public JUMPTPState jumptpState = JUMPTPState.JUMPTP_PLAYED;
    protected string playerStatusText = string.Empty;
    /// <summary>
    /// Cleared when the purchase animation starts and set again only after its coroutine finishes.
    /// </summary>
    protected bool shouldUpdateStatus = true;
    protected ChipTweener chipTweener;
	 

    /// <summary>
    /// Forwards a tap on this seat to the current game object as an "OnTapPlayer" message carrying
    /// this seat's GameObject; when no game exists the tap is dropped.
    /// </summary>
    void OnClick()
    {
        Util.Log("Tapped on " + gameObject.name);
        if(GameManager.Instance.GetGame() == null)
        {
            return;
        }

        GameManager.Instance.GetGame().SendMessage("OnTapPlayer", gameObject);
    }

    public abstract bool RemoveBetAmount(double amount);
    public abstract bool HasBetAmount(double amount);
    public abstract void DoAction(Message msg, object data = null);
    public abstract void DoWinAction(JsonData input);
    public abstract void UpdateStatus(JsonData player, bool init = false);
    public abstract void UpdateData(JsonData player);
    public abstract void Reload();
    public abstract bool IsInitialized();
    public abstract void Reset();
    public abstract void SetCards();
    public abstract void DoStatusAmountAnim(double currentAmount, double prevChipsAmount, bool shouldWait = true);
    public abstract void SetUserData(JsonData data);
    public abstract void UpdateUserData();

    public abstract string Name { get; set; }
    public abstract PlayerState State { get; set; }

    public virtual void DoBetAnimation(bool same)
    {
        // Deactivating and then reactivating the chip animator's object lets the chip animation
        // start again from the beginning on every bet.
        chipsAnim.gameObject.SetActive(false);

        if(same)
        {
            SoundManager.Instance.PlaySound("sfx/MinBet");
        }
        else
        {
            SoundManager.Instance.PlaySound("sfx/MaxBet");
        }


        chipsAnim.gameObject.SetActive(true);
    }

    /// <summary>
    /// The banner shown here is hidden again when the particle coroutine finishes, so it stays up
    /// for the same number of seconds as the effect.
    /// </summary>
    public virtual void DoWinAnimation(uint seconds = 3)
    {
        SoundManager.Instance.PlaySound("sfx/Win");
        if (playerBanner != null)
        {
            playerBanner.gameObject.SetActive(true);
            playerBannerStatus.text = "WINNER";
        }
        else
        {
            Util.LogError("in player do win animation, banner is null");
        }

         
        StartParticleAnimation(gameWonVfxPrefab, seconds);
        

    }

    /// <summary>
    /// Does the side show win animation.
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public virtual void DoSideShowWinAnimation(uint seconds, System.Action CreateNewTableInJumpTP = null)
    {
        // The optional callback is passed through and runs after the wait, once the banner is gone
        // but before the effect object is hidden.
        playerBanner.gameObject.SetActive(true);
        playerBannerStatus.text = "Sideshow Won";
        if (CreateNewTableInJumpTP != null)
        {
            UnityEngine.Debug.LogError("side show Particle");
        }
        StartParticleAnimation(sideshowWonVfxPrefab, seconds, CreateNewTableInJumpTP);
    }

    public virtual void StopSideShowAnimation()
    {
        StopSideShowPendingAnimation();
    }

    /// <summary>
    /// The banner text changes only when the banner is already showing; any color other than
    /// glowRingRed reads as accepted. The pending ring is slowed to 0.3 of its normal speed and
    /// tinted with the result color.
    /// </summary>
    public virtual void DoSideShowDecisionAnimation(Color result)
    {

        if (playerBanner.gameObject.activeSelf)
        {
            if (result == glowRingRed)
            {
                playerBannerStatus.text = "Sideshow Rejected";
            }
            else
            {
                playerBannerStatus.text = "Sideshow Accepted";
            }
        }
       sideshowPendingVfxPrefab.GetComponent<Animation>()[sideshowPendingVfxPrefab.GetComponent<Animation>().clip.name].normalizedSpeed = 0.3F;
       sideshowPendingVfxPrefab.GetComponent<UISprite>().color = result;

    }

    /// <summary>
    /// The join effect plays only when no game-change animation is running or the current one has
    /// ended.
    /// </summary>
    public virtual void DoJoinAnimation(uint seconds = 3)
    {
		if (PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_NONE || PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_END)
		{
        StartParticleAnimation(joinVfxPrefab, seconds);
    }
    }

    /// <summary>
    /// With seconds = 3, the object becomes active now and is hidden about three seconds later by
    /// the coroutine started on this component.
    /// </summary>
    protected void StartParticleAnimation(GameObject prefab, uint seconds, System.Action CreateNewTableInJumpTP = null )
    {
        prefab.gameObject.SetActive(true);
        StartCoroutine(StopParticleAnimation(prefab, seconds, CreateNewTableInJumpTP));
    }

    /// <summary>
    /// Order matters: the banner is removed first, then the callback runs, then the effect is
    /// hidden. If a reload is in progress while the game-change state waits on the win, it is
    /// advanced to the chat stage.
    /// </summary>
    protected virtual IEnumerator StopParticleAnimation(GameObject go, uint seconds, System.Action CreateNewTableInJumpTP = null)
    {
        yield return new WaitForSeconds(seconds);
        RemoveBanner();
        if (CreateNewTableInJumpTP != null)
        {
            CreateNewTableInJumpTP.Invoke();
        }
        go.gameObject.SetActive(false); 
		if (PrivateGameManager.Instance.ReloadInProgress == true && PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_WINWAIT)
		{
			PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_CHAT_START;
		}
    }

    protected virtual IEnumerator DisableSideShowAnimation()
    {
        yield return new WaitForSeconds(1);
        StopSideShowPendingAnimation();
    }

    /// <summary>
    /// Clears the cards and then reuses the join effect for leaving.
    /// </summary>
    protected void DoLeaveAnimation(uint seconds = 3)
    {
        cards.RemoveCards();
        StartParticleAnimation(joinVfxPrefab, seconds);
    }

    /// <summary>
    /// Resets the ring to yellow at full speed, which undoes the slowed tint left by
    /// DoSideShowDecisionAnimation, then shows the "Sideshow Requested" banner and plays the
    /// animation.
    /// </summary>
    protected virtual void StartSideShowPendingAnimation()
    {
        Util.SetActive(sideshowPendingVfxPrefab, true);
        sideshowPendingVfxPrefab.GetComponent<UISprite>().color = glowRingYellow;
        sideshowPendingVfxPrefab.GetComponent<Animation>()[sideshowPendingVfxPrefab.GetComponent<Animation>().clip.name].normalizedSpeed = 1;
        playerBanner.gameObject.SetActive(true);
        playerBannerStatus.text = "Sideshow Requested";
        sideshowPendingVfxPrefab.GetComponent<Animation>().Play();
    }

    public virtual void StopSideShowPendingAnimation()
    {
        // Unity's overloaded bool check is false for a destroyed component, so the banner is only
        // touched while this seat still exists. The pending effect is switched off in every case.
        if (this)
        {
            if (playerBanner)
            {
                if (playerBanner.gameObject.activeSelf)
                {
                    RemoveBanner();
                }
            }
        }
        Util.SetActive(sideshowPendingVfxPrefab, false);
    }

    /// <summary>
    /// Hides all four effect objects at once; the banner is left as it is.
    /// </summary>
    protected virtual void StopAllAnimations()
    {
        Util.SetActive(sideshowPendingVfxPrefab, false);
        Util.SetActive(sideshowWonVfxPrefab, false);
        Util.SetActive(joinVfxPrefab, false);
        Util.SetActive(gameWonVfxPrefab, false);
    }


    protected virtual void RemoveBanner()
    {
        playerBanner.gameObject.SetActive(false);
        // In "flexi" games the game object is told that the sideshow animation is gone each time
        // the banner is removed.
        if (GameManager.Instance.GType == "flexi")
        {
            GameFlexi game = (GameFlexi)(GameManager.Instance.GetGame());
            game.SideShowAnimDeactivated();
        }
    }

    public void ShowText(string text, float duration = 2)
    {
        chatBox.ShowText(text, duration);
    }
	

    /// <summary>
    /// Maps State to the short label shown on the seat. Spectators and joining players show their
    /// name, while unknown or unlisted states fall through to "Invite".
    /// </summary>
    protected string GetStatus()
    {
        switch (State)
        {
            case PlayerState.PLAYER_STATE_BLIND:
                return "Blind";
            case PlayerState.PLAYER_STATE_SPECTATOR:
                return Name;
            case PlayerState.PLAYER_STATE_JOINING:
                return Name;
            case PlayerState.PLAYER_STATE_SEEN:
                return "Chaal";
            case PlayerState.PLAYER_STATE_PACKED:
                return "Packed";
            default:
                return "Invite";
        }
    }

    public virtual void UpdateCards(JsonData cardsData, bool updateUi = true)
    {
        cards.UpdateCards(cardsData, updateUi);
    }

    /// <summary>
    /// Null or empty JSON leaves every field unchanged. Fields are assigned in order, so a missing
    /// key or mistyped value stops at that point: earlier fields keep their new values, later ones
    /// keep their old values, and the exception is only logged.
    /// </summary>
    public virtual void Init(JsonData player)
    {
        if (player == null || player.Count <= 0)
            return;
        try
        {
            // Counts are read as int and then cast to uint without a range check, so in the
            // default unchecked context a value of -1 would become 4294967295.
            handsPlayed = (uint)(int)player["php"];
            handsWon = (uint)(int)player["phw"];
            chipsLost = Util.GetDoubleFromJsonData(player["pcl"]);
            chipsWon = Util.GetDoubleFromJsonData(player["pcw"]);
            uid = (string)player["uid"];
            name = (string)player["name"];
            pic = (string)player["pic"];
            // Enum fields are cast straight from integers, so the numeric values sent must match
            // the declaration order of each enum.
            state = (PlayerState)(int)player["ps"];
            seatPos = (int)player["pos"];
            FtueSate = (FTUEState)(int)player["ftue"];
			jumptpState = (JUMPTPState)(int)player["jtps"];			 

        }
        catch (Exception ex)
        {
            Util.LogException(ex);
        }
    }

    /// <summary>
    /// startTime is handed to the timer unchanged, which lets a turn that is already in progress
    /// resume part way through.
    /// </summary>
    public virtual void StartTurn( float startTime = 0)
    {
        playerTimer.StartTimer(startTime);
    }

    public virtual void StopTurn(bool isBackground = false)
    {
        playerTimer.StopTimer(isBackground);
    }

    /// <summary>
    /// A seat counts as occupied for blind, seen, packed and spectator players, but not for joining
    /// or unknown ones. The last test reads the state field directly, while the others go through
    /// the State property.
    /// </summary>
    public virtual bool IsOnTable()
    {
        if (State == PlayerState.PLAYER_STATE_BLIND ||
            State == PlayerState.PLAYER_STATE_SEEN ||
            State == PlayerState.PLAYER_STATE_PACKED ||
            state == PlayerState.PLAYER_STATE_SPECTATOR )
            return true;

        return false;
    }

    /// <summary>
    /// True for anyone dealt into the current hand, including players who have packed.
    /// </summary>
    public virtual bool IsInGame()
    {
        if (State == PlayerState.PLAYER_STATE_BLIND ||
            State == PlayerState.PLAYER_STATE_SEEN ||
            State == PlayerState.PLAYER_STATE_PACKED)
            return true;

        return false;
    }

    /// <summary>
    /// True only for players still contesting the hand, either blind or seen.
    /// </summary>
    public virtual bool IsActiveInGame()
    {
        if (State == PlayerState.PLAYER_STATE_BLIND ||
            State == PlayerState.PLAYER_STATE_SEEN)
            return true;

        return false;
    }

    public void ResetStatus()
    {
        winAnimationDone = true;
    } 

    public virtual void ResetCards()
    {
        Util.Log("Resetting cards...");
        cards.ShowCards(false);
    }

    /// <summary>
    /// A load starts only when the picture object is inactive, so repeated show calls do not
    /// restart it. Hiding the picture also drops the texture reference.
    /// </summary>
    public virtual void ShowPic(bool show)
    {
        if(show)
        {
            if(!playerPic.gameObject.activeSelf)
            {
                Util.SetActive(playerPic.gameObject, true);
				StartCoroutine(CommonBehavior.Instance.LoadPicToUITexureWC(pic, PicLoadCallback));
            }
        } 
        else
        {
            Util.SetActive(playerPic.gameObject, false);
            playerPic.mainTexture = null;
        }
    }

    /// <summary>
    /// Uses the cached texture when the load has put one there; otherwise it starts another load
    /// with itself as the callback, so it keeps retrying until the cache returns a texture.
    /// </summary>
    private void PicLoadCallback()
    {
		if (CommonBehavior.Instance.GetPicFromTexCache(pic) != null)		
		{
			playerPic.mainTexture = CommonBehavior.Instance.GetPicFromTexCache(pic); 
		}
		else
		{
			StartCoroutine(CommonBehavior.Instance.LoadPicToUITexureWC(pic, PicLoadCallback));
		}

       
    }
 

    /// <summary>
    /// Compared with UpdateCardAnimation, this variant plays SeenToPack before dealing again on a
    /// seen-to-blind change and resets the cards for an unknown previous state with no matching
    /// target. Other unmatched transitions do nothing and are not logged.
    /// </summary>
    public virtual void UpdateCardAnimationV0(PlayerState prevState)
    {
        // The log prints the state field, while the branches below compare against the State
        // property.
        Util.Log("Updating card for player - " + uid + " - " + prevState + " - " + state);

        switch (prevState)
        {
            case PlayerState.PLAYER_STATE_BLIND:
                {
                    if (State == PlayerState.PLAYER_STATE_SEEN)
                    {
                        cards.BlindToSeen();
                    }
                    else if (State == PlayerState.PLAYER_STATE_PACKED)
                    {
                        Util.Log("fanout 1");
                        cards.BlindToPack();
                    }
                }
                break;

            case PlayerState.PLAYER_STATE_SEEN:
                {
                    if (State == PlayerState.PLAYER_STATE_PACKED)
                    {
                        cards.SeenToPack();
                    }
                    else if (State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        cards.SeenToPack();
                        Util.Log("fanout 2");
                        cards.DealToBlind();
                    }
                }
                break;

            case PlayerState.PLAYER_STATE_PACKED:
                {
                    if (State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        Util.Log("fanout 3");
                        cards.DealToBlind();
                    }
                }
                break;

            case PlayerState.PLAYER_STATE_SPECTATOR:
                {
                    if (State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        Util.Log("fanout 4");
                        cards.DealToBlind();
                    }
                }
                break;

            case PlayerState.PLAYER_STATE_UNKNOWN:
                {
                    if (State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        Util.Log("fanout 5");
                        cards.DealToBlind();
                    }
                    else if (State == PlayerState.PLAYER_STATE_SEEN)
                    {
                        cards.BlindToSeen();
                    }
                    else if (State == PlayerState.PLAYER_STATE_PACKED)
                    {
                        cards.BlindToPack();
                    }
                    else
                    {
                        ResetCards();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Chooses a card transition from the previous state and the new State. For example, going from
    /// BLIND to SEEN plays BlindToSeen, and going from PACKED to BLIND deals a fresh blind hand.
    /// Unmatched pairs are only logged, and a previous state of joining has no case at all.
    /// </summary>
    public virtual void UpdateCardAnimation(PlayerState prevState)
    {
        Util.Log("Updating card for player - " + uid + " - " + prevState + " - " + state);

        switch(prevState)
        {
            case PlayerState.PLAYER_STATE_BLIND:
                {
                    if(State == PlayerState.PLAYER_STATE_SEEN)
                    {
                        cards.BlindToSeen();
                    }
                    else if (State == PlayerState.PLAYER_STATE_PACKED)
                    {
                        cards.BlindToPack();
                    }
                    else
                    {
                        Util.Log("In else of prev state blind"); 
                    }
                }
                break;
            
            case PlayerState.PLAYER_STATE_SEEN:
                {
                    if(State == PlayerState.PLAYER_STATE_PACKED)
                    {
                        cards.SeenToPack();
                    }
                    else if(State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        // A seen-to-blind change, which means a new hand, deals again directly
                        // without first collapsing the seen cards.
                        cards.DealToBlind();
                    }
                    else
                    {
                        Util.Log("In else of prev state seen"); 
                    }
                }
                break;
            
            case PlayerState.PLAYER_STATE_PACKED:
                {
                    if (State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        cards.DealToBlind();
                    }
                    else
                    {
                        Util.Log("In else of prev state packed"); 
                    }
                }
                break;
            
            case PlayerState.PLAYER_STATE_SPECTATOR:
                {
                    if (State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        cards.DealToBlind();
                    }
                    else
                    {
                        Util.Log("In else of prev state spectator"); 
                    }
                }
                break;
            
            // An unknown previous state is treated as if the cards were blind, so SEEN and PACKED
            // use the blind-based transitions.
            case PlayerState.PLAYER_STATE_UNKNOWN:
                {
                    if (State == PlayerState.PLAYER_STATE_BLIND)
                    {
                        cards.DealToBlind();
                    }
                    else if (State == PlayerState.PLAYER_STATE_SEEN)
                    {
                        cards.BlindToSeen();
                    }
                    else if (State == PlayerState.PLAYER_STATE_PACKED)
                    {
                        cards.BlindToPack();
                    }
                    else
                    {
                        Util.Log("In else of prev state unknown"); 
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Creates the gift under the container, fills in the image for "generic_" prefabs, names the
    /// instance after this player's uid and copies the prefab's local transform. Items listed in
    /// GIFT_NO_DISPLAY are created but not kept as the current gift, so the earlier gift stays and
    /// the new instance is not tracked here.
    /// </summary>
    public virtual void DisplayGift(string item)
    {
        GameObject g = null;
        GameObject prefab = GiftManager.Instance.GetPrefabFromResources(item, gameObject.name);
        g = NGUITools.AddChild(giftContainer.gameObject, prefab);
        if (g.name.Contains("generic_"))
        {
            g.GetComponentInChildren<UITexture>().mainTexture = GiftManager.Instance.GetGiftImage(item);
        }
        g.name = uid;
        g.transform.localScale = prefab.transform.localScale;
        g.transform.localPosition = prefab.transform.localPosition;
        g.transform.localRotation = prefab.transform.localRotation;
        if (!GiftManager.GIFT_NO_DISPLAY.Contains(item))
        {
            // Only one displayed gift is kept per seat, so the previous one is destroyed before
            // the new one replaces it.
            if (gift != null)
                GameObject.Destroy(gift);
            gift = g;
        }
    }

    /// <summary>
    /// Puts playerChatColor directly in front of the message with no separator.
    /// </summary>
    public string GetFormattedString(string msg)
    {
        return string.Format("{0}{1}", playerChatColor, msg);
    }

    public virtual void PlayerShowIAPAnimation(double amount = 0, System.Action<double> callback = null, System.Action<JsonData> callback2 = null, JsonData data = null)
    {
		// Status updates stay off until the coroutine below finishes and turns them back on.
		shouldUpdateStatus = false;
		StartCoroutine(PlayerShowIAPAnimationAsync(amount, callback, callback2, data));
	}
    
    /// <summary>
    /// Timeline: wait 2 seconds, then wait in further 2-second steps while any popup is open. Next
    /// it calls callback(amount), starts the sparkle, waits 2 seconds, calls callback2(data), and
    /// waits 1 second. At the end it writes the user's abbreviated chips to the label, clears
    /// totalIapAmount and turns status updates back on. With no popup the whole sequence takes at
    /// least 5 seconds.
    /// </summary>
    private IEnumerator PlayerShowIAPAnimationAsync(double amount = 0, System.Action<double> callback = null, System.Action<JsonData> callback2 = null, JsonData data = null)
    {
        yield return new WaitForSeconds(2f);
        while (GameManager.Instance.isPopupActive())
        {
			yield return new WaitForSeconds(2f);
		}

		 
		 
        if (callback != null)
       {
            callback(amount);
        }
		 
		 

		StartCoroutine(CommonBehavior.Instance.ShowIAPAnimation("vfx/iap_sparkle_game", iapParticleEffects));
         
        yield return new WaitForSeconds(2f);
        if (callback2 != null)
        {
            callback2(data);
        }
        yield return new WaitForSeconds(1f);
        statusLbl.text = GameManager.Instance.GetUser().GetCurChipsToAbreviatedString(); ;   
		GameManager.Instance.totalIapAmount = 0;
		shouldUpdateStatus = true;
    }

    /// <summary>
    /// These hooks do nothing by default and exist for subclasses to override.
    /// </summary>
    public virtual void StartInviteHBAnimation()
    { }
    public virtual void StopInviteHBAnimation()
    { }

    /// <summary>
    /// Default animation state is a constant 1.
    /// </summary>
    public virtual float GetAnimationState()
    {
        return 1f;
    }

	public virtual void FinishAnimationState()
	{
	}

    public virtual void SetTempState()
    { }

    public virtual void ResetTempState()
    { }

    /// <summary>
    /// By default no seat is ever in a temporary state.
    /// </summary>
    public virtual bool IsInTempState()
    {
        return false;
    }

    public virtual void HideSideShowDialog()
    { }
    public virtual void DisplayJumpOverlay() { }
    public virtual void ClearjumpOverlay() { }

    /// <summary>
    /// Init fills this enum by casting the integer "ftue" value in declaration order, so 0 maps to
    /// FTUE_STATE_NONE and 2 maps to FTUE_STATE_GAME_2.
    /// </summary>
    protected enum FTUEState
    {
        FTUE_STATE_NONE,
        FTUE_STATE_GAME_1,
        FTUE_STATE_GAME_2,
        FTUE_STATE_GAME_BIASED,
        FTUE_STATE_DONE
    };

	 
}
