/*
 * Shows loading status text over a spinning chip. Awake replaces the chip's Animator with a
 * looping NGUI rotation tween of one full turn every two seconds. The public methods activate the
 * panel and do one of three things: set a single message, step through a list, or track a Facebook
 * connection wait that sets MigrationManager.checkFB on the way out.
 */
using System.Collections;
using UnityEngine;

public class LoadingStatusController : MonoBehaviour
{
	public UILabel message;
	public UILabel onlineTextCentre;

	private void Awake()
	{
		HackFixChipSpin();
	}

	private void HackFixChipSpin()
	{
		// Throws if no child has an Animator.
		Animator anim = GetComponentInChildren<Animator>();
		GameObject chipObject = anim.gameObject;
		Object.Destroy(anim);
		TweenRotation tr = chipObject.AddComponent<TweenRotation>();
		tr.from = Vector3.zero;
		tr.to = new Vector3(0f, 0f, -360f);
		tr.style = UITweener.Style.Loop;
		tr.duration = 2f;
	}

	public void ShowStatusEvery(string[] messages, float duration = 1f)
	{
		if (onlineTextCentre != null) {
			onlineTextCentre.gameObject.SetActive(false);
		}
		base.gameObject.SetActive(true);
		message.text = string.Empty;
		StartCoroutine(ShowStatusRoutine(messages, duration));
	}

	private IEnumerator ShowStatusRoutine(string[] messages, float duration)
	{
		// The last message stays on screen after the loop ends.
		foreach (string msg in messages) {
			message.text = msg;
			yield return new WaitForSeconds(duration);
		}
	}

	public void ShowStatus(string msg)
	{
		base.gameObject.SetActive(true);
		message.text = msg;
	}

	public void showFBlogin()
	{
		base.gameObject.SetActive(true);
		StartCoroutine(showFBloginStatus());
	}

	private IEnumerator showFBloginStatus()
	{
		message.text = "Connecting to FB";
		onlineTextCentre.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
		int maxDisplayTime = 0;
		// Waits in one-second steps while checkFB stays true, up to 13 steps. Reaching 13 means
		// the wait timed out, so checkFB is set false; an earlier exit resets it to true.
		while (MigrationManager.checkFB && maxDisplayTime <= 12) {
			yield return new WaitForSeconds(1f);
			maxDisplayTime++;
		}
		if (maxDisplayTime == 13) {
			MigrationManager.checkFB = false;
		} else {
			MigrationManager.checkFB = true;
		}
		base.gameObject.SetActive(false);
		onlineTextCentre.gameObject.SetActive(true);
	}

	public void DeactivateStatusController()
	{
		base.gameObject.SetActive(false);
	}
}
