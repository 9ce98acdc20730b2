/*
 * Reacts to events during the dealer's dance by switching spotlight and smoke panels. The
 * broadcast methods send a method name to every object tagged DealerDance and its children, so
 * each copy of this component under those objects runs the matching Enable method. Smoke panels
 * hide themselves after three seconds through a coroutine, and enabling the object turns the
 * spotlight off first.
 */
using UnityEngine;
using System.Collections;

// This class handles the specific events sent 
// during the dealer dance in rummy
public class DealerDanceElementsController : MonoBehaviour
{
    public UIPanel spotlight;
    public UIPanel smokeEffect;
    public UIPanel smokeEffectEnd;

    public AudioClip audioClip;

    void OnEnable()
    {
        DisableAllEffects();
    }

    public void EnableSpotlights()
    {
        SoundManager.Instance.PlaySound(audioClip, 0.6f);

        if (spotlight != null)
            spotlight.gameObject.SetActive(true);
    }

    public void DisableAllEffects()
    {
        if (spotlight != null)
            spotlight.gameObject.SetActive(false);
    }

    public void BroadcastEnableSmokeEffect()
    {
        DealerDanceEffectBroadcast("EnableSmokeEffect");
    }


    public void EnableSmokeEffect()
    {
        if (smokeEffect != null)
        {
            smokeEffect.gameObject.SetActive(true);
            StartCoroutine(DisableSmokeEffect(smokeEffect));
        }
    }

    public void BroadcastEnableEndSmokeEffect()
    {
        DealerDanceEffectBroadcast("EnableEndSmokeEffect");
    }

    public void EnableEndSmokeEffect()
    {
        if (smokeEffectEnd != null)
        {
        }
    }

    private void EndDance()
    {
        if (spotlight != null)
            spotlight.gameObject.SetActive(false);

        // Searches the whole hierarchy from the root for a Dealer; without one, the end of the
        // dance is only logged.
        if (this.transform.root.GetComponentInChildren<Dealer>() != null)
            this.transform.root.GetComponentInChildren<Dealer>().EndDance();
        else
            Debug.Log("dealer class obj not found");
    }

    IEnumerator DisableSmokeEffect(UIPanel effect)
    {
        yield return new WaitForSeconds(3.0f);
        effect.gameObject.SetActive(false);
    }

    private void DealerDanceEffectBroadcast(string effect)
    {
        // FindGameObjectsWithTag returns only active objects, and DontRequireReceiver keeps
        // objects without the method from logging an error.
        GameObject[] dealerDanceParticle = GameObject.FindGameObjectsWithTag("DealerDance");
        foreach (GameObject dealerParticle in dealerDanceParticle)
        {
            if ((bool)dealerParticle)
                dealerParticle.gameObject.BroadcastMessage(effect, SendMessageOptions.DontRequireReceiver);
        }
    }
}
