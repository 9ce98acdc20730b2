/*
 * Fans three cards out with position and rotation tweens, then flips this object on its Y axis in
 * two rounds. Each round rotates to 90 degrees, switches which face child of each card is active,
 * and rotates back to 0. The steps are chained through tween onFinished callbacks that name
 * methods by string, with coroutines adding the 2-second pauses. FanoutCards is the entry point,
 * and Start does not call it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//Just for referance of architecture.

public class test1 : MonoBehaviour {
	
	/// <summary>
	/// Each card needs children named "card_open" and "card_folded", because otherwise FindChild
	/// returns null and the SetActive call fails.
	/// </summary>
	public GameObject card1;
	public GameObject card2;
	public GameObject card3;

	void Start () {

		Debug.Log ("in start");
	}

	void FanoutCards()
	{
		//normally fanout code goes here
		TweenPosition.Begin(card1.gameObject, 1f, new Vector3(.15f, .15f, 0));
		// Card1 tilts +20 degrees around z and card3 tilts -13 degrees, while card2 only moves.
		TweenRotation.Begin(card1.gameObject, 1f, Quaternion.Euler(new Vector3(0,0,20)) );

		TweenPosition.Begin(card2.gameObject, 1f, new Vector3(.2f, .38f, 0));

		TweenPosition.Begin(card3.gameObject, 1f, new Vector3(.44f, .39f, 0));
		TweenRotation.Begin(card3.gameObject, 1f, Quaternion.Euler(new Vector3(0,0,-13)) );

		//call the flip cards which has a delay .. after delay flip the cards
		StartCoroutine(FlipCards());
	}

	IEnumerator FlipCards()
	{
		yield return new WaitForSeconds(2);

		//midflip... at 90 degree angle of the card .. it is in vertical position so other sprite is not visible .. here u can swap the sprites
		TweenRotation.Begin(this.gameObject, 1f, Quaternion.Euler(new Vector3(0,90,0)) ).onFinished.Add(new EventDelegate(this, "SwapAndFlipback"));
	}

	void SwapAndFlipback()
	{
		//swap back into the backside before flipping back to people
		swapCard(card1);
		swapCard(card2);
		swapCard(card3);

		//normal states dont give u 360 degree flip ... u need to tween while u are between the frame and at 90 x u should be thr
		//eg: 90 , 180, 270 and 360
		TweenRotation.Begin(this.gameObject, 1f, Quaternion.Euler(new Vector3(0,0,0)) ).onFinished.Add(new EventDelegate(this, "FlipBack"));

	}

	/// <summary>
	/// A coroutine is started here because a tween callback cannot wait by itself.
	/// </summary>
	void FlipBack()
	{
		StartCoroutine(FlipBackAfterDelay());
	}

	private IEnumerator FlipBackAfterDelay()
	{
		yield return new WaitForSeconds(2); //users internet fail for 2 secs unknowningly
		//second mid flip.. at 90 swap the card without showing them
		TweenRotation.Begin(this.gameObject, 1f, Quaternion.Euler(new Vector3(0,90,0)) ).onFinished.Add(new EventDelegate(this, "SwapAndFlipbackAgain"));
	}

	void SwapAndFlipbackAgain()
	{
		//swap back into the backside before flipping back to people
		swapCardBack(card1);
		swapCardBack(card2);
		swapCardBack(card3);
		// This final tween has no onFinished callback, so the sequence ends here.
		TweenRotation.Begin(this.gameObject, 1f, Quaternion.Euler(new Vector3(0,0,0)) );
	}

	/// <summary>
	/// Shows the open face and hides the folded one; swapCardBack does the reverse.
	/// </summary>
	void swapCard(GameObject card)
	{
		//get the transform of side of the deck thats face open.. if u are using front and back then use the back.. if using sides use the side
		Transform transformFrontA = card.transform.FindChild("card_open");
		transformFrontA.gameObject.SetActive(true);
		
		Transform  transformFrontB = card.transform.FindChild("card_folded");
		transformFrontB.gameObject.SetActive(false);
	}

	void swapCardBack(GameObject card)
	{
		//get the transform of front of the deck that needs to be shown .. thats face down .. if ur usign front and back use front .. else if its sides then use that
		Transform transformFrontA = card.transform.FindChild("card_open");
		transformFrontA.gameObject.SetActive(false);
		
		Transform  transformFrontB = card.transform.FindChild("card_folded");
		transformFrontB.gameObject.SetActive(true);
	}
	
}
