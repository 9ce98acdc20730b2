/*
 * Runs the high-low split variant, where the pot is shared between the highest and lowest hands.
 * Messages that pass the sequence check outside private games go to processIndividualMessage,
 * which adds join, progress and leave handling around the base. When a winner payload's XtraData
 * is an array, the winner, broadcast and stats overrides read its first two entries, each with uid
 * and cc fields. A non-array payload falls back to the base single-winner handling.
 */
using System;
using LitJson;
using UnityEngine;

public class GameHighLow : Game
{
    #region CONSTANTS
    private const string DEALER_MESSAGE = "Pot split equally between highest and lowest cards";
    #endregion
    
    #region UNITY_CALLBACKS

    private void Awake()
    {
        InitGame();
		// Set after InitGame, so any value InitGame assigns is replaced. The join and leave checks
		// compare counts against this value.
		minimumPlayersOnTable = 2;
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

        if (_message == null)
        {
            return;
        }

        // Outside private games, a message flagged by CheckForCorrectSequence is dropped before
        // handling or stats.
        if (!IsPrivateGame() && CheckForCorrectSequence(_message))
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
        switch ((Message)(int)message["Msg"])
        {
            case Message.MESSAGE_PLAYER_JOINED:
                // XtraData of a join message is the joining player's uid.
                string _joinedPlayer = (string)message["XtraData"];
                if (_joinedPlayer == GameManager.Instance.GetUser().uid)
                {
                    // During a private-game reload, the local player gets an invite hint when the
                    // table holds fewer than minimumPlayersOnTable + 1 players, which is fewer
                    // than 3 with the value 2.
                    if (PrivateGameManager.Instance.ReloadInProgress && GetNumberOfPlayers(message["Data"]["players"]["Plrs"]) < (this.minimumPlayersOnTable + 1))
                    {
                       string _dealerMessage = "Press Invite To Bring Your Friends, you need atleast 3 players to start a high low split game";
                        TriggerDealerChat(_dealerMessage);
                    }
                }
                else if (isLevelChanged > 0)
                {
                    // When another player joins while isLevelChanged is positive, that player is
                    // marked packed before the base handles the join.
                    Player _player = GetPlayer((string)message["XtraData"]);
                    if (_player != null)
                    {
                        _player.State = PlayerState.PLAYER_STATE_PACKED;
                    }
                }
                // Every join, whichever branch ran, still goes to the base.
                base.processIndividualMessage(message);
                break;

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

            case Message.MESSAGE_PLAYER_LEFT:
                string _plrName = string.Empty;
				
				// XtraData of a leave message is the leaving player's uid; the local player
				// leaving triggers no dealer text.
				var loserUid = (string)message[Constants.JSON_KEY_XTRADATA];
				if (playerMe.uid != loserUid) {
					Player plr = GetPlayer(loserUid);
					if (plr) {
						_plrName = plr.name;
					    string _dealerMessage = string.Empty;
                        // This count is taken before the base handles the leave. The name is
                        // announced only when fewer than 3 are active; otherwise TriggerDealerChat
                        // receives an empty string.
                        if(GetActivePlayerCount() < (this.minimumPlayersOnTable + 1))
                        {
                            _dealerMessage = Util.UppercaseFirst(_plrName) + " has left the table";
                        }
                        TriggerDealerChat(_dealerMessage);
					}
				}
                
                base.processIndividualMessage(message);
                // The count is checked after the base has removed the player. Invites are
                // triggered only while the table waits.
                if(GetActivePlayerCount() <= this.minimumPlayersOnTable && state == (uint)GameState.GAME_STATE_WAITING)
                {
                    TriggerInviteAnimations(true);
                }
                break;

            default:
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

    #region ANALYTICS
    protected override void UpdateStatDetails(JsonData data)
    {
        int _gameInstanceCount = PrivateGameManager.Instance.PrivateGame ? 2 : 1;
        Message msgId = (Message)(int)data[Constants.JSON_KEY_DATA_MESSAGE];
        switch (msgId)
        {
            case Message.MESSAGE_GAME_WINNER:
                // A non-array XtraData is a single-winner result and goes to the base stats.
                if (!data[Constants.JSON_KEY_XTRADATA].IsArray)
                {
                    base.UpdateStatDetails(data);
                    return;
                }
                // Win events are logged only for hands where the boot amount was collected.
                if (hasCollectedBootAmount)
                {
                    var winner0 = GetPlayer((string)data[Constants.JSON_KEY_XTRADATA][0]["uid"]);
                    // The second winner is looked up only when the array has more than one entry.
                    var winner1 = data[Constants.JSON_KEY_XTRADATA].Count > 1 ? GetPlayer((string)data[Constants.JSON_KEY_XTRADATA][1]["uid"]) : null;
                    handEndTime = System.DateTime.UtcNow;
                    timeBtwHands = handEndTime.Subtract(handStartTime);
                    // Each winner slot held by the local player logs half the pot after an int
                    // cast. For example, pot 1001 logs 500, and holding both slots logs two
                    // events.
                    if (winner0 == playerMe)
                    {
                        GoogleAnalytics.Instance.DoLogEvent("Games Played", GameManager.Instance.GetLoadedLevelName(), "Won", (int)pot / 2);
                    }
                    if (winner1 == playerMe)
                    {
                        GoogleAnalytics.Instance.DoLogEvent("Games Played", GameManager.Instance.GetLoadedLevelName(), "Won", (int)pot / 2);
                    }
                }
                break;
            default:
                base.UpdateStatDetails(data);
                break;
        }
    }
    #endregion

    #region DECLARE_WINNER
    public override void SendMessageToAllPlayers(Message msg, object data)
    {
        JsonData _data = (JsonData)data;
        if (!_data["XtraData"].IsArray)
        {
            base.SendMessageToAllPlayers(msg, data);
            return;
        }
        // One payload object is built once and reused. Its XtraData is replaced for each player
        // before DoAction.
        JsonData _jdSABbase = new JsonData();
        _jdSABbase["Msg"] = _data["Msg"];
        _jdSABbase["Data"] = _data["Data"];
        foreach (Player _player in players)
        {
            if (_player.IsActiveInGame())
            {
                // Each active player gets the entry matching their uid, and anyone matching
                // neither gets the first entry. Index 1 is read here, so the array needs two
                // entries.
                if ((string)_data["XtraData"][0]["uid"] == _player.uid)
                {
                    _jdSABbase["XtraData"] = _data["XtraData"][0];
                }
                else if ((string)_data["XtraData"][1]["uid"] == _player.uid)
                {
                    _jdSABbase["XtraData"] = _data["XtraData"][1];
                }
                else
                {
                    _jdSABbase["XtraData"] = _data["XtraData"][0];
                }
                _player.DoAction(msg, _jdSABbase);
            }
        }
    }
    protected override void DeclareWinner(JsonData message)
    {
        // if not high low split game , return
        if (!message["XtraData"].IsArray)
        {
            base.DeclareWinner(message);
            return;
        }
        // if high low winner array size is less than 2 return from winner animation
        if(message["XtraData"].Count < 2)
        {
            // handle as single player winner and return
            JsonData _dataBase = new JsonData();
            _dataBase["Msg"] = message["Msg"];
            _dataBase["Data"] = message["Data"];
            _dataBase["XtraData"] = message["XtraData"][0];
            base.DeclareWinner(_dataBase);
            return;
        }
        // Both winners must resolve to seated players; if either lookup returns null, the method
        // returns before any animation.
        Player _winner1 = GetPlayer((string)message["XtraData"][0]["uid"]);
        Player _winner2 = GetPlayer((string)message["XtraData"][1]["uid"]);
        // The dealer clap is aimed at the local player's seat position.
        int _playerAt = DefaultPlayerToPos[playerMe];
        if (_winner1 == null || _winner2 == null)
        {
            return;
        }
        infoBox.ShowText(GetWinnerMessage(_winner1, _winner2), 3f);
        potHandler.StartWinAnimation(DefaultPlayerToPos[_winner1]);
        potHandler.StartWinAnimation(DefaultPlayerToPos[_winner2]);
        // HandleInvitesOnHandComplete runs as the clap animation's callback.
        dealer.DoDealerAnimation("dealer_clap", _playerAt, HandleInvitesOnHandComplete);
        // if more than 2 players are active, then it is a resultseq hand
        if(GetNumberOfActivePlayers() > 2)
        {
            SendMessageToAllPlayers(Message.MESSAGE_GAME_WINNER, message);
        }
        else
        {
            // In a two-player hand, a winner who is the local player gets their own entry through
            // DoAction, while any other winner is animated here.
            JsonData _dataBase = new JsonData();
            _dataBase["Msg"] = message["Msg"];
            _dataBase["Data"] = message["Data"];
            // first winner
            if (_winner1 == playerMe)
            {
                _dataBase[Constants.JSON_KEY_XTRADATA] = message["XtraData"][0];
                Util.Log("Data sent to winner : " + _dataBase.ToJson());
                _winner1.DoAction(Message.MESSAGE_GAME_WINNER, _dataBase);
            }
            else
            {
                _winner1.DoWinAnimation(3);
                double _credit = Util.GetDoubleFromJsonData(message["XtraData"][0]["cc"]);
                // The shown gain is the cc credit minus Pot. For example, cc 1500 with Pot 1000
                // shows 500.
                double _amountDiff = _credit - Pot;
                _winner1.DoStatusAmountAnim(_credit, _amountDiff, true);

                // A winner who saw their cards uses SeenToPack, and a blind winner uses
                // BlindToPack.
                if (_winner1.State != PlayerState.PLAYER_STATE_BLIND)
                {
                    _winner1.cards.SeenToPack();
                }
                else
                {
                    _winner1.cards.BlindToPack();
                }
            }
            // second winner
            if (_winner2 == playerMe)
            {
                // The same payload object is reused, with XtraData switched to the second entry.
                _dataBase[Constants.JSON_KEY_XTRADATA] = message["XtraData"][1];
                Util.Log("Data sent to winner : " + _dataBase.ToJson());
                _winner2.DoAction(Message.MESSAGE_GAME_WINNER, _dataBase);
            }
            else
            {
                _winner2.DoWinAnimation(3);
                double _credit = Util.GetDoubleFromJsonData(message["XtraData"][1]["cc"]);
                double _amountDiff = _credit - Pot;
                _winner2.DoStatusAmountAnim(_credit, _amountDiff, true);
                if (_winner2.State != PlayerState.PLAYER_STATE_BLIND)
                {
                    _winner2.cards.SeenToPack();
                }
                else
                {
                    _winner2.cards.BlindToPack();
                }
            }
        }
    }
    #endregion

    #region CALLBACKS
    /// <summary>
    /// This overloads the base winner text with two players. For example, winners named A and B
    /// give "A and B have won the hand."
    /// </summary>
    private string GetWinnerMessage(Player plr1, Player plr2)
    {
        return plr1.Name + " and " + plr2.Name + " have won the hand.";
    }
    #endregion
}
