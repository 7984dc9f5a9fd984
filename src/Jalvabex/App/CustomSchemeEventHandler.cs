/*
 * Receives scheme URI strings and dispatches each one to the handler registered for its host. On
 * the first message it lazily builds one shared CustomScheme with a fixed table of host names
 * mapped to handler methods. The handlers in the nested class read named query values through
 * Arguments and act on the app: they load scenes, scripts or URLs through Controller, change
 * settings in SystemData, play or stop sounds, and schedule local notifications. Some write values
 * back into the page by loading javascript: URLs. Both static fields are shared by every caller,
 * and OnReceivedMessage ensures the table exists before the first Execute.
 */
using System;
using UnityEngine;
using JALVABEX.Core;
using JALVABEX.Login;

namespace JALVABEX.App {
	/// <summary>
	/// CustomSchemeを扱うクラス
	/// </summary>
	public class CustomSchemeEventHandler {
		/// <summary>SchemeEventの管理クラス</summary>
		private static CustomSchemeEventHandler customSchemeEventHandler;
		/// <summary>Scheme管理クラスのインスタンス</summary>
		private static CustomScheme customScheme;

		/// <summary>
		/// private constructor
		/// </summary>
		private CustomSchemeEventHandler() {
		}
		/// <summary>
		/// 初期化するメソッド
		/// </summary>
		/// <returns>CustomSchemeEventHandler</returns>
		private static CustomSchemeEventHandler init() {
			// Guards the registration block so it runs once; running it again would throw, because
			// AddEvent's Dictionary.Add rejects existing hosts.
			if (customScheme == null) {
				customScheme = new CustomScheme();
				/*
				* custom schemeイベント登録
				* 第1パラメータは、shcemeのhost名
				* 第2パラメータは、実行するイベント
				*/
				customScheme.AddEvent("unity.open",					   SWFCMessage.UnityOpen);
				customScheme.AddEvent("app.quit",					   SWFCMessage.AppQuit);
				customScheme.AddEvent("app.home",					   SWFCMessage.AppHome);
				customScheme.AddEvent("app.quitDialog",				   SWFCMessage.AppQuitDialog);
				customScheme.AddEvent("app.check",					   SWFCMessage.AppCheck);
				customScheme.AddEvent("menu.show",					   SWFCMessage.MenuShow);
				customScheme.AddEvent("menu.hide",					   SWFCMessage.MenuHide);
				customScheme.AddEvent("menu.lock",                     SWFCMessage.MenuHide);
				customScheme.AddEvent("menu.unlock",                   SWFCMessage.MenuShow);
				customScheme.AddEvent("loading.tips",				   SWFCMessage.LoadingTips);
				customScheme.AddEvent("game.openurl",                  SWFCMessage.GameOpenUrl);
				customScheme.AddEvent("page.start",					   SWFCMessage.PageTitle);
				customScheme.AddEvent("page.title",					   SWFCMessage.PageTitle);
				customScheme.AddEvent("page.maintenance",              SWFCMessage.PageMaintenance);
				customScheme.AddEvent("page.error",					   SWFCMessage.PageError);
				customScheme.AddEvent("session.start",				   SWFCMessage.SessionStart);
				customScheme.AddEvent("web.clearcache",				   SWFCMessage.ClearWebViewCache);
				customScheme.AddEvent("hardwareAcceleratedMode.getOff",SWFCMessage.GetHardwareAcceleratedOff);
				customScheme.AddEvent("hardwareAcceleratedMode.off",   SWFCMessage.SetHardwareAcceleratedOff);
				customScheme.AddEvent("set.currency",	               SWFCMessage.SetCurrency);
				customScheme.AddEvent("clear.currency",				   SWFCMessage.ClearCurrency);
				customScheme.AddEvent("music.play",					   SWFCMessage.MusicPlay);
				customScheme.AddEvent("music.stop",					   SWFCMessage.StopSounds);
				customScheme.AddEvent("se.play",				       SWFCMessage.SEPlay);
				customScheme.AddEvent("se.stop",					   SWFCMessage.StopSounds);
				customScheme.AddEvent("sound.off",					   SWFCMessage.SoundOff);
				customScheme.AddEvent("sound.bgmVolume",				   SWFCMessage.BgmVolume);
				customScheme.AddEvent("sound.seVolume",					   SWFCMessage.SEVolume);
				customScheme.AddEvent("sound.getOff",					   SWFCMessage.GetOff);
				customScheme.AddEvent("sound.getBgmVolume",				   SWFCMessage.GetBgmVolume);
				customScheme.AddEvent("sound.getSeVolume",				   SWFCMessage.GetSEVolume);
				customScheme.AddEvent("tweenc.open",				   SWFCMessage.TweenCOpen);
				customScheme.AddEvent("login.authorize",			   SWFCMessage.LoginAuthorize);
				customScheme.AddEvent("login.signup",				   SWFCMessage.LoginSignUp);
				customScheme.AddEvent("trans.transitionData",	       SWFCMessage.TransTransitionData);
				customScheme.AddEvent("trans.success",			       SWFCMessage.TransSuccess);
				customScheme.AddEvent("localpush.regist_all",	       SWFCMessage.LocalpushRegistAll);
				customScheme.AddEvent("localpush.regist",		       SWFCMessage.LocalpushRegist);
				customScheme.AddEvent("localpush.remove",		       SWFCMessage.LocalpushRemove);
				customScheme.AddEvent("localpush.remove_all",	       SWFCMessage.LocalpushRemoveAll);
				customScheme.AddEvent("shop.acceptSignature",	       SWFCMessage.ShopAcceptSignature);
				customScheme.AddEvent("shop.checkIabFlow",		       SWFCMessage.ShopCheckIabFlow);
				customScheme.AddEvent("shop.checkOverLimit",	       SWFCMessage.ShopCheckOverLimit);
				customScheme.AddEvent("shop.getIabItemInfo",	       SWFCMessage.ShopGetIabItemInfo);
				customScheme.AddEvent("shop.getItemInfo",		       SWFCMessage.ShopGetItemInfo);
				customScheme.AddEvent("shop.getShopInfoAll",	       SWFCMessage.ShopGetShopInfoAll);
				customScheme.AddEvent("shop.postProduct",		       SWFCMessage.ShopPostProduct);
				customScheme.AddEvent("local.open",				       SWFCMessage.LocalOpen);
				customScheme.AddEvent("debug.Logout",			       SWFCMessage.DebugLogOut);
				customScheme.AddEvent("debug.sessionkill",		       SWFCMessage.DebugSessionKill);
				customScheme.AddEvent("clipboard.copy",			       SWFCMessage.ClipboardCopy);
				// These hosts map to empty lambdas, so Execute reports success while doing
				// nothing.
				customScheme.AddEvent("gmenu.jump",				       (args) => { });
				customScheme.AddEvent("gmenu.call",				       (args) => { });
				customScheme.AddEvent("gmenu.show",				       (args) => { });
				customScheme.AddEvent("gmenu.hide",				       (args) => { });
				customScheme.AddEvent("gmenu.toggle",			       (args) => { });
			}
			// The handler instance is created after the table, so a non-null instance implies the
			// table exists.
			if (customSchemeEventHandler == null) {
				customSchemeEventHandler = new CustomSchemeEventHandler();
			}
			return customSchemeEventHandler;
		}
		/// <summary>
		/// Schemeが発火した時に呼ばれるメソッド
		/// </summary>
		/// <param name="message">受け取ったURI</param>
		public static void OnReceivedMessage(string message) {
			// Only the instance is checked here; init itself checks customScheme separately.
			if (customSchemeEventHandler == null) init();
			// A malformed message makes the Uri constructor throw UriFormatException, which is not
			// caught; neither are exceptions from handlers.
			Uri uri = new Uri(message);
			if (customScheme.Execute(uri)) {
				Debug.Log("次のイベントを正常実行: " + uri.Host);
			} else {
				Debug.Log("次のイベントの実行に失敗: " + uri.Host);
			}
		}
		/// <summary>
		/// Shcemeを実行するメソッド
		/// </summary>
		/// <param name="message">イベント名</param>
		public static void Invoke(string message) {
			// Same path as OnReceivedMessage, including lazy initialisation.
			OnReceivedMessage(message);
		}
		/// <summary>
		/// SchemeのEventを登録する一時クラス
		/// </summary>
		private static class SWFCMessage {
			/// <summary>JavaScriptの文字列リテラルに埋め込む値をエスケープするメソッド</summary>
			private static string EscapeScriptString(string value) {
				// Backslashes are escaped first, so the backslashes added for quotes and line
				// breaks are not doubled; example "a'b" becomes "a\'b". Null gives an empty
				// string, making the script target ''.
				if (value == null) return string.Empty;
				return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
			}
			/// <summary>call LocalOpen</summary>
			internal static void LocalOpen(CustomScheme.Arguments args) {
				// Takes the decoded "path" value and keeps the text between ".html?p=" and
				// "&name="; example "x.html?p=12&name=y" yields "12".
				var uri = args.Get("path");

				uri = Uri.UnescapeDataString(uri);
				uri = uri.Substring(uri.IndexOf(".html?p=") + ".html?p=".Length);
				uri = uri.Substring(0, uri.IndexOf("&name="));
				if (uri == null) {
					Debug.Log("localopen page not found!!");
					return;
				}
				Debug.Log("localopen page web " + uri);

				var data = new System.Collections.Generic.Dictionary<string, object>();
				// Convert.ToInt32 throws FormatException for non-numeric text.
				int num = Convert.ToInt32(uri);
				// Buckets: up to 0 gives "0", 1 to 10 give "6", 11 to 13 give "15", 14 to 16 give
				// "28", 17 to 21 give "30", 22 to 23 give "37", 24 to 100 give "40", and anything
				// above 100 keeps its own text; example p=12 gives "15".
				if (num <= 0) {
					uri = 0.ToString();
				} else if (num <= 8) {
					uri = 6.ToString();
				} else if (num <= 10) {
					uri = 6.ToString();
				} else if (num <= 13) {
					uri = 15.ToString();
				} else if (num <= 16) {
					uri = 28.ToString();
				} else if (num <= 21) {
					uri = 30.ToString();
				} else if (num <= 23) {
					uri = 37.ToString();
				} else if (num <= 100) {
					uri = 40.ToString();
				}
				Debug.Log("localopen page unity " + uri);
				data.Add("json", uri);
				// The Tutorial scene receives the mapped number as a string under "json".
				Controller.LoadScene("Tutorial", data, true);
			}
			/// <summary>call AppHome</summary>
			internal static void AppHome(CustomScheme.Arguments args) {
				Controller.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("home::home")), null, true);
			}
			/// <summary>call AppQuit</summary>
			internal static void AppQuit(CustomScheme.Arguments args) {
				Application.Quit();
			}
			/// <summary>call AppQuitDialog</summary>
			internal static void AppQuitDialog(CustomScheme.Arguments args) {
				Controller.ConfirmToQuit();
			}
			/// <summary>call AppCheck</summary>
			public static void AppCheck(CustomScheme.Arguments args) {
				// The update flag is set before the Opening scene load is requested.
				SystemData.NeedUpdate = true;
				Controller.LoadScene("Opening");
			}
			/// <summary>call PageTitle</summary>
			internal static void PageTitle(CustomScheme.Arguments args) {
				Controller.LoadScene("Opening");
			}
			/// <summary>call DebugLogOut</summary>
			internal static void DebugLogOut(CustomScheme.Arguments args) {
				// Logout and session clearing run only in development builds; otherwise these
				// hosts do nothing.
				if (UnityEngine.Debug.isDebugBuild) {
					Controller.LogOut();
				}
			}
			/// <summary>call DebugSessionKill</summary>
			public static void DebugSessionKill(CustomScheme.Arguments args) {
				if (UnityEngine.Debug.isDebugBuild) {
					NetworkManager.SessionID = string.Empty;
				}
			}
			/// <summary>call UnityOpen</summary>
			internal static void UnityOpen(CustomScheme.Arguments args) {
				// Exactly one of scene and script must be non-empty; if both or neither are given,
				// nothing loads. "json" holds null when "params" is absent.
				string scene = args.Get("scene");
				string script = args.Get("script");
				System.Collections.Generic.Dictionary<string, object> params2 = new System.Collections.Generic.Dictionary<string, object>();
				params2.Add("json", args.Get("params"));
				if (!string.IsNullOrEmpty(scene) && string.IsNullOrEmpty(script)) {
					Controller.LoadScene(scene, params2);
				} else if (string.IsNullOrEmpty(scene) && !string.IsNullOrEmpty(script)) {
					Controller.LoadScript(script, params2);
				}
			}
			/// <summary>call PageMaintenance</summary>
			internal static void PageMaintenance(CustomScheme.Arguments args) {
				bool web;
				// bool.TryParse accepts "true" in any case; anything else, or a missing value,
				// falls to the prefab branch.
				if (bool.TryParse(args.Get("web"), out web) && web) {
					Controller.LoadUrl(NetworkManager.GetUri(NetworkManager.GetContentUrl("maintenance::maintenance"), new System.Collections.Generic.Dictionary<string, string>() { { "sub_ln", SystemData.GetLocale() } }), null, true);
				} else {
					int limit = -1;
					string limitStr = args.Get("limit");
					System.Collections.Generic.Dictionary<string, object> parameters = null;
					// A limit is passed only when it parses to a positive integer; otherwise the
					// prefab gets null parameters.
					if (!string.IsNullOrEmpty(limitStr) && int.TryParse(limitStr, out limit) && limit > 0)
					{
						parameters = new System.Collections.Generic.Dictionary<string, object>() { { "limit", limit } };
					}

					Controller.Load("Prefab/Maintenance/MaintenanceManager", parameters);
				}
			}
			/// <summary>call PageError</summary>
			internal static void PageError(CustomScheme.Arguments args) {
				string error = args.Get("error");
				// The "error" value is used as the base URL and gets the locale added as sub_ln.
				Controller.LoadUrl(NetworkManager.GetUri(error, new System.Collections.Generic.Dictionary<string, string>() { { "sub_ln", SystemData.GetLocale() } }), null, true);
			}
			/// <summary>call SessionStart</summary>
			public static void SessionStart(CustomScheme.Arguments args) {
				// Stores null if "id" is absent.
				NetworkManager.SessionID = args.Get("id");
			}
			/// <summary>call MenuShow</summary>
			internal static void MenuShow(CustomScheme.Arguments args) {
				// Showing the menu unspreads the content area, and MenuHide spreads it.
				Controller.UnspreadContentArea();
			}
			/// <summary>call MenuHide</summary>
			internal static void MenuHide(CustomScheme.Arguments args) {
				Controller.SpreadContentArea();
			}
			/// <summary>call LoadingTips</summary>
			internal static void LoadingTips(CustomScheme.Arguments args) {
				string tips = args.Get("tips");
				// A missing "tips" value shows an empty string.
				Controller.SetLoadingTips(true, tips == null ? string.Empty : tips);
			}
			/// <summary>call SEPlay</summary>
			internal static void SEPlay(CustomScheme.Arguments args) {
				string fileName = args.Get("file");
				DNSound.LoadLabelWithName(fileName);
				// Music and sound effects take the same load-and-play path; a play id of 0 is
				// logged as failure.
				int playId = DNSound.PlayWithName(fileName);
				Debug.Log("Play SE :" + (playId == 0 ? "失敗" : playId.ToString()));
			}
			/// <summary>call MusicPlay</summary>
			internal static void MusicPlay(CustomScheme.Arguments args) {
				string fileName = args.Get("file");
				DNSound.LoadLabelWithName(fileName);
				int playId = DNSound.PlayWithName(fileName);
				Debug.Log("Play Music :" + (playId == 0 ? "失敗" : playId.ToString()));
			}
			/// <summary>call StopSounds</summary>
			internal static void StopSounds(CustomScheme.Arguments args) {
				// Stops every sound, so music.stop and se.stop act alike.
				DNSound.StopAll();
			}
			/// <summary>call TweenCOpen</summary>
			internal static void TweenCOpen(CustomScheme.Arguments args) {
				string jsonparam = args.Get("params");
				Controller.LoadSwf(null, new UnityEngine.Color32(0, 0, 0, 0), jsonparam);
			}
			/// <summary>call SetCurrency</summary>
			internal static void SetCurrency(CustomScheme.Arguments args) {
				string cur = args.Get("cur");
				// A missing "cur" leaves the stored currency unchanged.
				if (cur != null) SystemData.SetInitialCurrency(cur);
			}
			/// <summary>call ClearCurrency</summary>
			internal static void ClearCurrency(CustomScheme.Arguments args) {
				// Clears both the initial and the current currency.
				SystemData.SetInitialCurrency(string.Empty);
				SystemData.SetCurrency(string.Empty);
			}
			/// <summary>call SoundOff</summary>
			internal static void SoundOff(CustomScheme.Arguments args) {
				// int.Parse throws on a missing or non-numeric "state"; 1 turns sound off, any
				// other integer turns it on.
				SystemData.SetSoundOff(int.Parse(args.Get("state")) == 1 ? true : false);
			}
			/// <summary>call BgmVolume</summary>
			internal static void BgmVolume(CustomScheme.Arguments args) {
				// float.Parse uses the current culture's number format and throws on a missing
				// value.
				float num = float.Parse(args.Get("volume"));
				SystemData.SetBgmVolume(num);
			}
			/// <summary>call SEVolume</summary>
			internal static void SEVolume(CustomScheme.Arguments args) {
				float num = float.Parse(args.Get("volume"));
				SystemData.SetSeVolume(num);
			}
			/// <summary>call GetOff</summary>
			internal static void GetOff(CustomScheme.Arguments args) {
				string name = args.Get("name");
				int num = 0;
				// Picks radio index 1 when sound is off, 0 otherwise; example name "snd" with
				// sound off runs document.getElementsByName('snd')[1].checked = true.
				if (SystemData.GetSoundOff()) {
					num = 1;
				}
				string m_strUrl = "document.getElementsByName('" + EscapeScriptString(name) + "')[" + num + "].checked = true";
				Controller.LoadUrl("javascript:" + m_strUrl);
			}
			/// <summary>call GetBgmVolume</summary>
			internal static void GetBgmVolume(CustomScheme.Arguments args) {
				string name = args.Get("name");
				float bgmVolume = SystemData.GetBgmVolume();
				// The volume is written with float's default ToString, so its format follows the
				// current culture.
				string m_strUrl = "document.getElementById('" + EscapeScriptString(name) + "').value = '" + bgmVolume + "'";
				Controller.LoadUrl("javascript:" + m_strUrl);
			}
			/// <summary>call GetSEVolume</summary>
			internal static void GetSEVolume(CustomScheme.Arguments args) {
				string name = args.Get("name");
				float seVolume = SystemData.GetSeVolume();
				string m_strUrl = "document.getElementById('" + EscapeScriptString(name) + "').value = '" + seVolume + "'";
				Controller.LoadUrl("javascript:" + m_strUrl);
			}
			/// <summary>call LoginAuthorize</summary>
			internal static void LoginAuthorize(CustomScheme.Arguments args) {
				JALVABEX.Login.LoginAuthorize.Execute(Controller.MonoBehaviour, false);
			}
			/// <summary>call LoginSignUp</summary>
			internal static void LoginSignUp(CustomScheme.Arguments args) {
				LoginSignup.Execute(Controller.MonoBehaviour);
			}
			/// <summary>call TransTransitionData</summary>
			internal static void TransTransitionData(CustomScheme.Arguments args) {
				string target_unique_cd = args.Get("target_unique_cd");
				string password = args.Get("password");
				JALVABEX.Login.TransTransitionData.Execute(Controller.MonoBehaviour, target_unique_cd, password);
			}
			/// <summary>call TransSuccess</summary>
			internal static void TransSuccess(CustomScheme.Arguments args) {
				string target_unique_cd = args.Get("target_unique_cd");
				string new_token = args.Get("new_token");
				// Stores the new user id and token first, then runs the same authorization as
				// login.authorize.
				SystemData.SetUserId(target_unique_cd);
				SystemData.SetUserToken(new_token);
				JALVABEX.Login.LoginAuthorize.Execute(Controller.MonoBehaviour, false);
			}
			/// <summary>call ClearWebViewCache</summary>
			internal static void ClearWebViewCache(CustomScheme.Arguments args) {
				// Unloads unused assets, clears the web view cache if a web view exists, then
				// reloads Opening with isCacheDelete set.
				Resources.UnloadUnusedAssets ();
				if (Controller.WebView != null) {
					Controller.WebView.ClearCache ();
				}
				var msgdata = new System.Collections.Generic.Dictionary<string, object> ();
				msgdata.Add ("isCacheDelete", true);
				Controller.LoadScene ("Opening", msgdata);
			}
			/// <summary>call GetHardwareAcceleratedOff</summary>
			internal static void GetHardwareAcceleratedOff(CustomScheme.Arguments args) {
				string name = args.Get("name");
				// The inverse of GetOff: index 0 when hardware acceleration is used, 1 when it is
				// off.
				int num = 1;
				if (SystemData.UseHardwareAccelerated) {
					num = 0;
				}
				string m_strUrl = "document.getElementsByName('" + EscapeScriptString(name) + "')[" + num + "].checked = true";
				Controller.LoadUrl("javascript:" + m_strUrl);
			}
			/// <summary>call SetHardwareAcceleratedOff</summary>
			internal static void SetHardwareAcceleratedOff(CustomScheme.Arguments args) {
				// State 0 enables acceleration and any other integer disables it; a missing value
				// throws.
				SystemData.UseHardwareAccelerated = int.Parse(args.Get("state")) == 0 ? true : false;
			}
			/// <summary>call LocalpushRegistAll</summary>
			internal static void LocalpushRegistAll(CustomScheme.Arguments args) {

				string strArray = args.Get("array");
				Debug.Log("LocalpushRegistAll Called "+strArray);
				// A missing or empty array schedules nothing and leaves existing notifications
				// untouched.
				if (string.IsNullOrEmpty(strArray) || strArray.Equals("[]")) {
					return;
				}
			
				// If the text contains no double quotes, quotes are inserted around bare keys and
				// values; example [{message:hi,sec:[100,200]}] becomes
				// [{"message":"hi","sec":["100","200"]}].
				if (!strArray.Contains("\"")) {
					strArray = strArray.Replace ("{", "{\"");
					strArray = strArray.Replace (":", "\":\"");
					strArray = strArray.Replace (",", "\",\"");
					strArray = strArray.Replace ("[", "[\"");
					strArray = strArray.Replace ("]", "\"]");
					strArray = strArray.Replace ("[\"{", "[{");
					strArray = strArray.Replace ("}\"]", "}]");
					strArray = strArray.Replace ("\"[", "[");
					strArray = strArray.Replace ("\"{\"", "{\"");
					strArray = strArray.Replace ("}\"", "}");
				}
				// Anything that does not deserialize to a list is ignored.
				System.Collections.IList pushList = MiniJSON.Json.Deserialize(strArray) as System.Collections.IList;
				if (pushList == null) {
					return;
				}

				// Ids count from 0 across all entries, so two entries with two and one times get
				// ids 0, 1 and 2. Entries without a string message and a list of times are skipped
				// and use no id.
				int pushID = 0;
				foreach (object list in pushList) {
					System.Collections.IDictionary ctrl = list as System.Collections.IDictionary;
					if (ctrl == null) continue;
				
					if (ctrl.Contains ("message") && ctrl ["message"] is string) {
						if (ctrl.Contains("sec") && ctrl["sec"] is System.Collections.IList) {
							string message = ctrl ["message"] as string;
							System.Collections.IList localPush = ctrl["sec"] as System.Collections.IList;
							foreach (object unixtime in localPush) {
							
								// Accepts JSON numbers or numeric strings; other values throw.
								int sec = Convert.ToInt32(unixtime);
							
								GcmPlugin.Instance.LocalPushRegist(pushID, sec, message);
								Debug.Log ("LocalpushRegistAll LocalPushRegist "+pushID+", "+sec+", "+message);
								pushID++;
							}
						}
					}
				}
			}
			/// <summary>call LocalpushRegist</summary>
			internal static void LocalpushRegist(CustomScheme.Arguments args) {
				
				// int.Parse throws if "id" or "sec" is missing or non-numeric.
				int id = int.Parse(args.Get("id"));
				int sec = int.Parse(args.Get("sec"));
				string message = args.Get("message");
				GcmPlugin.Instance.LocalPushRegist (id, sec, message);
			}
			/// <summary>call LocalpushRemove</summary>
			internal static void LocalpushRemove(CustomScheme.Arguments args) {
				int id = int.Parse(args.Get("id"));
				GcmPlugin.Instance.LocalPushRemove (id);
			}
			/// <summary>call LocalpushRemoveAll</summary>
			internal static void LocalpushRemoveAll(CustomScheme.Arguments args) {
				GcmPlugin.Instance.LocalPushRemoveAll ();
			}
			/// <summary>call ShopAcceptSignature</summary>
			internal static void ShopAcceptSignature(CustomScheme.Arguments args) {
			}
			/// <summary>call ShopCheckIabFlow</summary>
			internal static void ShopCheckIabFlow(CustomScheme.Arguments args) {
			}
			/// <summary>call ShopCheckOverLimit</summary>
			internal static void ShopCheckOverLimit(CustomScheme.Arguments args) {
			}
			/// <summary>call ShopGetIabItemInfo</summary>
			internal static void ShopGetIabItemInfo(CustomScheme.Arguments args) {
			}
			/// <summary>call ShopGetItemInfo</summary>
			internal static void ShopGetItemInfo(CustomScheme.Arguments args) {
			}
			/// <summary>call ShopGetShopInfoAll</summary>
			internal static void ShopGetShopInfoAll(CustomScheme.Arguments args) {
			}
			/// <summary>call ShopPostProduct</summary>
			internal static void ShopPostProduct(CustomScheme.Arguments args) {
			}
			/// <summary>call GameOpenUrl</summary>
			internal static void GameOpenUrl(CustomScheme.Arguments args) {
				string url = args.Get("url");
				// URLs starting with the base server load in the app, and all others open
				// externally; a missing "url" throws NullReferenceException.
				if (url.StartsWith(NetworkManager.GetBaseServer(false))) {
					Controller.LoadUrl(url);
				} else {
					Application.OpenURL(url);
				}
			}
			/// <summary>call ClipboardCopy</summary>
			internal static void ClipboardCopy(CustomScheme.Arguments args) {
				// Stores null when "value" is absent.
				SystemData.Clipboard = args.Get("value");
			}
		}
	}
}
