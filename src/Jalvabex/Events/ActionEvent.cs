/*
 * Public handlers that turn a JSON parameter string, or a direct argument, into calls on
 * Controller, NetworkManager, DNSound and dialogs. The JSON handlers deserialize with MiniJSON and
 * return with a warning when the text does not yield an object. They act only on keys whose values
 * have the expected type and log a warning when a scene, URL or path is missing. LoadURL combines
 * mode, method and is_secure to choose how the address is built and whether parameters travel in
 * the query or separately. The remaining handlers mostly pass their argument straight through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using JALVABEX.App;
using Scaleform.SFCamera;

namespace JALVABEX.Events
{
    public class ActionEvent : MonoBehaviour
    {
        /// <summary>
        /// シーンロード.
        /// </summary>
        /// <param name="paramString">Parameter.</param>
	    public void LoadScene(string paramString)
        {
            // Expects an object such as {"scene":"Name","params":"..."}; anything that does not
            // deserialize to an object stops here with a warning.
            IDictionary param = Json.Deserialize(paramString) as IDictionary;
            if (param == null)
            {
                Debug.LogWarning("JSONデータ形式が不正です.");
                return;
            }

            Dictionary<string, object> data = new Dictionary<string, object>();
            if (param.Contains("params") && param["params"] is string)
            {
                // The params string is forwarded unparsed under the "json" key; without it, the
                // scene still loads with an empty data dictionary.
                data.Add("json", (string)param["params"]);
            }
            else
            {
                Debug.LogWarning("パラーメターは指定されていません.");
            }

            if (param.Contains("fade") && param["fade"] is bool)
            {
            }

            if (param.Contains("scene") && param["scene"] is string)
            {
                Controller.LoadScene((string)param["scene"], data, true, false);
            }
            else
            {
                Debug.LogWarning("シーン名を指定してください.");
            }
        }
        /// <summary>
        /// URLのロードを行う
        /// </summary>
        /// <param name="paramString"></param>
        public void LoadURL(string paramString)
        {
            IDictionary param = Json.Deserialize(paramString) as IDictionary;
            if (param == null)
            {
                Debug.LogWarning("JSONデータ形式が不正です.");
                return;
            }

            // Defaults are mode "link", method "get" and is_secure false. Each is replaced only
            // when its key has the expected type, so a numeric "is_secure" keeps false.
            string url = string.Empty;
            string mode = "link";
            string method = "get";
            Dictionary<string, string> data = new Dictionary<string, string>();

            if (param.Contains("mode") && param["mode"] is string)
            {
                mode = (string)param["mode"];
            }

            if (param.Contains("method") && param["method"] is string)
            {
              method = (string)param["method"];
            }
            
            bool is_secure = false;
            if (param.Contains("is_secure") && param["is_secure"] is bool)
            {
                is_secure = (bool)param["is_secure"];
            }

            if (param.Contains("params") && param["params"] is string)
            {
                // Splits a query string such as "a=1&b=x%20y" into a=1 and b="x y". Pieces without
                // exactly one '=', such as "flag" or "a=b=c", are skipped, and a repeated key
                // keeps its first value.
                string[] dataParams = ((string)param["params"]).Split('&');
                if ((dataParams != null) && (dataParams.Length > 0))
                {
                    foreach (string jsonData in dataParams)
                    {
                        string[] temp = jsonData.Split('=');
                        if ((temp == null) || (temp.Length != 2))
                        {
                            continue;
                        }

                        string key = Uri.UnescapeDataString(temp[0]);
                        if (data.ContainsKey(key))
                        {
                            continue;
                        }

                        data.Add(key, Uri.UnescapeDataString(temp[1]));
                    }
                }
            }
            

            if (param.Contains("url") && param["url"] is string)
            {
                url = (string)param["url"];

                // Method is matched case-insensitively, so "GET" counts as get, while mode must
                // match exactly.
                if (method.ToLower() == "get")
                {
                    if (mode == "link")
                    {
                        // The link mode resolves the path through GetContentUrl, then GetUri
                        // builds the address with the parsed parameters as its query, honouring
                        // is_secure.
                        url = JALVABEX.Core.NetworkManager.GetUri(JALVABEX.Core.NetworkManager.GetContentUrl(url), data, is_secure);
                    }
                    else if (mode == "relative")
                    {
                        // The relative mode passes the URL to GetUri as given and always passes
                        // false for the secure flag on this branch.
                        url = JALVABEX.Core.NetworkManager.GetUri(url, data, false);
                    }
                    else
                    {
                        if (data == null)
                        {
                            data = new Dictionary<string, string>();
                        }
                        
                        // Any other mode treats url as a full address and appends the session id
                        // and viewer id, unless the caller already supplied those keys.
                        if (!data.ContainsKey("PHPSESSID"))
                        {
                            data.Add("PHPSESSID", JALVABEX.Core.NetworkManager.SessionID);
                        }
                        
                        if (!data.ContainsKey("opensocial_viewer_id"))
                        {
                            data.Add("opensocial_viewer_id", JALVABEX.Core.NetworkManager.UserID);
                        }
                        
                        url = JALVABEX.Core.NetworkManager.AddParam(url, data);
                    }
                    
                    // On GET, everything is carried in the URL, so no separate data goes to
                    // LoadUrl.
                    Controller.LoadUrl(url, null, true);
                }
                else
                {
                    // For other methods the URL is built without the parsed parameters, and here
                    // the relative mode does pass is_secure.
                    if (mode == "link")
                    {
                        url = JALVABEX.Core.NetworkManager.GetUri(JALVABEX.Core.NetworkManager.GetContentUrl(url), null, is_secure);
                    }
                    else if (mode == "relative")
                    {
                        url = JALVABEX.Core.NetworkManager.GetUri(url, null, is_secure);
                    }
                    else
                    {
                        // The session id and viewer id go into the query, while the parsed
                        // parameters travel separately.
                        Dictionary<string, string> param_header = new Dictionary<string, string>()
                        {
                            {"PHPSESSID", JALVABEX.Core.NetworkManager.SessionID},
                            {"opensocial_viewer_id", JALVABEX.Core.NetworkManager.UserID}

                        };
                        url = JALVABEX.Core.NetworkManager.AddParam(url, param_header);
                    }

                    // The parsed parameters are handed to LoadUrl alongside the URL rather than
                    // inside it.
                    Controller.LoadUrl(url, data, true);
                }
            }
            else
            {
                Debug.LogWarning("URLを指定してください.");
            }
        }

	    /// <summary>
	    /// Loads the SWF.
	    /// </summary>
	    /// <param name="paramString">Parameter string.</param>
	    public void LoadSWF(string paramString)
	    {
	        // Same JSON contract as LoadScene, with "path" naming the SWF. Missing params leave an
	        // empty string rather than stopping the load.
	        IDictionary param = Json.Deserialize(paramString) as IDictionary;
	        if (param == null)
	        {
	            Debug.LogWarning("JSONデータ形式が不正です.");
	            return;
	        }
	
	        string swfParam = string.Empty;
	        if (param.Contains("params") && param["params"] is string)
	        {
	            swfParam = (string)param["params"];
	        }
	        else
	        {
	            Debug.LogWarning("パラーメターは指定されていません.");
	        }
	
	        if (param.Contains("path") && param["path"] is string)
	        {
	            // The SWF loads over an opaque black background with RenderTime.LATE; the
	            // remaining arguments are fixed.
	            Controller.LoadSwf((string)param["path"], new Color32(0, 0, 0, 255), swfParam, RenderTime.LATE, false, null, true);
	        }
	        else
	        {
	            Debug.LogWarning("パスを指定してください.");
	        }
	    }

	    /// <summary>
	    /// Spreads the content area.
	    /// </summary>
	    /// <param name="animation">If set to <c>true</c> animation.</param>
	    public void SpreadContentArea(bool animation)
	    {
	        Controller.SpreadContentArea(animation);
	    }

	    /// <summary>
	    /// Unspreads the content area.
	    /// </summary>
	    /// <param name="animation">If set to <c>true</c> animation.</param>
	    public void UnspreadContentArea(bool animation)
	    {
	        Controller.UnspreadContentArea(animation);
	    }

	    /// <summary>
	    /// Shows the dialog.
	    /// </summary>
	    /// <param name="dialog">Dialog.</param>
	    public void ShowDialog(Dialog dialog)
	    {
			// An inactive dialog object is activated first, and CancelMode is reset to Hide on
			// every show, replacing whatever mode it had.
			if(!dialog.gameObject.activeInHierarchy){
				dialog.gameObject.SetActive(true);
			}
			dialog.CancelMode = Dialog.CancelModeType.Hide;
	        dialog.Show ();
	    }

	    /// <summary>
	    /// Cancels the dialog.
	    /// </summary>
	    /// <param name="dialog">Dialog.</param>
	    public void CancelDialog(Dialog dialog)
	    {
	        dialog.Cancel();
	    }

	    
	    /// <summary>
	    /// Plaies the S.
	    /// </summary>
	    /// <param name="file">File.</param>
	    public void PlaySE(string file)
	    {

			if(!string.IsNullOrEmpty(file))
            {
                // A returned handle of 0 is logged as a failure. This call differs from PlayMusic
                // only in its final flag.
                int soundHandle = DNSound.PlayWithName(file, -1, 100, false, true);
                Debug.Log("Play SE :" + (soundHandle == 0 ? "失敗" : soundHandle.ToString()));
            }
	        else
	        {
	            Debug.LogWarning("ファイルが指定されていません.");
	        }
	    }

	    /// <summary>
	    /// Plaies the music.
	    /// </summary>
	    /// <param name="file">File.</param>
	    public void PlayMusic(string file)
	    {
			if(!string.IsNullOrEmpty(file))
            {
                // Same call as PlaySE, except that the final flag is false.
                int soundHandle = DNSound.PlayWithName(file, -1, 100, false, false);
                Debug.Log("Play Music :" + (soundHandle == 0 ? "失敗" : soundHandle.ToString()));
	        }
	        else
	        {
	            Debug.LogWarning("ファイルが指定されていません.");
	        }
	    }
        /// <summary>
        /// Stops the SE.
        /// </summary>
        /// <param name="file">File.</param>
        public void StopSE(string file)
        {
            // StopSE and StopMusic make the same call, stopping by label name.
            DNSound.StopLabelWithName(file, -1);
        }
        /// <summary>
        /// Stops the music.
        /// </summary>
        /// <param name="file">File.</param>
        public void StopMusic(string file)
        {
            DNSound.StopLabelWithName(file, -1);
        }
        
        /// <summary>
        /// Uses the custom scheme.
        /// </summary>
        /// <param name="customScheme">Custom scheme.</param>
        public void UseCustomScheme(string customScheme)
        {
            if (!string.IsNullOrEmpty(customScheme))
            {
                // The raw scheme string is parsed by CustomScheme.CreateCustomScheme and
                // dispatched through CustomSchemeEventHandler; empty input only logs an error.
                CustomSchemeEventHandler.Invoke(CustomScheme.CreateCustomScheme(customScheme));
            }
            else
            {
                Debug.LogError("スキームを指定してください.");
            }
        }
        
        /// <summary> ログアウトの実施 </summary>
        public void LogOut()
        {
            // Logout happens only in debug builds; in release builds this does nothing.
            if (UnityEngine.Debug.isDebugBuild)
            {
                Controller.LogOut();
            }
        }

        /// <summary>
        /// キャッシュをクリア
        /// </summary>
        public void ClearCache()
        {
            Controller.ClearCache();
        }

        public void AppUpdate()
        {

        }

        public void ShowStore()
        {
            JALVABEX.Core.SystemData.ShowStore();
        }

        /// <summary> 外部ブラウザで指定のURLを開く </summary>
        ///<param name="url">URL</param>
        public void OpenExternalUrl(string url)
        {
            // The URL is handed to the operating system unchanged, without the session parameters
            // that LoadURL adds.
            Application.OpenURL(url);
        }

        /// <summary> GameObjectを設定する </summary>
        /// <param name="gameObject">ゲームオブジェクト</param>
        public void UnsetGameObject(GameObject gameObject)
        {
            // Deactivates the given object without destroying it, so it can be activated again
            // later.
            gameObject.SetActive(false);
        }
    }
}
