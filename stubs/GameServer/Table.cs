// The game server stand-in (plain, not the real server): one game table: seats, bots, a shuffled deck, the hand flow.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class Card
	{
		public int Suit, Value;

		/// <summary>Rank for comparing: ace high.</summary>
		public int Rank { get { return Value == 1 ? 14 : Value; } }

		public JsonObject ToJson()
		{
			return new JsonObject { ["Suit"] = Suit, ["Value"] = Value };
		}
	}

	public class Seat
	{
		public string Uid, Name, Pic;
		public UserRecord User;
		public Conn Conn;
		public int Pos, Ps = 3, Hp, Hw;
		public List<Card> Cards = new List<Card>();
		/// <summary>Flexi: the set the next card change deals.</summary>
		public List<Card> Next;
		public bool Seen;
		public double BotChips, Bet, Cl, Cw;

		public bool Active { get { return Ps == 1 || Ps == 2; } }

		public double Chips
		{
			get { return User != null ? User.Chips : BotChips; }
			set
			{
				if (User == null)
					BotChips = value;
				else
				{
					User.Chips = value;
					User.Touch();
				}
			}
		}

		/// <summary>A bot's short profile (getuserdata), from its seat.</summary>
		public JsonObject Short()
		{
			return new JsonObject { ["uid"] = Uid, ["na"] = Name, ["pi"] = Pic, ["lvl"] = 1, ["title"] = Server.LevelOf(1).Title, ["cc"] = BotChips,
				["lbr"] = 0, ["hw"] = Hw, ["hp"] = Hp, ["bpw"] = 0, ["bhe"] = null, ["bhev"] = new JsonObject() };
		}

		public JsonObject ToJson()
		{
			return new JsonObject { ["php"] = User != null ? User.HandsPlayed : Hp, ["phw"] = User != null ? User.HandsWon : Hw,
				["pcl"] = User != null ? User.ChipsLost : Cl, ["pcw"] = User != null ? User.ChipsWon : Cw, ["uid"] = Uid, ["name"] = Name,
				["pic"] = Pic, ["ps"] = Ps, ["pos"] = Pos, ["ftue"] = 0, ["jtps"] = 0 };
		}
	}

	/// <summary>All calls run under Server.Lock.</summary>
	public class Table
	{
		public const double NoLimit = 1.7976931348623158E+307;
		// Player states and game states of the client.
		const int SEEN = 1, BLIND = 2, WAITING = 3, PACKED = 5, G_WAITING = 1, G_STARTING = 2, G_RUNNING = 3, G_CLOSING = 4;
		static readonly string[] HandNames = { "High", "Pair", "Color", "Sequence", "Pure Sequence", "Trail" };
		static readonly string[] BotNames = { "Priya", "Arjun", "Kabir", "Meera", "Rohan", "Anjali", "Vikram", "Sana" };
		static readonly Random rng = new Random();
		static int botCount = 0;

		public string Gid, Type, Cid, AdminName, AdminPic, Turn;
		public bool Private, Jump;
		// A tutorial table: its script is empty, the stand-in has no scripted first game.
		public bool Ftue;
		public int Level, State = G_WAITING;
		public double Boot, MaxChaal, PotLimit, Pot, Bea, Tips;
		public List<Seat> Seats = new List<Seat>();
		public Card Joker;
		JsonNode nextSettings;
		bool settingsDue;
		List<Card> deck;
		Seat asker, asked;
		int bets, step;
		Timer timer;
		bool closed;

		// ---- plumbing ----

		/// <summary>Runs the step after the delay unless another step was scheduled meanwhile.</summary>
		void After(double seconds, Action action)
		{
			int my = ++step;
			if (timer != null)
				timer.Dispose();
			timer = new Timer(delegate {
				lock (Server.Lock)
				{
					try { if (my == step && !closed) action(); } catch (Exception e) { Server.Log("table " + Gid + ": " + e); }
				}
			}, null, (int)(seconds * 1000), Timeout.Infinite);
		}

		public void Close()
		{
			closed = true;
			if (timer != null)
				timer.Dispose();
		}

		void Broadcast(int msg, JsonNode data, JsonNode xtra, Seat except = null)
		{
			foreach (Seat s in Seats.Where(x => x.Conn != null && x != except))
				s.Conn.Send(msg, data, xtra);
		}

		/// <summary>MESSAGE_GAME_BROADCAST: the table state (or null) around an inner message.</summary>
		void Inner(int msg, JsonNode data, JsonNode xtra, bool withState = true, Seat except = null)
		{
			Broadcast(28, withState ? State_() : null, new JsonObject { ["Msg"] = msg, ["Data"] = data == null ? null : data.DeepClone(), ["XtraData"] = xtra == null ? null : xtra.DeepClone() }, except);
		}

		static JsonArray CardsJson(List<Card> cards)
		{
			return new JsonArray(cards.Select(c => (JsonNode)c.ToJson()).ToArray());
		}

		static double D(JsonNode n)
		{
			double d;
			return n != null && double.TryParse(n.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		List<Seat> ActiveSeats()
		{
			return Seats.Where(s => s.Active).OrderBy(s => s.Pos).ToList();
		}

		Seat ByUid(string uid)
		{
			return Seats.FirstOrDefault(s => s.Uid == uid);
		}

		/// <summary>The table state of protocol §4.4.</summary>
		public JsonObject State_()
		{
			JsonObject ext = new JsonObject { ["fsp"] = 0.5, ["fc"] = Boot, ["jcard"] = Joker == null ? null : Joker.ToJson(), ["xpot"] = 0 };
			return new JsonObject { ["gid"] = Gid, ["cid"] = Cid, ["gt"] = Type, ["ba"] = Boot, ["bea"] = Bea, ["mc"] = MaxChaal, ["tp"] = PotLimit,
				["pot"] = Pot, ["state"] = State, ["tbp"] = Seats.Count(s => s.User == null), ["trp"] = Seats.Count(s => s.User != null), ["ext"] = ext,
				["ftue"] = Ftue, ["ua"] = "[]", ["FtueState"] = 0, ["uidJTP"] = new JsonArray(),
				["players"] = new JsonObject { ["Plrs"] = new JsonArray(Seats.OrderBy(s => s.Pos).Select(s => (JsonNode)s.ToJson()).ToArray()) },
				["dd"] = new JsonObject { ["chips"] = Tips, ["id"] = 1, ["name"] = "Tina" }, ["lvl"] = Level, ["an"] = AdminName, ["ap"] = AdminPic };
		}

		// ---- seats ----

		int FreePos()
		{
			for (int p = 1; p <= 5; p++)
				if (!Seats.Any(s => s.Pos == p))
					return p;
			return 0;
		}

		public void Join(Conn c)
		{
			Seat s = ByUid(c.User.Uid);
			if (s != null)
			{
				if (s.Conn != null)
					s.Conn.Table = null;
			}
			else
			{
				if (FreePos() == 0)
				{
					Seat bot = Seats.FirstOrDefault(x => x.User == null && !x.Active);
					if (bot == null)
					{
						c.Send(55, "", null);
						return;
					}
					RemoveSeat(bot);
				}
				s = new Seat { Uid = c.User.Uid, Name = c.User.Name, Pic = c.User.Pic, User = c.User, Pos = FreePos() };
				Seats.Add(s);
			}
			s.Conn = c;
			c.Table = this;
			Broadcast(8, State_(), s.Uid);
			if (!Private)
				while (Seats.Count < Tables.BotSeats)
					AddBot();
			if (State == G_WAITING)
				After(2, StartOrWait);
		}

		void AddBot()
		{
			int n = ++botCount;
			Seat b = new Seat { Uid = "bot" + n, Name = BotNames[n % BotNames.Length], Pic = Server.BaseUrl + "pic/bot" + n + ".png", BotChips = Boot * 200, Pos = FreePos() };
			Seats.Add(b);
			Broadcast(8, State_(), b.Uid, b);
		}

		void RemoveSeat(Seat s)
		{
			Seats.Remove(s);
			if (s.Conn != null)
				s.Conn.Table = null;
			Broadcast(9, new JsonObject { ["cc"] = s.Chips }, s.Uid);
		}

		/// <summary>A player leaves (socket closed, leave or switch): an active hand goes on without them.</summary>
		public void Leave(Conn c)
		{
			Seat s = Seats.FirstOrDefault(x => x.Conn == c);
			if (s == null)
				return;
			bool theirTurn = Turn == s.Uid, wasActive = s.Active && State == G_RUNNING;
			RemoveSeat(s);
			if (!Seats.Any(x => x.User != null))
			{
				Close();
				Tables.All.Remove(this);
				return;
			}
			if (wasActive)
				Gone(s, theirTurn);
		}

		// ---- the hand ----

		void StartOrWait()
		{
			foreach (Seat b in Seats.Where(x => x.User == null && x.Chips < Boot * 10))
				b.Chips = Boot * 200;
			if (Seats.Count(s => s.Chips >= Boot) >= 2)
			{
				StartHand();
				return;
			}
			State = G_WAITING;
			Broadcast(73, null, null);
		}

		void StartHand()
		{
			// Admin settings apply after a closing (where the tables reload into a new type); after a type change each
			// player first gets its join at the reloaded table.
			if (nextSettings != null && settingsDue)
			{
				string type = Type;
				Boot = D(nextSettings["ba"]);
				MaxChaal = D(nextSettings["mc"]);
				PotLimit = D(nextSettings["tp"]);
				if (nextSettings["gt"] != null)
					Type = nextSettings["gt"].ToString();
				Level = (int)D(nextSettings["lvl"]);
				nextSettings = null;
				if (Type != type)
				{
					After(6, delegate {
						foreach (Seat s in Seats.Where(x => x.Conn != null))
							s.Conn.Send(8, State_(), s.Uid);
						After(2, StartOrWait);
					});
					return;
				}
			}
			deck = new List<Card>();
			for (int suit = 0; suit < 4; suit++)
				for (int v = 1; v <= 13; v++)
					deck.Add(new Card { Suit = suit, Value = v });
			deck = deck.OrderBy(x => rng.Next()).ToList();
			int count = Type == "fourcard" ? 4 : Type == "onecard" ? 1 : 3;
			Pot = 0;
			Bea = Boot;
			bets = 0;
			asker = asked = null;
			foreach (Seat s in Seats.OrderBy(x => x.Pos))
			{
				s.Cards.Clear();
				s.Seen = false;
				s.Bet = 0;
				s.Next = null;
				if (s.Chips < Boot)
				{
					s.Ps = WAITING;
					if (s.Conn != null)
						s.Conn.Send(29, Boot, null);
					continue;
				}
				s.Ps = BLIND;
				Take(s, Boot);
				s.Cards.AddRange(deck.Take(count));
				deck.RemoveRange(0, count);
			}
			Joker = Type == "hukam" ? deck[0] : null;
			State = G_STARTING;
			Broadcast(10, State_(), null);
			State = G_RUNNING;
			foreach (Seat s in ActiveSeats().Where(x => x.Conn != null))
			{
				JsonNode cards = CardsJson(s.Cards);
				if (Type == "allopen")
					cards = new JsonArray(ActiveSeats().Where(x => x != s).Select(x => (JsonNode)new JsonObject { ["uid"] = x.Uid, ["cards"] = CardsJson(x.Cards) }).ToArray());
				s.Conn.Send(48, s.User.ToJson(), cards);
			}
			List<Seat> act = ActiveSeats();
			Turn = act[rng.Next(act.Count)].Uid;
			Broadcast(11, State_(), Turn);
			BeginTurn();
		}

		void Take(Seat s, double amount)
		{
			s.Chips -= amount;
			s.Bet += amount;
			Pot += amount;
		}

		void BeginTurn()
		{
			Seat s = ByUid(Turn);
			if (s.User == null)
				After(Tables.BotSeconds, delegate { BotAct(s); });
			else
				After(Tables.TurnSeconds, delegate { Pack(s); });
		}

		Seat Neighbour(Seat from, int dir)
		{
			List<Seat> act = ActiveSeats();
			for (int i = 1; i <= 5; i++)
			{
				int pos = ((from.Pos - 1 + dir * i) % 5 + 5) % 5 + 1;
				Seat s = act.FirstOrDefault(x => x.Pos == pos);
				if (s != null && s != from)
					return s;
			}
			return null;
		}

		/// <summary>Stake bounds as the client computes them: from the last bet (bea), the bettor's and the previous player's state.</summary>
		public void Bounds(Seat s, out double min, out double max)
		{
			Seat prev = Neighbour(s, -1);
			bool prevSeen = prev != null && prev.Seen;
			if (!s.Seen)
			{
				min = prevSeen ? Bea / 2 : Bea;
				max = prevSeen ? Bea : Bea * 2;
			}
			else
			{
				min = prevSeen ? Bea : Bea * 2;
				max = prevSeen ? Bea * 2 : Bea * 4;
			}
			if (min > MaxChaal || max > MaxChaal)
				min = max = MaxChaal;
		}

		void NextTurn(Seat from)
		{
			List<Seat> act = ActiveSeats();
			if (act.Count == 1)
			{
				EndHand(act[0]);
				return;
			}
			if (Pot >= PotLimit)
			{
				Broadcast(46, null, null);
				Showdown(act);
				return;
			}
			Seat next = Neighbour(from, 1);
			Turn = next.Uid;
			Broadcast(19, State_(), Turn);
			BeginTurn();
		}

		public void OnAction(Conn c, int msg, JsonNode data, JsonNode xtra)
		{
			Seat s = Seats.FirstOrDefault(x => x.Conn == c);
			if (s == null)
				return;
			switch (msg)
			{
				case 32:
					Inner(32, data == null ? "" : data.ToString(), s.Uid, false);
					return;
				case 20:
					double tip = D(data);
					if (tip > 0 && s.Chips >= tip)
					{
						s.Chips -= tip;
						Tips += tip;
						Inner(20, s.Uid, tip, false);
					}
					return;
				case 57:
					Gift(s, xtra is JsonObject ? xtra : JsonNode.Parse(xtra.ToString()));
					return;
				case 54:
					if (Private && s.Uid == Cid)
					{
						nextSettings = JsonNode.Parse(xtra.ToString());
						Inner(54, nextSettings, null);
					}
					return;
				case 56:
					c.Send(56, new JsonArray(Seats.Select(x => (JsonNode)new JsonObject { ["ps"] = x.Ps, ["cc"] = x.Chips, ["uid"] = x.Uid, ["name"] = x.Name }).ToArray()), null);
					return;
			}
			if (State != G_RUNNING || !s.Active)
				return;
			if (msg == 17 && !s.Seen)
			{
				See(s);
				c.Send(17, State_(), null);
			}
			else if (msg == 59 && Type == "flexi")
				ChangeCards(s);
			else if (msg == 14)
				Pack(s);
			else if ((msg == 37 || msg == 38) && s == asked)
				SideshowAnswer(msg == 37);
			else if (Turn == s.Uid && asked == null)
			{
				if (msg == 15 || msg == 16)
					Bet(s, D(data), msg);
				else if (msg == 12)
					Show(s);
				else if (msg == 13)
					SideshowAsk(s);
			}
		}

		void See(Seat s)
		{
			s.Seen = true;
			s.Ps = SEEN;
			Inner(17, s.Uid, null, true, s);
		}

		void Bet(Seat s, double amount, int msg)
		{
			double min, max;
			Bounds(s, out min, out max);
			if ((msg == 15) != s.Seen || amount < min - 0.01 || amount > max + 0.01 || s.Chips < amount)
			{
				if (s.Conn != null)
					s.Conn.Send(msg == 15 ? 26 : 21, null, null);
				return;
			}
			Take(s, amount);
			Bea = amount;
			bets++;
			if (s.Conn != null)
				s.Conn.Send(msg, s.Uid, amount);
			Inner(msg, s.Uid, amount);
			NextTurn(s);
		}

		void Show(Seat s)
		{
			double min, max;
			Bounds(s, out min, out max);
			List<Seat> act = ActiveSeats();
			if ((act.Count != 2 && Pot <= 0.5 * PotLimit) || s.Chips < min)
			{
				if (s.Conn != null)
					s.Conn.Send(23, null, null);
				return;
			}
			Take(s, min);
			if (s.Conn != null)
				s.Conn.Send(12, s.Uid, min);
			Inner(12, s.Uid, null);
			Showdown(act);
		}

		void SideshowAsk(Seat s)
		{
			Seat prev = Neighbour(s, -1);
			double min, max;
			Bounds(s, out min, out max);
			if (!s.Seen || prev == null || !prev.Seen || s.Chips < min)
			{
				if (s.Conn != null)
					s.Conn.Send(24, null, null);
				return;
			}
			Take(s, min);
			asker = s;
			asked = prev;
			if (s.Conn != null)
				s.Conn.Send(13, new JsonObject { ["uid"] = s.Uid }, prev.Uid);
			if (prev.Conn != null)
				prev.Conn.Send(13, s.Uid, prev.Uid);
			Inner(13, s.Uid, prev.Uid);
			if (prev.User == null)
				After(Tables.BotSeconds, delegate { SideshowAnswer(Rank(prev.Cards)[0] >= 1); });
			else
				After(10, delegate { SideshowAnswer(false); });
		}

		void SideshowAnswer(bool accept)
		{
			Seat from = asker, to = asked;
			if (from == null)
				return;
			asker = asked = null;
			if (!accept)
			{
				if (from.Conn != null)
					from.Conn.Send(38, to.Uid, to.Uid);
				Inner(38, null, to.Uid, true, from);
				NextTurn(from);
				return;
			}
			if (from.Conn != null)
				from.Conn.Send(37, to.Uid, to.Uid);
			Inner(37, null, to.Uid, false, from);
			bool askerWins = Compare(Rank(from.Cards), Rank(to.Cards)) > 0;
			Seat winner = askerWins ? from : to, loser = askerWins ? to : from;
			loser.Ps = PACKED;
			foreach (Seat s in new Seat[] { from, to }.Where(x => x.Conn != null))
				s.Conn.Send(39, new JsonObject { ["uid"] = winner.Uid, ["cards"] = CardsJson(winner.Cards) }, new JsonObject { ["uid"] = loser.Uid, ["cards"] = CardsJson(loser.Cards) });
			foreach (Seat s in Seats.Where(x => x.Conn != null && x != from && x != to))
				s.Conn.Send(28, State_(), new JsonObject { ["Msg"] = 39, ["Data"] = winner.Uid, ["XtraData"] = loser.Uid });
			NextTurn(from);
		}

		void Pack(Seat s)
		{
			if (!s.Active)
				return;
			s.Ps = PACKED;
			if (s == asker || s == asked)
				Inner(49, asker.Uid, asked.Uid);
			Inner(14, s.Uid, null);
			Gone(s, Turn == s.Uid);
		}

		/// <summary>After a pack or a leave: a pending sideshow is dropped and the turn moves on when it has to.</summary>
		void Gone(Seat s, bool theirTurn)
		{
			Seat from = asker;
			bool wasAsked = s == asked;
			if (s == asker || s == asked)
				asker = asked = null;
			if (wasAsked)
				NextTurn(from);
			else if (theirTurn || ActiveSeats().Count < 2)
				NextTurn(s);
		}

		void Gift(Seat s, JsonNode g)
		{
			int count = g["to"] is JsonArray ? ((JsonArray)g["to"]).Count : 1;
			JsonNode gift = Server.GiftOf(g["id"] == null ? "" : g["id"].ToString());
			UserRecord u = s.User;
			double price;
			if (gift == null)
				return;
			if (!Server.TakeGift(u, g, gift, count, out price))
			{
				s.Conn.Send(58, s.Uid, u.ToJson());
				return;
			}
			g["price"] = price;
			s.Conn.Send(57, u.ToJson(), g);
			Inner(57, s.Uid, g, false, s);
		}

		void Showdown(List<Seat> act)
		{
			JsonArray all = new JsonArray(act.Select(x => (JsonNode)new JsonObject { ["uid"] = x.Uid, ["cards"] = CardsJson(x.Cards) }).ToArray());
			Broadcast(40, all, State_());
			Seat best = act[0], low = act[0];
			foreach (Seat s in act.Skip(1))
			{
				if (Compare(Rank(s.Cards), Rank(best.Cards)) * (Type == "mufli" ? -1 : 1) > 0)
					best = s;
				if (Compare(Rank(s.Cards), Rank(low.Cards)) < 0)
					low = s;
			}
			// High-low: the highest and the lowest hand share the pot.
			EndHand(best, Type == "highlow" && low != best ? low : null);
		}

		void EndHand(Seat winner, Seat low = null)
		{
			State = G_CLOSING;
			Turn = null;
			asker = asked = null;
			double won = low == null ? Pot : Pot / 2;
			winner.Chips += won;
			if (low != null)
				low.Chips += won;
			Pot = 0;
			string hand = Type == "555" ? Diff555(winner.Cards).ToString() : HandNames[Rank(winner.Cards)[0]];
			Dictionary<Seat, int> ranks = Seats.Where(x => x.Conn != null).ToDictionary(x => x, x => Server.GlobalRank(x.User));
			foreach (Seat s in Seats.Where(x => x.Cards.Count > 0))
			{
				bool win = s == winner || s == low;
				s.Hp++;
				s.Cl += s.Bet;
				if (win)
				{
					s.Hw++;
					s.Cw += won;
				}
				if (s.User != null)
					Record(s.User, s.Cards, win, s.Bet, won);
			}
			JsonNode cc = new JsonObject { ["uid"] = winner.Uid, ["cc"] = winner.Chips };
			if (low != null)
				cc = new JsonArray(cc, new JsonObject { ["uid"] = low.Uid, ["cc"] = low.Chips });
			foreach (Seat s in Seats.Where(x => x.Conn != null))
				s.Conn.Send(36, s == winner || s == low ? (JsonNode)s.User.ToJson() : hand, cc);
			// Insured players: a game of cover used, a loss refunded (MESSAGE_PLAYER_INSURANCE_UPDATE, XtraData the refund).
			foreach (Seat s in Seats.Where(x => x.Conn != null && x.Cards.Count > 0))
			{
				double refund = Server.Insure(s.User, s == winner || s == low ? 0 : s.Bet);
				if (refund > 0)
					s.Conn.Send(72, s.User.ToJson(), refund);
			}
			// A changed leaderboard rank goes to its player (Data: the rank before, XtraData: the rank now).
			foreach (Seat s in ranks.Keys.Where(x => Server.GlobalRank(x.User) != ranks[x]))
				s.Conn.Send(50, ranks[s], Server.GlobalRank(s.User));
			After(Tables.WinnerSeconds, Closing);
		}

		/// <summary>Hand results onto the player's record: counters, best hands, level (one level per ten hands played).</summary>
		void Record(UserRecord u, List<Card> cards, bool win, double bet, double won)
		{
			u.HandsPlayed++;
			u.ChipsLost += bet;
			JsonArray hand = CardsJson(cards);
			if (win)
			{
				u.HandsWon++;
				u.ChipsWon += won;
				u.BiggestPot = Math.Max(u.BiggestPot, won);
			}
			if (u.BestHand == null || Compare(Score(cards), Score(Parse(u.BestHand))) > 0)
				u.BestHand = hand.DeepClone();
			JsonObject v = u.Variations[Type] as JsonObject;
			if (v == null)
				u.Variations[Type] = v = new JsonObject { ["hw"] = 0, ["hp"] = 0, ["bpw"] = 0, ["bhe"] = null };
			v["hp"] = (int)v["hp"] + 1;
			if (win)
			{
				v["hw"] = (int)v["hw"] + 1;
				v["bpw"] = Math.Max(D(v["bpw"]), won);
			}
			if (v["bhe"] == null || Compare(Score(cards), Score(Parse(v["bhe"]))) > 0)
				v["bhe"] = hand.DeepClone();
			u.Level = Math.Min(Server.Levels.Count, Math.Max(u.Level, 1 + u.HandsPlayed / 10));
			u.Touch();
		}

		void Closing()
		{
			Broadcast(18, null, null);
			settingsDue = nextSettings != null;
			foreach (Seat s in Seats)
			{
				s.Ps = WAITING;
				s.Cards.Clear();
				if (s.Conn != null)
					s.Conn.Send(47, s.User.ToJson(), null);
			}
			State = G_WAITING;
			Tips = 0;
			After(Tables.ClosingSeconds, StartOrWait);
		}

		// ---- variations ----

		/// <summary>Flexi: the first request of a hand (sent at its start) only draws the next set; a later one, with seen
		/// cards, pays the charge (ext.fc; into the pot, or to the house with flag flexi_to_house), takes that set and
		/// draws another. The reply carries the set drawn; the others hear of the change.</summary>
		void ChangeCards(Seat s)
		{
			bool paid = s.Next != null;
			if (deck.Count < 3 || paid && (!s.Seen || s.Chips < Boot))
			{
				s.Conn.Send(60, null, null);
				return;
			}
			if (paid)
			{
				if (Server.Flags["flexi_to_house"].ToString() == "true")
					s.Chips -= Boot;
				else
					Take(s, Boot);
				s.Cards = s.Next;
			}
			s.Next = deck.Take(3).ToList();
			deck.RemoveRange(0, 3);
			s.Conn.Send(59, CardsJson(s.Next), s.User.ToJson());
			if (paid)
				Inner(59, State_(), s.Uid, true, s);
		}

		bool IsJoker(Card c)
		{
			return Type == "ak47" ? c.Value == 1 || c.Value == 13 || c.Value == 4 || c.Value == 7 : Type == "hukam" && Joker != null && c.Value == Joker.Value;
		}

		/// <summary>A hand's score at this table: a joker (ak47: A, K, 4, 7; hukam: cards of the joker's value) stands for the
		/// card that makes the best hand; 555: the closer to 555 the better.</summary>
		public int[] Rank(List<Card> cards)
		{
			if (Type == "555")
				return new int[] { 0, -Diff555(cards) };
			List<Card> plain = cards.Where(c => !IsJoker(c)).ToList();
			if (plain.Count == cards.Count)
				return Score(cards);
			if (plain.Count < 2)
				return new int[] { 5, plain.Count == 1 ? plain[0].Rank : 14 };
			int[] best = null;
			for (int v = 1; v <= 13; v++)
				for (int suit = 0; suit < 4; suit++)
				{
					int[] sc = Score(plain.Concat(new Card[] { new Card { Suit = suit, Value = v } }).ToList());
					if (best == null || Compare(sc, best) > 0)
						best = sc;
				}
			return best;
		}

		/// <summary>555: how far the number the three cards make (in their best order; A is 1, ten and faces 0) is from 555.</summary>
		public static int Diff555(List<Card> cards)
		{
			int[] d = cards.Select(c => c.Value >= 10 ? 0 : c.Value).ToArray();
			int best = int.MaxValue;
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					if (j != i)
						best = Math.Min(best, Math.Abs(100 * d[i] + 10 * d[j] + d[3 - i - j] - 555));
			return best;
		}

		// ---- bots ----

		void BotAct(Seat b)
		{
			if (Turn != b.Uid || State != G_RUNNING)
				return;
			if (!b.Seen && (bets >= Seats.Count || rng.Next(3) == 0))
				See(b);
			int[] score = Rank(b.Cards);
			int active = ActiveSeats().Count;
			double min, max;
			Bounds(b, out min, out max);
			if (b.Seen && score[0] == 0 && score[1] < 12 && rng.Next(2) == 0 || b.Chips < max)
				Pack(b);
			else if (active == 2 && b.Seen && (score[0] >= 1 || bets > 8))
				Show(b);
			else
				Bet(b, b.Seen && score[0] >= 2 ? max : min, b.Seen ? 15 : 16);
		}

		// ---- hands ----

		static List<Card> Parse(JsonNode cards)
		{
			return ((JsonArray)cards).Select(c => new Card { Suit = (int)c["Suit"], Value = (int)c["Value"] }).ToList();
		}

		/// <summary>Comparable score: category (0 high card … 5 trail) then ranks; four cards: the best three.</summary>
		public static int[] Score(List<Card> cards)
		{
			if (cards.Count == 1) // one card: a tie goes to the higher suit
				return new int[] { 0, cards[0].Rank, cards[0].Suit };
			if (cards.Count > 3)
			{
				int[] best = null;
				for (int skip = 0; skip < cards.Count; skip++)
				{
					int[] sc = Score(cards.Where((c, i) => i != skip).ToList());
					if (best == null || Compare(sc, best) > 0)
						best = sc;
				}
				return best;
			}
			int[] r = cards.Select(c => c.Rank).OrderByDescending(x => x).ToArray();
			bool flush = cards.All(c => c.Suit == cards[0].Suit);
			bool lowAce = r[0] == 14 && r[1] == 3 && r[2] == 2;
			bool seq = lowAce || (r[0] == r[1] + 1 && r[1] == r[2] + 1);
			int top = lowAce ? 15 : r[0] == 14 && r[1] == 13 ? 16 : r[0];
			if (r[0] == r[2])
				return new int[] { 5, r[0] };
			if (seq)
				return new int[] { flush ? 4 : 3, top };
			if (flush)
				return new int[] { 2, r[0], r[1], r[2] };
			if (r[0] == r[1] || r[1] == r[2])
				return new int[] { 1, r[1], r[0] == r[1] ? r[2] : r[0] };
			return new int[] { 0, r[0], r[1], r[2] };
		}

		public static int Compare(int[] a, int[] b)
		{
			for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
				if (a[i] != b[i])
					return a[i].CompareTo(b[i]);
			return a.Length.CompareTo(b.Length);
		}
	}
}
