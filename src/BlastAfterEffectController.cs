/*
 * Fades this widget in steps: whenever more than 10 wall-clock seconds pass, its alpha drops by
 * 0.08 and the interval restarts.
 */
using UnityEngine;
using System;

public class BlastAfterEffectController : MonoBehaviour {

	DateTime timer;
	float FADE_TIME = 10;// sec
	float FADE_AMOUNT = 0.08f;
	
	void Start () 
	{
	 	timer = System.DateTime.Now;
	}
	
	void Update () 
	{
		float deltaTime = (float)System.DateTime.Now.Subtract (timer).TotalSeconds;
		if (deltaTime > FADE_TIME) {
			gameObject.GetComponent<UIWidget>().alpha -= FADE_AMOUNT;
			timer = System.DateTime.Now;
		}	
	}
}
