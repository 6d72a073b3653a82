// Stand-in for the Amplitude analytics SDK: logs the calls; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class Amplitude
{
	static Amplitude instance;
	public static Amplitude Instance { get { return instance ??= new Amplitude(); } }

	string userId;

	/// <summary>
	/// apiKey is ignored here; the real SDK's init is configured by it.
	/// </summary>
	public void init(string apiKey) { Debug.Log("Amplitude.init"); }
	public void setUserId(string id) { userId = id; Debug.Log("Amplitude.setUserId " + id); }

	public void logEvent(string eventName, IDictionary<string, object> properties)
	{
		Debug.Log("Amplitude.logEvent " + eventName + " (user " + userId + ", " + (properties == null ? 0 : properties.Count) + " properties)");
	}
}
