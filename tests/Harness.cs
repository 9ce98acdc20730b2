using System;
using System.IO;
using UnityEngine;

// Test set-up: a fresh engine and player folder, and the server stand-in in-process.
public static class Harness
{
	static bool serverStarted;

	public static void Begin()
	{
		EngineHost.Reset();
		EngineHost.ClockSpeed = 1;
		Facebook.Unity.FB.StandIn.Reset();
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "cardgame-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineHost.DataPath);
	}

	public static void StartServer()
	{
		if (!serverStarted) {
			GameServer.Server.Start();
			serverStarted = true;
		}
	}
}
