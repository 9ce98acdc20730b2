/*
 * Abstract base for a hand of up to four Card slots. UpdateCards fills the slots that are present
 * from JSON entries, in order. IsOpen and IsFannedOut read the visual state back.
 */
using UnityEngine;
using LitJson;

public abstract class Cards : MonoBehaviour
{
	public Card card1;
	public Card card2;
	public Card card3;
	public Card card4;

	public virtual bool IsOpen()
	{
		// Only the first three cards are checked, so card4's state never changes the result.
		bool isOpen = card1.IsCardOpen() && card2.IsCardOpen() && card3.IsCardOpen();		
		Util.Log("isopen - " + isOpen);
		return isOpen;
	}
    
	public virtual bool IsFannedOut() {
		// This is the z component of the quaternion, not an angle. For a turn about z it equals
		// sin(θ/2), so 0.1 is about 11.5 degrees.
		bool isFannedOut = (card1.gameObject.transform.localRotation.z >= .1f);
		Util.Log("IsFannedOut - " + isFannedOut + " - " + card1.gameObject.transform.localRotation.z + " - " + card1.gameObject.transform.rotation.z);
		return isFannedOut;
	}
	
	public virtual void Reset() {
		// set the current suits and values to invalid
		if(card1 != null) card1.Reset();
		if(card2 != null) card2.Reset();
		if(card3 != null) card3.Reset();
		if(card4 != null) card4.Reset();
	}
	
	public virtual void UpdateCard(Card card, Suit suit, uint val) {
		card.cardSuit = suit;
		card.cardValue = val;
		card.suitGo.spriteName = Util.GetSpriteForSuitFromNguiAtlas(suit);
		card.valueGo.spriteName = Util.GetSpriteForSuitValueFromNguiAtlas(val);
		card.valueGo.color = Util.GetSpriteColorForSuit(suit);
	}
	
	/// <summary>
	/// Missing slots use no entry, so the indices stay packed. If card1 is null, card2 reads
	/// playerCards[0].
	/// </summary>
	public virtual void UpdateCards(JsonData playerCards) {
		int i = 0;
		if(card1 != null) {
			// The JSON values are read as ints and then cast to the Suit enum and to uint.
			UpdateCard(card1, (Suit)(int)playerCards[i]["Suit"], 
			(uint)(int)playerCards[i]["Value"]);
			i++;
		}
		
		if(card2 != null) {
			UpdateCard(card2, (Suit)(int)playerCards[i]["Suit"], 
			(uint)(int)playerCards[i]["Value"]);
			i++;
		}
		
		if(card3 != null) {
			UpdateCard(card3, (Suit)(int)playerCards[i]["Suit"], 
			(uint)(int)playerCards[i]["Value"]);
			i++;
		}
		
		if(card4 != null) {
			UpdateCard(card4, (Suit)(int)playerCards[i]["Suit"], 
			(uint)(int)playerCards[i]["Value"]);
			
		}
	}
}
