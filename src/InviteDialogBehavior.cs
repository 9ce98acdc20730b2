/*
 * Shows an incoming table invite with the inviter's name and picture, and records the choice.
 * Decline, accept or later sets GameManager's pending-invite state and the invitation flag, then
 * calls Dequeue on InvitationManager. If the invite is private and the user lacks private table
 * access, accept or later instead set a migration-wait state and open the hard-gate dialog. In
 * every case a stats sample is logged and the popup is destroyed.
 */
using UnityEngine;

public class InviteDialogBehavior : MonoBehaviour
{
	public UIButton declineBtn;
	public UIButton acceptBtn;
	public UIButton declineBtn_2;
	public UIButton acceptBtn_2;
	public UIButton laterBtn;

	public UILabel inviteLbl;
	public UITexture inviter_pic;

	public UIWidget twoButtonContainer;
	public UIWidget threeButtonContainer;


	private InviteState hasPendingInvite = InviteState.INVITE_NONE;
	/// <summary>
	/// Start clears this when the invite is for a private game and the user lacks private table
	/// access.
	/// </summary>
	private bool hasAccessToTable = true;

	void Awake()
	{
		twoButtonContainer.gameObject.SetActive(true);
		threeButtonContainer.gameObject.SetActive(false);
	}

	void Start()
	{
		UIEventListener.Get (declineBtn.gameObject).onClick += ActionHandler;
		UIEventListener.Get (acceptBtn.gameObject).onClick += ActionHandler;
		UIEventListener.Get (laterBtn.gameObject).onClick += ActionHandler;
		UIEventListener.Get (declineBtn_2.gameObject).onClick += ActionHandler;
		UIEventListener.Get (acceptBtn_2.gameObject).onClick += ActionHandler;

		if(GameManager.Instance.GetGame() && GameManager.Instance.GetGame().GetNumberOfActivePlayers() < 2)
		{
			twoButtonContainer.gameObject.SetActive(true);
			threeButtonContainer.gameObject.SetActive(false);
		}

		UpdateStats("display", true);

		if(!GameManager.Instance.HasPrivateTableAccessForUser() && InvitationManager.Instance.PrivateGame)
		{
			hasAccessToTable = false;
		}
	}

	/// <summary>
	/// Game invites use the three-button layout, which includes the later option; regular invites
	/// keep the two-button layout set in Awake.
	/// </summary>
	public void UpdateGameInvite()
	{
		twoButtonContainer.gameObject.SetActive(false);
		threeButtonContainer.gameObject.SetActive(true);
		UpdateRegularInvite();
	}

	public void UpdateRegularInvite()
	{
		inviteLbl.text = InvitationManager.Instance.Inviter + (InvitationManager.Instance.PrivateGame ? " has invited you to a Private Table" : " has invited you to a table");
		StartCoroutine (CommonBehavior.Instance.LoadPicToUITexure(InvitationManager.Instance.InviterPic, inviter_pic));
	}

	/// <summary>
	/// Buttons are matched by object name, so the _2 buttons must use the same names. An unmatched
	/// name leaves action empty and the state unchanged, but the invite is still dequeued and the
	/// popup closed.
	/// </summary>
	void ActionHandler(GameObject go)
	{
		string action = string.Empty;
		switch (go.name)
		{
		case "decline_btn":
			GameManager.Instance.HasPendingInvite = InviteState.INVITE_NONE;
			InvitationManager.Instance.HasInvitation = false;
			action = "decline";
			break;

		case "accept_btn":
			GameManager.Instance.HasPendingInvite = InviteState.INVITE_NOW;
			InvitationManager.Instance.HasInvitation = true;
			action = "join now";
			break;

		case "later_btn":
			GameManager.Instance.HasPendingInvite = InviteState.INVITE_LATER;
			InvitationManager.Instance.HasInvitation = true;
			action = "join later";
			break;
		}

		if(!hasAccessToTable)
		{
			if(GameManager.Instance.HasPendingInvite == InviteState.INVITE_NOW || GameManager.Instance.HasPendingInvite == InviteState.INVITE_LATER)
			{
				GameManager.Instance.HasPendingInvite = InviteState.INVITE_MIGRATION_WAIT;
				InvitationManager.Instance.HasInvitation = false;
				PrivateGameManager.Instance.TriggerFBHardgateDialog(); 
			}
			else
			{
				InvitationManager.Instance.Dequeue();
			}
		}
		else
		{
			InvitationManager.Instance.Dequeue();
		}

		UpdateStats(action, true);

		// Pop up is closed whichever button was clicked
		DeActivate();
	}

	void Update()
	{
	}

	/// <summary>
	/// Logs a Join_invite sample typed private or regular, with cgp for the instant game type and
	/// variation otherwise.
	/// </summary>
	void UpdateStats(string action, bool isHardGate = true)
	{
		string type = PrivateGameManager.Instance.PrivateGame ? "private" : "regular";
		string variation = ((GameManager.Instance.GType == "instant") ? "cgp" : "variation");
		StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName (), "Join_invite", 
		                                     type, variation, action, 0, 0, 0, 0);
	}
	
	private void ClosePopup()
	{
		DeActivate();
	}

	private void DeActivate()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}
