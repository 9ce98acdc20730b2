/*
 * Shows a first-time know-teen-patti dialog. It logs a sampled view when created and a yes or no
 * stat on click, then destroys itself. Neither button does anything beyond logging and closing.
 */
using UnityEngine;

public class FtueDialogBehavior : MonoBehaviour 
{

	public UIButton yesBtn;
	public UIButton noBtn;
	
	// Use this for initialization

	void Awake()
	{
		// Logging in Awake counts the view once per dialog instance, before any click can happen.
		StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(),
		                                                    "firsttimeflow_knowteenpatti", "view", string.Empty, string.Empty, 0, 0, 0, 0 ));
		GameManager.Instance.displayFtueDialog = false; // whatever happens dont display again, even if dialog is closed by back key.
	}

	void Start () 
	{
		// Both buttons share one handler that branches on the clicked GameObject's name. The
		// buttons must therefore be named yes_btn and no_btn, since any other name does nothing.
		UIEventListener.Get(yesBtn.gameObject).onClick += HandleFtueClick;
		UIEventListener.Get(noBtn.gameObject).onClick += HandleFtueClick;
	}
	
	void HandleFtueClick (GameObject go)
	{
		switch(go.name)
		{
			case "yes_btn":
				StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(),
				                                                    "firsttimeflow_knowteenpatti", "yes", string.Empty, string.Empty, 0, 0, 0, 0 ));
				ClosePopup();
            	break;
			case "no_btn":
				StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(),
				                                                    "firsttimeflow_knowteenpatti", "no", string.Empty, string.Empty, 0, 0, 0, 0 ));
				ClosePopup();
				break;
		}
	}

	void ClosePopup()
	{
		Destroy(this.gameObject);
	}
}
