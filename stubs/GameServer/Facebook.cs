// The game server stand-in (plain, not the real server): later pages of the Facebook invitable-friends list.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Server
	{
		/// <summary>The sign-in stand-in's profile (null: stubs/Facebook/fb_profile.json): its "invitable_friends" is page 1,
		/// "invitable_friends_more" the rest.</summary>
		public static string FbProfilePath;
		/// <summary>Friends a page from page 2 on.</summary>
		public static int FbPageSize = 3;

		/// <summary>GET fb/invitable_friends?page=N (N from 2): Graph's page shape, "next" while friends remain.</summary>
		public static JsonObject InvitableFriendsPage(int page)
		{
			JsonArray more = JsonNode.Parse(File.ReadAllText(FbProfilePath ?? Path.Combine(ResourcesDir, "..", "..", "stubs", "Facebook", "fb_profile.json")))["invitable_friends_more"] as JsonArray ?? new JsonArray();
			int from = Math.Max(page - 2, 0) * FbPageSize;
			JsonArray data = new JsonArray(more.Skip(from).Take(FbPageSize).Select(f => f.DeepClone()).ToArray());
			JsonObject paging = new JsonObject();
			if (from + FbPageSize < more.Count)
				paging["next"] = BaseUrl + "fb/invitable_friends?page=" + (page + 1);
			return new JsonObject { ["data"] = data, ["paging"] = paging };
		}
	}
}
