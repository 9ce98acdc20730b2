/*
 * Loads the level configuration table into LEVEL_DATA_INFO, taking it from a downloaded CSV in
 * persistent storage when one exists and from the bundled resource otherwise. A downloaded file is
 * accepted only when its MD5 matches the runtime flag. It is then saved under a versioned name,
 * parsed, and applied to the game and payment data, and its version is stored in preferences.
 * levelUpdateComplete keeps a load from starting while another is under way.
 */
using System;
using System.IO;
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class LevelConfigManager
{
    private static bool levelUpdateComplete = true;

    public static List<String[]> LEVEL_DATA_INFO = new List<String[]>();
    private static string levelConfigBaseFileName = Application.persistentDataPath  + "/";

    public static void LoadLevelDataFromResources()
    {
        if (levelUpdateComplete)
        {
            levelUpdateComplete = false;
            //level data still not loaded or updated
            CSVParser csvParser = new CSVParser();
            LEVEL_DATA_INFO = csvParser.LoadResourcesCSVData("level_data_config/LevelConfig");
            levelUpdateComplete = true;
        }
    }
    /// <summary>
    /// Builds the versioned path, for example persistentDataPath + "/LevelConfig.csv-3".
    /// </summary>
    public static string GetFileName(string name, string version)
    {
        return levelConfigBaseFileName + name + "-" + version;
    }

    /// <summary>
    /// Deletes every file in persistent storage whose name contains "LevelConfig". The callback
    /// runs this before writing, so only the newest version stays on disk.
    /// </summary>
    private static void ClearOldFiles()
    {
        string[] files = System.IO.Directory.GetFiles(levelConfigBaseFileName);
        foreach (string file in files)
        {
            if (file.Contains("LevelConfig"))
                System.IO.File.Delete(file);
        }
    }
    public static void LevelDataDownloadCallBack(string msg, string data)
    {
        string version = RuntimeManager.Instance.GetFlag("LevelConfig.csv").ToString();
        string fileName = GetFileName("LevelConfig.csv", version);
        if (msg == "success" && data != null)
        {
            string md5 = Util.Md5Sum(data);

            JsonData check = RuntimeManager.Instance.GetFlag("LevelConfig.csv" + "_md5");

            if (md5 == check.ToString())
            {
                 ClearOldFiles();
                System.IO.File.WriteAllText(fileName, data);
                CSVParser csvParser = new CSVParser();
                LEVEL_DATA_INFO = csvParser.LoadCSVFromLocal(fileName);
               GameManager.Instance.InitLevelConfig();
               GameManager.Instance.PaymentsMgr.UpdateIAPData();
                Util.SetPreferenceAsString("Latest_Client_Content", version);
            }
        }

    }

    public static void LoadLocalLevelData()
    {
        if (levelUpdateComplete)
        {
            levelUpdateComplete = false;
            //level data still not loaded or updated
            string version = Util.GetPreferenceAsString("Latest_Client_Content", string.Empty);
            string fileName = GetFileName("LevelConfig.csv", version);

            if (System.IO.File.Exists(fileName))
            {

                CSVParser csvParser = new CSVParser();
                LEVEL_DATA_INFO = csvParser.LoadCSVFromLocal(fileName);
                if (LEVEL_DATA_INFO == null)
                {
                    // The flag is set back before falling back, because LoadLevelDataFromResources
                    // does nothing while it is false.
                    levelUpdateComplete = true;
                    LoadLevelDataFromResources();

                }
                else
                {

                    levelUpdateComplete = true;
                }
            }
            else
            {
                levelUpdateComplete = true;
                LoadLevelDataFromResources();
            }
        }
    }

    public static bool FileExists(string version)
    {
        string fileName = GetFileName("LevelConfig.csv", version);
        if (!System.IO.File.Exists(fileName))
        {

            return false;
        }
        return true;
    }


    /// <summary>
    /// The highest level equals the number of parsed rows.
    /// </summary>
    public static int GetMaxLevel()
    {
        return LEVEL_DATA_INFO.Count;
    }

}
