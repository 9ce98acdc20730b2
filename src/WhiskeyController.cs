/*
 * Starts the dealer's whiskey animation unless isTrail is set, and shows or hides the glass sprite
 * when one is assigned.
 */
using UnityEngine;

public class WhiskeyController : GiftController {
	public UISprite whiskeyGlass;
	// Use this for initialization
	void Start () {
		if(!isTrail) 
			GameManager.Instance.GetGame().dealer.DoDealerAnimation("dealer_whiskey", null, null);
	}
	public void DisplayWhiskeyGlass(bool state){
		if (whiskeyGlass != null) {
			whiskeyGlass.gameObject.SetActive(state);
		}
	}
}
