/*
 * Warning popup. The caller sets WarningMsg and ProceedCallback after creating it, and Start
 * copies the message into the label. Any button click closes the popup, but only proceed runs the
 * callback first.
 */
using System;
using UnityEngine;

public class StakesHighWarningBehaviour : MonoBehaviour {
    public UIButton proceedBtn;
    public UIButton ignoreBtn;
    public UILabel msg;

    private string warningMsg = string.Empty;
    private Action callback = null;

    public string WarningMsg {
        get { return warningMsg; }
        set { warningMsg = value; }
    }

    public Action ProceedCallback {
        get { return callback; }
        set { callback = value; }
    }

    void Awake() {
        UIEventListener.Get(proceedBtn.gameObject).onClick += HandleClick;
        UIEventListener.Get(ignoreBtn.gameObject).onClick += HandleClick;
    }

    // Use this for initialization
    void Start () {
        // Read only once, so changes to WarningMsg after Start are not shown.
        msg.text = WarningMsg;
    }

    private void HandleClick(GameObject go) {
        switch (go.name) {

            case "proceed_btn":
                if(ProceedCallback != null) {
                    ProceedCallback();
                }
                break;

            case "ignore_btn":
            break;
        }

        // Reached for every button name, including unknown ones, so each click closes the popup.
        ClosePopup();
    }

    public void ClosePopup() {
        Destroy(this.gameObject);
    }

}
