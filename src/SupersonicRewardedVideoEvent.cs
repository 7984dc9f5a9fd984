/*
 * Listens for rewarded-video SDK callbacks, keeping AdManager's rewarded-video flag in step with
 * availability reports and bracketing each shown video with BeginAdvertise and EndAdvertise. The
 * remaining handlers only log or are empty, so no reward handling happens in this component.
 */
using UnityEngine;

public class SupersonicRewardedVideoEvent : MonoBehaviour {

	// Use this for initialization
	void Start () {

		Debug.Log("******************** SupersonicRewardedVideoEvent Start");

		// Survives scene loads so its SDK subscriptions stay bound to a live object.
		DontDestroyOnLoad(gameObject);

		// RewardedVideo
		SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
		SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
		SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		SupersonicEvents.onVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
		SupersonicEvents.onVideoStartEvent += VideoStartEvent;
		SupersonicEvents.onVideoEndEvent += VideoEndEvent;

	}
	
	// Update is called once per frame
	void Update () {
	}

	void RewardedVideoInitSuccessEvent() {
		Debug.Log("I got RewardedVideoInitSuccessEvent");
	}

	void VideoAvailabilityChangedEvent(bool canShowAd) {
		Debug.Log("I got VideoAvailabilityChangedEvent, value = " + canShowAd);

		// The flag follows the latest availability report, so it can flip back to false after a
		// successful init; SupersonicHandler reads it before each show.
		if (canShowAd) {
			AdManager.IsRewardedVideoInitSuccess = true;
		} else {
			AdManager.IsRewardedVideoInitSuccess = false;
		}

	}

	void RewardedVideoInitFailEvent(SupersonicError error) {
	}

	void RewardedVideoAdOpenedEvent() {
		Debug.Log("I got RewardedVideoAdOpenedEvent");
		AdManager.BeginAdvertise();
	}

	void RewardedVideoAdRewardedEvent (SupersonicPlacement ssp) {
	}

	void RewardedVideoAdClosedEvent() {
		Debug.Log("I got RewardedVideoAdClosedEvent");
		AdManager.EndAdvertise();
	}

	void VideoStartEvent() {
		Debug.Log("I got VideoStartEvent");
	}

	void VideoEndEvent() {
		Debug.Log("I got VideoEndEvent");
	}

}
