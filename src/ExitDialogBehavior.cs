/*
 * Wires the table exit popup's buttons in Start and handles them by GameObject name, so the
 * buttons must be named back_button, exit_to_lobby and new_table. Clicking the popup's own object
 * also closes it, and each handled button ends by destroying the popup.
 */
using UnityEngine;
using System;

public class ExitDialogBehavior : MonoBehaviour {

    public UIButton exitToLobby;
    public UIButton newTable;
    public UIButton backButton;
    /// <summary>
    /// Static, so subscribers hear about a table switch from any exit popup instance.
    /// </summary>
    public static Action OnTableSwitch;
    

	// Use this for initialization
    void Start()
    {
        UIEventListener.Get(backButton.gameObject).onClick += HandleButtonClick;
        UIEventListener.Get(exitToLobby.gameObject).onClick += HandleButtonClick;
        UIEventListener.Get(newTable.gameObject).onClick += HandleButtonClick;
        UIEventListener.Get(this.gameObject).onClick += ClickHandler;
	}

    void ClickHandler(GameObject go)
    {
        ClosePopup();
    }
	
    public void HandleButtonClick(GameObject go)
    {
        // A button with any other name falls through every case and leaves the popup open.
        switch (go.name)
        {
            case "back_button":
                ClosePopup();
                break;

            case "exit_to_lobby":
                GameManager.Instance.ShowTableExitDialog();
                GameManager.Instance.JumpType = jumpTracking.NewtableJump;
                StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "back", "exit", "attempt"));
                GameManager.Instance.isNewTable = false;
                ClosePopup();
                break;

            case "new_table":
                GameManager.Instance.SendCheckForTableRequest();                
                OnTableSwitch.SafeInvoke();
                ClosePopup();
                break;
        }
    }

    public void ClosePopup()
    {
        Destroy(this.gameObject);
    }
}
