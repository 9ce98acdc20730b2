/*
 * On Awake, makes sure an object named "Scripts" exists, instantiating the assigned prefab under
 * that name when it is missing, so later lookups find it.
 */
using UnityEngine;

public class LoadInitializer : MonoBehaviour
{

    public GameObject scripts;

    void Awake()
    {
        InstantiateEssentialScripts();
    }

    void InstantiateEssentialScripts()
    {
        //instantiate Scripts.prefab
        GameObject tempGameObject = GameObject.Find("Scripts");
        if (tempGameObject == null)
        {
            Util.LogError("Scripts Not Found.Initializing");
            tempGameObject = (GameObject)Instantiate(scripts);
            tempGameObject.name = "Scripts";
        }
    }

}
