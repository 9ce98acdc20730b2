/*
 * Draws another player's card in AK47 games. Values in Constants.JOKERLIST show only the joker
 * suit sprite with the value sprite hidden. Any other value shows its suit sprite and its value
 * sprite coloured by suit.
 */
using UnityEngine;

public class CardsOtherAK47 : CardsOther
{
    public override void UpdateCard(Card card, Suit suit, uint val)
    {
        card.cardSuit = suit;
        card.cardValue = val;

        if (Constants.JOKERLIST.Contains(val))
        {
            card.suitGo.spriteName = Util.GetSpriteForSuitFromNguiAtlas(Suit.SUIT_JOKER);
            card.valueGo.gameObject.SetActive(false);
        }
        else
        {
            // The value object is switched back on because a card previously drawn as a joker has
            // it hidden.
            card.valueGo.gameObject.SetActive(true);
            card.suitGo.spriteName = Util.GetSpriteForSuitFromNguiAtlas(suit);
            card.valueGo.spriteName = Util.GetSpriteForSuitValueFromNguiAtlas(val);
            card.valueGo.color = Util.GetSpriteColorForSuit(suit);
        }
    }
}
