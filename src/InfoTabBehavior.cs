/*
 * Builds the info popup. On wake it wires the back button, picks one of four hand-rank prefabs
 * from the prefab name in the current game type's variation config, adds it under the scene object
 * named content_widget and hands it that config to fill in. Closing logs a close sample and an
 * analytics screen view, then slides the popup left and destroys it once the slide ends.
 */
using UnityEngine;

public class InfoTabBehavior : MonoBehaviour
{
    public UIButton backButton;

    public GameObject handRankOneStatement;
    public GameObject handRankTwoStatement;
    public GameObject handRankFourStatement;
    public GameObject handRankNoStatement;

    void Awake(){
        UIEventListener.Get (backButton.gameObject).onClick += HandleBackClick;
        UpdateContentWidget ();
    }

    /// <summary>
    /// Updates the content according to variation type. It adds the hand rank prefab named in the variation config
    /// and lets its RankPrefabController load the content.
    /// </summary>
    private void UpdateContentWidget(){
        GameObject varationselect;
        GameObject varationvalue = GameObject.Find("content_widget");
        VariationData data = GameManager.Instance.GetVariationConfig(GameManager.Instance.GType);
        // Any prefab name other than the three matched here, including null, falls through to the
        // no-statement prefab.
        if (data.prefab == "handRankOneStatement")
        {
            varationselect = handRankOneStatement;
        }
        else if (data.prefab == "handRankTwoStatement")
        {
            varationselect = handRankTwoStatement;

        }
        else if (data.prefab == "handRankFourStatement")
        {
            varationselect = handRankFourStatement;
        }
        else
        {
            varationselect = handRankNoStatement;
        }

        GameObject childrankwidget = NGUITools.AddChild(varationvalue, varationselect);
        RankPrefabController rankprefab = childrankwidget.gameObject.GetComponent<RankPrefabController>();
        rankprefab.LoadPrefabContent(data);
        
    }

    public void HandleBackClick(GameObject go){
        ClosePopup();
        StatsManager.Instance.StartLogSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "i_button", "close", string.Empty, string.Empty, 0, 0, 0, 0);
            GoogleAnalytics.Instance.LogScreen(GameManager.Instance.GetLoadedLevelName(), string.Empty);
    }
    public void Destroy()
    {
        Destroy(gameObject);
    }
    public void ClosePopup(){
        // The delegate calls this class's Destroy method by name when the 0.25 second tween to x =
        // -500 finishes; oneShot drops it after that single call.
        EventDelegate ev = new EventDelegate(this, "Destroy");
        ev.oneShot = true;
        TweenPosition.Begin(gameObject,0.25f, new Vector3(-500,0,0)).onFinished.Add(ev);
    }
}
