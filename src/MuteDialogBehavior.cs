/*
 * Shows a yes/no dialog to block or unblock a player. SetParams sets the wording from the current
 * blocked state. On "yes" the player is added to or removed from the local blocked list, the
 * change is posted to the REST endpoint, the action is logged, and the popup closes. Any other
 * button closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class MuteDialogBehavior : MonoBehaviour {
	private const string BLOCK_MSG = "This Will Block All Messages & Invites From This Player, Continue ?";
	private const string UNBLOCK_MSG = "This Will Enable This Player To Send You Messages and Invites, Continue?" ;

	private const string BLOCK_YES_TXT = "Yes Block";
	private const string UNBLOCK_YES_TXT = "Yes UnBlock";

	private const string BLOCK_NO_TXT = "Don't Block";
	private const string UNBLOCK_NO_TXT = "Don't UnBlock";


	public UILabel displayMsg;
	public UIButton yesBtn;
	public UIButton noBtn;
	public UILabel yesLabel;
	public UILabel noLabel;

	/// <summary>
	/// Defaults to true, so without a SetParams call the dialog acts as an unblock.
	/// </summary>
	private bool isPlayerBlocked = true;
	private string uid = "";

	void Start () {
		UIEventListener.Get(yesBtn.gameObject).onClick += HandleClick;
		UIEventListener.Get(noBtn.gameObject).onClick += HandleClick;
	}

	/// <summary>
	/// mute is the player's current state: false shows the block wording and true the unblock
	/// wording.
	/// </summary>
	public void SetParams(string uid, bool mute){
		this.uid = uid;
		isPlayerBlocked = mute;
		if (!isPlayerBlocked) {
			displayMsg.text = BLOCK_MSG;
			yesLabel.text = BLOCK_YES_TXT;
			noLabel.text = BLOCK_NO_TXT;
		} else {
			displayMsg.text = UNBLOCK_MSG;
			yesLabel.text = UNBLOCK_YES_TXT;
			noLabel.text = UNBLOCK_NO_TXT;
		}
	}

	private void HandleClick(GameObject go) {
		switch(go.name) {
			case "yes_btn":
				// The local list is updated before the server request is sent.
				if (!isPlayerBlocked) {
					GameManager.Instance.blockedUsers.Add(uid);
					SendUID(uid, "blockuser");
					StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "block", uid, "", "", 0, 0, 0, 0);
				} else {
					GameManager.Instance.blockedUsers.Remove(uid);
					SendUID(uid, "unblockuser");
					StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), "unblock", uid, "", "", 0, 0, 0, 0);
				}
				break;
			// Any button other than yes_btn, including noBtn, just closes the dialog.
			default:
				ClosePopup();
				break;
		}
	}

	private void SendUID(string uid, string method){
		string URL = Globals.GetRestEndPoint();
		// The sorted dictionary keeps the uid and ruid keys in key order when the request is
		// built.
		SortedDictionary<string, string> sd = new SortedDictionary<string, string>();
		sd.Add("uid", GameManager.Instance.GetUser().uid);
		sd.Add("ruid", uid);
		WWWForm data = GameManager.Instance.BuildPostRequest(sd);
		// The method name is appended to the endpoint, so blockuser and unblockuser use the same
		// base URL.
		StartCoroutine(Util.DoPost (URL + method, data));
		ClosePopup();
	}
		
	private void ClosePopup() {
		Destroy(gameObject);
	}
}
