/*
 * Sends a lottery prize claim when the submit button is pressed. A valid email and the entered
 * phone number are posted to the lotteryClaim endpoint, along with the user's id and name and the
 * current lottery winner's week. A loader runs while the request is in flight. A "success" reply
 * clears both fields, shows a five-second confirmation, flushes the cached lottery data, closes
 * the lottery screen and requests fresh data. An invalid email only shows a two-second message,
 * and nothing is sent.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ClaimLotteryForm : MonoBehaviour {
    public UIInput mEmailId;
    public UIInput mMobileNumber;

    public void OnSubmitButtonClick() {
        
        string email = mEmailId.value;
        string mobileNumber = mMobileNumber.value;
        if (Util.IsValidEmail(email)) {
            User user = GameManager.Instance.GetUser();
            string url = Globals.GetRestEndPoint () + "lotteryClaim";
            // The sorted dictionary keeps the parameters in key order, "wk" included, when
            // BuildPostRequest builds the form.
            SortedDictionary<string,string> param = new SortedDictionary<string, string>
            {
                {"uid", user.uid.ToString()},
                {"name", user.name.ToString()},
                {"email", email},
                {"phno", mobileNumber}
            };

            string week = GenericSingleton<LotteryManager>.Instance.GetLotteryWeekData().GetLotteryWinner().wk;
            param.Add("wk", week);

            WWWForm wwwForm = GameManager.Instance.BuildPostRequest (param);
			StartCoroutine (Util.DoPost (url, wwwForm, OnSubmit,true));
			LotteryScreenUI.Instance.StartLoader();
        } else {
			StartCoroutine(LotteryScreenUI.Instance.mLobbySceneButtonBehavior.ShowVariationScreenMsg("Please Enter A Valid Email Address", 2));

        }
    }

	private void OnSubmit(string msg,JsonData jData){
		LotteryScreenUI.Instance.StopLoader();
		// Any other reply only stops the loader, so the typed email and number stay in place for
		// another try.
		if (msg == "success") {
			Debug.Log ("Details Posted");
			mEmailId.value = string.Empty;
			mMobileNumber.value = string.Empty;
			StartCoroutine(LotteryScreenUI.Instance.mLobbySceneButtonBehavior.ShowVariationScreenMsg("Our Representative Will Get Back To You Shortly", 5));
			LotteryWeekData data = GenericSingleton<LotteryManager>.Instance.GetLotteryWeekData();
			GenericSingleton<LotteryManager>.Instance.FlushData();
			LotteryScreenUI.Instance.OnClose(null);
			StartCoroutine(GenericSingleton<LotteryManager>.Instance.QueryServerForData());
			
		}
	}
}
