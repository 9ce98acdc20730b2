/*
 * Gives every LotteryEndPoint value a new field set holding only the current user's uid, replacing
 * any earlier set; with no GameManager or user, the uid field is empty.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The POST fields of each lottery endpoint, rebuilt before every request.
/// </summary>
public static class LotteryQueryFormData
{
	public static IDictionary<LotteryEndPoint, IEnumerable<KeyValuePair<string, string>>> mQueries = new Dictionary<LotteryEndPoint, IEnumerable<KeyValuePair<string, string>>>();

	public static void ResetFormData()
	{
		User user = GameManager.Instance != null ? GameManager.Instance.GetUser() : null;
		string uid = user != null ? user.uid : string.Empty;
		foreach (LotteryEndPoint endPoint in Enum.GetValues(typeof(LotteryEndPoint)))
		{
			// A separate dictionary per endpoint, so changing one endpoint's fields does not
			// change the others.
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields["uid"] = uid;
			mQueries[endPoint] = fields;
		}
	}
}
