/*
 * Shows read-only table stakes in a dialog. LoadTableInfo formats the boot, max chaal and pot
 * limit into labels and can show a game-type panel; any click on the dialog deactivates it.
 * Disabling fires the static OnClose action. Disabling or destroying moves PrivateGameManager's
 * game-change state from info-wait to dealing cards.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion

public class TableInfoDialogBehavior : MonoBehaviour
{
    #region Public Fields

    public UILabel bootAmt;

    public UILabel maxChaal;

    public UILabel potLimit;

    public UILabel maxChaalTitle;

    public UIWidget tableType_widget;

    /// <summary>
    /// Static, so it is shared by all instances and invoked on every disable.
    /// </summary>
    public static Action OnClose;

    #endregion

    #region Methods

    private void Start()
    {
        UIEventListener.Get(gameObject).onClick += ClickHandler;
        // The "game_allopen" level relabels the max-chaal row as "Max Blind".
        if (GameManager.Instance.GetLoadedLevelName() == "game_allopen")
        {
            maxChaalTitle.text = "Max Blind";
        }
    }

    private void ClickHandler(GameObject go)
    {
        DeActivate();
    }

    public void LoadTableInfo(double bAmt, double mChaal, double pLimit, string gameType = "")
    {
        this.bootAmt.text = Util.GetAbbreviatedValueForAmount(bAmt, 5, true, true);
        this.maxChaal.text = Util.GetAbbreviatedValueForAmountWithInfinity(mChaal, 5, true);
        this.potLimit.text = Util.GetAbbreviatedValueForAmountWithInfinity(pLimit, 5, true);
        // The font is enlarged only when the formatter returns the ∞ symbol alone.
        if (this.maxChaal.text.Equals("∞"))
        {
            this.maxChaal.fontSize = 19;
        }
        if (this.potLimit.text.Equals("∞"))
        {
            this.potLimit.fontSize = 19;
        }

        // An empty gameType hides the panel. Otherwise the type's display name is uppercased and
        // suffixed with " TEEN PATTI".
        if (gameType != string.Empty)
        {
            tableType_widget.gameObject.SetActive(true);
            gameType = Constants.GAME_TYPE_NAMES[gameType].ToUpper();
            tableType_widget.gameObject.GetComponent<GameInfoDialogBehavior>()
                .LoadGameInfo(gameType + " TEEN PATTI", new Action(PrivateGameManager.Instance.GameInfoCompletedCallback), 18);
        }
        else
        {
            tableType_widget.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Deactivating triggers OnDisable, which also fires OnClose.
    /// </summary>
    private void DeActivate()
    {
        gameObject.SetActive(false);
        Util.Log("On Disable of Table info Dialog by clicking.");
        if (PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_INFOWAIT)
        {
            PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS;
        }
    }

    private void OnDisable()
    {
        OnClose.SafeInvoke();
        Util.Log("On Disable of Table info Dialog");
        if (PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_INFOWAIT)
        {
            PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS;
        }
    }

    private void OnDestroy()
    {
        Util.Log("On Destroy of Table info Dialog");
        if (PrivateGameManager.Instance.GameChangeState == GameChangeAnimState.GAME_CHANGE_ANIM_INFOWAIT)
        {
            PrivateGameManager.Instance.GameChangeState = GameChangeAnimState.GAME_CHANGE_ANIM_DEAL_CARDS;
        }
    }

    #endregion
}
