/// <summary>
/// Screen a migration starts from, in MigrateFrom numbers.
/// </summary>
public enum GAME_SCREEN
{
	LOBBY = (int)MigrateFrom.SCREEN_LOBBY,
	TOURNAMENT = (int)MigrateFrom.SCREEN_GAME
}
