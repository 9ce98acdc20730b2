/*
 * Maps quick-chat ids to fixed player phrases and dealer replies, held in two static dictionaries
 * that are filled lazily. Each getter fills its dictionary on first read while it is empty, and
 * the fields are private, so callers reach them only through QuickChatInfo and
 * QuickChatDealerInfo. GetIdForMsg reverses the player table by exact string match and returns
 * QC_ID_NONE when nothing matches. The texts themselves are constants in QuickChatString.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class QuickChat {

    /// <summary>
    /// Player phrases keyed QC_ID_1 to QC_ID_8; stays empty until QuickChatInfo is first read.
    /// </summary>
    static Dictionary<QuickChatID , string> quickChatInfo = new Dictionary<QuickChatID , string>();
    /// <summary>
    /// Dealer replies keyed QC_ID_REPLY_1 to QC_ID_REPLY_8; filled on the first read of
    /// QuickChatDealerInfo.
    /// </summary>
    static Dictionary<QuickChatID , string> quickChatDealerInfo = new Dictionary<QuickChatID , string>();

    /// <summary>
    /// Uses Add, so it must run only on an empty dictionary; a second call would throw
    /// ArgumentException on the duplicate keys. The Count check in the getter guards this.
    /// </summary>
    static void InitializeQCStrings()
    {
        quickChatInfo.Add(QuickChatID.QC_ID_1 , QuickChatString.QC_STRING_1);
        quickChatInfo.Add(QuickChatID.QC_ID_2 , QuickChatString.QC_STRING_2);
        quickChatInfo.Add(QuickChatID.QC_ID_3 , QuickChatString.QC_STRING_3);
        quickChatInfo.Add(QuickChatID.QC_ID_4 , QuickChatString.QC_STRING_4);
        quickChatInfo.Add(QuickChatID.QC_ID_5 , QuickChatString.QC_STRING_5);
        quickChatInfo.Add(QuickChatID.QC_ID_6 , QuickChatString.QC_STRING_6);
        quickChatInfo.Add(QuickChatID.QC_ID_7 , QuickChatString.QC_STRING_7);
        quickChatInfo.Add(QuickChatID.QC_ID_8 , QuickChatString.QC_STRING_8);
    }

    /// <summary>
    /// Same rule as InitializeQCStrings: run it only while quickChatDealerInfo is empty.
    /// </summary>
    static void InitialiseDealerResponses()
    {
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_1 , QuickChatString.QC_STRING_REPLY_1);
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_2 , QuickChatString.QC_STRING_REPLY_2);
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_3 , QuickChatString.QC_STRING_REPLY_3);
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_4 , QuickChatString.QC_STRING_REPLY_4);
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_5 , QuickChatString.QC_STRING_REPLY_5);
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_6 , QuickChatString.QC_STRING_REPLY_6);
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_7 , QuickChatString.QC_STRING_REPLY_7);
        quickChatDealerInfo.Add(QuickChatID.QC_ID_REPLY_8 , QuickChatString.QC_STRING_REPLY_8);
    }

    public static Dictionary<QuickChatID , string> QuickChatInfo
	{
		get 
		{
            // Empty means not yet built; once filled, the check never adds entries again.
            if( quickChatInfo.Count == 0 )
            {
                InitializeQCStrings();
            }
			return quickChatInfo;
		}
	}

	public static Dictionary<QuickChatID , string> QuickChatDealerInfo
	{
		get 
		{
			if( quickChatDealerInfo.Count == 0 )
			{
				InitialiseDealerResponses();
			}
			return quickChatDealerInfo;
		}
	}

    /// <summary>
    /// Linear scan over the eight player phrases. String.Compare is case-sensitive, so "play fast!"
    /// returns QC_ID_NONE, and a null msg sorts before every phrase and also gets QC_ID_NONE.
    /// Dealer replies are never searched.
    /// </summary>
    public static QuickChatID GetIdForMsg( string msg )
    {
        foreach( var kvpair in QuickChatInfo )
        {
            if( String.Compare(msg , kvpair.Value) == 0 )
            {
                return kvpair.Key;
            }
        }
        return QuickChatID.QC_ID_NONE;
    }
}

/// <summary>
/// Display texts for both tables. GetIdForMsg matches incoming text against QC_STRING_1 to
/// QC_STRING_8 exactly, so editing one changes which text maps to its id.
/// </summary>
public class QuickChatString
{
    public const string QC_STRING_1 = "Play Fast!";
    public const string QC_STRING_2 = "Jaldi Khelo";
    public const string QC_STRING_3 = "Play Blind";
    public const string QC_STRING_4 = "Blind Khelo";
    public const string QC_STRING_5 = "Dealer is sexy!";
    public const string QC_STRING_6 = "I win, you lose!";
    public const string QC_STRING_7 = "Well Played!";
    public const string QC_STRING_8 = "I love Real Teen Patti";

    /// <summary>
    /// Reply N is stored under QC_ID_REPLY_N; replies pair with ids by number only.
    /// </summary>
    public const string QC_STRING_REPLY_1 = "Dont Hurry People";
    public const string QC_STRING_REPLY_2 = "Chup Raho";
    public const string QC_STRING_REPLY_3 = "Why?";
    public const string QC_STRING_REPLY_4 = "Aap Chup Raho";
    public const string QC_STRING_REPLY_5 = "Tell me something I dont know!";
    public const string QC_STRING_REPLY_6 = "Where's my tip winner?";
    public const string QC_STRING_REPLY_7 = "Touche";
    public const string QC_STRING_REPLY_8 = "I love you!";
}
