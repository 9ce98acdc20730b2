using Facebook.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Persistent singleton handling guest and Facebook sign-in, account creation and guest-to-Facebook
/// migration against the REST server.
/// </summary>
public class LoginManager : MonoBehaviour
{
    public enum NetworkType { NETWORK_FACEBOOK, NETWORK_ANON }
    #region Members

    private static LoginManager instance = null;
    private LoginType loginNetwork;
    private FBWrapper social;
    private string token;
    public static bool IsFacebookLoginInitiated = false;

    /// <summary>
    /// Gets or sets the LoginType, FB or ANON
    /// </summary>
    /// <value>the LoginType, FB or ANON</value>
    public LoginType LoginNetwork
    {
        get { return loginNetwork; }
        set { loginNetwork = value; }
    }

    #endregion

    void Awake()
    {
        // Keeps the manager alive across scene loads so login callbacks still have a target after
        // Application.LoadLevel.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Gets the instance of LoginMananger to make LoginMAnanger a Singleton
    /// </summary>
    /// <value>returns the LoginManaher Singleton</value>
    public static LoginManager Instance
    {
        get
        {
            if (instance == null)
            {
                LoginManager go = (LoginManager)GameObject.FindObjectOfType(typeof(LoginManager));
                if (go != null)
                {
                    instance = go;
                }
                else
                {
                    Util.LogWarning("LoginManager is not attached to a gameobject");
                }
            }
            return instance;

        }
    }

    /// <summary>
    /// Method to connect to FB using FBWrapper as a login network
    /// </summary>
    public void ConnectToFb(FacebookDelegate<ILoginResult> callBack = null)
    {
        // Set before the SDK call and cleared in LoginFBCallback; a custom callBack replaces
        // LoginFBCallback, so the flag then stays true unless that callback clears it.
        IsFacebookLoginInitiated = true;
        List<string> permissions = new List<string> { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(permissions, callBack ?? LoginFBCallback);
    }

    /// <summary>
    /// Method to Connect as ANON, anonymous user/guest user
    /// </summary>
    public void ConnectAsAnon()
    {
        loginNetwork = LoginType.ANON;
        StartCoroutine(ConnectToServer(ConnectCallback));
    }

    /// <summary>
    /// Method to Connect using FB
    /// </summary>
    public void ConnectAsFB()
    {
        loginNetwork = LoginType.FB;
        StartCoroutine(ConnectToServer(ConnectCallback));
    }

    /// <summary>
    /// Method to check if already connected to FB when the game is run again
    /// </summary>
    /// <returns>true if connection is success, else false</returns>
    public bool IsConnectedToFB()
    {
        Util.Log("In is logged in - " + FB.IsLoggedIn);
        return FB.IsLoggedIn;

    }

    #region Private Methods
    /// <summary>
    /// Method to update network and the token that is returned by the network once login is complete
    /// </summary>
    private void UpdateNetworkAndTokenForFB()
    {
        // Only refreshes state when the SDK reports a session; otherwise loginNetwork and token
        // keep their previous values.
        if (IsConnectedToFB())
        {
            loginNetwork = LoginType.FB;
            token = AccessToken.CurrentAccessToken.TokenString;
        }
    }

    /// <summary>
    /// Callback method to set the UI to indicate the user has logged in
    /// </summary>
    /// <param name="msg">the success or error message that is returned post connect</param>
    /// <param name="jData">the json data that has Msg for the connection status and Data for the relevant data pertaining to the connection status</param>
    private void ConnectCallback(string msg, JsonData jData)
    {
        if (msg == "success")
        {
            Util.Log("connect success - " + jData["Msg"] + " --- msg is " + msg);
            // The server's Msg field is an integer cast straight to the Message enum; values
            // without a case fall through with no action.
            Message connectMsg = (Message)(int)jData["Msg"];
            switch (connectMsg)
            {
                case Message.MESSAGE_ERROR:
                    Util.Log("Error in Connect");
                    break;
                case Message.MESSAGE_USER_FOUND:
                    Util.Log("User found");
                    // Missing or non-boolean uc, hi or hs fields are only logged, and the game is
                    // still initialised with the same data.
                    try
                    {
                        bool isNewUser = (bool)jData["Data"]["uc"];
                        GameManager.Instance.HasInsurance = (bool)jData["Data"]["hi"];
                        GameManager.Instance.HasStarter = (bool)jData["Data"]["hs"];
                        if (isNewUser)
                        {
                            NewUserCreated(jData);
                        }
                    }
                    catch (Exception e)
                    {
                        Util.Log("Exception occured while deserializing user found info " + e.Message);
                    }

                    if (loginNetwork == LoginType.FB)
                    {
                        Util.SetPreferenceAsBool("fbSignedIn", true);
                    }
                    GameManager.Instance.InitGame(jData);

                    NotificationManager.Instance.Notify(GameEvent.INIT, null);

                    break;
                case Message.MESSAGE_NO_USER:
                    Util.Log("User not found");
                    if (loginNetwork == LoginType.FB)
                    {
                        // A Facebook user unknown to the server is created from the Graph profile;
                        // the reply goes back through ConnectCallback, so a found user then enters
                        // the game.
                        FBWrapper.Instance.GetProfileData(FBProfileAPICallback);
                    }
                    break;
            }

            // Cleared for every successful transport reply, including MESSAGE_ERROR.
            GameManager.Instance.LoginError = string.Empty;
        }
        else
        {
            Util.Log("connect failed - " + msg);
            if (loginNetwork == LoginType.FB)
            {
                StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, "login", "fb", "fail", string.Empty, string.Empty, 0, 0, 0, 0));
            }
            else
            {
                StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, "login", "anon", "fail", string.Empty, string.Empty, 0, 0, 0, 0));
            }
			// Any non-success reply is shown as a connectivity error, whatever the actual cause.
			GameManager.Instance.LoginError = "No Internet Connectivity!";
            Application.LoadLevel("login");
        }
    }

    /// <summary>
    /// Callback method invoked to get profile data from FB
    /// </summary>
    /// <param name="result">the Facebook SDK's IResult interface instance that contains the result of the facebook request</param>
    private void FBProfileAPICallback(IResult result)
    {
        Util.Log("FBProfileAPICallback");
        // On error no account is created and the user stays on the current screen.
        if (result.Error != null)
        {
            Util.LogError(result.Error);
            return;
        }

        Dictionary<string, string> profile = FBWrapper.Instance.DeserializeJSONProfile(result.RawResult);

        StartCoroutine(CreateUserFB(profile, ConnectCallback));
    }

    /// <summary>
    /// Callback method to detemine if the login was success or not
    /// </summary>
    /// <param name="result">the Facebook SDK's ILoginResult interface instance that contains the result of the facebook login</param>
    private void LoginFBCallback(ILoginResult result)
    {
        Util.Log("LoginCallback " + result.Error + " " + result.ToString() + " " + result.ToString());
        IsFacebookLoginInitiated = false;
        // Success is judged by the SDK session state rather than by result.Error, so a cancelled
        // dialog with a prior valid session still counts as logged in.
        if (IsConnectedToFB())
        {
            Util.Log("Login success");
            // Token must be taken before ConnectAsFB so the connect request carries it.
            UpdateNetworkAndTokenForFB();
            ConnectAsFB();
            Util.SetPreferenceAsBool("fbSignedIn", true);
            StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, "login", "fb", "success", string.Empty, string.Empty, 0, 0, 0, 0));
            GameManager.Instance.LoginError = string.Empty;
        }
        else
        {
            string errorMsg = "Login not successfull";
            Util.Log(errorMsg);
            StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, "login", "fb", "fail", string.Empty, string.Empty, 0, 0, 0, 0));
            GameManager.Instance.LoginError = errorMsg;
            Application.LoadLevel("login");
        }
    }

    /// <summary>
    /// Method to connect to Server for either ANON or FB and based on this update the resepective properties and build the relevant post request
    /// </summary>
    /// <param name="callback">the Callback to invoke with the info returned post the connect method is run</param>
    /// <returns>the IEnumerator for the coroutine method</returns>
    private IEnumerator ConnectToServer(Action<string, JsonData> callback)
    {
        string baseEP = Globals.GetRestEndPoint();
        string method = "connect";

        SortedDictionary<string, string> sortedDic = new SortedDictionary<string, string>();

        if (loginNetwork == LoginType.FB)
        {
            // Assumes a current access token exists; calling with loginNetwork FB and no token
            // throws.
            token = AccessToken.CurrentAccessToken.TokenString;
            sortedDic.Add("snuid", AccessToken.CurrentAccessToken.UserId);
            sortedDic.Add("nid", ((int)LoginType.FB).ToString());
            sortedDic.Add("token", token);
            sortedDic.Add("devicetoken", GameManager.Instance.DeviceToken);
            // Same client version is sent for both login types and must be changed in both
            // branches.
            sortedDic.Add("ver", 37u.ToString());
            Util.Log("Connecting as fb user.."+sortedDic);

        }
        else
        {
            sortedDic.Add("snuid", PlatformGlobals.DeviceId);
            sortedDic.Add("nid", ((int)LoginType.ANON).ToString());
            // Guest accounts are keyed by device id with a fixed token string; create=1 lets the
            // server make the guest on first connect.
            sortedDic.Add("token", "annon");
            sortedDic.Add("devicetoken", GameManager.Instance.DeviceToken);
            sortedDic.Add("ver", 37u.ToString());
            // Facebook connect omits create, so an unknown Facebook user gets MESSAGE_NO_USER and
            // goes through CreateUserFB instead.
            sortedDic.Add("create", "1");
        }
        sortedDic.Add("platform", PlatformGlobals.GetPlatformName());

        WWWForm postData = GameManager.Instance.BuildPostRequest(sortedDic);


        return Util.DoPost(baseEP + method, postData, callback, true);
    }

    /// <summary>
    /// Method to create a user on the server using the Anon login
    /// </summary>
    /// <param name="firstName">First name of user</param>
    /// <param name="lastName">Last name of user</param>
    /// <param name="pic">url</param>
    /// <param name="gender">M/F</param>
    /// <param name="callback">the Callback is invoked with any relevant messages</param>
    /// <returns></returns>
    public IEnumerator CreateUserAnon(string firstName, string lastName, string pic, string gender, Action<string, JsonData> callback)
    {
        string baseEP = Globals.GetRestEndPoint();
        string method = "createuser";

        SortedDictionary<string, string> sortedDic = new SortedDictionary<string, string>();

        sortedDic.Add("snuid", PlatformGlobals.DeviceId);
        sortedDic.Add("nid", ((int)LoginType.ANON).ToString());
        sortedDic.Add("devicetoken", GameManager.Instance.DeviceToken);
        sortedDic.Add("first_name", firstName);
        sortedDic.Add("last_name", lastName);
        sortedDic.Add("locale", string.Empty);
        sortedDic.Add("gender", gender);
        sortedDic.Add("email", string.Empty);
        sortedDic.Add("pic", pic);

        WWWForm postData = GameManager.Instance.BuildPostRequest(sortedDic);

        return Util.DoPost(baseEP + method, postData, callback, true);
    }

    public IEnumerator UpdateUserAnon(string uuid, string firstName, string lastName, string pic, string gender, Action<string, JsonData> callback)
    {
        string baseEP = Globals.GetRestEndPoint();
        string method = "updateuserprofile";

        SortedDictionary<string, string> sortedDic = new SortedDictionary<string, string>();

        sortedDic.Add("uid", uuid);
        sortedDic.Add("name", firstName);
        sortedDic.Add("gender", gender);
        sortedDic.Add("pic", pic);


        WWWForm postData = GameManager.Instance.BuildPostRequest(sortedDic);

        return Util.DoPost(baseEP + method, postData, callback, true);
    }

    /// <summary>
    /// Method to check for the migration and store the migration related details obtained from FB on the server temporarily
    /// </summary>
    /// <param name="callback">the Callback is invoked with any relevant messages</param>
    /// <param name="fbUid">fb uid of the user</param>
    /// <param name="profile">the keyvalue pairs derived from facebook of the user's login credentials</param>
    /// <returns></returns>
    public IEnumerator CheckMigrate(Action<string, JsonData> callback, string fbUid, Dictionary<string, string> profile)
    {
        string baseEP = Globals.GetRestEndPoint();
        string method = "checkMigrate";

        SortedDictionary<string, string> sortedDic = new SortedDictionary<string, string>();
        // Identifies the guest account by device id while passing the Facebook identity it would
        // move to.
        sortedDic.Add("snuid", PlatformGlobals.DeviceId);
        sortedDic.Add("nid", ((int)LoginType.ANON).ToString());
        sortedDic.Add("devicetoken", GameManager.Instance.DeviceToken);
        sortedDic.Add("fbUid", fbUid);
        sortedDic.Add("fbToken", AccessToken.CurrentAccessToken.TokenString);
        // Indexing the profile throws KeyNotFoundException if any of these fields was not returned
        // by Facebook.
        sortedDic.Add("firstName", profile["first_name"]);
        sortedDic.Add("lastName", profile["last_name"]);
        sortedDic.Add("locale", profile["locale"]);
        sortedDic.Add("gender", profile["gender"]);
        sortedDic.Add("email", profile["email"]);
        sortedDic.Add("pic", profile["picture"]);

        WWWForm postData = GameManager.Instance.BuildPostRequest(sortedDic);

        return Util.DoPost(baseEP + method, postData, callback, true);
    }

    /// <summary>
    /// Method to migrate to the fb identity using either "pool" or "keep" as the migrateTo parameter
    /// </summary>
    /// <param name="callback">the Callback is invoked with any relevant messages</param>
    /// <param name="fbUid">fb uid of the user</param>
    /// <param name="migrateTo">migrate to the fb identity using either "pool" or "keep" as the migrateTo parameter</param>
    /// <returns></returns>
    public IEnumerator DoMigrate(Action<string, JsonData> callback, string fbUid, string migrateTo)
    {
        string baseEP = Globals.GetRestEndPoint();
        string method = "doMigrate";

        SortedDictionary<string, string> sortedDic = new SortedDictionary<string, string>();
        sortedDic.Add("snuid", PlatformGlobals.DeviceId);
        sortedDic.Add("devicetoken", GameManager.Instance.DeviceToken);
        sortedDic.Add("fbUid", fbUid);
        sortedDic.Add("fbToken", AccessToken.CurrentAccessToken.TokenString);
        // The summary names pool or keep as the expected values; the string is passed on
        // unchecked.
        sortedDic.Add("migrateTo", migrateTo);

        WWWForm postData = GameManager.Instance.BuildPostRequest(sortedDic);

        return Util.DoPost(baseEP + method, postData, callback, true);
    }

    /// <summary>
    /// Method to create profile for the FB user
    /// </summary>
    /// <param name="profile">keyvalue pair of the profile data derived from FB containing first_name, last_name, locale, gender, email, picture</param>
    /// <param name="callback">the Callback is invoked with any relevant messages</param>
    /// <returns></returns>
    private IEnumerator CreateUserFB(Dictionary<string, string> profile, Action<string, JsonData> callback)
    {
        string baseEP = Globals.GetRestEndPoint();
        // Creation reuses the connect endpoint with create=1 rather than a separate create call.
        string method = "connect";

        SortedDictionary<string, string> sortedDic = new SortedDictionary<string, string>();

        // Same missing-key rule as CheckMigrate applies to every profile field read here.
        sortedDic.Add("snuid", profile["id"]);
        sortedDic.Add("nid", ((int)LoginType.FB).ToString());
        sortedDic.Add("first_name", profile["first_name"]);
        sortedDic.Add("last_name", profile["last_name"]);
        sortedDic.Add("locale", profile["locale"]);
        sortedDic.Add("gender", profile["gender"]);
        sortedDic.Add("email", profile["email"]);
        sortedDic.Add("pic", profile["picture"]);
        sortedDic.Add("token", AccessToken.CurrentAccessToken.TokenString);
        sortedDic.Add("devicetoken", GameManager.Instance.DeviceToken);
        sortedDic.Add("create", "1");
        sortedDic.Add("platform", PlatformGlobals.GetPlatformName());

        WWWForm postData = GameManager.Instance.BuildPostRequest(sortedDic);


        return Util.DoPost(baseEP + method, postData, callback, true);
    }

    /// <summary>
    /// Method to perform operation that needs to happen when a new user has been created
    /// </summary>
    /// <param name="jData">the Json Data that is provided back from the network</param>
    private void NewUserCreated(JsonData jData)
    {
        JsonData flag = RuntimeManager.Instance.GetFlag("lobby_hb");
        // First-time-login flag is set when lobby_hb is absent or explicitly false; a non-boolean
        // value skips it.
        if (flag == null || flag.IsBoolean && !(bool)flag)
        {
            Util.SetPreferenceAsBool(Globals.FIRST_TIME_LOGIN, true);
        }

        Util.SetPreferenceAsBool("FTUE", true);
        Util.Log("FTUE First is " + Util.GetPreferenceAsBool("FTUE", true));
        Util.SetPreferenceAsBool(Globals.FIRST_TIME_LOGIN_LEADERBOARD, true);

        // Success is recorded here for new users only; returning Facebook users are counted in
        // LoginFBCallback instead.
        if (FB.IsLoggedIn)
        {
            StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, "login", "fb", "success", string.Empty, string.Empty, 0, 0, 0, 0));
        }
        else
        {
            StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, "login", "anon", "success", string.Empty, string.Empty, 0, 0, 0, 0));
        }

        GameManager.Instance.LoginError = string.Empty;
    }

    #endregion

}
