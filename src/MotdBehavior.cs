/*
 * Shows a message-of-the-day popup whose text comes from the runtime flag motd_msg. Accepting
 * stores a preference and can open a link before the popup closes.
 */
using UnityEngine;

public class MotdBehavior : MonoBehaviour {

	public UIButton acceptBtn;
	public UILabel motdMessage;

	void Awake() {
		LitJson.JsonData motdMsg = RuntimeManager.Instance.GetFlag("motd_msg");
		// Expects the motd_msg flag to be set; its value is shown as it is.
		motdMessage.text = motdMsg.ToString();
		UIEventListener.Get(acceptBtn.gameObject).onClick += HandleMotdClick;
	}

	private void HandleMotdClick(GameObject go){
		switch(go.name) {
		case "accept_btn":
			LitJson.JsonData motdFlag = RuntimeManager.Instance.GetFlag("motd_flag");
			if(motdFlag != null){
				// The flag's value is used as the name of a preference, which is set to true.
				Util.SetPreferenceAsBool((string)motdFlag, true);
			}

			LitJson.JsonData motdClickURL = RuntimeManager.Instance.GetFlag("motd_url");
			// A link is opened only when motd_url is set and not empty.
			if(motdClickURL != null && ((string)motdClickURL).Length > 0)
				Application.OpenURL(motdClickURL.ToString());
			ClosePopup();
			break;
		}
	}

	private void ClosePopup()
	{
		Destroy(gameObject);
	}
}
