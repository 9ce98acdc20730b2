/*
 * Routes game events to registered receivers: observers register per GameEvent, and Notify
 * delivers to them one frame later through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

// Notification Manager should handle all the events triggered by instant games and broadcast it to the registered games
public class NotificationManager : MonoBehaviour, IBroadCaster {

	private static NotificationManager instance = null;
	/// <summary>
	/// A key exists only while it has at least one receiver, because RemoveObserver drops emptied
	/// lists.
	/// </summary>
	Dictionary<GameEvent,List<IReceiver>> observers_ = new Dictionary<GameEvent,List<IReceiver>>();
	object locker = new object();



	public static NotificationManager Instance {
		get {
			if (instance == null) {
				NotificationManager ntfyMgr = (NotificationManager)FindObjectOfType (typeof(NotificationManager));
				if (ntfyMgr != null)
					instance = ntfyMgr;
				else{
					Util.LogWarning("NotificationManager is not attached to a gameobject");
				}
			}

			return instance;

		}
	}

	public void AddObserver (GameEvent evnt, IReceiver obs)
	{
		lock(locker) {
		List<IReceiver> obOut = null;
		
		bool found = observers_.TryGetValue (evnt, out obOut);
		if (!found) {
			obOut = new List<IReceiver> ();
		}
		
		// Duplicate registrations are ignored, so each receiver gets an event once.
		if (!obOut.Contains (obs)) {
			obOut.Add (obs);
		}
		observers_[evnt] = obOut;
		}
	}

	public void RemoveObserver (GameEvent evnt, IReceiver obs)
	{
		lock(locker) {
		List<IReceiver> obOut = null;
		
		bool found = observers_.TryGetValue (evnt, out obOut);
		if (!found) {
			return;
		}
		
		if (obOut.Contains (obs)) {
			obOut.Remove (obs);
		}
		
		if (obOut.Count == 0) {
			obOut.Clear ();
			obOut = null;
			
			observers_.Remove (evnt);
		} else {
				observers_[evnt] = obOut;
		}
		}
	}
	public void Notify (GameEvent evnt, JsonData data = null)
	{
		StartCoroutine (NotifyAsync(evnt,data));
	}

	/// <summary>
	/// Waits one frame, then calls each receiver from a copy of the list, so receivers may add or
	/// remove observers during delivery; one receiver's exception is logged and does not stop the
	/// rest.
	/// </summary>
	IEnumerator NotifyAsync (GameEvent evnt, JsonData data = null) {
		yield return null;
		lock (locker) {
				List<IReceiver> obOut = null;
			
				bool found = observers_.TryGetValue (evnt, out obOut);
				if (!found) {
			Util.Log(evnt + " Event is not registered in Notification System");
						yield break;
				}
			foreach (IReceiver obs in obOut.ToList()) {
					try {
							obs.OnNotify (evnt, data);
					} catch (Exception e) {
							Util.LogError (evnt + " Exception while Notifying Object " + e.Message);
					}
			}
		}

	}
}
