// Facebook and friends: the account-choice dialog of a guest connecting Facebook and its confirmation, the Facebook
// hard gate, and the invite-friends dialog (game friends = the buddy list, all friends = invitable Facebook friends,
// or the "connect with Facebook" panel for a guest). Names are the ones the handlers switch on.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterFacebook()
	{
		Fills["migrateCreateDialog"] = go => {
			go.tag = "Popup";
			MigrateController d = go.AddComponent<MigrateController>();
			d.close = Button(go.transform, "close");
			d.option1 = Button(go.transform, "option_1", typeof(MigrateOptionController));
			d.option2 = Button(go.transform, "option_2", typeof(MigrateOptionController));
		};
		Fills["confirmDialog"] = go => {
			go.tag = "Popup";
			ExitToLobby d = go.GetComponent<ExitToLobby>();
			d.yesBtn = Button(go.transform, "yes_btn", typeof(UISprite));
			d.noBtn = Button(go.transform, "no_btn", typeof(UISprite));
			FbLabel(d.yesBtn.transform, "text", "Yes");
			FbLabel(d.noBtn.transform, "text", "No");
		};
		Fills["hardgateBehavior"] = go => {
			go.tag = "Popup";
			FBHardGateDialogBehavior d = go.GetComponent<FBHardGateDialogBehavior>();
			d.loginBtn = Button(go.transform, "login_btn");
			d.rejectBtn = Button(go.transform, "reject_btn");
		};
		Fills["invite_friend_ui"] = InviteFriendsDialog;
		Fills["invite_friend_row"] = go => {
			go.AddComponent<UIWidget>();
			go.GetComponent<InviteFriendContentController>().selectButton = Button(go.transform, "select");
		};
		Fills["invite_friend_scroll"] = go => go.AddComponent<UIScrollView>();
	}

	/// <summary>Tabs "game_friends_btn" / "all_friends_btn" (each with its "select_all" row), "invite_btn", "close_btn", the
	/// cooldown "statement", the error line, the loader and the Facebook panel ("fb_btn" closes the dialog first).</summary>
	static void InviteFriendsDialog(GameObject go)
	{
		go.tag = "Popup";
		go.AddComponent<UIPanel>();
		InviteFriendDialogBehavior d = go.GetComponent<InviteFriendDialogBehavior>();
		d.inviteButton = Button(go.transform, "invite_btn");
		d.closeButton = Button(go.transform, "close_btn");
		d.gameFriendsButton = Button(go.transform, "game_friends_btn");
		d.allFriendsButton = Button(go.transform, "all_friends_btn");
		d.gameFriendsTab = Child(go.transform, "game_friends").AddComponent<UIWidget>();
		d.allFriendsTab = Child(go.transform, "all_friends").AddComponent<UIWidget>();
		d.allFriendsTab.gameObject.SetActive(false);
		d.selectGamefriends = SelectAll(d.gameFriendsTab.transform, "select_all_button_friends");
		d.selectAllFriends = SelectAll(d.allFriendsTab.transform, "select_all_button_all");
		d.statement = Button(go.transform, "statement");
		d.statement.gameObject.AddComponent<UILabel>();
		d.errorMsg = FbLabel(go.transform, "errorMsg", "Please select a friend to invite");
		d.errorMsg.gameObject.SetActive(false);
		d.scrollview = Prefab("invite_friend_scroll", typeof(UIPanel)).GetComponent<UIPanel>();
		d.inviteFriendsContent = Prefab("invite_friend_row", typeof(InviteFriendContentController));
		d.fbContainer = Child(go.transform, "fb_panel").AddComponent<FBMigrationBehavior>();
		d.fbContainer.fbBtn = Button(d.fbContainer.transform, "fb_btn");
		d.fbContainer.inviteLbl = FbLabel(d.fbContainer.transform, "inviteLbl", "Connect with Facebook to invite your friends");
		d.fbContainer.gameobj = go;
		d.fbContainer.gameObject.SetActive(false);
	}

	/// <summary>The tab's "select all" row; its tick starts hidden.</summary>
	static UIButton SelectAll(Transform tab, string button)
	{
		GameObject row = Child(tab, "select_all");
		InviteFriendContentController c = row.AddComponent<InviteFriendContentController>();
		c.name = FbLabel(row.transform, "name", "Select All");
		c.tickSprite = Child(row.transform, "tick").AddComponent<UISprite>();
		c.tickSprite.gameObject.SetActive(false);
		c.selectButton = Button(row.transform, button);
		return c.selectButton;
	}

	static UILabel FbLabel(Transform parent, string name, string text)
	{
		UILabel label = Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}
}
