/*
 * Names each flag frame's sprite from the current gift's picture, then plays the animation. Frames
 * are numbered from 1 in list order, giving gift_flag_<country>_1, _2 and so on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FlagController : MonoBehaviour {

	public List<UISprite> flagFrames = new List<UISprite> ();
	static private char[] delimiterSet = {'_'};
	// Use this for initialization
	void Awake () 
	{
		LoadFlags (GiftManager.Instance.giftConfigMap [GiftManager.Instance.giftDetails.id].picture);
		GetComponent<Animation> ().Play ();
	}

	private void LoadFlags(string name)
	{
		string country = GetCountryName (name);
		int index = 1;
		foreach (UISprite sprite in flagFrames) {				
			sprite.spriteName = "gift_flag_" + country + "_" + index;
			index++;
		}
	}

	/// <summary>
	/// Takes the third underscore-separated part, lowercased, so a name with fewer than three parts
	/// throws.
	/// </summary>
	private string GetCountryName(string name)
	{
		string[] splitString = name.Split (delimiterSet);
		return splitString [2].ToLower ();
	}
	
}
