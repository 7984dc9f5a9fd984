/*
 * Runs the login request chain through NetworkManagerSecured and routes each JSON reply to
 * overridable handlers based on its numeric "code" field. Each subclass is a cached singleton from
 * GetInstance and overrides the endpoint, the form fields or the success handler. LoginCreateKey
 * stores the returned account key and starts LoginSignup. LoginSignup stores the token and user id
 * and starts LoginAuthorize, and TransTransitionData also ends in LoginAuthorize. Failures show an
 * error dialog that returns to the Opening scene, maintenance codes load the maintenance prefab,
 * and redirects load a URL.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Jalvabex.Apps;
using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Localizations;
using Jalvabex.Maintenance;
using Jalvabex.Network;
using Jalvabex.Utils;

namespace Jalvabex.Login {

	public class LoginBase {

		/// <summary>
		/// Keeps one object per concrete type, creating and registering it on the first call. Later
		/// calls return that same object, so instance fields such as TransTransitionData.userID
		/// carry over between uses.
		/// </summary>
		public static T GetInstance<T>() where T : LoginBase, new() {
			var type = typeof(T);
			var instance = instances.ContainsKey(type) ? instances[type] as T : null;
			if (instance == null) {
				instance = new T();
				instances.Add(type, instance);
			}
			return instance;
		}

		protected LoginBase() { }

		private static Dictionary<Type, LoginBase> instances = new Dictionary<Type, LoginBase>();

		/// <summary>
		/// By default requests go to the base server; subclasses override this with their own API
		/// path.
		/// </summary>
		protected virtual string api { get { return NetworkManager.GetBaseServer(true); } }
		/// <summary>
		/// With no form fields by default, only LoginSignup supplies a post body here.
		/// </summary>
		protected virtual Dictionary<string, string> post { get { return null; } }

		public virtual void Execute(Action onSuccess = null) {
			Execute(onSuccess, true);
		}

		/// <summary>
		/// Skips the request entirely if Controller already reports an error. Each of the three
		/// callbacks ends the spinner, dispatches to its handler and then releases retryId. The
		/// release must come after the handler because onConnectionSuccess reads the reply through
		/// GetWww(id).
		/// </summary>
		public virtual void Execute(Action onSuccess, bool spinner) {
			if (Controller.IsErrorOccurred == true) return;
			if (Controller.Content == Controller.ContentType.Web) {
				Controller.StopWebViewLoading();
			}
			if (spinner) {
				Controller.StartProcessing();
			}
			var userId = SystemData.GetUserId();
			NetworkManagerSecured.Instance.Request(api, false, post, (retryId, www) => {
				if (spinner) {
					Controller.EndProcessing();
				}
				onConnectionSuccess(retryId, onSuccess);
				NetworkManagerSecured.Instance.Release(retryId);
			},
			(retryId) => {
				if (spinner) {
					Controller.EndProcessing();
				}
				onConnectionError(retryId);
				NetworkManagerSecured.Instance.Release(retryId);
			},
			(retryId) => {
				if (spinner) {
					Controller.EndProcessing();
				}
				onConnectionTimedOut(retryId);
				NetworkManagerSecured.Instance.Release(retryId);
			});
		}

		protected virtual void onConnectionSuccess(int id, Action onSuccess) {
			// A body that is not a JSON object gives a null response, which leaves code at 0.
			var response = Json.Deserialize(NetworkManagerSecured.Instance.GetWww(id).text) as Dictionary<string, object>;
			var code = 0;
			if (response != null && response.ContainsKey("code")) {
				try {
					// A non-numeric value makes Convert throw; the catch falls back to 0, which
					// routes to the unknown handler.
					code = Convert.ToInt32(response["code"]);
				} catch (Exception) {
					code = 0;
				}
			}
			// Ranges are checked from the top down. For example, 905 goes to maintenance, 404 and
			// 503 go to the error dialog, and 301–399 go to redirection. Exactly 300 means an
			// update is needed, 200–299 is success, and anything below 200, including a missing
			// code, is unknown.
			if (code >= 900) {
				onStatusCodeMaintenance(id, response);
			} else if (code >= 500) {
				onStatusCodeError(id, response);
			} else if (code >= 400) {
				onStatusCodeError(id, response);
			} else if (code >= 301) {
				onStatusCodeRedirection(id, response);
			} else if (code >= 300) {
				onStatusCodeNeedUpdate(id, response);
			} else if (code >= 200) {
				onStatusCodeSuccess(id, response, onSuccess);
			} else if (code >= 100) {
				onStatusCodeUnknown(id, response);
			} else {
				onStatusCodeUnknown(id, response);
			}
		}

		/// <summary>
		/// Connection errors and timeouts both report a NetworkCommunication error to Controller.
		/// </summary>
		protected virtual void onConnectionError(int id) {
			Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
		}

		protected virtual void onConnectionTimedOut(int id) {
			Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
		}

		/// <summary>
		/// The base success handler only runs the caller's callback when one is given.
		/// </summary>
		protected virtual void onStatusCodeSuccess(int id, Dictionary<string, object> json, Action callback) {
			if (callback != null) {
				callback();
			}
		}

		protected virtual void onStatusCodeRedirection(int id, Dictionary<string, object> json) {
			// A redirect needs a non-null, non-empty jump_url; without one the reply is handled as
			// unknown, which by default shows the error dialog.
			var isAvailable = json != null && json.ContainsKeyAndValueIsNotNull("jump_url") && json["jump_url"].ToString() != string.Empty;
			if (!isAvailable) { onStatusCodeUnknown(id, json); return; }
			var url = json["jump_url"].ToString();
			Controller.LoadUrl(url, null, true);
		}

		protected virtual void onStatusCodeNeedUpdate(int id, Dictionary<string, object> json) {
			SystemData.NeedUpdate = true;
			Controller.LoadScene("Opening", null, true, false);
		}

		protected virtual void onStatusCodeMaintenance(int id, Dictionary<string, object> json) {
			Controller.Load(MaintenanceManager.RESOURCE_MAINTENANCE_MANAGER, null, true, false);
		}

		protected virtual void onStatusCodeError(int id, Dictionary<string, object> json) {
			var dialog = AlertDialog.Create();
			dialog.CancelMode = Dialog.CancelModeType.Dismiss;
			// A server "message" is used as a localization key and falls back to its raw text.
			// Without one, the generic unknown network error text is shown.
			var message = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN", false, "Undefined");
			var isAvailable = json != null && json.ContainsKeyAndValueIsNotNull("message");
			if (isAvailable) {
				var tmp = Convert.ToString(json["message"]);
				message = LocalizationManager.Instance.GetValue(tmp, false, tmp);
			}
			dialog.Title = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined");
			dialog.Detail = message;
			// Outside touches and the close button are off, so the OK button, which reloads
			// Opening, is the only way out.
			dialog.OutsideTouchable = dialog.CloseButtonEnabled = false;
			dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				true,
				LocalizationManager.Instance.GetValue("UNITY_CLIENT_OK", false, "Undefined"),
				() => Controller.LoadScene("Opening", null, true, false),
				"se_sys_menu_entr");
			// The neutral and negative buttons share one disabled settings object.
			dialog.NeutralButtonSettings
			= dialog.NegativeButtonSettings
			= new AlertDialog.ButtonSettings(
				false,
				string.Empty,
				null,
				"se_sys_menu_entr");
			dialog.Show();
		}

		protected virtual void onStatusCodeUnknown(int id, Dictionary<string, object> json) {
			onStatusCodeError(id, json);
		}
	}

	public class LoginCreateKey : LoginBase {
		public LoginCreateKey() { }
		protected override string api { get { return NetworkManager.GetUri("api/login/createKey", null, true); } }

		protected override void onStatusCodeSuccess(int id, Dictionary<string, object> json, Action callback) {
			var key = string.Empty;
			// A missing or null key stores an empty string.
			if (json != null && json.ContainsKeyAndValueIsNotNull("key")) {
				key = json["key"].ToString();
			}
			SystemData.AccountKey = key;
			// The key must be stored first because LoginSignup's post reads AccountKey. Signup is
			// started before the caller's callback runs through the base handler.
			GetInstance<LoginSignup>().Execute(null);
			base.onStatusCodeSuccess(id, json, callback);
		}
	}

	public class LoginSignup : LoginBase {
		public LoginSignup() { }
		protected override string api { get { return NetworkManager.GetUri("api/login/signup", null, true); } }
		protected override Dictionary<string, string> post {
			get {
				var goosefish = new Goosefish();
				// Goosefish.E gets "deviceHash,secondsSinceStartup" together with AccountKey. The
				// time uses the invariant culture, so its decimal separator is a dot in every
				// locale.
				var dh = goosefish.E(SystemData.GetDeviceHash() + "," + UnityEngine.Time.realtimeSinceStartup.ToString(System.Globalization.CultureInfo.InvariantCulture), SystemData.AccountKey);
				// A fresh dictionary is built on each access, so every request picks up the
				// current key and time.
				return new Dictionary<string, string> {
					{ "key", SystemData.AccountKey },
					{ "on", SystemData.GetOsName() },
					{ "h", SystemData.GetLegacyDeviceHash() },
					{ "h2", SystemData.GetDeviceHash() },
					{ "cur", SystemData.GetInitialCurrency() },
					{ "ln", SystemData.GetLocale()},
					{ "dn",  SystemData.GetDeviceName() },
					{ "dh", dh },
					{ "a", SystemData.GetVersionName() },
				};
			}
		}

		protected override void onStatusCodeSuccess(int id, Dictionary<string, object> json, Action callback) {
			// A missing or null token or login_id is stored as an empty string.
			var token = string.Empty;
			var userId = string.Empty;
			if (json != null) {
				if (json.ContainsKeyAndValueIsNotNull("token")) {
					token = json["token"].ToString();
				}
				if (json.ContainsKeyAndValueIsNotNull("login_id")) {
					userId = json["login_id"].ToString();
				}
			}
			SystemData.SetUserToken(token);
			SystemData.SetUserId(userId);
			// Tracking uses the id read back from SystemData after it was set.
			AdManager.TrackRegister(SystemData.GetUserId());
			LoginBase.GetInstance<LoginAuthorize>().Execute(LoginAuthorize.DoDefaultDoneAction);
		}
	}

	public class TransTransitionData : LoginBase {
		protected override string api { get { return NetworkManager.GetUri("api/trans/transitionData", null, true); } }
		/// <summary>
		/// Passing true makes any call to this overload a compile error, which forces callers onto
		/// Execute(userID, password).
		/// </summary>
		[Obsolete("Don't use this method.", true)]
		public override void Execute(Action onSuccess = null) { }
		/// <summary>
		/// Set by each Execute call so the success handler can store it; because the instance is
		/// shared, the latest call wins.
		/// </summary>
		string userID = string.Empty;

		public void Execute(string userID, string password) {
			this.userID = userID;
			var post = new Dictionary<string, string> {
				{ "target_unique_cd", userID },
				{ "password", password }
			};
			if (Controller.IsErrorOccurred == true) return;
			if (Controller.Content == Controller.ContentType.Web) {
				Controller.StopWebViewLoading();
			}
			Controller.StartProcessing();
			NetworkManagerSecured.Instance.Request(api, false, post, (retryId, www) => {
				Controller.EndProcessing();
				// No callback is passed; success continues with LoginAuthorize instead.
				onConnectionSuccess(retryId, null);
				NetworkManagerSecured.Instance.Release(retryId);
			},
			(retryId) => {
				Controller.EndProcessing();
				onConnectionError(retryId);
				NetworkManagerSecured.Instance.Release(retryId);
			},
			(retryId) => {
				Controller.EndProcessing();
				onConnectionTimedOut(retryId);
				NetworkManagerSecured.Instance.Release(retryId);
			});
		}

		/// <summary>
		/// The user id comes from the Execute call, not from the reply. A missing or null new_token
		/// stores an empty token.
		/// </summary>
		protected override void onStatusCodeSuccess(int id, Dictionary<string, object> json, Action callback) {
			var newToken = string.Empty;
			if (json.ContainsKey("new_token") && json["new_token"] != null) {
				newToken = json["new_token"].ToString();
			}
			SystemData.SetUserId(userID);
			SystemData.SetUserToken(newToken);
			LoginBase.GetInstance<LoginAuthorize>().Execute(LoginAuthorize.DoDefaultDoneAction);
		}

		/// <summary>
		/// Covers codes below 200, unreadable replies and redirects without a URL. OK reloads
		/// Opening with shouldOpenContinueDialog set to true. The 4xx and 5xx codes still use the
		/// base dialog without that flag.
		/// </summary>
		protected override void onStatusCodeUnknown(int id, Dictionary<string, object> json) {
			var dialog = AlertDialog.Create();
			dialog.CancelMode = Dialog.CancelModeType.Dismiss;
			var message = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined");
			if (json != null && json.ContainsKey("message")) {
				var tmp = Convert.ToString(json["message"]);
				message = LocalizationManager.Instance.GetValue(tmp, false, tmp);
			}
			dialog.Title = LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined");
			dialog.Detail = message;
			dialog.OutsideTouchable = dialog.CloseButtonEnabled = false;
			dialog.PositiveButtonSettings = new AlertDialog.ButtonSettings(
				true,
				LocalizationManager.Instance.GetValue("UNITY_CLIENT_OK", false, "Undefined"),
				() => Controller.LoadScene("Opening", new Dictionary<string, object>() { { "shouldOpenContinueDialog", true } }, true, false),
				"se_sys_menu_entr");
			dialog.NeutralButtonSettings
			= dialog.NegativeButtonSettings
			= new AlertDialog.ButtonSettings(
				false,
				string.Empty,
				null,
				"se_sys_menu_entr");
			dialog.Show();
		}
	}
}
