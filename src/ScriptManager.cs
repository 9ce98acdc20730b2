/*
 * Turns on the AndroidPaymentsManager component on its own GameObject when told the lobby or a
 * game was entered; InGame does exactly what InLobby does.
 */
using UnityEngine;

public class ScriptManager : MonoBehaviour
{
    #region singleton
    private static ScriptManager instance;

    /// <summary>
    /// Lazily finds and caches the scene instance; returns null with a warning when none exists.
    /// </summary>
    public static ScriptManager Instance
    {
        get
        {
            if (instance == null)
            {
                ScriptManager obj = (ScriptManager)FindObjectOfType(typeof(ScriptManager));

                if (obj != null)
                    instance = obj;
                else
                {
                    Util.LogWarning("ScriptManager is not attached to a gameobject");
                }
            }
            return instance;
        }
    }
    #endregion

    public void InLobby()
    {
        AndroidPaymentsManager apm = GetComponent<AndroidPaymentsManager>();

        if (apm != null && apm.enabled == false) //ENABLE ANDROID
            apm.enabled = true; //ENABLE ANDROID
    }

    public void InGame()
    {
        InLobby();
    }
}
