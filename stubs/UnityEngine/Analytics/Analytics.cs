// Stand-in for Unity Analytics (UnityEngine.Analytics): events are written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	public static class Analytics
	{
		public static string userId { get; private set; }

		public static AnalyticsResult SetUserId(string userId)
		{
			Analytics.userId = userId;
			Debug.Log("Analytics user id: " + userId);
			return AnalyticsResult.Ok;
		}

		/// <summary>
		/// Only logs the event and returns Ok; Unity sends it to its service and can return an
		/// error result.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
			Debug.Log("Analytics event: " + customEventName + " {" + data + "}");
			return AnalyticsResult.Ok;
		}
	}
}
