/*
 * Drives the leaderboard icon in the lobby. Each frame it decides whether the icon's blink
 * animation plays, and it shows the ribbon while the leaderboard manager is in claim mode. Start
 * reads stored preferences once to set doBlink, which Update then checks every frame.
 * ShowLeaderboardMovement is the outside entry point: after a seven-second delay it shows a badge
 * with the rank change, and StopAnimation hides that badge once its animation finishes.
 */
using UnityEngine;

public class LeaderboardIconController : MonoBehaviour
{
	public UISprite ribbon;
	public UISprite icon;
	/// <summary>
	/// Cached from the icon only when blinking is turned on. It stays null until then, so the reset
	/// branches do nothing before the first enable.
	/// </summary>
	private Animation iconBlink;
	public UIWidget lbMovement;
	public UISprite outerSign;
	public UISprite innerSign;
	public UILabel number;
	public UISprite glow;
	private Color glowRingGreen = new Color(0f, 0.86f, 0.59f, 1f);
	private Color glowRingRed = new Color(1f, 0f, 0f, 1f);
	/// <summary>
	/// Set once in Start from preferences and not changed anywhere else in this class.
	/// </summary>
	private bool doBlink = true;

	private void Start()
	{
		// If the leaderboard first-login preference is true, blinking is off for this session and
		// the preference is cleared. Later sessions then take the else branch, where blinking is
		// on whenever the general first-login preference is false.
		if (Util.GetPreferenceAsBool(Globals.FIRST_TIME_LOGIN_LEADERBOARD)) {
			doBlink = false;
			Util.SetPreferenceAsBool(Globals.FIRST_TIME_LOGIN_LEADERBOARD, false);
		} else {
			doBlink = !Util.GetPreferenceAsBool(Globals.FIRST_TIME_LOGIN);
		}
	}

	private void Update()
	{
		// When blinking is suppressed, the animation is stopped and the icon's resting scale
		// restored, but only if the animation was cached earlier.
		if (Globals.Flags[GameFlags.GAME_FLAG_IN_LCB_MODE] || !doBlink) {
			if (iconBlink != null) {
				iconBlink.enabled = false;
				icon.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
				icon.gameObject.GetComponent<UIWidget>().alpha = 255f;
			}
		} else if (doBlink && !Util.GetPreferenceAsBool("leaderboardFTUESeen") && GameManager.Instance.GetLoadedLevelName() == "lobby") {
			// GetComponent runs every frame while the lobby is loaded and the tutorial-seen
			// preference is false.
			iconBlink = icon.gameObject.GetComponent<Animation>();
			if (iconBlink != null) {
				iconBlink.enabled = true;
			}
		}
		// Once the tutorial is marked seen, the animation is stopped and the cached reference
		// cleared, so this block runs at most once per cache.
		if (Util.GetPreferenceAsBool("leaderboardFTUESeen") && GameManager.Instance.GetLoadedLevelName() == "lobby" && iconBlink != null) {
			iconBlink.enabled = false;
			icon.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0f);
			icon.gameObject.GetComponent<UIWidget>().alpha = 255f;
			iconBlink = null;
		}
		// Ribbon visibility is set again every frame rather than only on change.
		if (LeaderboardManager.Instance.IsClaimMode) {
			ribbon.gameObject.SetActive(true);
		} else {
			ribbon.gameObject.SetActive(false);
		}
	}

	private System.Collections.IEnumerator showLeaderboardMovement(object data)
	{
		// The delay comes before the data is read, so a missing key throws only after seven
		// seconds.
		yield return new WaitForSeconds(7f);
		System.Collections.Generic.Dictionary<string, ulong> input = (System.Collections.Generic.Dictionary<string, ulong>)data;
		ulong currentRank = input["currentRank"];
		ulong newRank = input["newRank"];
		// A current rank of zero ends the coroutine without showing the badge.
		if (currentRank == 0uL) {
			yield break;
		}
		lbMovement.gameObject.SetActive(true);
		// Each branch subtracts the smaller rank from the larger, so the unsigned difference never
		// wraps. A lower number is a better rank: current 15 and new 12 shows green plus 3. Equal
		// ranks hide the badge.
		if (currentRank > newRank) {
			glow.color = glowRingGreen;
			outerSign.color = glowRingGreen;
			innerSign.spriteName = "icon_plus";
			number.text = (currentRank - newRank).ToString();
			StartCoroutine(StopAnimation());
		} else if (newRank > currentRank) {
			glow.color = glowRingRed;
			outerSign.color = glowRingRed;
			innerSign.spriteName = "icon_minus";
			number.text = (newRank - currentRank).ToString();
			StartCoroutine(StopAnimation());
		} else {
			lbMovement.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Callers pass a Dictionary&lt;string, ulong&gt; holding currentRank and newRank. Any other
	/// type fails at the cast after the delay.
	/// </summary>
	public void ShowLeaderboardMovement(object data)
	{
		StartCoroutine(showLeaderboardMovement(data));
	}

	/// <summary>
	/// Polls once per frame until the badge's animation stops, then hides the badge. Without an
	/// Animation component the badge stays visible.
	/// </summary>
	private System.Collections.IEnumerator StopAnimation()
	{
		Animation anim = lbMovement.gameObject.GetComponent<Animation>();
		if (anim != null) {
			do {
				yield return null;
			}
			while ( anim.isPlaying);
			lbMovement.gameObject.SetActive(false);
		}
	}
}
