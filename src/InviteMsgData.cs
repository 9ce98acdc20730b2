/*
 * Wraps an array of invite strings in the single field invites.
 */
using System.Security.Cryptography;

public class InviteMsgData
{
	public string[] invites;
}
