// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3): hits are logged and kept in a list, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	/// <summary>Not part of the plug-in: every hit logged in this run, for the tests.</summary>
	public static readonly List<string> Hits = new List<string>();

	public string bundleVersion;

	public void LogScreen(string title)
	{
		Hit("screen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Hit("event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}

	void Hit(string hit)
	{
		lock (Hits)
			Hits.Add(hit);
		Debug.Log("GA stand-in (" + bundleVersion + "): " + hit);
	}
}
