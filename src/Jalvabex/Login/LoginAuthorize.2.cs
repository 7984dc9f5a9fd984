/*
 * Calls the authorize endpoint with the stored token, device, locale and version data, plus the
 * user ID encrypted with the token. On code 200 it stores the session key and user ID in
 * NetworkManager, signs in ads, reinitializes purchases, clears the maintenance cache and loads
 * the content viewer's initialize URL. Code 900 loads the maintenance prefab, and any other code
 * shows an error dialog whose OK button returns to the Opening scene with shouldOpenContinueDialog
 * set. LoaderManager, LoginSignup and TransTransitionData each start it.
 */
using System;

using System.Collections.Generic;
using JALVABEX.Contents;
using JALVABEX.Core;
using JALVABEX.Model.JsonModel;
using JALVABEX.Util;
using UnityEngine;
using JALVABEX.Maintenance;
using JALVABEX.App;
using JALVABEX.Encryption;
using System.IO;

namespace JALVABEX.Login
{
	public class LoginAuthorize {

		private const string API = "api/login/authorize";
		//エラーで呼ばれるコールバック
		private static WWWClient.FinishedDelegate OnFail = (WWW www) => {
			Controller.EndProcessing();
			Controller.OnError(Controller.ErrorType.NetworkCommunication);
		};
		//タイムアウトで呼ばれるコールバック
		private static WWWClient.DisposedDelegate OnTimeout = () => {
			Controller.EndProcessing();
			Controller.OnError(Controller.ErrorType.NetworkTimeOut);
		};

		/**
		 * <summary>認証APIを呼び出しする</summary>
		 * <returns>処理結果</returns>
		 * <param name="monoBehaviour">MonoBehaviourのインスタンス</param>
		 */
		public static void Execute(MonoBehaviour monoBehaviour, bool isTutorial = false)
		{
			string uri = string.Empty;
			string userID = SystemData.GetUserId();

			// Returns before StartProcessing, so no EndProcessing is owed on this path.
			if(Controller.IsErrorOccurred)
			{
				return;
			}

			if (Controller.Content == Controller.ContentType.Web)
			{
				Controller.WebView.StopLoading ();
			}

			// Every callback below (done, fail, timeout) calls EndProcessing to pair with this.
			Controller.StartProcessing ();
			
			WWWClient client = new WWWClient(monoBehaviour, NetworkManager.GetBaseServer() + API);
			client.AddData("token", SystemData.GetUserToken());
			client.AddData("ln", SystemData.GetLocale());
			client.AddData("h", SystemData.GetDeviceHash());
			client.AddData("a", SystemData.GetVersionName());
			client.AddData("on", SystemData.GetOsName());
			client.AddData("dt", GcmPlugin.Instance.GetRegistrationId());
			client.AddData("cur", SystemData.GetCurrency());
			client.AddData("r", (SystemData.GetRootDevice() ? "1" : "0"));
			client.AddData("dn", SystemData.GetDeviceName());
			client.AddData("av", InitCheck.AssetVer.ToString());
			// The user ID is sent encrypted with the user token as key.
			client.AddData("pi", NetworkManager.CryptEnc(userID.ToString(), SystemData.GetUserToken()));
			client.AddData("ov", SystemData.GetOsVersion());

			client.AddData("w", SystemData.GetWidthPixels().ToString());
			client.AddData("d", SystemData.GetDensity().ToString());
			client.AddData("m", Settings.GetInitializeParam());
			
			// コールバック設定
			client.OnDone = (WWW www) => {

				Controller.EndProcessing();
				Dictionary<string, object> d = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
				Debug.Log("LoginAuthorize response received");
				// Code stays 0 when the body is not a JSON object or lacks a numeric code, which
				// routes it to the error dialog; so in case 200, d is known to be non-null.
				long code = 0L;
				string key = null;
				if (d != null && d.ContainsKey("code") && d["code"] is long) {
					code = (long)d["code"];
				}

				switch (code)
				{
				case 200:
					// セッションIDを更新
					key = string.Empty;
					// A missing or non-string session_key leaves the session ID empty rather than
					// null.
					if (d.ContainsKey("session_key") && d["session_key"] is string) {
						key = (string)d["session_key"];
					}

					// The initial currency is only overwritten by a non-empty string.
					if (d.ContainsKey("cur") && d["cur"] is string && !string.IsNullOrEmpty(d["cur"].ToString()))
					{
						Debug.Log("Set InitialCurrency "+d["cur"].ToString());
						SystemData.SetInitialCurrency(d["cur"].ToString());
					}

					NetworkManager.SessionID = key;
					NetworkManager.UserID = userID;
					// 広告のsignin
					AdPluginManager.Signin(SystemData.stopAd(), userID);

					PurchaseManager.initializeItemList();
					MaintenanceManager.ClearCache();

					// Repeats a subset of the request fields as query parameters for the content
					// viewer URL.
					var parameters = new Dictionary<string, string>() {
						{"on", SystemData.GetOsName()},
						{"ov", SystemData.GetOsVersion()},
						{"a", SystemData.GetVersionName()},
						{"dn", SystemData.GetDeviceName()},
						{"w", SystemData.GetWidthPixels().ToString()},
						{"d", SystemData.GetDensity().ToString()},
						{"m", Settings.GetInitializeParam()},
						{"ln", SystemData.GetLocale()},
					};
					
					uri = NetworkManager.GetUri("content_viewer/initialize", parameters);
					
					if (!isTutorial) {
						Controller.LoadUrl(uri, null, true);
					} else {
						Controller.LoadUrl(uri, null, true);
					}
				
					break;
				case 900:
					// メンテナンス中の場合
					Controller.Load("Prefab/Maintenance/MaintenanceManager");
					break;
				default:
					// トランジションエラー
					var d1 = AlertDialog.Create ();
					d1.name = "hoge";
					d1.CancelMode = Dialog.CancelModeType.Dismiss;
					string message = Localization.GetValue("UNITY_CLIENT_ERROR");
					// The server message is looked up as a localization key, with itself passed as
					// the fallback argument.
					if (d != null && d.ContainsKey ("message")) {
						var key1 = Convert.ToString(d["message"]);
						message = Localization.GetValue(key1, false, key1);
					}
					d1.Title = Localization.GetValue("UNITY_CLIENT_ERROR");
					d1.Detail = message;
					d1.CancelMode = Dialog.CancelModeType.Dismiss;
					d1.OutsideTouchable = false;
					d1.CloseButtonEnabled = false;
					Action action = () => {
						var sceneParams = new Dictionary<string, object>() {
							{ "shouldOpenContinueDialog", true },
						};
						//ゲーム初期画面に遷移
						Controller.LoadScene("Opening", sceneParams);
					};
					d1.PositiveButtonSettings = new AlertDialog.ButtonSettings(true, Localization.GetValue("UNITY_CLIENT_OK"), action, "se_sys_menu_entr");
					d1.NegativeButtonSettings = d1.NeutralButtonSettings = new AlertDialog.ButtonSettings(false, string.Empty, null, "se_sys_menu_entr");
					d1.Show();
					Controller.ClearContent();
					break;
				}
				
			};
			client.OnFail = OnFail;
			client.OnDisposed = OnTimeout;
			
			// リクエスト開始
			client.Request();
		}
	}
}
