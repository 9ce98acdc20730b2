using UnityEngine;

/// <summary>
/// Slipper gift: vibrates and shakes the target's picture only when the target is the local user.
/// </summary>
public class ChappalController : GiftController {

	bool firstTime = true;

	void Start ()
	{
	}

	public void DoChappalEffect()
	{
		// Guards against repeat triggers so the effect runs once per instance.
		if (firstTime) {
		        DoEffect ();
			firstTime = false;
		}
	}
	
	void DoEffect()
	{
		// The object's name is used as the target player's id.
		Player player = GameManager.Instance.GetGame().GetPlayer(gameObject.name);

		//Make sure that there is a player and player is this user.
		if(player && player.uid == GameManager.Instance.GetUser().uid)
		{
			Handheld.Vibrate();//Not supported on iOS
			Shake (player.playerPic.gameObject, .08f, 0.005f);
		}
	}
	
	public void CallDealerChappal()
	{
		GameManager.Instance.GetGame().dealer.DoDealerAnimation("dealer_chappal");
	}

	public void DestroyThis()
	{
		gameObject.GetComponent<GiftTimer>().SetDestroyImmediate();
	}

}
