using UnityEngine;

using System;
using System.Reflection;				// .NET Reflectionライブラリ for debug
using System.Collections.Generic;

/// <summary>
/// Static wrappers that report launches, registrations, sign-ins, tutorial completion and sales to
/// AppsFlyer, with the user ID set before each event.
/// </summary>
public class AdManager : MonoBehaviour {

	// AppleのiTunesConnectに登録したアプリケーションID（iOS）を入力
	private const string APPLEITUNESID = ""; 
	// AppsFlyerのデベロッパキーを入力（Android, iOS）
	private const string APPSFLYER_DEVELOPERKEY = "YOUR_APPSFLYER_DEV_KEY";

	/// <summary>Whether the ad SDK's offer wall and rewarded video have started; their init events set these.</summary>
	public static bool IsOfferwallInitSuccess { get; set; }
	public static bool IsRewardedVideoInitSuccess { get; set; }

	void Start () {
	}

	/// <summary>An ad has opened: the game's sound is silenced while it plays.</summary>
	public static void BeginAdvertise() {
		USnd.AudioManager.SetMasterVolume("BGM", 0);
		USnd.AudioManager.SetMasterVolume("SE", 0);
	}

	/// <summary>The ad has closed: the player's sound settings apply again.</summary>
	public static void EndAdvertise() {
		Jalvabex.Core.AudioHelper.ApplyMasterVolumeFromSystemData();
	}

	/// アプリが非アクティブになる時はtrue, アクティブになる時はfalse
	void OnApplicationPause(bool isPaused) {
	}

	public static UnityApplilinkPlugin.Env getApplilinkEnv(){
		// Always returns PRODUCTION.
		UnityApplilinkPlugin.Env env = UnityApplilinkPlugin.Env.PRODUCTION;
		return env;
	}

	// AppsFlyer SDK に計測イベント情報を送信して、インストール、起動を計測する
	public static void TrackLaunch(string userId, string reengagementParam){
		// Debug ログ情報を出力する
		Debug.Log (DateTime.Now.ToString () + " " + MethodBase.GetCurrentMethod ().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod ().Name);
		Debug.Log ("AdManager AppsFlyer trackAppLaunch");

		// AppsFlyer SDK の計測開始処理（プラットフォームごとに必要な情報を設定）
		AppsFlyer.setAppsFlyerKey (APPSFLYER_DEVELOPERKEY);
		// The key and app ID are set on every launch call, before trackAppLaunch.
		AppsFlyer.setAppID(APPLEITUNESID);

		// AppsFlyer SDK に計測イベント情報を送信する
		AppsFlyer.trackAppLaunch ();

		// Apseflyer リエンゲージメントを計測する場合
		if (reengagementParam != null && reengagementParam.Length > 0){
			// Debug ログ情報を出力する
			Debug.Log ("AdManager AppsFlyer ReEngagement:" + reengagementParam);
			// ユーザーIDを設定しておく
			AppsFlyer.setCustomerUserID(userId);
			// A re-engagement event is sent only when a non-empty deep-link parameter is given.
			Dictionary<string, string> eventValue = new Dictionary<string, string>();
			eventValue.Add("from_deeplink", reengagementParam);
			AppsFlyer.trackRichEvent ("af_re_engage", eventValue);
		}
	}
		
	// 新規ユーザー登録を計測する
	public static void TrackRegister(string userId){
		Debug.Log (DateTime.Now.ToString () + " " + MethodBase.GetCurrentMethod ().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod ().Name);
		// Debug ログ情報を出力する
		Debug.Log ("AdManager AppsFlyer Register:" + userId);
		// AppsFlyer SDK にリッチイベント情報を送信する
		// AppsFlyerConstants.EVENT_COMPLETE_REGISTRATIONを使用しても同様の内容（謎）
		AppsFlyer.setCustomerUserID(userId);
		// The customer user ID is set before the event so the event is attributed to that user.
		AppsFlyer.trackRichEvent ("Register", new Dictionary<string, string>());
	}

	// ログイン数を計測する
	public static void TrackSignin(string userId){
		Debug.Log (DateTime.Now.ToString () + " " + MethodBase.GetCurrentMethod ().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod ().Name);
		// Sign-in is the only call here that also passes the user ID to Applilink.
		UnityApplilink.SetUserId(userId);

		// Debug ログ情報を出力する
		Debug.Log ("AdManager AppsFlyer Signin:" + userId);
		// AppsFlyer SDK にリッチイベント情報を送信する
		// AppsFlyerConstants.EVENT_LOGINを使用しても同様の内容（謎）
		AppsFlyer.setCustomerUserID(userId);
		AppsFlyer.trackRichEvent ("Signin", new Dictionary<string, string>());
	}

	// チュートリアル完了数を計測する
	public static void TrackComplete(string userId){
		Debug.Log (DateTime.Now.ToString () + " " + MethodBase.GetCurrentMethod ().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod ().Name);
		// Debug ログ情報を出力する
		Debug.Log ("AdManager AppsFlyer Complete:" + userId);
		// AppsFlyer SDK にリッチイベント情報を送信する
		AppsFlyer.setCustomerUserID(userId);
		AppsFlyer.trackRichEvent ("Complete", new Dictionary<string, string>());
	}

	// 課金額・課金通貨記号を計測する
	public static void TrackPurchase(string currency, string price,string userId){
		Debug.Log (DateTime.Now.ToString () + " " + MethodBase.GetCurrentMethod ().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod ().Name);
		Debug.Log ("currency:" + currency);
		Debug.Log ("price:" + price);

		// Debug ログ情報を出力する
		Debug.Log ("AdManager AppsFlyer Sale currency:" + currency + " price:" + price + " userId:" + userId);
		// AppsFlyer SDK にリッチイベント情報を送信する
		// AppsFlyerConstants.EVENT_REVENUEを使用しても同様の内容（謎）
		AppsFlyer.setCustomerUserID(userId);  
		// The currency is set globally and also sent in the event. The price is passed as the
		// caller's string unchanged, and the quantity is always "1".
		AppsFlyer.setCurrencyCode(currency);
		Dictionary<string, string> purchaseValue = new Dictionary<string, string>();
		purchaseValue.Add("af_currency", currency);
		purchaseValue.Add("af_revenue", price);
		purchaseValue.Add("af_quantity", "1");

		AppsFlyer.trackRichEvent("Sale", purchaseValue);
	}

}
