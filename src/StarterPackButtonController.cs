/*
 * Plays the title label's animation whenever the notification manager posts STARTER_PACK_BLINK.
 * The observer is registered in Awake and removed in Dispose, which OnDestroy calls so a destroyed
 * button stops receiving events.
 */
using System;
using LitJson;
using UnityEngine;

public class StarterPackButtonController : MonoBehaviour, IDisposable, IReceiver {
    public UILabel titleLabel;
	void Awake () {
        AddObservers();
	}

    public void AddObservers() {
        NotificationManager.Instance.AddObserver(GameEvent.STARTER_PACK_BLINK, this);
    }


	private void StartBlinkAnimation() {
		titleLabel.GetComponent<Animation>().Play();
	}

	public void OnNotify(GameEvent evnt, JsonData data) {        
		Util.Log("Got Event on Starter pack button : " + evnt.ToString());
		switch(evnt) {
		case GameEvent.STARTER_PACK_BLINK:  StartBlinkAnimation();
			break;
		}
	}

	public void Dispose() {
        NotificationManager.Instance.RemoveObserver(GameEvent.STARTER_PACK_BLINK, this);
	}

    void OnDestroy() {
        Dispose();
    }
}
