/*
 * Plays the assigned clip at 0.2 volume each time the object is enabled.
 */
using UnityEngine;

public class EnableSound : MonoBehaviour {
    public AudioClip audioClip;

    void OnEnable()
    {
        SoundManager.Instance.PlaySound(audioClip, 0.2f);
    }
}
