/*
 * Shows a bet bubble offering a "same" or "double" bet and reports the player's choice to the
 * current game. ShowBetBubble sets which of the blind, chaal or tip buttons is visible, fills in
 * both amounts and stores the button name as the mode. A later click builds a dictionary with the
 * same flag and that mode and sends it as OnHandleBet to the game. ShowBetBubble should run before
 * any click, or mode is still null.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BetController : MonoBehaviour {
        
	public UIButton sameBtn;
	public UIButton doubleBtn;
	public UISprite doubleBtnOverlay;
	public UISprite blindBtn;
	public UISprite chaalBtn;
	public UISprite tipBtn;

	public UILabel sameTxt;
	public UILabel doubleTxt;
	private string mode;

    // Use this for initialization
    void Awake()
    {
        UIEventListener.Get(sameBtn.gameObject).onClick += ClickHandler;
        UIEventListener.Get(doubleBtn.gameObject).onClick += ClickHandler;
		// The bubble's own object shares this handler, so a click on the bubble arrives here under
		// its own name.
		UIEventListener.Get(gameObject).onClick += ClickHandler;
    }

	void ClickHandler(GameObject go) {
		bool isSame = true;

		switch(go.name) {
		case "double":
			// ShowBetBubble turns this overlay on when both amounts match, so the double button
			// then does nothing.
			if(doubleBtnOverlay.gameObject.activeSelf) {
                return;
			} else {
                isSame = false;
            }
 			break;
        case "same":
            isSame = true;
            break;
        case "bet_bubble":
            gameObject.SetActive(false);
            return;
        // Any other name sends a "same" bet, because isSame starts true.
        default:
            break;
		}

		Dictionary<string, object> dataToSend = new Dictionary<string, object>();
		dataToSend["same"] = isSame;
		dataToSend["mode"] = mode;

		GameManager.Instance.GetGame().SendMessage("OnHandleBet", dataToSend);
	}

	public void ShowBetBubble(string btn, string sameTxt, string doubleTxt) {

		switch(btn) {
		case "blind_btn":
			blindBtn.gameObject.SetActive(true);
			chaalBtn.gameObject.SetActive(false);
			tipBtn.gameObject.SetActive(false);
			break;
		case "chaal_btn":
			blindBtn.gameObject.SetActive(false);
			chaalBtn.gameObject.SetActive(true);
			tipBtn.gameObject.SetActive(false);
			break;
		case "tip_btn":
			blindBtn.gameObject.SetActive(false);
			chaalBtn.gameObject.SetActive(false);
            // The tip button stays hidden while isFTUE returns true.
            if (!GameManager.Instance.GetGame().isFTUE())
            {
                tipBtn.gameObject.SetActive(true);
            }
			break;
		}

		gameObject.SetActive(true);

		doubleBtnOverlay.gameObject.SetActive(false);
		
		this.sameTxt.text = sameTxt;
		
		// When both amounts are equal, the double label shows twice MaxChaal instead. For example,
		// with MaxChaal at 500, it shows the abbreviated form of 1000 and the button stays
		// blocked.
		if(doubleTxt.Equals(sameTxt)) {
			doubleTxt = Util.GetAbbreviatedValueForAmount(GameManager.Instance.GetGame().MaxChaal * 2d, 3, true, true);
			doubleBtnOverlay.gameObject.SetActive(true);
		}

		this.doubleTxt.text = doubleTxt;
		
		mode = btn;
	}

    public void disableTip()
    {
        tipBtn.gameObject.SetActive(false);
    }

}
