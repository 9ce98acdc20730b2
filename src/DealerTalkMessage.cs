/*
 * Pairs a dealer message text with an expression string.
 */
using UnityEngine;

public class DealerTalkMessage
{
	public string expression;
	public string msg;
}
