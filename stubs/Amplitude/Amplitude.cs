// Stands in for the Amplitude analytics SDK: records and prints its set-up, each event and each revenue.
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

public class Amplitude
{
	public static readonly List<string> Told = new List<string>();
	public static Amplitude Instance { get; } = new Amplitude();

	/// <summary>
	/// logging is never read: every call is printed to the Unity log whatever its value, and
	/// nothing reaches Amplitude.
	/// </summary>
	public bool logging;

	public void init(string apiKey) => Tell("init " + apiKey);
	public void trackSessionEvents(bool enabled) => Tell("trackSessionEvents " + enabled);
	public void logEvent(string eventType, IDictionary<string, object> eventProperties) => Tell("logEvent " + eventType + " " + JsonConvert.SerializeObject(eventProperties));
	public void logRevenue(string productId, int quantity, double price) => Tell("logRevenue " + productId + " x" + quantity + " " + price.ToString(CultureInfo.InvariantCulture));

	public void logRevenue(string productId, int quantity, double price, string receipt, string receiptSignature)
	{
		Tell("logRevenue " + productId + " x" + quantity + " " + price.ToString(CultureInfo.InvariantCulture) + " receipt " + receipt + " signature " + receiptSignature);
	}

	static void Tell(string what)
	{
		Told.Add(what);
		Debug.Log("[Amplitude] " + what);
	}
}
