/*
 * Sends the login authorize request with the stored user token, locale, device and app details,
 * and handles the JSON reply. On code 200 it stores the session key and user ID in
 * SWFCCommon.setting, and takes an initial currency if the server sends one. It then registers
 * with the ad plugin, initialises the purchase item list, and either opens the content viewer's
 * initialize URL or sets LoginFlag on the ContraGameStart object. Code 900 opens the maintenance
 * page. Any other code shows an error alert whose OK button returns to Title and asks it to open
 * the continue dialog. Network failure and timeout are passed to BaseSystem.OnError.
 * LoaderManager, LoginSignup and TransTransitionData all start this call.
 */
using UnityEngine;

using System.Collections.Generic;

using MiniJSON;
using WWWKit;

using ModalKit;
using DialogSetting = ModalManager.DialogSetting;
using UI;

namespace Login
{
	public class LoginAuthorize
	{
		private const string API = "api/login/authorize";
        
        public static void Execute (MonoBehaviour monoBehaviour, bool isTutorial = false, bool loadSceneFlag = true)
        {
            string url       = string.Empty;
			string userID    = SystemData.GetUserId ();
			// Returns before StartProcessing, so an early exit leaves no processing state to end.
			if (BaseSystem.IsErrorOccurred)
				return;
            // Hides any web content that is loading so it does not show behind the login.
            if (BaseSystem.Content == BaseSystem.ContentType.Web) {
                BaseSystem.WebView.StopLoading ();
                BaseSystem.ContentVisible = false;
            }
			// Every callback below calls EndProcessing, which pairs it with this call whichever
			// way the request ends.
			BaseSystem.StartProcessing ();
			WWWClient client = new WWWClient (monoBehaviour, NetworkManager.GetBaseServer(true) + API);
			
			client.AddData ("token", SystemData.GetUserToken ());
			client.AddData ("ln"   , SystemData.GetLocale ());
			client.AddData ("h"    , SystemData.GetDeviceHash ());
			client.AddData ("d"    , "android");
			client.AddData ("a"    , SystemData.GetVersionName ());
            client.AddData ("on"   , SystemData.GetOsName());
            client.AddData ("dt"   , GcmPlugin.Instance.GetRegistrationId());
            client.AddData ("cur"  , SystemData.GetCurrency ());
            client.AddData ("r"    , SystemData.GetRootDevice () ? "1" : "0");
            client.AddData ("dn"   , SystemData.GetDeviceName ());
            client.AddData ("av"   , InitCheck.AssetVer.ToString());
			client.AddData ("pi"   , NetworkManager.CryptEnc(userID.ToString(), SystemData.GetDeviceHash()));

            client.OnDone     = (WWW www) => {
                BaseSystem.EndProcessing();
				Dictionary<string, object> body = Json.Deserialize(www.text) as Dictionary<string, object>;
                DebugEx.Log ("LoginAuthorize");

			    long code = 0;
			    // MiniJSON gives integer values as long. A missing body, a missing code or a code
			    // of another type leaves code at 0, which goes to the error alert.
			    if ((body != null) && (body.ContainsKey ("code") && body["code"] is long))
			        code = (long)body["code"];

			    switch (code) {
			        case 200:
			            string session_key = string.Empty;
			            // Case 200 can use body without a null check because a null body leaves
			            // code at 0.
			            if (body.ContainsKey ("session_key") && body["session_key"] is string)
							session_key = (string)body ["session_key"];
							
						// The currency is stored only when it is a non-empty string. LoginSignup
						// later sends it as the initial currency.
						if (body.ContainsKey("cur") && body["cur"] is string && !string.IsNullOrEmpty(body["cur"].ToString()) ) {
							DebugEx.Log ("Set InitialCurrency " + body["cur"].ToString());
							SystemData.SetInitialCurrency(body["cur"].ToString());
						}			
						
			            SWFCCommon.setting.PHP_SESSION_ID = session_key;
			            SWFCCommon.setting.PHP_USER_ID = userID.ToString();
			            AdPluginManager.Signup(SystemData.stopAd(), userID.ToString());
			            PurchaseManager.initializeItemList();
			            
			            Dictionary<string, string> dic = new Dictionary<string, string>();
          			  	dic.Add("on", SystemData.GetOsName());
          			  	dic.Add("ov", SystemData.GetOsVersion());
          			  	dic.Add("a" , SystemData.GetVersionName());
          			  	dic.Add("dn", SystemData.GetDeviceName());
          			  	dic.Add("w" , SystemData.GetWidthPixels().ToString());
         			   	dic.Add("d" , SystemData.GetDensity().ToString());
         			   	// Settings.GetInitializeParam is passed to the content viewer as the "m"
         			   	// query value.
         			   	dic.Add("m" , Settings.GetInitializeParam());
						dic.Add("ln" , SystemData.GetLocale());		// set default locale
			            url = NetworkManager.GetUri("content_viewer/initialize", dic);
			            // When loadSceneFlag is false, no URL is loaded; the ContraGameStart
			            // object is flagged instead, and that object must exist in the scene.
			            if(loadSceneFlag ){
				            if (!isTutorial)
				                BaseSystem.LoadUrl (url);
				            else
				                BaseSystem.LoadUrl (url);
				        }else{
				        	GameObject.Find("ContraGameStart").GetComponent<ContraGameStart>().LoginFlag = true;
				        }
			            break;
			        case 900:
						url = NetworkManager.GetUri ( NetworkManager.GetContentUrl( "maintenance::maintenance" ),
													  new Dictionary<string, string>() { { "sub_ln", SystemData.GetLocale() } } ) ;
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
						// The close button, outside taps, and the negative and neutral buttons are
						// all turned off, so OK is the only way out of the alert.
						alert.OutsideTouchable = alert.CloseButtonEnabled = false;

			            // Returns to Title with shouldOpenContinueDialog set, unlike
			            // LoginCreateKey and LoginSignup, which return to Title with no
			            // parameters.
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
