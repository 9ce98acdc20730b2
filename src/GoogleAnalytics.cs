/*
 * Wraps a GoogleAnalyticsV3 component as a persistent singleton that turns the game's short screen
 * and category codes into readable names before logging. Any name starting with "game_" is folded
 * into "variation", and "game", "variation" and "lobby" are mapped to display names. Metric
 * logging is gated by the runtime flag ga_metric_enable.
 */
using UnityEngine;
using LitJson;

public class GoogleAnalytics : MonoBehaviour {

	public string propertyID;

	//Singleton instance
	public static GoogleAnalytics Instance;
	
	public string bundleID;
	public string appName;
	
	private string appVersion;
	private string screenRes;
	private string clientID;
    
    public bool combinedMetrics;
    public const string GA_METRIC_ENBALE = "ga_metric_enable";

	public GoogleAnalyticsV3 googleAnalytics;

	private void Awake()
	{
        // A second copy destroys itself so only the first instance stays across scenes.
        if (Instance)
            DestroyImmediate(gameObject);
        else
        {
            DontDestroyOnLoad(gameObject);    
            Instance = this;
        }
		
		// The device id serves as the client id in the event URL.
		clientID = PlatformGlobals.DeviceId;

        googleAnalytics.bundleVersion = "1.26";
	}
	
	private void Start()
	{
		// Recorded as width x height, e.g. "1280x720".
		screenRes = Screen.width + "x" + Screen.height;
	}

	public void LogScreen(string title, string screen = "")
	{
		string screenName;
		string str = string.Empty;

		if(title.StartsWith("game_"))
		   	title = "variation";
		if(screen.StartsWith("game_"))
		   	screen = "variation";

		// Title and screen map separately and are joined: LogScreen("game", "lobby") logs "Core
		// Game PlayLobby", while LogScreen("game_poker") logs "Variation".
		switch(title)
		{
		case "game":
			title = "Core Game Play";
			break;
        case "variation":
            title = "Variation";
            break;
		case "lobby":
			title = "Lobby";
			break;
		}
		switch(screen)
		{
		case "game":
			str = "CGP";
			break;
        case "variation":
            str = "Variation";
            break;
		case "lobby":
			str = "Lobby";
			break;
		}
			
		screenName = title+str;
        googleAnalytics.LogScreen(screenName);
	}

	//Log an Event (categoty action label)
	public void LogEvent(string action, string category, string label = "", int value = 0)
	{        
		// Arguments arrive as action then category but are passed on as category then action.
		googleAnalytics.LogEvent(category, action, label, value);
	}

	//Log an Event from game's
	public void DoLogEvent(string category, string action, string label = "", int value = 0)
	{
		// Unknown categories pass through unchanged, and a "game" label becomes "CGP".
		string cat = string.Empty;

		if(category.StartsWith("game_"))
		   	category = "variation";
		if(label.StartsWith("game_"))
		   	label = "variation";
		
		switch(category)
		{
		case "game":
			cat = "Core Game Play";
			break;
       	case "variation":
			cat = "Variation";
            break;
        case "lobby":
			cat = "Lobby";
            break;
		default:
			cat = category;
			break;
		}

		switch(label)
		{
		case "game":
			label = "CGP";
			break;
       	case "variation":
        	label = "Variation";
            break;
		}
		LogEvent(action, cat, label, value);

	}
	
	//Get Event Log URL
	public string GetEventURL()
	{
		string eventURL = "http://www.google-analytics.com/collect?v=1&ul=en-us&t=event&sr="
			+ screenRes + "&an=" + WWW.EscapeURL(appName) + "&tid=" + propertyID
				+ "&aid=" + bundleID + "&cid=" + WWW.EscapeURL(clientID) + "&av=" + appVersion;
		return eventURL;
	}
    
    public bool IsMetricEnabled()
    {
        JsonData jdata = RuntimeManager.Instance.GetFlag(GA_METRIC_ENBALE);
        // A missing flag counts as disabled.
        if(jdata != null && (bool)jdata) return true;
        return false;
    }
    
    public void LogMetric(string cm, int value)
    {
        //on startup init is not done;
        if(!IsMetricEnabled()) return;
    }
    
    public void LogDimension(string cd, string value)
    {
        //on startup init is not done;
        if(!IsMetricEnabled()) return;
    }
    
    private void LogIndividualMetric(string cm)
    {
        //on startup init is not done;
        if(!IsMetricEnabled()) return;
        
        // Splits pairs like "cm1=5&cm2=x&cd3=7": only cm1 is logged, since cm2 is not a number and
        // cd3 lacks the "cm" prefix.
        string[] str = cm.Split('&');
        foreach(string s in str)
        {
            if(!s.StartsWith("cm"))
                continue;
            string[] metricStr = s.Split('=');
            int value = 0;
            if(metricStr.Length == 2 && int.TryParse(metricStr[1],out value))
            {
                LogMetric(metricStr[0], value);
            }
        }
    }
    
    //Combined custom metric log function, takes string in format "cm1=num1&cm2=num2&cm3=num3";
    public void Log(string cm)
    {
        LogIndividualMetric(cm);
    }
}
