/*
 * Switches the HUD gift button between the dance and gift icons and shows a FREE or TRY IT! badge.
 * Hiding the badge or swapping icons sets shouldCheckFreeGifts. The next Update then runs
 * CheckGiftStatus("All") once and clears the flag, so refreshes are deferred to a frame.
 */
using UnityEngine;

public class GiftHudIconController : GiftIconController
{
	public GameObject freeIcon;
	public GameObject danceIcon;
	public GameObject giftIcon;
	public bool shouldCheckFreeGifts = false;

	Color COLOR_GREY = new Color(0.2784f, 0.298f, 0.3137f);
	

	
	void Start ()
	{
		CheckGiftStatus ("All");
		if (!GiftManager.Instance.IsGiftingActive()) {
			EnableDanceIcon();
		}
	}
	
	public override void DisableButton()
	{
		freeIcon.SetActive (false);
		shouldCheckFreeGifts = true;
	}
	
	public override void EnableButton(bool isTryIt)
	{
		freeIcon.SetActive (true);
		freeLabel.text = "FREE";
		if (isTryIt) {
			freeLabel.text = "TRY IT!";
		}
	}
	
	public void EnableDanceIcon (){
		shouldCheckFreeGifts = true;
		danceIcon.SetActive (true);
		giftIcon.SetActive (false);
	}
	
	public void DisableDanceIcon(){
		shouldCheckFreeGifts = true;
		danceIcon.SetActive (false);
		giftIcon.SetActive (true);
	}
	
	public bool IsDanceIconActive(){
		return danceIcon.activeSelf;
	}
	
	/// <summary>
	/// Returns whichever icon is showing. ActivateGiftButton tints that icon white or grey and
	/// toggles the collider, so clicks are blocked while the button is inactive.
	/// </summary>
	private GameObject ActiveIcon(){
		if (danceIcon.activeSelf) {
			return danceIcon;
		} else {
			return giftIcon;
		}
	}
	
	public void ActivateGiftButton(bool state)
	{
		GameObject icon = ActiveIcon();
		if(state)
		{
			icon.gameObject.GetComponent<UIWidget>().color = Color.white;
			gameObject.GetComponent<BoxCollider>().enabled = true;
		}
		else
		{
			icon.gameObject.GetComponent<UIWidget>().color = COLOR_GREY;
			gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (shouldCheckFreeGifts) {
			CheckGiftStatus("All");
			shouldCheckFreeGifts = false;
		}
	}
}
