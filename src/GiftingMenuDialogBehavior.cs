/*
 * Hosts the gift popup and switches between its gift list panel and its player picker panel. Child
 * tiles reach it through SendMessageUpwards: SetCurrentGift, ShowGiftDialog and ClosePopup.
 * ClosePopup destroys the whole popup.
 */
using UnityEngine;
using LitJson;

public class GiftingMenuDialogBehavior : MonoBehaviour {

	public UIButton closeBtn;
	public UIWidget GiftSelectDialog;
	public UIWidget PlayerSelectDialog;
	// Use this for initialization
	void Start () {
		UIEventListener.Get(closeBtn.gameObject).onClick += HandleGiftMenuClick;	
	}

	void HandleGiftMenuClick(GameObject go){
		string btnName =  go.name;
		switch(btnName){
		// Only a button named close is handled, and it logs a stat before closing.
		case "close":
			StatsManager.Instance.LogCountStats("game_action","kingdom",GameManager.Instance.GetLoadedLevelName(),"gift_screen", "close", string.Empty, 0, 0, 0, 0);
			ClosePopup();
			break;
	    }
	}
	
	void ShowPlayerSelectDialog() {
		GiftSelectDialog.gameObject.SetActive(false);
		PlayerSelectDialog.gameObject.SetActive(true);
	}
	
	void ShowGiftDialog() {
		PlayerSelectDialog.gameObject.SetActive(false);
		GiftSelectDialog.gameObject.SetActive(true);		
	}

	public void SetCurrentGift(GiftData giftDetails) {
		// The gift is set before the picker is activated because the picker's OnEnable reads its
		// id.
		PlayerSelectDialog.gameObject.GetComponent<GiftingSelectFriendsDialogBehavior>().SetGiftData(giftDetails);
		ShowPlayerSelectDialog();
	}

	public void ClosePopup(){
		Destroy(gameObject);
	}

	public void DisableButton() {
		ClosePopup();
	}
}
