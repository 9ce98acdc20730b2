/*
 * Shows a Facebook login gate dialog. The login button starts a migration check for the lobby or
 * tournament screen, and the reject button dequeues a pending invite. Either click then destroys
 * the dialog.
 */
using UnityEngine;

public class FBHardGateDialogBehavior : MonoBehaviour 
{
	public UIButton loginBtn;
	public UIButton rejectBtn;
	public UILabel message;

	private string msg = "You Need To Login To Facebook To Play On A Private Table";

	/// <summary>
	/// An empty argument keeps the default text. The text only reaches the label in Start, so call
	/// this before Start runs.
	/// </summary>
	public void SetMessage(string mymsg = "")
	{
		if(mymsg != string.Empty)
		{
			msg = mymsg;
		}
	}

	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get(loginBtn.gameObject).onClick += ActionHandler;
		UIEventListener.Get(rejectBtn.gameObject).onClick += ActionHandler;
		message.text = msg;
	}
	
	void Update ()
	{
	}

	void ActionHandler(GameObject go)
	{
		switch (go.name) {
		case "login_btn":
			int migtype = (int)GAME_SCREEN.TOURNAMENT;
			if(GameManager.Instance.GetLoadedLevelName() == "lobby")
				migtype = (int)GAME_SCREEN.LOBBY;
			MigrationManager.Instance.checkMigrate(migtype);
			break;
		case "reject_btn":
			GameManager.Instance.DequeueInviteOnMigrateFail();
			break;
		}
		ClosePopup();
	}

	public void ClosePopup()
	{
		this.gameObject.SetActive (false);
		Destroy (this.gameObject);
	}

}
