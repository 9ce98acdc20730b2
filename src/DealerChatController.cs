/*
 * Turns a dealer chat payload into reply text. Each public method first unpacks the payload, a
 * Dictionary<string, object> with keys msg, userMsg and queueMsg, into fields, so every result
 * depends on the payload passed in that call. User messages are matched to a quick chat ID and
 * answered through the qcResponses table and QuickChat.QuickChatDealerInfo; other messages are
 * returned unchanged.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

// This class handles dealer responses for chat
public class DealerChatController : MonoBehaviour
{
    private GameObject dealerChatAnimation;
    private string msg;
    private bool userMsg;
    private bool queueMsg;
    /// <summary>
    /// Maps each quick chat ID to the ID of the dealer's reply text; filled by InitQCResponses.
    /// </summary>
    private Dictionary<QuickChatID, QuickChatID> qcResponses = new Dictionary<QuickChatID, QuickChatID>();

    private void Awake()
    {
        this.InitQCResponses();
    }

    private void GetDataFromObject(object data)
    {
        Dictionary<string, System.Object> dictionary = (Dictionary<string, System.Object>)data;
        this.msg = (string)dictionary["msg"];
        this.userMsg = (bool)dictionary["userMsg"];
        // All three keys must be present, since the indexer throws on a missing key; a null
        // queueMsg leaves the previous value in place.
        if (dictionary["queueMsg"] != null)
        {
            this.queueMsg = (bool)dictionary["queueMsg"];
        }
    }

    public bool CheckForQueueStatus(object data)
    {
        this.GetDataFromObject(data);
        return this.queueMsg;
    }

    /// <summary>
    /// Non-user messages always pass; a user message passes only if it matches a known quick chat.
    /// </summary>
    public bool CheckForChatResponse(object data)
    {
        this.GetDataFromObject(data);
        if (this.userMsg)
        {
            QuickChatID id = QuickChat.GetIdForMsg(this.msg);
            if (id == QuickChatID.QC_ID_NONE)
            {
                return false;
            }
        }

        return true;
    }

    public string DoAnimation(System.Object data)
    {
        this.GetDataFromObject(data);
        if (!this.userMsg)
        {
            return this.msg;
        }

        string msg = this.Respond(this.msg);
        return msg;
    }

    private void StartAnimation(string msg)
    {
        Util.SetActive(this.dealerChatAnimation, true);
        this.GetComponentInChildren<DealerAnimationEventHandler>().ShowDealerText(msg);
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, and Awake already calls this, so a second call on
    /// the same instance fails.
    /// </summary>
    public void InitQCResponses()
    {
        this.qcResponses.Add(QuickChatID.QC_ID_1, QuickChatID.QC_ID_REPLY_1);
        this.qcResponses.Add(QuickChatID.QC_ID_2, QuickChatID.QC_ID_REPLY_2);
        this.qcResponses.Add(QuickChatID.QC_ID_3, QuickChatID.QC_ID_REPLY_3);
        this.qcResponses.Add(QuickChatID.QC_ID_4, QuickChatID.QC_ID_REPLY_4);
        this.qcResponses.Add(QuickChatID.QC_ID_5, QuickChatID.QC_ID_REPLY_5);
        this.qcResponses.Add(QuickChatID.QC_ID_6, QuickChatID.QC_ID_REPLY_6);
        this.qcResponses.Add(QuickChatID.QC_ID_7, QuickChatID.QC_ID_REPLY_7);
        this.qcResponses.Add(QuickChatID.QC_ID_8, QuickChatID.QC_ID_REPLY_8);
    }


    /// <summary>
    /// An unknown message gives null, while a known ID with no mapped reply or no reply text gives
    /// an empty string. QC_ID_2, for example, maps to QC_ID_REPLY_2, whose text is then looked up.
    /// </summary>
    private string Respond(string msg)
    {
        string response = string.Empty;
        QuickChatID id = QuickChat.GetIdForMsg(msg);
        if (id == QuickChatID.QC_ID_NONE)
        {
            return null;
        }

        QuickChatID responseId = QuickChatID.QC_ID_NONE;
        if (this.qcResponses.ContainsKey(id))
        {
            responseId = this.qcResponses[id];
        }

        if (responseId != QuickChatID.QC_ID_NONE && QuickChat.QuickChatDealerInfo.ContainsKey(responseId))
        {
            response = QuickChat.QuickChatDealerInfo[responseId];
        }
        return response.ToString();
    }

    public void ReloadAnimation()
    {
        if (this.dealerChatAnimation.activeSelf)
        {
            this.dealerChatAnimation.GetComponent<Animation>().Stop();
            this.GetComponentInChildren<DealerAnimationEventHandler>().DisableChatBubble();
            this.dealerChatAnimation.SetActive(false);
        }
    }
}
