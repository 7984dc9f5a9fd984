/*
 * Listens for offerwall SDK callbacks and mirrors them into AdManager: init success and failure
 * set the availability flag that SupersonicHandler checks, and open and close bracket the ad with
 * BeginAdvertise and EndAdvertise. The credit and failure handlers only log.
 */
using System.Collections.Generic;
using UnityEngine;

public class SupersonicOfferwallEvent : MonoBehaviour {

	// Use this for initialization
	void Start () {

		Debug.Log("******************** SupersonicOfferwallEvent Start");

		// Kept across scene loads so the subscriptions made below stay bound to a live object, for
		// example after the error dialog loads the Opening scene.
		DontDestroyOnLoad(gameObject);

		// Offerwall
		SupersonicEvents.onOfferwallInitSuccessEvent += OfferwallInitSuccessEvent;
		SupersonicEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
		SupersonicEvents.onOfferwallInitFailEvent += OfferwallInitFailEvent;
		SupersonicEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
		SupersonicEvents.onOfferwallShowFailEvent += OfferwallShowFailEvent;

		SupersonicEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;	//今回は使っていないが、事故防止のため付加機能などで使う場合はここに
		SupersonicEvents.onGetOfferwallCreditsFailEvent += GetOfferwallCreditsFailEvent;	//今回は使っていないが、事故防止のため付加機能などで使う場合はここに

	}
	
	// Update is called once per frame
	void Update () {
	}

	void OfferwallInitSuccessEvent() {
		Debug.Log("I got OfferwallInitSuccessEvent");
		AdManager.IsOfferwallInitSuccess = true;
	}

	void OfferwallInitFailEvent(SupersonicError error) {
		AdManager.IsOfferwallInitSuccess = false;
	}

	void OfferwallOpenedEvent() {
		Debug.Log("I got OfferwallOpenedEvent");
		// Paired with EndAdvertise in OfferwallClosedEvent; both are static calls on AdManager,
		// and this component keeps no per-ad state.
		AdManager.BeginAdvertise();

	}

	void OfferwallClosedEvent() {
		Debug.Log("I got OfferwallClosedEvent");
		AdManager.EndAdvertise();
	}

	void OfferwallShowFailEvent(SupersonicError error) {
		Debug.Log("I got OfferwallShowFailEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
	}

	void OfferwallAdCreditedEvent(Dictionary<string, object> dict) {
		Debug.Log("I got OfferwallAdCreditedEvent");
	}

	void GetOfferwallCreditsFailEvent(SupersonicError error) {
		Debug.Log("I got GetOfferwallCreditsFailEvent, code :  " + error.getCode() + ", description : " + error.getDescription());
	}
}
