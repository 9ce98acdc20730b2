// The game server stand-in (plain, not the real server): game-table WebSocket connections (protocol §4).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	/// <summary>One client socket: messages go out through a queue, a "ping" text frame every few seconds.</summary>
	public class Conn
	{
		public UserRecord User;
		public Table Table;
		public WebSocket Socket;
		public readonly Channel<string> Out = Channel.CreateUnbounded<string>();
		/// <summary>Everything sent to this socket (tests read it).</summary>
		public readonly List<string> Sent = new List<string>();

		public void Send(int msg, JsonNode data, JsonNode xtra)
		{
			JsonObject o = new JsonObject { ["Msg"] = msg, ["Data"] = data == null ? null : data.DeepClone(), ["XtraData"] = xtra == null ? null : xtra.DeepClone() };
			string text = o.ToJsonString(Server.JsonOptions);
			Sent.Add(text);
			Out.Writer.TryWrite(text);
		}
	}

	public static class Tables
	{
		/// <summary>Seconds a player has to act before being packed; bots' thinking time; pause after a hand.</summary>
		public static double TurnSeconds = 20, BotSeconds = 1.5, WinnerSeconds = 5, ClosingSeconds = 3.5;
		/// <summary>Public tables are filled with bots up to this many seats.</summary>
		public static int BotSeats = 3;
		public static List<Table> All = new List<Table>();
		public static List<Conn> Conns = new List<Conn>();
		static int nextGid = 1;

		public static async Task Accept(HttpContext ctx, string method)
		{
			IQueryCollection q = ctx.Request.Query;
			WebSocket ws = await ctx.WebSockets.AcceptWebSocketAsync();
			Conn c = new Conn { Socket = ws };
			lock (Server.Lock)
			{
				c.User = Server.Find(q["uid"]);
				Conns.Add(c);
				Server.Log("socket " + method + " uid " + q["uid"]);
				if (c.User == null)
					c.Send(1, null, null);
				else if (method != "createSocket")
					Join(c, q["isjump"] == "true" ? "jump" : q["gType"], q["gid"], q["boot"], q["lvl"], method == "joinpt", null, q["putBack"] == "true");
			}
			Task sender = Task.Run(async delegate {
				await foreach (string s in c.Out.Reader.ReadAllAsync())
					await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(s)), WebSocketMessageType.Text, true, CancellationToken.None);
			});
			Timer ping = new Timer(delegate { c.Out.Writer.TryWrite("ping"); }, null, 5000, 5000);
			byte[] buf = new byte[16384];
			StringBuilder text = new StringBuilder();
			try
			{
				while (ws.State == WebSocketState.Open && c.User != null)
				{
					WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close)
						break;
					text.Append(Encoding.UTF8.GetString(buf, 0, r.Count));
					if (!r.EndOfMessage)
						continue;
					JsonObject m = null;
					try { m = JsonNode.Parse(text.ToString()) as JsonObject; } catch (Exception) { }
					text.Clear();
					if (m != null)
						lock (Server.Lock)
						{
							try { OnMessage(c, m); } catch (Exception e) { Server.Log("message " + m.ToJsonString() + " failed: " + e); }
						}
				}
			}
			catch (Exception e)
			{
				Server.Log("socket closed: " + e.Message);
			}
			ping.Dispose();
			lock (Server.Lock)
			{
				if (c.Table != null)
					c.Table.Leave(c);
				Conns.Remove(c);
			}
			c.Out.Writer.TryComplete();
			try
			{
				await sender;
				await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			}
			catch (Exception) { }
		}

		public static void CloseAll()
		{
			lock (Server.Lock)
			{
				foreach (Table t in All)
					t.Close();
				All.Clear();
				nextGid = 1;
				foreach (Conn c in Conns)
					c.Socket.Abort();
				Conns.Clear();
			}
		}

		static string S(JsonNode n)
		{
			return n == null ? "" : n.ToString();
		}

		/// <summary>Seats a player: a named table (invite, private, reconnect), a new private table, or an open one of the type and stake
		/// (gType "jump": a no-limit jump table).</summary>
		static void Join(Conn c, string gType, string gid, string boot, string lvl, bool priv, Table except, bool putBack = false)
		{
			if (string.IsNullOrEmpty(gType))
				gType = "instant";
			bool jump = gType == "jump";
			if (jump)
				gType = "nolimits";
			Table t = null;
			if (!string.IsNullOrEmpty(gid))
			{
				if (!System.Text.RegularExpressions.Regex.IsMatch(gid, "^g[0-9]+$"))
				{
					c.Send(53, null, null);
					return;
				}
				t = All.FirstOrDefault(x => x.Gid == gid);
				if (t == null && !putBack)
				{
					c.Send(51, "", null);
					return;
				}
				if (t != null && t.Seats.Count(s => s.User != null) >= 5)
				{
					c.Send(55, "", null);
					return;
				}
			}
			// A reconnect (putBack) to a table that has closed meanwhile sits the player at another one.
			if (t == null)
			{
				int level = c.User.Level;
				int.TryParse(lvl, out level);
				LevelRow row = Server.LevelOf(priv && level > 0 ? level : c.User.Level);
				double b = row.Boot;
				if (gType == "nolimits" && !string.IsNullOrEmpty(boot))
					b = Server.Num(boot);
				if (!priv)
					t = All.FirstOrDefault(x => !x.Private && x != except && x.Type == gType && x.Jump == jump && x.Boot == b && x.Seats.Count(s => s.User != null) < 3);
				if (t == null)
				{
					t = new Table { Gid = "g" + nextGid++, Type = gType, Boot = b, Bea = b, Private = priv, Jump = jump, Level = row.Level, Cid = c.User.Uid,
						AdminName = c.User.Name, AdminPic = c.User.Pic };
					t.MaxChaal = gType == "nolimits" ? Table.NoLimit : row.MaxChaal * b / row.Boot;
					t.PotLimit = gType == "nolimits" ? Table.NoLimit : row.PotLimit * b / row.Boot;
					All.Add(t);
					// With the tutorial on, a player who has not played a hand gets a tutorial table.
					t.Ftue = !priv && c.User.HandsPlayed == 0 && Server.Flags["show_ftue"].ToString() == "true";
				}
			}
			t.Join(c);
		}

		static void OnMessage(Conn c, JsonObject m)
		{
			int msg = (int)m["Msg"];
			JsonNode data = m["Data"];
			Table t = c.Table;
			switch (msg)
			{
				case 5: // join (createSocket); a repeated join for the table the player sits at changes nothing
					if (t != null && S(data["gid"]) == "" && t.Type == (S(data["gType"]) == "" ? "instant" : S(data["gType"])))
						return;
					if (t != null)
						t.Leave(c);
					Join(c, S(data["isjump"]) == "true" ? "jump" : S(data["gType"]), S(data["gid"]), S(data["boot"]), S(data["lvl"]), data["pvt"] != null && S(data["pvt"]) == "true", null, S(data["putback"]) == "true");
					return;
				case 71: // leave, socket kept
					if (t != null)
						t.Leave(c);
					return;
				case 76: // another table available?
					c.Send(76, true, null);
					return;
				case 66: // switch table
					if (t == null)
						return;
					t.Leave(c);
					c.Send(66, 0, null);
					Join(c, t.Jump ? "jump" : t.Type, null, t.Boot.ToString(System.Globalization.CultureInfo.InvariantCulture), null, false, t);
					c.Send(75, 0, c.User.Uid);
					return;
			}
			if (t != null)
				t.OnAction(c, msg, data, m["XtraData"]);
		}
	}
}
