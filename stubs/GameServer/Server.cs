// The game server stand-in (plain, not the real server): start and stop, routing, shared state, config files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	/// <summary>One REST call as received: method name and form fields.</summary>
	public class Post
	{
		public string Method;
		public Dictionary<string, string> Form;
		public long Time;
	}

	public static partial class Server
	{
		public const string DefaultUrl = "http://localhost:8080";

		/// <summary>Guards all state below; REST calls and table events take it.</summary>
		public static readonly object Lock = new object();
		public static Dictionary<string, UserRecord> Users = new Dictionary<string, UserRecord>();
		public static Dictionary<string, UserRecord> UsersByDevice = new Dictionary<string, UserRecord>();
		public static Dictionary<string, UserRecord> UsersByFacebook = new Dictionary<string, UserRecord>();
		/// <summary>Every REST call received, oldest first.</summary>
		public static List<Post> Received = new List<Post>();
		/// <summary>Runtime flags served by getruntimeflagsver (config file versions and MD5s are added per reply).</summary>
		public static Dictionary<string, JsonNode> Flags;
		public static int FlagsVersion = 1;
		/// <summary>Seconds added to the clock (tests move the server's day forward).</summary>
		public static long ClockOffset = 0;
		public static bool Verbose = false;
		public static string ResourcesDir = FindResources();
		public static string BaseUrl = DefaultUrl + "/";

		/// <summary>Config files for Util.DownloadFile: runtime flag name -> path under src/Resources.</summary>
		public static readonly Dictionary<string, string> ConfigFiles = new Dictionary<string, string> {
			{ "LevelConfig.csv", "level_data_config/LevelConfig.csv" },
			{ "IAPConfig_v1.csv", "iap_data_config/IAPConfig_v1.csv" },
			{ "GiftConfig_v1.json", "gift_data_config/giftConfig_v1.json" },
			{ "LevelPrice.csv", "gift_data_config/levelPrice.csv" },
			{ "LotteryInterval.json", "lottery_data_config/LotteryInterval.json" },
		};

		/// <summary>New versions of config files published by the operator (flag -> text); cleared by Reset.</summary>
		public static Dictionary<string, string> ConfigEdits = new Dictionary<string, string>();

		static WebApplication app;
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

		public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffset; } }

		public static IEnumerable<Post> StatsPosts
		{
			get { lock (Lock) { return Received.Where(p => p.Method.StartsWith("logstats")).ToList(); } }
		}

		public static void Main(string[] args)
		{
			Verbose = true;
			WebApplication web = Start(args.Length > 0 && !args[0].Contains("=") ? args[0] : DefaultUrl);
			// name=value arguments set runtime flags (the value as JSON, else as text), e.g. ftue_flow=2;
			// week_ends_in=N moves the clock to N seconds before the leaderboard and lottery week ends.
			foreach (string a in args.Where(x => x.Contains("=")))
			{
				string value = a.Substring(a.IndexOf('=') + 1);
				JsonNode node;
				try { node = JsonNode.Parse(value); } catch (JsonException) { node = JsonValue.Create(value); }
				if (a.StartsWith("week_ends_in="))
					ClockOffset = WeekStart() + 7 * 86400 - long.Parse(value) - Now;
				else
					Flags[a.Substring(0, a.IndexOf('='))] = node;
			}
			new System.Threading.Thread(ReadConsole) { IsBackground = true }.Start();
			web.WaitForShutdown();
		}

		/// <summary>Starts listening (non-blocking) with empty state.</summary>
		public static WebApplication Start(string url = DefaultUrl)
		{
			Stop();
			Reset();
			BaseUrl = url.TrimEnd('/') + "/";
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.WebHost.UseUrls(url);
			builder.Logging.ClearProviders();
			app = builder.Build();
			app.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromSeconds(5) });
			app.Run(Handle);
			app.StartAsync().GetAwaiter().GetResult();
			Log("game server stand-in listening on " + BaseUrl + " (resources: " + ResourcesDir + ")");
			return app;
		}

		public static void Stop()
		{
			if (app == null)
				return;
			Tables.CloseAll();
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
			app = null;
		}

		/// <summary>Forgets users, calls and tables (their sockets are dropped); flags back to their defaults.</summary>
		public static void Reset()
		{
			Tables.CloseAll();
			lock (Lock)
			{
				Users.Clear();
				UsersByDevice.Clear();
				UsersByFacebook.Clear();
				Received.Clear();
				Gets.Clear();
				Flags = DefaultFlags();
				FlagsVersion = 1;
				ClockOffset = 0;
				levels = null;
				ConfigEdits.Clear();
				guestCount = 0;
				ResetWeeks();
			}
		}

		public static void Log(string line)
		{
			if (Verbose)
				Console.WriteLine("[server] " + line);
		}

		static async Task Handle(HttpContext ctx)
		{
			string path = ctx.Request.Path.Value.Trim('/');
			if (ctx.WebSockets.IsWebSocketRequest)
			{
				await Tables.Accept(ctx, path);
				return;
			}
			if (HttpMethods.IsPost(ctx.Request.Method))
			{
				Dictionary<string, string> form = await ReadForm(ctx.Request);
				string method = path.Substring(path.LastIndexOf('/') + 1);
				JsonObject reply;
				lock (Lock)
				{
					Received.Add(new Post { Method = method, Form = form, Time = Now });
					reply = Call(method, form);
				}
				Log("POST " + method + " " + (reply == null ? "-> 404" : "-> Msg " + reply["Msg"]) + PostNote(method, form));
				if (reply == null)
				{
					ctx.Response.StatusCode = 404;
					return;
				}
				ctx.Response.ContentType = "application/json";
				await ctx.Response.WriteAsync(reply.ToJsonString(JsonOptions));
				return;
			}
			lock (Lock)
				Gets.Add(path);
			if (path == "fb/invitable_friends")
			{
				int page;
				JsonObject friends;
				lock (Lock)
					friends = InvitableFriendsPage(int.TryParse(ctx.Request.Query["page"], out page) ? page : 2);
				Log("GET " + path + ctx.Request.QueryString + " -> " + friends["data"].AsArray().Count + " friends");
				ctx.Response.ContentType = "application/json";
				await ctx.Response.WriteAsync(friends.ToJsonString(JsonOptions));
				return;
			}
			if (path.StartsWith("config/"))
			{
				string text = ConfigText(path.Substring(7));
				Log("GET " + path + (text == null ? " -> 404" : ""));
				if (text == null)
				{
					ctx.Response.StatusCode = 404;
					return;
				}
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				await ctx.Response.Body.WriteAsync(Encoding.UTF8.GetBytes(text));
				return;
			}
			if (path.StartsWith("pic/") || path.StartsWith("images/") || path.EndsWith(".png") || path.EndsWith(".jpg"))
			{
				// Remote pictures: every one is the same blank image.
				Log("GET " + path);
				ctx.Response.ContentType = "image/png";
				await ctx.Response.Body.WriteAsync(BlankPng);
				return;
			}
			ctx.Response.StatusCode = 404;
		}

		static async Task<Dictionary<string, string>> ReadForm(HttpRequest req)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			if (req.HasFormContentType)
			{
				IFormCollection fc = await req.ReadFormAsync();
				foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> kv in fc)
					form[kv.Key] = kv.Value.ToString();
			}
			else
			{
				string body = await new StreamReader(req.Body).ReadToEndAsync();
				foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> kv in QueryHelpers.ParseQuery(body))
					form[kv.Key] = kv.Value.ToString();
			}
			return form;
		}

		// ---- config files ----

		static string FindResources([CallerFilePath] string sourceFile = "")
		{
			List<string> starts = new List<string> { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(sourceFile) };
			foreach (string start in starts)
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, "src", "Resources");
					if (Directory.Exists(p))
						return p;
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
		}

		/// <summary>The current text of a config file: a published new version (ConfigEdits), else src/Resources' copy.</summary>
		public static string ConfigSource(string flag)
		{
			string text;
			return ConfigEdits.TryGetValue(flag, out text) ? text : File.ReadAllText(Path.Combine(ResourcesDir, ConfigFiles[flag]));
		}

		/// <summary>Text of a served config file, by flag name ("LevelConfig.csv"), by version or by "name-version".</summary>
		public static string ConfigText(string name)
		{
			foreach (string flag in ConfigFiles.Keys)
			{
				string text = ConfigSource(flag);
				string version = Md5(text).Substring(0, 8);
				if (name == flag || name == version || name == flag + "-" + version)
					return text;
			}
			return null;
		}

		/// <summary>Lower-case hex MD5 of the UTF-8 text.</summary>
		public static string Md5(string text)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		/// <summary>Flags as served: the flag table plus, per config file, its version and "_md5".</summary>
		public static JsonObject FlagsJson()
		{
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> kv in Flags)
				o[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
			foreach (string flag in ConfigFiles.Keys)
			{
				// A flag set in Flags wins (an operator can publish a wrong MD5).
				string md5 = Md5(ConfigSource(flag));
				if (!Flags.ContainsKey(flag))
					o[flag] = md5.Substring(0, 8);
				if (!Flags.ContainsKey(flag + "_md5"))
					o[flag + "_md5"] = md5;
			}
			return o;
		}

		static Dictionary<string, JsonNode> DefaultFlags()
		{
			return new Dictionary<string, JsonNode> {
				{ "lcb_cutoff", 0.35 }, { "rate_us", false }, { "rateus_msg", "Enjoying the game? Rate us and get {0} chips!" },
				{ "rateus_fctr_new", 1 }, { "dance_fctr", 2 }, { "tip_fctr", 1 }, { "fast_switch", true }, { "single_socket", false },
				{ "lb_cl_txt", "Claim {0} Chips!" }, { "gift_enable", true }, { "lb_enable", false }, { "limit_lobby_buttons", true },
				{ "new_nl_boot_amt", "500000,50000,5000,500" }, { "new_nl_min_balances", "2500000,250000,25000,2500" },
				{ "wait_after_game", 3000 }, { "enable_lottery", false }, { "enable_lottery_icon", false }, { "show_ftue", false },
				{ "ftue_flow", 1 }, { "votd", "hukam" }, { "vod", "hukam" }, { "private_table_all", true }, { "earning_activity", "fb" },
				{ "log_remote", false }, { "combined_metric", false }, { "stats_sample_rate", 100 }, { "stats_batched", false },
				{ "ga_metric_enable", false }, { "more_variations", "ak47,nolimits,jump" }, { "instant_hb", false },
				{ "show_db_amount", true }, { "toggle_ftue_andriod", false }, { "starter_pack_android", true },
				{ "insurance_android", true }, { "lobby_hb", false }, { "jump_hb", false }, { "motd_show", false },
				{ "motd_flag", "motd_1" }, { "motd_msg", "Welcome to the table!" }, { "motd_url", "http://localhost:8080/motd" },
				{ "table_invite_cooldown", 1800 }, { "flexi_to_house", false }, { "tinf_e", false }, { "tinf_i", 7 },
			};
		}
	}
}
