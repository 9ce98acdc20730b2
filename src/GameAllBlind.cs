/*
 * Runs the all-blind variant, announced by the dealer as no chaal. ProcessMessage takes one queued
 * message per call and, with no sequence check, hands it straight to processIndividualMessage and
 * then to stat tracking. Only the game-progress message is handled here: it shows the welcome text
 * to a joined player, restarts the turn timer, loads game data, refreshes the pot and sets the
 * turn. Every other id falls through to the base handler.
 */
using System;
using UnityEngine;
using LitJson;

public class GameAllBlind : Game
{
    #region CONSTANTS

    private const string DEALER_MESSAGE = "No chaal only blind!";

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
    protected override void ProcessMessage()
    {
        JsonData _message = null;

        _message = GameSocketManager.Instance.Dequeue(false);

        // An empty queue ends the call, and nothing is processed until a later call.
        if (_message == null)
        {
            return;
        }

        processIndividualMessage(_message);
        UpdateStatDetails(_message);
    }

    /// <summary>
    /// process message
    /// </summary>
    /// <param name="message"></param>
    protected override void processIndividualMessage(JsonData message)
    {
        // The id comes from the JSON_KEY_DATA_MESSAGE field and is cast through int to the Message
        // enum.
        Message msgId = (Message)(int)message[Constants.JSON_KEY_DATA_MESSAGE];
        switch (msgId)
        {
            case Message.MESSAGE_GAME_PROGRESS:
                if (hasPlayerJoined)
                {
                    StartCoroutine(TriggerWelcomeMessage(DEALER_MESSAGE));
                }
                turnTimerStart = DateTime.Now;
                Util.Log("OnMessage - Game Started");
                UpdateGameData(message[Constants.JSON_KEY_DATA]);
                potHandler.UpdateChips(pot, totalPot);

                // The turn owner's uid is stored before UpdatePlayerTurn runs.
                turnUid = (string)message[Constants.JSON_KEY_XTRADATA];
                Util.Log("turn uid - " + turnUid);
                UpdatePlayerTurn();
                break;
            default:
                // Every other message id, including winner and join messages, is handled entirely
                // by the base.
                base.processIndividualMessage(message);
                break;
        }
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
}
