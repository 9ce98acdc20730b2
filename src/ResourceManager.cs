/*
 * Loads the localised text table and a few sprite names into static dictionaries that Get and
 * GetSpriteName read. Init must run first, because it fills the tables. Strings are loaded from
 * the base language file first and then from the platform file, so platform entries overwrite base
 * ones with the same key.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ResourceConstants
{
	public const string INTERACTION_MODE = "interaction_mode";
	public const string ON_CARD_TEXT = "on_card_text";
	public const string ON_CARD_TEXT_VARIATION = "on_card_text_variation";
	public const string SETTINGS_UI = "settings_ui";
	public const string TAP_WHILE_FREE = "free";
	public const string TAP_WHILE_NOT_FREE = "above";
	public static string LOW_CHIP_MESSAGE_SKELETON = "low_chip_message_skeleton";
	public static string NO_FRIENDS_MESSAGE_SKELETON = "no_friends_message_skeleton";
}

/// <summary>
/// All state is static. Lookups for a missing key return an empty string rather than throwing.
/// </summary>
public class ResourceManager
{
	private const string TAP_TO_SEE = "tap_to_see";
	private const string TAP_TO_SEE_VARIATION = "tap_to_see_variation";
	private const string CLICK_TO_SEE = "click_to_see";
	private const string CLICK_TO_SEE_VARIATION = "click_to_see_variation";

	private const string BASE_PATH = "lang";
	private const string WEB = "web";
	private const string DEVICE = "dev";

	private static string lang = "en";
	private static string platform = DEVICE;

	public static Dictionary<string, string> stringsDictionary = new Dictionary<string, string>();
	public static Dictionary<string, string> spritesDictionary = new Dictionary<string, string>();

	public static void Init()
	{
		SetLangAndPlatform();
		LoadStrings();
		LoadSprites();
	}

	/// <summary>
	/// Always sets "en" and the device platform, so paths resolve under lang/en/ and lang/en/dev/.
	/// </summary>
	private static void SetLangAndPlatform()
	{
		lang = "en";
		platform = DEVICE;
	}

	private static void LoadStrings()
	{
		LoadBaseLangStrings();
		LoadPlatformLangStrings();
	}

	private static void LoadBaseLangStrings()
	{
		string path = BASE_PATH + "/" + lang + "/" + lang;
		LoadConfig(path);
	}

	private static void LoadPlatformLangStrings()
	{
		string path = BASE_PATH + "/" + lang + "/" + platform + "/" + lang;
		LoadConfig(path);
	}

	private static string LoadResourcePrefabPath(string prefabName)
	{
		// For example, prefab "Foo" resolves to "lang/en/dev/Foo" under Resources.
		string path = BASE_PATH + "/" + lang + "/" + platform + "/" + prefabName;
		return path;
	}

	private static void LoadSprites()
	{
		if (platform == WEB)
		{
			spritesDictionary[ResourceConstants.ON_CARD_TEXT] = ResourceManager.CLICK_TO_SEE;
			spritesDictionary[ResourceConstants.ON_CARD_TEXT_VARIATION] = CLICK_TO_SEE_VARIATION;
		}
		else
		{
			spritesDictionary[ResourceConstants.ON_CARD_TEXT] = ResourceManager.TAP_TO_SEE;
			spritesDictionary[ResourceConstants.ON_CARD_TEXT_VARIATION] = TAP_TO_SEE_VARIATION;
		}
	}

	private static string Get(string key)
	{
		if (stringsDictionary.ContainsKey(key))
		{
			return stringsDictionary[key];
		}

		return string.Empty;
	}

	/// <summary>
	/// Each parameter is itself treated as a key and replaced in place in the array with its
	/// looked-up text, so a caller's array is changed. For example, with "k" mapped to "{0} chips"
	/// and "a" mapped to "5", Get("k", "a") returns "5 chips".
	/// </summary>
	public static string Get(string key, params string[] param)
	{
		string text = Get(key);
		for (int i = 0; i < param.Length; i++)
		{
			param[i] = Get(param[i]);
		}

		return string.Format(text, param);
	}

	public static string GetSpriteName(string key)
	{
		if (spritesDictionary.ContainsKey(key))
		{
			return spritesDictionary[key];
		}

		return string.Empty;
	}

	public static GameObject LoadPrefab(string prefabName)
	{
		GameObject prefab = Resources.Load<GameObject>(LoadResourcePrefabPath(prefabName));
		return prefab;
	}

	private static void LoadConfig(string path)
	{
		TextAsset jsonStringData = Util.LoadJsonFromText(path);
		JsonData data = JsonMapper.ToObject(jsonStringData.text);
		// Every value in the file must be a string for this mapping. Entries are merged, so later
		// files override earlier ones.
		Dictionary<string, string> config = JsonMapper.ToObject<Dictionary<string, string>>(data.ToJson());

		foreach (var item in config)
		{
			stringsDictionary[item.Key] = item.Value;
		}

	}
}
