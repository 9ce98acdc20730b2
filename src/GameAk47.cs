/*
 * Runs the AK47 variant, whose dealer message names Ace, King, 4 and 7 as jokers. ProcessMessage
 * takes one queued message per call, drops it if the sequence check flags it outside private
 * games, and otherwise dispatches it and records stats. When the local player's cards arrive,
 * PreSeeCommonBehaviour rebuilds a three-letter joker mask, exposed through CardValues, before
 * handing the cards to playerMe.
 */
using System;
using System.Linq;
using LitJson;

public class GameAk47 : Game
{
    #region CONSTANTS

    private const string DEALER_MESSAGE = "Ace, King, 4 and 7 are Jokers";
    #endregion

    #region PRIVATE_FIELDS

    /// <summary>
    /// Holds one letter per card of the local hand: J for a joker and X otherwise. It stays empty
    /// until cards are seen.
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

    #region CALLBACKS

    public override void processMessageGameProgress(JsonData message)
    {
        if (hasPlayerJoined)
        {
            StartCoroutine(TriggerWelcomeMessage(DEALER_MESSAGE));
        }

        turnTimerStart = DateTime.Now;
        Util.Log("OnMessage - Game Started");
        UpdateGameData(message["Data"]);
       
        potHandler.UpdateChips(pot, totalPot);

        turnUid = (string)message["XtraData"];
        Util.Log("turn uid - " + turnUid);
        UpdatePlayerTurn();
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

        if (!IsPrivateGame() && CheckForCorrectSequence(_message))
        {
            return;
        }
        GameSocketManager.Instance.Dispatch(_message);

        UpdateStatDetails(_message);
    }

    protected override void handleIndividualBroadcast(JsonData message)
    {
        base.handleIndividualBroadcast(message);
    }

    protected override void HandleBroadcast(JsonData message)
    {
        handleIndividualBroadcast(message);
    }

    /// <summary>
    /// handle message to set cards
    /// </summary>
    /// <param name="message"></param>
    /// <param name="updateUI"></param>
    protected override void PreSeeCommonBehaviour(JsonData message, bool updateUI = true)
    {
        // The mask is rebuilt from empty on each call, so letters from an earlier hand never carry
        // over.
        cardValues = string.Empty;
        JsonData _cards = message[Constants.JSON_KEY_XTRADATA];
        // Only the first three entries are read, so XtraData must hold at least three cards. For
        // example, if only the first and third values are in Constants.JOKERLIST, the mask becomes
        // "JXJ".
        for (int i = 0; i < 3; i++)
        {
            // The JSON value is read as an int and then cast to uint before it is looked up in
            // JOKERLIST.
            if (Constants.JOKERLIST.Contains((uint)(int)_cards[i]["Value"]))
            {
                cardValues += "J";
            }
            else
            {
               cardValues += "X";
            }
        }
       // The mask is finished before the cards are passed on, so CardValues already matches the
       // hand when playerMe updates.
       playerMe.UpdateCards(message[Constants.JSON_KEY_XTRADATA], updateUI);
    }
    #endregion
}
