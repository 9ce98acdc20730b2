/*
 * Fills one gift tile from a GiftData and forwards clicks to the dialog above it. LoadData sets
 * the name, sprite and price. If the sprite is not valid, it reads a texture from persistent
 * storage instead and caches it by gift name. It then lets the child GiftIconController mark the
 * free or try-it state. Clicking gift 100 plays the dance directly and closes the popup. Any other
 * gift is passed upward with SetCurrentGift.
 */
using UnityEngine;
using System.IO;
using LitJson;

public class GiftingItemBehavior : MonoBehaviour {

	public string giftId;
	public UILabel giftName;
	public UISprite picture;
	public UITexture pic;
	public UILabel giftPriceLabel;
	private bool isFreeGiftAvaialable;

	private GiftData giftItemDetails;

	// Use this for initialization
	void Start () {
		UIEventListener.Get(gameObject).onClick += HandleClick;
	}

	public void LoadData(GiftData giftItem){

		giftItemDetails = giftItem;
		giftId = giftItemDetails.id;
		giftName.text = giftItemDetails.name;
		picture.atlas.name = giftItemDetails.atlas;
		picture.spriteName = giftItemDetails.picture;

		if(!Util.IsSpriteValid(picture)){
			picture.gameObject.SetActive(false);
			pic.gameObject.SetActive(true);
			// Textures are cached by gift name, so later tiles skip the disk read.
			if(GiftManager.Instance.giftTextureCache.ContainsKey(giftItemDetails.name)){
				pic.mainTexture = GiftManager.Instance.giftTextureCache[giftItemDetails.name];
			}
			else{
				try{
					byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/" + GiftDownloadManager.GetImageName(giftItemDetails.url));
					Texture2D tex = new Texture2D(1, 1);
					tex.LoadImage(fileData);

					pic.mainTexture = tex;

					GiftManager.Instance.giftTextureCache[giftItemDetails.name] = pic.mainTexture as Texture2D;
				}
				catch(System.Exception e){
					// A missing or unreadable file only logs and leaves the texture unset.
					Util.LogError ("Error reading file " + e);	
				}
			}
		}

		giftPriceLabel.text = Util.GetAbbreviatedValueForAmountAC(giftItemDetails.price, 5).ToString();
		giftPriceLabel.MarkAsChanged();
		giftPriceLabel.MakePixelPerfect();

		gameObject.GetComponentInChildren<GiftIconController>().CheckGiftStatus(giftId);
	}
	
	void HandleClick(GameObject go){
		if(giftItemDetails.id == "100") {
			// freeGiftAvailable comes from the CheckGiftStatus call made in LoadData.
			GiftManager.Instance.DoDanceDirect(gameObject.GetComponentInChildren<GiftIconController>().freeGiftAvailable);
			SendMessageUpwards("ClosePopup");
		}
		else {
			SendMessageUpwards("SetCurrentGift", giftItemDetails);
		}
	}
}
