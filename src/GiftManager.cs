/*
 * Keeps one persistent gift component that loads gift definitions and per-level prices from
 * GiftDownloadManager, sends gift purchases and animates gifts flying between seats. A purchase
 * runs through ConstructGiftMessage, then DoGiftRequest, which checks chips, free counts and
 * try-it state before DoGiftPost hands the message to the game. Incoming gifts go through
 * DoGiftAnimation: dance gifts make the dealer dance, and other gifts spawn one trail per
 * recipient that DoGiftTrailTween moves and OnAnimFinishedHandler turns into a displayed gift.
 * giftDetails holds the latest gift being animated and is read by the trail and end-position code,
 * so it must be set before they run.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Collections;

public class GiftManager : MonoBehaviour
{
    private static GiftManager instance;
    private GiftMessage giftMsgToPost;
    public GiftingMenuDialogBehavior giftMenuDialog;
    public GameObject oorDialog;
    /// <summary>
    /// Resolves to null while no game is loaded, so trail spawning needs a running game.
    /// </summary>
    private UIPanel giftPanel
    {
        get
        {
            if (GameManager.Instance.GetGame() != null)
            {
                return GameManager.Instance.GetGame().giftPanel;
            }
            return null;
        }
    }
    public UIAtlas giftAtlas;
    public bool giftPriceUpdated = false;
    public Dictionary<string, Texture2D> giftTextureCache = new Dictionary<string, Texture2D>();
    public Dictionary<string, GiftData> giftConfigMap = new Dictionary<string, GiftData>();
    public Dictionary<string, GiftConsumables> FreeGiftMap;
	public Dictionary<uint, LevelPriceData> giftPriceLevelMap = new Dictionary<uint, LevelPriceData>();
    private List<string> danceBuyers = new List<string>();
    /// <summary>
    /// Maps each flying trail object to its gift name, so the name survives when giftDetails is
    /// overwritten by a newer gift before the tween ends.
    /// </summary>
    private Dictionary<GameObject, string> trailGiftNames = new Dictionary<GameObject, string>();
    
    public GiftMessage giftDetails;
    public GameObject giftTrail;//Assigned In Unity
    public JsonData giftJson = new JsonData();
    
    public static List<string> GIFT_NO_DISPLAY = new List<string>(){"Slap", "Chappal", "Grenade"};
    
    void Awake()
    {
     	DontDestroyOnLoad(this);   
		// Both local loads must finish before InitGiftConfig, which reads the tables they fill.
		GiftDownloadManager.LoadLocalGiftData();
        GiftDownloadManager.LoadLocalGiftPrices();
        InitGiftConfig();
    }
    
    public static GiftManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Reuses a GiftManager already in the scene before falling back to a new instance.
                GiftManager obj = (GiftManager)FindObjectOfType(typeof(GiftManager));
                if (obj != null)
                {
                    instance = obj;
                } 
                else 
                {
                    Util.LogError("Gift Manager is not attached to a gameobject");
                    obj = new GiftManager();
                    instance = obj;
                }
            }
        
            return instance;
        }
    }

    public bool IsGiftingActive()
    {
        // A missing flag counts as inactive.
        JsonData jdata = RuntimeManager.Instance.GetFlag("gift_enable");
        if(jdata != null && (bool)jdata) return true;
        return false;
    }

    public void InitGiftConfig()
    {
        giftJson = GiftDownloadManager.GIFT_DATA_INFO;
        if(giftJson != null)
        {
            Util.Log("Gift json Count is " + giftJson.Count );
            for(int i = 0; i < giftJson.Count; i++)
            {
                GiftData obj = GiftData.ToObject(giftJson[i]);
                // Gifts are keyed by id, so a later row with the same id replaces the earlier one.
                giftConfigMap[obj.id] = obj;
                //precache gift icons
                UISprite spr = new UISprite();
                spr.atlas = giftAtlas;
                spr.spriteName = obj.picture;
                if(!Util.IsSpriteValid(spr) && !GiftDownloadManager.IsImageDownloaded(obj.url, obj.name))
                    StartCoroutine(CommonBehavior.Instance.DownloadImage(obj.url));
                else if((Util.IsSpriteValid(spr) && GiftDownloadManager.IsImageDownloaded(obj.url, obj.name)))
                    GiftDownloadManager.DeleteImage(GiftDownloadManager.GetImageName(obj.url));
            }
        }
        
		if(GiftDownloadManager.GIFT_LEVEL_PRICE_INFO != null)
		{
			foreach (string[] priceRow in GiftDownloadManager.GIFT_LEVEL_PRICE_INFO)
			{
				LevelPriceData data = LevelPriceData.ToObject(priceRow);
			    giftPriceLevelMap[data.level] = data;
			}
		}
    }
    
    public void UpdateFreeGiftMap(Dictionary<string, GiftConsumables> cgm)
    {
        FreeGiftMap = cgm;
    }
    
    public int GetFreeGiftCount(string giftId)
    {
    	GiftConsumables data = null;
    	try
    	{
    		// If UpdateFreeGiftMap has not yet supplied a map, the lookup throws, the catch
    		// absorbs it, and the count falls through to 0.
    		bool val = FreeGiftMap.TryGetValue(giftId, out data);
    		if(val)
    		{
    			return data.fc;
    		}
    	}
    	catch(System.Exception)
    	{
    		
    	}
    	//gift cannot be found;
    	return 0;
    }
    
     public void UpdatePriceDetails(uint level)
    {
        Util.Log("Updating price details for level =" + level);
        LevelPriceData data;
        giftPriceLevelMap.TryGetValue(level, out data);
        if(data == null)
        	return;
		string[] priceIndices = data.prices;

		foreach (KeyValuePair<string, GiftData> giftData in giftConfigMap)
		{
			// price_override is an index into the level's price strings: with prices
			// ["100","500","1000"] and price_override 1, the gift's price becomes 500. An index
			// past the end leaves that gift's price unchanged.
			int index = giftData.Value.price_override;
			if(index >= priceIndices.Length)
				continue;
            double priceSelected = System.Convert.ToDouble(priceIndices[index]);
            giftConfigMap[giftData.Key].price = priceSelected;
			// Set only when at least one gift was repriced, so a level with no matching row makes
			// callers retry later.
			giftPriceUpdated = true;
		}
    }
    
    public void ShowDanceIcon(bool dance = false)
    {
        if (!IsGiftingActive())
        {
            // With gifting off, the dance button stays enabled whatever the caller passes.
            GameHudBtnBehavior.Instance.EnableDance(true);
            return;
        }
        GameHudBtnBehavior.Instance.EnableDance(dance);
    }
    
    public void EnableGiftButton(bool state)
    {
        GameObject[] obj = GameObject.FindGameObjectsWithTag("GiftButton");
        foreach (GameObject o in obj)
        {
            o.gameObject.BroadcastMessage("ActivateGiftButton", state, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void ShowGiftMenuDialog()
    {
        GameObject parent = GameObject.Find("PopupPanel");
        // Falls back to the UI root when no popup panel exists.
        if (!parent) parent = GameObject.Find("UI Root");
        GameObject g = NGUITools.AddChild(parent, giftMenuDialog.gameObject);
        g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }

    public void DoDanceDirect(bool isFree = false)
    {
        if(!giftPriceUpdated)
        {
            UpdatePriceDetails(GameManager.Instance.GetUser().level);
        }
        int freeCount = 0;
        if(isFree)
        {
            freeCount = 1;
        }
        // Gift "100" is the dance, sent to the dealer; prices are refreshed first so its level
        // price is used.
        double priceSelected = Instance.giftConfigMap["100"].price;
        GiftMessage msg = ConstructGiftMessage("100", new string[]{"dealer"}, priceSelected, freeCount);  
        DoGiftRequest(msg);
    }

    public void DoGiftRequest(GiftMessage selectedGiftMsg, double totalPrice = 0)
    {
        // totalPrice defaults to 0, so this early check only matters when a caller passes a total;
        // try-it gifts skip it.
        if (GameManager.Instance.GetUser().ChipsCur < totalPrice && !selectedGiftMsg.tryit)
        {
            HandleOOROnGift(selectedGiftMsg.id);
            return;
        }
        // Free and try-it gifts are posted without any price check.
        if (selectedGiftMsg.free > 0 || selectedGiftMsg.tryit)
        {
            DoGiftPost(selectedGiftMsg);
            return;
        }
        if(!giftPriceUpdated)
        {
            UpdatePriceDetails(GameManager.Instance.GetUser().level);
        }
        if (GameManager.Instance.GetUser().ChipsCur >= selectedGiftMsg.price)
        {
            // A dance while gifting is off needs a confirmation; the message is parked in
            // giftMsgToPost for DoConfirmationAction to post on yes.
            if (selectedGiftMsg.id.ToString() == "100" && !IsGiftingActive())
            {
                giftMsgToPost = selectedGiftMsg;
                string msg = "Are you sure you want to spend " + Util.GetAbbreviatedValueForAmount(selectedGiftMsg.price) + "?";
                ShowDanceConfirmationDialog(msg, DoConfirmationAction, null);
            }
            else
                DoGiftPost(selectedGiftMsg);
        }
        else
        {
            HandleOOROnGift(selectedGiftMsg.id);
        }
    }

    public void DoConfirmationAction()
    {
        if (giftMsgToPost != null) DoGiftPost(giftMsgToPost);
    }

    public void DoGiftPost(GiftMessage giftMsg)
    {
        // The game receives the message through Unity's SendMessage as "OnGiftSelect".
        GameManager.Instance.GetGame().SendMessage("OnGiftSelect", giftMsg);
    }
    
    public void DoGiftAnimation(GiftMessage data)
    {
        //at times all players are not visible; especially in case of chatting when lobby is visible;
        giftDetails = data;
        // Gifts from players not seated in view are ignored, since the trail needs the sender's
        // object.
        if(giftDetails.from != "dealer" && GameManager.Instance.GetGame().GetPlayer(giftDetails.from) == null) return;
        
        if (giftDetails.id == "1" || giftDetails.id == "100")
        {
            // Only the first buyer starts the 0.5 s coroutine, so buyers added during the wait are
            // sent in the same list.
            danceBuyers.Add(giftDetails.from);
            if(danceBuyers.Count == 1)
                StartCoroutine(SendDanceInfoBoxMessage());
            GameManager.Instance.GetGame().dealer.DoDealerAnimation("dealer_dance");
        }
        else
        {
            if (IsGiftingActive())
                DoGiftTrailTween();
        }
    }
    
    private void ShowDanceConfirmationDialog(string msg, System.Action yesCallback, System.Action noCallback)
    {
        if (GameManager.Instance.isPopupActive()) return;
        
        GameObject parent = GameObject.Find("PopupPanel");
        if (!parent) parent = GameObject.Find("UI Root");
        GameObject g = NGUITools.AddChild(parent, GameManager.Instance.exitDialog.gameObject);
        g.GetComponent<ExitToLobby>().LoadDialog(msg, yesCallback, noCallback, true);			
    }
    
    void DoGiftTrailTween()
    {
        if(giftDetails.from != "dealer" && GameManager.Instance.GetGame().GetPlayer(giftDetails.from) == null)
            return;
        GameObject parentObj = GetGameObject(giftDetails.from);
        
        foreach(string item in giftDetails.to)
        {
            
            string name = "dealer";
            if(item != "dealer" && GameManager.Instance.GetGame().GetPlayer(item) != null)
                name = GameManager.Instance.GetGame().GetPlayer(item).gameObject.name; 
            // The prefab folder is the recipient's object name, or "dealer", so each seat can have
            // its own look.
            GameObject prefab = GetPrefabFromResources(giftConfigMap[giftDetails.id].name, name);
            GameObject giftTrailGo = NGUITools.AddChild(giftPanel.gameObject, prefab);
            // Naming the trail after the recipient uid lets OnAnimFinishedHandler find who
            // receives it.
            giftTrailGo.name = item;
            giftTrailGo.transform.localPosition = parentObj.transform.localPosition;
            giftTrailGo.transform.localScale = prefab.transform.localScale;
            giftTrailGo.transform.localRotation = prefab.transform.localRotation;
            if(giftTrailGo.GetComponent<GiftController>() != null)
            {
                giftTrailGo.GetComponent<GiftController>().isTrail = true;
            }  
            if(giftTrailGo.GetComponent<Animation>() != null)
            {
                // The gift's own animation is held off while it flies.
                giftTrailGo.GetComponent<Animation>().enabled = false;
            }
            
            Vector3? endPos = GetTweenEndPos(item);
                                    
            if(endPos != null)
            {
                TweenPosition tweenObj = TweenPosition.Begin(giftTrailGo, 0.6f, (Vector3)endPos);
                trailGiftNames[giftTrailGo] = giftConfigMap[giftDetails.id].name;
                tweenObj.onFinished.Add(new EventDelegate(this, "OnAnimFinishedHandler"));
            }
            else
            {
                //Explicetely removing from the prefab
                StartCoroutine (DestroyTween(giftTrailGo, 0));
            }
            
        }
    }
    
    IEnumerator DestroyTween(GameObject go, float duration)
    {
        yield return new WaitForSeconds(duration);
        
        Destroy(go);
    }
    
    public GameObject GetPrefabFromResources(string item, string playerName)
    {
        // Looks up "prefabs/gifting/<player>/<item>" and falls back to the generic container in
        // the same folder; the result is null if neither exists.
        string basePath = "prefabs/gifting/" + playerName + "/";
        string path = basePath + item;
        GameObject prefab = Resources.Load (path) as GameObject;
        if(prefab != null) return prefab;
        
        path = basePath + "generic_gift_container";
        prefab = Resources.Load (path) as GameObject;
        return prefab;
    }
    
    
    /// <summary>
    /// Returns the seat object itself, while GetGiftContainer returns its gift container; both give
    /// null for an unknown player.
    /// </summary>
    public GameObject GetGameObject(string goName)
    {
        GameObject parentObj = null;
        if(goName == "dealer")
        {
            parentObj = GameManager.Instance.GetGame().dealer.giftContainer.gameObject;
        }
        else
        {
            Player player = GameManager.Instance.GetGame().GetPlayer(goName);
            if(player) parentObj = GameManager.Instance.GetGame().GetPlayer(goName).gameObject;
        }
        
        return parentObj;        
    }
    
    public GameObject GetGiftContainer(string goName)
    {
        GameObject parentObj = null;
        if(goName == "dealer")
        {
            parentObj = GameManager.Instance.GetGame().dealer.giftContainer.gameObject;
        }
        else
        {
            Player player = GameManager.Instance.GetGame().GetPlayer(goName);
            if(player) parentObj = GameManager.Instance.GetGame().GetPlayer(goName).giftContainer.gameObject;
            else return null;
        }        
        return parentObj;        
    }
    
    public Vector3? GetTweenEndPos(string uid)
    {
        //Be aware of during changing all giftContainers will not be there.
        string giftName = giftConfigMap[giftDetails.id].name;
        string to = "dealer";
        GameObject gameObj = GetGiftContainer(uid);
        if(gameObj == null) return null;
        // The end point is the container position shifted by the prefab's local x and y: container
        // (100, 50, 0) with prefab offset (10, -5, 3) gives (110, 45, 0); z is not shifted.
        Vector3 endPos = gameObj.transform.localPosition;
        if(uid != "dealer")
            to = GameManager.Instance.GetGame().GetPlayer(uid).gameObject.name;
            
        GameObject prefab = GetPrefabFromResources(giftName, to);
            
        Vector3 localPos = prefab.transform.localPosition;    
        endPos.x += localPos.x;
        endPos.y += localPos.y;
        return endPos;
    }
    
    public void OnAnimFinishedHandler()
    {
        // The gift name is the one recorded for this trail when its tween began.
        UITweener tweener = UITweener.current;
        string giftName;
        if(!trailGiftNames.TryGetValue(tweener.gameObject, out giftName))
            giftName = giftConfigMap[giftDetails.id].name;
        trailGiftNames.Remove(tweener.gameObject);
              
        if(tweener.name != "dealer")
        {
            Player player = GameManager.Instance.GetGame().GetPlayer(tweener.name);
            if(player)
                player.DisplayGift(giftName);
        }
        else
        {
            GameManager.Instance.GetGame().dealer.DisplayGift(giftName);
        }
        StartCoroutine (DestroyTween(tweener.gameObject, 0));
    }
    
    public Texture2D GetGiftImage(string textureName)
	{
		Texture2D imageTexture = null; 
        // Returns null when the texture is not cached.
        bool value = giftTextureCache.TryGetValue (textureName, out imageTexture);
        return imageTexture;
	}
	
	public void DeActivate(UITweener tweener)
    {
		Destroy(tweener.gameObject);
	}
    
    private IEnumerator SendDanceInfoBoxMessage() //after 0.5 seconds show dance info box
    {
        yield return new WaitForSeconds(0.5f);
        GameManager.Instance.GetGame().SendDanceInfoBoxMessage(danceBuyers);
    }

	public void HandleOOROnGift(string giftId = "")
	{
		// Facebook users with no earning activity in progress, a loaded invite list and enough
		// invitable friends see the out-of-chips dialog; everyone else goes through the general
		// out-of-chips flow.
		if(GameManager.Instance.GetRunTimeEarningActivity() == EarningActivity.None 
		   	&& MFSManager.Instance.GetValidInvitableFriendsCount() >= Globals.DEFAULT_INVITE_COUNT
		    && MFSManager.Instance.fbInviteFriendsListLoadComplete && LoginManager.Instance.LoginNetwork == LoginType.FB)
            GameManager.Instance.ShowDialog(oorDialog.gameObject);
        else
        {
			// An unknown or empty id is worded as "gift".
			string giftName = "gift";
			if(giftConfigMap.ContainsKey(giftId))
				giftName = giftConfigMap[giftId].name;
            GameManager.Instance.SetOORTrigger("Gift");
            GameManager.Instance.HandleOORFlow(string.Format("You dont have enough chips for a {0}!", giftName));
        }
	}
	
	private bool CheckTryItForGift(string giftId)
	{
		// True when the gift offers a try-it and this user has not used it.
		if(Instance.giftConfigMap[giftId].try_it && !GameManager.Instance.GetUser().IsTryItDone(giftId))
		{
		    return true;		
		}
		return false;
	}
	
	//all means check for any gift
	public bool IsTryItAvailable(string giftId)
	{
		// Passing "All" returns true if any configured gift still has a try-it available.
		if(giftId != "All")
		{
			return CheckTryItForGift(giftId);
		}
		
		foreach(KeyValuePair<string, GiftData> giftData in giftConfigMap)
		{		
			if(CheckTryItForGift(giftData.Key))
				return true;
		}
		
		return false;
	}
	
	public GiftMessage ConstructGiftMessage(string id, string[] to, double price, int freeCount = 0)
	{
		GiftMessage msg = new GiftMessage();
		msg.id = id;
		// The sender is always the current user.
		msg.from = GameManager.Instance.GetUser().uid;
		msg.to = to;
		msg.price = price;
		msg.free = freeCount;
		
		// Uses the same try-it rule as CheckTryItForGift, so such a message is posted without a
		// price check.
		if(giftConfigMap[id].try_it && !GameManager.Instance.GetUser().IsTryItDone(id))
		{
			msg.tryit = true;
		}
		return msg;	
	}
}
