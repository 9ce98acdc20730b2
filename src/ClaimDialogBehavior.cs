/*
 * Collects an email and a phone number for a leaderboard claim. If either fails its check, it
 * shows an error on the label; otherwise it passes both to the leaderboard manager and destroys
 * the dialog.
 */
using System;
using UnityEngine;

public class ClaimDialogBehavior : MonoBehaviour
{
    public UILabel emailInfo;

    public UILabel mobileInfo;

    public UILabel errorMsg;

    public UIButton submit;

    public UIButton close;

    private void Start()
    {
        UIEventListener.Get(this.submit.gameObject).onClick += this.HandleSubmit;
        UIEventListener.Get(this.close.gameObject).onClick += this.HandleClose;
    }

    private void HandleClose(GameObject go)
    {
        this.ClosePopup();
    }

    public void ClosePopup()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void HandleSubmit(GameObject go)
    {
        // Email is checked first, so when both fields are bad only the email error shows.
        if (!Util.IsValidEmail(this.emailInfo.text))
        {
            this.errorMsg.gameObject.SetActive(true);
            this.errorMsg.text = "Error : Please provide a valid Email address.";
        }
        else
        {
            // Any text of five or more characters passes as a phone number: "12345" passes and
            // "1234" fails.
            if (this.mobileInfo.text.Length < 5)
            {
                this.errorMsg.gameObject.SetActive(true);
                this.errorMsg.text = "Error : Please provide a valid phone number.";
                return;
            }
            LeaderboardManager.Instance.Claim(this.emailInfo.text, this.mobileInfo.text);
            this.ClosePopup();
        }
    }
}
