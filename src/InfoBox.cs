/*
 * Shows a short text box that fades out after a delay. ShowText activates the box and starts a
 * coroutine that waits, then tweens the alpha to 0 over one second and calls DeActivate once. In
 * the lobby, a click stops the tween and deactivates at once. DeActivate hides the box when there
 * is no banner button and destroys it otherwise.
 */
using UnityEngine;
using System.Collections;

public class InfoBox : MonoBehaviour {
	public UILabel lbl;
	public UIButton bannerButton;
	public UIWidget main;

	public void ShowText(string text, float duration = 1.5f)
	{
		gameObject.SetActive(true);
		main.alpha = 0.9f;
		lbl.text = text;

		StartCoroutine(StartFading (duration));
	}
	
	IEnumerator StartFading(float duration)
	{
		yield return new WaitForSeconds(duration);
		
		EventDelegate ed = new EventDelegate(this, "DeActivate");
		ed.oneShot = true;
		TweenAlpha.Begin(main.gameObject, 1f, 0f).onFinished.Add(ed);
	}

	void Start () {
		if (GameManager.Instance.GetLoadedLevelName () == "lobby") {
			if(bannerButton){
				bannerButton.gameObject.SetActive(false);
			}
			UIEventListener.Get (gameObject).onClick += this.HandleClick;
		}
	}

	public void HandleClick (GameObject go) {
		if (bannerButton) {
			bannerButton.gameObject.SetActive (false);
		}
		TweenAlpha tween = main.GetComponent<TweenAlpha>();
		if (tween != null) {
			tween.enabled = false;
			// Clearing onFinished stops the tween from calling DeActivate a second time.
			tween.onFinished.Clear();
		}
		DeActivate ();
	}

	void DeActivate()
	{
		if(bannerButton == null)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
