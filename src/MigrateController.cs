/*
 * Shows a popup with two account options, filled from two MigrateInfo records by InitAccountData.
 * Clicking an option highlights it and passes the choice to MigrationManager; closing destroys the
 * popup and reports the close.
 */
using UnityEngine;

public class MigrateController : MonoBehaviour {
	public UIButton close;
	public UIButton option1;
	public UIButton option2;

	public UISprite bg1;
	public UISprite bg2;

	void Awake() {
		UIEventListener.Get(close.gameObject).onClick += HandleClick;
		UIEventListener.Get(option1.gameObject).onClick += HandleClick;
		UIEventListener.Get(option2.gameObject).onClick += HandleClick;
	}

	public void InitAccountData(MigrateOptionController.MigrateInfo fbInfo, MigrateOptionController.MigrateInfo anonInfo) {
		// Broadcasts DeactivateStatusController to UserListener before the two option panels are
		// filled.
		GameManager.Instance.GeneralBroadcaster("UserListener", "DeactivateStatusController");
		option1.gameObject.GetComponent<MigrateOptionController>().UpdateFields(fbInfo);
		option2.gameObject.GetComponent<MigrateOptionController>().UpdateFields(anonInfo);
	}

	/// <summary>
	/// The first sprite gets tab_01 and the second tab_02, so the clicked option and the other
	/// always show different sprites.
	/// </summary>
	private void ChangeSprite(UISprite spr1, UISprite spr2) {
		spr1.GetComponent<UISprite>().spriteName = "tab_01";
		spr2.GetComponent<UISprite>().spriteName = "tab_02";
	}

	public void HandleClick(GameObject go)
	{
		// Cases match GameObject names, so the scene objects must be named close, option_1 and
		// option_2.
		switch(go.name){
		case "close":
			ClosePopup();
			// Destroy is deferred to the end of the frame, so this call still runs after
			// ClosePopup.
			MigrationManager.Instance.MigrateClosed();
			break;
		case "option_1":
			this.ChangeSprite(bg1, bg2);
			MigrationManager.Instance.MigrateToFb();
			break;
		case "option_2":
			this.ChangeSprite(bg2, bg1);
			MigrationManager.Instance.MigrateToAnon();
			break;
		}
	}
		
	public void ClosePopup()
	{
		Destroy(gameObject);
	}
}
