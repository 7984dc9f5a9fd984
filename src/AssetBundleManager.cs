using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Asset bundle manager.
/// </summary>
public static class AssetBundleManager
{
    /// <summary>
    /// AssetBundleの参照情報のリスト
    /// </summary>
    static List<string> assetsDirList = new List<string>()
    {
        "/img/", "/swf/", "/sound/"
    };

    /// <summary>
    /// Card image size suffixes that GetFilenameByPath rewrites before naming a bundle: "_ll" maps
    /// to "_l", and both "_ms" and "_s" map to "_m".
    /// </summary>
    static Dictionary<string, string> imgCardSizeConvertList = new Dictionary<string, string>()
    {
        { "ll", "l" },
        { "ms", "m" },
        { "s", "m" }
    };

    static public string Platform
    {
        get { return platform; }
    }

    /// <summary>
    /// Must stay declared above baseUrl, because static field initializers run in textual order.
    /// Here baseUrl's initializer reads "android". If it were placed after baseUrl, platform would
    /// still be null there and the url would contain "app_assets/_u/".
    /// </summary>
    static string platform = "android";

    static public string BaseUrl
    {
        get { return baseUrl; }
        set { baseUrl = value; }
    }

    /// <summary>
    /// Default root that card image urls are built on; the BaseUrl setter can replace it at run
    /// time.
    /// </summary>
    static string baseUrl = NetworkManager.GetBaseServer(false) + "app_assets/" + platform + "_u/";

    /// <summary>
    /// Download state per file name. CheckWwwAccessMode moves an entry from Access to Finished,
    /// Error or TimeOut. Request refuses to restart a file in Error or TimeOut until the entry is
    /// removed.
    /// </summary>
    static Dictionary<string, AssetBundleConst.Status> accessModes = new Dictionary<string, AssetBundleConst.Status>();

    /// <summary>
    /// WWWの参照情報のリスト.
    /// </summary>
    static Dictionary<string, WWW> wwwObjects = new Dictionary<string, WWW>();

    /// <summary>
    /// バージョン情報のリスト
    /// </summary>
    static Dictionary<string, List<string>> assetBundleVersionList = new Dictionary<string, List<string>>();
    /// <summary>
    /// Exposes the live table, not a copy, so changes through it affect what GetVersion and Request
    /// see.
    /// </summary>
    static public Dictionary<string, List<string>> AssetBundleVersionList
    {
        get { return assetBundleVersionList; }
    }

    /// <summary>
    /// Set once SetAssetBundleVersionList(IList) has run, even when it was given a null list.
    /// </summary>
    static bool isAssetBundleVersionList = false;
    static public bool IsAssetBundleVersionList
    {
        get { return isAssetBundleVersionList; }
    }


    /// <summary>
    /// AssetBundleの参照情報
    /// </summary>
    private class AssetBundleRef
    {
        /// <summary>
        /// mode is the key this record is stored under in dictAssetBundleRefs; several records can
        /// share one url and so one fileName.
        /// </summary>
        public string mode;
        public string url;
        public int version;
        public int timeOut;
        public string crc;
        public string fileName;

        /// <summary>
        /// Filled by GetAssetBundle, or by a Request that finds the file already Finished;
        /// ResetRequest and ResetAllRequest unload it.
        /// </summary>
        public AssetBundle assetBundle;
        /// <summary>
        /// Records start in Access. Once the status is anything else, CheckWwwAccessMode returns it
        /// without looking at the download.
        /// </summary>
        public AssetBundleConst.Status status = AssetBundleConst.Status.Access;
        public AssetBundleRef(string strModeIn, string strUrlIn, int intVersionIn, int intTimeOutIn, string strCrcIn)
        {
            mode = strModeIn;
            url = strUrlIn;
            version = intVersionIn;
            timeOut = intTimeOutIn;
            crc = strCrcIn;
            // fileName is the key into wwwObjects and the other per-file tables, so urls ending in
            // the same file name share state even if the rest of the url differs.
            fileName = Path.GetFileName(url);
        }
    };

    /// <summary>
    /// Keyed by mode; a mode appears only after Request registers it, and most lookups below log a
    /// warning or return a default when it is missing.
    /// </summary>
    static Dictionary<string, AssetBundleRef> dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
    /// <summary>
    /// Time.realtimeSinceStartup when the download started; CheckWwwAccessMode measures the timeout
    /// from this value.
    /// </summary>
    static Dictionary<string, float> connectTimes = new Dictionary<string, float>();
    /// <summary>
    /// Updated to the current time whenever the polled progress percentage changes.
    /// </summary>
    static Dictionary<string, float> lastConnectTimes = new Dictionary<string, float>();
    /// <summary>
    /// Last progress percentage seen by CheckWwwAccessMode, from 0 to 100.
    /// </summary>
    static Dictionary<string, int> lastProgresses = new Dictionary<string, int>();
    /// <summary>
    /// Timeout in seconds per file name; GetTimeOut falls back to 60 when no entry exists.
    /// </summary>
    static Dictionary<string, int> customTimeOuts = new Dictionary<string, int>();


    /// <summary>
    /// AssetBundleの参照情報のリスト取得
    /// </summary>
    static public List<string> GetAbRefList()
    {
        // One diagnostic line per registered mode, made of the file name and the status, e.g.
        // "x.unity3d status:Finished".
        List<string> ret = new List<string>();

        if (dictAssetBundleRefs.Count == 0)
        {
            return ret;
        }

        foreach (KeyValuePair<string, AssetBundleRef> it in dictAssetBundleRefs)
        {
            string strWrite = it.Value.fileName + " status:" + it.Value.status.ToString();
            ret.Add(strWrite);
        }

        return ret;
    }


    /// <summary>
    /// Wwwの参照情報リスト数を取得
    /// </summary>
    static public int GetWwwObjectNum()
    {
        return wwwObjects.Count;
    }


    /// <summary>
    /// AssetBundleの参照情報リスト数を取得
    /// </summary>
    static public int GetDictAssetBundleRefNum()
    {
        return dictAssetBundleRefs.Count;
    }


    /// <summary>
    /// AssetBundleをリクエストをオブジェクト名指定で行う
    /// </summary>
    static public IEnumerator Request(string mode, string url, int timeOut = 300, int version = 0, string crc = "")
    {
        // check mode
        if (mode != Path.GetFileName(mode))
        {
            // mode is used as a key that other methods derive from a url with Path.GetFileName, so
            // a mode containing a separator could never be found again.
            DebugEx.LogError("ABM: Invalide character in mode. Cannot use any directory separator characters. mode:" + mode);
            yield break;
        }

        // check url
        if (String.IsNullOrEmpty(url))
        {
            DebugEx.LogError("ABM: Invalid url. url:" + url);
            yield break;
        }

        // fileName keys the shared download state, while the version list is looked up by the name
        // without its extension.
        string fileName = Path.GetFileName(url);
        // A caller-supplied version wins; otherwise the list's first entry is parsed. The CRC
        // comes from the second entry only when the caller passed none. For a list entry ["12",
        // "1f"] and version 0, ver becomes 12 and strCrc "1f".
        List<string> info = GetAssetBundleInfo(url);
        int ver = version;
        string strCrc = crc;
        if (info != null && info.Count > 0)
        {
            ver = (version == 0) ? int.Parse(info[0]) : version;
            if (strCrc == string.Empty && info.Count >= 2)
            {
                strCrc = info[1];
            }
        }

        // check version
        if (ver == 0)
        {
            // A version of 0 means neither the caller nor the list supplied one. The file is
            // marked Error, so later Requests for it are refused until it is reset.
            DebugEx.LogError("ABM: Invalid version. LoadFromCacheOrDownload url:" + url + ", ver:" + ver + ", crc:" + strCrc);
            accessModes[fileName] = AssetBundleConst.Status.Error;
            yield break;
        }

        DebugEx.Log("ABM: Request mode:" + mode + " url:" + url + ", ver:" + ver + ", crc:" + strCrc);

        // Any entry other than NoAccess means this file was requested before, possibly under
        // another mode.
        if (accessModes.ContainsKey(fileName) && accessModes[fileName] != AssetBundleConst.Status.NoAccess)
        {
            if (accessModes[fileName] == AssetBundleConst.Status.Finished)
            {
                if (!dictAssetBundleRefs.ContainsKey(mode))
                {
                    dictAssetBundleRefs.Add(mode, new AssetBundleRef(mode, url, ver, timeOut, strCrc));
                }
                // The file is already downloaded, so this mode is attached to the existing WWW and
                // no new download starts.
                dictAssetBundleRefs[mode].assetBundle = wwwObjects[fileName].assetBundle.mainAsset as AssetBundle;
                dictAssetBundleRefs[mode].status = AssetBundleConst.Status.Finished;
                DebugEx.Log("ABM: new AssetBundleRef. " + mode + ", " + url + ", " + ver + ", " + timeOut + ", " + strCrc + " status:" + dictAssetBundleRefs[mode].status.ToString());
                yield break;
            }
            else if (accessModes[fileName] == AssetBundleConst.Status.Access)
            {
                if (!dictAssetBundleRefs.ContainsKey(mode))
                {
                    dictAssetBundleRefs.Add(mode, new AssetBundleRef(mode, url, ver, timeOut, strCrc));
                    // The timeout is applied only for a new mode; an existing mode keeps its
                    // timeout.
                    SetTimeOut(mode, timeOut);
                }
                DebugEx.Log("ABM: new AssetBundleRef. " + mode + ", " + url + ", " + ver + ", " + timeOut + ", " + strCrc + " status:" + dictAssetBundleRefs[mode].status.ToString());
                // Another mode already owns a live download of this file, so this mode only shares
                // it. Otherwise control falls through and starts one.
                if (wwwObjects.ContainsKey(fileName) && wwwObjects[fileName] != null) yield break;
            }
            else
            {
                // Error, TimeOut or any other status: the file's state must be reset before this
                // file can be fetched again.
                DebugEx.LogWarning("ABM: Failed to download asset bundle. url:" + url + ", ver:" + ver + ", crc:" + strCrc);
                yield break;
            }
        }
        else
        {
            // Marked Access before the first yield, so a second Request for the same file arriving
            // while this one waits is routed into the Access branch above.
            accessModes[fileName] = AssetBundleConst.Status.Access;
            dictAssetBundleRefs.Add(mode, new AssetBundleRef(mode, url, ver, timeOut, strCrc));
        }

        // The coroutine yields one frame at a time until Caching.ready becomes true.
        while (!Caching.ready)
        {
            yield return null;
        }

        // Checked again after the wait, because another Request for the same file may have started
        // the download meanwhile.
        if (wwwObjects.ContainsKey(fileName) && wwwObjects[fileName] != null) yield break;

        wwwObjects[fileName] = null;
        if (!String.IsNullOrEmpty(strCrc) && strCrc != "false")
        {
            // The CRC is a hexadecimal string, e.g. "1f" parses to 31. An empty value or the text
            // "false" uses the overload without a CRC.
            uint crcUint = Convert.ToUInt32(strCrc, 16);
            wwwObjects[fileName] = WWW.LoadFromCacheOrDownload(url, ver, crcUint);
        }
        else
        {
            wwwObjects[fileName] = WWW.LoadFromCacheOrDownload(url, ver);
        }

        // Both timers and the progress start fresh here; SetTimeOut then stores the caller's
        // timeout for the file.
        connectTimes[fileName] = Time.realtimeSinceStartup;
        lastConnectTimes[fileName] = Time.realtimeSinceStartup;
        lastProgresses[fileName] = 0;
        SetTimeOut(mode, timeOut);

        DebugEx.Log("ABM: new AssetBundleRef. " + mode + ", " + url + ", " + ver + ", " + timeOut + ", " + strCrc);
    }


    // 共通で使う
    static public IEnumerator Request(string url, int timeOut = 300, int version = 0, string crc = "")
    {
        // The mode is the url's file name, so this shares state with any other Request for that
        // file name. The inner coroutine is driven step by step, yielding one frame per inner
        // step.
        string mode = Path.GetFileName(url);
        IEnumerator request = Request(mode, url, timeOut, version, crc);

        while (request.MoveNext())
        {
            yield return null;
        }

    }


    /// <summary>
    /// 現在の接続状況のモードを返す.
    /// </summary>
    static public AssetBundleConst.Status CheckWwwAccessMode(string url)
    {
        // Accepts a url or a mode, since both reduce to the same file name.
        string mode = Path.GetFileName(url);
        if (!dictAssetBundleRefs.ContainsKey(mode))
        {
            DebugEx.LogWarning("ABM: no dictAssetBundleRefs found. mode:" + mode);
            return AssetBundleConst.Status.NoAccess;
        }

        // A record status other than Access wins, e.g. Finished set by GetAssetBundle, so such
        // modes are not polled again.
        if (dictAssetBundleRefs[mode].status != AssetBundleConst.Status.Access)
        {
            DebugEx.Log("ABM: CheckWwwAccessMode dictAssetBundleRefs[" + mode + "] " + dictAssetBundleRefs[mode].status.ToString());
            return dictAssetBundleRefs[mode].status;
        }

        string fileName = dictAssetBundleRefs[mode].fileName;

        if (!accessModes.ContainsKey(fileName))
        {
            accessModes[fileName] = AssetBundleConst.Status.NoAccess;
        }
        else
        {
            // A completed download becomes Finished when WWW reports no error and Error otherwise.
            // This transition happens only while the file is in Access and its WWW is not null.
            if (wwwObjects.ContainsKey(fileName) && wwwObjects[fileName] != null && wwwObjects[fileName].isDone == true && accessModes[fileName] == AssetBundleConst.Status.Access)
            {
                if (wwwObjects[fileName].error == null)
                {
                    accessModes[fileName] = AssetBundleConst.Status.Finished;
                }
                else
                {
                    accessModes[fileName] = AssetBundleConst.Status.Error;
                }
            }
            else if (wwwObjects.ContainsKey(fileName) && wwwObjects[fileName] != null && wwwObjects[fileName].isDone == false && accessModes[fileName] == AssetBundleConst.Status.Access)
            {
                // Progress changes refresh lastConnectTimes, but the timeout below counts from
                // connectTimes, the download start. A download started at 10.0 with a 300 second
                // timeout becomes TimeOut once the real time passes 310.0, however it progresses.
                if (lastProgresses.ContainsKey(fileName) && lastProgresses[fileName] != GetProgress(mode))
                {
                    lastConnectTimes[fileName] = Time.realtimeSinceStartup;
                }
                lastProgresses[fileName] = GetProgress(mode);

                // Restores a start time when the entry is missing, so the timeout has a base to
                // count from.
                if (!connectTimes.ContainsKey(fileName))
                {
                    connectTimes[fileName] = Time.realtimeSinceStartup;
                }

                if (connectTimes[fileName] + GetTimeOut(mode) < Time.realtimeSinceStartup)
                {
                    accessModes[fileName] = AssetBundleConst.Status.TimeOut;
                }
            }
        }

        if (accessModes[fileName] != AssetBundleConst.Status.Access)
        {
            string str = "ABM: CheckWwwAccessMode " + mode + " " + accessModes[fileName].ToString();
            if (accessModes[fileName] == AssetBundleConst.Status.Error)
            {
                str += " Error " + wwwObjects[fileName].error;
            }
            DebugEx.Log(str);
        }

        return accessModes[fileName];
    }


    /// <summary>
    /// 準備が終了したかどうか
    /// </summary>
    static public bool IsWwwFinished(string url)
    {
        string mode = Path.GetFileName(url);
        // Polls first, so the status read below reflects the download's current state.
        CheckWwwAccessMode(mode);

        if (!dictAssetBundleRefs.ContainsKey(mode))
        {
            return false;
        }

        string fileName = dictAssetBundleRefs[mode].fileName;
        if (accessModes[fileName] == AssetBundleConst.Status.Finished)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// WWW取得
    /// </summary>
    static public WWW GetWwwData(string url)
    {
        string mode = Path.GetFileName(url);
        // The mode must be registered; the dictionary indexer throws KeyNotFoundException
        // otherwise.
        string fileName = dictAssetBundleRefs[mode].fileName;

        return (wwwObjects.ContainsKey(fileName)) ? wwwObjects[fileName] : null;
    }


    /// <summary>
    /// AssetBundleオブジェクト取得
    /// WWWオブジェクトを返してしまった場合、
    /// WWWオブジェクトが規制されるため
    /// もし返すとしたら疎通の成功失敗情報を返す事
    /// </summary>
    static public AssetBundle GetAssetBundle(string url)
    {
        string mode = Path.GetFileName(url);
        if (dictAssetBundleRefs == null || !dictAssetBundleRefs.ContainsKey(mode))
        {
            DebugEx.LogWarning("ABM: failed to get AssetBundle. dictAssetBundleRefs is null. " + mode);
            return null;
        }
        if (dictAssetBundleRefs[mode].assetBundle != null)
        {
            DebugEx.Log("ABM: dictAssetBundleRefs[" + mode + "] exists.");
            return dictAssetBundleRefs[mode].assetBundle;
        }

        string fileName = dictAssetBundleRefs[mode].fileName;
        // Reads the bundle from the shared download; a null result is still stored on the records
        // below.
        AssetBundle ret = (wwwObjects.ContainsKey(fileName)) ? wwwObjects[fileName].assetBundle : null;
        if (ret == null)
        {
            DebugEx.LogWarning("ABM: wwwObjects [" + fileName + "].assetBundle is null.");
        }
        // Every mode sharing this file name receives the same bundle and is marked Finished, so
        // later calls for any of them return it directly.
        foreach (KeyValuePair<string, AssetBundleRef> it in dictAssetBundleRefs)
        {
            if (it.Value.fileName == fileName)
            {
                DebugEx.Log("ABM: Set AssetBundle to dictAssetBundleRefs[" + it.Key + "] " + it.Value.fileName);
                dictAssetBundleRefs[it.Key].assetBundle = ret;
                dictAssetBundleRefs[it.Key].status = AssetBundleConst.Status.Finished;
            }
        }

        return ret;
    }


    /// <summary>
    /// リクエストをリセット。
    /// </summary>
    static public void ResetRequest(string url)
    {
        string mode = Path.GetFileName(url);
        string fileName = string.Empty;
        if (dictAssetBundleRefs.ContainsKey(mode))
        {
            fileName = dictAssetBundleRefs[mode].fileName;

            // 同一のファイルを使用するmodeがない場合
            bool isSameUrl = false;
            // The file's download and bundle are released only when no other mode still refers to
            // the same file name; otherwise only this mode's record is dropped.
            foreach (KeyValuePair<string, AssetBundleRef> it in dictAssetBundleRefs)
            {
                if (it.Value.mode != mode && it.Value.fileName == fileName)
                {
                    isSameUrl = true;
                    break;
                }
            }
            
            if (!isSameUrl)
            {
                if (wwwObjects.ContainsKey(fileName))
                {
                    wwwObjects[fileName].Dispose();
                }
                wwwObjects.Remove(fileName);
                accessModes.Remove(fileName);
                connectTimes.Remove(fileName);
                lastConnectTimes.Remove(fileName);
                lastProgresses.Remove(fileName);
                customTimeOuts.Remove(fileName);

                if (dictAssetBundleRefs[mode].assetBundle != null)
                {
                    // Unload(false) frees the bundle while keeping objects already loaded from it.
                    dictAssetBundleRefs[mode].assetBundle.Unload(false);
                }
            }

            dictAssetBundleRefs.Remove(mode);
        }

        DebugEx.Log("ABM: AssetBundle.ResetRequest. " + mode + " " + fileName);
    }


    /// <summary>
    /// リクエストをリセット。
    /// 全てのバンドルの取得情報が消えるため、
    /// 二重で取得できるようになります。
    /// </summary>
    static public void ResetAllRequest()
    {
        // Unloads every stored bundle, disposes every WWW, then clears all tables, so any file can
        // be requested again as if it were new.
        foreach (AssetBundleRef abRef in dictAssetBundleRefs.Values)
        {
            if (abRef.assetBundle != null)
            {
                abRef.assetBundle.Unload(false);
            }
        }
        foreach (WWW www in wwwObjects.Values)
        {
            www.Dispose();
        }
        wwwObjects.Clear();
        accessModes.Clear();
        connectTimes.Clear();
        lastConnectTimes.Clear();
        lastProgresses.Clear();
        customTimeOuts.Clear();
        dictAssetBundleRefs.Clear();
    }


    static public void SetTimeOut(string url, int timeOut)
    {
        string mode = Path.GetFileName(url);

        if (!dictAssetBundleRefs.ContainsKey(mode))
        {
            DebugEx.LogWarning("ABM: Failed to set time out. mode:" + mode);
            return;
        }

        // Stored per file name, so a SetTimeOut through any mode sharing the file changes the
        // timeout for all of them.
        string fileName = dictAssetBundleRefs[mode].fileName;
        customTimeOuts[fileName] = timeOut;
        dictAssetBundleRefs[mode].timeOut = timeOut;
    }


    static public int GetTimeOut(string url)
    {
        string mode = Path.GetFileName(url);

        if (!dictAssetBundleRefs.ContainsKey(mode))
        {
            DebugEx.LogWarning("ABM: Failed to get time out. mode:" + mode);
            // The fallback is 60 seconds, unlike Request's default of 300.
            return 60;
        }

        string fileName = dictAssetBundleRefs[mode].fileName;
        int ret;
        if (!customTimeOuts.TryGetValue(fileName, out ret))
            ret = 60;
        return ret;
    }


    /// <summary>
    /// キャッシュを削除
    /// </summary>
    static public IEnumerator DeleteCache(string url, int version = 0)
    {
        DebugEx.Log("ABM: DeleteCache start");

        while (!Caching.ready)
            yield return null;

        DebugEx.Log("ABM: Caching.ready");
        // A version of 0 takes the version from the version list; GetVersion returns 0 when the
        // name is absent.
        int ver = (version == 0) ? GetVersion(url) : version;
        // Loads with a CRC of 1, which the log line below describes as a wrong CRC used to delete
        // the cache. The WWW is disposed when the using block ends.
        using (WWW www = WWW.LoadFromCacheOrDownload(url, ver, 1))
        {
            yield return www;
            DebugEx.Log("ABM: Delete cache using WWW.LoadFromCacheOrDownload with wrong crc. URL:" + url);
        }
    }


    /// <summary>
    /// 全てのキャッシュを削除
    /// </summary>
    static public void DeleteAllCache()
    {
        DebugEx.Log("ABM: Delete all cache.");
        // Clears Unity's whole cache, not just entries this class requested.
        Caching.CleanCache();
    }


    /// <summary>
    /// ダウンロードの進捗(%)を取得
    /// </summary>
    static public int GetProgress(string url)
    {
        string mode = Path.GetFileName(url);
        if (!dictAssetBundleRefs.ContainsKey(mode))
        {
            DebugEx.LogWarning("ABM: Failed to get progress.");
            return -1;
        }
        string fileName = dictAssetBundleRefs[mode].fileName;

        if (wwwObjects.ContainsKey(fileName))
        {
            // Progress runs from 0.0 to 1.0 and is scaled and truncated, e.g. 0.456 gives 45. -1
            // means the mode or its download is unknown.
            return (int)(wwwObjects[fileName].progress * 100.0f);
        }
        return -1;
    }


    /// <summary>
    /// アセットバンドルかどうかの判定。
    /// 他の箇所での判定をここへまとめる。
    /// </summary>
    static public bool IsAssetBundle(string path)
    {
        string fileName = Path.GetFileNameWithoutExtension(path);
        string url = fileName.IndexOf("@") == -1 ? GetFilenameByPath(path) : path;
        // Counts as a bundle only when the version list holds a version above 0.
        return GetVersion(url) > 0;
    }


    /// <summary>
    /// バージョン取得
    /// </summary>
    static int GetVersion(string url)
    {
        string fileName = Path.GetFileNameWithoutExtension(url);
        if (!assetBundleVersionList.ContainsKey(fileName))
        {
            DebugEx.LogWarning("ABM: " + fileName + " not found in asset version list");
            return 0;
        }
        // int.Parse throws FormatException when the stored version is not numeric.
        return int.Parse(assetBundleVersionList[fileName][0]);
    }


    /// <summary>
    /// バージョン情報取得
    /// </summary>
    static List<string> GetAssetBundleInfo(string url)
    {
        string fileName = Path.GetFileNameWithoutExtension(url);
        if (!assetBundleVersionList.ContainsKey(fileName))
        {
            DebugEx.LogWarning("ABM: " + fileName + " not found in asset version list");
            return new List<string>();
        }
        // Returns the stored list itself: entry 0 is the version and entry 1, when present, the
        // CRC.
        return assetBundleVersionList[fileName];
    }


    /// <summary>
    /// ローカルのチェックファイルの内容でバージョンリストを初期化
    /// </summary>
    static public void SetAssetBundleVersionList()
    {
        string txt = InitCheck.GetLocalCheckFile();
        // An empty check file leaves the list and its flag untouched.
        if (txt.Length > 0)
        {
            // The JSON must be an object with an "asset_data" array of entries.
            IDictionary dict = (IDictionary)Json.Deserialize(txt);
            SetAssetBundleVersionList((IList)dict["asset_data"]);
        }
    }


    /// <summary>
    /// asset_data の内容でバージョンリストを初期化
    /// </summary>
    static public void SetAssetBundleVersionList(IList list)
    {
		if (list != null) {
    		foreach (IDictionary info in list)
    		{
	            List<string> set = new List<string>();
	            // The string casts need filename, version and crc to be JSON strings. A later
	            // entry with the same filename replaces an earlier one.
	            var key = (string)info["filename"];
	            var value1 = (string)info["version"];
	            set.Add(value1);
	            // crc is optional; without it the set has one entry, and Request downloads without
	            // a CRC unless the caller passes one.
	            if (info.Contains("crc"))
	            {
		            var value2 = (string)info["crc"];
	                set.Add(value2);
	            }
	            if (assetBundleVersionList.ContainsKey(key))
	            {
	                assetBundleVersionList[key] = set;
	            }
	            else
	            {
	                assetBundleVersionList.Add(key, set);
	            }
    		}
		}
		isAssetBundleVersionList = true;
    }


    /// <summary>
    /// ファイル名からアセットのpathを取得する
    /// </summary>
    static public string GetPathByFilename(string filename)
    {
        string txtPath = filename.Replace("@", "/");

        string folder = Path.GetDirectoryName(txtPath);
        txtPath = folder + "/" + filename;

        return txtPath;
    }


    /// <summary>
    /// リソース情報のpathからファイル名を取得する(戻り値を.unity3dにしているので注意)
    /// </summary>
    static public string GetFilenameByPath(string path)
    {
        // For http urls, everything up to and including the earliest "/img/", "/swf/" or "/sound/"
        // marker is removed, leaving the path below the asset root. A url with none of the markers
        // is kept whole.
        if (path.StartsWith("http"))
        {
            int n = 0;
            foreach (string str in assetsDirList)
            {
                int i = path.IndexOf(str);
                // i > 0 skips a marker at index 0, and n == 0 means no marker has been found yet.
                if (i > 0)
                {
                    if (n == 0 || i < n)
                    {
                        n = i;
                    }
                }
            }

            if (n > 0)
            {
                path = path.Replace(path.Substring(0, n + 1), string.Empty);
            }
        }

        // Card image sizes are normalized before naming, e.g. "_s.png" becomes "_m.png", so small
        // and medium requests map to one bundle.
        if (path.IndexOf("img/card/") >= 0)
        {
            foreach (KeyValuePair<string, string> sizeConvert in imgCardSizeConvertList)
            {
                string s = "_" + sizeConvert.Key + ".png";
                if (path.EndsWith(s))
                {
                    path = path.Replace(s, "_" + sizeConvert.Value + ".png");
                    break;
                }
            }
        }

        string filename = path.Replace("/", "@") + ".unity3d";

        return filename;
    }
}
