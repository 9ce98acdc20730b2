/// <summary>
/// Dealer dance controller.
/// Override class for dealore dance animation. This handles 
/// dealer dance animation to be played in gameplay. This is
/// again rummy specific and is not available in holdem
/// </summary>
using UnityEngine;

public class DealerDanceController : DealerAnimationController
{
    private GameObject danceAnimation;

    public override void InitDealerAnimation(string animName)
    {
        this.RecreateAnimation(animName , ref this.danceAnimation, this.gameObject);
    }
    /// <summary>
    /// The gift button stays disabled until StopAnimation or ReloadAnimation turns it back on.
    /// </summary>
    public override void DoAnimation(object data = null)
    {
        // no gifting during dance
        GiftManager.Instance.EnableGiftButton(false);

        Util.SetActive(this.danceAnimation, true);
    }

    public override bool IsAnimationPlaying()
    {
        // An inactive object, or one back in its "idle" state, counts as finished. Both cases need
        // danceAnimation to have been created by InitDealerAnimation.
        if (!this.danceAnimation.activeSelf || this.danceAnimation.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("idle"))
        {
            return false;
        }
        return true;
    }

    public override void StopAnimation()
    {
        GiftManager.Instance.EnableGiftButton(true);

        Util.SetActive(this.danceAnimation, false);
    }

    public override void ReloadAnimation()
    {
        GiftManager.Instance.EnableGiftButton(true);

        if (this.danceAnimation.activeSelf == true)
            this.danceAnimation.SetActive(false);
    }
}
