/*
 * Requests a new account key from the createKey endpoint. On code 200 it saves the key via
 * Settings and chains to LoginSignup, which sends that key. Code 900 loads the maintenance prefab.
 * A body that is not an object with a numeric code goes to Controller.OnError. Any other code
 * shows an error dialog returning to the Opening scene without parameters.
 */
using System;

using System.Collections.Generic;
using JALVABEX.Contents;
using JALVABEX.Core;
using JALVABEX.Model.JsonModel;
using JALVABEX.Util;
using JALVABEX.App;
using UnityEngine;
using JALVABEX.Maintenance;

namespace JALVABEX.Login
{
	public class LoginCreateKey {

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
			// Returns before any request or StartProcessing when an error is already pending.
			if (Controller.IsErrorOccurred) {
				return;
			}

			string path = "api/login/createKey";
			WWWClient client = new WWWClient(monoBehaviour, NetworkManager.GetBaseServer() + path);
		
			Debug.Log(NetworkManager.GetBaseServer() + path);
			
			if (Controller.Content == Controller.ContentType.Web)
			{
				Controller.WebView.StopLoading ();
			}
			
			// Paired with EndProcessing in the done, fail and timeout callbacks.
			Controller.StartProcessing ();
			// コールバック設定
			client.OnDone = (WWW www) => {
				Controller.EndProcessing();
				Dictionary<string, object> d = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
				Debug.Log("LoginCreateKey response received");
				// A non-JSON body or a missing or non-long code is treated as a communication error.
				if (d == null || !d.ContainsKey ("code") || !(d ["code"] is long)) {
					Controller.OnError(Controller.ErrorType.NetworkCommunication);
					return;
				}
				long code = (long)d ["code"];
				string key = null;
				switch (code) {
				case 200:
					// The cast requires key to be a string; the key must be saved before
					// LoginSignup reads it back from Settings.
					key = (string)d ["key"];
					//アカウントキーを保存しておく
					Settings.SetAccountKey (key);
					//サインアップAPIを呼ぶ
					LoginSignup.Execute (monoBehaviour);
					break;
				case 900:
					// メンテナンス中の場合
					Controller.Load ("Prefab/Maintenance/MaintenanceManager");
					break;
				default:
					// トランジションエラー
					var d1 = AlertDialog.Create ();
					d1.CancelMode = Dialog.CancelModeType.Dismiss;
					string message = Localization.GetValue("UNITY_CLIENT_ERROR");
					// d is non-null here because the guard above returned otherwise.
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
