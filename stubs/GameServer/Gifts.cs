// The game server stand-in (plain, not the real server): gifts at the table, priced from the gift config and the
// level price table (the same files the client is served), free and try-it gifts counted per player.
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Server
	{
		/// <summary>Seconds a free dealer dance waits for the next one (Gifts["100"] holds when it is free again).</summary>
		public static long FreeDanceSeconds = 86400;

		/// <summary>The config entry of a gift, or null.</summary>
		public static JsonNode GiftOf(string id)
		{
			return JsonNode.Parse(ConfigSource("GiftConfig_v1.json")).AsArray().LastOrDefault(g => g["id"].ToString() == id);
		}

		/// <summary>A gift's price at a level: the level's price row at the gift's price_override index, as the client
		/// prices it; the config price when the level has no row or the row is too short.</summary>
		public static double GiftPrice(JsonNode gift, int level)
		{
			int index = (int)gift["price_override"];
			foreach (string line in ConfigSource("LevelPrice.csv").Split('\n'))
			{
				string[] row = line.Trim().Split(',');
				if (row[0] == level.ToString() && index < row.Length)
					return double.Parse(row[index], CultureInfo.InvariantCulture);
			}
			return (double)gift["price"];
		}

		/// <summary>GIFT (57) from a seated player: what it costs after the try-it, free-dance or free gifts it may use;
		/// false when the chips do not cover it (nothing is taken then).</summary>
		public static bool TakeGift(UserRecord u, JsonNode g, JsonNode gift, int count, out double price)
		{
			string id = (string)gift["id"];
			price = GiftPrice(gift, u.Level);
			int free = 0, until;
			bool wantsFree = g["free"] != null && g["free"].ToString() != "0";
			bool tryIt = g["tryit"] != null && g["tryit"].ToString() == "true" && (bool)gift["try_it"] && !u.Gifts.ContainsKey("TRY_IT_" + id);
			bool dance = !tryIt && id == "100" && wantsFree && (!u.Gifts.TryGetValue("100", out until) || until < Now);
			int paid = tryIt || dance ? 0 : wantsFree && u.FreeGifts.TryGetValue(id, out free) ? count - System.Math.Min(free, count) : count;
			if (u.Chips < price * paid)
				return false;
			if (tryIt)
				u.Gifts["TRY_IT_" + id] = 1;
			else if (dance)
				u.Gifts["100"] = (int)(Now + FreeDanceSeconds);
			else if (paid < count)
				u.FreeGifts[id] = free - (count - paid);
			u.Chips -= price * paid;
			u.Touch();
			return true;
		}
	}
}
