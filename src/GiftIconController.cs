/*
 * Decides whether a gift tile shows a free or try-it banner. CheckGiftStatus asks HasFreeGift,
 * which checks starter pack free gifts, the free gift map, and the expiry of gift 100 against
 * server time. It then sets freeCount and freeGiftAvailable and shows the banner through
 * EnableButton. A try-it offer replaces the banner text unless the HUD gift button's dance icon is
 * active. DisableButton and EnableButton are virtual, so subclasses can change how the banner
 * looks.
 */
using UnityEngine;

public class GiftIconController : MonoBehaviour {

	public UILabel freeLabel;
	public int freeCount = 0;
	public GameObject bannerBg;
	public UILabel giftStatus;

	public bool freeGiftAvailable;

	// Use this for initialization
	void Start () {
	
	}

	public void CheckGiftStatus(string giftId){
		if(HasFreeGift(giftId)){
			freeCount = StarterPackManager.Instance.GetFreeCount(giftId);
			// Gift 100 still shows one free use when the starter pack reports zero.
			if(freeCount == 0 && giftId == "100"){
				freeCount = 1;
			}
			EnableButton(false);
			freeGiftAvailable = true;
		}
		else{
			DisableButton();
			freeGiftAvailable = false;
		}

		if(GiftManager.Instance.IsTryItAvailable(giftId)){
			// Try-it is shown on top of any free state, but never while the dance icon is active.
			if(!GameHudBtnBehavior.Instance.giftButton.GetComponent<GiftHudIconController>().IsDanceIconActive()){
				EnableButton(true);
			}
		}
	}

	public int GetFreeGiftCount(string giftId){
		if(HasFreeGift(giftId)){
			// Returns the cached freeCount rather than asking the starter pack again.
			return freeCount;
		}	
		return 0;
	}

	bool HasFreeGift(string giftId)
	{
		if(giftId == "All" && StarterPackManager.Instance.HasFreeGifts())
			return true;
		if(GiftManager.Instance.FreeGiftMap != null && GiftManager.Instance.FreeGiftMap.ContainsKey(giftId)) {
			GiftConsumables gc = null;
			bool success = GiftManager.Instance.FreeGiftMap.TryGetValue(giftId, out gc);
			// A mapped entry counts only when its fc is above zero and the starter pack is marked
			// consumed.
			if(success && gc != null && gc.fc > 0) {
				if(StarterPackManager.Instance.Consumed){
					return true;
				}
			}
		}

		if (giftId == "All" || giftId == "100") {
			uint starterPackValidity = 0;
			// first attempt to see if you have free dance
			bool success = GameManager.Instance.GetUser ().gifts.TryGetValue ("100", out starterPackValidity);

			ulong servertimeMS = GameManager.Instance.GetServerTime ();
			// A missing entry, a zero value, or a value below the server time in ms all count as
			// free. This path also clears isFreeGiftDone.
			if (!success || starterPackValidity < servertimeMS || starterPackValidity == 0) {
				//turn off starter pack availablity
				GameManager.Instance.isFreeGiftDone = false;
				return true;
			}
		}

		return false;
	}

	public virtual void DisableButton() {
	}

	public virtual void EnableButton(bool isTryIt) {
		bannerBg.SetActive(true);
		giftStatus.gameObject.SetActive(true);

		giftStatus.text = "FREE";
		freeLabel.gameObject.SetActive(false);
		// A count of 1 shows plain FREE, while 3 gives "3x FREE". The try-it text then overrides
		// either one.
		if(freeCount > 1){
			giftStatus.text = freeCount + "x FREE";
		}
		if(isTryIt){
			giftStatus.text = "TRY IT!";
		}
	}


}
