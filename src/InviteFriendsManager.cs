/*
 * Scene singleton that holds state shared with the invite dialog: the scroll counters that decide
 * when the all friends list shifts, the count of invitable friends, the open dialog and a
 * selection flag per token. Instance looks the component up in the scene on first use and logs a
 * warning, returning null, if none exists.
 */
using UnityEngine;

using System.Collections.Generic;
using LitJson;

public class InviteFriendsManager : MonoBehaviour
{
	#region - VARIABLES
	private static InviteFriendsManager instance;
	private int invitableFriendsLength;
	public GameObject inviteFriendDialog;
	private int movementIndexTop = 0;
	private int movementIndexBottom = 0;
	/// <summary>
	/// Selection flag per token, cleared by ResetData.
	/// </summary>
	private Dictionary<string, bool> isSelected = new Dictionary<string, bool>();
	#endregion
	#region - PROPERTIES
	public int InvitableFriendsLength {
		get {
			return invitableFriendsLength;
		} set {
			invitableFriendsLength = value;
		}
	}
	/// <summary>
	/// Negative values are ignored, so the counter never drops below zero as the dialog lowers it
	/// once per shifted row.
	/// </summary>
	public int MovementIndexTop
	{
		get { 
			return movementIndexTop;
		} set {
			if (value >= 0) {
				movementIndexTop = value;
			}
		}
	}
	public int MovementIndexBottom
	{
		get { 
			return movementIndexBottom;
		} set {
			if (value >= 0) {
				movementIndexBottom = value;
			}
		}
	}
	#endregion
	#region - RELOAD
	public void ResetData() {
		isSelected.Clear();
		MovementIndexTop = 0;
		MovementIndexBottom = 0;
	}
	#endregion
	#region - INSTANCE
	public static InviteFriendsManager Instance
	{
		get
		{
			if(instance == null) {
				InviteFriendsManager manager = (InviteFriendsManager)FindObjectOfType(typeof(InviteFriendsManager));
				if(manager != null) {
					instance = manager;
				} else {
					Util.LogWarning("InviteFriendsManager is not attached to a gameobject");
				}
			}
			return instance;
		}
	}
	#endregion
	#region - CHANGE VALUES
	/// <summary>
	/// Only tokens already registered by CheckisSelectedValue are updated; unknown tokens are
	/// ignored.
	/// </summary>
	public void ChangeisSelectValue(string token, bool value) {
		if (isSelected.ContainsKey(token)) {
			isSelected[token] = value;
		}
	}
	
	/// <summary>
	/// The first lookup of a token registers it as selected and returns true.
	/// </summary>
	public bool CheckisSelectedValue(string token) {
		if (isSelected.ContainsKey(token)) {
			return isSelected[token];
		} else {
			isSelected.Add(token,true);
			return true;
		}
	}
	#endregion
}
