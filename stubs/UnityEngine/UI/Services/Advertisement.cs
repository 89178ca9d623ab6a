// Stand-in for the ad service: Unity Ads (UnityEngine.Advertisements). No ad is shown; Show reports a result at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		// Stand-in only: what IsReady answers and the result every Show reports (Failed when not ready).
		public static bool ready = true;
		public static ShowResult nextResult = ShowResult.Finished;

		public static bool IsReady(string placementId) { return ready; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = ready ? nextResult : ShowResult.Failed;
			Debug.Log("Advertisement.Show(" + (placementId ?? "default") + "): " + result + " (stand-in, no ad service)");
			if (showOptions != null && showOptions.resultCallback != null)
				showOptions.resultCallback(result);
		}
	}
}
