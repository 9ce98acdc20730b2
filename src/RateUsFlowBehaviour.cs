/*
 * Runs the rate-us popup. Awake logs a view, builds the message from runtime flags and wires both
 * buttons to HandleClick, which tells them apart by GameObject name. The sure path posts a rateus
 * request with uid and v2, and RateUsFlowCallBack handles the reply and closes the popup. The nope
 * path sets the cancel preference, resets the session count to 0 and closes.
 */
#pragma warning disable 649 // Assigned through the editor.
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RateUsFlowBehaviour : MonoBehaviour
{
	public UIButton nopeButton;
	public UIButton sureButton;
	public UILabel msg;

	private void Awake()
	{
		StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
			"rate_us", "view");
		LevelData levelData = GameManager.Instance.GetLevelData(GameManager.Instance.GetUser().level);
		JsonData jData = RuntimeManager.Instance.GetFlag("rateus_msg");
		JsonData factor = RuntimeManager.Instance.GetFlag("rateus_fctr_new");
		string showMsg = string.Empty;
		if (jData != null)
		{
			// rateus_msg is a format string whose {0} receives the abbreviated product of the
			// level's maxDailyBonus and the rateus_fctr_new factor; a bonus of 1000 with factor 2
			// passes 2000. Without rateus_msg the label keeps its prefab text.
			showMsg = string.Format(jData.ToString(), Util.GetAbbreviatedValueForAmountAC(levelData.maxDailyBonus * Util.GetDoubleFromJsonData(factor)));
			msg.text = showMsg;
		}

		UIEventListener.Get(sureButton.gameObject).onClick += HandleClick;
		UIEventListener.Get(nopeButton.gameObject).onClick += HandleClick;
	}

	void HandleClick(GameObject go)
	{
		switch (go.name)
		{
			case "sure_btn":
				StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
					"rate_us", "yes");
				Util.Log("the value of rated us flag on click of sure " + Util.GetPreferenceAsBool(GameManager.Instance.RATEUS_DONE));
				StartCoroutine(CheckRateusFlow(RateUsFlowCallBack));
				break;
			case "nope_btn":
				StatsManager.Instance.LogCountStats("flow", GameManager.Instance.GetLoadedLevelName(),
					"rate_us", "no");
				Util.SetPreferenceAsBool(GameManager.Instance.RATE_US_CANCEL, true);
				Util.SetPreferenceAsInt(GameManager.Instance.RATEUS_SESSION_COUNT, 0);
				ClosePopup();
				break;
		}
	}

	/// <summary>
	/// The method contains no yield, so its body runs as soon as it is called: RATEUS_DONE is
	/// cleared before the request, and the coroutine StartCoroutine runs is the enumerator returned
	/// by Util.DoPost.
	/// </summary>
	IEnumerator CheckRateusFlow(System.Action<string, JsonData> callback)
	{
		string url = Globals.GetRestEndPoint();
		string endPoint = "rateus";
		SortedDictionary<string, string> post_values = new SortedDictionary<string, string>();
		post_values.Add("uid", GameManager.Instance.GetUser().uid);
		post_values.Add("v2", "true");
		WWWForm postRequest = GameManager.Instance.BuildPostRequest(post_values);
		Util.SetPreferenceAsBool(GameManager.Instance.RATEUS_DONE, false);
		return Util.DoPost(url + endPoint, postRequest, callback, true);
	}

	/// <summary>
	/// Only a success msg with Message.Success and an XtraData bonus above 0 updates the user from
	/// Data, stores the bonus and sets RATEUS_DONE. The store page opens on Message.Success even
	/// with no bonus, and every path ends by closing the popup.
	/// </summary>
	void RateUsFlowCallBack(string msg, JsonData jData)
	{
		double bonus = 0;
		if (msg == "success")
		{
			Util.Log("Rate us callback success - " + jData["Msg"]);
			Message retCode = (Message)(int)jData["Msg"];
			switch (retCode)
			{
				case Message.Success:
					{
						bonus = Util.GetDoubleFromJsonData(jData["XtraData"]);
						if (bonus > 0)
						{
							GameManager.Instance.GetUser().Deserialize(jData["Data"]);
							GameManager.Instance.rateusFlowBonus = bonus;
							Util.SetPreferenceAsBool(GameManager.Instance.RATEUS_DONE, true);
						}
						Application.OpenURL("market://details?id=com.example.cardgame");
					}
					break;
				default:
					//Do nothing.
					break;
			}
		}
		else
		{
			Debug.Log("Error in call back");
		}
		ClosePopup();
	}

	public void ClosePopup()
	{
		Destroy(gameObject);
	}
}
