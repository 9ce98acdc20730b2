/*
 * Fills the free-chips tab by login type. Anonymous users see a Facebook login offer worth their
 * level's daily bonus. Other users see a status line and may be shown the preselected invite list.
 * Clicking the login button logs an attempt in lcb mode, starts migration check 4 and closes the
 * enclosing popup.
 */
using UnityEngine;

public class FreeChipsTabController : MonoBehaviour 
{
	public UIWidget annonMode;
	public UILabel fbLoginChipAmount;
	public UILabel freeChipsStatement;
	public UIWidget blackBg;
	public UIButton fbLogin;

	void Start()
	{
		UIEventListener.Get(fbLogin.gameObject).onClick += HandleClick;
	}

	public void HandleClick(GameObject go)
	{
		if(MFSManager.Instance.lcbMode)
		{
			StatsManager.Instance.LogCountStats("flow",GameManager.Instance.GetLoadedLevelName(), "lcb", "fb", "attempt", string.Empty, GameManager.Instance.GetUser().level, 0, GameManager.Instance.GetUser().ChipsCur, 0);
		}
		MigrationManager.Instance.checkMigrate(4);
		// SendMessageUpwards calls ClosePopup on this object and its ancestors, so the popup
		// holding the tab closes.
		SendMessageUpwards ("ClosePopup");
	}

	public void Load ()
	{
		LevelData levelData = GameManager.Instance.GetLevelData (GameManager.Instance.GetUser().level);

		if (LoginManager.Instance.LoginNetwork == LoginType.ANON) {

			annonMode.gameObject.SetActive (true);
			
			fbLoginChipAmount.text = "Get " + Util.GetAbbreviatedValueForAmount ((uint)levelData.maxDailyBonus, (int)Util.AmtConvType.CHIPS,true) + " Chips On First Login";
		} 
		else {
			freeChipsStatement.gameObject.SetActive (true);
			freeChipsStatement.text = "You have invited all your friends today,\nCome back tomorrow.";
			// The fetching text replaces the default one until the friends list has loaded.
			if(!MFSManager.Instance.fbInviteFriendsListLoadComplete)
			{
				freeChipsStatement.text = "Fetching FB friends, please comeback in a while.";
			}
			DoInviteFlow ();
		}
	}

	private void DoInviteFlow()
	{
		if (MFSManager.Instance.GetValidInvitableFriendsCount() >= Globals.DEFAULT_INVITE_COUNT && MFSManager.Instance.fbInviteFriendsListLoadComplete && LoginManager.Instance.LoginNetwork == LoginType.FB) {
			blackBg.gameObject.SetActive (true);
			MFSManager.Instance.ShowInvitableFriendsPreselected();
		}
	}
}
