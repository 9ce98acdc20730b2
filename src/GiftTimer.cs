/*
 * Destroys its GameObject once more than giftDuration seconds (120 by default) have passed since
 * Start. SetDestroyImmediate shortens the limit, and zero means the next Update destroys it.
 */
using UnityEngine;
using System;

public class GiftTimer : MonoBehaviour
{
	DateTime startTime;
	float giftDuration = 120; // 2 min

	void Start ()
	{
		startTime = System.DateTime.Now;
	}

	void Update ()
	{
		double secondsPassed = System.DateTime.Now.Subtract (startTime).TotalSeconds;

		if (secondsPassed > giftDuration)
			Destroy (this.gameObject);
	}

	public void SetDestroyImmediate (float duration = 0.0f)
	{
		giftDuration = duration;
	}
}
