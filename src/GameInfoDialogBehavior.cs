using UnityEngine;
using System;

/// <summary>
/// Tap-to-dismiss info popup with an optional close callback.
/// </summary>
public class GameInfoDialogBehavior : MonoBehaviour {

	/// <summary>
	/// Static, so the newest LoadGameInfo call replaces the callback of any other instance.
	/// </summary>
	public static System.Action finishCallback = null;
	public UILabel textLbl;
	
	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get (this.gameObject).onClick += ClickHandler;
	}
	
	void ClickHandler (GameObject go)
	{

				DeActivate();
	}

	public void LoadGameInfo (string info, System.Action closeCallback = null, int fontSize = 18)
	{
				textLbl.text = info;
				// Only sizes above 18 are applied; smaller values keep the label's current size.
				if (fontSize > 18)
						textLbl.fontSize = fontSize;

				finishCallback = closeCallback;
	}

	/// <summary>
	/// Deactivating triggers OnDisable, which runs the callback once and clears it.
	/// </summary>
	void DeActivate()
	{
		this.gameObject.SetActive (false);
		if(finishCallback != null) //If there is close callback..
		{
			finishCallback();	
		}
	}

	void OnDisable()
	{
		Util.Log("On Disable of Game info Dialog");
		RunFinishCallback();
	}

	void OnDestroy()
	{
		Util.Log("On Destroy of Game info Dialog");
		RunFinishCallback();
	}

	/// <summary>
	/// Runs the close callback at most once: it is cleared before it runs.
	/// </summary>
	void RunFinishCallback()
	{
		System.Action callback = finishCallback;
		finishCallback = null;
		if(callback != null) //If there is close callback..
		{
			callback();	
		}
	}
}
