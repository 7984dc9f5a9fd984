/*
 * Registers a new account using the key saved by LoginCreateKey, sending device, locale, currency
 * and version data. The key also encrypts the device hash sent as dh. On code 200 it stores the
 * returned token and login ID, registers ads with that ID and chains to LoginAuthorize with
 * isTutorial set. Code 900 loads the maintenance prefab, other codes show an error dialog
 * returning to Opening, and a body without a numeric code goes to Controller.OnError.
 */
using System;
using System.Collections.Generic;
using JALVABEX.Util;
using JALVABEX.Core;
using JALVABEX.App;
using JALVABEX.Contents;
using UnityEngine;

namespace JALVABEX.Login
{
	public class LoginSignup
	{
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
        public static void Execute(MonoBehaviour monoBehaviour)
        {
			if (Controller.IsErrorOccurred) {
				return;
			}

			string path = "api/login/signup";
			WWWClient client = new WWWClient(monoBehaviour, NetworkManager.GetBaseServer() + path);
			if (Controller.Content == Controller.ContentType.Web) {
				Controller.WebView.StopLoading ();
			}
			
			Controller.StartProcessing ();
			client.AddData("key", Settings.GetAccountKey());
			client.AddData("on", SystemData.GetOsName());
			client.AddData("h", SystemData.GetDeviceHash());
			client.AddData("cur", SystemData.GetInitialCurrency());
			client.AddData("ln", SystemData.GetLocale());
			client.AddData("dn", SystemData.GetDeviceName());
			// The device hash is sent both plainly as h and encrypted with the account key as dh.
			client.AddData("dh", NetworkManager.CryptEnc(SystemData.GetDeviceHash(), Settings.GetAccountKey()));
			client.AddData("a", SystemData.GetVersionName());
			
			// コールバック設定
			client.OnDone = (WWW www) => {
				Controller.EndProcessing();
				Dictionary<string, object> d = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
				Debug.Log("LoginSignup response received");
				// A body that is not an object with a numeric code is treated as a communication error.
				if (d == null || !d.ContainsKey ("code") || !(d ["code"] is long)) {
					Controller.OnError(Controller.ErrorType.NetworkCommunication);
					return;
				}
				long code = (long)d ["code"];
				switch (code) {
				case 200:
					// Both casts require string values; the token and ID must be saved before
					// LoginAuthorize reads them from SystemData.
					string Token = (string)d ["token"];
					string loginId = (string)d ["login_id"];
					//ユーザートークンとログインIDを保存しておく
					SystemData.SetUserToken (Token);
					SystemData.SetUserId (loginId);
					// 広告のregister
					AdPluginManager.Register(SystemData.stopAd(), SystemData.GetUserId());
					// Starts authorization with the credentials just stored.
					LoginAuthorize.Execute (monoBehaviour, true);
					break;
				case 900:
					// メンテナンス中の場合
					Controller.Load ("Prefab/Maintenance/MaintenanceManager");
					break;
				default:
					//トランジションエラー
					var d1 = AlertDialog.Create ();
					d1.CancelMode = Dialog.CancelModeType.Dismiss;
					string message = Localization.GetValue("UNITY_CLIENT_ERROR");
					// d is non-null here; the guard above returned otherwise.
					if (d.ContainsKey ("message")) {
						var key1 = Convert.ToString(d["message"]);
						message = Localization.GetValue(key1, false, key1);
					}
					d1.Title = Localization.GetValue("UNITY_CLIENT_ERROR");
					d1.Detail = message;
					d1.CancelMode = Dialog.CancelModeType.Dismiss;
					d1.OutsideTouchable = false;
					d1.CloseButtonEnabled = false;
					Action action = () => {
						//ゲーム初期画面に遷移
						Controller.LoadScene("Opening");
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
