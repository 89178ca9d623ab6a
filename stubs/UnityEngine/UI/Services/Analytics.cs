// Stand-in for the Unity engine: Unity Analytics (UnityEngine.Analytics); custom events are only logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string values = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics.CustomEvent " + customEventName + " {" + values + "}");
			return AnalyticsResult.Ok;
		}
	}
}
