/*
 * Handles the local player's cards in Flexi games, where drawing happens in Update. UpdateCards
 * only stores the data. On the first pass that finds the game's PreviousCardSet available, the
 * base class draws it and firstTime is cleared. After that, each changeCardN flag redraws that
 * single card from the stored data and is then reset.
 */
using UnityEngine;
using LitJson;

public class CardsMeFlexi : CardsMe {
	public bool changeCard1 = false;
	public bool changeCard2 = false;
	public bool changeCard3 = false;
	private bool isEnabled = false;
	private JsonData playerCards = null;
	private GameFlexi game = null;


	void Awake() {
		this.game = (GameFlexi)GameManager.Instance.GetGame();
	}

	void Update() {
		if (this.game.firstTime && this.game.PreviousCardSet != null) {
			// The base method is called because this class's own override only stores data.
			base.UpdateCards (this.game.PreviousCardSet);
			this.game.firstTime = false;
		}
		
		if (changeCard1 && !this.game.firstTime) {
			// The stored data needs entries at indexes 0 to 2, each with integer Suit and Value
			// fields, which are cast to Suit and uint.
			this.UpdateCard(this.card1, (Suit)(int)playerCards[0]["Suit"], (uint)(int)playerCards[0]["Value"]);
			changeCard1 = false;
		}
		if (changeCard2 && !this.game.firstTime) {
			this.UpdateCard(this.card2, (Suit)(int)playerCards[1]["Suit"], (uint)(int)playerCards[1]["Value"]);
			changeCard2 = false;
		}
		if (changeCard3 && !this.game.firstTime) {
			this.UpdateCard(this.card3, (Suit)(int)playerCards[2]["Suit"], (uint)(int)playerCards[2]["Value"]);
			changeCard3 = false;
		}
	}

	public override void UpdateCards (JsonData playerCardValues) {
		this.playerCards = playerCardValues;
	}

}
