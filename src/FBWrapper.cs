/*
 * Wraps the Facebook SDK behind a single scene object that callers find through Instance. Awake
 * keeps the object across scene loads and starts SDK initialisation, and resuming the app
 * reactivates it. Callers log app events and make Graph API requests through it. The profile and
 * picture responses are parsed with MiniJSON into plain strings.
 */
using UnityEngine;
using System.Collections.Generic;


using Facebook.Unity;
using Facebook.MiniJSON;

public class FBWrapper : MonoBehaviour
{

	private static FBWrapper instance = null;
	public static FBWrapper Instance
	{
		get
		{
			// Finds the object the first time it is asked for and caches it. If none exists it
			// logs a warning and returns null, and it searches again on the next call.
			if ( instance == null )
			{
				FBWrapper inst = (FBWrapper)FindObjectOfType(typeof(FBWrapper));
				if ( inst != null )
				{
					instance = inst;
				}
				else
				{
					Debug.LogWarning("FBWrapper is not attached to a gameobject");
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Set to true in SetInit before FB.Init finishes, so it only shows that initialisation was
	/// started.
	/// </summary>
	public static bool FBInited;

	void Awake()
	{
		DontDestroyOnLoad( this );
		FBInited = false;
		SetInit();
	}

	public void LogEvent(string eventName, float valueToSum = 0.0f, Dictionary<string, object> fbparams = null)
	{		
	
		if(FBInited)
	{
		
		// Purchases go to LogPurchase with a fixed "INR" currency, and valueToSum becomes the
		// amount; every other event name goes to LogAppEvent.
		if(eventName == "fb_mobile_purchase")
		{
			FB.LogPurchase(valueToSum,"INR",fbparams);
			
		}
		else
		{
			FB.LogAppEvent(eventName, valueToSum, fbparams);
			
		}

	}
			
	}
	
	void OnApplicationPause(bool isPaused)
	{
		if(!isPaused)
		{
			Util.Log("---------------------------------------------------------------Application Unpaused.Facebook Reinitialize");
			// Reactivates only when the SDK has already finished initialising; otherwise
			// InitCallback does this.
			if (FB.IsInitialized)
			{
				FB.ActivateApp();
			}
		}
	}

	private void SetInit()
	{
		FBInited = true;
		FB.LimitAppEventUsage = false;
		Util.Log("SetInit");
		
		enabled = true;
		// Calls Init only once per process, and a later SetInit just reactivates.
		if (!FB.IsInitialized) 
		{
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity,null);
		}
		else
		{
			FB.ActivateApp();
		}
		
		
		
	}
	
	private void InitCallback() { 
		
		if (FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}
	
	/// <summary>
	/// Both branches keep timeScale at 1, so the game is not paused while the SDK overlay is shown.
	/// </summary>
	private void OnHideUnity (bool isGameShown) { 
		
		if (!isGameShown) { 
			Util.Log("OnHideUnity - game not shown, TimeScale still 1");	
			Time.timeScale = 1;
		} else { 
			Util.Log("OnHideUnity - back to game, TimeScale still 1");
			Time.timeScale = 1;
			
		} 
	}
	
	public void GetProfileData(FacebookDelegate<IGraphResult> APICallback)
	{
		// Needs a logged-in user, because CurrentAccessToken is read before the request is made.
		Util.Log ("Logged in. ID: " + AccessToken.CurrentAccessToken.UserId);
		FB.API("/me?fields=id,first_name,last_name,email,gender,locale,picture.type(normal)", HttpMethod.GET, APICallback);
	}

	public void GetAllFriends(FacebookDelegate<IGraphResult> AllFriendsCallback)
	{
		FB.API("me/friends?fields=id,name", HttpMethod.GET, AllFriendsCallback);
	}

	public void GetInvitableFriends(FacebookDelegate<IGraphResult> InvitableFriendsCallback)
	{
		// Asks for at most 100 friends per page.
		string queryString = "fields=id,first_name,last_name,picture.type(large)&limit=100";
		FB.API("/me/invitable_friends?" + queryString, HttpMethod.GET, InvitableFriendsCallback);
	}

	public void GetPictureURL(string url, System.Action<string> PictureURLCallback)
	{
		FB.API(url, HttpMethod.GET, delegate(IGraphResult result)
		   {
				// On error the callback is never called, so the caller gets no answer.
				if (result.Error != null) 
				{
					Util.LogError(result.Error);
					return;
				}
				
				PictureURLCallback(DeserializePictureURLString(result.ToString()));
		   
		});
	}

	/// <summary>
	/// Example: "123" with width 50 gives "/123/picture?g&amp;width=50&amp;redirect=false".
	/// Parameters that are null are left out, and redirect=false is always added.
	/// </summary>
	public string BuildPictureFetchURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		string url = string.Format ("/{0}/picture", facebookID);
		string queryParams = (width != null) ? "&width=" + width.ToString() : string.Empty;
		
		queryParams += (height != null) ? "&height=" + height.ToString() : string.Empty;
		queryParams += (type != null) ? "&type=" + type : string.Empty;
		queryParams += "&redirect=false";
		
		if (queryParams != string.Empty)
		{
			url = url + "?g" + queryParams;
		}
		
		return url;
	}

	public Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		// Copies only the keys that are present, except email, which is always set and defaults to
		// empty. Each value is cast to string, so a non-string value throws.
		var dict = Json.Deserialize(response) as Dictionary<string, object>;
		object nameH;
		object firstNameH;
		object lastNameH;
		object idH;
		object emailH;
		object localeH;
		object genderH;
		object picH;
		
		var profile = new Dictionary<string, string>();
		
		if (dict.TryGetValue("first_name", out firstNameH))
			profile["first_name"] = (string)firstNameH;	
		
		if (dict.TryGetValue("last_name", out lastNameH))
			profile["last_name"] = (string)lastNameH;	
		
		if (dict.TryGetValue("id", out idH))
			profile["id"] = (string)idH;
		
		profile["email"] = string.Empty;
			
		if (dict.TryGetValue("email", out emailH))
			profile["email"] = (string)emailH;

		if (dict.TryGetValue("locale", out localeH))
			profile["locale"] = (string)localeH;
		
		if (dict.TryGetValue("gender", out genderH))
			profile["gender"] = (string)genderH;
		
		if (dict.TryGetValue("picture", out picH))
			profile["picture"] = DeserializePictureURLObject(picH);
		
		return profile;
	}
	
	private string DeserializePictureURLString(string response) 
	{
		return DeserializePictureURLObject(Json.Deserialize(response));
	}
	
	/// <summary>
	/// Expects a shape like {"data":{"url":...}} and returns null when url is missing. A different
	/// shape makes the casts throw.
	/// </summary>
	private string DeserializePictureURLObject(object pictureObj)
	{
		var picture = (Dictionary<string, object>) (((Dictionary<string, object>) pictureObj)["data"]);
		object urlH = null;
		
		if (picture.TryGetValue("url", out urlH)) {
			return (string) urlH;
		}
		
		return null;
	}
	
	public void ShowInviteNonAppUsers(FacebookDelegate<IGraphResult> inviteCallback)
	{
	}

}
