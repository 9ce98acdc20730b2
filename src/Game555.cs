/*
 * Runs the 555 variant on top of the shared Game base, with setup and the per-frame loop left to
 * the base. Each ProcessMessage call takes at most one queued socket message. Outside private
 * games, a message that CheckForCorrectSequence flags is dropped. Every other message is
 * dispatched through GameSocketManager and then passed to UpdateStatDetails.
 */
using System;
using UnityEngine;
using LitJson;

public class Game555 : Game
{
    #region CONSTANTS

    private const string DEALER_MESSAGE = "The player with cards closest to 555 wins";

    #endregion

    #region UNITY CALLBACKS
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

    protected override void ProcessMessage()
    {
        JsonData _message = GameSocketManager.Instance.Dequeue(false);

        if (_message == null)
        {
            return;
        }

        // A true result from CheckForCorrectSequence ends the call before dispatch and before stat
        // tracking. Private games skip the check entirely.
        if (!IsPrivateGame() && CheckForCorrectSequence(_message))
        {
            return;
        }
        GameSocketManager.Instance.Dispatch(_message);

        UpdateStatDetails(_message);
    }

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

        // XtraData carries the uid of the player whose turn it is, and it is stored before
        // UpdatePlayerTurn runs.
        turnUid = (string)message["XtraData"];
        Util.Log("turn uid - " + turnUid);
        UpdatePlayerTurn();
    }

    protected override void handleIndividualBroadcast(JsonData message)
    {
        base.handleIndividualBroadcast(message);
    }
    protected override void HandleBroadcast(JsonData message)
    {
        handleIndividualBroadcast(message);
    }

    #endregion

    #region GAME WINNER

    public override string GetWinnerMessage(Player plr, string handName)
    {
        // handName follows "a difference of", so here it carries difference text rather than a
        // hand name.
        return plr.Name + " won with a difference of " + handName;
    }

    #endregion
}
