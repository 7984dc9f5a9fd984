/*
 * Routes messages from the web page to static handlers. On the first message, init builds one
 * shared CustomScheme table that maps event names such as "unity.open" to methods of the nested
 * SWFCMessage class, then creates the single instance. OnReceivedMessage, and Invoke, which
 * forwards to it, parse the message into a Uri, pass it to CustomScheme.Execute and log the URI
 * host with the result. The handlers read named arguments through args.Get and turn them into
 * scene, prefab and URL loads, sound, currency, login, local notification and chat state changes,
 * using Controller, SystemData, NetworkManager and the other managers.
 */
#region Namespaces

using Jalvabex.Controllers;
using Jalvabex.Core;
using Jalvabex.Login;
using System;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

#endregion Namespaces

/**
 * =========================================================================
 * SWFC用メッセージハンドラークラス
 * =========================================================================
 */
namespace Jalvabex.Apps
{
    /// <summary>
    /// Every member is static and the constructor is private, so only init creates an instance. The
    /// stored instance serves only as the sign that init has already run.
    /// </summary>
    public class CustomSchemeEventHandler
    {
        #region Constructor & Destructor
        /// <summary>
        /// コンストラクター
        /// </summary>
        private CustomSchemeEventHandler() { }
        #endregion

        #region Fields

        /// <summary>
        /// CustomSchemeEventHandler
        /// </summary>
        private static CustomSchemeEventHandler customSchemeEventHandler;

        /// <summary>
        /// CustomScheme
        /// </summary>
        private static CustomScheme customScheme;

        #endregion

        /// <summary>
        /// メッセージハンドラー初期化処理
        /// </summary>
        private static CustomSchemeEventHandler init()
        {
            // 設定
            if (customScheme == null)
            {
                // The null check on customScheme means the table is filled once. A second call to
                // init does not register the events again.
                customScheme = new CustomScheme();

                customScheme.AddEvent("unity.open", SWFCMessage.UnityOpen);
                customScheme.AddEvent("app.quit", SWFCMessage.AppQuit);
                customScheme.AddEvent("app.home", SWFCMessage.AppHome);
                customScheme.AddEvent("app.quitDialog", SWFCMessage.AppQuitDialog);
                customScheme.AddEvent("app.check", SWFCMessage.AppCheck);
                customScheme.AddEvent("menu.show", SWFCMessage.MenuShow);
                customScheme.AddEvent("menu.hide", SWFCMessage.MenuHide);
                // menu.lock reuses MenuHide and menu.unlock reuses MenuShow, so lock behaves the
                // same as hide and unlock the same as show.
                customScheme.AddEvent("menu.lock", SWFCMessage.MenuHide);
                customScheme.AddEvent("menu.unlock", SWFCMessage.MenuShow);
                customScheme.AddEvent("loading.tips", SWFCMessage.LoadingTips);
                customScheme.AddEvent("game.openurl", SWFCMessage.GameOpenUrl);
                // page.start and page.title both go to PageTitle, so both load the Opening scene
                // without setting SystemData.NeedUpdate.
                customScheme.AddEvent("page.start", SWFCMessage.PageTitle);//16.09.06 Start→Titel
                customScheme.AddEvent("page.title", SWFCMessage.PageTitle);
                customScheme.AddEvent("page.maintenance", SWFCMessage.PageMaintenance);
                customScheme.AddEvent("page.error", SWFCMessage.PageError);
                customScheme.AddEvent("session.start", SWFCMessage.SessionStart);
                customScheme.AddEvent("web.clearcache", SWFCMessage.ClearWebViewCache);
                customScheme.AddEvent("set.currency", SWFCMessage.SetCurrency);
                customScheme.AddEvent("clear.currency", SWFCMessage.ClearCurrency);
                customScheme.AddEvent("music.play", SWFCMessage.MusicPlay);
                // music.stop and se.stop share StopSounds, which calls StopAll, so stopping either
                // kind stops every sound.
                customScheme.AddEvent("music.stop", SWFCMessage.StopSounds);
                customScheme.AddEvent("se.play", SWFCMessage.SEPlay);
                customScheme.AddEvent("se.stop", SWFCMessage.StopSounds);
                customScheme.AddEvent("tweenc.open", SWFCMessage.ProxyTween);
                customScheme.AddEvent("login.authorize", SWFCMessage.LoginAuthorize);
                customScheme.AddEvent("login.signup", SWFCMessage.LoginSignUp);
                customScheme.AddEvent("trans.transitionData", SWFCMessage.TransTransitionData);
                customScheme.AddEvent("trans.success", SWFCMessage.TransSuccess);
                customScheme.AddEvent("localpush.regist_all", SWFCMessage.LocalpushRegistAll);
                customScheme.AddEvent("localpush.regist", SWFCMessage.LocalpushRegist);
                customScheme.AddEvent("localpush.remove", SWFCMessage.LocalpushRemove);
                customScheme.AddEvent("localpush.remove_all", SWFCMessage.LocalpushRemoveAll);
                // The seven shop.* events go to handlers with empty bodies, so these messages are
                // registered but change nothing.
                customScheme.AddEvent("shop.acceptSignature", SWFCMessage.ShopAcceptSignature);
                customScheme.AddEvent("shop.checkIabFlow", SWFCMessage.ShopCheckIabFlow);
                customScheme.AddEvent("shop.checkOverLimit", SWFCMessage.ShopCheckOverLimit);
                customScheme.AddEvent("shop.getIabItemInfo", SWFCMessage.ShopGetIabItemInfo);
                customScheme.AddEvent("shop.getItemInfo", SWFCMessage.ShopGetItemInfo);
                customScheme.AddEvent("shop.getShopInfoAll", SWFCMessage.ShopGetShopInfoAll);
                customScheme.AddEvent("shop.postProduct", SWFCMessage.ShopPostProduct);
                customScheme.AddEvent("local.open", SWFCMessage.LocalOpen);
                customScheme.AddEvent("clipboard.copy", SWFCMessage.ClipboardCopy);
                // The five gmenu.* events are registered with empty lambdas, so they are accepted
                // and have no effect.
                customScheme.AddEvent("gmenu.jump", (CustomScheme.Arguments args) => { });
                customScheme.AddEvent("gmenu.call", (CustomScheme.Arguments args) => { });
                customScheme.AddEvent("gmenu.show", (CustomScheme.Arguments args) => { });
                customScheme.AddEvent("gmenu.hide", (CustomScheme.Arguments args) => { });
                customScheme.AddEvent("gmenu.toggle", (CustomScheme.Arguments args) => { });
                // AdvertiseOpen also has an empty body.
                customScheme.AddEvent("advertise.open", SWFCMessage.AdvertiseOpen);
                customScheme.AddEvent("guild.setInfo", SWFCMessage.SetLegionInfo);
            }

            // This is checked separately from customScheme, so the instance is still created if
            // the table already exists.
            if(customSchemeEventHandler == null)
            {
                customSchemeEventHandler = new CustomSchemeEventHandler();
            }

            return customSchemeEventHandler;
        }

        #region Event Methods

        /// <summary>
        /// メッセージハンドラー実行
        /// call in js ---> unity.open?params=
        /// </summary>
        /// <param name="message"></param>
        public static void OnReceivedMessage(string message)
        {
            // The first message triggers init lazily. The null checks inside init keep repeated
            // calls harmless.
            if (customSchemeEventHandler == null)
            {
                init();
            }

            // 解析
            Uri uri = new Uri(message);
            // If message is null, the Uri constructor above throws ArgumentNullException. If it is
            // not an absolute URI, it throws UriFormatException. In both cases Execute is never
            // reached and nothing here catches the exception.
            if (customScheme.Execute(uri))
            {
                // Only uri.Host is logged, not the query, so argument values do not appear in
                // these log lines.
                Debug.Log("次のイベントを正常実行: " + uri.Host);
            }
            else
            {
                Debug.Log("次のイベントの実行に失敗: " + uri.Host);
            }
        }

        /// <summary>
        /// Called to unity from js
        /// </summary>
        /// <param name="message"></param>
        public static void Invoke(string message)
        {
            // Adds nothing of its own; every call gives the same result as OnReceivedMessage.
            OnReceivedMessage(message);
        }

        #endregion Event Methods

        #region SWFCMessage

        /// <summary>
        /// SWFCメッセージ　クラス
        /// </summary>
        private static class SWFCMessage
        {

            /// <summary>
            /// Pulls a number out of an escaped path argument, maps it onto a fixed set of values,
            /// and loads the Tutorial scene with the result stored under "json".
            /// </summary>
            internal static void LocalOpen(CustomScheme.Arguments args)
            {
                string path = args.Get("path");

                // Example: "x%2Fa.html%3Fp%3D12%26name%3Dq" unescapes to "x/a.html?p=12&name=q".
                // The next line keeps "12&name=q", and the line after keeps "12".
                path = System.Uri.UnescapeDataString(path);
                // If ".html?p=" is absent, IndexOf returns -1, so the start index becomes 7 and
                // the text from that position is kept.
                path = path.Substring(path.IndexOf(".html?p=") + ".html?p=".Length);
                // If "&name=" is absent, IndexOf returns -1, and Substring(0, -1) throws
                // ArgumentOutOfRangeException.
                path = path.Substring(0, path.IndexOf("&name="));

                if (path == null) 
                {
                    Debug.Log("localopen page not found!!");
                    return;
                }

                Debug.Log("localopen page web " + path);
                
                Dictionary<string, object> parameter = new Dictionary<string, object>();;

                // tutorial ui no

                int num = System.Convert.ToInt32(path);

                // Convert.ToInt32 above throws FormatException for non-numeric text. The ranges
                // map as follows: 0 or less gives "0", 1 to 10 gives "6", 11 to 13 gives "15", 14
                // to 16 gives "28", 17 to 21 gives "30", 22 to 23 gives "37", and 24 to 100 gives
                // "40". Example: 12 becomes "15".
                if (num <= 0)
                {
                    path = 0.ToString();
                }
                else if (num <= 8)
                {
                    path = 6.ToString();
                }
                else if (num <= 10)
                {
                    // Both this branch and the one before it produce "6", so the split at 8
                    // changes nothing.
                    path = 6.ToString();
                }
                else if (num <= 13)
                {
                    path = 15.ToString();
                }
                else if (num <= 16)
                {
                    path = 28.ToString();
                }
                else if (num <= 21)
                {
                    path = 30.ToString();
                }
                else if (num <= 23)
                {
                    path = 37.ToString();
                }
                else if (num <= 100)
                {
                    // Above 100 no branch matches, so path keeps the extracted text as it was. For
                    // example, "150" stays "150" and "0150" stays "0150".
                    path = 40.ToString();
                }

                Debug.Log("localopen page unity " + path);
                // This uses the same "json" key that UnityOpen uses for its params.
                parameter.Add("json", path);

                Controller.LoadScene("Tutorial", parameter, true, false);
            }

            /// <summary>
            /// app/homeをコールしUnity側に割り込みを行う
            /// </summary>
            /// <param name="args"></param>
            internal static void AppHome(CustomScheme.Arguments args)
            {
                // Passes null parameters and true to LoadUrl, unlike the one-argument LoadUrl call
                // in PageError.
                Controller.LoadUrl(NetworkManager.GetUri("home/home"), null, true);
            }

            /// <summary>
            /// 終了メッセージイベント
            /// </summary>
            internal static void AppQuit(CustomScheme.Arguments args)
            {
                // Unity ignores Application.Quit in the editor, so this event only ends a built
                // player.
                Application.Quit();
            }

            /// <summary>
            /// Dialogで終了するかアプリケーションから選択するかどうか
            /// </summary>
            internal static void AppQuitDialog(CustomScheme.Arguments args)
            {
                // Leaves the choice to Controller.ConfirmToQuit, unlike AppQuit, which exits at
                // once.
                Controller.ConfirmToQuit();
            }

            /// <summary>
            /// prjavaapp_check_applicationアクションを実行させ、
            /// 強制アップデートを行うか確認を行う-->prjavaapp_check_applicationでスキーマ実行する
            /// </summary>
            /// <param name="args"></param>
            public static void AppCheck(CustomScheme.Arguments args)
            {
                // The flag is set before the scene load is requested, so it is already true when
                // loading of Opening begins. PageTitle loads the same scene without it.
                SystemData.NeedUpdate = true;
                Controller.LoadScene("Opening");
            }


            /// <summary>
            /// Titleシーンを呼び出す
            /// </summary>
            internal static void PageTitle(CustomScheme.Arguments args)
            {
                Controller.LoadScene("Opening");
            }

            /// <summary>
            /// 指定したシーンまたはオブジェクトを呼び出す
            /// </summary>
            /// <param name="args"></param>
            internal static void UnityOpen(CustomScheme.Arguments args)
            {
                // Exactly one of object and scene must be non-empty. If both are set, or neither,
                // nothing is loaded.
                string objectName = args.Get("object");
                string sceneName = args.Get("scene");
                Dictionary<string, object> parameter = new Dictionary<string, object>();
                // The params value is passed as given, without parsing, under "json" to either
                // Load or LoadScene.
                parameter.Add("json", args.Get("params"));
                if (!string.IsNullOrEmpty(objectName) && string.IsNullOrEmpty(sceneName))
                {
                    Controller.Load(objectName, parameter);
                }
                else if (string.IsNullOrEmpty(objectName) && !string.IsNullOrEmpty(sceneName))
                {
                    Controller.LoadScene(sceneName, parameter);
                }
            }

            /// <summary>
            /// メンテナンスを起動する
            /// </summary>
            internal static void PageMaintenance(CustomScheme.Arguments args)
            {
                // limit starts at -1, and TryParse overwrites it with 0 when parsing fails.
                int limit = -1;
                string strLimit = args.Get("limit");
                Dictionary<string, object> parameter = null;
                // 最大値を指定していた場合は起動時に表示する
                if (!string.IsNullOrEmpty(strLimit) && int.TryParse(strLimit, out limit) && limit > 0)
                {
                    // A dictionary is made only for a positive limit. "30" gives {limit: 30}. "0",
                    // "-5", "abc" or a missing value leave parameter null.
                    parameter = new Dictionary<string, object>();
                    parameter.Add("limit", limit);
                }
                // The maintenance prefab is loaded in every case; only the parameter dictionary
                // differs.
                Controller.Load("Prefab/Maintenance/MaintenanceManager", parameter);
            }

            /// <summary>
            /// エラーページへ移動する
            /// </summary>
            /// <param name="args"></param>
            internal static void PageError(CustomScheme.Arguments args)
            {
                string error = args.Get("error");
                // The error argument is used directly as the server path given to GetUri.
                string path = error;
                Dictionary<string, string> parameter = new Dictionary<string, string>();
                // Adds the current locale as the sub_ln query parameter, so the error page is
                // requested for the device locale.
                parameter.Add("sub_ln", SystemData.GetLocale());
                Controller.LoadUrl(NetworkManager.GetUri(path, parameter));
            }

            /// <summary>
            /// Unity側で決めたSessionIDをセットする
            /// </summary>
            /// <param name="args"></param>
            public static void SessionStart(CustomScheme.Arguments args)
            {
                // Overwrites NetworkManager.SessionID with the id argument as received, without
                // any check.
                NetworkManager.SessionID = args.Get("id");
            }

            /// <summary>
            /// ContentAreaを表示する
            /// </summary>
            /// <param name="args"></param>
            internal static void MenuShow(CustomScheme.Arguments args)
            {
                // The flag's sense is reversed: showing passes false to SetContentArea and hiding
                // passes true.
                Controller.SetContentArea(false);
            }

            /// <summary>
            /// ContentAreaを非表示にする
            /// </summary>
            /// <param name="args"></param>
            internal static void MenuHide(CustomScheme.Arguments args)
            {
                Controller.SetContentArea(true);
            }


            /// <summary>
            /// ローディングTipsを変更する
            /// </summary>
            /// <param name="args"></param>
            internal static void LoadingTips(CustomScheme.Arguments args)
            {
                string tips = args.Get("tips");

                // A missing tips value becomes an empty string, and true is always passed as the
                // first argument.
                Controller.SetLoadingTips(true, tips ?? string.Empty);
            }


            /// <summary>
            /// SEを再生する
            /// </summary>
            /// <param name="args"></param>
            internal static void SEPlay(CustomScheme.Arguments args)
            {
                string path = args.Get("file");
                // AudioManager.Play returns a player index, and 0 is logged as a failure.
                // MusicPlay makes the same call, so the two events differ only in their log text.
                int playerIndex = USnd.AudioManager.Play(path);
                Debug.Log("Play SE :" + ((playerIndex == 0) ? "失敗" : playerIndex.ToString()));
            }

            /// <summary>
            /// MUSICを再生する
            /// </summary>
            /// <param name="args"></param>
            internal static void MusicPlay(CustomScheme.Arguments args)
            {
                string path = args.Get("file");
                int playerIndex = USnd.AudioManager.Play(path);
                Debug.Log("Play Music :" + ((playerIndex == 0) ? "失敗" : playerIndex.ToString()));
            }

            /// <summary>
            /// 再生を停止する
            /// </summary>
            internal static void StopSounds(CustomScheme.Arguments args)
            {
                // Stops every sound through StopAll, whichever event triggered it.
                USnd.AudioManager.StopAll();
            }

            /// <summary>
            /// Uniwebviewを生成する
            /// </summary>
            /// <param name="args"></param>
            internal static void ProxyTween(CustomScheme.Arguments args)
            {
                string paramJson = args.Get("params");

                // An empty or absent params value ends the handler before anything is parsed.
                if (string.IsNullOrEmpty(paramJson))
                {
                    return;
                }
                // The JSON is parsed only to check that it is an object. Arrays, plain values and
                // malformed text give null and are ignored. LoadTween still receives the original
                // string.
                Dictionary<string, object> parameter = Json.Deserialize(paramJson) as Dictionary<string, object>;
                if (parameter == null)
                {
                    return;
                }
                Controller.LoadTween(paramJson);
            }

            /// <summary>
            /// 通貨コードをセットする
            /// 起動時かLogin時のみ利用できるようにしてある
            /// </summary>
            /// <param name="args"></param>
            internal static void SetCurrency(CustomScheme.Arguments args)
            {
                // Only a missing value is skipped. An empty string would still be stored as the
                // initial currency.
                string currency = args.Get("cur");

                // /entrance/openで一緒に通貨コード通知がある場合
                if (currency != null)
                {
                    SystemData.SetInitialCurrency(currency);
                }
            }

            /// <summary>
            /// 通貨コードを削除する
            /// </summary>
            /// <param name="args"></param>
            internal static void ClearCurrency(CustomScheme.Arguments args)
            {
                // Clears both the initial currency and the current currency, where SetCurrency
                // sets only the initial one.
                SystemData.SetInitialCurrency(string.Empty);
                SystemData.SetCurrency(string.Empty);
            }


            /// <summary>
            /// 引き継ぎ認証ログインフローを開始する
            /// </summary>
            /// <param name="args"></param>
            internal static void LoginAuthorize(CustomScheme.Arguments args)
            {
                string token = args.Get("val");

                // Starts the LoginAuthorize flow with DoDefaultDoneAction as its completion
                // action.
                LoginBase.GetInstance<LoginAuthorize>().Execute(Jalvabex.Login.LoginAuthorize.DoDefaultDoneAction);
            }

            /// <summary>
            /// 基盤ログインフローを開始する
            /// </summary>
            /// <param name="args"></param>
            internal static void LoginSignUp(CustomScheme.Arguments args)
            {
                // Starts the LoginSignup flow with null instead of a completion action.
                LoginBase.GetInstance<LoginSignup>().Execute(null);
            }

            /// <summary>
            /// 引き継ぎコード＆引き継ぎパス入力証明メッセージ表示を開始する
            /// </summary>
            /// <param name="args"></param>
            internal static void TransTransitionData(CustomScheme.Arguments args)
            {
                string uniqueCode = args.Get("target_unique_cd");
                string password = args.Get("password");

                // Passes the code and password exactly as received to TransTransitionData.Execute.
                LoginBase.GetInstance<TransTransitionData>().Execute(uniqueCode, password);
            }


            /// <summary>
            /// 引き継ぎ成功の処理を開始する
            /// </summary>
            /// <param name="args"></param>
            internal static void TransSuccess(CustomScheme.Arguments args)
            {
                string uniqueId = args.Get("target_unique_cd");
                string userToken = args.Get("new_token");
                // Userが変わった可能性があるのでUserIdとUserTokenを差し替える
                SystemData.SetUserId(uniqueId);
                // The user id and token are replaced before the login flow below starts, so that
                // flow runs with the new values.
                SystemData.SetUserToken(userToken);
                // ゲームの再起動を行う(ログインフローの開始)
                LoginBase.GetInstance<LoginAuthorize>().Execute(Jalvabex.Login.LoginAuthorize.DoDefaultDoneAction);
            }

            /// <summary>
            /// WebViewキャッシュの削除
            /// </summary>
            /// <param name="args"></param>
            internal static void ClearWebViewCache(CustomScheme.Arguments args)
            {
                // Passes false to ClearCache.
                Controller.ClearCache(false);
            }

            /// <summary>
            /// 該当ローカルプッシュを登録する
            /// </summary>
            /// <param name="args"></param>
            internal static void LocalpushRegistAll(CustomScheme.Arguments args)
            {
                string data = args.Get("array");//スキーマURLデータ

                Debug.Log("LocalpushRegistAll Called " + data);

                // An empty value or the literal "[]" registers nothing.
                if (string.IsNullOrEmpty(data) || data.Equals("[]"))
                {
                    // 空の場合はスキップ
                    return;
                }

                // 32bit端末ではjson-netのデシリアライズが出来ないので
                // 素直なjsonにする
                if (!data.Contains("\""))
                {
                    // When the data has no double quotes, these replacements quote every key and
                    // value. Example: [{message:Hi,sec:[60,120]}] becomes
                    // [{"message":"Hi","sec":["60","120"]}]. With several objects, "},{" first
                    // becomes "}","{", then the last two replacements turn it back into },{.
                    data = data.Replace("{", "{\"");
                    data = data.Replace(":", "\":\"");
                    data = data.Replace(",", "\",\"");
                    data = data.Replace("[", "[\"");
                    data = data.Replace("]", "\"]");
                    data = data.Replace("[\"{", "[{");
                    data = data.Replace("}\"]", "}]");
                    data = data.Replace("\"[", "[");
                    data = data.Replace("\"{\"", "{\"");
                    data = data.Replace("}\"", "}");
                }

                // js側から送られてくるデータにおいて[{message: メッセージ,sec: [リストで配信タイミングを指定]}]
                // jsonデータの内容を解釈
                System.Collections.IList setting = Json.Deserialize(data) as System.Collections.IList;
                // Data that does not parse to a JSON array is dropped without any log.
                if (setting == null)
                {
                    return;
                }

                // One counter serves every item and starts at 0 on each call, so notification ids
                // run 0, 1, 2 and so on in the order they are registered.
                int index = 0;

                // settingは配列
                foreach (object item in setting)
                {
                    System.Collections.IDictionary itemDict = item as System.Collections.IDictionary;

                    if (itemDict == null)
                    {
                        // Entries that are not objects are skipped, and processing continues with
                        // the next entry.
                        continue;
                    }

                    // objectは連想配列の中にmessageが存在する場合
                    if ((itemDict.Contains("message") == false) || (!(itemDict["message"] is String)))
                    {
                        // An item needs a string message and a list sec. Without both, it is
                        // skipped and uses no id.
                        continue;
                    }

                    // objectの連想配列の中にsecの配列が存在する場合
                    if ((itemDict.Contains("sec") == false) || (!(itemDict["sec"] is System.Collections.IList)))
                    {
                        continue;
                    }

                    string message = itemDict["message"] as String;

                    System.Collections.IList sec = itemDict["sec"] as System.Collections.IList;

                    // sec
                    foreach (object secitem in sec)
                    {
                        // Convert.ToInt32 accepts both numbers and numeric strings, which covers
                        // the quoted form built above. A non-numeric string throws
                        // FormatException.
                        int seconds = System.Convert.ToInt32(secitem);

                        // Push通知設定
                        NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>().RegisterLocalNotification(index, seconds, message);
                        Debug.Log("LocalpushRegistAll LocalPushRegist " + index + ", " + seconds + ", " + message);
                        // The id advances once per sec entry, not once per item. For example,
                        // [{message:A,sec:[60,120]},{message:B,sec:[30]}] gives ids 0 and 1 to A
                        // and id 2 to B.
                        ++index;
                    }
                }
            }

            /// <summary>
            /// 該当ローカルプッシュを登録する
            /// </summary>
            /// <param name="args"></param>
            internal static void LocalpushRegist(CustomScheme.Arguments args)
            {
                // int.Parse throws if id or sec is missing or not an integer, and then nothing is
                // registered.
                int n = int.Parse(args.Get("id"));
                int sec = int.Parse(args.Get("sec"));
                string message = args.Get("message");

                NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>().RegisterLocalNotification(n, sec, message);

            }

            /// <summary>
            /// 該当ローカルプッシュを削除する
            /// </summary>
            /// <param name="args"></param>
            internal static void LocalpushRemove(CustomScheme.Arguments args)
            {
                // int.Parse throws if id is missing or not an integer, and then nothing is
                // removed.
                int n = int.Parse(args.Get("id"));

                NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>().RemoveLocalNotification(n);
            }

            /// <summary>
            /// ローカルプッシュを全て削除する
            /// </summary>
            /// <param name="args"></param>
            internal static void LocalpushRemoveAll(CustomScheme.Arguments args)
            {
                // Calls RemoveAllLocalNotification on the same plugin that the register and remove
                // handlers use.
                NotificationsPlugin.GetInstance<SwfcNotificationsPlugin>().RemoveAllLocalNotification();
            }

            /// <summary>
            /// ShopAcceptSignature
            /// </summary>
            internal static void ShopAcceptSignature(CustomScheme.Arguments args) { }


            /// <summary>
            /// ShopCheckIabFlow
            /// </summary>
            internal static void ShopCheckIabFlow(CustomScheme.Arguments args) { }

            /// <summary>
            /// ShopCheckOverLimit
            /// </summary>
            internal static void ShopCheckOverLimit(CustomScheme.Arguments args) { }

            /// <summary>
            /// ShopGetIabItemInfo
            /// </summary>
            internal static void ShopGetIabItemInfo(CustomScheme.Arguments args) { }

            /// <summary>
            /// ShopGetItemInfo
            /// </summary>
            internal static void ShopGetItemInfo(CustomScheme.Arguments args) { }

            /// <summary>
            /// ShopGetShopInfoAll
            /// </summary>
            internal static void ShopGetShopInfoAll(CustomScheme.Arguments args) { }

            /// <summary>
            /// ShopPostProduct
            /// </summary>
            internal static void ShopPostProduct(CustomScheme.Arguments args) { }

            /// <summary>
            /// 課金の処理後にWebViewを閉じるWebViewを生成する
            /// 仕様上外部ブラウザで直接ゲーム側を開いた場合は課金動かないため、リンクを持っているかで判定
            /// </summary>
            /// <param name="args"></param>
            internal static void GameOpenUrl(CustomScheme.Arguments args)
            {
                string url = args.Get("url");
                // A URL that starts with the base server string opens inside the app through
                // Controller.LoadUrl. Any other URL goes to the system browser through
                // Application.OpenURL.
                if(url.StartsWith(NetworkManager.GetBaseServer()))
                {
                    Controller.LoadUrl(url, null);
                }
                else
                {
                    Application.OpenURL(url);
                }
            }

            /// <summary>
            /// 文字列コピー
            /// </summary>
            /// <param name="args"></param>
            internal static void ClipboardCopy(CustomScheme.Arguments args)
            {
                // Only stores the value in SystemData.Clipboard.
                SystemData.Clipboard = args.Get("value");
            }

            /// <summary>
            /// 広告表示イベント（処理なし）
            /// </summary>
            /// <param name="args"></param>
            internal static void AdvertiseOpen(CustomScheme.Arguments args)
            {
            }

            /// <summary>
            /// チャットで使う諸々の情報を更新
            /// </summary>
            internal static void SetLegionInfo(CustomScheme.Arguments args)
            {
                string lid = args.Get("gid");
                Chats.ChatManager.LegionID = lid;
                // Checking stops when the id is null, empty or "0".
                Chats.ChatManager.ShouldStopCheck = string.IsNullOrEmpty(lid) || lid == "0";
                // The ggid value is copied as given, without any check.
                Chats.ChatManager.LegionGroupID = args.Get("ggid");
                bool isExec = false;
                // bool.TryParse ignores case and surrounding spaces, so "true" and "True" both
                // give true. "1" or a missing value gives false.
                bool.TryParse(args.Get("is_executive_user"), out isExec);
                Chats.ChatManager.IsExecutiveUser = isExec;
            }
        }
        #endregion SWFCMessage

    }
}
