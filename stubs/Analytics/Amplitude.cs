// Stand-in for the Amplitude analytics SDK: records events, revenue and user properties and logs them.
using System.Collections.Generic;
using UnityEngine;

public class Amplitude
{
	public static Amplitude Instance = new Amplitude();
	public static string ApiKey;
	public static List<string> Events = new List<string>();
	public static List<IDictionary<string, object>> EventProperties = new List<IDictionary<string, object>>();
	public static List<IDictionary<string, object>> UserProperties = new List<IDictionary<string, object>>();
	public static List<string> Revenues = new List<string>();

	public void init(string apiKey)
	{
		ApiKey = apiKey;
		Debug.Log("Amplitude init " + apiKey);
	}

	public void logEvent(string evt)
	{
		logEvent(evt, null);
	}

	public void logEvent(string evt, IDictionary<string, object> properties)
	{
		Events.Add(evt);
		EventProperties.Add(properties);
		Debug.Log("Amplitude event " + evt + Describe(properties));
	}

	/// <summary>
	/// Unlike the SDK, this sends no revenue event: only the product id is kept, and quantity and
	/// price reach only the log.
	/// </summary>
	public void logRevenue(string productId, int quantity, double price)
	{
		Revenues.Add(productId);
		Debug.Log("Amplitude revenue " + productId + " x" + quantity + " " + price);
	}

	public void setUserProperties(IDictionary<string, object> properties)
	{
		UserProperties.Add(properties);
		Debug.Log("Amplitude user properties" + Describe(properties));
	}

	static string Describe(IDictionary<string, object> properties)
	{
		string text = "";
		if (properties != null)
			foreach (KeyValuePair<string, object> pair in properties)
				text += " " + pair.Key + "=" + pair.Value;
		return text;
	}
}
