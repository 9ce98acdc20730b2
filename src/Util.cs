/*
 * The scale and card tables are read-only, so these static helpers keep no mutable state of their
 * own and work through PlayerPrefs, WWW, Resources and the logging and tween libraries. Request
 * signing and sending share one convention, a SortedDictionary of fields, so GetHash, BuildURL and
 * BuildPostRequest walk the same keys in the same order. DoPost and DownloadFile are coroutines
 * that do nothing until a MonoBehaviour starts them, and they report only through their callback.
 * Amount formatting walks SCALES and SCALE_NAMES together, so the two arrays must keep the same
 * length and order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using DG.Tweening;

/// <summary>
/// Shared helpers: logging, JSON values, preferences, requests, time, amounts, cards and UI.
/// </summary>
public static class Util
{
	public enum AmtConvType
	{
		CHIPS = 5
	}

	/// <summary>
	/// The time helpers add to or subtract from this UTC instant to convert between DateTime and
	/// seconds.
	/// </summary>
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// Largest first; the last scale (thousands) is written as a "K" suffix.
	private static readonly double[] SCALES = { Constants.TREDECILLION, Constants.DUODECILLION, Constants.UNIDECILLION,
		Constants.DECILLION, Constants.NONILLION, Constants.OCTILLION, Constants.SEPTILLION, Constants.SEXTILLION,
		Constants.QUINTILLION, Constants.QUADRILLION, Constants.TRILLION, Constants.BILLION, Constants.MILLION, 1000 };
	/// <summary>
	/// Index-matched with SCALES: entry i names the divisor SCALES[i].
	/// </summary>
	private static readonly string[] SCALE_NAMES = { Constants.TREDECILLION_STR, Constants.DUODECILLION_STR, Constants.UNIDECILLION_STR,
		Constants.DECILLION_STR, Constants.NONILLION_STR, Constants.OCTILLION_STR, Constants.SEPTILLION_STR, Constants.SEXTILLION_STR,
		Constants.QUINTILLION_STR, Constants.QUADRILLION_STR, Constants.TRILLION_STR, Constants.BILLION_STR, Constants.MILLION_STR, "K" };

	/// <summary>
	/// Indexed by card value: index 0 is unused, 1 is the ace and 11 to 13 are the face cards.
	/// </summary>
	private static readonly string[] CARD_VALUES = { "", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };

	#region Logging
	// Each line is also queued for the remote log (flag log_remote), which uploads it in batches.
	public static void Log(string message)
	{
		Debug.Log(message);
		LogRemoteManager.Instance.QueueMessage(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
		LogRemoteManager.Instance.QueueMessage(message);
	}

	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
		LogRemoteManager.Instance.QueueMessage(message);
	}

	public static void LogException(Exception e)
	{
		// Writes the full exception text to the console only and, unlike the three methods above,
		// queues nothing for the remote log.
		Debug.LogError(e.ToString());
	}
	#endregion

	#region JSON
	/// <summary>
	/// Reads a JSON number of any kind; null gives 0 and any other JSON type throws InvalidCastException.
	/// </summary>
	public static double GetDoubleFromJsonData(JsonData value)
	{
		if (value == null)
			return 0;
		switch (value.GetJsonType())
		{
			case JsonType.Int: return (int)value;
			case JsonType.Long: return (long)value;
			default: return (double)value;
		}
	}

	public static long GetLongFromJsonData(JsonData value)
	{
		// Long values are read directly, because the double path would lose precision above 2^53;
		// Int and Double values go through GetDoubleFromJsonData, so 3.9 becomes 3 and null gives
		// 0.
		if (value != null && value.GetJsonType() == JsonType.Long)
			return (long)value;
		return (long)GetDoubleFromJsonData(value);
	}

	public static ulong GetULongFromJsonData(JsonData value)
	{
		return (ulong)GetLongFromJsonData(value);
	}

	public static bool GetBoolFromJsonData(JsonData value)
	{
		// A JSON value that is not boolean makes the LitJson cast throw InvalidCastException.
		return value != null && (bool)value;
	}

	/// <summary>
	/// The socket message text {"Msg":int,"Data":…,"XtraData":…}.
	/// </summary>
	public static string ConstructJsonMessage(Message msg, object data, object xtraData = null)
	{
		Dictionary<string, object> message = new Dictionary<string, object>();
		// The enum is sent as its integer value, not its name.
		message["Msg"] = (int)msg;
		message["Data"] = data;
		// A missing extra payload is sent as an empty string rather than JSON null.
		message["XtraData"] = xtraData ?? string.Empty;
		return JsonMapper.ToJson(message);
	}
	#endregion

	#region Preferences
	public static bool GetPreferenceAsBool(string key, bool defaultVal = false)
	{
		// Stored as 1 or 0; any non-zero int reads back as true.
		return PlayerPrefs.GetInt(key, defaultVal ? 1 : 0) != 0;
	}

	public static void SetPreferenceAsBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		// Every setter calls Save, so the change is written to disk at once instead of when the
		// app quits.
		PlayerPrefs.Save();
	}

	public static int GetPreferenceAsInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public static void SetPreferenceAsInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	public static ulong GetPreferenceAsLong(string key)
	{
		ulong value;
		// PlayerPrefs has no 64-bit integer type, so the value is kept as decimal text; text that
		// is missing, negative or not a number reads as 0.
		return ulong.TryParse(PlayerPrefs.GetString(key, "0"), out value) ? value : 0;
	}

	public static void SetPreferenceAsLong(string key, ulong value)
	{
		SetPreferenceAsString(key, value.ToString());
	}

	public static string GetPreferenceAsString(string key, string defaultVal)
	{
		return PlayerPrefs.GetString(key, defaultVal);
	}

	public static void SetPreferenceAsString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	public static void DeletePreference(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}
	#endregion

	#region Network
	/// <summary>
	/// Posts the form and calls back with "success" and the parsed reply, or with the error text and
	/// null.
	/// </summary>
	public static IEnumerator DoPost(string url, WWWForm form, Action<string, JsonData> callback = null, bool logFailure = true)
	{
		WWW www = new WWW(url, form);
		yield return www;

		// A reply that downloaded but is not JSON becomes an error here, so network and parse
		// failures reach the callback the same way.
		string error = www.error;
		JsonData reply = null;
		if (string.IsNullOrEmpty(error))
		{
			try
			{
				reply = JsonMapper.ToObject(www.text);
			}
			catch (Exception e)
			{
				error = "Invalid reply: " + e.Message;
			}
		}
		if (!string.IsNullOrEmpty(error))
		{
			if (logFailure)
				LogWarning("POST " + url + " failed: " + error);
			reply = null;
		}
		if (callback != null)
			callback(string.IsNullOrEmpty(error) ? "success" : error, reply);
	}

	/// <summary>
	/// Downloads the config file named fileName (the value of runtime flag flag) from the server's
	/// config folder.
	/// </summary>
	public static IEnumerator DownloadFile(string flag, string fileName, Action<string, string> callback)
	{
		// fileName is escaped as a single path segment; flag is used only in the failure log.
		WWW www = new WWW(Globals.GetRestEndPoint() + "config/" + Uri.EscapeDataString(fileName));
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			callback("success", www.text);
		}
		else
		{
			LogWarning("Download of " + flag + " (" + fileName + ") failed: " + www.error);
			callback(www.error, null);
		}
	}

	public static string BuildURL(string baseUrl, string method, SortedDictionary<string, string> qs)
	{
		// Keys and values are escaped and joined in the dictionary's key order, and a null value
		// gives an empty parameter: base "h/", method "m" and {a:"1", b:"x y"} give
		// "h/m?a=1&b=x%20y".
		return baseUrl + method + "?" + string.Join("&", qs.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value ?? string.Empty)).ToArray());
	}

	public static WWWForm BuildPostRequest(SortedDictionary<string, string> qs)
	{
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> entry in qs)
			form.AddField(entry.Key, entry.Value ?? string.Empty);
		return form;
	}

	public static string GetHash(SortedDictionary<string, string> qs, string salt)
	{
		StringBuilder text = new StringBuilder();
		// Values are not escaped, every pair ends with '&' and the salt follows: {a:"1", b:"2"}
		// with salt S hashes "a=1&b=2&S", so any change to order or separators changes the hash.
		foreach (KeyValuePair<string, string> entry in qs)
			text.Append(entry.Key).Append('=').Append(entry.Value).Append('&');
		return Md5Sum(text.Append(salt).ToString());
	}

	public static string GetServerUrl(string relativePath)
	{
		return Globals.GetRestEndPoint() + relativePath;
	}
	#endregion

	#region Time
	public static long UnixTimeNow(int offset = 0)
	{
		// Fractional seconds are dropped and offset is in seconds, so UnixTimeNow(60) is one
		// minute ahead.
		return (long)(DateTime.UtcNow - EPOCH).TotalSeconds + offset;
	}

	public static DateTime UnixTimeStampToDateTime(double seconds)
	{
		// The result is in the device's local time, not UTC.
		return EPOCH.AddSeconds(seconds).ToLocalTime();
	}

	public static ulong ConvertToTimestamp(DateTime time)
	{
		// A DateTime of Unspecified kind is treated as local time by ToUniversalTime before the
		// subtraction.
		return (ulong)(time.ToUniversalTime() - EPOCH).TotalSeconds;
	}

	public static int DaysBetween(DateTime from, DateTime to)
	{
		// Only calendar dates count: 23:59 on one day to 00:01 the next gives 1, and a to earlier
		// than from gives a negative number.
		return (int)(to.Date - from.Date).TotalDays;
	}

	public static DateTime GetIstDateTime()
	{
		// Shifts UTC by 5 hours 30 minutes but leaves Kind as Utc, so calling ToLocalTime or
		// ToUniversalTime on the result would shift it again.
		return DateTime.UtcNow.AddHours(5.5);
	}

	/// <summary>
	/// The largest unit and the next one when it is not zero, e.g. "8 hours and 9 minutes".
	/// </summary>
	public static string ConvertToDuration(ulong seconds)
	{
		ulong[] sizes = { Constants.TIME_ONEDAY_SECS, Constants.TIME_ONEHOUR_SECS, Constants.TIME_ONEMINUTE_SECS, 1 };
		string[] names = { "day", "hour", "minute", "second" };
		for (int i = 0; i < sizes.Length; i++)
		{
			ulong count = seconds / sizes[i];
			if (count == 0)
				continue;
			string text = Plural(count, names[i]);
			// Only the next smaller unit is shown and the rest is dropped: with a day of 86400 and
			// an hour of 3600 seconds, 90061 gives "1 day and 1 hour" and loses the last minute
			// and second.
			ulong next = i + 1 < sizes.Length ? (seconds % sizes[i]) / sizes[i + 1] : 0;
			return next > 0 ? text + " and " + Plural(next, names[i + 1]) : text;
		}
		// Reached only when seconds is 0, which prints "0 minutes".
		return Plural(0, "minute");
	}

	public static string ConvertToGames(ulong games)
	{
		return Plural(games, "game");
	}

	private static string Plural(ulong count, string unit)
	{
		// Only a count of exactly 1 stays singular, so 0 also gets an "s".
		return count + " " + unit + (count == 1 ? string.Empty : "s");
	}
	#endregion

	#region Amounts and text
	/// <summary>
	/// Amounts with more than length digits are shortened with the scale names ("250K", "2.5 Million").
	/// </summary>
	public static string GetAbbreviatedValueForAmount(double amount, int length = 5, bool addRupeeSymbol = false, bool showDecimal = true)
	{
		string text = null;
		// The threshold is 10^length: with the default 5, 99999 prints in full and 100000 is
		// abbreviated.
		if (Math.Abs(amount) >= Math.Pow(10, length))
		{
			for (int i = 0; i < SCALES.Length && text == null; i++)
			{
				if (Math.Abs(amount) >= SCALES[i])
				{
					double value = amount / SCALES[i];
					// The sign is kept, because only the scale check uses the absolute value, and
					// the value is truncated, not rounded: with a million scale, 2567890 gives
					// 2.56789, then 256 / 100 = 2.56.
					value = showDecimal ? Math.Truncate(value * 100) / 100 : Math.Truncate(value);
					// Invariant culture keeps "." as the decimal point on every device, "0.##"
					// drops trailing zeros (2.50 shows as "2.5"), and only the last scale goes on
					// without a space, so 250000 becomes "250K".
					text = value.ToString("0.##", CultureInfo.InvariantCulture) + (i == SCALES.Length - 1 ? SCALE_NAMES[i] : " " + SCALE_NAMES[i]);
				}
			}
		}
		if (text == null)
			text = GetFullAmount(amount);
		return addRupeeSymbol ? "\u20B9" + text : text;
	}

	public static string GetAbbreviatedValueForAmountAC(double amount, int length = 5)
	{
		return GetAbbreviatedValueForAmount(amount, length, false, true);
	}

	/// <summary>
	/// The no-limit value (Constants.NO_LIMIT_POT and above) gives "∞".
	/// </summary>
	public static string GetAbbreviatedValueForAmountWithInfinity(double amount, int length, bool addRupeeSymbol)
	{
		if (amount >= Constants.NO_LIMIT_POT)
			return "\u221E";
		return GetAbbreviatedValueForAmount(amount, length, addRupeeSymbol, true);
	}

	public static string GetFullAmount(double amount)
	{
		// Drops the fraction toward zero and groups thousands with commas in every culture:
		// 1234567.9 gives "1,234,567".
		return Math.Truncate(amount).ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string UppercaseFirst(string s)
	{
		if (string.IsNullOrEmpty(s))
			return s;
		return char.ToUpper(s[0]) + s.Substring(1);
	}

	public static bool IsValidEmail(string text)
	{
		return !string.IsNullOrEmpty(text) && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}

	public static bool HasXWords(string text, uint count)
	{
		// A null separator array splits on any whitespace and empty entries are dropped, so "hi
		// there" counts as 2 words.
		return text != null && text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length >= count;
	}
	#endregion

	#region Cards
	public static string GetSpriteForSuitFromNguiAtlas(Suit suit)
	{
		return suit.ToString().Replace("SUIT_", "suit_").ToLower();
	}

	public static string GetSpriteForSuitValueFromNguiAtlas(uint value)
	{
		// Values 1 to 13 map through CARD_VALUES (11 gives "card_J"); 14 and above fall back to
		// the number, as in "card_14".
		return "card_" + (value < CARD_VALUES.Length ? CARD_VALUES[value] : value.ToString());
	}

	public static Color GetSpriteColorForSuit(Suit suit)
	{
		if (suit == Suit.SUIT_HEARTS || suit == Suit.SUIT_DIAMONDS)
			return Colors.COLOR_RED;
		// Every suit other than hearts and diamonds is drawn in opaque black.
		return new Color(0f, 0f, 0f, 1f);
	}
	#endregion

	#region UI
	public static void SetActive(GameObject go, bool active)
	{
		if (go != null)
			go.SetActive(active);
	}

	/// <summary>
	/// Tweens the rect's alpha; a duration of 0 sets it at once.
	/// </summary>
	public static Tweener UIRectFade(UIRect rect, float duration, float alpha)
	{
		if (duration <= 0f)
			rect.alpha = alpha;
		// With zero duration the alpha is already set, and a zero-length tween is still returned
		// so callers can chain settings on it either way.
		return DOTween.To(() => rect.alpha, x => rect.alpha = x, alpha, duration);
	}

	public static Tweener UIAnchorMoveX(UIAnchor anchor, float duration, float x)
	{
		// Only x is tweened; y is read again on every step, so other changes to y during the tween
		// are kept.
		return DOTween.To(() => anchor.relativeOffset.x, v => anchor.relativeOffset = new Vector2(v, anchor.relativeOffset.y), x, duration);
	}

	/// <summary>
	/// Without c, swaps which of a and b is shown; with c, shows only c.
	/// </summary>
	public static void ToggleTab(UIWidget a, UIWidget b, UIWidget c = null)
	{
		if (c == null)
		{
			bool aShown = a.gameObject.activeSelf;
			a.gameObject.SetActive(!aShown);
			// b always takes a's old state, so two tabs that start both shown or both hidden end
			// up opposite each other.
			b.gameObject.SetActive(aShown);
		}
		else
		{
			a.gameObject.SetActive(false);
			b.gameObject.SetActive(false);
			c.gameObject.SetActive(true);
		}
	}

	public static void ToggleButtons(UIButton a, UIButton b)
	{
		string sprite = a.normalSprite;
		a.normalSprite = b.normalSprite;
		b.normalSprite = sprite;
	}

	public static bool IsSpriteValid(UISprite sprite)
	{
		return sprite != null && sprite.atlas != null && sprite.atlas.GetSprite(sprite.spriteName) != null;
	}

	public static void ChangeLayersRecursively(Transform root, string layerName)
	{
		root.gameObject.layer = LayerMask.NameToLayer(layerName);
		foreach (Transform child in root)
			ChangeLayersRecursively(child, layerName);
	}
	#endregion

	#region Resources and data
	public static TextAsset LoadJsonFromText(string resourcePath)
	{
		// The path is relative to a Resources folder and has no file extension; a missing asset
		// gives null.
		return Resources.Load<TextAsset>(resourcePath);
	}

	public static string GetResourcesFolder()
	{
		return string.Empty;
	}

	/// <summary>
	/// Lower-case hex MD5 of the UTF-8 text.
	/// </summary>
	public static string Md5Sum(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			// BitConverter writes the bytes as "AB-01-…"; removing the dashes and lower-casing
			// gives "ab01…", 32 characters for MD5.
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
		}
	}

	/// <summary>
	/// Entries are levels ("7") or ranges ("1-10"); the result is indexed by level and covers at least
	/// Constants.MAX_ALLOWED_LEVEL.
	/// </summary>
	public static bool[] LevelParser(string text, char separator)
	{
		List<int[]> ranges = new List<int[]>();
		int max = (int)Constants.MAX_ALLOWED_LEVEL;
		// For example, "1-3, 7" with ',' gives the ranges 1..3 and 7..7; entries are trimmed, and
		// a bound that is not a number makes int.Parse throw FormatException.
		foreach (string entry in text.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] bounds = entry.Trim().Split('-');
			int from = int.Parse(bounds[0]);
			int to = bounds.Length > 1 ? int.Parse(bounds[1]) : from;
			ranges.Add(new int[] { from, to });
			// The array grows past MAX_ALLOWED_LEVEL when an entry names a higher level.
			max = Math.Max(max, to);
		}
		bool[] allowed = new bool[max + 1];
		foreach (int[] range in ranges)
			for (int level = range[0]; level <= range[1]; level++)
				allowed[level] = true;
		return allowed;
	}
	#endregion
}
