using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/* Call ShowText(string text, float duration = 1.0f, bool showAlways = false)
 * to display an info box with the specified text
 */
public class InfoBoxController : MonoBehaviour
{
	public InfoBox infoBox;

	/// <summary>
	/// Messages wait here until the info box is hidden, and Update shows one at a time in arrival
	/// order.
	/// </summary>
	private Queue<InfoData> infoMessage = new Queue<InfoData>();
	private object queueLock = new object();
	
	private class InfoData
	{
		public string text;
		public float duration;
	}

	private void QueueMessage(InfoData info)
	{
		lock(queueLock)
		{
			// The queue is capped at Globals.Message_Count. When it is full, the oldest message is
			// dropped so the newest one still gets shown.
			if (infoMessage.Count < Globals.Message_Count)
			{
				infoMessage.Enqueue(info);
			}
			else if (infoMessage.Count == Globals.Message_Count)
			{
				infoMessage.Dequeue();
				infoMessage.Enqueue(info);
			}	
		}
	}

	/**
	 * Queues an info message for display
	 */
	public void ShowText(string text, float duration = 1.0f, bool showAlways = false)
	{
		InfoData info = new InfoData();
		info.text = text;
		info.duration = duration;
		// A message starting with "Max Pot" clears every queued message and hides the current box,
		// so it appears next.
		if (text.StartsWith("Max Pot"))
		{
			infoMessage.Clear();
			infoBox.gameObject.SetActive(false);
		}
		// For some messages, we always want to display, irrespective of the queue size
		if (showAlways)
		{
			StartCoroutine(ShowMessageAlways(text, duration));
			return;
		}
		QueueMessage(info);
	}

	/// <summary>
	/// Waits for the box to become inactive and then shows the text directly, bypassing the queue
	/// and its cap.
	/// </summary>
	IEnumerator ShowMessageAlways(string text, float duration)
	{
		lock(queueLock)
		{
			while (infoBox.gameObject.activeSelf)
			{
				yield return null;
			}

			if (!infoBox.gameObject.activeSelf)
			{
				infoBox.ShowText(text, duration);
				yield break;
			}
		}
	}

	void ProcessMessage()
	{
		string actualText = string.Empty;
		float actualDuration = 0.0f;
		lock(queueLock)
		{
			if (!infoBox.gameObject.activeSelf)
			{
				InfoData info = infoMessage.Dequeue();
				actualText = info.text;
				actualDuration = info.duration;
				infoBox.ShowText(actualText, actualDuration);
			}	
		}
	}

	public void ReloadInfoBox()
	{
		infoMessage.Clear();	
	}

	// Update is called once per frame
	void Update () 
	{
		// The count check must come first, because ProcessMessage dequeues without checking and
		// would throw on an empty queue.
		if (infoMessage.Count > 0 && !infoBox.gameObject.activeSelf)
		{
			ProcessMessage();
		}
	}
}
