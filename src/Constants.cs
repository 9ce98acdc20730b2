/*
 * Gathers shared strings, numbers and lookup tables for the game client: message keys and move
 * labels, game type codes with display names and rule texts, timing delays, storage tags, payment
 * and insurance codes, large-number magnitudes with their names, market tab labels, and message
 * templates that callers complete by concatenation or string.Format. Const members are copied into
 * each calling assembly when it is compiled, so changing one means rebuilding those callers. The
 * static readonly dictionaries and list can't be replaced, but their contents can still be changed
 * at runtime. Several tables share keys and must be edited together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//================================================================
public class Constants
{
	/// <summary>
	/// Three keys in one declaration: the message name, the main payload and an extra payload of a
	/// keyed message object.
	/// </summary>
	public const string JSON_KEY_DATA_MESSAGE = "Msg", JSON_KEY_DATA = "Data", JSON_KEY_XTRADATA = "XtraData";
	public const string BLIND						= "Blind";
	public const string PACKED						= "Packed";
	public const string SPECTATOR					= "Spectator";
	public const string CHAAL 						= "Chaal";
	public const string JOINING						="Joining";	
	public const string INVITE						="Invite";
	public const string TIP							="Tip";
	public const string SHOW						="Show";
	public const string SIDESHOW					="Sideshow";
	public const string FLEXI						="Flexi";
	public const string GIFT						="Gift";
	/// <summary>
	/// Unlike the other labels here, this value contains a space, so any exact-match comparison
	/// must include it.
	/// </summary>
	public const string BOOT						="Boot Amount";

	/// <summary>
	/// The {0} placeholder is filled by string.Format. Without an argument, the literal braces stay
	/// in the text.
	/// </summary>
	public const string GIFT_OOR_MESSAGE 			= "You dont have enough chips for a {0}!";
	public const string FLEXI_CHANGE_CARD_OOR_MESSAGE = "You dont have enough chips to change your cards!";

	//GAME_TYPES
	public const string GAME_TYPE_DEFAULT 			= "instant";
	/// <summary>
	/// Holds the same text as GAME_TYPE_DEFAULT, so a value compared against either constant
	/// matches both.
	/// </summary>
	public const string GAME_TYPE_INSTANT 			= "instant";
	public const string GAME_TYPE_MUFLI 			= "mufli";
	public const string GAME_TYPE_ONECARD 			= "onecard";
	public const string GAME_TYPE_NO_LIMITS 		= "nolimits";
	public const string GAME_TYPE_ALL_OPEN 			= "allopen";
	public const string GAME_TYPE_FOUR_CARD			= "fourcard";
	public const string GAME_TYPE_AK47 				= "ak47";
	public const string GAME_TYPE_555				= "555";
	public const string GAME_TYPE_STUD				= "stud";
	/// <summary>
	/// Not a key in GAME_TYPE_NAMES. Reading it through the indexer throws KeyNotFoundException,
	/// and TryGetValue returns false.
	/// </summary>
	public const string GAME_TYPE_PRIVATE			= "private_table";
	public const string GAME_TYPE_ALL_BLIND			= "allblind";
	public const string GAME_TYPE_FLEXI				= "flexi";
	public const string GAME_TYPE_HUKAM				= "hukam";
	public const string GAME_TYPE_HIGH_LOW_SPLIT	= "highlow";
	public const string GAME_TYPE_JUMP				= "jump";
    /// <summary>
    /// A display label, separate from the private_table code above. Text compared with one will not
    /// match the other.
    /// </summary>
    public const string PRIVATE_TABLE                               = "PRIVATE TABLE";

	/// <summary>
	/// Maps each game type code to its lobby label. The code is the key, so a code may appear only
	/// once. The 'allblind' code shows as "Blind" and 'instant' shows as "Regular". Both key and
	/// label comparisons are case-sensitive.
	/// </summary>
	public static readonly Dictionary<string, string> GAME_TYPE_NAMES = new Dictionary<string, string>
	{
		{GAME_TYPE_INSTANT, "Regular"},
		{GAME_TYPE_MUFLI, "Mufli"},
		{GAME_TYPE_ONECARD, "One Card"}, 
		{GAME_TYPE_NO_LIMITS, "No Limits"},
		{GAME_TYPE_ALL_OPEN, "All Open"},
		{GAME_TYPE_FOUR_CARD, "Four Card"},
		{GAME_TYPE_AK47, "AK47"},
		{GAME_TYPE_555, "555"},
		{GAME_TYPE_STUD, "Stud"},
		{GAME_TYPE_ALL_BLIND, "Blind"},
		{GAME_TYPE_FLEXI, "Flexi"},
		{GAME_TYPE_HUKAM, "Hukam"},
		{GAME_TYPE_HIGH_LOW_SPLIT, "High Low Split"},
		{GAME_TYPE_JUMP, "Jump"},
	};

        
        /// <summary>
        /// A uint, so a negative value can't be stored here. Checks that compare a level against 66
        /// must decide for themselves whether 66 itself is allowed.
        /// </summary>
        public const uint MAX_ALLOWED_LEVEL = 66;
	// Contants related to time
	public const uint 	TIME_ONEDAY_SECS 		= 60*60*24;
	/// <summary>
	/// Compile-time products: one day is 86400, one hour 3600 and one minute 60. All are uint, so
	/// adding them to a signed value promotes the arithmetic.
	/// </summary>
	public const uint 	TIME_ONEHOUR_SECS 		= 60*60;
	public const uint 	TIME_ONEMINUTE_SECS 	= 60;
	/// <summary>
	/// These float delays carry no unit here. Their meaning depends on how the timing code that
	/// reads them uses them.
	/// </summary>
	public const float	SIDESHOW_ANIM_DELAY		= 2.0f;
	public const float	WIN_ANIM_DELAY			= 3.0f;
	public const float 	GAME_SELECT_SEAT		= 15.0f;
	public const float	DELAY_COLLECTING_BOOT_AMT = 0.5f;
    public const float	DEALING_CARDS_DELAY = 2.0f;
	public const float	LCB_SOUND_DELAY			= 1.0f;

	/// <summary>
	/// A finite double about one decimal order below double.MaxValue. Comparisons and sums with it
	/// behave like ordinary numbers rather than infinity, unless a total grows past
	/// double.MaxValue.
	/// </summary>
	public const double NO_LIMIT_POT = 1.7976931348623158e+307;


	/// <summary>
	/// All eight tags share the "mysql." prefix followed by a table word, so code that splits on
	/// the dot gets the same first part for each.
	/// </summary>
	public const string TAG_USER 			= "mysql.users";
	public const string TAG_COUNT			= "mysql.count";		// Store DAU count
	public const string TAG_DAU 			= "mysql.dau";			// Store DAU specifics
	public const string TAG_INSTALL 		= "mysql.install";
	public const string TAG_MESSAGE   		= "mysql.message";	// Store messages for events
	public const string TAG_ASSOC 			= "mysql.associate";	// Store associate and invitation specific details
	public const string TAG_ECONOMY 		= "mysql.economy";		// Store economic details
	public const string TAG_PAYMENT 		= "mysql.payment";		// Store paymant details

	// Test Account Constants
	public const string VIRAT_KOHLI 	= "virat";
	/// <summary>
	/// Account identifiers for testing. One of them uses mixed case, so a case-sensitive match must
	/// use it exactly as written.
	/// </summary>
	public const string ANUSHKA_SHARMA = "anushka";
	public const string NARENDRA_MODI  = "naMo";
	public const string SALMAN_KHAN  = "salman";
	public const string SHARUKH_KHAN  = "sharukh";
	public const string BARRACK_OBAMA = "obama";

	// Payment Constants
	public const string PAYMENT_MODE_TWICE_IS_NICE 		= "tin";
	/// <summary>
	/// "buy chips" contains a space, while the other modes are single words.
	/// </summary>
	public const string PAYMENT_MODE_SALE				= "sale";
	public const string PAYMENT_MODE_NORMAL				= "buy chips";

	// Rateus support Constants
	public const int RATE_US_FLOW_DEFAULT_COUNT = 2;
	/// <summary>
	/// Plain ints, so any counter compared with them starts and resets wherever the calling code
	/// decides.
	/// </summary>
	public const int RATE_US_FLOW_DECLINE_COUNT = 3;
	/// <summary>
	/// A const true, so checks against it always pass until the value is edited and the callers are
	/// rebuilt.
	/// </summary>
	public const bool SHOW_RATEUS = true;

	// Shoppe apis Server Synch status table Constants
	public const double ATTEMPT_PURCHASE_PRODUCT = 99999;

	/// <summary>
	/// Key names for content versions. Only the IAP key ends in a "_v1" suffix, so renaming it
	/// gives a key that no longer matches the old one.
	/// </summary>
	public const string LATEST_CONTENT_VERSION			= "Latest_Client_Content";
	public const string LATEST_IAP_VERSION				= "Latest_Client_IAP_Content_v1";
	public const string LATEST_GIFT_VERSION				= "Latest_Client_Gift_Content";
	public const string LATEST_GIFT_PRICE_VERSION		= "Latest_Client_Gift_Price_Content";
	public const string LATEST_LOTTERY_JSON_VERSION		= "Latest_Lottery_Json_Content";

	//Notification Constants
	public const int DEFAULT_PT_LEVEL_LIMIT = 5;

	//Insurance Constants
	public const int GAME_BASED_INSURANCE = 1;
	/// <summary>
	/// Pairs with the game-based code 1 above, and the two values are the only insurance kinds
	/// defined here.
	/// </summary>
	public const int TIME_BASED_INSURANCE = 2;

	public const double STARTER_PACK_BLINK_FACTOR = 0.5; //Expressed in numbers, means a float number greater than 0.0 and less than 1.0

	/// <summary>
	/// Both ids are strings, so matching is textual: "100" and "1" differ, and "01" would not equal
	/// "1".
	/// </summary>
	public const string DEALER_DANCE_ID_TEMP = "100"; //temporary change 
	public const string DEALER_DANCE_ID = "1";

	public const double MILLION = 1000000;             // 1E6
	public const double BILLION = 1000000000;        // 1E9
	public const double TRILLION = 1000000000000;       // 1E12
	public const double QUADRILLION = 1000000000000000;       // 1E15

	/// <summary>
	/// Continues the powers of ten up to 1e42, each step a factor of 1000. Doubles hold powers of
	/// ten exactly only up to 1e22, so SEPTILLION and every larger constant is the nearest double,
	/// not an exact integer.
	/// </summary>
	public const double QUINTILLION = 1000000000000000000;
	/// <summary>
	/// 1e21 is larger than ulong.MaxValue (about 1.8e19). Without the .0 suffix the integer literal
	/// would not compile, and the suffix makes every literal from here on a double.
	/// </summary>
	public const double SEXTILLION = 1000000000000000000000.0;
	public const double SEPTILLION = 1000000000000000000000000.0;
	public const double OCTILLION = 1000000000000000000000000000.0;
	public const double NONILLION = 1000000000000000000000000000000.0;
	public const double DECILLION = 1000000000000000000000000000000000.0;
	public const double UNIDECILLION = 1000000000000000000000000000000000000.0;
	public const double DUODECILLION = 1000000000000000000000000000000000000000.0;
	public const double TREDECILLION = 1000000000000000000000000000000000000000000.0;

    /// <summary>
    /// The forward tab-to-label map. MARKET_UI_TAB_NAMES_REVERSE holds the same pairs inverted, so
    /// a tab added or renamed in one must change in the other, or a round trip fails with
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<MarketTab, string> MARKET_UI_TAB_NAMES = new Dictionary<MarketTab, string>
	{
		{MarketTab.BUYCHIPSTAB, "Buy Chips"},
		{MarketTab.FREECHIPSTAB, "Free Chips"},
		{MarketTab.INSURANCETAB, "Insurance"},
        {MarketTab.STARTERPACKTAB, "Starter Pack"},
    };

	/// <summary>
	/// Label-to-tab lookup using the default case-sensitive string comparer. "buy chips" would not
	/// find BUYCHIPSTAB.
	/// </summary>
	public static readonly Dictionary<string, MarketTab> MARKET_UI_TAB_NAMES_REVERSE	= new Dictionary<string, MarketTab>
    {
        { "Buy Chips", 	MarketTab.BUYCHIPSTAB },
        { "Free Chips", MarketTab.FREECHIPSTAB },
        { "Insurance",	MarketTab.INSURANCETAB },
        { "Starter Pack",	MarketTab.STARTERPACKTAB },
    };

	/// <summary>
	/// Names for the thirteen magnitudes above, one per numeric constant in the same order from
	/// MILLION to TREDECILLION.
	/// </summary>
	public const string MILLION_STR			= "Million";
	public const string BILLION_STR			= "Billion";
	public const string TRILLION_STR		= "Trillion";
	public const string QUADRILLION_STR		= "Quadrillion";

	public const string QUINTILLION_STR   = "Quintillion";
	public const string SEXTILLION_STR    = "Sextillion";
	public const string SEPTILLION_STR	  = "Septillion";
	public const string OCTILLION_STR     = "Octillion";
	public const string NONILLION_STR     = "Nonillion";
	public const string DECILLION_STR     = "Decillion";
	public const string UNIDECILLION_STR  = "Unidecillion";
	public const string DUODECILLION_STR  = "Duodecillion";
	public const string TREDECILLION_STR  = "Tredecillion";

	/// <summary>
	/// A verbatim array with one entry for each of the fourteen codes in GAME_TYPE_NAMES, keyed by
	/// 'name'. Each entry sets a prefab, heading, four descriptions, an image path under hand_ranks
	/// and a lobby label. Single quotes avoid doubling quote marks inside the verbatim string, so
	/// the parser must accept single-quoted keys and values. In every entry, the number word in the
	/// prefab name (No, One, Two, Four) matches how many description fields are non-empty.
	/// </summary>
	public const string VARIATION_DATA  = @"[
										{
											'name': 'instant',
								    		'prefab': 'handRankOneStatement',
								    		'heading': 'HAND RANKS',
								    		'description':'Highest hand wins. Ranking from High to Low',
								    		'description2': '',
								    		'description3': '',
								    		'description4': '',

								    		'image': 'hand_ranks/hand_rank',
								    		'lobbytext':'INSTANT PLAY'
							    		},
							    		{
							    			'name': 'mufli',
							    			'prefab': 'handRankTwoStatement',
							    			'heading': 'MUFLI RULES',
							    			'description': 'Lowest hand wins. Ranking from Low to High',
							    			'description2': 'If you have nothing, great you win!',
							    			'description3': '',
								    		'description4': '',

							    			'image': 'hand_ranks/hand_rank_mufli',
							    			'lobbytext':'MUFLI'
							    		},
							    		{
							    			'name': 'onecard',
							    			'prefab': 'handRankNoStatement',
							    			'heading': 'ONE CARD RULES',
							    			'description': '',
							    			'description2': '',
							    			'description3': '',
								    		'description4': '',

							    			'image': 'hand_ranks/hand_rank_onecard',
							    			'lobbytext':'ONE CARD'
							    		},
							    		{
							    			'name': 'nolimits',
							    			'prefab': 'handRankTwoStatement',
							    			'heading': 'NO LIMIT RULES',
							    			'description': 'No Max Pot Limit, Highest Hand Wins.',
							    			'description2': 'Ranking From High To Low.',
							    			'description3': '',
								    		'description4': '',

							    			'image': 'hand_ranks/hand_rank',
							    			'lobbytext':'NO LIMIT'
							    		},
							    		{
							    			'name': 'allopen',
							    			'prefab': 'handRankTwoStatement',
							    			'heading': 'ALL OPEN RULES',
							    			'description': 'Highest hand wins. Ranking from High to Low',
							    			'description2': 'You can see everyones cards, except yours!',
							    			'description3': '',
								    		'description4': '',

							    			'image': 'hand_ranks/hand_rank',
							    			'lobbytext':'ALL OPEN'
							    		},
							    		{
							    			'name': 'stud',
							    			'prefab': 'handRankOneStatement',
							    			'heading': 'STUD RULES',
							    			'description': 'Highest hand wins. Ranking from High to Low',
							    			'description2': '',
							    			'description3': '',
								    		'description4': '',

							    			'image': 'hand_ranks/hand_rank',
							    			'lobbytext':'STUD'
							    		},
							    		{
							    			'name': '555',
							    			'prefab': 'handRankFourStatement',
							    			'heading': '555 RULES',
							    			'description': 'The player with cards closest to 555 wins.',
							    			'description2': 'Ace is assumed to be 1.',
							    			'description3': 'King, Queen and Jack are assumed to be 0.',
							    			'description4': 'Incase of tie high card wins.',

							    			'image': 'hand_ranks/hand_rank_555',
							    			'lobbytext':'555'
							    		},
							    		{
				               				'name': 'ak47',
				              			    'prefab': 'handRankTwoStatement',
				              			    'heading': 'AK47 RULES',
				              			    'description': 'Highest hand wins. Ranking from High to Low.',
				              			    'description2': 'Ace, King, 4 and 7 are all Jokers!',
				              			    'description3': '',
								    		'description4': '',

				              			    'image': 'hand_ranks/hand_rank',
				              			    'lobbytext':'AK 47'
				             			},
				             			{
				               				'name': 'fourcard',
				              			    'prefab': 'handRankTwoStatement',
				              			    'heading': 'FOUR CARD RULES',
				              			    'description': 'Highest hand wins. Ranking from High to Low.',
				              			    'description2': 'Best of 3 Cards Considered.',
				              			    'description3': '',
								    		'description4': '',

				              			    'image': 'hand_ranks/hand_rank',
				              			    'lobbytext':'FOUR CARD'
										},
										{
											'name': 'allblind',
											'prefab': 'handRankTwoStatement',
											'heading': 'BLIND RULES',
											'description': 'Highest hand wins. Ranking from High to Low.',
											'description2': 'Only Blind No Chaal!',
											'description3': '',
											'description4': '',

											'image': 'hand_ranks/hand_rank',
											'lobbytext':'BLIND'
										},
										{
											'name': 'flexi',
											'prefab': 'handRankTwoStatement',
											'heading': 'FLEXI RULES',
											'description': 'Highest hand wins. Ranking from High to Low.',
											'description2': 'Hit flexi button to get new set of cards.',
											'description3': '',
											'description4': '',

											'image': 'hand_ranks/hand_rank',
											'lobbytext':'FLEXI'
										},
										{
											'name': 'hukam',
											'prefab': 'handRankTwoStatement',
											'heading': 'HUKAM RULES',
											'description': 'Highest hand wins. Ranking from High to Low.',
											'description2': 'Community card is joker.',
											'description3': '',
											'description4': '',

											'image': 'hand_ranks/hand_rank',
											'lobbytext':'HUKAM'
										},
										{
											'name': 'highlow',
											'prefab': 'handRankTwoStatement',
											'heading': 'HIGH LOW SPLIT RULES',
											'description': 'Pot is split between Best & Worst Hand.',
											'description2': 'Ranking from High to Low.',
											'description3': '',
											'description4': '',

											'image': 'hand_ranks/hand_rank',
											'lobbytext':'HIGH LOW'
										},
						    		    {
						    		    	'name': 'jump',
						    		    	'prefab': 'handRankTwoStatement',
						    		    	'heading': 'NO LIMIT RULES',
						    		    	'description': 'No Max Pot Limit, Highest Hand Wins.',
						    		    	'description2': 'Ranking From High To Low.',
						    		    	'description3': '',
								    		'description4': '',

						    		    	'image': 'hand_ranks/hand_rank',
						    		    	'lobbytext':'JUMP'
						    		    }

						    		    
						    		  ]"; 
    /// <summary>
    /// Four uint values in a List, so Contains is a linear scan. The list reference is fixed, but
    /// any caller can add or remove items.
    /// </summary>
    public static readonly List<uint> JOKERLIST 						= new List<uint>{1, 4, 7, 13}; 
	/// <summary>
	/// Points at the 555 code, not at GAME_TYPE_DEFAULT ('instant'), so the two defaults differ.
	/// </summary>
	public const string DEFAULT_VARIATION		= GAME_TYPE_555;

	/// <summary>
	/// Each template starts with a space and is appended directly after the sender's name. The
	/// longer variant adds a suffix naming the game.
	/// </summary>
	public const string INVITATION_SKELETON 	=" has invited you to a table";
	public const string INVITATION_SKELETON_FB 	=" has invited you to a table in Real Teen Patti";

	public const string PRIVATE_INVITATION_SKELETON = " has invited you to a Private Table";
	public const string PRIVATE_INVITATION_SKELETON_FB = " has invited you to a Private Table in Real Teen Patti";
	public const string PRIVATE_LOCK_STNDRD_END_MESSAGE = " next game onwards.";
	/// <summary>
	/// The \n splits the notice onto two lines, so the sender's name and verb stay together on the
	/// first line.
	/// </summary>
	public const string PRIVATE_LOCK_MESSAGE_PARAM_DECR = " has decreased \n the stakes next game onwards.";
	public const string PRIVATE_LOCK_MESSAGE_PARAM_INCR = " has increased \n the stakes next game onwards.";
	/// <summary>
	/// Includes a bracketed hex color tag closed by [-], which only renders as color if the text
	/// display interprets that markup. The text ends at "to" with no trailing space.
	/// </summary>
	public const string PRIVATE_LOCK_MESSAGE_GAME_CHANGE = " has changed \n[00FE00]Teen Patti Type[-] to";
	/// <summary>
	/// Starts with a space so it can be appended straight after a game type label.
	/// </summary>
	public const string TEEN_PATTI = " TEEN PATTI";
	/// <summary>
	/// Ends with a line break, and the end part starts with one, so anything placed between them
	/// sits on its own line.
	/// </summary>
	public const string PRIVATE_STAKE_HIGH_WARNING_START = "The Stakes You Set Are Very High It Could Lead To\n";
	public const string PRIVATE_STAKE_HIGH_WARNING_END = "\nGetting Kicked Out";
	
	/// <summary>
	/// Starts with a space so the requester's name can be joined directly in front.
	/// </summary>
	public const string DANCE_INFO_BOX_MESSAGE_SKELETON = " has asked the dealer to dance";
		
	public const string GAME_START_WAIT_MESSAGE = "Syncing with Players ...";
	public const string INSURANCE_SKELETON_MSG	=" Has Been Refunded As Part Of Insurance Policy";
	public const string FB_CONNECT_MESSAGE 		= "Connect to Facebook And Get {0} Chips As Bonus!";
	/// <summary>
	/// The one-parameter and two-parameter templates are filled by string.Format, so the argument
	/// count must cover every placeholder, or formatting throws.
	/// </summary>
	public const string EXISTING_INSURANCE_TEMPLATE_ONEPARAM 	="You have insurance cover for {0}";
	public const string EXISTING_INSURANCE_TEMPLATE_TWOPARAMS 	="You have insurance cover for {0}  followed by insurance for {1} .";
	/// <summary>
	/// Plain fixed texts shown as-is, with no placeholders to fill.
	/// </summary>
	public const string CANNOT_CREATE_NEWTABLE_MSG = "Only one table available";
	public const string RECONNECT_NEWTABLE_MSG = "Bad connectivity. Joining a new table";
	public const string CANNOT_JUMP_MSG = "Cant jump, only one table available";
	
}
