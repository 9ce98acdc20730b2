using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public class User
{
	/// <summary>
	/// The user unique id
	/// </summary>
	public string uid;
	/// <summary>
	/// The user social network id
	/// </summary>
	public string snuid;
	/// <summary>
	/// The type of social network the user is connected to
	/// </summary>
	public LoginType nid;
	/// <summary>
	/// The name of the user
	/// </summary>
	public string name;
	/// <summary>
	/// The last name of the user
	/// </summary>
	public string lastName;
	/// <summary>
	/// The URL to the user's profile picture
	/// </summary>
	public string pic;
	/// <summary>
	/// The level this user has achieved
	/// </summary>
	public uint level;
	/// <summary>
	/// The amount of chips the user has for this game session.  This is populated when a new game session is started and is single round trip to the server
	/// </summary>
	public double sessionStartChips;
	/// <summary>
	/// The amount of chips the user currently has
	/// </summary>
	private double chipsCur;
	/// <summary>
	/// The largest amount of chips this user has ever won in a single pot
	/// </summary>
	private double biggestPotWon;
	/// <summary>
	/// The amount of chips this user has won
	/// </summary>
	public double chipsWon;
	/// <summary>
	/// The amount of chips the user has lost
	/// </summary>
	public double chipsLost;
	/// <summary>
	/// The amount of times the user has played a single hand
	/// </summary>
	public uint gameSessions;
	/// <summary>
	/// The amount of times the user has been dealt and played a hand
	/// </summary>
	public uint handsPlayed;
	/// <summary>
	/// The amount of times the user has won a hand
	/// </summary>
	public uint handsWon;
	/// <summary>
	/// Description of BestHandEverEntity
	/// </summary>
	public JsonData bestHandEver;
	/// <summary>
	/// Description of BestHandEverEntity
	/// </summary>
	public Dictionary<string, BestHandEverVariation> bestHandEverVariations = new Dictionary<string, BestHandEverVariation>();
	/// <summary>
	/// Contains generic works stored outside of the normal entity schema
	/// </summary>
	public Dictionary<string, double> flgs = new Dictionary<string, double>();

	public JsonData insuranceDetails;

	public List<InsuranceDetails> insuranceList;
	public InsuranceUserDetails insuranceUd;
	public List<InsuranceOuter> insuranceDetailsOuter;

	private string engagement;

	/// <summary>
	/// Timestamp in seconds when the user was first created via this system
	/// </summary>
	public ulong createdTime;
	/// <summary>
	/// Timestamp in seconds when the user last purchased something via IAP
	/// </summary>
	public ulong lastPaidTime;
	/// <summary>
	/// Timestamp in seconds when the server last updated this object (insert, update, or delete)
	/// </summary>
	public ulong lastUpdated;
	public ulong starterPayer;

	/// <summary>
	/// Time when the user was last credited with the free entry in the jackpot
	/// </summary>
	public ulong lastLotteryTime;
	/// <summary>
	/// Time when the user will be eligble for the jackpot again
	/// </summary>
	public ulong nextLotteryTime;

	public bool isPayer;
	public string statsType;

	public uint privateLevel;

	/// <summary>
	/// Various debug/misc gifts the user can receive from a BETWEEN service
	/// Key - Gift name
	/// Value - Gift Count
	/// </summary>
	public Dictionary<string, uint> gifts = new Dictionary<string, uint>();

	/// <summary>
	/// tracks users FTUE (0,1,2,3)- table,cards@0,swipe@1,slider@2,Game
	/// </summary>
	public int ftueState;
	public int insuredGames;
	public double insuredPercentage;

	public Dictionary<string, GiftConsumables> cgm;
	public JUMPTPState jtps;

	public User ()
	{
	}

	/// <summary>
	/// Wire shape of a user as the server sends it, with abbreviated keys (cc = current chips, lvl
	/// = level, lu = last updated, and so on) that Deserialize copies onto the public fields.
	/// </summary>
	private class UserTO
	{
		public string uid;
		public string snuid;
		public string na;
		public string lna;
		public string pi;
		public uint lvl;
		public uint hw;
		public LoginType nid;
		public double cc;
		public double cl;
		public double cw;
		public uint hp;
		public uint gs;
		public double bpw;
		public bool pay;
		public string st;
		public ulong ct;
		public ulong lpt;
		public ulong spay;
		public ulong llt;
		public ulong nlt;
		public JsonData bhe;
		public JsonData ins;
		public Dictionary<string, BestHandEverVariation> bhev;
		public Dictionary<string, double> flgs;
		public Dictionary<string, uint> gifts;
		public double mba;
		public double tjb;
		public int ig;
		public double iper;
		public Dictionary<string, GiftConsumables> cgm;
		public int ftue;
		public int jtps;
		public ulong lu;
		public UserTO ()
		{
		}
		
		/// <summary>
		/// Round-trips through a JSON string so LitJson maps the short server keys onto these
		/// fields by name; a key with no matching field here is not copied.
		/// </summary>
		public static UserTO ToObject (JsonData json)
		{
			UserTO to = JsonMapper.ToObject<UserTO> (json.ToJson ());
			return to;
		}
	}

	/// <summary>
	/// Deserializes the user from the server response
	/// </summary>
	/// <param name="data">Data.</param>
	public void Deserialize (JsonData data)
	{
		if (data == null) {
			return;
		}
		
		UserTO toUser = (UserTO)UserTO.ToObject (data);
		
		//Throw away the user if we have a previous version
		if (lastUpdated > toUser.lu && toUser.lu != 0) {
			return;
		}
		Util.Log ("User in Deserialize" + data.ToJson ());
		// Snapshot taken before any field changes, so DoStatsCall can send per-field deltas; Clone
		// leaves gameSessions at zero, so the session delta is the full new count.
		User oldUser = Clone ();
		
		uid = toUser.uid;
		snuid = toUser.snuid;
		nid = toUser.nid;
		name = toUser.na;
		lastName = toUser.lna;
		pic = toUser.pi;
		// Clamps the level to the number of configured levels, e.g. a server level of 52 with 50
		// configured levels is stored as 50.
		if (toUser.lvl > LevelConfigManager.LEVEL_DATA_INFO.Count) {
			level = (uint)LevelConfigManager.LEVEL_DATA_INFO.Count;
		} else {
			level = toUser.lvl;
		}
		jtps = (JUMPTPState)toUser.jtps;
		
		chipsCur = toUser.cc;
		
		chipsLost = toUser.cl;
		chipsWon = toUser.cw;
		handsWon = toUser.hw;
		handsPlayed = toUser.hp;
		gameSessions = toUser.gs;
		
		biggestPotWon = toUser.bpw;
		
		isPayer = toUser.pay;
		
		statsType = toUser.st;
		
		createdTime = toUser.ct;
		
		lastPaidTime = toUser.lpt;
		
		lastUpdated = toUser.lu;
		
		lastLotteryTime = toUser.llt;
		
		nextLotteryTime = toUser.nlt;
		
		
		bestHandEver = toUser.bhe;
		
		insuranceDetails = toUser.ins;
		bestHandEverVariations = toUser.bhev;
		starterPayer = toUser.spay;
		
		// Insurance expiry checks run only while the payload carries insurance data; a missing
		// "ins" turns them off.
		if (insuranceDetails != null) {
			insuranceUd = JsonMapper.ToObject<InsuranceUserDetails> (insuranceDetails.ToJson ());
			InsuranceManager.Instance.shouldCheckForInsuranceExpiry = true;
		} else {
			InsuranceManager.Instance.shouldCheckForInsuranceExpiry = false;
		}
		
		
		gifts = toUser.gifts;
		// Keeps gifts non-null so lookups by key do not need a null check.
		if (gifts == null) {
			gifts = new Dictionary<string, uint> ();
		}
		
		// Entries are merged into the existing map rather than replacing it, so keys absent from
		// this payload keep their old values.
		if (data ["flgs"] == null) {
			flgs = new Dictionary<string, double> ();
		} else {
			foreach (DictionaryEntry entry in (System.Collections.Specialized.IOrderedDictionary)data["flgs"]) {
				flgs [(string)entry.Key] = Util.GetDoubleFromJsonData ((JsonData)entry.Value);
			}
		}
		
		// Analytics deltas and the migration bonus are skipped while the app is in the background.
		if (!Globals.AppBackground)
		{
			DoStatsCall(oldUser,this);
			GameManager.Instance.migrateBonusGranted = toUser.mba;
		}

		cgm = toUser.cgm;
		
		GiftManager.Instance.UpdateFreeGiftMap (toUser.cgm);

		// Listeners are notified only after every field is assigned, so they see the complete new
		// state.
		NotificationManager.Instance.Notify (GameEvent.USER_UPDATE, data);
	}

	/// <summary>
	/// Clone current user
	/// </summary>
	public User Clone ()
	{
		User newUser = new User {
			uid = this.uid,
			snuid = this.snuid,
			nid = this.nid,
			name = this.name,
			lastName = this.lastName,
			pic = this.pic,
			level = this.level,
			chipsCur = this.ChipsCur,
			chipsLost = this.chipsLost,
			chipsWon = this.chipsWon,
			handsWon = this.handsWon,
			handsPlayed = this.handsPlayed,
			biggestPotWon = this.BiggestPotWon,
			isPayer = this.isPayer,
			statsType = this.statsType,
			bestHandEver = this.bestHandEver
		};
		return newUser;
		
	}
	/// <summary>
	/// Update StatsModel based on user state change.
	/// </summary>
	public void DoStatsCall(User oldUser, User newUser )
	{
		string urlParam = string.Empty;
		double change = 0;
		
		if (oldUser.chipsWon != newUser.chipsWon)
		{
			change = newUser.chipsWon - oldUser.chipsWon;
			urlParam += "&cm" + 3 + "=" + change;
		}
		
		if (oldUser.chipsLost != newUser.chipsLost)
		{
			change = newUser.chipsLost - oldUser.chipsLost;
			urlParam += "&cm" + 4 + "=" + change;
		}
		
		if (oldUser.gameSessions != newUser.gameSessions)
		{
			change = newUser.gameSessions - oldUser.gameSessions;
			urlParam += "&cm" + 6 + "=" + change;
		}
		
		if (oldUser.handsWon != newUser.handsWon)
		{
			change = newUser.handsWon - oldUser.handsWon;
			urlParam += "&cm" + 7 + "=" + change;
		}
		
		// HandsLost is uint, so subtracting a larger value wraps to a large positive number before
		// it is widened to double.
		if (oldUser.HandsLost != newUser.HandsLost)
		{
			change = newUser.HandsLost - oldUser.HandsLost;
			urlParam += "&cm" + 8 + "=" + change;
		}
		
		GoogleAnalytics.Instance.Log(urlParam);
		
		StatsManager.Instance.LogUserStats();
		
	}
	
	public double ChipsCur {
		get {
			return chipsCur;
		}
		set { chipsCur = value; }
	}
	public string Engagement {
		get {
			return engagement;
		}
		set { engagement = value; }
	}

	public double BiggestPotWon {
		get {
			return biggestPotWon;
		}
	}
	
	
	/// <summary>
	/// Derived as gameSessions minus handsWon; this is uint arithmetic and wraps around if handsWon
	/// is the larger.
	/// </summary>
	public uint HandsLost {
		get {
			return gameSessions - handsWon;
		}
	}

	public string GetCurChipsToAbreviatedString (bool playerStatus = false)
	{
		if (!playerStatus) {
			return Util.GetAbbreviatedValueForAmount (chipsCur, 5, true, true);
		}
		return Util.GetFullAmount (chipsCur);
	}
	public string GetBiggestPotWonAbreviatedString ()
	{
		return Util.GetAbbreviatedValueForAmount (biggestPotWon, 5, true, true);
	}

	/// <summary>
	/// Accepts only a positive amount the player can cover; on success the amount is also added to
	/// chipsLost, and on refusal nothing changes.
	/// </summary>
	public bool RemoveBetAmount (double amount)
	{
		if (amount > 0 && chipsCur >= amount) {
			chipsCur -= amount;
			chipsLost += amount;
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Only the presence of the "rateus" key counts; its value does not matter.
	/// </summary>
	public bool hasRatedUs ()
	{
		if (flgs != null && flgs.ContainsKey ("rateus")) {
			Util.Log ("inside user isRatedus " + flgs ["rateus"].ToString ());
			return true;
		}

		return false;
	}

	/// <summary>
	/// Always ends in Deserialize; the branches only decide which extra broadcasts and stats run. A
	/// level-up takes priority over a chip rise, which takes priority over a name or picture
	/// change.
	/// </summary>
	public void updateUserData (JsonData data)
	{

		
		Util.Log ("Update userData " + (data != null ? data.ToJson () : "null"));
		if (GiftManager.Instance != null) {
			// Price details are refreshed with the old level before deserializing, and again after
			// a level-up with the new one.
			GiftManager.Instance.UpdatePriceDetails (this.level);
		}

		// A level-up is not signalled once the level is already at the configured maximum.
		if (data != null && level != LevelConfigManager.LEVEL_DATA_INFO.Count && (uint)(int)data["lvl"] > level)
		{
			GameManager.Instance.PlayerLevelledUp = true;
			Dictionary<string, object> levelParams=new Dictionary<string, object>();
			levelParams.Add("level",level);
			Deserialize (data);
			
			if (GiftManager.Instance != null) {
				GiftManager.Instance.UpdatePriceDetails (this.level);
			}
			
			NotificationManager.Instance.Notify (GameEvent.LEVEL_CHANGED, null);
			GameManager.Instance.UpdateUserBroadcast ();
			StatsManager.Instance.LogCountStats ("game_stats", "level", "", "", "", "", level);
		} else if (data != null && Util.GetDoubleFromJsonData (data ["cc"]) > chipsCur) { 
			Deserialize (data);
			GameManager.Instance.UpdateUserBroadcast ();
		} else if( data!=null && ((data["pi"] == null ? null : data["pi"].ToString())!=pic || (data["na"] == null ? null : data["na"].ToString())!=name))
		{
			Deserialize (data);
			GameManager.Instance.UpdateUserBroadcast ();
			
		}
		else
		{
			Deserialize (data);
		}
	}

	/// <summary>
	/// Returns true only when a "TRY_IT_" + id gift key exists; a missing key throws inside the try
	/// and ends in false.
	/// </summary>
	public bool IsTryItDone (string id)
	{

		try {
			Debug.LogError ("Weird try it bug, works only if you put a debug log " + gifts ["TRY_IT_" + id]);
			return true;
		} catch (Exception e) 
		{
			
		}
		return false;
	}
	
	/// <summary>
	/// The level indexes levelsAllowed directly, so the array must hold an entry for every possible
	/// level; eligibility also needs the server time within the pack window and a non-payer.
	/// </summary>
	public bool IsEligibleForStarterPack(StarterPackItem spi){
		DateTime serverTime = Util.UnixTimeStampToDateTime(GameManager.Instance.GetServerTime());
		if(spi.levelsAllowed[level]){
			if(serverTime >= spi.startTime && serverTime <= spi.endTime){
				if(!isPayer){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True as soon as any consumable has a free count above zero; a null map means no free gifts.
	/// </summary>
	public bool HasFreeGifts(){

		if (cgm == null)
			return false;

		foreach (KeyValuePair<string, GiftConsumables> kvp in cgm) {
			
			if(kvp.Value.fc>0)
				return true;
		}
		return false;
	}

	public int GetFreeCount(string giftId)
	{
		if (cgm == null) {
			return 0;
		}
		if(cgm.ContainsKey(giftId)) {
			return cgm[giftId].fc;
		}
		return 0;
	}
}
