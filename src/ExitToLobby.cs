using UnityEngine;
using System;

/// <summary>
/// Confirmation popup with yes and no buttons, used both as the exit-to-lobby prompt and as the
/// dialog shown during the dealer dance (isExitToLobby false).
/// </summary>
public class ExitToLobby : MonoBehaviour
{
	public UIButton yesBtn;
	public UIButton noBtn;
	public UILabel lbl;
	public UITexture overlay;
	Color GreenButton, GreenOutline;

	//To determine whether this a Exit To Lobby or a Back Popup
	public bool isExitToLobby = true;
	public static System.Action OnBackToLobby;
	/// <summary>
	/// Kept alongside the captured greens so button colours can be restored or swapped.
	/// </summary>
	private Color DisabledGreen = new Color(0.35294f, 0.43922f, 0.3294f);
	private string message = "Do you really want to abandon this game?";

	System.Action yesCallback,noCallback;
	public System.Action YesCallback
	{
		get { return yesCallback; }
		set { yesCallback = value; }
	}

	public System.Action NoCallback
	{
		get { return noCallback; }
		set { noCallback = value; }
	}

	public string Message
	{
		get {return message;}
		// Setting Message also updates the label, so lbl must be assigned before this setter runs.
		set{message = value;
			lbl.text = message;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		// Captures the no button's colours before any swap, so LoadDialog can give them to the yes
		// button later.
		GreenButton = noBtn.gameObject.GetComponent<UIWidget>().color;
		GreenOutline = noBtn.GetComponentInChildren<UILabel>().effectColor;
	 
		// Both buttons share one handler, which branches on the GameObject name; renaming either
		// button in the scene changes which branch runs.
		UIEventListener.Get (yesBtn.gameObject).onClick += HandleClick;
		UIEventListener.Get (noBtn.gameObject).onClick += HandleClick;

		lbl.text = message;
	}

	public void HandleClick (GameObject go)
	{
		switch (go.name) {
		case "yes_btn":
			// The dance-dialog stat is logged only when this is not the exit-to-lobby prompt.
			if(!isExitToLobby)
			{
				StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(),
				                                                    "dance_dialog", "yes", string.Empty, string.Empty, 0, 0, 0, 0 ));
			}
			// Cleared before the popup closes and before any callback, so the callback already
			// sees the player as out of the game.
			GameManager.Instance.playerInGame = false;
			// Destroy is deferred to the end of the frame, so the code below still runs on this
			// component.
			ClosePopup(); //Close the current popup
			/* If there is a specific action required, it is handled 
					 * ... else we redirect it to lobby 
					 */
			if (yesCallback != null)
				yesCallback();
			else 
			{
			     Util.Log("The count for rate dialog is " + GameManager.Instance.RateUsFlowCount);
				 Util.Log("rate us flag in user is "+ GameManager.Instance.GetUser().hasRatedUs());
			     if(GameManager.Instance.CheckRateUsDialog())
					GameManager.Instance.SetFlag(GameManager.Instance.SHOW_RATEUS_DIALOG,true); 
				// Only without a yes callback does the rate-us flag get set and the lobby load, so
				// a caller that passes a callback takes over navigation.
				GameManager.Instance.BackToLobby(); 
				StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(),
				"back", "exit", "confirm", string.Empty, 0, 0, 0, 0 ));
			}
			
			// Raised in both yes paths, with or without a callback.
			OnBackToLobby.SafeInvoke();
			break;
		// Any button not named "yes_btn" counts as "no", including other colliders wired to this
		// handler.
		default:
			if(!isExitToLobby)
			{
			   StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(),
			  	         "dance_dialog", "no", string.Empty, string.Empty, 0, 0, 0, 0 ));
		    }
			// The no callback runs before the popup closes, unlike the yes path.
			if (noCallback != null)
				noCallback();
			ClosePopup(); 
			/**
					 * else we close the popup normally */
			StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(),
			                                                    "back", "exit", "cancel", string.Empty, 0, 0, 0, 0 ));
			break;
		}
	}
	
	public void ClosePopup ()
	{
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Both yesCallback and noCallback are stored here.
	/// </summary>
	public void LoadDialog (string msg, System.Action yesCallback, System.Action noCallback, bool swapButtonColors = false,bool IsExitToLobby = false)
	{
		this.YesCallback = yesCallback;
		this.NoCallback = noCallback;
		Message = msg;
		overlay.gameObject.SetActive (true);

		//IF its exit to lobby, then do nothing
		//ELSE disable redirection to lobby and close popup
		isExitToLobby = IsExitToLobby;
	
		// Swaps fill colours so "yes" shows the green captured in Awake and "no" takes the old yes
		// colour with a red outline; hover and pressed are set too so NGUI does not tween back to
		// the old colours.
		if (swapButtonColors) {
			Color myGreen = yesBtn.gameObject.GetComponent<UIWidget>().color;

			yesBtn.gameObject.GetComponent<UIWidget>().color = GreenButton;
			noBtn.gameObject.GetComponent<UIWidget>().color = myGreen;

			Color btnOutline = noBtn.GetComponentInChildren<UILabel>().effectColor;

			yesBtn.GetComponentInChildren<UILabel>().effectColor = btnOutline;
			noBtn.GetComponentInChildren<UILabel>().effectColor = Color.red;

			yesBtn.hover = GreenButton;
			yesBtn.pressed = GreenButton;

			noBtn.hover = myGreen;
			noBtn.pressed = myGreen;
		}

		/* If LoaDialog is called by the dealer dance at the time when a game is in progress.
		 * We need to disable the Yes button, as the user should not be able to leave the table
		 * while dealer is dance
		 * */
		if (GameManager.Instance.GetGame().dealer.CurrentAnimation != "dealer_idle")
			DisableButton();
	}

	/// <summary>
	/// In the dance dialog this closes the whole popup; in exit-to-lobby mode it does nothing.
	/// </summary>
	public void DisableButton()
	{
		if(!isExitToLobby)
			ClosePopup();
	}
}
