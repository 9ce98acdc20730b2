/*
 * Drives the login scene's two entry buttons. Start routes both buttons to one click handler. It
 * also shows the guest option only while the player is not recorded as signed in to Facebook. The
 * handler picks the login path from the clicked object's name. It then starts that connection
 * through LoginManager, shows a status message and logs an attempt sample.
 */
using UnityEngine;

public class LoginSceneBtnBehavior : MonoBehaviour 
{
	public LoadingStatusController statusController;
	public UIButton fbLogin;
	public UIButton annonLogin;
	public UIWidget annonContainer;

    public GameObject anonCreateDialog;

    void Start()
	{
        UIEventListener.Get(fbLogin.gameObject).onClick += HandleClick;
        UIEventListener.Get(annonLogin.gameObject).onClick += HandleClick;

        // The "fbSignedIn" preference defaults to false, so on a first run the guest container is
        // shown.
        if (Util.GetPreferenceAsBool("fbSignedIn", false) == false)
        {
            annonContainer.gameObject.SetActive(true);
        }
        else
        {
            annonContainer.gameObject.SetActive(false);
        }
    }

    public void HandleClick(GameObject go)
    {
        // This is cleared on every click, before the switch, so even a click on an unexpected
        // object resets the lobby-entry flag.
        Globals.Flags[GameFlags.GAME_FLAG_LOBBY_ENTRY_NOT_FIRST] = false;

        // The cases match GameObject names, so renaming either button in the scene silently turns
        // its click into a no-op.
        switch (go.name) 
        {
            case "FB_Button":
                Util.Log("Logging to FB..");
                LoginManager.Instance.ConnectToFb(null);

                statusController.gameObject.SetActive(true);
                statusController.ShowStatus("Connecting to Facebook...");

                StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, "login", "fb", "attempt", "", "", 0, 0, 0, 0);
                break;

            case "Guest_Button":
                Util.Log("Logging as anon..");
                LoginManager.Instance.ConnectAsAnon();

                statusController.gameObject.SetActive(true);
                statusController.ShowStatus("Entering Game...");

                StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, "login", "anon", "attempt", "", "", 0, 0, 0, 0);
                break;

        }
    }

    GameObject CreateAnonDialog()
    {
        // The dialog is parented under "Panel", or under "UI Root" if no "Panel" exists.
        GameObject UIRoot = GameObject.Find("Panel");

        if (!UIRoot)
        {
            UIRoot = GameObject.Find("UI Root");
        }

        GameObject obj = NGUITools.AddChild(UIRoot, anonCreateDialog) as GameObject;

        return obj;
    }
}
