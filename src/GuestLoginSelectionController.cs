/*
 * Shows one guest avatar choice, loading its picture from the URL keyed by this object's name.
 * Selecting it shows the highlight and hides the overlay, and deselecting does the reverse.
 */
using UnityEngine;

public class GuestLoginSelectionController : MonoBehaviour {
	public UITexture pic;
	public UISprite highlight;
	public UISprite overlay;
	public Gender gender;
	// Use this for initialization
	void Start () {
		StartCoroutine(CommonBehavior.Instance.LoadPicToUITexure(Globals.picURL[gameObject.name], pic.GetComponent<UITexture>()));
	}

	public void SelectImage(){
		highlight.gameObject.SetActive(true);
		overlay.gameObject.SetActive(false);
	}

	public void DeselectImage(){
		highlight.gameObject.SetActive(false);
		overlay.gameObject.SetActive(true);
	}
}
