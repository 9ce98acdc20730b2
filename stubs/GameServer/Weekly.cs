// The game server stand-in (plain, not the real server): the leaderboard week and the lottery week it keeps, and their roll-over.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>One lottery draw: the week it closed, the winning ticket and its owner, the winner's claim.</summary>
	public class LotteryWin
	{
		public string Week, Uid, Name, Pic, Ticket, Prize, Email, Phone;
		public bool Claimed;
	}

	public static partial class Server
	{
		/// <summary>Start (Unix s) of the running week; 0 until the first call.</summary>
		public static long Week;
		/// <summary>Last week's leaderboard winners (leaderboard entries), and every lottery draw, oldest first.</summary>
		public static JsonArray LeaderboardWinners = new JsonArray();
		public static List<LotteryWin> LotteryWinners = new List<LotteryWin>();
		/// <summary>Cash prizes claimed from the leaderboard: uid, email, phone, prize.</summary>
		public static List<JsonObject> CashClaims = new List<JsonObject>();
		public static readonly string[] LotteryPrizes = { "phone", "tablet", "watch" };

		static void ResetWeeks()
		{
			Week = 0;
			LeaderboardWinners = new JsonArray();
			LotteryWinners.Clear();
			CashClaims.Clear();
		}

		static long WeekStart()
		{
			long days = Now / 86400;
			return (days - (days + 3) % 7) * 86400; // 1970-01-01 was a Thursday; weeks start on Monday
		}

		/// <summary>Games won this week.</summary>
		public static double WeekWon(UserRecord u)
		{
			return u.HandsWon - u.WeekBase;
		}

		/// <summary>Prizes by rank: the first is cash, the others multiples of the daily bonus.</summary>
		static JsonArray Prizes()
		{
			return new JsonArray(
				new JsonObject { ["prize"] = 1000, ["text"] = "Claim ₹1,000 Cash", ["isCash"] = true, ["rank"] = 1 },
				new JsonObject { ["prize"] = 5, ["text"] = "5x daily bonus", ["isCash"] = false, ["rank"] = 2 },
				new JsonObject { ["prize"] = 2, ["text"] = "2x daily bonus", ["isCash"] = false, ["rank"] = 3 });
		}

		/// <summary>Before each call: once the week has turned, last week's top three get their prizes, the lottery
		/// draws one of the week's tickets, and scores and tickets start again.</summary>
		static void RollWeeks()
		{
			long start = WeekStart();
			if (Week == 0)
				Week = start;
			if (start <= Week)
				return;
			List<UserRecord> top = Users.Values.Where(x => WeekWon(x) > 0).OrderByDescending(WeekWon).ThenBy(x => x.Uid).Take(3).ToList();
			LeaderboardWinners = Ranked(top, WeekWon, null);
			for (int i = 0; i < top.Count; i++)
				top[i].ClaimPrize = (JsonObject)Prizes()[i].DeepClone();
			List<UserRecord> holders = Users.Values.Where(x => x.Tickets.Count > 0).ToList();
			List<string> tickets = holders.SelectMany(x => x.Tickets).ToList();
			if (tickets.Count > 0)
			{
				string ticket = tickets[rng.Next(tickets.Count)];
				UserRecord w = holders.First(x => x.Tickets.Contains(ticket));
				LotteryWinners.Add(new LotteryWin { Week = DateTimeOffset.FromUnixTimeSeconds(start).ToString("yyyy-MM-ddTHH:mm:ssZ"), Uid = w.Uid,
					Name = w.FullName, Pic = w.Pic, Ticket = ticket, Prize = LotteryPrize(Week) });
			}
			foreach (UserRecord u in Users.Values)
			{
				u.WeekBase = u.HandsWon;
				u.Tickets.Clear();
			}
			Week = start;
		}

		static string LotteryPrize(long week)
		{
			return LotteryPrizes[(week / (7 * 86400)) % LotteryPrizes.Length];
		}

		/// <summary>The top twenty by score, and me where I am not among them.</summary>
		static JsonArray Ranked(IEnumerable<UserRecord> users, Func<UserRecord, double> score, UserRecord me)
		{
			JsonArray a = new JsonArray();
			int rank = 0;
			foreach (UserRecord x in users.OrderByDescending(score).ThenBy(x => x.Uid))
			{
				if (++rank <= 20 || x == me)
					a.Add(new JsonObject { ["r"] = rank, ["n"] = x.Name, ["ln"] = x.LastName, ["p"] = x.Pic, ["u"] = x.Uid, ["s"] = score(x) });
			}
			return a;
		}

		static JsonObject Leaderboard(UserRecord u)
		{
			List<UserRecord> buddies = u.Friends.Select(Find).Where(x => x != null).ToList();
			buddies.Add(u);
			JsonObject info = new JsonObject { ["name"] = "week-" + Week, ["prev"] = "week-" + (Week - 7 * 86400), ["winners"] = LeaderboardWinners.DeepClone(),
				["claimMode"] = u.ClaimPrize != null, ["remainingTime"] = Week + 7 * 86400 - Now };
			if (u.ClaimPrize != null)
			{
				int rank = (int)Num(u.ClaimPrize["rank"].ToJsonString());
				JsonNode mine = LeaderboardWinners.FirstOrDefault(e => (string)e["u"] == u.Uid);
				info["claimInfo"] = new JsonObject { ["globalRank"] = rank, ["friendsRank"] = rank, ["score"] = mine == null ? 0 : Num(mine["s"].ToJsonString()),
					["prize"] = u.ClaimPrize.DeepClone(), ["firstPrize"] = Prizes()[0].DeepClone() };
			}
			return new JsonObject { ["info"] = info, ["friends"] = Ranked(buddies, WeekWon, u), ["global"] = Ranked(Users.Values, WeekWon, u),
				["chips"] = Ranked(Users.Values, x => x.Chips, u), ["prizes"] = Prizes() };
		}

		/// <summary>Chips prizes are paid at once; cash prizes need an e-mail address to get in touch.</summary>
		static JsonObject LeaderboardClaim(UserRecord u, Dictionary<string, string> f)
		{
			if (u.ClaimPrize == null)
				return Reply(ERROR);
			if ((bool)u.ClaimPrize["isCash"])
			{
				if (!F(f, "email").Contains("@"))
					return Reply(ERROR);
				CashClaims.Add(new JsonObject { ["uid"] = u.Uid, ["email"] = F(f, "email"), ["phone"] = F(f, "phone"), ["prize"] = u.ClaimPrize["prize"].DeepClone() });
			}
			else
				u.Chips += Num(u.ClaimPrize["prize"].ToJsonString()) * LevelOf(u.Level).DailyBonus;
			u.ClaimPrize = null;
			u.Touch();
			return Reply(SUCCESS, u.ToJson());
		}

		/// <summary>The lottery methods, all about the running week.</summary>
		static JsonObject Lottery(string method, UserRecord u, Dictionary<string, string> f)
		{
			switch (method)
			{
				case "getLotteryInfo":
					return Reply(SUCCESS, new JsonObject { ["sd"] = Week, ["ed"] = Week + 7 * 86400, ["lp"] = LotteryPrize(Week) });
				case "getLotteryTickets":
					return Reply(SUCCESS, string.Join(",", u.Tickets));
				case "fetchAllLotteryWinners":
					JsonArray wins = new JsonArray();
					foreach (LotteryWin w in Enumerable.Reverse(LotteryWinners))
						wins.Add(new JsonObject { ["wk"] = w.Week, ["pic"] = w.Pic, ["nm"] = w.Name, ["ln"] = w.Ticket, ["lp"] = w.Prize, ["uid"] = w.Uid, ["hc"] = w.Claimed });
					return Reply(SUCCESS, wins);
				case "getLotteryLeaders":
					// The player's own row first (rank 0 without tickets), then the ten with most tickets.
					List<UserRecord> top = Users.Values.Where(x => x.Tickets.Count > 0).OrderByDescending(x => x.Tickets.Count).ThenBy(x => x.Uid).ToList();
					JsonArray leaders = new JsonArray(LotteryLeader(u, top.IndexOf(u) + 1));
					for (int i = 0; i < top.Count && i < 10; i++)
						leaders.Add(LotteryLeader(top[i], i + 1));
					return Reply(SUCCESS, leaders);
				case "getLottery":
					if (Now < u.NextLottery)
						return Reply(LOTTERY_INVALID, u.ToJson(), "");
					string ticket = rng.Next(100000, 1000000).ToString();
					u.Tickets.Add(ticket);
					u.LastLottery = Now;
					u.NextLottery = Now + LotteryInterval() * 60;
					u.Touch();
					return Reply(SUCCESS, u.ToJson(), ticket);
				case "lotteryClaim":
					LotteryWin win = LotteryWinners.FirstOrDefault(w => w.Week == F(f, "wk") && w.Uid == u.Uid && !w.Claimed);
					if (win == null || !F(f, "email").Contains("@"))
						return Reply(ERROR);
					win.Claimed = true;
					win.Email = F(f, "email");
					win.Phone = F(f, "phno");
					return Reply(SUCCESS);
			}
			return null;
		}

		static JsonObject LotteryLeader(UserRecord u, int rank)
		{
			return new JsonObject { ["nm"] = u.FullName, ["lvl"] = u.Level, ["nt"] = u.Tickets.Count, ["rk"] = rank, ["pic"] = u.Pic };
		}

		/// <summary>Minutes between lottery tickets at the current hour in India (LotteryInterval.json).</summary>
		static int LotteryInterval()
		{
			int hour = DateTimeOffset.FromUnixTimeSeconds(Now).ToOffset(new TimeSpan(5, 30, 0)).Hour;
			JsonArray rows = (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(ResourcesDir, ConfigFiles["LotteryInterval.json"])));
			JsonNode row = rows.FirstOrDefault(r => hour >= (int)r["start_time"] && hour < (int)r["end_time"]);
			return row == null ? 60 : (int)row["grant_interval"];
		}
	}
}
