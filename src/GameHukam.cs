/*
 * Runs the hukam variant, where one community card shown on the table is the joker for every
 * player. Dealing plays the normal deal and then a single-player deal for the local player; its
 * callback animates the hukam card in and leaves it on the table, and a winner message animates it
 * out. jokerRevealed tracks whether the table card is showing, in both foreground and background
 * handling, and drives reloads and mid-hand joins. Seen cards are held until jokerCard is known,
 * then turned into a J/X mask exposed through CardValues and passed to playerMe.
 */
using System;
using System.Linq; 
using UnityEngine;
using System.Collections;
using LitJson;

public class GameHukam : Game
{
    #region CONSTANTS 
    private const string DEALER_MESSAGE = "Community card is joker for all.";
    
    #endregion

    #region EDITOR_FIELDS
    public GameObject hukamIn;
    public GameObject hukamOut;
    public GameObject hukamTable;
    #endregion
    #region PRIVATE_FIELDS
    /// <summary>
    /// The hukam object shown last; it is hidden when HandleHukamCardAnims shows another one.
    /// </summary>
    private GameObject previousHukamGOActive;
    /// <summary>
    /// Whether the table joker is showing. Dealing, progress and joins set it; a winner or table
    /// switch clears it.
    /// </summary>
    private bool jokerRevealed = false;
    /// <summary>
    /// Seen cards waiting for the joker; set to null once UpdateCards uses them.
    /// </summary>
    private JsonData cardsData = null;
    /// <summary>
    /// False while seen cards wait because jokerCard was still null; game progress then applies
    /// them.
    /// </summary>
    private bool wereCardsUpdated = true;
    /// <summary>
    /// One letter per card: J when its value equals jokerCard's value, X otherwise.
    /// </summary>
    private string cardValues = string.Empty;
    #endregion

    #region PROPERTIES

    public string CardValues
    {
        get
        {
            return cardValues;
        }
        
    }
    #endregion
    #region UNITY_CALLBACKS
    private void Awake()
    {
        InitGame();
    }

    private void Update()
    {
        UpdateGame();
    }
    #endregion

    #region PROCESS MESSAGES
    /// <summary>
    /// this function processes the top message from the message queue
    /// </summary>
    protected override void ProcessMessageBackground()
    {
        JsonData _message = null;

        _message = GameSocketManager.Instance.Dequeue(false);
        if (_message == null)
        {
            return;
        }

        // Outside private games, a message flagged by CheckForCorrectSequence is dropped before
        // the background handler.
        if (!IsPrivateGame() && CheckForCorrectSequence(_message))
        {
            return;
        }

        Util.Log("Recieved Message In BG : " + ((Message)(int)_message["Msg"]).ToString());
        ProcessInduvidualMessageBackground(_message);
    }

    /// <summary>
    /// processes individual messages that need to be processed in gamebase
    /// </summary>
    /// <param name="message"></param>
    protected override void ProcessInduvidualMessageBackground(JsonData message)
    {
        // In the background only the flag is kept current, so a later reload knows whether to
        // redraw the table card. The base still handles every message.
        switch ((Message)(int)message[Constants.JSON_KEY_DATA_MESSAGE])
        {
            case Message.MESSAGE_PLAYER_JOINED:
            case Message.MESSAGE_GAME_PROGRESS:
                jokerRevealed = true;
                break;
            case Message.MESSAGE_GAME_WINNER:
                jokerRevealed = false;
                break;
            default:
                break;
        }
        base.ProcessInduvidualMessageBackground(message);
    }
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

        processIndividualMessage(_message);
        UpdateStatDetails(_message);
    }

    protected override void DealCards()
    {
        // overRideDealCard is reset and the joker marked revealed before the deal animation
        // starts.
        overRideDealCard = false;
        jokerRevealed = true;
        dealer.DoDealerAnimation("dealer_deal", DefaultPosToPlayer, AfterDealCallback);
    }

    public void AfterDealCallback()
    {
        // After the full deal, the local player gets an extra "hukam" deal whose completion
        // reveals the joker.
        DoDealerDealAnimForSinglePlayer(playerMe, "hukam", RevealHukamCard);
    }

    /// <summary>
    /// Shows go, hides the previously shown hukam object and sets a child sprite from jokerCard. It
    /// then yields one frame at a time while the Animation plays; with wait false it yields exactly
    /// one frame. The callback runs after the wait.
    /// </summary>
    private IEnumerator HandleHukamCardAnims(GameObject go, System.Action callbackOnComplete = null, bool wait = true)
    {
        Util.SetActive(go, true);
        if (previousHukamGOActive != null)
        {
            previousHukamGOActive.SetActive(false);
        }
        // The second UISprite found under go takes the joker sprite, so go needs at least two, and
        // jokerCard must already be set.
        go.GetComponentsInChildren<UISprite>()[1].spriteName = Util.GetSpriteForSuitValueFromNguiAtlas((uint)jokerCard.Value);
        previousHukamGOActive = go;

        do
        {
            yield return null;
        } while (go.GetComponent<Animation>().isPlaying && wait);

        if (callbackOnComplete != null)
        {
            callbackOnComplete();
        }
    }

    public void RevealHukamCard()
    {
        // Plays hukamIn and, when its animation ends, shows hukamTable.
        StartCoroutine(HandleHukamCardAnims(hukamIn, HukamCardOnTable));
    }

    private void HukamCardOnTable()
    {
        // wait is false, so the table object is shown without waiting for its animation.
        StartCoroutine(HandleHukamCardAnims(hukamTable, null, false));
    }

    /// <summary>
    /// process message
    /// </summary>
    /// <param name="message"></param>
    protected override void processIndividualMessage(JsonData message)
    {

        switch ((Message)(int)message[Constants.JSON_KEY_DATA_MESSAGE])
        {
            case Message.MESSAGE_PLAYER_JOINED:
                base.processIndividualMessage(message);

                // A player joining mid-hand places the table joker if it is not showing yet.
                if (state == (uint)GameState.GAME_STATE_RUNNING && jokerRevealed == false)
                {
                    HukamCardOnTable();
                    jokerRevealed = true;
                }
                break;

            case Message.MESSAGE_GAME_WINNER:
                // hukamOut plays and hides the table object; clearing the flag makes the next hand
                // reveal the joker again.
                StartCoroutine(HandleHukamCardAnims(hukamOut, null));
                jokerRevealed = false;
                base.processIndividualMessage(message);
                break;
            case Message.MESSAGE_GAME_PROGRESS:
                Util.Log("OnMessage - Game Started");
                UpdateGameData(message["Data"]);
                // If the deal path has not revealed the joker, game progress places it directly on
                // the table.
                if (jokerRevealed == false)
                {
                    HukamCardOnTable();
                    jokerRevealed = true;
                }
                if (hasPlayerJoined)
                {
                    StartCoroutine(TriggerWelcomeMessage(DEALER_MESSAGE));
                }
                turnTimerStart = DateTime.Now;

                potHandler.UpdateChips(pot, totalPot);

                turnUid = (string)message["XtraData"];
                Util.Log("turn uid - " + turnUid);
                UpdatePlayerTurn();
                // Cards held back in PreSeeCommonBehaviour because jokerCard was null are applied
                // now.
                if (wereCardsUpdated == false)
                {
                    UpdateCards(true);
                }
                break;

            case Message.MESSAGE_SWITCH_TABLE:
                // Data holds a Message code here. Only DATA_ALL resets and reaches the base; other
                // codes are dropped.
                Message _msgType = (Message)(int)message[Constants.JSON_KEY_DATA];
                if (_msgType == Message.DATA_ALL)
                {
                    //Reset game data
                    ResetGameData();
                    // and also call base
                    base.processIndividualMessage(message);
                }
                break;

            default:
                base.processIndividualMessage(message);
                break;
        }
    }

    private void ResetGameData()
    {
        jokerRevealed = false;
        // With this false, the next game progress calls UpdateCards, which returns at once if no
        // cards are held.
        wereCardsUpdated = false;
        previousHukamGOActive = null;
    }
    /// <summary>
    /// Handles inidividual broadcast
    /// </summary>
    /// <param name="message"></param>
    protected override void handleIndividualBroadcast(JsonData message)
    {
        base.handleIndividualBroadcast(message);
    }
    /// <summary>
    /// Handles Broadcast
    /// </summary>
    /// <param name="message"></param>
    protected override void HandleBroadcast(JsonData message)
    {
        handleIndividualBroadcast(message);
    }
    #endregion

    #region UPDATE_CARDS
    protected override void PreSeeCommonBehaviour(JsonData message, bool updateUI = true)
    {
        cardsData = message["XtraData"];
        // Without a joker the mask cannot be built, so the cards wait in cardsData until game
        // progress.
        if (jokerCard == null)
            wereCardsUpdated = false;
        else
            UpdateCards(updateUI);
    }
    #endregion

    #region RELOAD GAME

    public override void OnReloadGame()
    {
        if (jokerRevealed == true)
        {
            // Just to show the joker that was previously revealed when player exits and comes back
            // while maintaining the state of the game.
            previousHukamGOActive = null;
            // previousHukamGOActive was cleared first because otherwise, when it already points at
            // hukamTable, HandleHukamCardAnims would hide the object it just showed.
            HukamCardOnTable();
        }
        base.OnReloadGame();
    }
    #endregion

    #region UPDATE_CARDS

    private void UpdateCards(bool updateUI = true)
    {
        cardValues = string.Empty;
        JsonData _cards = cardsData;
        // With no held cards the mask stays empty, and wereCardsUpdated keeps its value.
        if (_cards == null)
            return;

        // Only three cards are read. For example, a hand whose second card matches jokerCard gives
        // "XJX".
        for (int i = 0; i < 3; i++)
        {
            if (jokerCard.Value == (uint)(int)_cards[i]["Value"])
            {
                cardValues += "J";
            }
            else
            {
                cardValues += "X";
            }
        }       
        playerMe.UpdateCards(cardsData, updateUI);
        // Held cards are used once, so a later call without new cards returns early.
        cardsData = null;
        wereCardsUpdated = true;
    }
    #endregion
}
