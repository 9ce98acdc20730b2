// The game server stand-in (plain, not the real server): the operator's console on standard input, for host runs
// (tests set the same state directly).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static partial class Server
	{
		/// <summary>Reads operator lines until the input ends: "NAME=VALUE" publishes a runtime flag (the value as JSON,
		/// else as text), "config FLAG FILE" publishes FILE as the new version of a config file (both raise the flag
		/// version), "clock SECONDS" moves the server's clock on, "user UID FIELD=VALUE" edits a stored player.</summary>
		static void ReadConsole()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] w = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0)
					continue;
				lock (Lock)
				{
					if (w[0] == "clock" && w.Length == 2)
						ClockOffset += long.Parse(w[1]);
					else if (w[0] == "user" && w.Length == 3 && Find(w[1]) != null && w[2].Contains("="))
					{
						FieldInfo fi = typeof(UserRecord).GetField(w[2].Substring(0, w[2].IndexOf('=')));
						string v = w[2].Substring(w[2].IndexOf('=') + 1);
						// JSON fields (e.g. Insurance={"ip":0.5,...}, Friends=["100002"], FbCooldowns={"tok":1900000000}) take JSON text.
						fi.SetValue(Find(w[1]), fi.FieldType == typeof(JsonObject) ? JsonNode.Parse(v) : v.StartsWith("[") || v.StartsWith("{")
							? JsonSerializer.Deserialize(v, fi.FieldType) : Convert.ChangeType(v, fi.FieldType, CultureInfo.InvariantCulture));
						Find(w[1]).Touch();
					}
					else if (w[0] == "config" && w.Length == 3 && ConfigFiles.ContainsKey(w[1]))
					{
						ConfigEdits[w[1]] = File.ReadAllText(w[2]);
						FlagsVersion++;
					}
					else if (w[0].Contains("="))
					{
						string a = line.Trim(), value = a.Substring(a.IndexOf('=') + 1);
						JsonNode node;
						try { node = JsonNode.Parse(value); } catch (JsonException) { node = JsonValue.Create(value); }
						Flags[a.Substring(0, a.IndexOf('='))] = node;
						FlagsVersion++;
					}
					else
					{
						Console.WriteLine("[server] operator: not understood: " + line);
						continue;
					}
				}
				Console.WriteLine("[server] operator: " + line + " (flag version " + FlagsVersion + ")");
			}
		}
	}
}
