/*
 * Destroys or deactivates the assigned object on request, logging which action ran.
 */
using UnityEngine;

public class DeleteObject : MonoBehaviour {

	public GameObject go;

	public void DeleteGameObject()
	{
		Debug.Log("Deleting game object...");
		GameObject.Destroy(go);
	}

	public void DisableGameObject()
	{
		Debug.Log("Disabling game object...");
		go.SetActive(false);
	}

	//Just for debugging
	public void Dummy()
	{

	}
}
