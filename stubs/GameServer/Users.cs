// The game server stand-in (plain, not the real server): player records and the level table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class LevelRow
	{
		public int Level;
		public double StartingBal, Boot, MaxChaal, PotLimit, InviteChips, DailyBonus;
		public string Title;

		public JsonObject ToJson()
		{
			return new JsonObject { ["level"] = Level, ["startingBal"] = StartingBal, ["bootAmount"] = Boot, ["maxChaal"] = MaxChaal,
				["potLimit"] = PotLimit, ["maxDailyInviteChips"] = InviteChips, ["maxDailyBonus"] = DailyBonus, ["title"] = Title };
		}
	}

	/// <summary>One player as the server keeps it; ToJson gives the user object of protocol §5.</summary>
	public class UserRecord
	{
		public string Uid, Snuid, DeviceId, FacebookId, Token, Name, LastName = "", Pic, Gender = "", Email = "", Locale = "";
		public int Nid, Level = 1, HandsWon, HandsPlayed, Sessions, Jtps;
		/// <summary>Games won before this leaderboard week.</summary>
		public int WeekBase;
		public double Chips, ChipsLost, ChipsWon, BiggestPot, MigrateBonus, InviteChipsToday;
		public bool Payer;
		public string StatsType = "new";
		public long Created, LastPaid, StarterPaid, LastLottery, NextLottery, Updated, LastBonus, LastSeen, InviteDay;
		public JsonNode BestHand;
		public JsonObject Variations = new JsonObject();
		public JsonObject Insurance;
		/// <summary>Unclaimed leaderboard prize (a multiple of the daily bonus), or null.</summary>
		public JsonObject ClaimPrize;
		public Dictionary<string, double> Flags = new Dictionary<string, double>();
		public Dictionary<string, int> Gifts = new Dictionary<string, int>();
		public Dictionary<string, int> FreeGifts = new Dictionary<string, int>();
		public List<string> Friends = new List<string>();
		public List<string> Muted = new List<string>();
		/// <summary>Table invites waiting for getInvite (InviteMsg JSON text).</summary>
		public List<string> Invites = new List<string>();
		public List<string> Tickets = new List<string>();
		public Dictionary<string, long> FbCooldowns = new Dictionary<string, long>();

		public string FullName { get { return (Name + " " + LastName).Trim(); } }

		/// <summary>Marks a change: the client drops user objects older than the last one it applied.</summary>
		public void Touch()
		{
			Updated = Server.Now;
		}

		public JsonObject ToJson()
		{
			JsonObject o = new JsonObject {
				["uid"] = Uid, ["snuid"] = Snuid, ["nid"] = Nid, ["na"] = Name, ["lna"] = LastName, ["pi"] = Pic, ["lvl"] = Level,
				["cc"] = Chips, ["cl"] = ChipsLost, ["cw"] = ChipsWon, ["hw"] = HandsWon, ["hp"] = HandsPlayed, ["gs"] = Sessions,
				["bpw"] = BiggestPot, ["pay"] = Payer, ["st"] = StatsType, ["ct"] = Created, ["lpt"] = LastPaid, ["spay"] = StarterPaid,
				["llt"] = LastLottery, ["nlt"] = NextLottery, ["lu"] = Updated, ["bhe"] = BestHand == null ? null : BestHand.DeepClone(),
				["bhev"] = Variations.DeepClone(), ["flgs"] = Obj(Flags), ["gifts"] = Obj(Gifts), ["mba"] = MigrateBonus, ["jtps"] = Jtps,
			};
			JsonObject cgm = new JsonObject();
			foreach (KeyValuePair<string, int> kv in FreeGifts)
				cgm[kv.Key] = new JsonObject { ["fc"] = kv.Value };
			o["cgm"] = cgm;
			if (Insurance != null)
				o["ins"] = Insurance.DeepClone();
			return o;
		}

		/// <summary>The short profile of getuserdata.</summary>
		public JsonObject Short()
		{
			return new JsonObject {
				["uid"] = Uid, ["na"] = Name, ["pi"] = Pic, ["lvl"] = Level, ["title"] = Server.LevelOf(Level).Title, ["cc"] = Chips,
				["lbr"] = Server.GlobalRank(this), ["hw"] = HandsWon, ["hp"] = HandsPlayed, ["bpw"] = BiggestPot,
				["bhe"] = BestHand == null ? null : BestHand.DeepClone(), ["bhev"] = Variations.DeepClone(),
			};
		}

		static JsonObject Obj<T>(Dictionary<string, T> d)
		{
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, T> kv in d)
				o[kv.Key] = JsonValue.Create(kv.Value);
			return o;
		}
	}

	public static partial class Server
	{
		static List<LevelRow> levels;
		static string levelsText;
		static int guestCount = 0;

		/// <summary>The level table, read from the served LevelConfig.csv.</summary>
		public static List<LevelRow> Levels
		{
			get
			{
				string text = ConfigSource("LevelConfig.csv");
				if (levels == null || text != levelsText)
				{
					levelsText = text;
					levels = new List<LevelRow>();
					foreach (string[] c in Csv(text))
					{
						levels.Add(new LevelRow { Level = int.Parse(c[0]), StartingBal = Num(c[1]), Boot = Num(c[2]), MaxChaal = Num(c[3]),
							PotLimit = Num(c[4]), InviteChips = Num(c[5]), DailyBonus = Num(c[6]), Title = c[7] });
					}
				}
				return levels;
			}
		}

		public static LevelRow LevelOf(int level)
		{
			LevelRow row = Levels.FirstOrDefault(r => r.Level == level);
			return row != null ? row : Levels[0];
		}

		/// <summary>Rows as the client's CSVParser reads them: cells split on ',' or ';', empty cells dropped.</summary>
		public static List<string[]> Csv(string text)
		{
			return text.Split(new char[] { '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(l => l.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
		}

		public static double Num(string s)
		{
			return double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>A new player with the first level's starting chips, indexed by uid (callers add device / Facebook keys).</summary>
		public static UserRecord CreateUser(int nid, string snuid, string name, string lastName, string pic)
		{
			UserRecord u = new UserRecord();
			u.Uid = (100001 + Users.Count).ToString();
			u.Nid = nid;
			u.Snuid = snuid;
			u.Name = string.IsNullOrEmpty(name) ? "Guest" + (++guestCount) : name;
			u.LastName = lastName == null ? "" : lastName;
			u.Pic = string.IsNullOrEmpty(pic) ? BaseUrl + "pic/" + u.Uid + ".png" : pic;
			u.Level = Levels[0].Level;
			u.Chips = Levels[0].StartingBal;
			u.Created = u.LastBonus = u.LastSeen = Now;
			u.Touch();
			Users[u.Uid] = u;
			return u;
		}

		public static UserRecord Find(string uid)
		{
			UserRecord u;
			return uid != null && Users.TryGetValue(uid, out u) ? u : null;
		}

		/// <summary>Leaderboard rank among all players by games won this week (1 = first).</summary>
		public static int GlobalRank(UserRecord u)
		{
			return Users.Values.OrderByDescending(WeekWon).ThenBy(x => x.Uid).ToList().IndexOf(u) + 1;
		}
	}
}
