/*
 * Registers a new account with the server, using the account key saved by LoginCreateKey. It sends
 * that key with the OS name, device hash, initial currency, locale and device name. A reply of
 * code 200 stores the returned token and login_id as the user's token and ID, registers them with
 * the ad plugin, and starts LoginAuthorize with isTutorial set. Code 900 opens the maintenance
 * page. Other codes show an error alert that returns to Title. Failure and timeout end processing
 * and report through BaseSystem.OnError.
 */
using UnityEngine;

using System.Collections.Generic;

using MiniJSON;
using WWWKit;

using UI;
using ModalKit;
using DialogSetting = ModalManager.DialogSetting;

namespace Login
{
	public class LoginSignup
	{
		private const string API = "api/login/signup";
        
        public static void Execute (MonoBehaviour monoBehaviour)
        {
            // Returns before StartProcessing, so an early exit needs no EndProcessing.
            if (BaseSystem.IsErrorOccurred)
                return;

            string path = API;
            WWWClient client = new WWWClient(monoBehaviour, NetworkManager.GetBaseServer(true) + path);
			// Stops and hides web content while the request is in flight.
			if (BaseSystem.Content == BaseSystem.ContentType.Web) {
				BaseSystem.WebView.StopLoading ();
				BaseSystem.ContentVisible = false;
			}
			BaseSystem.StartProcessing ();

			client.AddData("key", Settings.GetAccountKey());
			client.AddData("d", SystemData.GetOsName());
			client.AddData("h", SystemData.GetDeviceHash());
            // The initial currency is whatever a previous authorize reply stored through
            // SetInitialCurrency.
            client.AddData("cur", SystemData.GetInitialCurrency());
            client.AddData("ln", SystemData.GetLocale());		// set initial locale
            client.AddData("dn", SystemData.GetDeviceName());
            
            client.OnDone     = (WWW www) => {
				BaseSystem.EndProcessing();
				Dictionary<string, object> body = Json.Deserialize(www.text) as Dictionary<string, object>;
				DebugEx.Log("LoginSignup");

				long code = (body != null && body.ContainsKey ("code")) ? (long)body["code"] : 0;

				switch (code)
				{
					case 200:
					// Success
					string token = (string)body["token"];
					string login_id = (string)body["login_id"];
					
					// Token and ID must be stored before LoginAuthorize runs, because it reads
					// both back from SystemData.
					SystemData.SetUserToken(token);
					SystemData.SetUserId(login_id);
					AdPluginManager.Register(SystemData.stopAd(), SystemData.GetUserId());
					// Passing true as isTutorial marks this login as a first sign-up.
					LoginAuthorize.Execute(monoBehaviour, true);
					break;
					
					case 900:
					// Maintenance
					string url = NetworkManager.GetUri ( NetworkManager.GetContentUrl("maintenance::maintenance"), 
                                                  new Dictionary<string,string>(){ { "sub_ln", SystemData.GetLocale() } } );
					BaseSystem.LoadUrl(url);
					break;
					
					default:
						AlertDialog alert = AlertDialog.Create ();

						alert.CancelMode = Dialog.CancelModeType.Dismiss;
						string errormsg = Localization.GetValue ("UNITY_CLIENT_ERROR", false, "Undefined");
						// The server message is used as a localization key, with the generic error
						// text as its fallback.
						if (body != null && body.ContainsKey ("message"))
							errormsg = Localization.GetValue (System.Convert.ToString (body ["message"]), false, errormsg);

						alert.Title = Localization.GetValue ("UNITY_CLIENT_ERROR", false, "Undefined");
						alert.Detail = errormsg;
						alert.CancelMode = Dialog.CancelModeType.Dismiss;
						// With the close button and outside taps disabled and only the positive
						// button shown, OK is the only way out of the alert.
						alert.OutsideTouchable = alert.CloseButtonEnabled = false;

						System.Action okButtonAction = () => {
							BaseSystem.LoadScene ("Title");
						};

						alert.PositiveButtonSettings = new AlertDialog.ButtonSettings (true,
							Localization.GetValue ("UNITY_CLIENT_OK", false, "Undefined"), okButtonAction, "se_sys_menu_entr");
						alert.NegativeButtonSettings = alert.NeutralButtonSettings = new AlertDialog.ButtonSettings (false);

						alert.Show ();
						// Runs after Show, so the alert stays on screen while the rest of the
						// content is cleared.
						BaseSystem.ClearContent();
						break;
				}
            };

            client.OnFail     = (WWW www) => {
                BaseSystem.EndProcessing();
                BaseSystem.OnError (BaseSystem.ErrorType.NetworkCommunication);
            };

            // Runs when the client is disposed before it gets a reply, and is reported as a
            // network timeout.
            client.OnDisposed     = () => {
                BaseSystem.EndProcessing();
                BaseSystem.OnError (BaseSystem.ErrorType.NetworkTimeOut);
            };

            client.Request ();
        }
	}
}
