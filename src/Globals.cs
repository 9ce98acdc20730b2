using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Server addresses, session flags, limits and preference keys shared by the scripts.
/// </summary>
public static class Globals
{
	// The server every request goes to; its description holds the base with and without the scheme.
	public static GameServerType ServerType = GameServerType.LocalHost;

	// preference keys
	public const string FIRST_TIME_LOGIN = "first_time_login";
	public const string FIRST_TIME_LOGIN_LEADERBOARD = "first_time_login_leaderboard";
	public const string INSTANT_HB_ANIMATION = "instant_hb_animation";
	public const string SHOW_PRIVATE_STAKE_SETTINGS = "show_private_stake_settings";
	public const string SERVER_TIME_PREF = "server_time_pref";
	public const string RETENTION_PREF = "retention_pref";

	// limits
	public static int DEFAULT_INVITE_COUNT = 5;
	public static int MaxAutoPack = 2;
	public static int MaxSpectatorTurn = 2;
	public static int Message_Count = 5;

	public static bool AppBackground = false;
	public static bool Connected = true;

	public static Dictionary<GameFlags, bool> Flags = new Dictionary<GameFlags, bool>();
	public static Dictionary<StarterPackTriggerFlags, bool> StarerFlags = new Dictionary<StarterPackTriggerFlags, bool>();

	// the extra game types of the lobby, filled from flag more_variations(_override)
	public static string[] MORE_VARIATIONS = { Constants.GAME_TYPE_AK47, Constants.GAME_TYPE_NO_LIMITS, Constants.GAME_TYPE_JUMP };
	public static string VARIATION_1_NAME { get { return MORE_VARIATIONS[0]; } }
	public static string VARIATION_2_NAME { get { return MORE_VARIATIONS[1]; } }
	public static string VARIATION_3_NAME { get { return MORE_VARIATIONS[2]; } }

	// guest avatar pictures keyed by the avatar button's name
	public static Dictionary<string, string> picURL = new Dictionary<string, string>();

	static Globals()
	{
		foreach (GameFlags flag in Enum.GetValues(typeof(GameFlags)))
			Flags[flag] = false;
		Flags[GameFlags.GAME_FLAG_SET_SESSION_START_CHIPS] = true;
		foreach (StarterPackTriggerFlags flag in Enum.GetValues(typeof(StarterPackTriggerFlags)))
			StarerFlags[flag] = false;
		foreach (string name in new string[] { Constants.VIRAT_KOHLI, Constants.ANUSHKA_SHARMA, Constants.NARENDRA_MODI,
			Constants.SALMAN_KHAN, Constants.SHARUKH_KHAN, Constants.BARRACK_OBAMA })
			picURL[name] = GetRestEndPoint() + "images/avatars/" + name + ".png";
	}

	public static string GetRestEndPoint()
	{
		return ServerType.GetDescription().Split(' ')[0];
	}

	public static string GetRestEndPointNS()
	{
		return GetRestEndPoint();
	}

	public static string GameSocketEndpoint
	{
		get { return "ws://" + ServerType.GetDescription().Split(' ')[1]; }
	}

	public static bool IsDevice()
	{
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}
}
