/*
 * Holds the IAP tuning table as rows of CSV fields, kept filled from one of three sources: a
 * downloaded file checked against an MD5 runtime flag, a cached copy under the persistent data
 * path named by the stored version, or a bundled resource. IAPUpdateComplete is a busy flag: each
 * loader works only while it is true and sets it false while loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class IAPConfigManager
{
    #region IAP specific config data
    public static List<string[]> IAP_DATA_INFO = new List<string[]>();

    private static string IAPConfigBaseFileName = Application.persistentDataPath + "/";

    private static bool IAPUpdateComplete = true;

    public static void LoadIAPDataFromResources()
    {
        if (IAPUpdateComplete)
        {
            IAPUpdateComplete = false;

            CSVParser csvParser = new CSVParser();
            IAP_DATA_INFO = csvParser.LoadResourcesCSVData(RuntimeFlags.IapTuningResourceUrl);
            
            IAPUpdateComplete = true;
        }
    }

	public static string GetFileName(string name, string version)
	{
		// Name "IAP" with version "3" gives the persistent data path plus "/IAP-3".
		return IAPConfigBaseFileName + name + "-" + version; 		
	}
	
	private static void ClearOldFiles()
	{
		string[] files = Directory.GetFiles(IAPConfigBaseFileName);
		
		foreach(string file in files)
		{
			// Deletes any file in the folder whose path contains "IAPConfig_v1".
			if(file.Contains("IAPConfig_v1"))
			{
				File.Delete(file);		
			}
		}
	}

	public static void IAPDataDownloadCallBack(string msg, string data)
	{
		string version = RuntimeManager.Instance.GetFlag(RuntimeFlags.IAP_CONFIG_FILENAME).ToString() ;

		string fileName = GetFileName(RuntimeFlags.IAP_CONFIG_FILENAME, version);
		
	  	if(msg == "success" && data != null)
        {
			string md5 = Util.Md5Sum(data);
            JsonData jd = RuntimeManager.Instance.GetFlag(RuntimeFlags.FILENAME_IAP_MD5);
			// Data whose MD5 does not match the flag is dropped, leaving the current table and
			// stored version untouched.
			if(md5 == jd.ToString())
			{
				ClearOldFiles();
				File.WriteAllText(fileName, data);
				
		        CSVParser csvParser = new CSVParser();
		        IAP_DATA_INFO = csvParser.LoadCSVFromLocal(fileName);
                GameManager.Instance.PaymentsMgr.UpdateIAPData();
                // The version is stored only after a successful write, so the next launch loads
                // this file.
                Util.SetPreferenceAsString("Latest_Client_IAP_Content_v1", version);
			}
        }
       	
	}

	public static void LoadLocalIAPData()
	{
		if(IAPUpdateComplete)
       	{
			IAPUpdateComplete = false;
			
			string version = Util.GetPreferenceAsString("Latest_Client_IAP_Content_v1", string.Empty);
			string fileName = GetFileName(RuntimeFlags.IAP_CONFIG_FILENAME, version);
			
			// The file name is built before an empty version is replaced by "0", so a first run
			// looks for a file with an empty version.
			if(Util.GetPreferenceAsString("Latest_Client_IAP_Content_v1", string.Empty) == string.Empty)
			{
				Util.SetPreferenceAsString("Latest_Client_IAP_Content_v1", "0");
			}
				
			if (File.Exists(fileName))
	    	{
		    	CSVParser csvParser     = new CSVParser();
				IAP_DATA_INFO  			= csvParser.LoadCSVFromLocal(fileName);
                if (IAP_DATA_INFO == null)
                {
                    // The busy flag must be reset first, because LoadIAPDataFromResources returns
                    // without loading while it is false.
                    IAPUpdateComplete = true;
                    LoadIAPDataFromResources();
                }
                else
                {
		    	    IAPUpdateComplete = true;
                }
	    	}
            else
            {
                IAPUpdateComplete = true;
                LoadIAPDataFromResources();
            }
       	}
	}

	public static bool FileExists(string version)
	{
		string fileName = GetFileName(RuntimeFlags.IAP_CONFIG_FILENAME, version);
		
		if(!File.Exists(fileName))
		{
			return false;
		}
		
		return true;
	}

    #endregion
}
