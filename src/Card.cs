/*
 * Draws one card as either its face or its back by switching openGo and closedGo on and off.
 * IsCardOpen reads the face object's active state, and Reset clears the suit, value and sprites.
 */
using UnityEngine;
using System;

public class Card : MonoBehaviour {

    public Suit cardSuit;
	public uint cardValue;
	public UISprite suitGo;
	public UISprite valueGo;

	public GameObject openGo;
	public GameObject closedGo;
	
	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OpenCard(bool open = true) {
        if (open)
        {
            openGo.gameObject.SetActive(true);
            closedGo.gameObject.SetActive(false);
        }
        else
        {
            openGo.gameObject.SetActive(false);
            closedGo.gameObject.SetActive(true);
        }
	}
	
	public bool IsCardOpen() {
		return openGo.gameObject.activeSelf;
	}
	
	public virtual void Reset() {
		cardSuit = Suit.SUIT_CLUBS;
		cardValue = 0;
		suitGo.spriteName = String.Empty;
		valueGo.spriteName = String.Empty;
		var widget = GetComponent<UIWidget>();
		// Brings back full opacity, but only if a UIWidget is attached.
		if(widget) widget.alpha = 1;
	}
}
