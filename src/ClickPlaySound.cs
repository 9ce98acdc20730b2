/*
 * Plays the assigned clip at full volume when the object gets an OnClick message.
 */
using UnityEngine; 

public class ClickPlaySound : MonoBehaviour {
    public AudioClip audioClip;

    void OnClick()
    {
        SoundManager.Instance.PlaySound(audioClip, 1f);
    }
}
