/*
 * Plays a chip-flow animation chosen by seat position, then destroys its object once playback
 * ends. Start applies half scale and a default position. The seat switch picks a clip and may
 * mirror or move the object. Both coroutines are started by their string names.
 */
using System;
using System.Collections;
using UnityEngine;



public class ChipFlowAnimController : MonoBehaviour {

    private void Start()
    {
        base.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        base.transform.localPosition = new Vector3(0f, -120f, 0f);
    }

    public void StartDoChipsFlowAnimation(int seatPos)
    {
        this.StartCoroutine("DoChipsFlowAnimation", seatPos);
    }

    public void StopDoChipsFlowAnimation()
    {
        this.StartCoroutine("StopChipFlowAnim");
    }

    /// <summary>
    /// Seats 1 and 5 share one clip, and seats 2 and 4 share another; the first of each pair is
    /// turned 180 degrees. Seat 3 keeps the default pose, and any other seat plays whatever clip is
    /// already set.
    /// </summary>
    public IEnumerator DoChipsFlowAnimation(int seatPos)
    {
        switch (seatPos)
        {
            case 1:
                base.GetComponent<Animation>().clip = base.GetComponent<Animation>()["player_01_win_chips"].clip;
                base.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                break;
            case 2:
                base.GetComponent<Animation>().clip = base.GetComponent<Animation>()["player_03_win_chips"].clip;
                // Sits at y -110 instead of the -120 set in Start.
                base.transform.localPosition = new Vector3(0f, -110f, 0f);
                base.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                break;
            case 3:
                base.GetComponent<Animation>().clip = base.GetComponent<Animation>()["player_me_win_chips"].clip;
                break;
            case 4:
                base.GetComponent<Animation>().clip = base.GetComponent<Animation>()["player_03_win_chips"].clip;
                base.transform.localPosition = new Vector3(0f, -110f, 0f);
                break;
            case 5:
                base.GetComponent<Animation>().clip = base.GetComponent<Animation>()["player_01_win_chips"].clip;
                break;
        }
        base.GetComponent<Animation>().Play();
        yield return null;
    }

    public IEnumerator StopChipFlowAnim()
    {
        Animation animComp = base.GetComponent<Animation>();
        // Waits at least one frame, then waits as long as the clip is playing; with no Animation
        // component, the object is destroyed at once.
        if (animComp)
        {
            do
            {
                yield return null;
            }
            while (animComp.isPlaying);

        }

        UnityEngine.Object.Destroy(base.gameObject);
    }
}
