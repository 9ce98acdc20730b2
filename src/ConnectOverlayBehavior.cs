/*
 * Closing destroys the overlay and sends the game back to the lobby.
 */
using System;
using UnityEngine;

public class ConnectOverlayBehavior : MonoBehaviour {

    public void ClosePopup()
    {
        UnityEngine.Object.Destroy(base.gameObject);
        GameManager.Instance.BackToLobby(string.Empty);
    }
}
