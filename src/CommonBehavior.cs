/*
 * Shared scene helper, found lazily as a singleton, that runs coroutines for reward effects,
 * counting amount labels, one-way posts and remote image loading. Downloaded textures go into a
 * static cache keyed by URL and shared by every instance; when it reaches its limit it is emptied
 * completely. Image loaders handle a failed or placeholder-sized download by starting a fresh
 * coroutine with a higher attempt count. Level-up and purchase effects chain through a flag and a
 * callback kept on the game manager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class CommonBehavior : MonoBehaviour
{
    /// <summary>
    /// Size at which the texture cache is emptied before the next entry is added.
    /// </summary>
    public const int TEXTURE_CACHE_LIMIT = 500;
    /// <summary>
    /// Retries after the first attempt: the image loaders download at most four times per call
    /// chain.
    /// </summary>
    public const int TEXTURE_RETRY_COUNT = 3; 

    private static CommonBehavior instance;
	
    public GameObject levelUpFX;

	public static Dictionary<string, Texture2D> textureCache = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Retry counts used only by DownloadImage; an entry is removed on success or when retries run
	/// out.
	/// </summary>
	private Dictionary<string, int> downloadRetries = new Dictionary<string, int>();

	public static CommonBehavior Instance
	{
		get
		{
			// The scene is searched when no instance is stored yet; with no match a warning is
			// logged, null is returned, and the next call searches again.
			if(instance == null)
			{
				CommonBehavior commonBehavior = 
					(CommonBehavior) FindObjectOfType(typeof(CommonBehavior));

				if(commonBehavior != null)
				{
					instance = commonBehavior;
				}
				else
				{
					Debug.LogWarning("CommonBehavior is not attached to a gameobject");
				}
			}
			
			return instance;
		}
	}
    public IEnumerator ShowLevelUpAnimation()
    {
        // Falls back to the UI root when there is no popup panel.
        GameObject root = GameObject.Find("PopupPanel");
        if (!root)
        {
            root = GameObject.Find("UI Root");
        }

        GameObject go = NGUITools.AddChild(root, levelUpFX);
        go.transform.localPosition = levelUpFX.transform.localPosition;
        go.transform.localScale = levelUpFX.transform.localScale;
        SoundManager.Instance.PlaySound("sfx/LevelUp");
        GameManager.Instance.ShowLobbyBottomBanner("Congratulations, you just reached level " + GameManager.Instance.GetUser().level +"!", 5f);

        StartCoroutine(DestroyAfterSeconds(go, 1.5f));
        // The flag is cleared before the delay, so coroutines that check it later do not start a
        // second level-up effect.
        GameManager.Instance.PlayerLevelledUp = false;

        // The level label and marketplace icon refresh one second after the effect starts.
        yield return new WaitForSeconds(1f);
        GameManager.Instance.GeneralBroadcaster("LevelUp", "UpdateLevel");
        GameManager.Instance.GeneralBroadcaster("MarketPlaceIcon", "UpdateLabel");
    }

    public IEnumerator ShowIAPAnimation(string prefabName, GameObject parent, int size = 3)
    {
        int i = 0;
        float offset = 0;
        SoundManager.Instance.PlaySound("sfx/IAPSuccess");


        // The <= bound spawns size + 1 copies: size 3 gives four, each 10 units further right and
        // 0.2 s apart.
        while (i <= size)
        {
            GameObject prefab = Resources.Load(prefabName) as GameObject;
            GameObject go = NGUITools.AddChild(parent, prefab);
            Vector3 pos = prefab.transform.localPosition;
            pos.x += offset;
            offset += 10f;
            go.transform.localPosition = pos;
            go.layer = parent.layer;        // Need this to maintain the layers (PlayerCountStripe etc)
            i++;
            StartCoroutine(DestroyAfterSeconds(go, 3f));
            yield return new WaitForSeconds(0.2f);
        }
        // A pending level-up plays after the purchase effect; then any stored follow-up callback
        // runs once and is cleared.
        if (GameManager.Instance.PlayerLevelledUp)
        {
            yield return new WaitForSeconds(1.5f);
            StartCoroutine(ShowLevelUpAnimation());
        }
        if (GameManager.Instance.PaymentsMgr.twiceIsNiceCallBack != null)
        {
            yield return new WaitForSeconds(2f);
            GameManager.Instance.PaymentsMgr.twiceIsNiceCallBack();
            GameManager.Instance.PaymentsMgr.twiceIsNiceCallBack = null;
        }
    }

    private IEnumerator DestroyAfterSeconds(GameObject go, float time)
    {
        yield return new WaitForSeconds(time);
        GameObject.Destroy(go);
    }

    public IEnumerator DoPlayerStatusAmountTween(UILabel statusLbl, double prevChipsAmount, double currentAmount, bool shouldWait = true, bool smallTween = false, bool shouldAbbr = false, Action callback = null)
    {
        // This only waits one frame; equal amounts still go through the wait and end by setting
        // the final label.
        if (prevChipsAmount == currentAmount)
        {
            yield return null;
        }

        float wait = 0;
        if (shouldWait)
        {
            // Decreases start after 0.5 s and increases after 1.5 s.
            wait = (prevChipsAmount > currentAmount) ? 0.5f : 1.5f;
        }
        yield return new WaitForSeconds(wait);
        double step = 0;
        int stepSize = 20;
        // The test uses prev minus current, which is negative for an increase, so with smallTween
        // an increase always uses 2 steps.
        if (smallTween && (prevChipsAmount - currentAmount) < 1000)
        {
            stepSize = 2;
        }
        
        if (currentAmount > prevChipsAmount)
        {
            if (step == 0d)
            {
                step = 1d;
            }
            // The step is a fixed share of the gap, so the label shows about stepSize values
            // whatever the size: 0 to 200 in 20 steps moves 10 each tick.
            step = (currentAmount - prevChipsAmount) / stepSize;
            while (prevChipsAmount < currentAmount)
            {
                statusLbl.text = DisplayAmount(prevChipsAmount, shouldAbbr);
                yield return new WaitForSeconds(0.01f);
                prevChipsAmount = prevChipsAmount + step;
            }
        }
        else
        {
            step = (prevChipsAmount - currentAmount) / stepSize;
            if (step == 0d)
            {
                step = 1d;
            }
            while (prevChipsAmount > currentAmount)
            {
                statusLbl.text = DisplayAmount(prevChipsAmount, shouldAbbr);
                yield return new WaitForSeconds(0.01f);
                prevChipsAmount = prevChipsAmount - step;
            }
        }
        // The loop can stop short of the exact amount or pass it, so the exact final amount is
        // written last.
        statusLbl.text = DisplayAmount(currentAmount, shouldAbbr);
        if (GameManager.Instance.PlayerLevelledUp)
        {
            StartCoroutine(ShowLevelUpAnimation());
        }
        if (callback != null)
        {
            callback();
        }
    }
    
   
    public string DisplayAmount(double currAmount, bool shouldAbbr = false)
    {
        if (shouldAbbr)
        {
            // The short form gets a " Chips" suffix; otherwise the full formatted amount is shown.
            return Util.GetAbbreviatedValueForAmount(currAmount) + " Chips";
        }
        return Util.GetFullAmount(currAmount);
    }

	//No tracking for this class please!
    public void SimpleDoPost(string url, WWWForm form)
    {
        // Sends the form without waiting for or reading the response.
        StartCoroutine(SimpleDoPostCoroutine(url, form));
    }

    public IEnumerator SimpleDoPostCoroutine(string url, WWWForm form)
    {
        // Creating the WWW starts the request; the coroutine yields once and then lets the object
        // go.
        WWW www = new WWW(url, form);
        yield return null;
    }

    //Texture Caching
    public Texture2D GetPicFromTexCache(string url) {
        // Null means the URL is not cached.
        if(textureCache.ContainsKey(url)){
            return textureCache[url];
        }

        return null;
    }

    /// <summary>
    /// Puts the texture in the cache and runs the callback when it is cached or loads; if every
    /// retry fails, the callback never runs.
    /// </summary>
    public IEnumerator LoadPicToUITexureWC(string url, Action callback, int count = 0) {
        if(!string.IsNullOrEmpty(url)) {
            if(textureCache.ContainsKey(url)){
                callback();
                yield break;
            }           
            
            Util.Log ("Loading picture from url .. " + url );
            WWW www = new WWW(url);
            while(!www.isDone) {
                yield return null;
            }

            // An 8x8 texture counts as a failed load and is retried just like a network error.
            if(!string.IsNullOrEmpty(www.error) || !HasLoadedRightPic(www)) {
                count++;
                if(count > TEXTURE_RETRY_COUNT) {
                    yield break;
                }
                else {
                    StartCoroutine(LoadPicToUITexureWC(url, callback, count));
                }
            }
            else {                                          
                // At the limit every entry is dropped, not only the oldest.
                if(textureCache.Count >= TEXTURE_CACHE_LIMIT){
                    textureCache.Clear();
                }
                textureCache[url] = www.texture;
                callback();
            }
            
        }
    }
    //Load texture into the given UITexture
    public IEnumerator LoadPicToUITexure(string url, UITexture texture, int count = 0, RemoteImage loader = null) {    	
		// Any "bits" in the URL becomes "bots" before the cache lookup, so the cache key is the
		// rewritten URL.
		if (!string.IsNullOrEmpty(url) && url.Contains ("bits")) {
			url = url.Replace("bits","bots");
		}

        if(!string.IsNullOrEmpty(url)) {
            // On a cache hit the loading indicator is hidden and the texture is set without a
            // download.
            if(textureCache.ContainsKey(url)){
                if(loader != null) {
                    loader.DisableLoader();
                }
                texture.mainTexture = textureCache[url];
                yield break;
            }
            
            Util.Log ("Loading picture from url .. " + url);
            WWW www = new WWW(url);
            while(!www.isDone) {
                yield return null;
            }

            if(!string.IsNullOrEmpty(www.error) || !HasLoadedRightPic(www)) {
                count++;
                if(count > TEXTURE_RETRY_COUNT) {
                    yield break;
                }
                else {
                    // The retry gets the already rewritten URL.
                    StartCoroutine(LoadPicToUITexure(url, texture, count, loader));
                }
            }
            else {
                if(loader != null) {
                    loader.DisableLoader();
                }
                Texture2D loadedTex = www.texture;
                // Only a non-null texture replaces the widget's current one.
                if (loadedTex != null)
                {
                    texture.mainTexture = loadedTex;
                }
                if (textureCache.Count >= TEXTURE_CACHE_LIMIT){
                    textureCache.Clear();
                }
                textureCache[url] = loadedTex;
                
            }
            
        }
    }

    /*
        This is the routine to call to download any type of image 
        It just fetches the bytes from the url and save and caches the image at Application.persistentDataPath 
    */
    public IEnumerator DownloadImage(string url) {
        if(!string.IsNullOrEmpty(url)) {

            WWW www = new WWW(url);

            while(!www.isDone) {
                yield return null;
            }

            if(!string.IsNullOrEmpty(www.error)) {
                // Retries are limited to TEXTURE_RETRY_COUNT per URL.
                www.Dispose();
                int tries;
                // TryGetValue leaves tries at 0 for a URL with no entry, so the first failure
                // records 1.
                downloadRetries.TryGetValue(url, out tries);
                // Three retries after the first attempt; after the last one the count is removed,
                // so a later call starts from zero.
                if (tries < TEXTURE_RETRY_COUNT) {
                    downloadRetries[url] = tries + 1;
                    StartCoroutine(DownloadImage(url));
                }
                else {
                    downloadRetries.Remove(url);
                }
            }
            else {
                downloadRetries.Remove(url);
                // The file is written under the persistent data path with the name from
                // GiftDownloadManager.GetImageName, replacing any file with that name.
                File.WriteAllBytes(Application.persistentDataPath +"/"+ GiftDownloadManager.GetImageName(url), www.bytes);
                www.Dispose();
            }
        }
    }

    private bool HasLoadedRightPic(WWW www)
    {
        // first check size of the texture
        Texture2D tex = www.texture;
        bool isRight = !(tex.width == 8 && tex.height == 8);
        Destroy(tex);
        return isRight;
    }
}
