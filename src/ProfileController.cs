/*
 * Fills and drives a profile popup, either for the local User through UpdateUserDetails or for
 * another player described by a JsonData record through UpdateUserShortDetails. One of these must
 * run before the popup is used. It stores the uid and block state that the report and add-friend
 * handlers read later, and it sets profileView for the close stat. Only then does it hide the
 * loading object and show the container. Best-hand cards go through UpdateBestHand, which picks
 * one of three card layouts by card count, and the close, edit and report handlers all call
 * ClosePopup.
 */
#pragma warning disable 649 // Assigned through the editor.
using Facebook.MiniJSON;
using Facebook.Unity;
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProfileController : MonoBehaviour
{
	/// <summary>
	/// Longest name shown as it is; GetNormalizedName describes how longer names are shortened.
	/// </summary>
	public const int MAX_NAME_CHAR = 12;

	public UILabel userName;
	public UIWidget JumpTpDescription;
	public UILabel levelTitle;
	public UILabel otherLevelTitle;
	public UILabel level;
	public UILabel otherLevel;
	public UILabel levelChips;
	public UILabel otherChipsAmount;
	public UILabel otherGlobalRank;
	public UILabel levelDB;
	public UILabel nextLevelNumber;
	public UILabel nextLevelDB;
	public UILabel nextLevelTitle;
	public UILabel nextLevelChipsRequired;
	public UILabel userReportedLabel;
	public UILabel gamesWon;
	public UILabel biggestPotWon;
	public UILabel bheNoHand;
	public UILabel muteStatus;
	public UIButton closeBtn;
	public UIButton reportUserButton;
	public UIButton addFriendButton;
	public UIButton reportUserButtonLateral;
	public UIButton addFriendButtonLateral;
	public UIButton editProfileBtn;
	public UIButton profilePicBtn;
	public GameObject profileContainer;
	public GameObject anonCreateDialog;
	public GameObject loading;
	/// <summary>
	/// Offsets that place the edit button to the right of the name label and slightly below it in
	/// UpdateUserDetails.
	/// </summary>
	private const float EDIT_DELTA_POSX = 55f;
	private const float EDIT_DELTA_POSY = 5f;
	/// <summary>
	/// Set by UpdateUserShortDetails and read by ReportUser, AddFriend and AddFriendLateral;
	/// UpdateUserDetails does not set it.
	/// </summary>
	private string uid;
	/// <summary>
	/// Stat label for the close event in ClosePopup: player_profile or opponent_profile once an
	/// Update method has run, and empty before that.
	/// </summary>
	private string profileView = string.Empty;
	public UIWidget otherProfileRightSide;
	public UIWidget otherProfileSingleSide;
	public UIWidget report;
	public UIWidget addBuddyContainer;
	public UIWidget addBuddyContainerLateral;
	public UIWidget meChips;
	public UIWidget otherChips;
	public UIWidget nextLevel;
	public UIWidget cardsBhe;
	public GameObject card1;
	public GameObject card2;
	public GameObject card3;
	public GameObject card4;
	public ProfileControllerCardsBehavior bestHandEverDefault;
	public ProfileControllerCardsBehavior bestHandEverFourCard;
	public ProfileControllerCardsBehavior bestHandEverOneCard;
	public List<UISprite> suitSprites = new List<UISprite>();
	public List<UISprite> valueSprites = new List<UISprite>();
	public UIRemoteImage pic;
	/// <summary>
	/// Set together with the muteStatus label text, and passed by ReportUser with uid to the mute
	/// confirmation dialog.
	/// </summary>
	private bool isPlayerBlocked;

	/// <summary>
	/// Hooks up the button clicks. The lateral pair is wired only when both references are
	/// assigned, and both report buttons share ReportUser.
	/// </summary>
	private void Awake()
	{
		// Report User
		UIEventListener.Get(reportUserButton.gameObject).onClick += ReportUser;
		// Add Friend
		UIEventListener.Get(addFriendButton.gameObject).onClick += AddFriend;
		UIEventListener.Get(closeBtn.gameObject).onClick += CloseDialog;
		UIEventListener.Get(editProfileBtn.gameObject).onClick += EditProfile;
		UIEventListener.Get(profilePicBtn.gameObject).onClick += EditProfile;

		if (addFriendButtonLateral != null && reportUserButtonLateral != null)
		{
			// Add Friend lateral
			UIEventListener.Get(addFriendButtonLateral.gameObject).onClick += AddFriendLateral;
			// Report User lateral
			UIEventListener.Get(reportUserButtonLateral.gameObject).onClick += ReportUser;
		}
	}

	private void CloseDialog(GameObject go)
	{
		ClosePopup();
	}

	/// <summary>
	/// Closes this popup, then stops the lobby lottery particles, then opens the anon-create
	/// dialog. ClosePopup calls Play on the particles, so the Stop has to come after it or they
	/// would restart. Unity defers Destroy to the end of the frame, so the rest of this method
	/// still runs.
	/// </summary>
	void EditProfile(GameObject go)
	{
		ClosePopup();
		if (LobbySceneBtnBehavior.GetLotteryIconParticleSystem() != null)
		{
			LobbySceneBtnBehavior.GetLotteryIconParticleSystem().Stop();
		}
		CreateAnonDialog();
		anonCreateDialog.SetActive(true);
	}

	/// <summary>
	/// Adds an instance of the anonCreateDialog prefab as a child of the PopupPanel object, or of
	/// UI Root when the scene has no PopupPanel.
	/// </summary>
	GameObject CreateAnonDialog()
	{
		GameObject root = GameObject.Find("PopupPanel");
		if (!root)
		{
			root = GameObject.Find("UI Root");
		}

		GameObject popup = NGUITools.AddChild(root, anonCreateDialog) as GameObject;
		return popup;
	}

	/// <summary>
	/// Fills the popup with the local user's own chips, current and next level and stats, then
	/// reveals it. The edit controls start disabled and are turned on only for LoginType.FB logins.
	/// </summary>
	public void UpdateUserDetails(User usr)
	{
		meChips.gameObject.SetActive(true);
		otherChips.gameObject.SetActive(false);
		report.gameObject.SetActive(false);
		nextLevel.gameObject.SetActive(true);
		editProfileBtn.gameObject.SetActive(false);
		profilePicBtn.GetComponent<Collider>().enabled = false;

		if (LoginManager.Instance.LoginNetwork == LoginType.FB)
		{
			editProfileBtn.gameObject.SetActive(true);
			profilePicBtn.GetComponent<Collider>().enabled = true;
		}

		userName.text = GetNormalizedName(usr.name);

		levelChips.text = usr.GetCurChipsToAbreviatedString(false) + " Chips";
		level.text = "Level " + usr.level;

		LevelData levelData = GameManager.Instance.GetLevelData(usr.level);
		// When GetLevelData returns null for level + 1, the next-level panel is hidden below
		// instead of filled.
		LevelData nextLevelData = GameManager.Instance.GetLevelData(usr.level + 1);
		levelTitle.text = levelData.title;

		// Daily bonus labels are written only when the runtime check allows it; otherwise they
		// keep their prefab text.
		if (RuntimeManager.Instance.ShouldShowDailyBonusAmount())
		{
			levelDB.text = Util.GetAbbreviatedValueForAmount(levelData.maxDailyBonus) + " Chips";
		}

		if (nextLevelData != null)
		{
			nextLevelNumber.text = "Level " + nextLevelData.level;
			nextLevelChipsRequired.text = Util.GetAbbreviatedValueForAmount(nextLevelData.startingBal) + " Chips";
			if (RuntimeManager.Instance.ShouldShowDailyBonusAmount())
			{
				nextLevelDB.text = Util.GetAbbreviatedValueForAmount(nextLevelData.maxDailyBonus) + " Chips";
			}
			nextLevelTitle.text = nextLevelData.title;
		}
		else
		{
			nextLevel.gameObject.SetActive(false);
		}

		pic.mUrl = usr.pic;

		// Starts in the no-hand state; UpdateBestHand switches it off when it finds a hand with a
		// known card count.
		cardsBhe.gameObject.SetActive(false);
		bheNoHand.gameObject.SetActive(true);

		// A non-empty game type other than the instant ones reads per-type stats from
		// bestHandEverVariations keyed by GType. If that map has no entry for the type, the stat
		// labels keep their prefab text and no hand is shown. Instant or empty types use the
		// user's overall totals.
		if (!string.IsNullOrEmpty(GameManager.Instance.GType) && GameManager.Instance.GType != GameManager.GAME_TYPE_INSTANT && GameManager.Instance.GType != "instant")
		{
			Dictionary<string, BestHandEverVariation> bhev = usr.bestHandEverVariations;
			if (bhev != null && bhev.Count > 0 && bhev.ContainsKey(GameManager.Instance.GType))
			{
				gamesWon.text = bhev[GameManager.Instance.GType].hw.ToString() + "/" + bhev[GameManager.Instance.GType].hp.ToString();
				biggestPotWon.text = Util.GetAbbreviatedValueForAmount(Util.GetDoubleFromJsonData(bhev[GameManager.Instance.GType].bpw)) + " Chips";
				UpdateBestHand(bhev[GameManager.Instance.GType].bhe);
			}
		}
		else
		{
			gamesWon.text = usr.handsWon.ToString() + "/" + usr.handsPlayed.ToString();
			biggestPotWon.text = usr.GetBiggestPotWonAbreviatedString() + " Chips";
			UpdateBestHand(usr.bestHandEver);
		}

		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
			"player_profile", "open");
		profileView = "player_profile";

		loading.gameObject.SetActive(false);
		profileContainer.gameObject.SetActive(true);

		// Places the edit button using half the name label's width plus the deltas. Example: a
		// label at (10, 40) with width 200 puts the button at (10 + 100 + 55, 40 - 5) = (165, 35).
		Vector3 pos = userName.transform.localPosition;
		pos.x += ((userName.localSize.x / 2) + EDIT_DELTA_POSX);
		pos.y -= EDIT_DELTA_POSY;
		editProfileBtn.transform.localPosition = pos;
	}

	/// <summary>
	/// Fills the popup for another player from a JsonData record, read by the keys lvl, title, cc,
	/// lbr, uid, na and pi, plus hw, hp, bpw and bhe for instant games.
	/// </summary>
	public void UpdateUserShortDetails(JsonData usr)
	{
		// The chip section has three modes. An active leaderboard shows the other-player chip
		// panel with level, chips and the lbr global rank. GAME_TYPE_NOLIMITS hides both chip
		// panels. Otherwise the own-profile chip panel is reused with this player's values.
		if (LeaderboardManager.Instance.IsLeaderboardActive())
		{
			meChips.gameObject.SetActive(false);
			otherChips.gameObject.SetActive(true);

			otherLevel.text = "Level " + ((int)usr["lvl"]).ToString();
			otherLevelTitle.text = (string)usr["title"];
			otherChipsAmount.text = Util.GetAbbreviatedValueForAmount(Util.GetDoubleFromJsonData(usr["cc"])) + " Chips";
			otherGlobalRank.text = Util.GetULongFromJsonData(usr["lbr"]).ToString();
		}
		else if (GameManager.Instance.GType == GameManager.GAME_TYPE_NOLIMITS)
		{
			meChips.gameObject.SetActive(false);
			otherChips.gameObject.SetActive(false);
		}
		else
		{
			meChips.gameObject.SetActive(true);
			otherChips.gameObject.SetActive(false);

			level.text = "Level " + ((int)usr["lvl"]).ToString();
			levelTitle.text = (string)usr["title"];
			levelChips.text = Util.GetAbbreviatedValueForAmount(Util.GetDoubleFromJsonData(usr["cc"])) + " Chips";
		}

		// In GAME_TYPE_NOLIMITS, a player whose uid is in the game's uidPlayerisInJumpTP
		// collection gets the faded-in JumpTp description and the single-side layout. Every other
		// player, and every other game type, gets the right-side layout.
		if ((JumpTpDescription != null) && (GameManager.Instance.GType == GameManager.GAME_TYPE_NOLIMITS))
		{
			string uID = (string)usr["uid"];

			if (GameManager.Instance.GetGame().uidPlayerisInJumpTP != null && GameManager.Instance.GetGame().uidPlayerisInJumpTP.Contains(uID))
			{
				Util.UIRectFade(JumpTpDescription, 0.1f, 1.0f);
				otherProfileSingleSide.gameObject.SetActive(true);
			}
			else
			{
				otherProfileRightSide.gameObject.SetActive(true);
			}
		}
		else
		{
			otherProfileRightSide.gameObject.SetActive(true);
		}

		nextLevel.gameObject.SetActive(false);
		editProfileBtn.gameObject.SetActive(false);
		profilePicBtn.GetComponent<Collider>().enabled = false;
		userName.text = GetNormalizedName((string)usr["na"]);
		uid = (string)usr["uid"];

		// A friend gets a dimmed add button with its collider off, the same state AddFriend leaves
		// after a click.
		if (FriendsManager.Instance.IsUserFriend(uid))
		{
			addBuddyContainer.alpha = 0.5f;
			addFriendButton.GetComponent<BoxCollider>().enabled = false;
		}

		// The label and the flag are set together, so ReportUser hands the mute dialog the same
		// state this label shows.
		if (GameManager.Instance.blockedUsers.Contains(uid))
		{
			muteStatus.text = "Unblock Player";
			isPlayerBlocked = true;
		}
		else
		{
			muteStatus.text = "Block Player";
			isPlayerBlocked = false;
		}

		pic.mUrl = (string)usr["pi"];

		cardsBhe.gameObject.SetActive(false);
		bheNoHand.gameObject.SetActive(true);

		// Non-instant types map the record to UserShortTO and read stats from its bhev map for the
		// current GType. Instant types read the flat hw, hp, bpw and bhe keys instead.
		if (GameManager.Instance.GType != GameManager.GAME_TYPE_INSTANT && GameManager.Instance.GType != "instant")
		{
			// Users will come with their best hand ever in game type specific.
			UserShortTO user = UserShortTO.ToObject(usr);

			// With no bhev entry for this type, the stat labels keep their prefab text and the
			// no-hand state set above stays.
			if (user.bhev != null && user.bhev.ContainsKey(GameManager.Instance.GType))
			{
				UpdateBestHand(user.bhev[GameManager.Instance.GType].bhe);

				gamesWon.text = user.bhev[GameManager.Instance.GType].hw.ToString() + "/" + user.bhev[GameManager.Instance.GType].hp.ToString();
				biggestPotWon.text = Util.GetAbbreviatedValueForAmount(Util.GetDoubleFromJsonData(user.bhev[GameManager.Instance.GType].bpw)) + " Chips";

			}
		}
		else
		{
			gamesWon.text = ((int)usr["hw"]).ToString() + "/" + ((int)usr["hp"]).ToString();
			biggestPotWon.text = Util.GetAbbreviatedValueForAmount(Util.GetDoubleFromJsonData(usr["bpw"])) + " Chips";
			UpdateBestHand(usr["bhe"]);
		}

		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
			"opponent_profile", "open");
		profileView = "opponent_profile";
		loading.gameObject.SetActive(false);
		profileContainer.gameObject.SetActive(true);
	}

	/// <summary>
	/// Picks a card layout by card count, checked in this order: 3 uses the default layout, 1 the
	/// one-card layout, and BEST_HAND_EVER_INIT_COUNT_4_CARDS the four-card layout. Any other count
	/// falls back to the no-hand label. A null argument returns before touching anything, so the
	/// state the caller set stays.
	/// </summary>
	void UpdateBestHand(JsonData cards)
	{
		if (cards == null)
		{
			return;
		}

		Debug.Log("Got best hand ever - " + cards.ToJson());

		// Hides all layouts first, so that at most the matching one ends up active.
		bestHandEverFourCard.gameObject.SetActive(false);
		bestHandEverOneCard.gameObject.SetActive(false);
		bestHandEverDefault.gameObject.SetActive(false);

		if (cards.Count == 3)
		{
			bestHandEverDefault.gameObject.SetActive(true);
			bestHandEverDefault.UpdateCards(cards);
		}
		else if (cards.Count == 1)
		{
			bestHandEverOneCard.gameObject.SetActive(true);
			bestHandEverOneCard.UpdateCards(cards);
		}
		else if (cards.Count == ConstantValues.BEST_HAND_EVER_INIT_COUNT_4_CARDS)
		{
			bestHandEverFourCard.gameObject.SetActive(true);
			bestHandEverFourCard.UpdateCards(cards);
		}
		else
		{
			cardsBhe.gameObject.SetActive(false);
			bheNoHand.gameObject.SetActive(true);
			return;
		}

		bheNoHand.gameObject.SetActive(false);
	}

	/// <summary>
	/// Closes this popup and opens the mute confirmation with the uid and block state stored by
	/// UpdateUserShortDetails.
	/// </summary>
	void ReportUser(GameObject go)
	{
		ClosePopup();
		GameManager.Instance.ShowMuteConfirmationDialog(uid, isPlayerBlocked);
	}

	/// <summary>
	/// Dims the add section and disables the clicked button's collider before sending the request,
	/// so further clicks on it are not received.
	/// </summary>
	void AddFriend(GameObject go)
	{
		addBuddyContainer.alpha = 0.5f;
		go.GetComponent<BoxCollider>().enabled = false;
		FriendsManager.Instance.AddFriend(uid);
	}

	/// <summary>
	/// Works like AddFriend, for the lateral button and its own container.
	/// </summary>
	void AddFriendLateral(GameObject go)
	{
		addBuddyContainerLateral.alpha = 0.5f;
		go.GetComponent<BoxCollider>().enabled = false;
		FriendsManager.Instance.AddFriend(uid);
	}

	/// <summary>
	/// Restarts the lobby lottery particles, logs a close under the current profileView and
	/// destroys the popup.
	/// </summary>
	public void ClosePopup()
	{
		if (LobbySceneBtnBehavior.GetLotteryIconParticleSystem() != null)
		{
			LobbySceneBtnBehavior.GetLotteryIconParticleSystem().Play();
		}
		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(), profileView, "close");
		Destroy(this.gameObject);
	}
	/// <summary>
	/// Typed view of an opponent record; its field names match the JSON keys so that LitJson's
	/// JsonMapper can fill them by name.
	/// </summary>
	class UserShortTO
	{
		public string uid;
		public string na;
		public string pi;
		public uint lvl;
		public uint hw;
		public uint hp;

		public JsonData bhe;

		public Dictionary<string, BestHandEverVariation> bhev;

		public string title;

		public static ProfileController.UserShortTO ToObject(JsonData json)
		{
			// Writes the record out as JSON text and maps that text onto the fields.
			UserShortTO lp = JsonMapper.ToObject<UserShortTO>(json.ToJson());

			return lp;
		}
	}

	/// <summary>
	/// Shortens names longer than MAX_NAME_CHAR. A multi-word name keeps only its first word, even
	/// if that word is itself longer than 12; a single word is cut to its first 12 characters.
	/// Example: 'abcdefgh ijklmnop' (17 chars) becomes 'abcdefgh', and 'abcdefghijklmnop' becomes
	/// 'abcdefghijkl'. Every result then gets an uppercase first letter through
	/// Util.UppercaseFirst.
	/// </summary>
	private static string GetNormalizedName(string name)
	{
		string normalizedName = name;

		if (normalizedName.Length > MAX_NAME_CHAR)
		{
			string[] arrayName = normalizedName.Split(' ');

			if (arrayName.Length > 1)
			{
				normalizedName = arrayName[0];
			}
			else
			{
				normalizedName = normalizedName.Substring(0, MAX_NAME_CHAR);
			}
		}

		return Util.UppercaseFirst(normalizedName);
	}
}
