/*
 * Handles the Escape key and the app lifecycle, and Awake keeps it alive across scene loads.
 * Escape closes every object tagged Popup. With no popups, it quits in the lobby, login or loading
 * scenes, and elsewhere it asks to leave the table. Pausing and resuming raise static actions,
 * message the current game to reset or reload, set Globals.AppBackground, and end or start a stats
 * session when a user exists.
 */
using System;
using UnityEngine;

public class HandleNativeKeys : MonoBehaviour
{
	public static Action OnApplicationPaused;

	public static Action OnApplicationResumed;

	public static Action OnApplicationExit;

	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		GameObject[] popups = GameObject.FindGameObjectsWithTag("Popup");
		if (popups.Length > 0)
		{
			for (int i = 0; i < popups.Length; i++)
			{
				GameObject popup = popups[i];
				// DontRequireReceiver keeps popups that have no ClosePopup method from raising an
				// error.
				popup.gameObject.SendMessage("ClosePopup", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (GameManager.Instance.GetLoadedLevelName() == "lobby" || GameManager.Instance.GetLoadedLevelName() == "login" || GameManager.Instance.GetLoadedLevelName() == "loading")
		{
			Application.Quit();
		}
		else
		{
			GameManager.Instance.ShowTableExitDialog();
		}
	}

	public void OnApplicationPause(bool paused)
	{
		if (GameManager.Instance.GetUser() != null)
		{
			StatsManager.Instance.pauseSession(paused);
		}
		if (paused)
		{
			if (HandleNativeKeys.OnApplicationPaused != null)
			{
				HandleNativeKeys.OnApplicationPaused();
			}
			Util.Log("application going to background...");
			// The game is tested as a Unity object, so a missing or destroyed game skips the
			// message.
			if (GameManager.Instance.GetGame())
			{
				GameManager.Instance.GetGame().SendMessage("ResetAutoPackCount");
			}
			Globals.AppBackground = true;
			if (GameManager.Instance.GetUser() != null)
			{
				StatsManager.Instance.EndSession();
			}
		}
		else
		{
			if (HandleNativeKeys.OnApplicationResumed != null)
			{
				HandleNativeKeys.OnApplicationResumed();
			}
			Util.Log("application coming to foreground...");
			Globals.AppBackground = false;
			if (GameManager.Instance.GetGame())
			{
				GameManager.Instance.GetGame().SendMessage("ReloadGame");
			}
			if (GameManager.Instance.GetUser() != null)
			{
				StatsManager.Instance.StartSession();
			}
		}
	}

	public void Awake()
	{
		Util.Log("application started");
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	public void OnApplicationQuit()
	{
		Util.Log("application ended");
		if (HandleNativeKeys.OnApplicationExit != null)
		{
			HandleNativeKeys.OnApplicationExit();
		}
		if (GameManager.Instance.GetUser() != null)
		{
			// The session is ended only when a user is loaded.
			StatsManager.Instance.EndSession();
		}
	}
}
