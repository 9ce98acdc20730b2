using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// Test set-up: a fresh engine and player folder, and the server stand-in in-process.
public static class Harness
{
	static bool serverStarted;

	/// <summary>A new program start; with log given, every line the program logs is kept there.</summary>
	public static void Begin(List<string> log = null)
	{
		EngineHost.Reset();
		EngineHost.ClockSpeed = 1;
		Facebook.Unity.FB.StandIn.Reset();
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "cardgame-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineHost.DataPath);
		// the process-wide flags as a new process starts them (Globals' static constructor)
		foreach (GameFlags f in Enum.GetValues(typeof(GameFlags)))
			Globals.Flags[f] = f == GameFlags.GAME_FLAG_SET_SESSION_START_CHIPS;
		foreach (StarterPackTriggerFlags f in Enum.GetValues(typeof(StarterPackTriggerFlags)))
			Globals.StarerFlags[f] = false;
		// and the invitations of a new process (its migration timer runs on the wall clock)
		typeof(InvitationManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		if (log != null)
			EngineHost.LogSink = delegate(string line) { lock (log) { log.Add(line); } };
	}

	public static void StartServer()
	{
		if (!serverStarted) {
			GameServer.Server.Start();
			serverStarted = true;
		}
	}
}
