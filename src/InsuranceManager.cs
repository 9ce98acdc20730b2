/*
 * Decides whether the insurance pack is offered and warns the player as their insurance runs out.
 * The component subscribes to game events in Start and drops them again on destroy. Level changes
 * and init start a server request for the insurance packages, and the reply is parsed into the two
 * package lists. Runtime flags and user updates change the show state, and each change is
 * broadcast as DISPLAY_INSURANCE. While shouldCheckForInsuranceExpiry is set, Update checks every
 * frame how much of the user's time-based or game-based insurance is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class InsuranceManager : MonoBehaviour,System.IDisposable,IReceiver {

    public const int INSURANCE_ITEM_NUMPACKAGES = 2;
    public const int MAX_INSURANCE_RETRY = 3;
    /// <summary>
    /// Time threshold in seconds: an expiry warning is raised once fewer than 600 seconds remain.
    /// </summary>
    public const ulong INSURANCE_THRESHOLD_TIME = 600;
    /// <summary>
    /// Game threshold: an expiry warning is raised once fewer than 10 insured games remain.
    /// </summary>
    public const ulong INSURANCE_THRESHOLD_GAME = 10;
    /// <summary>
    /// Counts failed fetches in a row; GetInsuranceCallback resets it to 0 on any transport-level
    /// success.
    /// </summary>
    public int insuranceRetryCount = 0;
    public ulong insuranceTimeLeft = 0; //seconds left for insurance expiry
    public ulong insuranceGameLeft = 0; // Number of games left
    public bool insuranceTabRemovalHandled = false;
    public bool insuranceMessageError = false;
    public bool shouldCheckForInsuranceExpiry = false;
    /// <summary>
    /// Each entry is parsed from the InsuranceParam of the insuranceOuter entry at the same
    /// position, so both lists grow together.
    /// </summary>
    public List<InsuranceDetails> idPackages = new List<InsuranceDetails>();
    public List<InsuranceOuter> insuranceOuter = new List<InsuranceOuter>();
    public bool shouldDisplayInsuranceTimeDialog = true;
    public bool shouldDisplayInsuranceGameDialog = true;
    private bool isMrtEnabled = false;
    private bool isInsuranceLoaded = false;
    private bool hasUserInsurance = false;
    private InsuranceUserDetails iud;
    private static InsuranceManager instance = null;
   /// <summary>
   /// Reads iis from the user's insurance details, and is 0 when the user has none;
   /// calculateInsuranceExpiry compares the same value with the GAME and TIME modes.
   /// </summary>
   public int InsuranceMode
    {
        get 
        {
            if(GameManager.Instance.GetUser().insuranceUd != null)
                return GameManager.Instance.GetUser().insuranceUd.iis;
            else
                return 0;
        }
    }

    /// <summary>
    /// Uses the same expression as ShowInsurance: an insurance the user already holds is enough,
    /// and otherwise the runtime flag and the loaded packages must both be present.
    /// </summary>
    public bool ShowInsurancePack
    {
        get { return (isMrtEnabled && isInsuranceLoaded) || hasUserInsurance; }
    }
    /// <summary>
    /// Looks up the scene's component on first access and caches it; it returns null, after logging
    /// a warning, when none exists.
    /// </summary>
    public static InsuranceManager Instance
    {
        get
        {
            if (instance == null)
            {
                InsuranceManager instanceObj = (InsuranceManager)FindObjectOfType(typeof(InsuranceManager));
                if (instanceObj != null)
                    instance = instanceObj;
                else
                    Util.LogWarning("GameManager is not attached to a gameobject");
            }
            return instance;
        }
    }
    
    public bool insurancePackagesFetched()
    {
        if(idPackages.Count != 0 && insuranceOuter.Count !=0)
           return true;
        else
           return false;
    }
    
    /// <summary>
    /// Posts the user's uid and the platform name to the REST endpoint plus method. The caller must
    /// run the returned enumerator as a coroutine, and callback receives the transport status and
    /// the parsed JSON.
    /// </summary>
    public IEnumerator getUserInsurancePackages(System.Action<string, JsonData> callback,string method)
    {
       string url = Globals.GetRestEndPoint();
       Util.Log("In InsuranceManager :getInsurancePackages");
       SortedDictionary<string, string> sortedDict = new SortedDictionary<string, string>();
       sortedDict.Add("uid",GameManager.Instance.GetUser().uid);
       sortedDict.Add("platform",PlatformGlobals.GetPlatformName());
       WWWForm postArgs = GameManager.Instance.BuildPostRequest(sortedDict);
	   return Util.DoPost(url + method, postArgs, callback,true);
       
    }


    
    /// <summary>
    /// The check passes for counts 0 through 3, so after repeated failures up to four more requests
    /// go out before retrying stops.
    /// </summary>
    public void retryInsuranceCall()
    {
        Util.Log("Insurance Retry count = " + Instance.insuranceRetryCount);
        if (Instance.insuranceRetryCount <= MAX_INSURANCE_RETRY)
        {
            Instance.insuranceRetryCount++;
            StartCoroutine(getUserInsurancePackages(GetInsuranceCallback, "getinsurance"));
            Util.Log("Insurance: Started Co-routine to fetch insurance details");
        }
    }
    
     /// <summary>
     /// A status other than "success" means the request itself failed and leads to a retry. A
     /// "success" status carries a server Msg code that picks between loading the packages and
     /// flagging an error.
     /// </summary>
     public void GetInsuranceCallback(string inp, JsonData jdata)
        {
            if (inp == "success")
            {
                Util.Log("Insurance jdata " + jdata);
                Message msg = (Message)(int)jdata["Msg"];
                Util.Log("Insurance: Got Message: " + msg);
                switch (msg)
                {
                    case Message.MESSAGE_SUCCESS:
                        // Data is a list of outer records, and each record's InsuranceParam is
                        // serialized back to JSON and mapped again into InsuranceDetails.
                        Instance.insuranceOuter = JsonMapper.ToObject<List<InsuranceOuter>>(jdata["Data"].ToJson());
                        for (int i = 0; i < Instance.insuranceOuter.Count; i++)
                        {
                            Util.Log("Insurance: Param json string =" + Instance.insuranceOuter[i].InsuranceParam.ToJson());
                            InsuranceDetails iDetails = JsonMapper.ToObject<InsuranceDetails>(Instance.insuranceOuter[i].InsuranceParam.ToJson());
                            Util.Log("Inusrance: percentage" + iDetails.ip + "Starting interval" + iDetails.stl + "Total interval" + iDetails.itl);
                            // Entries are appended without clearing the list here; the
                            // LEVEL_CHANGED handler is what empties both lists before it fetches
                            // again.
                            Instance.idPackages.Add(iDetails);
                        }
                        isInsuranceLoaded = true;
                            break;
                        case Message.MESSAGE_ERROR:
                            Util.Log("Got Server Error for Insurance: Need to Remove insurance Tab from getting displayed");
                            isInsuranceLoaded = false;
                            Instance.insuranceMessageError = true;
                            break;
                }

                // This also runs for Msg values that neither case handles, so listeners always get
                // the current show state after a reply arrives.
                ShowInsurance();
                Instance.insuranceRetryCount = 0;
            }
            else
                retryInsuranceCall();
        }
    private void Start()
    {
        AddObservers();
    }

    private void Update()
    {
        if (shouldCheckForInsuranceExpiry)
            calculateInsuranceExpiry();
    }

    /// <summary>
    /// Returns at once when the user has no insurance details, so both helpers below can read
    /// insuranceUd without a null check.
    /// </summary>
    private void calculateInsuranceExpiry()
    {
        int insuranceType = 0;
        if (GameManager.Instance.GetUser().insuranceUd == null)
            return;
         insuranceType = GameManager.Instance.GetUser().insuranceUd.iis;

         switch (insuranceType)
         {
             case (int)global::InsuranceMode.GAME:
                 calculateInsuranceGameLeft(); break;
             case (int)global::InsuranceMode.TIME:
                 calculateInsuranceTimeLeft(); break;
         }

    }

    private void calculateInsuranceTimeLeft() {
        ulong endTime = 0;
        // The end time is the start (ist) plus the length (itl). For example, ist 1000 and itl
        // 3600 give an end of 4600; at server time 4200, 400 seconds are left, which is under 600,
        // so the warning fires.
        endTime = GameManager.Instance.GetUser().insuranceUd.itl + GameManager.Instance.GetUser().insuranceUd.ist;
        // Comparing before subtracting keeps the unsigned difference from wrapping around once the
        // end time has passed.
        if (endTime < GameManager.Instance.GetServerTime())
        {
            insuranceTimeLeft = 0;
        }
        else {
            insuranceTimeLeft = endTime - GameManager.Instance.GetServerTime();
        }
        // A value of zero means the insurance has expired, and no warning is sent then. The check
        // runs every frame, so the notification repeats each frame for as long as the flag stays
        // true.
        if (insuranceTimeLeft < INSURANCE_THRESHOLD_TIME && insuranceTimeLeft !=0 && shouldDisplayInsuranceTimeDialog)  //whithin 600 secs display dialog
        {
            NotificationManager.Instance.Notify(GameEvent.INSURANCE_EXPIRY,null);
        }
    }

    private void calculateInsuranceGameLeft() { 
        // ig is the number of insured games left. For example, 5 is non-zero and below 10, so the
        // warning is sent.
        insuranceGameLeft = GameManager.Instance.GetUser().insuranceUd.ig;
        if (insuranceGameLeft !=0 && insuranceGameLeft < INSURANCE_THRESHOLD_GAME && shouldDisplayInsuranceGameDialog)
        {
            NotificationManager.Instance.Notify(GameEvent.INSURANCE_EXPIRY, null);
        }
    }

    /// <summary>
    /// Each event registered here is removed again in Dispose, which OnDestroy calls.
    /// </summary>
    public void AddObservers()
    {
        NotificationManager.Instance.AddObserver(GameEvent.LEVEL_CHANGED, this);
        NotificationManager.Instance.AddObserver(GameEvent.MRT_UPDATE, this);
        NotificationManager.Instance.AddObserver(GameEvent.INIT, this);
        NotificationManager.Instance.AddObserver(GameEvent.USER_UPDATE, this);
    }

    public void OnNotify(GameEvent evnt, JsonData data)
    {     

        Util.Log("Got Event on Insurance manager : " + evnt.ToString() + " event Data : " + data);
        switch (evnt)
        {
            // Both lists are cleared and the loaded flag is reset before the new fetch. The
            // immediate ShowInsurance therefore reflects only user-held insurance until the reply
            // comes back.
            case GameEvent.LEVEL_CHANGED:
                isInsuranceLoaded = false;
                idPackages.Clear();
                insuranceOuter.Clear();
                Util.Log("Got LevelChanged  Event: Starting co-routine to fetch insurance");
                StartCoroutine(getUserInsurancePackages(GetInsuranceCallback, "getinsurance"));
                ShowInsurance();
                break;
            case GameEvent.MRT_UPDATE:
                isMrtEnabled = RuntimeManager.Instance.HasInsurancePack();
                ShowInsurance();
                break;
            // Packages are fetched on init only when GameManager reports that insurance applies.
            case GameEvent.INIT:               
                isInsuranceLoaded = false;
                if(GameManager.Instance.HasInsurance)
                    StartCoroutine(getUserInsurancePackages(GetInsuranceCallback, "getinsurance"));
                break;
            // If the payload has no "ins" key or it cannot be mapped, the exception leaves uiud
            // false, which counts as the user holding no insurance.
            case GameEvent.USER_UPDATE:
                bool uiud = false;
                try
                {
                    JsonData jd1 = data["ins"];
                    InsuranceUserDetails t1 = JsonMapper.ToObject<InsuranceUserDetails>(jd1.ToJson());
                    iud = t1;
                    uiud = true;
                }
                catch (System.Exception e)
                {
                    Util.Log("Exception when reading insurance data : " + e.Message);
                }


                // Notifies listeners only when the held-insurance state actually changes, so
                // repeated user updates do not send the display event again.
                if (hasUserInsurance != uiud)
                {
                    hasUserInsurance = uiud;
                    ShowInsurance();
                }
                break;
        }
    }

    public void Dispose()
    {
        NotificationManager.Instance.RemoveObserver(GameEvent.LEVEL_CHANGED, this);
        NotificationManager.Instance.RemoveObserver(GameEvent.MRT_UPDATE, this);
        NotificationManager.Instance.RemoveObserver(GameEvent.INIT, this);
        NotificationManager.Instance.RemoveObserver(GameEvent.USER_UPDATE, this);
    }

    void OnDestroy()
    {
        Dispose();
    }

    public void ShowInsurance()
    {
        JsonData jd = null;
        bool b = (isMrtEnabled && isInsuranceLoaded) || hasUserInsurance;
        jd = new JsonData(b);

        NotificationManager.Instance.Notify(GameEvent.DISPLAY_INSURANCE,jd);
    }
}
