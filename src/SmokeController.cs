/*
 * Plays the dealer's smoke animation on start unless isTrail is set. It swaps the ashtray between
 * its smoking and empty sprites.
 */
using UnityEngine;
public class SmokeController : GiftController {
	public UISprite ashtrayWithoutSmoke;
	public UISprite ashtrayWithSmoke;

	// Use this for initialization
	void Start () {
		if(!isTrail)	
			GameManager.Instance.GetGame().dealer.DoDealerAnimation("dealer_smoke", null, null);
	}

	public void DisplayAshTrayWithCig(){
		// Both swaps are skipped when the smoking sprite is unassigned.
		if (ashtrayWithSmoke != null) {
			ashtrayWithoutSmoke.gameObject.SetActive(false);
			ashtrayWithSmoke.gameObject.SetActive(true);
		}
	}

	public void DisplayEmptyAshTray(){
		if (ashtrayWithSmoke != null) {
			ashtrayWithSmoke.gameObject.SetActive(false);
			ashtrayWithoutSmoke.gameObject.SetActive(true);
		}
	}
	
}
