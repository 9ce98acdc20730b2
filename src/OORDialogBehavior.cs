/*
 * Runs the out-of-chips notice. Start wires the okay button and the dialog itself to one handler
 * and logs a view stat; either tap logs an ok stat and destroys the dialog.
 */
using UnityEngine;

public class OORDialogBehavior : MonoBehaviour
{
	public UIButton okay;

	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get (this.okay.gameObject).onClick += HandleClick;
		UIEventListener.Get (this.gameObject).onClick += HandleClick;
		StatsManager.Instance.LogCountStats ("flow", 
			GameManager.Instance.GetLoadedLevelName (), "oor_dialog", "view", string.Empty, string.Empty, 0, 0, 0, 0);
	}
	public void HandleClick (GameObject go)
	{
		StatsManager.Instance.LogCountStats ("flow",
			GameManager.Instance.GetLoadedLevelName (), "oor_dialog", "ok", string.Empty, 
			string.Empty, 0, 0, 0, 0);
		ClosePopup ();
	}

	public void ClosePopup ()
	{
		Destroy (this.gameObject);
	}
}
