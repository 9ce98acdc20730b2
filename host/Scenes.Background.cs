// Background content: the music source (it loops, as a music AudioSource does) and the lobby's level label, which
// hears the level-up broadcast (tag "LevelUp", UpdatePlayerLevel.UpdateLevel).
using UnityEngine;

public static partial class Scenes
{
	static void RegisterBackground()
	{
		Fills["musicSrc"] = go => go.GetComponent<AudioSource>().loop = true;
	}

	/// <summary>Called from the lobby scene, after the lobby's labels exist.</summary>
	static void LobbyBackground(LobbySceneBtnBehavior lobby)
	{
		UILabel level = lobby.GetComponent<Lobby>().levelText;
		level.gameObject.tag = "LevelUp";
		level.gameObject.AddComponent<UpdatePlayerLevel>().levelText = level;
	}
}
