public class ConstantsAndEnums
{
	/// <summary>
	/// Migration entry points as the int MigrationManager.checkMigrate takes.
	/// </summary>
	public static class MigrationEntry
	{
		public const int LEADERBOARD = (int)MigrateFrom.SCREEN_LEADERBOARD;
	}
}
