using UnityEngine;
using System.Collections;


/**
 * Shows a welcome banner at the bottom of the Lobby screen. The banner exists for 3 seconds and is then removed.
 * 
 **/


public class LobbyBottomBannerController : MonoBehaviour {
    public UILabel msg;
  
  
	/// <summary>
	/// The duration argument is ignored; the banner always lasts the fixed three seconds in
	/// StartFading.
	/// </summary>
	public void ShowText(string text, float duration) {
        gameObject.SetActive(true);
        msg.text = text;
        StartCoroutine(StartFading());
  }

  /// <summary>
  /// Destroys rather than hides, so ShowText cannot be called again on the same instance
  /// afterwards.
  /// </summary>
  private IEnumerator StartFading() {
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
