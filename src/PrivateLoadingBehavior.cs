using UnityEngine;

/// <summary>
/// Holds the loading message label; the message is set by callers.
/// </summary>
public class PrivateLoadingBehavior : MonoBehaviour
{
	#region Private variables

	public UILabel loadingMsg;
	#endregion

	#region Mono

	// Use this for initialization
	void Start ()
	{
	}

	public void UpdateLoadingMsg(string msg)
	{
		loadingMsg.text = msg;
	}

	// Update is called once per frame
	void Update ()
	{

	}

	#endregion

	#region Custom


	/// <summary>
	/// Deactivates this gameobject
	/// </summary>
	public void DeActivate()
	{
		// Hides only; the object is kept for reuse.
		gameObject.SetActive (false);
	}

	#endregion
}
