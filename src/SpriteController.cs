/*
 * Swaps this object's UISprite to a name looked up from a key chosen by option, and leaves it
 * unchanged when the lookup returns empty.
 */
using UnityEngine;

public class SpriteController : MonoBehaviour {

	// Use this for initialization
	public OnCardText option = OnCardText.OC;
	void Start () {
		string onName = "on_card_text";
		if(option == OnCardText.VARIATION)
			onName = "on_card_text_variation";
		string spriteName = ResourceManager.GetSpriteName(onName);
		if(spriteName != string.Empty)
			gameObject.GetComponent<UISprite>().spriteName = spriteName;
	}

}
