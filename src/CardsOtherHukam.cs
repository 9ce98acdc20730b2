/*
 * Draws another player's card in Hukam games. Any card whose value equals the game's current
 * JokerCard value is shown as a joker: only the joker suit sprite is visible and the value sprite
 * is hidden. Other cards get their suit and coloured value sprites.
 */
using UnityEngine;

public class CardsOtherHukam : CardsOther {

    public override void UpdateCard(Card card, Suit suit, uint val)
    {
        card.cardSuit = suit;
        card.cardValue = val;

        CardStructure joker = GameManager.Instance.GetGame().JokerCard;

		// Suit is ignored, so every card of the joker's value counts as a joker.
		if (joker.Value == val)
        {
            card.suitGo.spriteName = Util.GetSpriteForSuitFromNguiAtlas(Suit.SUIT_JOKER);
            card.valueGo.gameObject.SetActive(false);
        }
        else
        {
            card.valueGo.gameObject.SetActive(true);
            card.suitGo.spriteName = Util.GetSpriteForSuitFromNguiAtlas(suit);
            card.valueGo.spriteName = Util.GetSpriteForSuitValueFromNguiAtlas(val);
            card.valueGo.color = Util.GetSpriteColorForSuit(suit);
        }
    }
}
