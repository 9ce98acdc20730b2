// The game server stand-in (plain, not the real server): the REST methods, each computed from the request and stored state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Server
	{
		// Msg values (the client's Message enum).
		const int SUCCESS = 0, ERROR = 1, NO_USER = 2, USER_FOUND = 3, SUCCESS_ADDCHIPS = 43, ERROR_ADDCHIPS = 44,
			GIFT_ERROR = 58, LOTTERY_INVALID = 74;
		static readonly Random rng = new Random();

		static JsonObject Reply(int msg, JsonNode data = null, JsonNode xtra = null)
		{
			return new JsonObject { ["Msg"] = msg, ["Data"] = data, ["XtraData"] = xtra };
		}

		static string F(Dictionary<string, string> f, string key)
		{
			string v;
			return f.TryGetValue(key, out v) ? v : "";
		}

		/// <summary>Answers one REST method; null for a method the stand-in does not know. Called under Lock.</summary>
		public static JsonObject Call(string method, Dictionary<string, string> f)
		{
			RollWeeks();
			UserRecord u = Find(F(f, "uid") != "" ? F(f, "uid") : F(f, "ruid"));
			switch (method)
			{
				case "getspecificflag":
					JsonNode flag;
					Flags.TryGetValue(F(f, "flagname"), out flag);
					return Reply(SUCCESS, new JsonObject { [F(f, "flagname")] = flag == null ? null : flag.DeepClone() });
				case "connect":
					return Connect(f);
				case "getruntimeflagsver":
					return Reply(SUCCESS, FlagsJson(), FlagsVersion);
				case "logstats":
				case "logstatsbatched":
				case "logstatsbasic":
				case "logremote":
				case "sendemail":
				case "setfbinvitescooldown":
				case "blockuser":
				case "unblockuser":
				case "doMigrate":
					// Kept in Received; the few that change a player do it here.
					if (method == "setfbinvitescooldown" && u != null)
						foreach (string t in F(f, "tokens").Split(new string[] { "###" }, StringSplitOptions.RemoveEmptyEntries))
							u.FbCooldowns[t] = Now + 86400;
					if (method == "blockuser" && u != null && !u.Muted.Contains(F(f, "ruid")))
						u.Muted.Add(F(f, "ruid"));
					if (method == "unblockuser" && u != null)
						u.Muted.Remove(F(f, "ruid"));
					if (method == "doMigrate")
						DoMigrate(f);
					return Reply(SUCCESS);
			}
			if (method == "checkMigrate")
				return CheckMigrate(f);
			if (u == null)
				return Reply(ERROR);
			switch (method)
			{
				case "postInit":
					string engagement = u.Sessions > 10 ? "high" : u.Sessions > 3 ? "med" : "low";
					return Reply(SUCCESS, new JsonObject { ["engagement"] = engagement, ["lcm"] = u.ClaimPrize != null,
						["mu"] = new JsonArray(u.Muted.Select(m => (JsonNode)m).ToArray()) });
				case "getfriends":
					JsonArray friends = new JsonArray();
					foreach (UserRecord fr in u.Friends.Select(Find).Where(x => x != null))
						friends.Add(new JsonObject { ["Name"] = fr.FullName, ["Pic"] = fr.Pic, ["Uid"] = fr.Uid });
					return Reply(SUCCESS, null, friends);
				case "getInvite":
					JsonArray invites = new JsonArray(u.Invites.Select(i => (JsonNode)i).ToArray());
					u.Invites.Clear();
					return Reply(SUCCESS, new JsonObject { ["invites"] = invites });
				case "getfbinvitescooldown":
					JsonObject cds = new JsonObject();
					foreach (KeyValuePair<string, long> kv in u.FbCooldowns.Where(kv => kv.Value > Now))
						cds[kv.Key] = kv.Value.ToString();
					return Reply(SUCCESS, cds);
				case "updateuserprofile":
					// The name dialog sends the whole name (it showed first and last name together).
					u.Name = F(f, "name");
					u.LastName = "";
					u.Gender = F(f, "gender");
					if (F(f, "pic") != "")
						u.Pic = F(f, "pic");
					u.Touch();
					return Reply(SUCCESS, u.ToJson());
				case "getleveldata":
					int lv;
					return Reply(SUCCESS, LevelOf(int.TryParse(F(f, "level"), out lv) ? lv : u.Level).ToJson());
				case "getuserdata":
					UserRecord other = Find(F(f, "guid"));
					Seat bot = Tables.All.SelectMany(t => t.Seats).FirstOrDefault(x => x.User == null && x.Uid == F(f, "guid"));
					return other != null ? Reply(SUCCESS, other.Short()) : bot != null ? Reply(SUCCESS, bot.Short()) : Reply(ERROR);
				case "addFriend":
					UserRecord friend = Find(F(f, "friendUid"));
					if (friend == null || friend == u)
						return Reply(ERROR);
					if (!u.Friends.Contains(friend.Uid))
						u.Friends.Add(friend.Uid);
					if (!friend.Friends.Contains(u.Uid))
						friend.Friends.Add(u.Uid);
					return Reply(SUCCESS, friend.Uid);
				case "sendInvite":
					List<string> failed = new List<string>();
					foreach (string id in F(f, "friendUid").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						UserRecord to = Find(id);
						if (to == null)
							failed.Add(id);
						else
							to.Invites.Add(F(f, "invite"));
					}
					return failed.Count > 0 ? Reply(GIFT_ERROR, new JsonArray(failed.Select(x => (JsonNode)x).ToArray())) : Reply(SUCCESS);
				case "getstarterpack":
					return u.StarterPaid > 0 ? Reply(ERROR) : Reply(SUCCESS, StarterPack(u));
				case "getinsurance":
					return Reply(SUCCESS, new JsonArray(InsurancePacks(u).ToArray()));
				case "grantchips":
					return GrantChips(u, f);
				case "verifyiapfb":
					string[] item = IapItems().FirstOrDefault(r => r[0] == F(f, "productId"));
					if (item == null || !F(f, "oj").Contains("payment_id"))
						return Reply(ERROR_ADDCHIPS, u.ToJson());
					Paid(u, Num(item[2]));
					return Reply(SUCCESS_ADDCHIPS, u.ToJson());
				case "rateus":
					double bonus = 0;
					if (!u.Flags.ContainsKey("rateus"))
					{
						JsonNode factor;
						bonus = (Flags.TryGetValue("rateus_fctr_new", out factor) && factor != null ? Num(factor.ToJsonString()) : 1) * LevelOf(u.Level).DailyBonus;
						u.Flags["rateus"] = bonus;
						u.Chips += bonus;
						u.Touch();
					}
					return Reply(SUCCESS, u.ToJson(), bonus);
				case "leaderboard":
					return Reply(SUCCESS, Leaderboard(u));
				case "leaderboardPics":
					JsonObject pics = new JsonObject();
					foreach (UserRecord p in F(f, "uids").Split(',').Select(Find).Where(x => x != null))
						pics[p.Uid] = p.Pic;
					return Reply(SUCCESS, pics);
				case "leaderboardClaim":
					return LeaderboardClaim(u, f);
			}
			return Lottery(method, u, f);
		}

		static JsonObject Connect(Dictionary<string, string> f)
		{
			string snuid = F(f, "snuid");
			bool facebook = F(f, "nid") == "1";
			UserRecord u;
			(facebook ? UsersByFacebook : UsersByDevice).TryGetValue(snuid, out u);
			bool created = false;
			if (u == null)
			{
				if (F(f, "create") != "1")
					return Reply(NO_USER);
				u = CreateUser(facebook ? 1 : 0, snuid, F(f, "first_name"), F(f, "last_name"), F(f, "pic"));
				if (facebook)
				{
					u.FacebookId = snuid;
					u.Gender = F(f, "gender");
					u.Email = F(f, "email");
					u.Locale = F(f, "locale");
					UsersByFacebook[snuid] = u;
				}
				else
				{
					u.DeviceId = snuid;
					UsersByDevice[snuid] = u;
				}
				created = true;
			}
			double db = 0;
			if (!created)
			{
				u.StatsType = Now - u.LastSeen > 7 * 86400 ? "return" : "current";
				if (Now - u.LastBonus >= 86400)
				{
					db = LevelOf(u.Level).DailyBonus;
					u.Chips += db;
					u.LastBonus = Now;
				}
			}
			u.Sessions++;
			u.LastSeen = Now;
			u.Token = Guid.NewGuid().ToString("N");
			u.Touch();
			JsonObject data = u.ToJson();
			data["uc"] = created;
			data["hi"] = true;
			data["hs"] = u.StarterPaid == 0;
			data["ServerTime"] = Now;
			data["rv"] = FlagsVersion;
			data["db"] = db;
			return Reply(USER_FOUND, data, u.Token);
		}

		static JsonObject MigrateInfo(UserRecord u)
		{
			return new JsonObject { ["name"] = u.FullName, ["level"] = u.Level, ["chips"] = u.Chips, ["pic"] = u.Pic };
		}

		/// <summary>A guest signing in with Facebook: linked at once when the Facebook id is new, else the player must choose.</summary>
		static JsonObject CheckMigrate(Dictionary<string, string> f)
		{
			UserRecord guest, fb;
			UsersByDevice.TryGetValue(F(f, "snuid"), out guest);
			UsersByFacebook.TryGetValue(F(f, "fbUid"), out fb);
			bool required = guest != null && fb != null && guest != fb;
			if (guest != null && fb == null)
			{
				LinkFacebook(guest, F(f, "fbUid"));
				guest.Name = F(f, "firstName");
				guest.LastName = F(f, "lastName");
				if (F(f, "pic") != "")
					guest.Pic = F(f, "pic");
			}
			JsonObject data = new JsonObject { ["success"] = guest != null, ["migrateRequired"] = required };
			if (required)
			{
				data["fbInfo"] = MigrateInfo(fb);
				data["anonInfo"] = MigrateInfo(guest);
			}
			return Reply(SUCCESS, data);
		}

		/// <summary>"anon": the guest's account becomes the Facebook account; "fb": the Facebook account is kept as it is.</summary>
		static void DoMigrate(Dictionary<string, string> f)
		{
			UserRecord guest;
			if (F(f, "migrateTo") == "anon" && UsersByDevice.TryGetValue(F(f, "snuid"), out guest))
			{
				UserRecord old;
				if (UsersByFacebook.TryGetValue(F(f, "fbUid"), out old))
					old.FacebookId = null;
				LinkFacebook(guest, F(f, "fbUid"));
			}
		}

		static void LinkFacebook(UserRecord u, string fbUid)
		{
			UsersByDevice.Remove(u.DeviceId);
			u.Nid = 1;
			u.Snuid = u.FacebookId = fbUid;
			UsersByFacebook[fbUid] = u;
			u.Touch();
		}

		// ---- purchases ----

		public static List<string[]> IapItems()
		{
			return Csv(ConfigSource("IAPConfig_v1.csv"));
		}

		static JsonObject StarterPack(UserRecord u)
		{
			return new JsonObject { ["product_id"] = "starter_pack_1", ["indx"] = 100, ["chips"] = 5 * LevelOf(u.Level).StartingBal, ["amt"] = 50,
				["fb_url"] = BaseUrl + "fbproduct/starter_pack_1", ["oamt"] = 250, ["cgm"] = new JsonObject { ["2"] = new JsonObject { ["fc"] = 3 } },
				["InsuranceParam"] = new JsonObject { ["ip"] = 0.5, ["stl"] = Now, ["itl"] = 3 * 86400, ["ig"] = 20 }, ["samt"] = 100, ["fs"] = false };
		}

		static List<JsonNode> InsurancePacks(UserRecord u)
		{
			double chips = 3 * LevelOf(u.Level).StartingBal;
			return new List<JsonNode> {
				new JsonObject { ["product_id"] = "insurance_pack_1", ["indx"] = 201, ["chips"] = chips, ["amt"] = 100, ["fb_url"] = BaseUrl + "fbproduct/insurance_pack_1",
					["oamt"] = 0, ["InsuranceParam"] = new JsonObject { ["ip"] = 0.5, ["stl"] = 0, ["itl"] = 86400, ["ig"] = 0 } },
				new JsonObject { ["product_id"] = "insurance_pack_2", ["indx"] = 202, ["chips"] = 2 * chips, ["amt"] = 200, ["fb_url"] = BaseUrl + "fbproduct/insurance_pack_2",
					["oamt"] = 0, ["InsuranceParam"] = new JsonObject { ["ip"] = 0.75, ["stl"] = 0, ["itl"] = 0, ["ig"] = 25 } },
			};
		}

		static void Paid(UserRecord u, double chips)
		{
			u.Chips += chips;
			u.Payer = true;
			u.LastPaid = Now;
			u.Touch();
		}

		/// <summary>After a store purchase the amount must be one of the packages on offer; other grants (Facebook
		/// invites) are limited to the level's daily invite chips.</summary>
		static JsonObject GrantChips(UserRecord u, Dictionary<string, string> f)
		{
			double chips;
			if (!double.TryParse(F(f, "chips"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out chips) || chips <= 0)
				return Reply(ERROR_ADDCHIPS, u.ToJson());
			if (F(f, "isPurchase") != "true")
			{
				chips = Math.Floor(chips); // whole chips (the client sends its share of the daily invite chips)
				long day = Now / 86400;
				if (u.InviteDay != day)
				{
					u.InviteDay = day;
					u.InviteChipsToday = 0;
				}
				if (u.InviteChipsToday + chips > LevelOf(u.Level).InviteChips + 0.01)
					return Reply(ERROR_ADDCHIPS, u.ToJson());
				u.InviteChipsToday += chips;
				u.Chips += chips;
				u.Touch();
				return Reply(SUCCESS_ADDCHIPS, u.ToJson());
			}
			JsonObject starter = StarterPack(u);
			JsonNode insurance = InsurancePacks(u).FirstOrDefault(p => Math.Abs((double)p["chips"] - chips) < 0.5);
			if (IapItems().Any(r => Math.Abs(Num(r[2]) - chips) < 0.5))
				Paid(u, chips);
			else if (u.StarterPaid == 0 && Math.Abs((double)starter["chips"] - chips) < 0.5)
			{
				Paid(u, chips);
				u.StarterPaid = Now;
				foreach (KeyValuePair<string, JsonNode> g in (JsonObject)starter["cgm"])
					u.FreeGifts[g.Key] = (u.FreeGifts.ContainsKey(g.Key) ? u.FreeGifts[g.Key] : 0) + (int)g.Value["fc"];
				Cover(u, starter["InsuranceParam"]);
			}
			else if (insurance != null)
			{
				Paid(u, chips);
				Cover(u, insurance["InsuranceParam"]);
			}
			else
				return Reply(ERROR_ADDCHIPS, u.ToJson());
			return Reply(SUCCESS_ADDCHIPS, u.ToJson());
		}

		/// <summary>The player's insurance cover from a pack's InsuranceParam. iis: 1 = games (then time), 2 = time, as
		/// InsuranceManager counts them down (the store's cover text reads the same values).</summary>
		static void Cover(UserRecord u, JsonNode p)
		{
			double ig = Num(p["ig"].ToJsonString()), itl = Num(p["itl"].ToJsonString());
			u.Insurance = new JsonObject { ["ip"] = Num(p["ip"].ToJsonString()), ["ist"] = Now, ["itl"] = itl, ["ig"] = ig, ["iis"] = ig > 0 ? 1 : 2 };
		}

		/// <summary>An insured player's finished hand: one game of a game cover is used up, and a loss while covered is
		/// refunded (ip of the chips bet). Returns the refund.</summary>
		public static double Insure(UserRecord u, double lost)
		{
			JsonObject ins = u.Insurance;
			if (ins == null)
				return 0;
			double ig = Num(ins["ig"].ToJsonString());
			if (ig <= 0 && Num(ins["ist"].ToJsonString()) + Num(ins["itl"].ToJsonString()) <= Now)
				return 0;
			if (ig > 0)
				ins["ig"] = ig - 1;
			double refund = Math.Floor(Num(ins["ip"].ToJsonString()) * lost);
			u.Chips += refund;
			u.Touch();
			return refund;
		}
	}
}
