/*
 * Holds the dealer's fixed lines as public static lists. Callers pick an entry with
 * UnityEngine.Random.Range(0, Count), so any list used that way must stay non-empty.
 */
using System;
using System.Collections.Generic;
public class DealerChatResponses
{
	public static List<String> DEALER_SMOKE_RESPONSE = new List<String> () 
    { 
        "One more smoke please!",
        "I am still thirsty give me one more!",
        "How about someone buys me a smoke?",
        "One More!"
    };
    public static List<String> DEALER_SMOKE_ENTRY_RESPONSE = new List<String> () 
    { 
        "This will calm me down!",
        "Sutta Mil gaya!",
        "Cigarette makes me sexier!"
    };
    public static List<String> DEALER_WHISKEY_RESPONSE = new List<String> () 
    { 
        "How about another whiskey?",
        "Does anyone have a sutta?",
        "One more ciggy sweetheart!",
        "How about a whiskey for me?"
    };
    public static List<String> DEALER_WHISKEY_ENTRY_RESPONSE = new List<String> () 
    { 
        "Drink Mil gaya!",
        "How about someone buys me a smoke?",
        "One More!"
    };

    /// <summary>
    /// Picked at random for the idle ask in DealerAnimatorController, which shows the line in an
    /// asking-expression bubble.
    /// </summary>
    public static List<String> DEALER_ASK_MESSAGE = new List<String> () 
    {
        "I am getting thirsty, buy me a peg!",
        "I feel like letting loose, buy me whiskey!",
        "I wanna smoke! Buy me a cigarette!",
        "I look sexy with a  cigarette, buy me one!",
        "Can some gift a girl some flowers?",
        "Be a gentleman and give me some flowers!",
        "Can someone make me dance?",
        "I am getting stiff sitting, make me dance!",
        "Mujhe Nachna Hain!"
    };
}
