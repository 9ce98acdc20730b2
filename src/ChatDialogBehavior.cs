/*
 * Drives a chat popup. When it is enabled, it lays out each entry of the game's chat history queue
 * as a row under "history_elements", then scrolls the "chat_history" panel. Its send and close
 * buttons share one click handler. Sending passes the trimmed text to the game as "OnChatMessage"
 * and logs a stats sample. Every close path restores the main menu panel's alpha to 1 and destroys
 * this popup.
 */
using System;
using UnityEngine;



public class ChatDialogBehavior : MonoBehaviour {

    public UILabel inputBox;

    public UIButton sendMsg;

    public UIButton close;

    public UIWidget chatUI;

    public GameObject historyElementMe;

    public GameObject historyElementOthers;

    /// <summary>
    /// Vertical position of the next history row: it starts at 85 and drops by 42 per row, so the
    /// third row sits at 1.
    /// </summary>
    private float yPos = 85f;

    private float xPos = -43f;

    private void ResizeCollider()
    {
        GameObject gameObject = GameObject.Find("history_elements");
        // Each call grows the collider's height by 70, and OnEnable calls it once per row, so five
        // rows add 350.
        Vector3 size = gameObject.GetComponent<BoxCollider>().size;
        size.y += 70f;
        gameObject.GetComponent<BoxCollider>().size = size;
    }

    private void Awake()
    {
        // Both buttons use one handler, which tells them apart by GameObject name.
        UIEventListener.Get(sendMsg.gameObject).onClick += this.HandleChatClick;
        UIEventListener.Get(close.gameObject).onClick += this.HandleChatClick;
    }

    private void OnEnable()
    {
        int num = 0;

        foreach (ChatHistoryData current in GameManager.Instance.GetGame().chatHistoryDataQueue)
        {
            GameObject gameObject = GameObject.Find("history_elements");
            GameObject gameObject2;
            // Rows whose uid matches the current user use the "me" prefab at x -63; all other rows
            // use x -43.
            if (GameManager.Instance.GetUser().uid == current.uid)
            {
                gameObject2 = NGUITools.AddChild(gameObject, this.historyElementMe);
                this.xPos = -63f;
            }
            else
            {
                gameObject2 = NGUITools.AddChild(gameObject, this.historyElementOthers);
                this.xPos = -43f;
            }
            gameObject2.transform.localPosition = new Vector3(this.xPos, this.yPos);
            this.yPos -= 42f;
            gameObject2.gameObject.GetComponent<ChatHistoryBehavior>().UpdateHistoryElement(current.name, current.msg);
            num++;
            this.ResizeCollider();
        }

        // Springs the panel to a y of the content height minus 208, so 500 units of content scroll
        // to 292.
        SpringPanel.Begin(GameObject.Find("chat_history"), new Vector3(0f, NGUIMath.CalculateRelativeWidgetBounds(GameObject.Find("chat_history").transform).size.y - 208f, 0f), 20f);
    }

    private void HandleChatClick(GameObject go)
    {
        switch (go.name)
        {
            case "chat_send":
                this.SendMessage();
                break;
            case "close":
                this.ClosePopup();
                break;
        }
    }

    public void SendMessage()
    {
        string text = this.inputBox.text;
        // Trailing '|' characters are stripped before the empty check, so input of only pipes
        // closes the popup without sending.
        text = text.TrimEnd(new char[] { '|' });
        if (string.IsNullOrEmpty(text))
        {
            this.ClosePopup();
            return;
        }

        GameManager.Instance.GetGame().SendMessage("OnChatMessage", text);
        this.chatUI.gameObject.SetActive(false);
        GameManager.Instance.GetGame().mainMenu.SetActive(true);
        string str = GameManager.Instance.GetUser().uid + ": ";
        base.StartCoroutine(StatsManager.Instance.LogCountSample("flow", StatsManager.sampleRate, GameManager.Instance.GetLoadedLevelName(), "chat", "custom", text, string.Empty, 0.0, 0.0, 0.0, 0.0));
        this.ClosePopup();
    }

    public void ClosePopup()
    {
        // Restores full opacity on the main menu panel before the popup goes away.
        GameManager.Instance.GetGame().mainMenu.GetComponent<UIPanel>().alpha = 1f;
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
