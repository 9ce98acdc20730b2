/*
 * Collects the string keys used to read runtime flags, together with the names of downloadable
 * config files and the keys of their checksums. The class holds only constants and read-only
 * static properties, with no logic. Callers pass these names to flag lookups such as
 * RuntimeManager.GetFlag.
 */
using UnityEngine;

public class RuntimeFlags
{
	/// <summary>
	/// Each value is the exact key text sent or stored. Changing a value here changes which flag is
	/// read, not just the constant's name.
	/// </summary>
	public const string RUNTIME_FLAG_LCB_CUTOFF = "lcb_cutoff";
	public const string RUNTIME_FLAG_COMBINED_METRIC = "combined_metric";
	public const string RUNTIME_FLAG_VOW = "vow";
	public const string RUNTIME_FLAG_STATS_BATCHED = "stats_batched";
	public const string RUNTTIME_SHOW_RATEUS = "rate_us";
	public const string RUNTIME_RATEUS_MSG = "rateus_msg";
	public const string RUNTIME_RATEUS_FACTOR = "rateus_fctr_new";
	public const string RUNTIME_DANCE_PRICE_FACTOR = "dance_fctr";
	public const string RUNTIME_SHOW_MOTD = "motd_show";
	public const string RUNTIME_MOTD_FLAG = "motd_flag";
	public const string RUNTIME_MOTD_MESSAGE = "motd_msg";
	public const string RUNTIME_MOTD_URL = "motd_url";
	public const string RUNTIME_LOBBY_HB = "lobby_hb";	
	public const string RUNTIME_TABLE_INVITE_COOLDOWN = "table_invite_cooldown";	
	public const string RUNTIME_PRIVATE_TABLE_FOR_ALL = "private_table_all";
	public const string RUNTIME_CONTENT_VERSION = "runtime_cv";
	/// <summary>
	/// Each checksum key below is its file name followed by "_md5", so renaming a file means
	/// renaming its checksum key to match.
	/// </summary>
	public const string LEVEL_CONFIG_FILENAME = "LevelConfig.csv";
	public const string GIFT_CONFIG_FILENAME = "GiftConfig_v1.json";
	public const string LOTTERY_INTERVAL_FILENAME = "LotteryInterval.json";
	public const string LOTTERY_INTERVAL_MD5 = "LotteryInterval.json_md5";
	public const string GIFT_LEVEL_PRICE_FILENAME = "LevelPrice.csv";
	public const string FILENAME_MD5 = "LevelConfig.csv_md5";
	public const string FILENAME_GIFT_MD5 = "GiftConfig_v1.json_md5";
	public const string FILENAME_GIFT_PRICE_MD5 = "LevelPrice.csv_md5";
	public const string RUNTIME_SHOW_FTUE = "show_ftue";
	public const string RUNTIME_EARNING_ACTIVITY = "earning_activity";
	public const string RUNTIME_MORE_VARIATIONS = "more_variations";
	public const string RUNTIME_MORE_VARIATIONS_OVERRIDE = "more_variations_override";
	public const string RUNTIME_INSTANT_HB = "instant_hb";
	public const string TWICE_IS_NICE_ENABLED = "tinf_e";
	public const string TWICE_IS_NICE_INTERVAL = "tinf_i";
	public const string RUNTIME_SHOW_DB_AMOUNT = "show_db_amount";
	public const string RUNTIME_TIP_PRICE_FCTR = "tip_fctr";
	public const string RUNTIME_FLEXI_MODE = "flexi_to_house";	
	public const string RUNTIME_FLAG_LB_CLAIMTEXT = "lb_cl_txt";
	public const string RUNTIME_GIFT_ENABLE = "gift_enable";
	public const string RUNTIME_LEADERBOARD_ENABLE = "lb_enable";
	/// <summary>
	/// Has the same text as the "limit_lobby_buttons" literal that
	/// PrivateGameManager.CreateStakeDialog reads, so that code depends on this value staying as it
	/// is.
	/// </summary>
	public const string RUNTIME_LIMIT_LOBBY_BUTTONS = "limit_lobby_buttons";
	public const string RUNTIME_NO_LIMIT_BOOT_AMOUNTS = "new_nl_boot_amt";
	public const string RUNTIME_NO_LIMIT_MIN_BALANCES = "new_nl_min_balances";
	public const string RUNTIME_WAIT_AFTER_GAME = "wait_after_game";
	public const string RUNTIME_ENABLE_LOTTERY = "enable_lottery";
	public const string RUNTIME_ENABLE_LOTTERY_ICON = "enable_lottery_icon";
	public const string RUNTIME_ENABLE_JUMP_HB = "jump_hb";
	public const string RUNTIME_FTUE_FLOW = "ftue_flow";
	public const string RUNTIME_TOGGLE_FTUE = "toggle_ftue_andriod";
	/// <summary>
	/// The IAP names are static properties rather than const, so they are read at run time and
	/// cannot be used where a compile-time constant is required, such as a switch case label.
	/// </summary>
	public static string IAP_CONFIG_FILENAME  { get {return "IAPConfig_v1.csv"; }}

	/// <summary>
	/// This path has no file extension, unlike IAP_CONFIG_FILENAME, even though both name the same
	/// IAPConfig_v1 data.
	/// </summary>
	public static string IapTuningResourceUrl {get {return "iap_data_config/IAPConfig_v1"; }}

	public static string FILENAME_IAP_MD5  { get {return "IAPConfig_v1.csv_md5"; }}
	/// <summary>
	/// The values of this key and the next end in "_android", unlike most other flag keys here.
	/// </summary>
	public const string RUNTIME_FLAG_SHOW_INSURANCE_PACK = "insurance_android";
	public const string RUNTIME_FLAG_SHOW_STARTER_PACK = "starter_pack_android";
	public const string RUNTIME_FAST_SWITCH = "fast_switch";
	public const string STATS_SAMPLE_RATE = "stats_sample_rate";	
	public const string RUNTIME_SINGLE_SOCKET = "single_socket";
	public const string RUNTIME_RETRY_PURCHASE = "retry_pending_grant";
}
