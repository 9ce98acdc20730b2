using UnityEngine;
using System.IO;
using Microsoft.Data.Sqlite;

/// <summary>
/// A file database under Application.persistentDataPath, opened (and created when missing) by the
/// constructor.
/// </summary>
public class SqliteDatabase
{
	private readonly SqliteConnection connection;

	public SqliteDatabase(string dbName)
	{
		connection = new SqliteConnection("Data Source=" + Path.Combine(Application.persistentDataPath, dbName));
		connection.Open();
	}

	public void ExecuteNonQuery(string query)
	{
		try
		{
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = query;
				command.ExecuteNonQuery();
			}
		}
		catch (Microsoft.Data.Sqlite.SqliteException e)
		{
			throw new SqliteException(e.Message);
		}
	}
}
