/*
 * Keeps the gift configuration (JSON) and the level-price table (CSV) in static fields. Each is
 * loaded from a downloaded, versioned file under persistentDataPath when that file's MD5 matches
 * the one saved in preferences, and otherwise from bundled resources. The download callbacks check
 * new content against the MD5 flag published with the version, replace older files on disk,
 * reparse the data and reinitialize GiftManager. The shared giftUpdateComplete flag turns any load
 * call into a no-op while another load is running, so each fallback path sets it back to true
 * before calling the resource loader. The image helpers decide from file names whether a gift
 * image is already stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;
using LitJson;

public class GiftDownloadManager
{
	private const string GIFT_CONFIG_BASE_NAME = "GiftConfig";
	private const string LEVEL_PRICE_CONFIG_BASE_NAME = "LevelPrice";

	public const string GIFT_JSON_PREFERENCE_KEY_MD5 = "GiftJsonMD5";
	public const string LEVEL_PRICE_PREFERENCE_KEY_MD5 = "NewLevelPriceMD5";

	public static JsonData GIFT_DATA_INFO = new JsonData();
	public static List<string[]> GIFT_LEVEL_PRICE_INFO = new List<string[]>();

	private static string giftConfigBaseFileName = Application.persistentDataPath + "/";
	/// <summary>
	/// Shared busy flag for both the gift JSON and the price CSV; a load called while it is false
	/// does nothing.
	/// </summary>
	private static bool giftUpdateComplete	= true;

	private static char[] delimiterSet = {'/'};
	private static char[] delimiters   = {'.'};

	public static void LoadGiftDataFromResources ()
	{
		if (giftUpdateComplete) {
		
			giftUpdateComplete = false;

			TextAsset jsonText = Util.LoadJsonFromText ("gift_data_config/giftConfig_v1");

			GIFT_DATA_INFO = JsonMapper.ToObject (jsonText.text);

			giftUpdateComplete = true;
		}
	}

	public static void LoadGiftPriceDataFromResources ()
	{
		if (giftUpdateComplete) {
		
			giftUpdateComplete = false;

			CSVParser csvParser = new CSVParser ();

			GIFT_LEVEL_PRICE_INFO = csvParser.LoadResourcesCSVData ("gift_data_config/levelPrice");

			giftUpdateComplete = true;
		}
	}

	/// <summary>
	/// Example: name GiftConfig_v1.json with version 3 gives
	/// persistentDataPath/GiftConfig_v1.json-3; an empty version gives a name ending in a dash.
	/// </summary>
	public static string GetFileName (string name, string version)
	{
		return giftConfigBaseFileName + name + "-" + version;
	}

	private static void ClearOldFiles (string file)
	{
		Debug.LogError("Clearing .. " + file);
		// Deletes every file in persistentDataPath whose full path contains the given text,
		// case-sensitively, so the base names GiftConfig and LevelPrice match every stored
		// version.
		string[] files = Directory.GetFiles (giftConfigBaseFileName);

		foreach (string filePath in files) {
		
			if (filePath.Contains (file)) {
			
				File.Delete (filePath);
			}
		}
	}

	public static void GiftDataDownloadCallBack (string msg, string data)
	{
		string latest_version = RuntimeManager.Instance.GetFlag ("GiftConfig_v1.json").ToString();
		string name = GetFileName ("GiftConfig_v1.json", latest_version);

		if (msg == "success" && data != null) {
		
			string md5_sum = Util.Md5Sum (data);
			JsonData versionMd5Val = RuntimeManager.Instance.GetFlag ("GiftConfig_v1.json_md5");

			// Nothing is written unless the downloaded text hashes to the MD5 published with the
			// flags.
			if (md5_sum == versionMd5Val.ToString()) {
			
				Util.SetPreferenceAsString (GIFT_JSON_PREFERENCE_KEY_MD5, versionMd5Val.ToString());

				// Old versions are removed before the new file is written, so only the version
				// recorded in the preferences below remains.
				ClearOldFiles (GIFT_CONFIG_BASE_NAME);

				File.WriteAllText (name, data);

				CSVParser csvParser = new CSVParser ();

				GIFT_DATA_INFO = JsonMapper.ToObject (data);
				if(GiftManager.Instance != null){
					GiftManager.Instance.InitGiftConfig();
				}

				// The version preference is saved last; LoadLocalGiftData uses it to find the file
				// and the MD5 preference to check it.
				Util.SetPreferenceAsString ("Latest_Client_Gift_Content", latest_version);
			}
		}
	}

	public static void GiftPriceDataDownloadCallBack (string msg, string data)
	{
		string latest_version = RuntimeManager.Instance.GetFlag ("LevelPrice.csv").ToString();
		string name = GetFileName ("LevelPrice.csv", latest_version);
	
		if (msg == "success" && data != null) {
		
			string md5_sum = Util.Md5Sum (data);
			JsonData versionMd5Val = RuntimeManager.Instance.GetFlag ("LevelPrice.csv_md5");

			if (md5_sum == versionMd5Val.ToString()) {
			
				Util.SetPreferenceAsString (LEVEL_PRICE_PREFERENCE_KEY_MD5, versionMd5Val.ToString());

				ClearOldFiles (LEVEL_PRICE_CONFIG_BASE_NAME);

				File.WriteAllText (name, data);

				CSVParser csvParser = new CSVParser ();

				// The price table is reread from the file just written rather than parsed from the
				// text in memory.
				GIFT_LEVEL_PRICE_INFO = csvParser.LoadCSVFromLocal (name);
				if(GiftManager.Instance != null){
					GiftManager.Instance.InitGiftConfig();
				}

				Util.SetPreferenceAsString ("Latest_Client_Gift_Price_Content", latest_version);
			}
		}
	}

	public static void LoadLocalGiftData ()
	{
		if (giftUpdateComplete) {
		
			giftUpdateComplete = false;

			// The version preference saved by GiftDataDownloadCallBack picks which stored file is
			// tried.
			string possibleFileName = GetFileName ("GiftConfig_v1.json", Util.GetPreferenceAsString ("Latest_Client_Gift_Content", string.Empty));

			if (File.Exists (possibleFileName)) {
			
				string content = File.ReadAllText(possibleFileName);

				Util.Log ("Gift Json content md5 --- " + Util.Md5Sum (content));
				Util.Log ("Gift Preference md5 --- " + Util.GetPreferenceAsString (GIFT_JSON_PREFERENCE_KEY_MD5, string.Empty));

				if (Util.Md5Sum (content) == Util.GetPreferenceAsString (GIFT_JSON_PREFERENCE_KEY_MD5, string.Empty)) {
				
					Util.Log ("MD5 for gift json matches");

					GIFT_DATA_INFO = JsonMapper.ToObject (content);

					// giftUpdateComplete must be true again before the fallback, or
					// LoadGiftDataFromResources would return without loading.
					if (GIFT_DATA_INFO == null) {
					
						giftUpdateComplete = true;

						LoadGiftDataFromResources ();
						
					} else {
					
						giftUpdateComplete = true;
					}
				} else {
				
					Util.Log ("GiftJson MD5 mismatch");

					giftUpdateComplete = true;

					// On an MD5 mismatch, resources are loaded and every stored gift config
					// version is deleted, so later loads find no file until a download succeeds.
					LoadGiftDataFromResources ();

					ClearOldFiles (GIFT_CONFIG_BASE_NAME);
				}

			} else {
			
				giftUpdateComplete = true;

				LoadGiftDataFromResources ();
			}
		}
	}

	public static void LoadLocalGiftPrices ()
	{
		if (giftUpdateComplete) {
		
			giftUpdateComplete = false;

			string possibleFileName = GetFileName ("LevelPrice.csv", Util.GetPreferenceAsString ("Latest_Client_Gift_Price_Content", string.Empty));

			CSVParser csvParser = new CSVParser();

			if (File.Exists (possibleFileName)) {
			
				string content = File.ReadAllText(possibleFileName);

				Util.Log ("New Level Price content md5 --- " + Util.Md5Sum (content));
				Util.Log ("New Level Price Preference md5 --- " + Util.GetPreferenceAsString (LEVEL_PRICE_PREFERENCE_KEY_MD5, string.Empty));

				if (Util.Md5Sum (content) == Util.GetPreferenceAsString (LEVEL_PRICE_PREFERENCE_KEY_MD5, string.Empty)) {
				
					Util.Log ("MD5 for New Level Price csv matches");

					GIFT_LEVEL_PRICE_INFO = csvParser.LoadCSVFromLocal (possibleFileName);

					if (GIFT_LEVEL_PRICE_INFO == null) {
					
						giftUpdateComplete = true;

						LoadGiftPriceDataFromResources ();
						
					} else {
					
						giftUpdateComplete = true;
					}
				} else {
				
					Util.Log ("New Level Price MD5 mismatch");

					giftUpdateComplete = true;

					LoadGiftPriceDataFromResources ();

					ClearOldFiles (LEVEL_PRICE_CONFIG_BASE_NAME);
				}
			} else {
			
				giftUpdateComplete = true;

				LoadGiftPriceDataFromResources ();
			}
		}
	}

	public static bool FileExists (string version)
	{
		// Checks only the gift JSON file for this version, not the price CSV.
		string configName = GetFileName ("GiftConfig_v1.json", version);
		
		if (!File.Exists (configName)) {
		
			return false;
		}
		return true;
	}

	public static bool PriceConfigFileExists (string version)
	{
		string configName = GetFileName ("LevelPrice.csv", version);
		
		if (!File.Exists (configName)) {
		
			return false;
		}
		return true;
	}

	public static bool IsImageDownloaded (string url, string giftName)
	{
		// Example: a URL ending in /images/rose.png gives rose, which is then matched as a
		// substring of stored file paths.
		string logoImageName = GetImageName(url);

		string[] allFiles = Directory.GetFiles(Application.persistentDataPath + "/");

		foreach (string name in allFiles)
			if (name.Contains(logoImageName)){
				return true;
		}

		// When no stored file matches the image name, every file whose path contains the gift name
		// is deleted before false is returned.
		foreach (string name in allFiles)
			if (name.Contains(giftName)){
				string[] words2 = name.Split(delimiterSet);
				DeleteImage(words2[words2.Length - 1]);
		}

		return false;
	}

	public static void DeleteImage (string name)
	{
		File.Delete(Application.persistentDataPath + "/" + name);
	}

	public static string GetImageName (string url)
	{
		string[] words = url.Split(delimiterSet);

		// Keeps the last path segment up to its first dot, so rose.v2.png also gives rose.
		string name = words[words.Length - 1].Split(delimiters)[0];

		return name;
	}
}
