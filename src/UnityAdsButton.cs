/*
 * Plays a Unity Ads placement when the button is clicked. It raises onAdsFinished on a completed
 * view and onAdsFailed when the ad isn't ready or fails to show; a skip raises neither.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Advertisements;

[RequireComponent (typeof (Button))]
public class UnityAdsButton : MonoBehaviour {

	public string zoneId;

	[System.Serializable]
	public class AdsFinishedvent : UnityEvent{}
	[System.Serializable]
	public class AdsFaileddvent : UnityEvent{}

	public AdsFinishedvent onAdsFinished;
	public AdsFinishedvent onAdsFailed;

	Button m_Button;

	void Start () {
		m_Button = GetComponent <Button> ();

		// The listener is added only when a Button is found on this object.
		if (m_Button) m_Button.onClick.AddListener(ShowAdPlacement);
	}

	void ShowAdPlacement () {
		// An empty zoneId falls back to "rewardedVideo", and the fallback is stored in the field
		// for later clicks.
		if (string.IsNullOrEmpty (zoneId))
			zoneId = "rewardedVideo";

        if (Advertisement.IsReady (zoneId)) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show (zoneId, options);
			// Runs only when an ad was actually shown, not on the failure path.
			AdsManager.ResetAdTime (false);
        } else {
            onAdsFailed.Invoke();
        }
	}

	void HandleShowResult (ShowResult result) {
		switch (result) {
		case ShowResult.Finished:
			Debug.Log("Video completed. Offer a reward to the player.");
			onAdsFinished.Invoke();
			break;
		case ShowResult.Skipped:
			Debug.LogWarning("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError("Video failed to show.");
			onAdsFailed.Invoke();
			break;
		}
	}
}
