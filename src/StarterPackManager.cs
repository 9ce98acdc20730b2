/*
 * Tracks a starter pack offer. It fetches the offer from the server on INIT and on level changes,
 * parses it into a private StarterPack, and exposes its prices, chips, gifts and insurance values.
 * Whether the offer should show requires three things: the runtime flag read on MRT_UPDATE, a
 * loaded offer, and no purchase, which is refreshed from USER_UPDATE. Changes to these inputs
 * broadcast DISPLAY_STARTERPACK with that boolean, while Consumed reflects the user's starterPayer
 * value and gates the icon, dialog, market and free gift helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class StarterPackManager : MonoBehaviour,IDisposable, IReceiver
{
    public StarterPackDialogBehavior starterPackDialog;

    private StarterPack pack;
    private bool initComplete = false;
    private bool isConsumed = false;
    private GameObject icon;
    bool openMarketPlace = true;

    /// <summary>
    /// True once the user's starterPayer is non-zero; unlike ShowStarterPack it ignores the loaded
    /// offer.
    /// </summary>
    public bool Consumed {
        get{
            return GetStarterPackStatus ();
        }
    }

    public bool isInited(){
        return initComplete;
    }

    /// <summary>
    /// pack stays null until Deserialize runs, so this and the other pack properties without a null
    /// check can be read only after an offer has loaded.
    /// </summary>
    public double NewPrice
    {
        get { return pack.amt; }
    }

    public double OldPrice
    {
        get { return pack.oamt; }
    }

    public double Chips
    {
        get { return pack.chips; }
    }

    public bool OpenMarketPlace
    {
        get
        {
            return openMarketPlace;
        }
        set
        {
            openMarketPlace = value;
        }
    }

    /// <summary>
    /// The setters write into pack, so the change lasts only until Deserialize replaces it.
    /// </summary>
    public ulong InsuredGameCount
    {
        get { return pack.ig; }
        set { pack.ig = value; }
    }

    public double InsuredPercentage
    {
        get { return pack.ip; }
        set { pack.ip = value; }
    }

    public DateTime StartDate
    {
        get
        {
            DateTime dt = Util.UnixTimeStampToDateTime(pack.stl);
            return dt;
        }
    }

    public ulong TimeLeft
    {
        get { return pack.itl; }
    }

    public string ProductId
    {
        get { return pack.product_id; }
    }

    public Dictionary<string,GiftConsumables> FreeGiftMap
    {
        get
        {
            if (pack == null)
            {
                return null;
            }
            return pack.cgm;
        }
    }

    public string FreeGiftsWorth
    {
        get
        {
            // Sums free count times configured price per gift; example: 2 of a gift priced 500
            // plus 1 priced 1000 gives 2000 before abbreviation. Every gift id needs an entry in
            // giftConfigMap.
            double total = 0;
            foreach(var item in FreeGiftMap)
            {
                total += item.Value.fc * GiftManager.Instance.giftConfigMap[item.Key].price; 
            }
            return Util.GetAbbreviatedValueForAmount(total);
        }
    }

    public string ChipsGrantedStr
    {
        get
        {
            return Util.GetAbbreviatedValueForAmount(pack.chips);
        }
    }

    public string NewPriceStr
    {
        get
        {
            return Util.GetAbbreviatedValueForAmountAC(pack.amt,5);
        }
    }
    public string OldPriceStr
    {
        get
        {
            return Util.GetAbbreviatedValueForAmountAC(pack.oamt,5);
        }
    }
    public double SaleAmount
    {
        get
        {
            return pack.samt;
        }
    }

    public bool ForceShow
    {
        get
        {
            return pack == null ? false:pack.fs;
        }
    }

    bool isMrtEnabled = false;
    bool isStarterPackLoaded = false;
    bool hasPurchasedStarter = false;

    public bool ShowStarterPack
    {
        get
        {
            // Each of the three is set by a different notification or callback, and ShowStarter
            // broadcasts the combined value.
            return isMrtEnabled && isStarterPackLoaded && !hasPurchasedStarter;
        }
    }

    /// <summary>
    /// Field names match the keys of the server's Data object, since JsonMapper maps by name.
    /// </summary>
    class StarterPack
    {
        public string product_id;
        public int indx;
        public double chips;
        public int amt;
        public string fb_url;
        public int oamt;
        public Dictionary<string,GiftConsumables> cgm;

        //becuase of parsing issues just wrap it in another class and flatten out after serialize
        public InsuranceDetails InsuranceParam;
        public double ip;
        public ulong stl;
        public ulong itl;
        public ulong ig;
        public double samt;
        public bool fs;

        public static StarterPack ToObject(JsonData json)
        {
            // Insurance values arrive nested under InsuranceParam and are copied to the top-level
            // fields the properties read, so InsuranceParam must be present.
            StarterPack ret = JsonMapper.ToObject<StarterPack>(json.ToJson());
            ret.ip = ret.InsuranceParam.ip;
            ret.ig = ret.InsuranceParam.ig;
            ret.itl = ret.InsuranceParam.itl;
            ret.stl = ret.InsuranceParam.stl;
            return ret;
        }
    }

    #region singleton
    private static StarterPackManager instance;

    public static StarterPackManager Instance
    {
        get
        {
            if (instance == null)
            {
                StarterPackManager obj = (StarterPackManager)FindObjectOfType(typeof(StarterPackManager));

                if (obj != null)
                    instance = obj;
                else
                    Util.LogWarning("GameManager is not attached to a gameobject");
            }
            return instance;
        }
    }
    #endregion

    // Use this for initialization
    void Start () {
        // Subscribes here; Dispose, run from OnDestroy, removes the same four subscriptions.
        AddObservers ();
    }

    public Dictionary<string, JsonData> flags = new Dictionary<string, JsonData>();


    private bool GetStarterPackStatus()
    {
        if (GameManager.Instance.GetUser().starterPayer == 0) {
            return false;
        }else {
            return true;
        }
    }

    public void ShowStarterPackIcon(GameObject go, bool show = true)
    {

        // Only when the runtime flag, GameManager.HasStarter and an unpurchased pack all allow it
        // is the object stored and set to show; otherwise it is not remembered, so
        // DisableStarterPackIcon cannot hide it.
        if (RuntimeManager.Instance.ShowStarterPack() == false)
        {
            return;
        }

        if (GameManager.Instance.HasStarter == false)
        {
            return;
        }

        if (Consumed) {
            return;
        }

        icon = go;
        Util.SetActive (icon,show);

    }

    public void ShowStarterPackDialog(bool showBuyScreen = true){

        // Does nothing after purchase or while another popup is open; otherwise it logs a view
        // stat and opens the market on the starter pack tab.
        if (Consumed) {
            return;
        }

        if(GameManager.Instance.isPopupActive())
        {
            return;
        }


        StatsManager.Instance.LogCountStats ("flow", "starterpack", GameManager.Instance.GetLoadedLevelName(), "view","","", 0, 0, 0, 0);
        GameManager.Instance.ShowMarketDialog (string.Empty,false,MarketTab.STARTERPACKTAB);
    }

    public void DisableStarterPackIcon(){
        Debug.LogError ("Disable starter pack icon");
        if (icon != null) {
            Util.SetActive (icon,false);
        }
    }

    public bool HasFreeGifts()
    {
        // Free gifts count only after the pack is bought, so this returns false before that.
        if (!Consumed) {
            return false;
        }
        return GameManager.Instance.GetUser ().HasFreeGifts ();
    }

    public void ShowMarket(string msg = "")
    {
        // An empty message with the pack not yet bought opens the starter pack; any message, or a
        // bought pack, opens the buy chips tab with msg.
        if (!Consumed && String.Equals(msg,String.Empty)) {
            ShowStarterPackDialog ();
        }else {
            GameManager.Instance.ShowMarketDialog(msg,true,MarketTab.BUYCHIPSTAB);
        }
    }

    public int GetFreeCount(string giftId)
    {
        if (!Consumed) {
            return 0;
        }
        return GameManager.Instance.GetUser ().GetFreeCount (giftId);
    }


    public void CheckStarterPackDetails()
    {
        StartCoroutine(FetchStaterPackValues(StarterPackCallback));
    }

    private IEnumerator FetchStaterPackValues(Action<string,JsonData> callback)
    {
        string endpoint = Globals.GetRestEndPoint();
        string method = "getstarterpack";

        var qParams = new SortedDictionary<string, string>();
        qParams.Add("uid", GameManager.Instance.GetUser().uid);
        qParams.Add("platform", PlatformGlobals.GetPlatformName());
        WWWForm form = GameManager.Instance.BuildPostRequest(qParams);

        return Util.DoPost(endpoint + method ,form, callback, true);
    }

    private void StarterPackCallback(string msg, JsonData jData)
    {
        // A failed request calls CheckStarterPackDetails at once, so requests repeat until one
        // succeeds. On success a Msg of NONE parses the offer and any other Msg marks it not
        // loaded; ShowStarter broadcasts either result.
        if (msg == "success")
        {            
            Util.Log("Starter Pack connect success - " + jData["Msg"]);
			Util.Log("Starter pack json is " + jData.ToJson());
            switch ((Message)(int)jData["Msg"])
            {
                case Message.NONE:
                    Deserialize(jData);
                    isStarterPackLoaded = true;
                    break;
                default:
                    isStarterPackLoaded = false;
                    break;
            }

            ShowStarter();
        }
        else
        {
            CheckStarterPackDetails();
        }
    }

    #region implemented abstract members of IReceiver
    public void AddObservers ()
    {
        NotificationManager.Instance.AddObserver (GameEvent.LEVEL_CHANGED, this);
        NotificationManager.Instance.AddObserver (GameEvent.MRT_UPDATE, this);
        NotificationManager.Instance.AddObserver (GameEvent.INIT, this);
        NotificationManager.Instance.AddObserver (GameEvent.USER_UPDATE, this);
    }
    public void OnNotify (GameEvent evnt, JsonData data)
    {
        Util.Log ("Got Event on StarterPack manager : " + evnt.ToString() + " event Data : " + data);
        switch (evnt) {
        case GameEvent.LEVEL_CHANGED:
            // The loaded state is cleared before the new fetch, so the ShowStarter call here
            // broadcasts false until the callback reports the new offer.
            isStarterPackLoaded = false;
            StartCoroutine (FetchStaterPackValues (StarterPackCallback));
            ShowStarter();
            break;
        case GameEvent.MRT_UPDATE:
            isMrtEnabled = RuntimeManager.Instance.ShowStarterPack();
            ShowStarter();
            break;
        case GameEvent.INIT:
            isStarterPackLoaded = false;
            // INIT fetches only for users GameManager marks HasStarter, while LEVEL_CHANGED
            // fetches every time.
            if(GameManager.Instance.HasStarter)
            {
                StartCoroutine (FetchStaterPackValues (StarterPackCallback));
            }
            break;
        case GameEvent.USER_UPDATE:
            bool hasPurchasedStarterTemp = false;
            try
            {
                // An spay above zero marks the pack bought; unless the loaded offer is
                // force-shown, a true pay value also counts. A missing key or bad value is logged
                // and keeps whatever was set before the failure.
                JsonData spayHolder = data["spay"];
                hasPurchasedStarterTemp = (Util.GetULongFromJsonData(spayHolder) > 0 ? true : false);
                if(!ForceShow)
                {
                    JsonData payHolder = data["pay"];
                    hasPurchasedStarterTemp |= Util.GetBoolFromJsonData(payHolder);
                }
            }
            catch (Exception e)
            {
                Util.Log("Exception when reading insurance data : " + e.Message);
            }
            // Broadcasts only when the purchase state changes, so repeated user updates do not
            // send DISPLAY_STARTERPACK again.
            if (!hasPurchasedStarter.Equals(hasPurchasedStarterTemp))
            {
                hasPurchasedStarter = hasPurchasedStarterTemp;
                ShowStarter();
            }

            break;

        default:
            break;
        }
    }
    #endregion
    public void Deserialize(JsonData data)
    {
        // A null response is ignored; otherwise the Data object replaces any earlier pack.
        if (data == null) {
            return;
        }
        initComplete = true;
        Util.Log(" in Deserialize");
        pack = StarterPack.ToObject(data["Data"]);
    }
    #region IDisposable implementation
    public void Dispose ()
    {

        NotificationManager.Instance.RemoveObserver (GameEvent.LEVEL_CHANGED, this);
        NotificationManager.Instance.RemoveObserver (GameEvent.MRT_UPDATE, this);
        NotificationManager.Instance.RemoveObserver (GameEvent.INIT, this);
        NotificationManager.Instance.RemoveObserver (GameEvent.USER_UPDATE, this);
    }
    #endregion
    void OnDestroy () { Dispose (); }

    public void ShowStarter()
    {
        JsonData data = null;
        // The current ShowStarterPack value is wrapped in JsonData to serve as the event payload.
        data = new JsonData(ShowStarterPack);
        NotificationManager.Instance.Notify (GameEvent.DISPLAY_STARTERPACK, data);
    }
}
