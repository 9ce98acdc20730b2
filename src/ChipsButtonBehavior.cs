/*
 * Sets the marketplace button's badge from sale and earning state and switches which market tab
 * opens. Awake tags the object and fills the label once. DoFreeChipsAnim selects the free chips
 * tab and starts a 15-second counter. Either that counter or StopFreeChipsAnim then clears the LCB
 * flag and returns the market to the buy tab.
 */
using System;
using System.Collections;
using UnityEngine;



public class ChipsButtonBehavior : MonoBehaviour
{
    public UILabel freeChips;

    private bool saleMode;

    private void Awake()
    {
        PaymentsManager paymentsMgr = GameManager.Instance.PaymentsMgr;
        base.gameObject.tag = "MarketPlaceIcon";
        this.UpdateLabel();
    }

    private void UpdateLabel()
    {
        PaymentsManager paymentsMgr = GameManager.Instance.PaymentsMgr;
        this.freeChips.GetComponent<Animation>().Stop();
        this.freeChips.alpha = 255f;
        this.saleMode = paymentsMgr.IsSaleOn();

        // Once the starter pack is consumed, the "starter_pack_button" in the scene is deactivated
        // if it exists.
        if (StarterPackManager.Instance.Consumed)
        {
            GameObject gameObject = GameObject.Find("starter_pack_button");
            if (gameObject != null)
            {
                Util.SetActive(gameObject.gameObject, false);
            }
        }
        // A sale takes priority over both earning modes: the label reads "SALE!" and animates.
        if (this.saleMode)
        {
            this.freeChips.text = "SALE!";
            this.freeChips.GetComponent<Animation>().Play();
        }
        else if (GameManager.Instance.GetRunTimeEarningActivity() == EarningActivity.ALL)
        {
            // With all earning activities on, Facebook users with fewer valid invitable friends
            // than the default invite count get the label hidden instead of seeing "FREE!".
            if (MFSManager.Instance.GetValidInvitableFriendsCount() < Globals.DEFAULT_INVITE_COUNT && LoginManager.Instance.LoginNetwork == LoginType.FB)
            {
                GameObject gameObject2 = GameObject.Find("free_chips");
                if (this.freeChips)
                {
                    Util.SetActive(this.freeChips.gameObject, false);
                }
            }
            else
            {
                this.freeChips.text = "FREE!";
            }
        }
        else if (GameManager.Instance.GetRunTimeEarningActivity() == EarningActivity.ONLYBUY)
        {
            this.freeChips.text = "BUY!";
        }
    }

    public void DoFreeChipsAnim()
    {
        // During a sale the sale animation keeps running, and nothing here changes.
        if (!this.saleMode)
        {
            EarningActivity runTimeEarningActivity = GameManager.Instance.GetRunTimeEarningActivity();
            if (runTimeEarningActivity != EarningActivity.ONLYBUY)
            {
                // Under ONLYBUY the tab is left as it is, but the animation and the counter still
                // start.
                GameManager.Instance.marketDialogMode = MarketTab.FREECHIPSTAB;
            }
            this.freeChips.GetComponent<Animation>().Play();
            this.StartCoroutine(this.StartCounter());
        }
    }

    public void StopFreeChipsAnim()
    {
        // Clears the LCB flag even in sale mode, where the animation is left running.
        Globals.Flags[GameFlags.GAME_FLAG_IN_LCB_MODE] = false;
        if (!this.saleMode)
        {
            this.freeChips.GetComponent<Animation>().Stop();
        }
        this.freeChips.alpha = 255f;
        GameManager.Instance.marketDialogMode = MarketTab.BUYCHIPSTAB;
        // Also removes a cloned info box from the scene if one is present.
        GameObject gameObject = GameObject.Find("info_box_ui(Clone)");
        if (gameObject != null)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    private IEnumerator StartCounter()
    {
        // After 15 seconds this resets the same flag and tab as StopFreeChipsAnim, but leaves the
        // alpha and any info box untouched.
        yield return new WaitForSeconds(15f);
        Globals.Flags[GameFlags.GAME_FLAG_IN_LCB_MODE] = false;
        GameManager.Instance.marketDialogMode = MarketTab.BUYCHIPSTAB;
        this.freeChips.GetComponent<Animation>().Stop();
    }
}
