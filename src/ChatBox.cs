/*
 * Shows a chat message, then, after the given duration, fades it out over one second and
 * deactivates it. Each call restarts the timer by stopping running coroutines and disabling any
 * fade that is under way. When the fade begins, the text shown is also passed to the game's
 * TriggerDealerChat.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Class is used to send "chat" message from user
/// </summary>
public class ChatBox : MonoBehaviour
{
	public UILabel msg;

    public virtual void ShowText( string text, float duration )
	{
		gameObject.SetActive(true);
		// Alpha is reset because an earlier fade may have left the widget fully transparent.
		GetComponent<UIWidget>().alpha = 0.9f;
		msg.text = text;

		StopAllCoroutines();
		TweenAlpha tween = GetComponent<TweenAlpha>();
		if (tween != null) tween.enabled = false;
		StartCoroutine( StartFading( duration) );
    }

    protected IEnumerator StartFading( float duration )
	{
		yield return new WaitForSeconds( duration );

		EventDelegate ed = new EventDelegate(this, "DeActivate");
		// Because the delegate is one-shot, NGUI removes it after it runs, so repeated fades do
		// not build up extra DeActivate calls.
		ed.oneShot = true;
		TweenAlpha.Begin(this.gameObject, 1.0f, 0.0f).onFinished.Add( ed );
		//Trigger dealer chat single time
		string message = msg.text;
		GameManager.Instance.GetGame().TriggerDealerChat(message, true);


	}

	protected void DeActivate()
	{
		gameObject.SetActive(false);
	}
}
