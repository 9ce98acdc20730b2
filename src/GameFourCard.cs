/*
 * Runs the four-card variant, whose dealer message says the best three cards decide the hand.
 * ProcessMessage takes one queued message per call and, without any sequence check, sends it to
 * processIndividualMessage and then to stat tracking. The game-progress message is handled
 * locally: welcome text, turn timer, game data, pot and turn updates. Every other id goes to the
 * base. The winner text switches wording for a pure sequence.
 */
using System;
using UnityEngine;
using LitJson;

public class GameFourCard : Game
{
    #region CONSTANTS

    private const string DEALER_MESSAGE = "The best of 3 cards is considered for winning hand!";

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
    /// process message
    /// </summary>
    /// <param name="message"></param>
    protected override void processIndividualMessage(JsonData message)
    {
        // The id is read from JSON_KEY_DATA_MESSAGE and cast through int to the Message enum.
        Message msgId = (Message)(int)message[Constants.JSON_KEY_DATA_MESSAGE];
        switch (msgId)
        {
            // Game progress is consumed here and never reaches base.processIndividualMessage.
            case Message.MESSAGE_GAME_PROGRESS:
                if (hasPlayerJoined)
                {
                    StartCoroutine(TriggerWelcomeMessage(DEALER_MESSAGE));
                }
                turnTimerStart = DateTime.Now;
                Util.Log("OnMessage - Game Started");
                UpdateGameData(message["Data"]);
                
                potHandler.UpdateChips(pot, totalPot);

                // The turn owner's uid is stored before UpdatePlayerTurn runs.
                turnUid = (string)message["XtraData"];
                Util.Log("turn uid - " + turnUid);
                UpdatePlayerTurn();
                break;
            default:
                base.processIndividualMessage(message);
                break;
        }
    }
    /// <summary>
    /// this function processes the top message from the message queue
    /// </summary>
    protected override void ProcessMessage()
    {
        JsonData _message = null;

        _message = GameSocketManager.Instance.Dequeue(false);

        // An empty queue ends the call before any handler or stat update runs.
        if (_message == null)
        {
            return;
        }

        processIndividualMessage(_message);
        UpdateStatDetails(_message);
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

    #region GAME WINNER

    public override string GetWinnerMessage(Player plr, string handName)
    {
        // Only the exact string "Pure" gets the sequence wording. Any other name, for example
        // High, yields "won with a High card".
        if (handName == "Pure")
            return plr.Name + " won with a " + handName + " sequence";
        else
            return plr.Name + " won with a " + handName + " card";
    }
    #endregion
}
