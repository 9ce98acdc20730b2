// The game server stand-in (plain, not the real server): the GETs received, and what the statistics and remote-log
// posts carried, for the log.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Server
	{
		/// <summary>Every GET path (pictures, config files), oldest first.</summary>
		public static List<string> Gets = new List<string>();

		static readonly string[] NoteKeys = { "counter", "kingdom", "phylum", "class_name", "amount", "currency", "source", "from_id" };

		/// <summary>" tag key=value ..." for a stats post (each record of a batch), " N lines: first" for logremote (log and tests).</summary>
		public static string PostNote(string method, Dictionary<string, string> f)
		{
			try
			{
				if (method == "logremote")
				{
					JsonArray lines = JsonNode.Parse(F(f, "msg")).AsArray();
					return " " + lines.Count + " lines: " + (lines.Count > 0 ? Cut(lines[0].ToString()) : "");
				}
				if (method == "logstatsbatched")
					return " [" + string.Join(", ", JsonNode.Parse(F(f, "json")).AsArray().Select(m => Note((string)m["tag"], (string)m["msg"]))) + "]";
				if (method.StartsWith("logstats"))
					return " " + Note(F(f, "tag"), F(f, "json"));
			}
			catch (System.Exception)
			{
			}
			return "";
		}

		static string Note(string tag, string json)
		{
			JsonObject o = JsonNode.Parse(json).AsObject();
			string s = tag;
			foreach (string k in NoteKeys)
			{
				JsonNode v;
				if (o.TryGetPropertyValue(k, out v) && v != null && v.ToString() != "")
					s += " " + k + "=" + v;
			}
			return s;
		}

		static string Cut(string s)
		{
			return s.Length > 80 ? s.Substring(0, 80) + "…" : s;
		}
	}
}
