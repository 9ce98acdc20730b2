/*
 * Shows the insurance shop: two purchasable packages and a message describing the cover the user
 * already holds. Start uses packages cached in InsuranceManager if they were fetched, and
 * otherwise hides the terms and items. A fetch runs through retryInsuranceCall and
 * getUserInsurancePackages, and its POST result lands in insurancePackageCallback, which stores
 * the parsed packages in InsuranceManager and fills both items, or retries. Clicking an item
 * starts a purchase and records in flag which kind it was, so PaymentCallback can log it and
 * refresh the cover message.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class InsuranceDialogBehavior : MonoBehaviour
{
	public const int HOUR_IN_SECS = 3600;
	/// <summary>
	/// Compared with &lt;=, so with the count starting at 0 a fetch is started for counts 0, 1 and
	/// 2, three in all, until a success resets it.
	/// </summary>
	public const int MAX_INSURANCE_RETRY_IN_TAB = 2;
	public const float INSURANCE_ITEM_XSCALE = 1.28f;
	public const float INSURANCE_ITEM_YSCALE = 1.33f;
	/// <summary>
	/// LoadInsurancePackages reads this many entries, so both package lists must hold at least two;
	/// getInsurancePackageGameObject maps only indexes 0 and 1.
	/// </summary>
	public const int INSURANCE_ITEM_NUMPACKAGES = 2;
	public const float EXISTING_INSURANCE_XDISPLACEMENT = 320;
	public const int INSURANCE_ITEM2_XPOS = 109;

	public UIButton leftArrow;
	public UIButton rightArrow;
	public GameObject scrollPanel;
	public GameObject existingInsuranceContainer;
	public GameObject insuranceDetailsPrefab;
	public GameObject insuranceItemPrefab;
	public GameObject insuranceItem1;
	public GameObject insuranceItem2;
	public UIWidget loader;
	public UILabel noInsuranceMessage;
	public UILabel hasInsuranceMessage;
	public UILabel terms;
	public GameObject insuranceMessContainer;
	public GameObject noInsuranceMessContainer;
	public GameObject termsContainer;
	/// <summary>
	/// ClickHandler sets 1 for the first item and 0 for the second; PaymentCallback logs time_based
	/// for any non-zero value.
	/// </summary>
	public int flag;

	/// <summary>
	/// Display types for the cover message; the first two are matched against the user's iis value,
	/// and setExistingInsuranceLabel derives the others.
	/// </summary>
	public const int GAME_INSURANCE_FOLLOWED_BY_TIME = 1;
	public const int TIME_INSURANCE_FOLLOWED_BY_GAME = 2;
	public const int GAME_INSURANCE_ONLY = 3;
	public const int TIME_INSURANCE_ONLY = 4;
	public const int DEFAULT_NO_DISPLAY = 5;
	private int currentShownInsuranceDetail;
	private GameObject[] insuranceDetailsObjects;

	/// <summary>
	/// The retry count is kept in InsuranceManager rather than here, so it is not reset when this
	/// dialog is created again.
	/// </summary>
	public void retryInsuranceCall()
	{
		Util.Log("Insurance Retry count = " + InsuranceManager.Instance.insuranceRetryCount);
		if(InsuranceManager.Instance.insuranceRetryCount <= MAX_INSURANCE_RETRY_IN_TAB)
		{
			InsuranceManager.Instance.insuranceRetryCount++;
			StartCoroutine(getUserInsurancePackages(insurancePackageCallback, "getinsurance"));
			Util.Log ("Insurance: Started Co-routine to fetch insurance details");
		}
	}

	/// <summary>
	/// Shows the loader, posts the user's uid and platform name, and returns Util.DoPost's
	/// enumerator so the caller's StartCoroutine runs the request; method is appended to the
	/// endpoint, e.g. "getinsurance".
	/// </summary>
	public IEnumerator getUserInsurancePackages(Action<string, JsonData> callback, string method)
	{
		string uri = Globals.GetRestEndPoint();
		SortedDictionary<string, string> parameters = new SortedDictionary<string, string>();
		parameters.Add("uid", GameManager.Instance.GetUser().uid);
		parameters.Add("platform", PlatformGlobals.GetPlatformName());
		WWWForm form = GameManager.Instance.BuildPostRequest(parameters);
		Util.Log("Setting loader to active");
		loader.gameObject.SetActive(true);
		return Util.DoPost(uri + method, form, callback, true);
	}

	/// <summary>
	/// The loader is hidden and the cover message refreshed first, whatever the outcome. A null
	/// payload or a status other than success retries; MESSAGE_SUCCESS stores the packages, and
	/// MESSAGE_ERROR only sets the manager's error flag.
	/// </summary>
	public void insurancePackageCallback(string inp, JsonData jdata)
	{
		loader.gameObject.SetActive(false);
		LoadExistingInsurance();
		if(jdata == null)
		{
			retryInsuranceCall();
			Util.LogError("Insurance jdata was null");
		}
		else if(inp == "success")
		{
			Util.Log("Insurance jdata" + jdata.ToJson());
			Message message = (Message) (int) jdata["Msg"];
			Util.Log("Insurance: Got Message: " + message);
			switch(message)
			{
				case Message.MESSAGE_SUCCESS:
					// Each outer record holds amt and product_id; its InsuranceParam is serialised
					// again and mapped into InsuranceDetails, which holds ip, stl, itl and ig.
					InsuranceManager.Instance.insuranceOuter = JsonMapper.ToObject<List<InsuranceOuter>>(jdata["Data"].ToJson());
					for(int i=0; i<InsuranceManager.Instance.insuranceOuter.Count; i++)
					{
						Util.Log("Insurance: Param json string =" + InsuranceManager.Instance.insuranceOuter[i].InsuranceParam.ToJson());
						InsuranceDetails idetails = JsonMapper.ToObject<InsuranceDetails>(InsuranceManager.Instance.insuranceOuter[i].InsuranceParam.ToJson());
						Util.Log("Inusrance: percentage" + idetails.ip + "Starting interval" + idetails.stl + "Total interval" + idetails.itl);
						InsuranceManager.Instance.idPackages.Add(idetails);
						//The package name and price is already stored in the InsuranceOuter List. We dont need to repeat here
					}
					LoadInsurancePackages();
					InsuranceManager.Instance.insuranceRetryCount = 0;
					break;
				case Message.MESSAGE_ERROR:
					Util.Log("Got Server Error for Insurance: Need to Remove insurance Tab from getting displayed");
					InsuranceManager.Instance.insuranceMessageError = true;
					break;
			}
		}
		else
		{
			retryInsuranceCall();
		}
	}

	/// <summary>
	/// Both branches hide the loader and show the cover message. When nothing is cached yet,
	/// turnOnUserInsuranceMessageContainer has already turned the items off.
	/// </summary>
	void Start()
	{
		//Loading panel is off by default. If we have insurance Details already fetched by then Laod it from the cache
		turnOnUserInsuranceMessageContainer();
		if(InsuranceManager.Instance.insurancePackagesFetched())
		{
			loader.gameObject.SetActive(false);
			LoadInsurancePackages();
			LoadExistingInsurance();
		}
		else
		{
			loader.gameObject.SetActive(false);
			termsContainer.gameObject.SetActive(false);
			LoadExistingInsurance();
		}
	}

	void Awake()
	{
	}

	public void ClosePopup()
	{
		Destroy(GameManager.Instance.marketDialogGameObj, 0f);
	}

	/// <summary>
	/// A failed purchase does nothing here; a success re-reads the user's cover so the message
	/// shows the new package.
	/// </summary>
	public void PaymentCallback(bool success)  
	{
		if (success)
		{
			if(flag!=0)
				StatsManager.Instance.LogCountStats("flow", "insurance", GameManager.Instance.GetLoadedLevelName(), "purchase", "time_based", "success" , 0.0, 0.0, 0.0, 0.0);
			else
				StatsManager.Instance.LogCountStats("flow", "insurance", GameManager.Instance.GetLoadedLevelName(), "purchase", "game_based", "success" , 0.0, 0.0, 0.0, 0.0);

			LoadExistingInsurance();
		}
	}

	/// <summary>
	/// Both items run the same purchase flow with their own controller's cost and product id and
	/// differ only in the logged kind and flag. Objects with any other name are ignored.
	/// </summary>
	void ClickHandler(GameObject go)
	{
		Util.Log("Trying to Click on " + go.name);
		int price;
		PaymentCallbackType paymentCallbackType = new PaymentCallbackType (PaymentCallback);

		switch(go.name)
		{
			case "insurance_item_1":
				Util.Log("Insurance: Initiating Purchase");
				//Action to be carried on click, Here proceed to payment, having chosen the appropriate package
				//first parameter: packagename cost in chips, product id for google and apple(item id for others)
				//third para is the callback method to be called after the success or failure of a trasaction
				price = (int) go.GetComponent<InsuranceItemController>().insuranceCost;
				GameManager.Instance.PaymentsMgr.PurchaseTypeOther = "insurance";
				StatsManager.Instance.LogCountStats("flow", "insurance", GameManager.Instance.GetLoadedLevelName(), "purchase", "time_based", "initiate" , 0.0, 0.0, 0.0, 0.0);
				Util.Log ("Insurance: paymentCallback function  " + paymentCallbackType);
				flag = 1;
				// The price passed on is insuranceCost cast to int, so a cost of 49.9 is sent as
				// 49.
				GameManager.Instance.PaymentsMgr.PurchaseProductOther(go.GetComponent<InsuranceItemController>().packageName, price, paymentCallbackType);
				break;

			case "insurance_item_2":
				//Action to be carried on click, Here proceed to payment, having chosen the appropriate package
				//first parameter: packagename cost in chips, product id for google and apple(item id for others)
				//third para is the callback method to be called after the success or failure of a trasaction
				price = (int) go.GetComponent<InsuranceItemController>().insuranceCost;
				GameManager.Instance.PaymentsMgr.PurchaseTypeOther = "insurance";
				StatsManager.Instance.LogCountStats("flow", "insurance", GameManager.Instance.GetLoadedLevelName(), "purchase", "game_based", "initiate" , 0.0, 0.0, 0.0, 0.0);
				Util.Log ("Insurance: paymentCallback function  " + paymentCallbackType);
				flag = 0;
				GameManager.Instance.PaymentsMgr.PurchaseProductOther(go.GetComponent<InsuranceItemController>().packageName, price, paymentCallbackType);
				break;
		}
	}

	private GameObject getInsurancePackageGameObject(int i)
	{
		GameObject itemObject = null;
		if(i == 0)
		{
			itemObject = insuranceItem1.gameObject;
		}
		else if(i == 1)
		{
			itemObject = insuranceItem2.gameObject;
		}
		return itemObject;
	}

	/// <summary>
	/// Index i reads the cost and product id from insuranceOuter and the percentage, games and
	/// interval from idPackages.
	/// </summary>
	private void LoadInsurancePackages()
	{
		insuranceItem1.gameObject.SetActive(true);
		insuranceItem2.gameObject.SetActive(true);
		turnOnInsurancePercentageTextObject();
		double insuranceCost;
		double insurancePercentage;
		ulong insuranceGames;
		ulong insuranceDuration;
		for(int i=0; i < INSURANCE_ITEM_NUMPACKAGES; i++)
		{
			GameObject InsuranceItem = getInsurancePackageGameObject(i);
			insuranceCost = InsuranceManager.Instance.insuranceOuter[i].amt;
			insurancePercentage = InsuranceManager.Instance.idPackages[i].ip;
			insuranceDuration = 0;
			insuranceGames = InsuranceManager.Instance.idPackages[i].ig;
			// Whole hours of the interval: stl 0 and itl 7200 give 2, so the package is
			// time-based. Because the fields are unsigned, itl must be at least stl.
			insuranceDuration = (InsuranceManager.Instance.idPackages[i].itl - InsuranceManager.Instance.idPackages[i].stl) / HOUR_IN_SECS;
			if (insuranceDuration > 0)
			{
				//Time based insurance
				Util.Log("Insurance Cost =" + insuranceCost + " Percentage =" + insurancePercentage + "Duration of Insurance = " + insuranceDuration );
				InsuranceItem.GetComponent<InsuranceItemController>().Load(insuranceDuration, insuranceCost, insurancePercentage, InsuranceItemController.INSURANCE_TIME_BASED, InsuranceManager.Instance.insuranceOuter[i].product_id);
			}
			else if (InsuranceManager.Instance.idPackages[i].itl == 0 && InsuranceManager.Instance.idPackages[i].stl == 0)
			{
				//Game Based insurance
				Util.Log("Insurance Cost =" + insuranceCost + " Percentage =" + insurancePercentage + "Num Games = " + insuranceGames );
				InsuranceItem.GetComponent<InsuranceItemController>().Load(insuranceGames, insuranceCost, insurancePercentage, InsuranceItemController.INSURANCE_GAME_BASED, InsuranceManager.Instance.insuranceOuter[i].product_id);
			}
		}
		UIEventListener.Get(insuranceItem1.gameObject).onClick += ClickHandler;
		UIEventListener.Get(insuranceItem2.gameObject).onClick += ClickHandler;
	}

	/**
	display string sample - games followed by time based insurance- 
	timeLeft is seconds, numGames is the number of games
	"You have insurance cover for |5 games| followed by insurance for |8 hours and 9 minutes.|"
	timebased followed by game based
	"You have insurance cover for |6 days and 6 hours| followed by insurance for |9 games.|"
	**/
	private void setExistingInsuranceLabel(ulong timeLeft, ulong numGames)
	{
		Util.Log ("Insurace timeleft in seconds= " + timeLeft + "numGames=" + numGames);
		int gameType;
		//Setting the display type based on the use case
		if(GameManager.Instance.GetUser().insuranceUd.iis == GAME_INSURANCE_FOLLOWED_BY_TIME || GameManager.Instance.GetUser().insuranceUd.iis == TIME_INSURANCE_FOLLOWED_BY_GAME)
		{
			gameType = GameManager.Instance.GetUser().insuranceUd.iis;
			//Move gameType to display type if gametype is either GAME_INSURANCE_FOLLOWED_BY_TIME or TIME_INSURANCE_FOLLOWED_BY_GAME , but one of the game/time based insurance has ended
			if(gameType == GAME_INSURANCE_FOLLOWED_BY_TIME && timeLeft == 0)
				gameType = GAME_INSURANCE_ONLY;
			else if(gameType == TIME_INSURANCE_FOLLOWED_BY_GAME && numGames == 0)
				gameType = TIME_INSURANCE_ONLY;
		}
		else if (numGames > 0 && timeLeft == 0)
		{
			gameType = GAME_INSURANCE_ONLY;
		}
		else if (timeLeft > 0 && numGames == 0)
		{
			gameType = TIME_INSURANCE_ONLY;
		}
		else
		{
			gameType = DEFAULT_NO_DISPLAY;
		}
		
		Util.Log("Number of Games for user = " + GameManager.Instance.GetUser().insuranceUd.ig);
		Util.Log("Interval duration  for user = " + GameManager.Instance.GetUser().insuranceUd.itl);
		Util.Log("Staring duration for user = " + GameManager.Instance.GetUser().insuranceUd.ist);
		Util.Log("Insured Percentage for user = " + GameManager.Instance.GetUser().insuranceUd.ip);
		switch(gameType)
		{
			case GAME_INSURANCE_FOLLOWED_BY_TIME:
				Util.Log("Current is game based insurance followed by time-based insurance");
				// The text goes to the label in the container that
				// turnOnUserInsuranceMessageContainer made visible.
				if(InsuranceManager.Instance.insurancePackagesFetched())
				{
					hasInsuranceMessage.text = String.Format("You have insurance cover for {0}  followed by insurance for {1} .", Util.ConvertToGames(numGames), Util.ConvertToDuration(timeLeft)); 
				}
				else
				{
					noInsuranceMessage.text = String.Format("You have insurance cover for {0}  followed by insurance for {1} .", Util.ConvertToGames(numGames), Util.ConvertToDuration(timeLeft)); 
				}
				Util.Log("Printing label orig:" + hasInsuranceMessage.text);
				
				break;

			case TIME_INSURANCE_FOLLOWED_BY_GAME:
				if(InsuranceManager.Instance.insurancePackagesFetched())
				{
					hasInsuranceMessage.text = String.Format("You have insurance cover for {0}  followed by insurance for {1} .", Util.ConvertToDuration(timeLeft), Util.ConvertToGames(numGames));
				}
				else
				{
					noInsuranceMessage.text = String.Format("You have insurance cover for {0}  followed by insurance for {1} .", Util.ConvertToDuration(timeLeft), Util.ConvertToGames(numGames));
				}	
			Util.Log("Current is time based insurance followed by game-based insurance");
			break;
				
			case GAME_INSURANCE_ONLY:
			Util.Log("Game Insurance Only");
			if(InsuranceManager.Instance.insurancePackagesFetched())
			{
				if(numGames == 0)
					hasInsuranceMessage.text = "";
				else
					hasInsuranceMessage.text = "You have insurance cover for " + Util.ConvertToGames(numGames); 
			}
			else
			{
				if(numGames == 0)
					noInsuranceMessage.text = "";
				else
					noInsuranceMessage.text = "You have insurance cover for " + Util.ConvertToGames(numGames); 
			}
			break;
				
			case TIME_INSURANCE_ONLY:
			Util.Log("Time Insurance Only");
			if(InsuranceManager.Instance.insurancePackagesFetched())
			{
				// Under 60 seconds clears the label: 45 seconds shows nothing, while 3600 shows
				// the hour.
				if(timeLeft < 60)
					hasInsuranceMessage.text = "";
				else
					hasInsuranceMessage.text = "You have insurance cover for " + Util.ConvertToDuration(timeLeft); 
			}
			else
			{
				if(timeLeft < 60)
					noInsuranceMessage.text = "";
				else
					noInsuranceMessage.text = "You have insurance cover for " + Util.ConvertToDuration(timeLeft); 
			}
				break;
				
			case DEFAULT_NO_DISPLAY:
				Util.Log("No Insurance Display ");
				break;
			}
	}

	/// <summary>
	/// The terms label's current text serves as the format template; the first package's fraction
	/// is scaled to a percentage, so ip 0.1 fills in 10.
	/// </summary>
	private void turnOnInsurancePercentageTextObject()
	{
		if(InsuranceManager.Instance.insurancePackagesFetched())
		{
			termsContainer.gameObject.SetActive(true);
			terms.text = String.Format(terms.text, InsuranceManager.Instance.idPackages[0].ip * 100);
		}
		else
		{
			termsContainer.gameObject.SetActive(false);
		}
	}

	private void turnOffInsuranceItemObjects()
	{
		insuranceItem1.gameObject.SetActive(false);
		insuranceItem2.gameObject.SetActive(false);
	}

	private void turnOnUserInsuranceMessageContainer()
	{
		if(InsuranceManager.Instance.insurancePackagesFetched())
		{
			insuranceMessContainer.gameObject.SetActive(true);
			noInsuranceMessContainer.gameObject.SetActive(false);
			Util.Log("Insurance: Messcontainer true");
		}
		else
		{
			turnOffInsuranceItemObjects();
			noInsuranceMessContainer.gameObject.SetActive(true);
			insuranceMessContainer.gameObject.SetActive(false);
			Util.Log("Insurance: NoMessConatiner true");
		}
	}
	/// <summary>
	/// Cover ends at ist + itl in server time: ist 1000, itl 3600 and server time 2000 leave 2600
	/// seconds. A server time past the end gives 0 instead of an unsigned subtraction.
	/// </summary>
	private void LoadExistingInsurance()
	{
		if(GameManager.Instance.GetUser().insuranceUd == null)
		{	
			Util.Log("Insurance: User Details is empty. Returning");
			insuranceMessContainer.gameObject.SetActive(false);
			return;
		}
		ulong timeLeft;
		ulong interval = GameManager.Instance.GetUser().insuranceUd.itl + GameManager.Instance.GetUser().insuranceUd.ist;
		ulong serverTime = GameManager.Instance.GetServerTime();
		if(interval < serverTime)
		{
			timeLeft = 0;
		}
		else
		{
			timeLeft = interval - serverTime;
		}
		
		turnOnUserInsuranceMessageContainer();
		setExistingInsuranceLabel(timeLeft, GameManager.Instance.GetUser().insuranceUd.ig);
	}
}
