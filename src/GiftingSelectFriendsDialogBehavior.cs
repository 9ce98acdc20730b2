/*
 * Lets the user pick table recipients for a chosen gift and shows the price to pay. SetGiftData
 * must run before the dialog is enabled, since OnEnable reads the gift id. OnEnable fills the seat
 * entries from the table's players and shows FREE when there are free uses or a try-it offer. Each
 * friend click toggles an entry. UpdateRecepientList then rebuilds the uid list, and
 * UpdateTotalPrice charges only for recipients beyond the free count. Buy sends the gift with
 * those uids and that total. Back clears every selection.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class GiftingSelectFriendsDialogBehavior : MonoBehaviour {

	public List<GiftFriendDetail> selectFriends = new List<GiftFriendDetail>();
	public GiftFriendDetail dealerObject;
	public UILabel priceLabel;
	public UIButton buyBtn;
	public UIButton backBtn;
	public UIButton selectAll;
	public UISprite giftIcon;
	public GameObject buyBtnOverlay;

	private List<string> playerSelectedUids = new List<string>();
	private List<Player> players;
	private int totalCount;
	/// <summary>
	/// Stays -1 until OnEnable reads the free count.
	/// </summary>
	private int totalFreeCount = -1;
	private double giftPrice;
	/// <summary>
	/// Stays -1 until a price is first computed.
	/// </summary>
	private double totalGiftPrice = -1;
	private GiftData selectedGiftDetails;

	public void SetGiftData(GiftData giftDetails) {
		selectedGiftDetails = giftDetails;
	}

	void Start() {
		AttachListeners();
		RegisterHUDClicks ();
	}

	void OnEnable() {
		players = GameManager.Instance.GetGame().GetPlayersOnTable();
		LoadAllFriends ();
		LoadGiftImage ();

		totalFreeCount = GiftManager.Instance.GetFreeGiftCount(selectedGiftDetails.id);
		if(GiftManager.Instance.IsTryItAvailable(selectedGiftDetails.id) || totalFreeCount > 0){
			priceLabel.text = "FREE";
		}
	}

	void LoadGiftImage(){
		if(selectedGiftDetails != null)
			giftIcon.spriteName = selectedGiftDetails.picture;
	}
	void RegisterHUDClicks(){
		UIEventListener.Get(buyBtn.gameObject).onClick += HandleDialogClick;
		UIEventListener.Get(backBtn.gameObject).onClick += HandleDialogClick;
		UIEventListener.Get (selectAll.gameObject).onClick += HandleDialogClick;
	}
	public void DisableOverlay(){
		UpdateTotalPrice ();
	}

	void LoadAllFriends() {
		int index = 0;
		foreach(Player pl in players)
		{
			// Null seats and seats with an empty uid are skipped, so filled entries stay packed at
			// the front of selectFriends.
			if(pl != null && pl.uid != string.Empty)
			{
				selectFriends[index].UpdatePlayerDetail(pl);
				selectFriends[index].gameObject.SetActive(true);
				index++;
			}
		}
		// Entries left over after the real players are hidden.
		for(int i = index; i < selectFriends.Count; i++)
		{
			selectFriends[i].gameObject.SetActive(false);
		}
	}


	void AttachListeners() {
		foreach(GiftFriendDetail c in selectFriends)	
		{
			UIEventListener.Get(c.gameObject).onClick += HandleFriendClick;
		}
		// The dealer entry shares the click handler but is not part of selectFriends.
		UIEventListener.Get(dealerObject.gameObject).onClick += HandleFriendClick;
	}

	public void UpdateFriendStatus() {}

	void UpdateTotalPrice(){
		totalCount = 0;
		foreach(GiftFriendDetail c in selectFriends)	{
			if(c.isSelected())
				totalCount++;
		}
		if(dealerObject.isSelected())
			totalCount++;

		if(totalCount != 0){
			// Free uses cover recipients first. With 2 free and 3 selected, foo is -1, so 1
			// recipient is paid. With 2 free and 1 selected, 0 are paid.
			int foo = totalFreeCount - totalCount;
			totalCount = (foo >= 0) ? 0 : (-1 * foo);
			
			priceLabel.gameObject.SetActive(true);
			// Enable buy btn as some friend is selected
			buyBtnOverlay.gameObject.SetActive(false);
			
			if(selectedGiftDetails != null){
				giftPrice = Util.GetDoubleFromJsonData((JsonData)selectedGiftDetails.price);
				// For example, a price of 500 with 2 paid recipients gives 1000.
				totalGiftPrice = giftPrice * totalCount;
				if(totalCount == 0){
					priceLabel.text = "FREE";
				}else{
					priceLabel.text = Util.GetAbbreviatedValueForAmountAC(totalGiftPrice, 5);
				}
			}
		}
		else{
			totalGiftPrice = 0;	
			priceLabel.text = totalGiftPrice.ToString();
			// enable buy btn overlay as no friends selected	
			buyBtnOverlay.gameObject.SetActive(true);
		}

		// A try-it offer shows FREE whatever the computed total is, and totalGiftPrice keeps its
		// value.
		if(GiftManager.Instance.IsTryItAvailable(selectedGiftDetails.id)){
			priceLabel.text = "FREE";
		}
	}

	void UpdateRecepientList() {
		playerSelectedUids.Clear();
		int playerCountOnTable = 0;
		foreach(GiftFriendDetail c in selectFriends) {
			if(c.ActivePlayer() != null) {
				playerSelectedUids.Add(c.ActivePlayer());
				playerCountOnTable++;
			}
		}
		
		if(dealerObject.isSelected()) {
			// The dealer is sent as the literal uid dealer.
			playerSelectedUids.Add("dealer");
			playerCountOnTable++;
		}
		// Show/Hide select all button
		if(playerCountOnTable < players.Count + 1){
			selectAll.gameObject.SetActive(true);
		}
		else{
			selectAll.gameObject.SetActive(false);
		}
	}

	void HandleDialogClick(GameObject go) {
		string btnName =  go.name;
		switch(btnName){
		case "buy_btn":
			//execute api
			SendGiftMessage();
			break;
		case "back":
			StatsManager.Instance.LogCountStats("game_action","kingdom",GameManager.Instance.GetLoadedLevelName(),"gift_screen", "back", string.Empty, 0, 0, 0, 0);
			ResetParameters();
			// The selection is reset before going back, so the picker starts empty next time.
			SendMessageUpwards("ShowGiftDialog");
			break;
		case "select_all":
			SelectAll();
			break;
		}
	}

	void SelectAll(){
		// Hide select all button
		selectAll.gameObject.SetActive(false);
		foreach(GiftFriendDetail c in selectFriends) {
			// Only visible entries are selected, so hidden empty seats never join the list.
			if(c.gameObject.activeSelf)
				c.ActivateFriend();
		}
		dealerObject.ActivateFriend ();
		UpdateRecepientList();
		UpdateTotalPrice ();
	}

	void SendGiftMessage() {
		// Uses the uid list from the last UpdateRecepientList call and the total from the last
		// UpdateTotalPrice call.
		GiftMessage giftMessage = GiftManager.Instance.ConstructGiftMessage(selectedGiftDetails.id, playerSelectedUids.ToArray(), selectedGiftDetails.price,totalFreeCount);
		GiftManager.Instance.DoGiftRequest(giftMessage, totalGiftPrice);
		SendMessageUpwards("ClosePopup");
	}

	void ResetParameters() {
		totalGiftPrice = 0;
		priceLabel.text = totalGiftPrice.ToString();
		playerSelectedUids.Clear();

		foreach(GiftFriendDetail c in selectFriends) {
			c.ResetInfo();
		}
		dealerObject.ResetInfo();

		selectAll.gameObject.SetActive(true);
		buyBtnOverlay.gameObject.SetActive(true);
	}

	void HandleFriendClick(GameObject go) {
		go.GetComponent<GiftFriendDetail>().HandleFriendClick();
		// The toggle happens even without gift data, but the lists and price only update once a
		// gift is set.
		if(selectedGiftDetails != null) {
			UpdateRecepientList();
			UpdateTotalPrice();
		}
	}

	void DisableDialog() {
		Destroy(gameObject);
	}

}
