/*
 * Runs the deck-edit screen's HTTP posts and image loads on top of NetworkManager and
 * AssetBundleManager. Initialize copies a fixed set of destination URLs from the shared
 * VariableDic into urlDic, and GetUrl reads them from there. Request builds one callback per
 * request status and starts the Post coroutine. Post polls NetworkManager each frame until the
 * keyed request leaves Access, runs the matching callback, then resets the key. A finished reply
 * is screened by isError and checkSession before GetWwwDic turns it into key/value pairs for the
 * caller; a failure shows an error dialog whose callback loads the Opening scene. LoadImage caches
 * textures per url in TextureDic.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvabex.Core;
using Jalvabex.Controllers;
using Jalvabex.Localizations;
using MiniJSON;
using Jalvabex.AssetBundles;

namespace Jalvabex.DeckEdit
{
    public class DeckEditNetworkManager : MonoBehaviour
    {
        /// <summary>
        /// Pairs a load status with its texture. LoadImage stores Access with a null texture while
        /// loading, then Success with the texture, or Failure with null when the bundle came back
        /// null.
        /// </summary>
        [Serializable]
        public struct TextureContainer
        {
            public enum Status
            {
                None,
                Access,
                Success,
                Failure
            }

            public Status StatusParam;
            public Texture2D Texture;

            public TextureContainer(Status status, Texture2D texture)
            {
                this.StatusParam = status;
                this.Texture = texture;
            }
        }

        /// <summary>
        /// The value 503 is turned into the string "503" and compared with the "code" field of a
        /// JSON reply in checkSession.
        /// </summary>
        public enum ErrorCode
        {
            LoginSession = 503
        }

        /// <summary>
        /// Created and filled by Initialize, so GetUrl fails with a null reference if Initialize
        /// has not run.
        /// </summary>
        protected Dictionary<string, string> urlDic;
        /// <summary>
        /// Keyed by the url given to LoadImage, not by the bundle path built from it.
        /// </summary>
        public Dictionary<string, TextureContainer> TextureDic;

        /// <summary>
        /// URL取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetUrl(string key)
        {
            // A missing key gives an empty string rather than an exception, so callers must treat
            // "" as "no URL configured".
            if (urlDic.ContainsKey(key))
                return urlDic[key];

            return string.Empty;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            urlDic = new Dictionary<string, string>();
            TextureDic = new Dictionary<string, TextureContainer>();

            // 遷移先URL
            var variableDic = DeckEditManager.Instance.Params.VariableDic;
            // Only these keys are copied; any other entries in VariableDic never reach urlDic.
            string[] keys = { "callback", "callback_cancel", "deck_field_save", "deck_field_load", "deck_field_save_template", "deck_field_load_template", "deck_field_save_support_template", "deck_field_load_support_template" };
            foreach (string temp in keys)
            {
                if (!variableDic.Contains(temp))
                    continue;

                if (!urlDic.ContainsKey(temp))
                    urlDic.Add(temp, variableDic[temp].ToString());
            }
        }

        /// <summary>
        /// 通信リクエスト処理
        /// </summary>
        /// <param name="key"></param>
        /// <param name="url"></param>
        /// <param name="retryAction"></param>
        /// <param name="finishAction"></param>
        /// <param name="postParamsDic"></param>
        public void Request(string key, string url, UnityAction retryAction, UnityAction<Dictionary<string, string>> finishAction, Dictionary<string, string> postParamsDic)
        {
            // 通信中は処理しない
            if (DeckEditManager.Instance.Params.IsCommunication)
            {
                Debug.Log("<color=blue>------ COMMUNICATION ------</color>");
                return;
            }

            DeckEditManager.Instance.UiManager.Connect();

            var variableDic = DeckEditManager.Instance.Params.VariableDic;

            // 通信結果ごとの処理
            var postMethodDic = new Dictionary<NetworkManager.Status, UnityAction<WWW>>();
            postMethodDic[NetworkManager.Status.Finished] = (www) =>
            {
                Debug.Log("Finished");
                // エラーの場合最初の画面に戻す
                string errorStr = string.Empty;
                if (isError(www, ref errorStr) == true)
                {
                    Debug.Log("FINISHED BUT ERROR");
                    // The callback leaves for the Opening scene. The first text argument is the
                    // "ui_ok" variable when DeckEditUtil.CheckKey reports it, otherwise a
                    // localized string.
                    DeckEditManager.Instance.UiManager.Error(() =>
                    {
                        Controller.LoadScene("Opening", null, true, false);
                    }, DeckEditUtil.CheckKey("ui_ok") ? variableDic["ui_ok"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_TITLE", false, "Undefined"), LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined"), LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN", false, "Undefined"));
                    return;
                }

                var searchDic = GetWwwDic(www);

                if (finishAction != null)
                    finishAction(searchDic);

                DeckEditManager.Instance.UiManager.Disconnect();
            };

            // Error and TimeOut show the same dialog as a rejected finished reply and never call
            // finishAction.
            postMethodDic[NetworkManager.Status.Error] = (www) =>
            {
                Debug.Log("map status Error");

                DeckEditManager.Instance.UiManager.Error(() =>
                {
                    Controller.LoadScene("Opening", null, true, false);
                }, DeckEditUtil.CheckKey("ui_ok") ? variableDic["ui_ok"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_TITLE", false, "Undefined"), LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined"), LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN", false, "Undefined"));
            };

            // Post hands this handler a null WWW, so it must not touch its argument.
            postMethodDic[NetworkManager.Status.TimeOut] = (www) =>
            {
                Debug.Log("map status TimeOut");

                DeckEditManager.Instance.UiManager.Error(() =>
                {
                    Controller.LoadScene("Opening", null, true, false);
                }, DeckEditUtil.CheckKey("ui_ok") ? variableDic["ui_ok"].ToString() : LocalizationManager.Instance.GetValue("UNITY_CLIENT_TITLE", false, "Undefined"), LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR", false, "Undefined"), LocalizationManager.Instance.GetValue("UNITY_CLIENT_ERROR_NETWORK_UNKNOWN", false, "Undefined"));
            };

            // Post calls this after ResetRequest on every exit from its polling loop; here it only
            // logs.
            UnityAction postAfterMethod = () =>
            {
                Debug.Log("POST AFTER ");
            };

            // Runs as a coroutine on this MonoBehaviour, so it stops if the component's GameObject
            // is disabled or destroyed.
            StartCoroutine(this.Post(key, url, postParamsDic, postMethodDic, postAfterMethod));
        }

        /// <summary>
        /// Parses a form-encoded body by splitting on '&amp;' and then '='. For example,
        /// "a=1&amp;b=x%20y" gives {a:"1", b:"x y"}. Segments without '=' are skipped. Only the
        /// text up to a second '=' is kept, so "k=a=b" gives "a". Keys are not unescaped, and a
        /// repeated key makes Add throw.
        /// </summary>
        protected virtual Dictionary<string, string> GetWwwDic(WWW www)
        {
            // 通信返却データの取得
            var postResults = www.text.Split('&');

            Debug.Log("WWW noescape " + www.text);
            Debug.Log("WWW unescape " + Uri.UnescapeDataString(www.text));


            var dic = new Dictionary<string, string>();
            foreach (var param in postResults)
            {
                if (!param.Contains("="))
                    continue;

                var tempParam = param.Split('=');
                dic.Add(tempParam[0], Uri.UnescapeDataString(tempParam[1]));
            }

            return dic;
        }

        /// <summary>
        /// Returns false only when the unescaped body parses as a JSON object whose "code" prints
        /// as "503". For example, {"code":503,"message":"M"} returns false and sets error to the
        /// localized text for key M. A body that is not a JSON object, such as a form-encoded
        /// reply, returns true.
        /// </summary>
        private bool checkSession(WWW www, ref string error)
        {
            var resultJSON = Uri.UnescapeDataString(www.text);
            Debug.Log("check session " + resultJSON);

            var dic = Json.Deserialize(resultJSON) as IDictionary;
            if (dic == null)
            {
                Debug.Log("check session dic is null");
                return true;
            }
            if (dic.Contains("code"))
            {
                Debug.Log("check session code " + dic["code"].ToString());
                // Comparing as strings makes a numeric 503 and a string "503" match alike.
                if (dic["code"].ToString() == ((int)ErrorCode.LoginSession).ToString())
                {
                    Debug.Log("check session code error " + ErrorCode.LoginSession.ToString());
                    if (dic.Contains("message"))
                    {
                        error = LocalizationManager.Instance.GetValue(dic["message"].ToString(), false, "Undefined");
                        Debug.Log("check session"+error);
                    }

                    return false;
                }
            }

            return true;
        }

        protected bool isError(WWW www, ref string error)
        {
            if (www == null)
                return true;

            if (!string.IsNullOrEmpty(www.error))
                return true;

            if (www.text == null || www.text.Equals(string.Empty))
                return true;

            return !checkSession(www, ref error);
        }

        /// <summary>
        /// 送信処理
        /// </summary>
        /// <param name="key"></param>
        /// <param name="url"></param>
        /// <param name="postDic"></param>
        /// <param name="postMethodDic"></param>
        /// <param name="postAfterMethod"></param>
        /// <returns></returns>
        public IEnumerator Post(string key, string url, Dictionary<string, string> postDic, Dictionary<NetworkManager.Status, UnityAction<WWW>> postMethodDic, UnityAction postAfterMethod)
        {
            Debug.Log("POST " + key + " " + url);
            foreach (var d in postDic)
            {
                Debug.Log("param : key: " + d.Key + ", value : " + d.Value);
            }

            // The request is registered under key, and every later status check, data fetch and
            // ResetRequest in this method uses that same key.
            NetworkManager.RequestPostHttp(key, url, postDic, DeckEditManager.Instance.Params.TimeOutMax);

            yield return 0;

            GC.Collect();

            while (true)
            {
                // The loop polls once per frame while the status is Access. A status that is not
                // one of the three cases below still ends the loop, but then no callback runs.
                if (NetworkManager.CheckWwwAccessMode(key) != NetworkManager.Status.Access)
                {

                    // The status is queried again and also stored in Params.CommunicationStatus.
                    var status = DeckEditManager.Instance.Params.CommunicationStatus = NetworkManager.CheckWwwAccessMode(key);
                    switch (status)
                    {
                        case NetworkManager.Status.Finished:
                            WWW www = NetworkManager.GetWwwData(key);
                            Debug.Log("<color=lime>FINISHED SUCCESS</color>");
                            postMethodDic[NetworkManager.Status.Finished](www);
                            break;
                        case NetworkManager.Status.TimeOut:
                            Debug.Log("<color=lime>TimeOut</color>");
                            postMethodDic[NetworkManager.Status.TimeOut](null);
                            break;
                        case NetworkManager.Status.Error:
                            www = NetworkManager.GetWwwData(key);
                            Debug.Log("<color=lime>Error " + www.error + "</color>");
                            postMethodDic[NetworkManager.Status.Error](www);
                            break;
                    }
                    break;
                }

                yield return 0;
            }

            // The key is reset only after the callback has used the WWW fetched under it.
            NetworkManager.ResetRequest(key);
            postAfterMethod();
        }

        /// <summary>
        /// Loads an image from an asset bundle. A cache hit calls successAction at once with the
        /// stored texture, which is null while another load of the same url is still in Access
        /// state or after a Failure.
        /// </summary>
        public IEnumerator LoadImage(string url, UnityAction<Texture2D> successAction, UnityAction<Texture2D> failedAction)
        {
            var variableDic = DeckEditManager.Instance.Params.VariableDic;

            // 既読
            if (TextureDic.ContainsKey(url))
            {
                successAction(TextureDic[url].Texture);
                yield break;
            }

            // The placeholder entry goes in before the request starts, so a second call for the
            // same url takes the cache branch instead of requesting again.
            TextureDic.Add(url, new TextureContainer(TextureContainer.Status.Access, null));

            Texture2D tex = null;

            string pathUrl = AssetBundleManager.GetUrlByFilename(AssetBundleManager.GetFilenameByUrl("img/" + url));
            AssetBundleManager.Request(pathUrl, 300, string.Empty);

            // Waits frame by frame for the first status change; the loop below re-checks every 0.1
            // seconds if the status is still Access.
            while (AssetBundleManager.GetStatus(pathUrl) == AssetBundleManager.Status.Access)
            {
                yield return null;
            }

            WaitForSeconds waitForSecondsTemp = new WaitForSeconds(0.1f);

            while (true)
            {
                var statusTemp = AssetBundleManager.GetStatus(pathUrl);
                switch (statusTemp)
                {
                    case Jalvabex.AssetBundles.AssetBundleManager.Status.Finished:
                        AssetBundle ab = AssetBundleManager.GetAssetBundle(pathUrl);
                        // A null bundle leaves a Failure entry in the cache, so later calls for
                        // this url hit the cache and get a null texture.
                        if (ab == null)
                        {
                            Debug.LogWarning("AssetBundle is null. key : " + pathUrl);
                            TextureDic[url] = new TextureContainer(TextureContainer.Status.Failure, null);
                        }
                        else
                        {
                            tex = ab.LoadMainAsset<Texture2D>();
                            TextureDic[url] = new TextureContainer(TextureContainer.Status.Success, tex);
                        }

                        // The bundle is released after the main asset has been loaded from it, on
                        // both Finished paths.
                        AssetBundleManager.Release(pathUrl);
                        break;
                    case AssetBundleManager.Status.Error:
                    case AssetBundleManager.Status.NoAccess:
                    case AssetBundleManager.Status.TimeOut:
                        Debug.LogError("Error Load Image " + statusTemp + " url: "+pathUrl);
                        // Removing the entry, instead of marking it Failure, lets a later call for
                        // this url request the bundle again.
                        TextureDic.Remove(url);
                        AssetBundleManager.Release(pathUrl);

                        if (failedAction != null)
                            failedAction(tex);
                        break;
                    case AssetBundleManager.Status.Access:
                        yield return waitForSecondsTemp;
                        continue;
                }

                break;
            }

            // tex is the texture loaded in the Finished branch, or null when none was loaded.
            if (successAction != null)
                successAction(tex);
        }
    }
}
