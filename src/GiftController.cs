/*
 * Base for gift effects. It plays the current gift's sound from sfx/GiftSounds/ using the gift's
 * configured name, and shakes an object through a ShakeController, adding one the first time.
 */
using UnityEngine;

public class GiftController : MonoBehaviour 
{
	public bool isTrail;

	public void DoSoundEffect()
	{
		string sfxFilePath = ("sfx/GiftSounds/");
		string name = sfxFilePath +  GiftManager.Instance.giftConfigMap[GiftManager.Instance.giftDetails.id].name;
		SoundManager.Instance.PlaySound (name);
	}

	protected virtual void Shake(GameObject obj, float shake_intensity = 0.015f, float shake_decay = 0.005f)
	{
		ShakeController controller = obj.GetComponent<ShakeController> ();
		if (controller == null)
		{
			obj.AddComponent<ShakeController>();
			controller = obj.GetComponent<ShakeController> ();
		}
		controller.Shake (shake_intensity, shake_decay);
	}
}
