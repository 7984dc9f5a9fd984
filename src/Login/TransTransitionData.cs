/*
 * Moves an existing account onto this device. It sends the target user ID and password to the
 * transition API. On code 200 it stores the given user ID and the returned new token, then logs in
 * again through LoginAuthorize. Code 900 opens the maintenance page. Other codes show an error
 * alert that returns to Title and asks it to open the continue dialog. Network failure and timeout
 * end the processing state and are reported through BaseSystem.OnError.
 */
using UnityEngine;

using System.Collections.Generic;

using MiniJSON;
using WWWKit;

using UI;
using ModalKit;
using System;
using DialogSetting = ModalManager.DialogSetting;

namespace Login
{
	public class TransTransitionData
	{
		private const string API = "api/trans/transitionData";
		
        public static void Execute (MonoBehaviour monoBehaviour, string userId, string password )
        {
			// Returns before StartProcessing, so an early exit needs no EndProcessing.
			if (BaseSystem.IsErrorOccurred)
				return;

			if (BaseSystem.Content == BaseSystem.ContentType.Web) {
				BaseSystem.WebView.StopLoading ();
				BaseSystem.ContentVisible = false;
			}
			
			// Each of the three callbacks ends this processing state, whatever the outcome.
			BaseSystem.StartProcessing ();
			
			WWWClient client = new WWWClient (monoBehaviour, NetworkManager.GetBaseServer(true) + API);
			
			DebugEx.Log(NetworkManager.GetBaseServer(true) + API);

			client.AddData ("target_unique_cd", userId);
			client.AddData ("password", password);
			
			client.OnDone = (WWW www) => {
		        
                BaseSystem.EndProcessing();
                Dictionary<string, object> body = Json.Deserialize(www.text) as Dictionary<string, object>;
                DebugEx.Log("<color=cyan>TransTransitionData</color>");

                long code = 0;
                // A code that is missing or not a long stays 0 and goes to the error alert.
                if ((body != null) && (body.ContainsKey("code") && body["code"] is long))
                    code = (long)body["code"];

                switch (code)
                {
                    case 200:
                        string new_token = string.Empty;

                        // A missing or non-string new_token leaves the stored token empty.
                        if (body.ContainsKey ("new_token") && body["new_token"] is string)
							new_token = (string)body["new_token"];
						
						// The stored ID is the one the caller passed in, not a value taken from
						// the response.
						SystemData.SetUserId(userId);
						SystemData.SetUserToken(new_token);
                        		                        
                        // Runs only after the new ID and token are stored, because LoginAuthorize
                        // reads both from SystemData.
                        LoginAuthorize.Execute(monoBehaviour, false);
                        break;
                    case 900:
                    	string url = NetworkManager.GetUri ( NetworkManager.GetContentUrl("maintenance::maintenance"), 
                                                          new Dictionary<string,string>(){ { "sub_ln", SystemData.GetLocale() } } );
                        BaseSystem.LoadUrl (url);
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

                        // Sets shouldOpenContinueDialog so that Title can offer the transfer
                        // again.
                        System.Action okButtonAction = () => {
							Dictionary<string, object> dictionary = new Dictionary<string, object>();
							dictionary.Add("shouldOpenContinueDialog", true);
							BaseSystem.LoadScene ("Title", dictionary);
						};

                        alert.PositiveButtonSettings = new AlertDialog.ButtonSettings (true,
                      		Localization.GetValue ("UNITY_CLIENT_OK", false, "Undefined"), okButtonAction, "se_sys_menu_entr");
                        alert.NegativeButtonSettings = alert.NeutralButtonSettings = new AlertDialog.ButtonSettings (false);

						alert.Show ();
						BaseSystem.ClearContent();
                        break;
                }
			};
			
			client.OnFail = (WWW www) => {
				BaseSystem.EndProcessing();
				BaseSystem.OnError (BaseSystem.ErrorType.NetworkCommunication);
			};
			
			// A client disposed before a reply is reported as a network timeout.
			client.OnDisposed = () => {
				BaseSystem.EndProcessing();
				BaseSystem.OnError (BaseSystem.ErrorType.NetworkTimeOut);
			};
			
			client.Request ();
        }
	}
}
