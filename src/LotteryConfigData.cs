/*
 * Keeps the lottery configuration JSON in the static LOTTERY_CONFIG_INFO. It comes either from a
 * bundled default resource or from a downloaded copy saved under persistentDataPath as
 * LotteryInterval.json-<version>. A downloaded copy is accepted only when its MD5 matches the
 * value stored in preferences when it was downloaded. The download callback checks the MD5 against
 * a runtime flag, replaces the older files, records the MD5 and version preferences, and then
 * calls LotteryManager.UpdateLotteryConfig. The lotteryUpdateComplete flag makes a load that
 * starts while another is in progress do nothing.
 */
using System;
using System.IO;
using LitJson;
using UnityEngine;


#region Lottery Config Data
[Serializable]
public class LotteryConfig {
    public int start_time, end_time, grant_interval;

    /// <summary>
    /// The JsonData is turned back into text so that LitJson can map start_time, end_time and
    /// grant_interval onto the fields by name.
    /// </summary>
    public static LotteryConfig ToObject(JsonData data)
        {
            LotteryConfig lotteryConfig = JsonMapper.ToObject<LotteryConfig>(data.ToJson());


            return lotteryConfig;
        }
}
#endregion

public class LotteryConfigManager
{
    private const string LOTTERY_CONFIG_BASE_NAME = @"LotteryInterval";
    public const string LOTTERY_JSON_PREFERENCE_KEY_MD5 = "LotteryJsonMD5";

    public static JsonData LOTTERY_CONFIG_INFO = new JsonData();

    static string lotteryConfigBaseFileName = Application.persistentDataPath + "/";

    static bool lotteryUpdateComplete = true;
    public static Action OnConfigUpdate; 

    public static void LoadLotteryConfigFromResources()
    {
        // While the flag is false this returns without loading, so callers must reset it to true
        // before falling back to the default.
        if (lotteryUpdateComplete)
        {
            lotteryUpdateComplete = false;
            TextAsset configFile = Util.LoadJsonFromText("lottery_data_config/" + LOTTERY_CONFIG_BASE_NAME);
            LOTTERY_CONFIG_INFO = JsonMapper.ToObject(configFile.text);
            lotteryUpdateComplete = true;
        }
    }

    /// <summary>
    /// For example, ("LotteryInterval.json", "3") gives persistentDataPath +
    /// "/LotteryInterval.json-3".
    /// </summary>
    public static string GetFileName(string name, string version)
    {
        return lotteryConfigBaseFileName + name + "-" + version;
    }

    private static void ClearOldFiles(string file)
    {
        Debug.LogError("Clearing .. " + file);
        // Each file in the data folder whose path contains the given text is deleted. Called with
        // the base name, this removes every stored version.
        string[] files = Directory.GetFiles(lotteryConfigBaseFileName);
        foreach (string tmp in files)
        {
            if (tmp.Contains(file))
            {
                File.Delete(tmp);
            }
        }
    }

    public static void LoadLocalConfig()
    {
        if (lotteryUpdateComplete)
        {
            lotteryUpdateComplete = false;
            // The version comes from a preference. If none is stored, the path ends in "-" and
            // usually does not exist, so the default is loaded.
            string latestConfigVersionFile = GetFileName(LOTTERY_CONFIG_BASE_NAME + ".json", Util.GetPreferenceAsString("Latest_Lottery_Json_Content", string.Empty));
            if (File.Exists(latestConfigVersionFile))
            {
                string jsonContent = File.ReadAllText(latestConfigVersionFile);
                Util.Log("Lotterry Json content md5 --- " + Util.Md5Sum(jsonContent));
                Util.Log("Lotterry Preference md5 --- " + Util.GetPreferenceAsString(LOTTERY_JSON_PREFERENCE_KEY_MD5, string.Empty));
                // On a mismatch the default resource is loaded and every stored version is
                // deleted, so a corrupted or altered file is not used again.
                if (Util.Md5Sum(jsonContent) == Util.GetPreferenceAsString(LOTTERY_JSON_PREFERENCE_KEY_MD5, string.Empty))
                {
                    Util.Log("MD5 for Lotterry json matches");
                    LOTTERY_CONFIG_INFO = JsonMapper.ToObject(jsonContent);
                    if (LOTTERY_CONFIG_INFO == null)
                    {
                        // The flag is set back to true first because
                        // LoadLotteryConfigFromResources does nothing while it is false.
                        lotteryUpdateComplete = true;
                        LoadLotteryConfigFromResources();  //Loading default
                    }                    
                    else
                    {
                        lotteryUpdateComplete = true;
                    }
                }
                else
                {
                    Util.Log("LotteryJson MD5 mismatch");
                    lotteryUpdateComplete = true;
                    LoadLotteryConfigFromResources(); //Loading default
                    ClearOldFiles(LOTTERY_CONFIG_BASE_NAME);
                }
            }
            else
            {
                lotteryUpdateComplete = true;
                LoadLotteryConfigFromResources(); //Loading default
            }
        }
    }

    public static bool FileExists(string version)
    {
        string latestConfigVersionFile = GetFileName(LOTTERY_CONFIG_BASE_NAME + ".json", version);
        if (!File.Exists(latestConfigVersionFile))
        {
            return false;
        }

        return true;
    }

    public static void LotteryConfigDownloadCallBack(string msg, string data)
    {
        // The version and the expected MD5 are read from the runtime flags LotteryInterval.json
        // and LotteryInterval.json_md5.
        string version = RuntimeManager.Instance.GetFlag(LOTTERY_CONFIG_BASE_NAME + ".json").ToString();
        string configFile = GetFileName(LOTTERY_CONFIG_BASE_NAME + ".json", version);

        if (msg == "success" && data != null)
        {
            string newMD5Sum = Util.Md5Sum(data);
            JsonData flag = RuntimeManager.Instance.GetFlag(LOTTERY_CONFIG_BASE_NAME + ".json" + "_md5");

            // Data whose MD5 differs from the flag is dropped and nothing changes. Otherwise the
            // old files are cleared before the new one is written, so only this version remains on
            // disk.
            if (newMD5Sum == flag.ToString())
            {
                Util.SetPreferenceAsString(LOTTERY_JSON_PREFERENCE_KEY_MD5, flag.ToString());
                ClearOldFiles(LOTTERY_CONFIG_BASE_NAME);
                File.WriteAllText(configFile, data);
                LOTTERY_CONFIG_INFO = JsonMapper.ToObject(data);
                Util.SetPreferenceAsString("Latest_Lottery_Json_Content", version);
                LotteryManager.UpdateLotteryConfig();
            }
        }
    }
}
