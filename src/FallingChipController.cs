/*
 * Drops one randomly coloured chip from just above the top of the screen. Start sizes the screen
 * in UIRoot units, picks one of the four sprites and places the chip at a random x. A coroutine
 * then waits 0, 1 or 2 whole seconds, spins the chip and tweens it down, and destroys it when the
 * fall tween finishes.
 */
using UnityEngine;
using System.Collections;

public class FallingChipController : MonoBehaviour {

	private float sWidth;
	private float sHeight;
	private string[] spriteNames = {"chip_black", "chip_blue", "chip_orange", "chip_yellow"};

	public UISprite chip;
	void Start () {
		CalculateSize ();

		int index = Random.Range (0, 4);

		float xPos = Random.Range (- sWidth / 2, sWidth / 2);
		float yPos = Random.Range (sHeight / 2 + 130f, sHeight / 2 + 100f);
		chip.gameObject.GetComponent<UISprite>().spriteName = spriteNames[index];
		chip.gameObject.transform.localScale = (new Vector3(0.25f,0.25f,0));
		chip.gameObject.transform.localPosition = (new Vector3(xPos,yPos,0));
		StartCoroutine (ChipFall (xPos));
	}
	
	private void CalculateSize()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot> (gameObject);
		// Converts pixels to UIRoot units. For example, activeHeight 768 on a 1536-pixel-high
		// screen gives 0.5, so a 2048-pixel width becomes 1024.
		float resizeRatio = (float)root.activeHeight / Screen.height;
		sWidth = Mathf.Ceil (Screen.width * resizeRatio);
		sHeight = Mathf.Ceil (Screen.height * resizeRatio);
	}
	
	private IEnumerator ChipFall(float xPos)
	{
		yield return new WaitForSeconds (Random.Range (0, 3));
		EventDelegate ed = new EventDelegate (this, "DeActivate");
		ed.oneShot = true;
		TweenRotation.Begin (chip.gameObject, Random.Range (1, 3), Quaternion.Euler(new Vector3 (180,Random.Range(90,180),0)));
		TweenPosition.Begin (chip.gameObject, Random.Range (1.8f, 3f), new Vector3 (xPos, -Screen.height / 2f, 0)).onFinished.Add(ed);
	}

	private void DeActivate()
	{
		Destroy (chip.gameObject);
	}

}
