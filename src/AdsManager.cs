/*
 * Decides when a video ad may be shown, shows it through Unity Ads and reports the outcome through
 * three serializable UnityEvents. A single instance is kept across scene loads. Eligibility
 * depends on the loaded level, the player's life and health, and static ad-timing state measured
 * against GameManager game time. IsAdAvailable counts each call, and showing an ad restarts that
 * timing through ResetAdTime(true). The Unity Ads result callback then raises the finished,
 * skipped or failed event.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Networking;

public class AdsManager : MonoBehaviour {
	#region AdUnityEvents
	[Serializable]
	public class AdsFinishedvent : UnityEvent {}
	public AdsFinishedvent onAdsFinished;
	[Serializable]
	public class AdsSkippedvent : UnityEvent {}
	public AdsSkippedvent onAdsSkipped;
	[Serializable]
	public class AdsFaileddvent : UnityEvent {}
	public AdsFinishedvent onAdsFailed;
	#endregion AdUnityEvents

	/// <summary>
	/// Static, so the count and timer are shared by every instance and survive scene loads along
	/// with the object.
	/// </summary>
	private static int showAdCount = 0;
	private static float showAdTime = 0;

	private static AdsManager s_Instance;
	public static AdsManager Instance {
    	get {
			// Falls back to a scene search when Awake has not registered an instance yet.
			if(s_Instance == null) {
				s_Instance = FindObjectOfType( typeof( AdsManager) ) as AdsManager;
			}
			
			return s_Instance;
		}
    }
	public float showAdFrequency = 1000.0f;
	public int showAdProbability = 10;

	// Awake function from Unity's MonoBehavior
	void Awake () {
		// Destroy the default object if needed
		if (s_Instance == null) {
			s_Instance = this;
		} else if (s_Instance != this) {
			Debug.LogWarning("More than one AdsManager component found in the scene!");
			DestroyImmediate(this.gameObject);
			return;
		}

		DontDestroyOnLoad(this.gameObject);
	}

	// OnDestroy function from Unity's MonoBehavior
	void OnDestroy() {
		// Only the registered instance clears the reference, so destroying a duplicate leaves the
		// live one in place.
		if(s_Instance == this) {
			s_Instance = null;
		}
	}

	#region Public
	public static void ResetAdTime(bool reinitValue) {
		if (reinitValue) {
			showAdTime = GameManager.Instance.gameTime;
			showAdCount = 0;
		} else {
			showAdTime = (GameManager.Instance.gameTime - showAdTime) / 3.0f;
			showAdTime = GameManager.Instance.gameTime - showAdTime;
			showAdCount /= 3;
		}
	}

	public void AnalyticsEvent(string eventName) {
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add( "level", GameManager.Instance.loadedLevel );
		data.Add( "life", GameManager.Instance.life );
		data.Add( "bubble", GameManager.Instance.player.GetComponent<PlayerHealth>().health );
		Analytics.CustomEvent(eventName, data);
	}

	public bool IsAdAvailable() {
		// Counts every call, including calls that return false, so frequent checks let the
		// count-based rule below trigger sooner.
		showAdCount++;
		// disable ads in loading levels
		int _Ad_Loading_Level = GameManager.Instance.loadedLevel;
		bool _adLoadinglevel = (_Ad_Loading_Level <= 7) ||
							(_Ad_Loading_Level == 20) ||
							(_Ad_Loading_Level == 21) ||
							(_Ad_Loading_Level == 33) ||
							(_Ad_Loading_Level == 34) ||
							(_Ad_Loading_Level == 58) ||
							(_Ad_Loading_Level == 59) ||
							(_Ad_Loading_Level == 60);
		if (!_adLoadinglevel) {
			int _health = GameManager.Instance.player.GetComponent<PlayerHealth>().health;
			// Requires health above 20 while lives remain, or above 30 otherwise.
			if ((GameManager.Instance.life > 0 && _health > 20) || _health > 30) {
				if (GameManager.Instance.gameTime - showAdTime > showAdFrequency) {
					return Advertisement.IsReady("video");
				} else if (showAdCount >= showAdProbability && GameManager.Instance.gameTime - showAdTime > 0.2f * showAdFrequency) {
					return Advertisement.IsReady("video");
				}
			}
		}
		return false;
	}

	public void ShowAdPlacement(bool skippable) {
		if (skippable) {
			ShowAdPlacement("video");
		} else {
			ShowAdPlacement(string.Empty);
		}
	}
	#endregion Public

	#region Private
	private void ShowAdPlacement(string zoneId) {
		// An empty id is turned into null, so the non-skippable overload passes a null placement
		// id rather than an empty string.
		if (string.IsNullOrEmpty(zoneId)) {
			zoneId = null;
		}

		if (Advertisement.IsReady(zoneId)) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show(zoneId, options);
			// The timer restarts when the ad starts, not when its result arrives.
			ResetAdTime(true);
		} else {
			// When nothing is ready, failure is reported at once and no result callback follows.
			onAdsFailed.Invoke();
		}
	}

	private void HandleShowResult(ShowResult result) {
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log("Video completed. Offer a reward to the player.");
			onAdsFinished.Invoke();
			break;
		case ShowResult.Skipped:
			Debug.LogWarning("Video was skipped.");
			onAdsSkipped.Invoke();
			break;
		case ShowResult.Failed:
			Debug.LogError("Video failed to show.");
			onAdsFailed.Invoke();
			break;
		}
	}
	#endregion Private
}
