// Private tables and invitations: the private-table stake dialog (with and without the variant rows), the high-stakes
// warning and the invitation popup. Names are the ones the handlers switch on.
using UnityEngine;

public static partial class Scenes
{
	static void RegisterPrivate()
	{
		Fills["stakeSettings"] = Fills["noVariation_stakeSettings"] = StakeDialog;
		Fills["warningBehavior"] = go => {
			go.tag = "Popup";
			StakesHighWarningBehaviour d = go.GetComponent<StakesHighWarningBehaviour>();
			d.proceedBtn = Button(go.transform, "proceed_btn");
			d.ignoreBtn = Button(go.transform, "ignore_btn");
			d.msg = FbLabel(go.transform, "msg", "");
		};
		Fills["invite_dialog_ui"] = go => {
			go.tag = "Popup";
			InviteDialogBehavior d = go.GetComponent<InviteDialogBehavior>();
			d.inviteLbl = FbLabel(go.transform, "inviteLbl", "");
			d.inviter_pic = Child(go.transform, "inviter_pic").AddComponent<UITexture>();
			d.twoButtonContainer = Child(go.transform, "two_buttons").AddComponent<UIWidget>();
			d.declineBtn = Button(d.twoButtonContainer.transform, "decline_btn");
			d.acceptBtn = Button(d.twoButtonContainer.transform, "accept_btn");
			d.threeButtonContainer = Child(go.transform, "three_buttons").AddComponent<UIWidget>();
			d.declineBtn_2 = Button(d.threeButtonContainer.transform, "decline_btn");
			d.acceptBtn_2 = Button(d.threeButtonContainer.transform, "accept_btn");
			d.laterBtn = Button(d.threeButtonContainer.transform, "later_btn");
		};
	}

	/// <summary>The stakes (boot, max chaal, pot limit) with the level slider and its plus/minus, one row per game type
	/// (button with its toggle and tick, name), start or update, close; the lock view shows the admin's message and
	/// picture. Both views start hidden: the dialog shows one.</summary>
	static void StakeDialog(GameObject go)
	{
		go.tag = "Popup";
		TableEditDialogBehaviour d = go.GetComponent<TableEditDialogBehaviour>();
		d.default_container = Child(go.transform, "default_container").AddComponent<UIWidget>();
		Transform c = d.default_container.transform;
		d.bootAmt = FbLabel(c, "bootAmt", "");
		d.maxChaal = FbLabel(c, "maxChaal", "");
		d.potLimit = FbLabel(c, "potLimit", "");
		d.slider = Child(c, "slider").AddComponent<UISlider>();
		d.plusButton = Button(c, "plus_btn");
		d.minusButton = Button(c, "minus_btn");
		d.cgpBtn = StakeRow(c, "cgp", out d.cgpTick, out d.cgpName);
		d.vodBtn = StakeRow(c, "vod", out d.vodTick, out d.vodName);
		d.variation1Btn = StakeRow(c, "variation_1", out d.variation1Tick, out d.variation1Name);
		d.variation2Btn = StakeRow(c, "variation_2", out d.variation2Tick, out d.variation2Name);
		d.variation3Btn = StakeRow(c, "variation_3", out d.variation3Tick, out d.variation3Name);
		d.cgpName.text = "Regular";
		d.playBtn = Button(c, "start_btn");
		d.updateBtn = Button(c, "update_btn");
		d.closeBtn = Button(go.transform, "close_btn");
		d.lock_container = Child(go.transform, "lock_container").AddComponent<UIWidget>();
		d.lock_msg = FbLabel(d.lock_container.transform, "lock_msg", "");
		d.game_admin_pic = Child(d.lock_container.transform, "game_admin_pic").AddComponent<UITexture>();
		d.default_container.gameObject.SetActive(false);
		d.lock_container.gameObject.SetActive(false);
	}

	static UIButton StakeRow(Transform parent, string name, out GameObject tick, out UILabel label)
	{
		GameObject row = Child(parent, name + "_row");
		row.AddComponent<UIWidget>();
		UIButton b = Button(row.transform, name + "_btn", typeof(UIToggle));
		tick = Child(b.transform, "tick");
		tick.AddComponent<UISprite>();
		label = FbLabel(row.transform, "name", "");
		return b;
	}
}
