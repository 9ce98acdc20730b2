using UnityEngine;

public class StarterGiftController : MonoBehaviour {



    public UISprite img;

	public UILabel label = null;
	// Use this for initialization
	void Start () {
        
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Activates this slot and shows the count prefixed with "x", e.g. "x3".
    /// </summary>
    public void Load(string imgName, string labelTxt) {
        Util.SetActive(this.gameObject, true);
        img.spriteName = imgName;
        label.text = "x"+ labelTxt;
    }
}
