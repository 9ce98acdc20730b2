using UnityEngine;

/// <summary>
/// Grenade gift: blast, camera shake and an after effect on the target player's panel.
/// </summary>
public class GrenadeController : GiftController 
{
	bool firstTime = true;
	public GameObject blastEffect;
	public GameObject blastAfterEffect;
	public GameObject grenadeImage;
	GameObject afterEffect;

	void Start () {
	
	}

	public void DoBlastEffect()
	{
		// Flag is cleared before DoEffect so a repeat trigger during it does nothing.
		if(firstTime)
		{
			firstTime = false;
			DoEffect();
		}
	}
	public void DoEffect()
	{
		GameObject blast = NGUITools.AddChild(this.gameObject, blastEffect);

		//Find the player by the target user id mentioned in the 
		//coloured userid. Then instantiate the player specific 
		//after affect
		Player player = GameManager.Instance.GetGame().GetPlayer(gameObject.name);

		Handheld.Vibrate();//Not supported on iOS
		GameObject mainCamera = GameObject.FindGameObjectWithTag ("MainCamera");
		Shake (mainCamera, 0.095f, 0.005f);
		if(player)
		{
			this.afterEffect = NGUITools.AddChild(player.profilePanel,blastAfterEffect);
		}
		DisableGrenade ();
	}

	private void DisableGrenade()
	{
		if (grenadeImage != null) {
			grenadeImage.SetActive (false);
		}
	}

	/// <summary>
	/// The after effect lives under the player's panel, not this object, so it is destroyed here
	/// with the grenade.
	/// </summary>
	void OnDestroy()
	{
		Destroy (this.afterEffect);
	}
}
