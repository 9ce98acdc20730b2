/*
 * Reacts to the app pausing and resuming in the lobby. When the rate-us preference is set, it
 * records a background or foreground success preference. It then raises the static OnExitLobby or
 * OnEnterLobby action for any subscribers.
 */
using System;
using UnityEngine;

public class HandleBGToFGKeysLobby : MonoBehaviour
{
	public bool bgTofgLobby;

	public static Action OnEnterLobby;

	public static Action OnExitLobby;

	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			Util.Log("application going to background in lobby...");
			Util.Log("the value of rated us flag in background is " + Util.GetPreferenceAsBool(GameManager.Instance.RATEUS_DONE));
			// The background success flag is written only after rate-us is done.
			if (Util.GetPreferenceAsBool(GameManager.Instance.RATEUS_DONE))
			{
				Util.SetPreferenceAsBool(GameManager.Instance.RATEUS_BG_SUCCESS, true);
			}
			Util.Log("-------------------------------------------------------------------------------------------OnExitLobby----------------------------");
			// The static action is null until something subscribes, so it is checked before it is
			// invoked.
			if (HandleBGToFGKeysLobby.OnExitLobby != null)
			{
				HandleBGToFGKeysLobby.OnExitLobby();
			}
		}
		else
		{
			Util.Log("application coming to foreground in lobby...");
			if (Util.GetPreferenceAsBool(GameManager.Instance.RATEUS_DONE))
			{
				Util.SetPreferenceAsBool(GameManager.Instance.RATEUS_FG_SUCCESS, true);
			}
			Util.Log("-------------------------------------------------------------------------------------------OnEnterLobby----------------------------");
			if (HandleBGToFGKeysLobby.OnEnterLobby != null)
			{
				HandleBGToFGKeysLobby.OnEnterLobby();
			}
		}
	}
}
