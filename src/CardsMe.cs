/*
 * Logs a tap on the local player's cards and forwards it to the current game as an OnTapCards
 * message carrying this GameObject.
 */
using UnityEngine;

public class CardsMe : Cards
{
    void Start()
    {
    }

    void OnClick()
    {
        Util.Log("Tapped on " + this.gameObject.name);
        Debug.LogError("TAPPING IT");
        GameManager.Instance.GetGame().SendMessage("OnTapCards", gameObject);
    }
}
