// Stand-in for the Facebook SDK (Facebook.Unity): FB as a local sign-in service with one profile read from fb_profile.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool LimitAppEventUsage { get; set; }

		public static bool IsLoggedIn {
			get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			// Initialization finishes at once here, and onInitComplete runs before Init returns.
			// The SDK instead loads its platform code and calls back later. onHideUnity and
			// authResponse are ignored.
			IsInitialized = true;
			StandIn.RestoreSession();
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			StandIn.Log("activate app");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			FacebookResult result;
			if (StandIn.CancelNextLogin) {
				StandIn.CancelNextLogin = false;
				result = new FacebookResult("{\"cancelled\":true}", null, true);
			} else {
				// No login dialog is shown: every requested permission is granted and the callback
				// runs before this method returns. The SDK instead asks the player and answers
				// later.
				List<string> granted = permissions == null ? new List<string>() : new List<string>(permissions);
				AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), (string)StandIn.Profile()["id"], DateTime.UtcNow.AddDays(60), granted, DateTime.UtcNow);
				result = new FacebookResult(StandIn.SaveSession());
				result.AccessToken = AccessToken.CurrentAccessToken;
			}
			StandIn.Log("login " + result.RawResult);
			if (callback != null)
				callback(result);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			File.Delete(StandIn.SessionPath);
			StandIn.Log("logout");
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			// This event, like a purchase below, is only written to the log and kept in Events. It
			// is not sent to Facebook as the SDK does.
			StandIn.Log("app event " + logEvent + " " + valueToSum + " " + Json.Serialize(parameters), true);
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			StandIn.Log("purchase " + logPurchase + " " + currency + " " + Json.Serialize(parameters), true);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			// The query is answered from the profile file with no network call. method and
			// formData are ignored, so a POST or DELETE reads like a GET, unlike the Graph API.
			FacebookResult result = StandIn.Graph(query);
			StandIn.Log("graph " + query + " -> " + (result.Error ?? result.RawResult));
			if (callback != null)
				callback(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			List<object> ids = to == null ? new List<object>() : new List<object>(to);
			FacebookResult result;
			// A null or empty to counts as a cancel here, whereas the SDK opens a friend selector.
			// filters, excludeIds, maxRecipients and data are ignored.
			if (StandIn.CancelNextRequest || ids.Count == 0 || !IsLoggedIn) {
				StandIn.CancelNextRequest = false;
				result = new FacebookResult("{\"cancelled\":true}", null, true);
			} else {
				Dictionary<string, object> raw = new Dictionary<string, object>();
				raw["request"] = DateTime.UtcNow.Ticks.ToString();
				raw["to"] = ids;
				result = new FacebookResult(raw);
				result.RequestID = (string)raw["request"];
				result.To = (IEnumerable<string>)to;
			}
			StandIn.Log("app request \"" + title + "\" " + result.RawResult);
			if (callback != null)
				callback(result);
		}

		public static class Canvas
		{
			/// <summary>Billing: every payment answers unpaid (declined).</summary>
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
				string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				string error = "Payment declined: no payments in the stand-in";
				StandIn.Log("canvas pay " + product + " -> " + error);
				if (callback != null)
					callback(new FacebookResult("{\"error_code\":1383001,\"error_message\":\"" + error + "\"}", error));
			}
		}

		/// <summary>Not part of the SDK: the stand-in's settings, for the host and the tests.</summary>
		public static class StandIn
		{
			public static bool CancelNextLogin;
			public static bool CancelNextRequest;
			public static string ProfilePath;
			public static readonly List<string> Events = new List<string>();
			static Dictionary<string, object> profile;

			public static void Reset()
			{
				IsInitialized = false;
				AccessToken.CurrentAccessToken = null;
				CancelNextLogin = CancelNextRequest = false;
				profile = null;
				Events.Clear();
			}

			internal static void Log(string line, bool isEvent = false)
			{
				if (isEvent)
					Events.Add(line);
				Debug.Log("FB stand-in: " + line);
			}

			internal static string SessionPath {
				get { return Path.Combine(Application.persistentDataPath, "fb_session.json"); }
			}

			internal static Dictionary<string, object> Profile()
			{
				if (profile == null) {
					string path = ProfilePath ?? Path.Combine(AppContext.BaseDirectory, "fb_profile.json");
					if (ProfilePath == null && !File.Exists(path))
						path = Path.Combine(Path.GetDirectoryName(SourceFile()), "fb_profile.json");
					profile = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path));
				}
				return profile;
			}

			// The settings file beside this source file, when the output folder has no copy.
			static string SourceFile([CallerFilePath] string path = "")
			{
				return path;
			}

			// The SDK keeps the session on the device: a later start is still logged in.
			internal static Dictionary<string, object> SaveSession()
			{
				AccessToken t = AccessToken.CurrentAccessToken;
				Dictionary<string, object> s = new Dictionary<string, object>();
				s["access_token"] = t.TokenString;
				s["user_id"] = t.UserId;
				s["expiration_timestamp"] = new DateTimeOffset(t.ExpirationTime).ToUnixTimeSeconds();
				s["permissions"] = new List<string>(t.Permissions);
				File.WriteAllText(SessionPath, Json.Serialize(s));
				return s;
			}

			internal static void RestoreSession()
			{
				if (AccessToken.CurrentAccessToken != null || !File.Exists(SessionPath))
					return;
				Dictionary<string, object> s = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(SessionPath));
				List<string> perms = new List<string>();
				foreach (object p in (List<object>)s["permissions"])
					perms.Add((string)p);
				AccessToken.CurrentAccessToken = new AccessToken((string)s["access_token"], (string)s["user_id"],
					DateTimeOffset.FromUnixTimeSeconds((long)s["expiration_timestamp"]).UtcDateTime, perms, null);
			}

			internal static FacebookResult Graph(string query)
			{
				if (!IsLoggedIn)
					return Error("An active access token must be used to query information about the current user.");
				string path = query;
				string fields = null;
				int q = query.IndexOf('?');
				if (q >= 0) {
					path = query.Substring(0, q);
					foreach (string kv in query.Substring(q + 1).Split('&'))
						if (kv.StartsWith("fields="))
							fields = Uri.UnescapeDataString(kv.Substring(7));
				}
				path = path.Trim('/');
				Dictionary<string, object> me = Profile();
				Dictionary<string, object> raw = new Dictionary<string, object>();
				if (path == "me") {
					raw = Pick(me, fields);
				} else if (path == "me/friends" || path == "me/invitable_friends") {
					string key = path.Substring(3);
					List<object> data = new List<object>();
					object list;
					if (me.TryGetValue(key, out list))
						foreach (object f in (List<object>)list)
							data.Add(Pick((Dictionary<string, object>)f, fields));
					Dictionary<string, object> paging = new Dictionary<string, object>();
					object next;
					if (me.TryGetValue(key + "_next", out next))
						paging["next"] = next;
					raw["data"] = data;
					raw["paging"] = paging;
				} else if (path.EndsWith("/picture")) {
					Dictionary<string, object> person = Find(path.Substring(0, path.Length - 8));
					object pic;
					if (person == null || !person.TryGetValue("picture", out pic))
						return Error("Unsupported get request. Object with ID '" + path + "' does not exist.");
					raw = (Dictionary<string, object>)pic;
				} else {
					return Error("Unknown path components: /" + path);
				}
				return new FacebookResult(raw);
			}

			static FacebookResult Error(string message)
			{
				Dictionary<string, object> error = new Dictionary<string, object>();
				error["message"] = message;
				Dictionary<string, object> raw = new Dictionary<string, object>();
				raw["error"] = error;
				return new FacebookResult(raw, message);
			}

			static Dictionary<string, object> Find(string id)
			{
				Dictionary<string, object> me = Profile();
				if (id == "me" || id == (string)me["id"])
					return me;
				foreach (string key in new string[] { "friends", "invitable_friends" }) {
					object list;
					if (me.TryGetValue(key, out list))
						foreach (Dictionary<string, object> f in (List<object>)list)
							if ((string)f["id"] == id)
								return f;
				}
				return null;
			}

			// Graph answers only the fields asked for ("picture.type(large)" names "picture"); id and name by default.
			static Dictionary<string, object> Pick(Dictionary<string, object> src, string fields)
			{
				Dictionary<string, object> dst = new Dictionary<string, object>();
				foreach (string field in (fields ?? "id,name").Split(',')) {
					string name = field.Split('.', '(')[0].Trim();
					if (src.ContainsKey(name))
						dst[name] = src[name];
				}
				return dst;
			}
		}
	}
}
