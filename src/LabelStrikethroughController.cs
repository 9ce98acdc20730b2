/*
 * Stretches a label's strike line by setting the sprite's x scale.
 */
using UnityEngine;

public class LabelStrikethroughController : MonoBehaviour {
	
	public UISprite lineSprite;
	
	/// <summary>
	/// size becomes the x scale directly, and y and z are kept.
	/// </summary>
	public void ResizeLine(int size)
	{
		Vector3 lneScl = lineSprite.gameObject.transform.localScale;
		lneScl.x = size;
		lineSprite.gameObject.transform.localScale = lneScl;	
	}
}
