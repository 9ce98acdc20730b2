/*
 * Timed accept/decline prompt. Both buttons route to HandleClick, which sends the matching message
 * to the current game and destroys the prompt. If no choice is made, Update rejects automatically
 * once the countdown runs out.
 */
using UnityEngine;


public class SideshowController : MonoBehaviour {
    
    private const float DEFAULT_TIMEOUT = 8;
    public UIButton acceptBtn;
    public UIButton declineBtn;
    public UILabel content;
    public UILabel timeRemaining;
    public UITexture pic;

    private float startTime;

    // Use this for initialization
    void Start () {
        startTime = Time.realtimeSinceStartup;
    }
	
    void Awake() {

        UIEventListener.Get(acceptBtn.gameObject).onClick += HandleClick;
        UIEventListener.Get(declineBtn.gameObject).onClick += HandleClick;
    }

    public void HandleClick(GameObject go){
        // Dispatch is by GameObject name, so the buttons must be named "accept_btn" and
        // "decline_btn"; any other name does nothing.
        switch(go.name){
            case "accept_btn":
                accept();
                break;

            case "decline_btn":
                reject();
                break;

            default:
                break;
        }
    }

    void accept() {
        GameManager.Instance.GetGame().SendMessage("OnSideShowAcceptClicked");
        Util.Log("Sending accept message..");
        Destroy(this.gameObject);
    }

    void reject() {
        GameManager.Instance.GetGame().SendMessage("OnSideShowRejectClicked");
        Util.Log("Sending decline message..");
        Destroy(this.gameObject);
    }

  	
    // Update is called once per frame
    void Update () {
        // Truncated to whole seconds. At 2.5 s after Start this is (int)5.5 = 5, and at about 7.01
        // s it is (int)0.99 = 0, which triggers reject.
        int timeToFinish = (int)(startTime + DEFAULT_TIMEOUT - Time.realtimeSinceStartup);
        if(timeToFinish < 1) {
            reject();
        }
        timeRemaining.text = timeToFinish + "s";
	}
}
