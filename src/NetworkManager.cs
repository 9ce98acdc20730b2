/*
 * Every five seconds from Awake, refreshes Globals.Connected from Unity's reachability flag and,
 * while offline in the login scene, shows a toast; the loop lasts as long as the persistent
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 *  Manager with the responsibility of notifying the connectivity
 */
public class NetworkManager : MonoBehaviour {

	void Awake () {
		DontDestroyOnLoad (this);
		StartCoroutine(StartTest());
	}
	
	private IEnumerator StartTest() {
		while(true) {
			Globals.Connected = !(Application.internetReachability == NetworkReachability.NotReachable);
			if(!Globals.Connected && GameManager.Instance.GetLoadedLevelName() == "login") {
				GameManager.Instance.ShowToaster("No Internet Connectivity!", 1f, 5f, true);
			}

			yield return new WaitForSeconds(5f);
		}
	}
}
