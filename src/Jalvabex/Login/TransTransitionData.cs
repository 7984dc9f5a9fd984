/*
 * Moves an existing account to this device by sending its ID and password to the transition
 * endpoint. On code 200 it stores the passed ID and the returned new_token as the current
 * credentials, then runs LoginAuthorize with them. Code 900 loads the maintenance prefab. Any
 * other code shows an error dialog whose OK button reopens Opening with shouldOpenContinueDialog
 * set.
 */
using JALVABEX.Contents;
using JALVABEX.Core;
using JALVABEX.Util;
using JALVABEX.App;
using UnityEngine;
using System.Collections.Generic;

namespace JALVABEX.Login
{
	/// <summary>
	/// データ引継ぎAPIを実行する
	/// </summary>
	public class TransTransitionData
	{

		// API
		private const string API = "api/trans/transitionData";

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

		/// <summary>
		/// データ引継ぎAPIを実行する
		/// </summary>
		public static void Execute(MonoBehaviour monoBehaviour, string userId, string password)
		{
			if (Controller.IsErrorOccurred) {
				return;
			}

			if (Controller.Content == Controller.ContentType.Web) {
				Controller.WebView.StopLoading ();
			}

			// Paired with EndProcessing in the done, fail and timeout callbacks.
			Controller.StartProcessing ();

			WWWClient client = new WWWClient(monoBehaviour, NetworkManager.GetBaseServer() + API);
			Debug.Log(NetworkManager.GetBaseServer() + API);
			client.AddData("target_unique_cd", userId);
			client.AddData("password", password);

			//コールバック
			client.OnDone = (WWW www) => {
				Controller.EndProcessing();
				Dictionary<string, object> d = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
				Debug.Log("<color=cyan>TransTransitionData response received</color>");
				long code = 0L;
				string newToken = null;
				// Code stays 0 for a non-object body or a missing or non-numeric code, which falls
				// to the error dialog; so case 200 implies d is non-null.
				if (d != null && d.ContainsKey("code") && d["code"] is long) {
					code = (long)d["code"];
				}
				switch (code)
				{
				case 200:
					// セッションIDを更新
					newToken = string.Empty;
					// A missing or non-string new_token stores an empty token.
					if (d.ContainsKey("new_token") && d["new_token"] is string) {
						newToken = (string)d["new_token"];
					}
					//トークンとユーザーIDの更新
					SystemData.SetUserId(userId);
					SystemData.SetUserToken(newToken);
					LoginAuthorize.Execute(monoBehaviour);
					break;
				case 900:
					// メンテナンス中の場合
					Controller.Load("Prefab/Maintenance/MaintenanceManager");
					break;
				default:
					// トランジションエラー
					var d1 = AlertDialog.Create ();
					d1.CancelMode = Dialog.CancelModeType.Dismiss;
					string message = Localization.GetValue("UNITY_CLIENT_ERROR");
					// This null check is needed because malformed responses also reach the default
					// case.
					if (d != null && d.ContainsKey ("message")) {
						var key1 = System.Convert.ToString(d["message"]);
						message = Localization.GetValue(key1, false, key1);
					}
					d1.Title = Localization.GetValue("UNITY_CLIENT_ERROR");
					d1.Detail = message;
					d1.CancelMode = Dialog.CancelModeType.Dismiss;
					d1.OutsideTouchable = false;
					d1.CloseButtonEnabled = false;
					System.Action action = () => {
						// ゲーム初期画面に遷移
                        var sceneParams = new Dictionary<string, object>() {
                            { "shouldOpenContinueDialog", true },
                        };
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
