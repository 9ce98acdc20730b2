/*
 * Runs once when the login scene loads: it logs a screen view to Google Analytics and the stats
 * service, marks the stats message as sent, and shows any stored login error as a toaster.
 */
using UnityEngine;

public class Login : MonoBehaviour 
{
    void Awake()
    {
      GoogleAnalytics.Instance.LogScreen("Login", "");

      // send stats
      StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, "login", "", "view", "", "", 0, 0, 0, 0));
      // Only the "open" event is logged here, and messageSent is set to true straight after.
      StatsManager.Instance.LogMessageStats(StatsManager.referralSource, StatsManager.affiliate, StatsManager.creative, "open", "", StatsManager.sent_date);
      StatsManager.messageSent = true;

      // An empty LoginError means the previous attempt left nothing to report, so no toaster is
      // shown.
      if (GameManager.Instance.LoginError != string.Empty)
      {
          GameManager.Instance.ShowToaster(GameManager.Instance.LoginError, 1.0f, 5.0f, true);
      }
    }
}
