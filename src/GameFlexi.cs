/*
 * Runs the flexi variant, where the local player can pay flexiCharges chips to swap their cards. A
 * change-cards request is sent at each hand start and after a click that passes a chip check. Each
 * reply stores its Data as the pending set; from the second reply of a hand onward, the set stored
 * by the previous reply becomes current and is animated. Update shows or hides the change button
 * each frame from flags set by the sideshow, show, all-cards, turn-change, progress and reload
 * handlers. The card-set fields are cleared on game closing (previous only) and on a full table
 * switch.
 */
using System;
using UnityEngine;
using LitJson;

public class GameFlexi : Game
{
    #region CONSTANTS

    private const string FLEXI_INFO_BOX_MESSAGE_SKELETON = " has changed cards for ";
    
    #endregion

    #region PRIVATE_FIELDS
    /// <summary>
    /// False until the first change-cards reply of a hand arrives; while it is false, a reply only
    /// stores the pending set without animating. It is reset on game closing and on a full table
    /// switch.
    /// </summary>
    bool DoChangeCardAnim;

    public bool firstTime = true;
    public UIWidget flexiGlowPrefab;
    public UIButton changeBtn;
    /// <summary>
    /// Set received in the latest change-cards reply; it becomes current when the next reply
    /// arrives.
    /// </summary>
    private JsonData nextCardSet = null;
    /// <summary>
    /// Set the local player currently holds. It is shown again when a change is refused or the game
    /// reloads.
    /// </summary>
    private JsonData currentCardSet = null;
    /// <summary>
    /// Set held before the last animated change; cleared on game closing and table reset.
    /// </summary>
    private JsonData previousCardSet = null;
    /// <summary>
    /// Set by ShowChangeCardsButton and on reload; cleared at hand start and after each animated
    /// change.
    /// </summary>
    private bool showChangeCardButton = false;
    /// <summary>
    /// Raised when the local player presses sideshow or show and when all cards are revealed;
    /// lowered on turn change, hand start and reload.
    /// </summary>
    private bool disableChangeCardButton = false;
    /// <summary>
    /// True from a sideshow message until SideShowAnimDeactivated is called.
    /// </summary>
    private bool IsSideShowAnimActive = false;

    /// <summary>
    /// Refreshed every frame while the hand runs; the button stays hidden while this is the local
    /// player.
    /// </summary>
    private Player prevPlayer;

    #endregion

    #region PROPERTIES

    public JsonData PreviousCardSet
    {
        get
        {
            return previousCardSet;
        }
    }

    public JsonData CurrentCardSet
    {
        get
        {
            return currentCardSet;
        }
    }
    #endregion

    #region UNITY_CALLBACKS

    private void Awake()
    {
        InitGame();
        // The socket events subscribed by SetCallbacksFlexi are unsubscribed in OnDisable.
        UIEventListener.Get(changeBtn.gameObject).onClick += HandleChangeButtonClick;
        SetCallbacksFlexi();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        RemoveCallbacksFlexi();
    }

    private void SetCallbacksFlexi()
    {
        GameSocketManager.MESSAGE_GAMEACTION_CHANGE_CARDS_ERROR += processMessageGameActionChangeCardsError;
        GameSocketManager.MESSAGE_GAMEACTION_CHANGE_CARDS += processMessageGameActionChangeCards;
    }

    private void RemoveCallbacksFlexi()
    {
        GameSocketManager.MESSAGE_GAMEACTION_CHANGE_CARDS_ERROR -= processMessageGameActionChangeCardsError;
        GameSocketManager.MESSAGE_GAMEACTION_CHANGE_CARDS -= processMessageGameActionChangeCards;
    }

    /// <summary>
    /// When a change is refused, the current card set is shown again, since the cards did not
    /// change.
    /// </summary>
    private void processMessageGameActionChangeCardsError(JsonData message)
    {
        playerMe.UpdateCards(currentCardSet);
    }

    private void processMessageGameActionChangeCards(JsonData message)
    {
        // The first reply of a hand answers the request sent at hand start, so it only primes
        // nextCardSet. Later replies animate the set that the previous reply stored.
        if (DoChangeCardAnim)
        {
            DoChangeCardAnimation();
        }
        DoChangeCardAnim = true;
        playerMe.SetUserData(message[Constants.JSON_KEY_XTRADATA]);
        // The new Data becomes the pending set only after any animation, so DoChangeCardAnimation
        // uses the set from the reply before.
        nextCardSet = message["Data"];
    }

    private void Update()
    {
        UpdateGame();
        // Outside a running hand the change button is always hidden. In a running hand it shows only
        // after ShowChangeCardsButton is called, when no sideshow, show or all-cards step is active,
        // when the previous active player is not the local player, and when the local player has
        // seen their cards.
        if (state == (uint)GameState.GAME_STATE_RUNNING)
        {
            prevPlayer = getPreviousActivePlayer();

            if (showChangeCardButton && !disableChangeCardButton && !IsSideShowAnimActive && prevPlayer != playerMe && playerMe.State == PlayerState.PLAYER_STATE_SEEN)
            {
                // activeSelf is checked first, so SetActive runs only when visibility actually
                // changes.
                if (!changeBtn.gameObject.activeSelf)
                {
                    changeBtn.gameObject.SetActive(true);
                }
            }
            else
            {
                if (changeBtn.gameObject.activeSelf)
                {
                    changeBtn.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Outside a running hand the button is forced hidden, whatever the flags hold.
            if (changeBtn.gameObject.activeSelf)
            {
                changeBtn.gameObject.SetActive(false);
            }
        }
    }

    public void ShowChangeCardsButton()
    {
        // The flag stays set until hand start or the next animated change clears it.
        showChangeCardButton = true;
    }

    public void SideShowAnimDeactivated()
    {
        IsSideShowAnimActive = false;
    }
    #endregion

    #region NON_NETWORK_INPUT_LISTENERS
    protected override UIEventListener.VoidDelegate GetActionHandler()
    {
        return DoGameAction;
    }
    /// <summary>
    /// new hides the base DoGameAction. GetActionHandler returns this version, so handlers taken
    /// from it run the flexi checks first, while a call through a Game reference would reach the
    /// base method.
    /// </summary>
    public new void DoGameAction(GameObject go)
    {
        // Buttons are matched by GameObject name. Sideshow or show keeps the change button hidden
        // until the next turn change, and the base action then runs for every button.
        switch (go.name)
        {
            case "sideshow_btn":
                disableChangeCardButton = true;
                break;

            case "show_btn":
                disableChangeCardButton = true;
                break;

        }
        base.DoGameAction(go);
    }

    #endregion
    #region RELOAD GAME
    public override void OnReloadGame()
    {
        // The current set is shown again and all button flags are reopened before the base reload
        // runs.
        playerMe.UpdateCards(currentCardSet);
        showChangeCardButton = true;
        disableChangeCardButton = false;
        IsSideShowAnimActive = false;
        base.OnReloadGame();
    }
    #endregion

    #region PROCESS MESSAGES
    /// <summary>
    /// this function processes the top message from the message queue
    /// </summary>
    protected override void ProcessMessage()
    {
        JsonData _message = null;
        _message = GameSocketManager.Instance.Dequeue(false);

        if (_message == null)
        {
            return;
        }

        // Outside private games, a message flagged by CheckForCorrectSequence is dropped before
        // dispatch.
        if (!IsPrivateGame() && CheckForCorrectSequence(_message))
        {
            return;
        }
        GameSocketManager.Instance.Dispatch(_message);

        UpdateStatDetails(_message);
    }

    public override void processMessageSideshow(JsonData message)
    {
        // The flag is set before the base runs the sideshow and stays set until
        // SideShowAnimDeactivated.
        IsSideShowAnimActive = true;
        base.processMessageSideshow(message);
    }

    public override void processMessageGameAllcards(JsonData message)
    {
        // Once all cards are revealed the change button stays hidden until a turn change clears
        // the flag.
        disableChangeCardButton = true;
        base.processMessageGameAllcards(message);
    }

    public override void processMessageGameChangeturn(JsonData message)
    {
        // Each new turn lifts the block that sideshow, show or all-cards set.
        if (disableChangeCardButton == true)
        {
            disableChangeCardButton = false;
        }
        base.processMessageGameChangeturn(message);
    }

    public override void processMessageGameProgress(JsonData message)
    {
        // Both flags are cleared at hand start, so the button stays hidden until
        // ShowChangeCardsButton is called.
        disableChangeCardButton = false;
        showChangeCardButton = false;

        if (hasPlayerJoined)
        {
            // flexi_to_house is an optional runtime flag; when it is missing or false, the message
            // leaves out the house note.
            JsonData _flexiToHouse = RuntimeManager.Instance.GetFlag("flexi_to_house");
            if ((_flexiToHouse != null) && (bool)_flexiToHouse)
            {
                StartCoroutine(TriggerWelcomeMessage("You can pay " + Util.GetAbbreviatedValueForAmountAC(flexiCharges, 5) + " chips to change your cards. Money goes to the house"));
            }
            else
            {
                StartCoroutine(TriggerWelcomeMessage("You can pay " + Util.GetAbbreviatedValueForAmountAC(flexiCharges, 5) + " chips to change your cards."));
            }
        }

        turnTimerStart = DateTime.Now;
        Util.Log("OnMessage - Game Started");
        UpdateGameData(message["Data"]);
       
        potHandler.UpdateChips(pot, totalPot);

        turnUid = (string)message["XtraData"];
        Util.Log("turn uid - " + turnUid);
        UpdatePlayerTurn();
        // A change-cards request is sent at every hand start. Its reply arrives with
        // DoChangeCardAnim false, so it only primes nextCardSet.
        OnChangeCards();
    }

    public override void processMessageGameClosing(JsonData message)
    {
        // Only the previous set and the animation gate are cleared here; the current and pending
        // sets remain until they are replaced or a table switch resets them.
        previousCardSet = null;
        firstTime = true;
        DoChangeCardAnim = false;
        base.processMessageGameClosing(message);
    }

    /// <summary>
    /// process switch table
    /// </summary>
    /// <param name="message"></param>
    public override void processMessageSwitchTable(JsonData message)
    {
        // In a switch-table message, Data holds a Message code. Only DATA_ALL resets flexi state
        // and reaches the base; any other code is ignored here.
        Message _msgType = (Message)(int)message[Constants.JSON_KEY_DATA];
        if (_msgType == Message.DATA_ALL)
        {
            //Reset game data
            ResetGameData();
            // and also call base
            base.processMessageSwitchTable(message);
        }
    }

    private void ResetGameData()
    {
        previousCardSet = null;
        currentCardSet = null;
        nextCardSet = null;
        DoChangeCardAnim = false;
        firstTime = true;
        showChangeCardButton = false;
        disableChangeCardButton = false;
        IsSideShowAnimActive = false;
    }

    #endregion

    #region UPDATE_CARDS
    protected override void PreSeeCommonBehaviour(JsonData message, bool updateUI = true)
    {
        // The seen cards become the current set, which the refusal handler and reload show again.
        currentCardSet = message["XtraData"];
        playerMe.UpdateCards(message["XtraData"], updateUI);
    }

    #endregion
    #region CALLBACKS

    public void OnChangeCards()
    {
        Message msg = Message.MESSAGE_GAMEACTION_CHANGE_CARDS;
        // The request carries only the message id and the local uid. The click path checks chips
        // first, but the hand-start call does not.
        string data = Util.ConstructJsonMessage(msg, playerMe.uid);

        SendData(data);
    }

    private void DoChangeCardAnimation()
    {
        // The sets shift by one: current becomes previous, and the pending set from the prior
        // reply becomes current before it is animated on playerMe.
        previousCardSet = currentCardSet;
        currentCardSet = nextCardSet;
        playerMe.DoAction(Message.MESSAGE_GAMEACTION_CHANGE_CARDS, currentCardSet);
        showChangeCardButton = false;
    }
    private void HandleChangeButtonClick(GameObject go)
    {
		// The user needs more than 1.2 times flexiCharges. With flexiCharges at 100, a balance of
		// 120 is refused and 121 passes.
		if (GameManager.Instance.GetUser().ChipsCur > (flexiCharges + (0.2 * flexiCharges)))
        {
            OnChangeCards();
            StatsManager.Instance.LogCountStats("game_action", "variation", "flexi", "change_cards");
        }
        else
        {
            // Otherwise the out-of-chips flow runs, tagged with the variant name.
            GameManager.Instance.SetOORTrigger("Flexi");
            GameManager.Instance.HandleOORFlow("You dont have enough chips to change your cards!");
        }
    }
    #endregion

    #region BROADCAST
    /// <summary>
    /// Handles inidividual broadcast
    /// </summary>
    /// <param name="message"></param>
    protected override void handleIndividualBroadcast(JsonData message)
    {
        // Broadcast payloads are nested: the inner message sits in XtraData. For change cards, the
        // inner XtraData is the uid of the player who changed and the inner Data is game data.
        JsonData _data = message[Constants.JSON_KEY_XTRADATA];
        Message msgId = (Message)(int)_data[Constants.JSON_KEY_DATA_MESSAGE];
        switch (msgId)
        {
            case Message.MESSAGE_GAMEACTION_CHANGE_CARDS:
                string _uId = (string)_data[Constants.JSON_KEY_XTRADATA];
                UpdateGameData(_data[Constants.JSON_KEY_DATA]);
                Player _player = GetPlayer(_uId);
                if (_player != null)
                {
                    // Every player who changed, local or not, gets the info box text. The card
                    // animation runs here only for other players, because the local player
                    // animates through the direct change-cards reply.
                    infoBox.ShowText(_player.name + FLEXI_INFO_BOX_MESSAGE_SKELETON + Util.GetAbbreviatedValueForAmountAC(flexiCharges, 5), 1f, false);
                    if (_uId != playerMe.uid)
                        _player.DoAction(Message.MESSAGE_GAMEACTION_CHANGE_CARDS);
                }

                break;
            default:
                base.handleIndividualBroadcast(message);
                break;
        }
    }
    #endregion

    #region ENABLING_FLAGS
    protected override bool ShouldEnableShowButton()
    {
        // With two active players, show is always allowed. Otherwise pot minus extraPot must
        // exceed forceShowPercentage times TotalPot. For example, pot 500, extraPot 100, TotalPot
        // 1000 and a percentage of 0.3 give 400 against 300, so show is enabled.
        if (GetNumberOfActivePlayers() == 2)
        {
            return true;
        }
        if ((pot - extraPot) > forceShowPercentage * TotalPot)
        {
            return true;
        }
        return false;
    }

    protected override bool ShouldEnableSideshowButton()
    {
        // For example, totalPot 1000, pot 500 and extraPot 100 give 600, so a maxChaal of 599
        // enables sideshow and 600 does not.
        if (maxChaal < (totalPot - (pot - extraPot)))
        {
            return true;
        }
        return false;
    }

    protected override void HandleBroadcast(JsonData message)
    {
        handleIndividualBroadcast(message);
    }

    #endregion
}
