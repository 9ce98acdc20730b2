/*
 * Fills one chat history row's name and message labels with the given text.
 */
using UnityEngine;



public class ChatHistoryBehavior : MonoBehaviour {

    public UILabel name;

    public UILabel msg;

    public void UpdateHistoryElement(string Name, string Msg)
    {
        this.name.text = Name;
        this.msg.text = Msg;
    }
}
