/*
 * Keeps one scene-placed manager that, in Awake, opens a SQLite database file named localcache.db
 * into a static connection and creates the TblNonInvitableFriends table if it is missing, holding
 * unique uid text with a bigint timestamp.
 */
using UnityEngine;


public class LocalStorageManager : MonoBehaviour
{
    private static LocalStorageManager instance = null;
    private static SqliteDatabase conn;

    public static LocalStorageManager Instance
    {
        get
        {
            // The instance is found by searching the scene on first use. If no component is
            // attached, a warning is logged and null is returned, and the search runs again on the
            // next access.
            if (instance == null)
            {
                LocalStorageManager go = (LocalStorageManager)FindObjectOfType(typeof(LocalStorageManager));

                if (go != null)
                {
                    instance = go;
                }
                else
                {
                    Util.LogWarning("Local Storage Manager is not attached to a gameobject");
                }
            }
            return instance;

        }
    }

    void Awake()
    {
        conn = new SqliteDatabase("localcache.db");
        // Create a table for this class.
        string q_createTables = "CREATE TABLE IF NOT EXISTS TblNonInvitableFriends (" +
        "uid TEXT UNIQUE," +
        "timestamp bigint)";
        conn.ExecuteNonQuery(q_createTables);

    }
}
