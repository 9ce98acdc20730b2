/*
 * Plays music through one AudioSource and short sounds through NGUITools, each gated by
 * GameManager's PlayMusic and PlaySound settings. The object survives scene loads and starts music
 * in Awake, so GameManager.Instance must be reachable by then.
 */
using UnityEngine;

// SoundManager: plays back music and sound.
public class SoundManager : MonoBehaviour
{
    #region singleton
    private static SoundManager instance;

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                SoundManager obj = (SoundManager)FindObjectOfType(typeof(SoundManager));

                if (obj != null)
                    instance = obj;
                else
                {
                    Util.LogWarning("SoundManager is not attached to a gameobject");
                }
            }
            return instance;
        }
    }
    #endregion

    #region monobehavior methods

    public AudioSource musicSrc;

    private void Awake()
    {
        DontDestroyOnLoad(this);
        // hack: start playing music early to avoid load lag
        PlayMusic(true);
    }

    #endregion

    #region public methods
    public void PlayMusic(bool play = true, AudioClip clip = null, float vol = 1f)
    {
        // Music plays only when both the caller and the user setting allow it; otherwise the
        // source is paused rather than stopped, and a null clip keeps the current one.
        bool isMusicPlay = GameManager.Instance.PlayMusic && play;
        
        if (isMusicPlay)
        {
          if (clip) musicSrc.clip = clip;
            musicSrc.volume = vol;
            musicSrc.Play();
        }
        else if (!isMusicPlay)
        {
            musicSrc.Pause();
        }
    }
    
    public AudioSource PlaySound(string clipName)
    {
        if (GameManager.Instance.PlaySound)
        {
            // Loads the clip from Resources on every call and returns null when sound is off.
            AudioClip clip = Resources.Load<AudioClip>(clipName);
            return NGUITools.PlaySound(clip);

        } 
        
        return null;
    }
    
    public void PlaySound(AudioClip clip, float volume = 1f)
    {
        if (GameManager.Instance.PlaySound)
        {
            // Sets NGUITools' shared volume, which stays in effect for later sounds played through
            // NGUITools.
            NGUITools.soundVolume = volume;
            NGUITools.PlaySound(clip);
        }
    }
    
    public void LoadMusicAndPlay(string music, float vol = 1f)
    {
        AudioClip clip = Resources.Load<AudioClip>(music);
        if (clip)
        {
            PlayMusic(true, clip, vol);
        }
        else
        {
            Util.Log("Clip not found - " + music);
        }
    }
    #endregion
}
