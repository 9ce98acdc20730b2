/*
 * Runs a customer support form. The back button closes it. The submit button posts the user's uid,
 * name, entered email, a version number and the problem text to the REST "sendemail" endpoint. It
 * posts only when the email is valid and the text passes the five-word check, then shows a
 * 5-second lobby banner and closes. Otherwise it shows an error. Closing resumes the lobby lottery
 * icon's particles if they exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomerSupportController : MonoBehaviour
{
    public UILabel emailInfo;

    public UILabel problemDescription;

    public UILabel errorMsg;

    public UIButton mailSubmit;

    public UIButton customerServiceBackButton;

    private void Start()
    {
        UIEventListener.Get(this.customerServiceBackButton.gameObject).onClick += this.HandleClick;
        UIEventListener.Get(this.mailSubmit.gameObject).onClick += this.HandleClick;
    }

    public void HandleClick(GameObject go)
    {
        // Both buttons share this handler and are told apart by GameObject name; any other name
        // does nothing.
        switch (go.name)
        {
            case "cs_back_but":
                this.ClosePopup();
                break;
            case "submit_button":
                if (Util.IsValidEmail(this.emailInfo.text) && Util.HasXWords(this.problemDescription.text, 5u))
                {
                    User user = GameManager.Instance.GetUser();
                    string str = Globals.GetRestEndPoint();
                    string str2 = "sendemail";
                    // A SortedDictionary keeps the posted fields ordered by key.
                    SortedDictionary<string, string> sortedDictionary = new SortedDictionary<string, string>();
                    sortedDictionary.Add("uid", user.uid.ToString());
                    sortedDictionary.Add("name", user.name.ToString());
                    sortedDictionary.Add("email", this.emailInfo.text);
                    sortedDictionary.Add("version", 37.ToString());
                    sortedDictionary.Add("content", this.problemDescription.text);
                    WWWForm data = GameManager.Instance.BuildPostRequest(sortedDictionary);
                    base.StartCoroutine(Util.DoPost(str + str2, data, null, true));
                    GameManager.Instance.ShowLobbyBanner("Our Representative Will Get Back To You Shortly", 5f);
                    this.ClosePopup();
                }
                else
                {
                    this.errorMsg.gameObject.SetActive(true);
                    // Both checks run in order, so when both fail, the email message overwrites
                    // the word-count one.
                    if (!Util.HasXWords(this.problemDescription.text, 5u))
                    {
                        this.errorMsg.text = "Your problem description should be atleast 5 words";
                    }
                    if (!Util.IsValidEmail(this.emailInfo.text))
                    {
                        this.errorMsg.text = "Please enter a valid email address";
                    }
                }
                break;
        }
    }

    public void ClosePopup()
    {
        if (LobbySceneBtnBehavior.GetLotteryIconParticleSystem() != null)
        {
            LobbySceneBtnBehavior.GetLotteryIconParticleSystem().Play();
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
