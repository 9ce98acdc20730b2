/*
 * Runs the slap gift effect. Only the first DoSlapEffect call acts, and it vibrates and shakes the
 * player picture only when this seat belongs to the local user.
 */
using UnityEngine;

public class SlapController : GiftController
{
	private bool firstTime = true;

	private void Start()
	{
	}

	public void DoSlapEffect()
	{
		if (this.firstTime)
		{
			DoEffect();
			this.firstTime = false;
		}
	}

	private void DoEffect()
	{
		// The seat's player is looked up by this object's name.
		Player player = GameManager.Instance.GetGame().GetPlayer(base.gameObject.name);
		if (player && player.uid == GameManager.Instance.GetUser().uid)
		{
			Handheld.Vibrate();
			base.Shake(player.playerPic.gameObject, 0.08f, 0.005f);
		}
	}

	public void CallDealerSlap()
	{
		GameManager.Instance.GetGame().dealer.DoDealerAnimation("dealer_slap", null, null);
	}

	public void DestroyThis()
	{
		// A zero delay hands removal of this object to its GiftTimer.
		base.gameObject.GetComponent<GiftTimer>().SetDestroyImmediate(0f);
	}
}
