/*
 * Runs the loading scene. It closes any game socket, cycles status messages, then picks the first
 * login route. onLoad either fetches a server flag that chooses the tutorial flow or goes straight
 * to NormalFlow. NormalFlow acts only while the loading scene is still active. It starts a polling
 * coroutine that waits for Facebook initialisation, then connects through LoginManager or falls
 * back to the login scene; device builds and web builds use separate coroutines.
 */
using System.Collections;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
	private const int FB_INIT_TIMEOUT = 15;

	public LoadingStatusController statusController;

	private void Start()
	{
		GameSocketManager.Instance.CloseConnection(true);
		// Six messages, shown one second apart by the status controller's default duration.
		statusController.ShowStatusEvery(new string[6] {
			"Stirring Drinks..",
			"Unpacking Chips..",
			"Dressing The Dealer..",
			"Stacking The Cards..",
			"Bringing In The Bouncers..",
			"Opening All The Rooms.."
		});
		Util.SetPreferenceAsString("device_id", SystemInfo.deviceUniqueIdentifier);
		Util.Log("Time at loading start " + Util.UnixTimeNow());
		onLoad();
		GoogleAnalytics.Instance.LogScreen("Loading");
	}

	private void OnLevelWasLoaded(int level)
	{
		Util.Log("Time  at onLevelWasLoaded " + Util.UnixTimeNow());
	}

	private void onLoad()
	{
		Util.Log("Time  at onload " + Util.UnixTimeNow());
		// The tutorial flag is fetched at most until a valid reply arrives. FTUE defaults to true,
		// and ftueFlowDone is set only in the callback's success path.
		if (Util.GetPreferenceAsBool("FTUE", defaultVal: true) && !Util.GetPreferenceAsBool("ftueFlowDone")) {
			Debug.LogError("Fetching ftue flow");
			StartCoroutine(RuntimeManager.Instance.FetchSingleFlag(LoadFtueTypeCallBack, "ftue_flow"));
		} else {
			NormalFlow();
		}
	}

	private void NormalFlow()
	{
		if (GameManager.Instance.GetLoadedLevelName() == "loading") {
			if (Globals.IsDevice()) {
				StartCoroutine(LoadFirstScene());
			} else {
				StartCoroutine(LoadFirstSceneWeb());
			}
		}
	}

	private void LoadFtueTypeCallBack(string msg, JsonData jData)
	{
		// A failed request, or a reply with no value for the flag, routes as usual.
		if (jData == null || jData["Data"] == null || jData["Data"]["ftue_flow"] == null) {
			NormalFlow();
			return;
		}
		// The value is stored in the runtime flags and marked done before routing. 1 continues the
		// normal flow, 2 and 3 both open the login scene, and any other value starts nothing
		// further from here.
		int ftueFlow = (int)jData["Data"]["ftue_flow"];
		RuntimeManager.Instance.flags["ftue_flow"] = ftueFlow;
		Util.SetPreferenceAsBool("ftueFlowDone", value: true);
		StatsManager.Instance.LogStatsOnFirstLaunch();
		switch (ftueFlow) {
			case 1:
				NormalFlow();
				break;
			case 2:
				SceneManager.LoadScene("login");
				break;
			case 3:
				SceneManager.LoadScene("login");
				break;
		}
	}

	private IEnumerator LoadFirstSceneWeb()
	{
		// Polls every 0.1 s, with no time limit, until the Facebook SDK reports it is initialised.
		while (true) {
			if (FB.IsInitialized) {
				LoginManager.Instance.ConnectAsFB();
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	private IEnumerator LoadFirstScene()
	{
		// Skips one frame before the first check.
		yield return null;
		while (true) {
			if (FBWrapper.FBInited) {
				bool doNothing = false;
				// With the wrapper ready, an existing Facebook session reconnects and a user who
				// never signed in goes anonymous. A previously signed-in user whose session is
				// gone is sent to the login scene.
				if (LoginManager.Instance.IsConnectedToFB()) {
					LoginManager.Instance.ConnectAsFB();
					doNothing = true;
					Util.SetPreferenceAsBool("fbSignedIn", value: true);
				} else if (!Util.GetPreferenceAsBool("fbSignedIn")) {
					LoginManager.Instance.ConnectAsAnon();
					doNothing = true;
				}
				if (!doNothing) {
					SceneManager.LoadScene("login");
				}
				break;
			}
			// Before the wrapper is ready, users who never signed in with Facebook go anonymous
			// right away instead of waiting.
			if (!Util.GetPreferenceAsBool("fbSignedIn")) {
				LoginManager.Instance.ConnectAsAnon();
				break;
			}
			// After 15 seconds of real time since app start, if the loading scene is still active,
			// the login scene is forced and the event logged.
			if ((double)Time.realtimeSinceStartup > 15.0 && GameManager.Instance.GetLoadedLevelName() == "loading") {
				StatsManager.Instance.LogCountStats("flow", "login", "force_view", string.Empty, string.Empty, string.Empty, 0.0, 0.0);
				Application.LoadLevel("login");
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		// Runs right after whichever branch broke out of the loop.
		StatsManager.Instance.LogStatsOnFirstLaunch();
	}

	private void OnDestroy()
	{
		Util.Log("loading destroy called");
	}
}
