using GameServer;
using UnityEngine;
using Xunit;

// The start: loading scene, a new guest signed in, the lobby showing what the server gave; the same device again.
public class StartTests
{
	public static string Label(string name)
	{
		GameObject go = Commands.Find(name);
		UILabel label = go != null ? go.GetComponent<UILabel>() : null;
		return label != null ? label.text : null;
	}

	/// <summary>Starts the program on this player's data folder and runs it to the lobby.</summary>
	public static void StartToLobby()
	{
		Scenes.Register();
		Scenes.Start();
		Assert.True(EngineHost.RunUntil(() => Label("chipsAmt") != null && Label("chipsAmt").Length > 0, 30));
	}

	[Fact]
	public void ANewGuestReachesTheLobbyAndIsFoundAgainOnTheSameDevice()
	{
		Harness.Begin();
		Harness.StartServer();
		string data = EngineHost.DataPath;
		StartToLobby();
		UserRecord user;
		lock (Server.Lock) {
			user = Server.UsersByDevice[PlatformGlobals.DeviceId];
		}
		Assert.Equal(0, user.Nid);
		Assert.Equal("Level " + user.Level, Label("levelText"));
		Assert.Equal("₹" + user.Chips.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Label("chipsAmt"));

		EngineHost.Reset();
		EngineHost.DataPath = data;
		int users = Server.Users.Count;
		StartToLobby();
		Assert.Equal(users, Server.Users.Count);
		Assert.Same(user, Server.UsersByDevice[PlatformGlobals.DeviceId]);
	}

	[Fact]
	public void AFirstStartReachesTheLobbyWhenTheServerHasNoValueForTheFlowFlag()
	{
		Harness.Begin();
		Harness.StartServer();
		lock (Server.Lock) {
			Server.Flags.Remove("ftue_flow");
			Server.Flags["show_ftue"] = true;
		}
		try {
			StartToLobby();
		} finally {
			lock (Server.Lock) {
				Server.Reset();
			}
		}
	}
}
