/*
 * Holds the app's runtime flags as a string-keyed map of JSON values. Start seeds it with built-in
 * defaults, and server responses overwrite them. CheckRuntimeVersion compares the cached flag
 * version with the server's: a newer server version triggers a fetch, otherwise the stored
 * response is applied again from preferences. Every fetch callback restarts a loop that waits five
 * minutes and fetches again, so refreshing goes on for the object's lifetime. Applying flags saves
 * the version and the raw response, pushes values into logging, analytics, stats and variation
 * settings, and may start downloads of config files.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class RuntimeManager : MonoBehaviour
{
    // constant flag keys/values
    private const float DEFAULT_LCB_CUTOFF = 0.35f; // 35%
    private const string DEFAULT_LBCLAIM_TEXT = "Claim {0} Chips!";
    private const bool GIFT_ENABLE = true;
    private const bool LEADERBOARD_ENABLE = false;
    private const bool LIMIT_LOBBY_BUTTONS = true;
    /// <summary>
    /// These two are kept as comma-separated strings and are stored in flags unparsed.
    /// </summary>
    private const string NO_LIMIT_BOOT_AMOUNTS = "500000,50000,5000,500";
    private const string NO_LIMIT_MIN_BALANCES = "2500000,250000,25000,2500";
    private const float WAIT_AFTER_GAME = 3f;

    // constants
    private const float RUNTIME_REFRESH_DURATION = 300f; // seconds

    // cached flag values to persist between sessions
    public string RUNTIME_FLAGS_VERSION = "runtime_version"+Globals.ServerType;
    /// <summary>
    /// Preference key under which the whole last applied server response is saved; the server type
    /// suffix keeps a separate cache per server.
    /// </summary>
    public string RUNTIME_FLAGS_JSON = "runtime_json"+Globals.ServerType;
    /// <summary>
    /// -1 marks the version as not yet read from preferences; GetCurrentRuntimeVersion loads it
    /// lazily.
    /// </summary>
    private int CURRENT_RUNTIME_VERSION = -1;

    // global vars
    public Dictionary<string, JsonData> flags = new Dictionary<string, JsonData>();

    // local vars
    private string DefaultRuntimeJson = string.Empty;

    #region singleton
    private static RuntimeManager instance;

    /// <summary>
    /// Lazily finds a RuntimeManager among loaded objects and caches it; when none exists it logs a
    /// warning and returns null.
    /// </summary>
    public static RuntimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                RuntimeManager obj = (RuntimeManager) FindObjectOfType(typeof(RuntimeManager));

                if (obj != null)
                    instance = obj;
                else
                    Util.LogWarning("RuntimeManager is not attached to a gameobject");
            }
            return instance;
        }
    }
    #endregion

    // MonoBehaviorMethods
    void Awake()
    {
        // Keeps this object across scene loads so the flags and the refresh loop survive level
        // changes.
        DontDestroyOnLoad(this);
    }

    // Methods

    private void Start()
    {
        // init hardcoded flags here as fallback
        flags["lcb_cutoff"] = DEFAULT_LCB_CUTOFF;
        // These defaults hold until a response is applied; UpdateRuntimeFlags merges server keys
        // over them, so any key the server omits keeps its value from here.
        flags["rate_us"] = false;
        flags["dance_fctr"] = 2;
        flags["tip_fctr"] = 1;
        flags["fast_switch"] = true;
        flags["single_socket"] = false;
        flags["lb_cl_txt"] = DEFAULT_LBCLAIM_TEXT;
        flags["gift_enable"] = GIFT_ENABLE;
        flags["lb_enable"] = LEADERBOARD_ENABLE;
        flags["limit_lobby_buttons"] = LIMIT_LOBBY_BUTTONS;
        flags["new_nl_boot_amt"] = NO_LIMIT_BOOT_AMOUNTS;
        flags["new_nl_min_balances"] = NO_LIMIT_MIN_BALANCES;
        flags["wait_after_game"] = WAIT_AFTER_GAME;
        flags["enable_lottery"] = false;
        flags["enable_lottery_icon"] = false;
    }

    /// <summary>
    /// Not an iterator: the form is built as soon as this is called, and the enumerator from
    /// Util.DoPost is what the caller must run as a coroutine.
    /// </summary>
    public IEnumerator FetchSingleFlag(Action<string,JsonData> callback,String mrtflagname)
    {
        string endpoint = Globals.GetRestEndPoint();
        string method = "getspecificflag";

        var qParams = new SortedDictionary<string, string>();
        qParams.Add("flagname", mrtflagname);
        WWWForm form = GameManager.Instance.BuildPostRequest(qParams);

        return Util.DoPost(endpoint + method ,form, callback, true);

    }

    /// <summary>
    /// Expects Data.show_ftue to be a JSON boolean, since the cast needs one; it only logs which
    /// branch was taken.
    /// </summary>
    private void RuntimeCallbackSingleFlag(string msg,JsonData jData)
    {
        Debug.LogError("RuntimeCallbackFTUEFlowFlags CALLBACK jData :: " + jData.ToJson());

        JsonData jsonFTUEShowFlags = jData["Data"];
        Debug.LogError("tempjson showftue :: " + jData["Data"]["show_ftue"]);

        bool showFTUE =(bool) jData["Data"]["show_ftue"];
        if(showFTUE == true)
        {
            Debug.LogError("Do stuff");
        }
        else
        {
            Debug.LogError("Dont do stuff");
        }
    }

    public int GetCurrentRuntimeVersion()
    {
        // The preference is read only while the cached value is still -1, so later calls return
        // the value in memory.
        if(CURRENT_RUNTIME_VERSION == -1)
        {
            CURRENT_RUNTIME_VERSION = Util.GetPreferenceAsInt (RUNTIME_FLAGS_VERSION);
        }
        return CURRENT_RUNTIME_VERSION;
    }

    /// <summary>
    /// Updates memory and preferences together so the lazy read and the next session agree.
    /// </summary>
    public void SetCurrentRuntimeVersion(int version)
    {
        CURRENT_RUNTIME_VERSION = version;
        Util.SetPreferenceAsInt (RUNTIME_FLAGS_VERSION, version);
    }

    public JsonData GetStoredRuntimeFlags()
    {
        // Returns the full response saved by StoreRuntimeFlags, with Data and XtraData, which is
        // the shape UpdateRuntimeFlags expects.
        string json = Util.GetPreferenceAsString (RUNTIME_FLAGS_JSON, string.Empty);
        return JsonMapper.ToObject(json);
    }

    public void StoreRuntimeFlags(JsonData runtimeFlags)
    {
		Debug.LogError ("storing this : " + runtimeFlags.ToJson());
        Util.SetPreferenceAsString (RUNTIME_FLAGS_JSON, runtimeFlags.ToJson());
    }

    /// <summary>
    /// Example: cached version 4 and server version 6 fetch fresh flags; cached 6 and server 6
    /// reapply the stored response without a request.
    /// </summary>
    public void CheckRuntimeVersion(int runtimeVersion)
    {
        if (GetCurrentRuntimeVersion() < runtimeVersion)
        {
            StartCoroutine(FetchRuntimeFlags(RuntimeCallback));
        }
        else
        {
            // This local hides the flags field; it holds the whole stored response, not the flag
            // map.
            JsonData flags = GetStoredRuntimeFlags ();

            if (flags != null)
            {
				Debug.LogError("fetched and loaded" + flags.ToJson());
                UpdateRuntimeFlags (flags);
                // Listeners such as StarterPackManager reread flag-based settings on MRT_UPDATE.
                NotificationManager.Instance.Notify (GameEvent.MRT_UPDATE, null);
            }

            // Init step 2 is marked done here because no fetch callback runs on this path.
            GameManager.Instance.initActions[2] = InitActionState.FIN;
            // Started by name so StopCoroutine with the same name can reach it; stopping first
            // clears a loop already running before a new one starts.
            StopCoroutine("FetchRuntimeLoop");
            StartCoroutine("FetchRuntimeLoop");
        }

    }
    // make a loop to always keep fetching runtime flags
    private IEnumerator FetchRuntimeLoop()
    {
        // Runs once: after the wait it starts one fetch, and RuntimeCallback starts this loop
        // again, which makes the refresh repeat.
        yield return  new WaitForSeconds(RUNTIME_REFRESH_DURATION);

        StartCoroutine(FetchRuntimeFlags(RuntimeCallback));
    }

    /// <summary>
    /// Sends uid and the cached version as cv; the form is built at call time, so GameManager must
    /// already have a user.
    /// </summary>
    private IEnumerator FetchRuntimeFlags(Action<string,JsonData> callback)
    {
        string endpoint = Globals.GetRestEndPoint();
        string method = "getruntimeflagsver";

        var qParams = new SortedDictionary<string, string>();
        qParams.Add("uid", GameManager.Instance.GetUser().uid);
        qParams.Add("cv", GetCurrentRuntimeVersion().ToString());
        WWWForm form = GameManager.Instance.BuildPostRequest(qParams);

        return Util.DoPost(endpoint + method ,form, callback, true);
    }

    /// <summary>
    /// Restarts the refresh loop whatever the outcome, so a failed request is tried again after the
    /// next wait.
    /// </summary>
    private void RuntimeCallback(string msg, JsonData jData)
    {
        if (msg == "success")
        {
            Util.Log("connect success - " + jData["Msg"]);
            switch ((Message)(int)jData["Msg"])
            {
                case Message.NONE:
                    // Runs before UpdateRuntimeFlags below, so the config file checks read the
                    // flag values held before this response is applied.
                    CheckMConfigVersion();
                    // XtraData carries the server's flag version; example: cached 3 with response
                    // 5 applies the flags, while cached 5 leaves them unchanged but still
                    // notifies.
                    if (GetCurrentRuntimeVersion() < (int)jData["XtraData"])
                    {
                        UpdateRuntimeFlags (jData);
                    }

                NotificationManager.Instance.Notify (GameEvent.MRT_UPDATE, null);
                    break;
                default:
                    break;
            }
        }

        GameManager.Instance.GeneralBroadcaster("MarketPlaceIcon","UpdateLabel");
        StartCoroutine("FetchRuntimeLoop");
    }

    private void UpdateRuntimeFlags(JsonData jData)
    {

        JsonData TempFlags = jData ["Data"];

        // Saves the version and raw response before merging, so the next start can apply them
        // again through CheckRuntimeVersion without a request.
        SetCurrentRuntimeVersion ((int)jData ["XtraData"]); // store the current runtime version
        StoreRuntimeFlags (jData);

        // Converts Data to a plain dictionary by going through JSON text; its keys are merged over
        // the existing map, so keys missing from the response keep their earlier or default
        // values.
        Dictionary<string, JsonData> flags = JsonMapper.ToObject<Dictionary<string, JsonData>> (TempFlags.ToJson ());

        foreach (var value in flags)
            this.flags [value.Key] = value.Value;
		// Written after the merge, so these two entries win over any server value for the same
		// keys.
		this.flags ["more_variations_override"] = "ak47,nolimits,jump";
		this.flags["limit_lobby_buttons"] = LIMIT_LOBBY_BUTTONS;

        JsonData logRemote = GetFlag("log_remote");
        // LogRemote changes only when the flag is present; Inited is set either way.
        if (logRemote != null)
        {
            LogRemoteManager.Instance.LogRemote = (bool)logRemote;
        }
        LogRemoteManager.Instance.Inited = true;
        //HACK here
        GameManager.Instance.initActions[2] = InitActionState.FIN;
        Util.Log(" HasInsurance Runtime Flag:" + GameManager.Instance.HasInsurance + "HasStarter Runtime Flag:" + GameManager.Instance.HasStarter);
        // combined_metric falls back to false when absent, whereas a missing stats_sample_rate
        // leaves StatsManager.sampleRate as it was.
        if (GetFlag("combined_metric") != null)
        {
            GoogleAnalytics.Instance.combinedMetrics = (bool)GetFlag("combined_metric");
        }
        else
        {
            GoogleAnalytics.Instance.combinedMetrics = false;
        }

        if (Instance.GetFlag("stats_sample_rate") != null)
        {
            StatsManager.sampleRate = (int)Instance.GetFlag("stats_sample_rate");
        }

        // Runs after the merge so the override entry written above is seen.
        UpdatePermanentVariations ();
        UpdateInstantGameHB ();
    }

	private void CheckMConfigVersion()
	{
		// The file checks run only once init step 2 has left NOT_STARTED; each call pairs a flag
		// key naming the file with the preference key that holds the version saved for it.
		if(GameManager.Instance.initActions[2]!= InitActionState.NOT_STARTED)
		{
			UpdateRuntimeMConfigData("LevelConfig.csv","Latest_Client_Content", LevelConfigManager.LevelDataDownloadCallBack);
			UpdateRuntimeMConfigData(RuntimeFlags.IAP_CONFIG_FILENAME,"Latest_Client_IAP_Content_v1",IAPConfigManager.IAPDataDownloadCallBack);
			UpdateRuntimeMConfigData("GiftConfig_v1.json","Latest_Client_Gift_Content",GiftDownloadManager.GiftDataDownloadCallBack);
			UpdateRuntimeMConfigData("LevelPrice.csv","Latest_Client_Gift_Price_Content",GiftDownloadManager.GiftPriceDataDownloadCallBack);
            UpdateRuntimeMConfigData("LotteryInterval.json", "Latest_Lottery_Json_Content", LotteryConfigManager.LotteryConfigDownloadCallBack);
		}

		GameManager.Instance.GeneralBroadcaster("MarketPlaceIcon","UpdateLabel");
	}

	// this function will trigger a connection to download the configuration file only if it has changed or is missing
	private void UpdateRuntimeMConfigData(string flag, string version, Action<string,string> callback)
	{
       	// Nothing is downloaded unless Globals.IsDevice() holds. The flag's value is compared with
       	// the string saved under the version key: a different value starts a download, and an
       	// equal value downloads only if the matching manager reports the file missing.
       	if(Globals.IsDevice())
		{
			// A null flag means the server sent no entry for this file, so neither branch runs.
			JsonData filename = GetFlag(flag);
			string version_for_file = Util.GetPreferenceAsString(version,string.Empty);

			if (filename != null && filename.ToString() != version_for_file) 
			{
				StartCoroutine (
					Util.DownloadFile(flag, filename.ToString(), callback)
				);
			} 
            else if (filename != null && filename.ToString() == version_for_file)
            {
                if(flag == "LevelConfig.csv" && !LevelConfigManager.FileExists(filename.ToString()))
                {
                    StartCoroutine(
                        Util.DownloadFile(flag, filename.ToString(), callback)
                    );
                }
                if(flag == RuntimeFlags.IAP_CONFIG_FILENAME && !IAPConfigManager.FileExists(filename.ToString()))
                {
                    StartCoroutine(
                        Util.DownloadFile(flag, filename.ToString(), callback)
                    );
                }
                if(flag == "GiftConfig_v1.json" && !GiftDownloadManager.FileExists(filename.ToString()))
                {
                    StartCoroutine(
                        Util.DownloadFile(flag, filename.ToString(), callback)
                    );
                }
                if(flag == "LotteryInterval.json")
                {
					Debug.LogError("Checking if Called");
                    if (!LotteryConfigManager.FileExists(filename.ToString()))
                    {
                        StartCoroutine(
                        Util.DownloadFile(flag, filename.ToString(), callback)
                        );
                    }
                }
                if(flag == "LevelPrice.csv" && !GiftDownloadManager.PriceConfigFileExists(filename.ToString()))
                {
                    StartCoroutine(
                        Util.DownloadFile(flag, filename.ToString(), callback)
                    );
                }
            }
        }
	}

    /// <summary>
    /// Prefers more_variations_override, which UpdateRuntimeFlags always sets, over
    /// more_variations. Entries are split on commas or semicolons with empty ones dropped, and
    /// entry i goes into MORE_VARIATIONS slot i only if GAME_TYPE_NAMES has it. Example:
    /// "ak47;;bad,jump" gives ak47, bad and jump; if bad is not a known name, slots 0 and 2 change
    /// and slot 1 keeps its old value.
    /// </summary>
    private void UpdatePermanentVariations()
    {
        char[] delimiters = new char[] { ',', ';' };
        string[] tmpVariations = new string[3];
        JsonData MV = GetFlag("more_variations_override");
        if(MV == null)
        {
            MV = GetFlag("more_variations");
        }
        if (MV != null)
        {
            string MVs = MV.ToString();
            tmpVariations = MVs.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            for(int i = 0; i < tmpVariations.Length; i++)
            {
                if (Constants.GAME_TYPE_NAMES.ContainsKey(tmpVariations[i]))
                {
                    Globals.MORE_VARIATIONS[i] = tmpVariations[i];
                }
                else
                {
                    Debug.LogError("no variation is present return to default");
                }
            }
        }
    }
    /// <summary>
    /// Returns null for an absent key, so callers null-check before casting.
    /// </summary>
    public JsonData GetFlag(string flag)
    {
        if (flags.ContainsKey(flag))
            return flags[flag];
        else
            return null;
    }

    private void UpdateInstantGameHB()
    {
        // The preference is set only when instant_hb is a JSON boolean true; in every other case
        // it is deleted, so a removed or non-boolean flag clears an earlier setting.
        if (flags.ContainsKey("instant_hb"))
        {
            JsonData instantHB = flags["instant_hb"];
            if (instantHB != null && instantHB.IsBoolean && (bool)instantHB)
            {
                Util.SetPreferenceAsBool(Globals.INSTANT_HB_ANIMATION, true);
                return;
            }
        }
        Util.DeletePreference(Globals.INSTANT_HB_ANIMATION);
    }

    /// <summary>
    /// Like the accessors below, returns the flag only when it is a JSON boolean; a missing key or
    /// a value such as the string "true" yields false.
    /// </summary>
    public bool ShouldShowDailyBonusAmount()
    {
        if (flags.ContainsKey("show_db_amount"))
        {
            JsonData showHBAmount = flags["show_db_amount"];
            if (showHBAmount != null && showHBAmount.IsBoolean)
            {
                return (bool)showHBAmount;
            }
        }

        return false;
    }

    public bool ShowFBHardGate()
    {
        if (flags.ContainsKey("toggle_ftue_andriod"))
        {
            JsonData ShowHardGate = flags["toggle_ftue_andriod"];
            if (ShowHardGate != null && ShowHardGate.IsBoolean)
            {
                return (bool)ShowHardGate;
            }
        }

        return false;
    }

    public bool ShouldFastSwitch()
    {
        if (flags.ContainsKey("fast_switch"))
        {
            JsonData FastSwitch = flags["fast_switch"];
            if (FastSwitch != null && FastSwitch.IsBoolean)
            {
                return (bool)FastSwitch;
            }
        }

        return false;
    }

	public bool ShouldCreatePersistentSocket()
	{
		if (flags.ContainsKey("single_socket"))
		{
			JsonData singleSocket = flags["single_socket"];
			if (singleSocket != null && singleSocket.IsBoolean)
			{
				return (bool)singleSocket;
			}
		}

		return false;
	}

    /// <summary>
    /// General form of the accessors around it, with the same false fallback.
    /// </summary>
    public bool IsBoolFlagSet(string flagname)
    {
		if (flags.ContainsKey(flagname))
        {
			JsonData varHolder = flags[flagname];
			if (varHolder != null && varHolder.IsBoolean)
            {
				return (bool)varHolder;
            }
        }

        return false;
    }

    /// <summary>
    /// StarterPackManager reads this on MRT_UPDATE and before showing its icon.
    /// </summary>
    public bool ShowStarterPack()
    {
        if (flags.ContainsKey("starter_pack_android"))
        {
            JsonData hasstarter = flags["starter_pack_android"];
            if (hasstarter != null && hasstarter.IsBoolean)
            {
                return (bool)hasstarter;
            }
        }

        return false;
    }

    public bool HasInsurancePack()
    {
        if (flags.ContainsKey("insurance_android"))
        {
            JsonData hasInsurance = flags["insurance_android"];
            if (hasInsurance != null && hasInsurance.IsBoolean)
            {
                return (bool)hasInsurance;
            }
        }

        return false;
    }

    /// <summary>
    /// Start seeds enable_lottery and enable_lottery_icon with false, so these return false until a
    /// server response sets them to true.
    /// </summary>
    public bool IsLotteryOn()
    {
        if (flags.ContainsKey("enable_lottery"))
        {
            JsonData varHolder = flags["enable_lottery"];
            if (varHolder != null && varHolder.IsBoolean)
            {
                return (bool)varHolder;
            }
        }

        return false;
    }

    public bool IsLotteryIconOn()
    {
        if (flags.ContainsKey("enable_lottery_icon"))
        {
            JsonData varHolder = flags["enable_lottery_icon"];
            if (varHolder != null && varHolder.IsBoolean)
            {
                return (bool)varHolder;
            }
        }

        return false;
    }
}
