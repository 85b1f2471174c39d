// Stand-in for the AppsFlyer attribution SDK: records the key, app id, launches and events and logs them.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer
{
	public static string DevKey, AppId;
	public static int Launches;
	public static List<string> Events = new List<string>();
	public static List<Dictionary<string, string>> EventValues = new List<Dictionary<string, string>>();

	public static void setAppsFlyerKey(string key)
	{
		DevKey = key;
	}

	public static void setAppID(string appId)
	{
		AppId = appId;
	}

	public static void trackAppLaunch()
	{
		Launches++;
		Debug.Log("AppsFlyer launch " + AppId);
	}

	/// <summary>
	/// The SDK reports the event to AppsFlyer; here a copy of the values is only stored and logged.
	/// </summary>
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Events.Add(eventName);
		EventValues.Add(new Dictionary<string, string>(eventValues));
		string text = "";
		foreach (KeyValuePair<string, string> pair in eventValues)
			text += " " + pair.Key + "=" + pair.Value;
		Debug.Log("AppsFlyer event " + eventName + text);
	}
}
