/*
 * Sends game events to both Unity Analytics and Amplitude. initAnalyticsWithId has to run after
 * the user data is loaded, so that both services and every later event carry the user's ID. Until
 * then, events go out with user ID "-1". sendEvent merges the caller's properties with default
 * keys, then wraps them with device details and the A/B group into one Amplitude payload.
 */
using System.Collections.Generic;
using UnityEngine;
using Renvevo;
using Renvevo.Api;
using System;
using UnityEngine.Analytics;

public class AnalyticsCustom
{
	/// <summary>
	/// Holds "-1" until initAnalyticsWithId copies the user's ID into it.
	/// </summary>
	public static string DistinctID = "-1";
	public static bool isInit = false;

	public static void initAnalytics()
	{
        Amplitude.Instance.init("YOUR_AMPLITUDE_API_KEY");
    }

    public static void initAnalyticsWithId()
	{
		// isInit turns repeat calls into no-ops, so the Amplitude init and both user IDs are set
		// only once.
		if (isInit)
			return;
		initAnalytics ();
		DistinctID = Main.UserData.iD;

		Amplitude.Instance.setUserId (DistinctID);
        Analytics.SetUserId(DistinctID);

        isInit = true;
	}

	/// <summary>
	/// The caller's dictionary is used directly, so it gains the default keys added below. This
	/// method needs ABTestingManager.instance to be set already, because it reads the A/B group
	/// from it.
	/// </summary>
	public static void sendEvent (string category, string action, string label = "" , int val = -1, Dictionary<string, object> eventProperties = null)
	{
        // A null argument becomes an empty dictionary. Unity Analytics is called next, before any
        // defaults are added, so at that call it sees only the caller's keys.
        if (eventProperties == null)
        {
            eventProperties = new Dictionary<string, object>();
        }
        
        // unity event
        Analytics.CustomEvent(action, eventProperties);

        // amplitude event
        var eventData = new Dictionary<string, object>();

		eventData.Add("event_type", action);
		eventData.Add ("user_id", DistinctID);
		eventData.Add("platform", Application.platform.ToString());
		eventData.Add("language", I2.Loc.LocalizationManager.CurrentLanguageCode);



        var userData = new Dictionary<string, object>();

		userData.Add ("deviceModel", SystemInfo.deviceModel);
		userData.Add ("operatingSystem", SystemInfo.operatingSystem);
		userData.Add ("resolution", Screen.width + "x" + Screen.height);
		userData.Add ("abTesting", ABTestingManager.instance.currentABTesting);

		// Each default is added only when its key is missing, so caller values win. For example,
		// passing "label" keeps the caller's label, and omitting val sends "valeur" as -1.
		if(!eventProperties.ContainsKey("category"))
			eventProperties.Add ("category", category);

        if (!eventProperties.ContainsKey("label"))
            eventProperties.Add("label", label);

        if (!eventProperties.ContainsKey("valeur"))
            eventProperties.Add("valeur", val);

        if(!eventProperties.ContainsKey("Version"))
            eventProperties.Add("Version", Application.version);

        if (!eventProperties.ContainsKey("debug"))
            eventProperties.Add("debug", 0);

        eventData.Add("event_properties", eventProperties);
		eventData.Add("user_properties", userData);

        Amplitude.Instance.logEvent(action, eventData);
	}

	public static void sendScreen(string screenName)
	{
		return;
	}

	public static void sendTransaction()
	{
		return;
	}
}
