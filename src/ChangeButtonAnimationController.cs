/*
 * Sends ShowChangeCardsButton to every object tagged UserListener and to all of their children.
 * Objects with no receiving method are skipped without an error.
 */
using UnityEngine;

public class ChangeButtonAnimationController : MonoBehaviour {

	public void ChangeCardActivateBroadcast()
	{


        GameObject[] all_UserListeners =GameObject.FindGameObjectsWithTag("UserListener");
        foreach(GameObject obj in all_UserListeners){
            if (obj)
            {
                obj.gameObject.BroadcastMessage("ShowChangeCardsButton", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
