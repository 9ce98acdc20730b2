/*
 * Exception type that carries only a message, passing it to the base Exception.
 */
using System;
using UnityEngine;

public class SqliteException : Exception
{
	public SqliteException(string message)
		: base(message)
	{

	}
}
