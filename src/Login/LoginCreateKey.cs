/*
 * Asks the server for a new account key and starts the sign-up chain. No form data is sent. A
 * reply of code 200 with a string key saves the key through Settings.SetAccountKey and calls
 * LoginSignup, which in turn calls LoginAuthorize. Code 900 opens the maintenance page. Every
 * other reply shows an error alert that returns to Title. Failure and timeout end processing and
 * report through BaseSystem.OnError.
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
	/// <summary>
	/// Login create key.
	/// </summary>
	public class LoginCreateKey
	{
		private const string API = "api/login/createKey";
        
        /// <summary>
        /// Execute the specified monoBehaviour.
        /// </summary>
        /// <param name="monoBehaviour">Mono behaviour.</param>
        public static void Execute(MonoBehaviour monoBehaviour)
        {
            // Returns before StartProcessing is called, so the processing state stays balanced.
            if (BaseSystem.IsErrorOccurred)
                return;

            string path = API;
            WWWClient client = new WWWClient(monoBehaviour, NetworkManager.GetBaseServer(true) + path);

			DebugEx.Log(NetworkManager.GetBaseServer(true) + path);
			if (BaseSystem.Content == BaseSystem.ContentType.Web) {
				BaseSystem.WebView.StopLoading ();
				BaseSystem.ContentVisible = false;
			}

			BaseSystem.StartProcessing ();

            client.OnDone     = (WWW www) => {
				BaseSystem.EndProcessing();
				Dictionary<string, object> body = Json.Deserialize(www.text) as Dictionary<string, object>;
				// Replacing a missing body with an empty one lets the code below look up keys
				// without null checks.
				if (body == null)
					body = new Dictionary<string, object>();
				DebugEx.Log("LoginCreateKey");

				// A response without an integer code, or a success without a key, is handled
				// as an error.
				long code = (body.ContainsKey("code") && body["code"] is long) ? (long)body["code"] : -1;
				if (code == 200 && !(body.ContainsKey("key") && body["key"] is string))
					code = -1;

				switch (code)
				{
					case 200:
					// Success
					string key = (string)body["key"];
					
					// The key must be saved before LoginSignup runs, because sign-up reads it back
					// with Settings.GetAccountKey.
					Settings.SetAccountKey(key);
					
					LoginSignup.Execute(monoBehaviour);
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
						if (body.ContainsKey ("message"))
							errormsg = Localization.GetValue (System.Convert.ToString (body ["message"]), false, errormsg);
						alert.Title = Localization.GetValue ("UNITY_CLIENT_ERROR", false, "Undefined");
						alert.Detail = errormsg;
						alert.CancelMode = Dialog.CancelModeType.Dismiss;
						// The close button, outside taps, and the other two buttons are disabled,
						// so OK is the only way out of the alert.
						alert.OutsideTouchable = alert.CloseButtonEnabled = false;
						System.Action okButtonAction = () => {
							BaseSystem.LoadScene ("Title");
						};
						alert.PositiveButtonSettings = new AlertDialog.ButtonSettings (true,
							Localization.GetValue ("UNITY_CLIENT_OK", false, "Undefined"), okButtonAction, "se_sys_menu_entr");
						alert.NegativeButtonSettings = alert.NeutralButtonSettings = new AlertDialog.ButtonSettings (false);
						alert.Show ();
						// Clears the content after the alert is shown, so only the alert remains
						// on screen.
						BaseSystem.ClearContent();
						break;
				}
            };

            client.OnFail     = (WWW www) => {
                BaseSystem.EndProcessing();
                BaseSystem.OnError (BaseSystem.ErrorType.NetworkCommunication);
            };

            // A client disposed before a reply is reported as a network timeout rather than a
            // communication error.
            client.OnDisposed     = () => {
                BaseSystem.EndProcessing();
                BaseSystem.OnError (BaseSystem.ErrorType.NetworkTimeOut);
            };

            client.Request();
            
        }
	}
}
