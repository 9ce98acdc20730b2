/*
 * Dealer chat bubble and kiss sound callbacks. ShowDealerText stores the text and picks a bubble
 * prefab, and ShowChatBubble must come after it to add that prefab under "UI Root".
 * DisableChatBubble destroys only the most recent bubble.
 */
using System;
using UnityEngine;

public class DealerAnimationEventHandler : MonoBehaviour {

  public GameObject chatBoxDealer;

  public GameObject chatBoxDealerLCB;

  private GameObject go;

  private string text;

  private GameObject prefab;

  public void ShowDealerText(string message)
    {
        this.text = message;
        this.prefab = this.chatBoxDealer;

        // Messages longer than 30 characters use the LCB prefab; a message of exactly 30 uses the
        // normal one.
        if (message.Length > 30)
        {
            this.prefab = this.chatBoxDealerLCB;
        }
    }

    public void ShowChatBubble()
    {
        GameObject parent = GameObject.Find("UI Root");
        this.go = NGUITools.AddChild(parent, this.prefab);
        // Gives the new child the prefab's own local position.
        this.go.transform.localPosition = this.prefab.transform.localPosition;
       this.go.GetComponentInChildren<UILabel>().text = this.text;
        this.go.SetActive(true);
    }

    public void DoKissSound()
    {
        SoundManager.Instance.PlaySound("sfx/TipKiss");
    }

    public void DisableChatBubble()
    {
        if (this.go != null)
        {
            UnityEngine.Object.Destroy(this.go);
        }
    }
}
