using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Jalvabex.AssetBundles;
using Jalvabex.Controllers;
using Jalvabex.Network;

namespace Jalvabex.Core
{
    public static class InitCheck
    {
        public enum InitCheckState
        {
            TIMEOUT = -9,
            FILE_ERROR = -2,
            DOWNLOAD_ERROR = -1,
            NONE = DOWNLOAD_ERROR,  // the highest failure: a state at or below it is a failed check
            NO_ACCESS = 0,
            DOWNLOADING = 1,
            DOWNLOADED = 2,
            CACHEING = 3,
            CACHED = 4,
            FILE_SAVED = 5,
            FINISHED = 6
        };

        private const int defaultTimeOut = 30;
        private const int assetBundleDownloadTimeOut = 300;
        private const int assetBundleDownloadTimeOutLoader = 600;
        private const string SVNINFO_KEY = "assetver";

        private static int requestCheckID = 0;
        private static int requestSvnInfoID = 0;

        private static InitCheckState initState = InitCheckState.NO_ACCESS;
        public static InitCheckState InitState
        {
            get
            {
                return initState;
            }
        }

        private static InitCheckState svninfoState = InitCheckState.NO_ACCESS;
        private static bool needCheck = false;
        private static string InitUrl
        {
            get
            {
                return NetworkManagerSecured.Instance.GetBaseServer(true) + "api/init/check_unity?d=" + AssetBundleManager.Platform + "&ln=" + SystemData.GetLanguage() + "&v=" + SystemData.GetVersionName();
            }
        }
        private static string SvninfoUrl
        {
            get
            {
                return NetworkManagerSecured.Instance.GetBaseServer(true) + "api/native/svninfo";
            }
        }

        private const string dataStorageDir = "data";
        private static string StoragePath()
        {
#if UNITY_EDITOR
            string _dataStorageDir = Application.persistentDataPath;
            if (!_dataStorageDir.EndsWith (System.IO.Path.DirectorySeparatorChar.ToString())) {
                _dataStorageDir += System.IO.Path.DirectorySeparatorChar;
            }
            _dataStorageDir += dataStorageDir;

            return _dataStorageDir;
#elif UNITY_ANDROID
            string tmpRawDataStoragePath = AndroidApplication.InternalPersistentDataPath;
            string _dataStorageDir1 = tmpRawDataStoragePath;
            if (!_dataStorageDir1.EndsWith (System.IO.Path.DirectorySeparatorChar.ToString())) {
                _dataStorageDir1 += System.IO.Path.DirectorySeparatorChar;
            }
            _dataStorageDir1 += dataStorageDir;
            return _dataStorageDir1;
#else
            string _dataStorageDir = Application.persistentDataPath;
            if (!_dataStorageDir.EndsWith (System.IO.Path.DirectorySeparatorChar.ToString())) {
                _dataStorageDir += System.IO.Path.DirectorySeparatorChar;
            }
            _dataStorageDir += dataStorageDir;

            return _dataStorageDir;
#endif
        }

        private static string localCheckFilePath = StoragePath () + "/checkFile.json";

        private static InitCheckState getCheckFileState = InitCheckState.NO_ACCESS;
        private static InitCheckState checkState = InitCheckState.NO_ACCESS;
        public static InitCheckState CheckState
        {
            get
            {
                return checkState;
            }
        }
        private static string CheckUrl
        {
            get
            {
                return InitUrl + "&l=1";
            }
        }

        public static int AssetVer
        {
            get
            {
                if( !assetVer.HasValue ) {
                    assetVer = PlayerPrefs.GetInt(SVNINFO_KEY);
                }
                Debug.Log("get assetVer:" + assetVer);
                return assetVer.Value;
            }
            set
            {
                PlayerPrefs.SetInt(SVNINFO_KEY, value);
                PlayerPrefs.Save();
                assetVer = value;
                Debug.Log("set assetVer:" + value);
            }
        }
        private static int? assetVer = null;

        private static System.Collections.IList abCacheList;
        private static System.Collections.IList tmpCacheList;

        private static int abTotalNum = 0;
        public static int AbTotalNum
        {
            get
            {
                return abTotalNum;
            }
        }
        private static int abDownloadedNum = 0;
        public static int AbDownloadedNum
        {
            get
            {
                return abDownloadedNum;
            }
        }
        private static string abDownloadFileName = string.Empty;
        public static string AbDownloadFileName
        {
            get
            {
                return abDownloadFileName;
            }
        }
        private static Dictionary<string,int> abr = null;

        private static bool needSoundAddTable = false;
        public static bool NeedSoundAddTable
        {
            get {
                return needSoundAddTable;
            }
        }

        private static void ResetParam()
        {
            abCacheList = new List<IDictionary>();
            tmpCacheList = new List<IDictionary>();
            abTotalNum = 0;
            abDownloadedNum = 0;
            abDownloadFileName = string.Empty;
            needSoundAddTable = false;
            if (NetworkManagerSecured.Instance.HasRequested (requestCheckID)) {
                NetworkManagerSecured.Instance.Release(requestCheckID);
            }
            if (NetworkManagerSecured.Instance.HasRequested (requestSvnInfoID)) {
                NetworkManagerSecured.Instance.Release(requestSvnInfoID);
            }
            requestCheckID = 0;
            requestSvnInfoID = 0;

            NetworkManager.ResetAllRequest ();
            AssetBundleManager.ReleaseAll ();
        }

        public static void InitDebug ()
        {
            ResetParam ();
        }

        public static IEnumerator Init ()
        {
            ResetParam ();

            initState = InitCheckState.DOWNLOADING;

            IEnumerator getCheckFile = GetCheckFile (InitUrl);
            while (getCheckFile.MoveNext ()) {
                yield return getCheckFile.Current;
            }
            initState = getCheckFileState;

            if (initState == InitCheckState.DOWNLOADED) {
                WWW www = NetworkManagerSecured.Instance.GetWww (requestCheckID);
                if (www == null) {
                    Debug.LogError ("Failed to extract www data. The www is null.");
                    initState = InitCheckState.DOWNLOAD_ERROR;
                    NetworkManagerSecured.Instance.Release (requestCheckID);
                    yield break;
                }
                string dlJson = www.text;
                NetworkManagerSecured.Instance.Release (requestCheckID);

                var tmpDlDict = (IDictionary)Json.Deserialize(dlJson);
                if (tmpDlDict == null) {
                    Debug.LogError( "failed to deserialize dlJson. " + dlJson );
                    initState = InitCheckState.DOWNLOAD_ERROR;
                    yield break;
                }

                IEnumerator networkManagerSettingWorker = SetNetworkManager( dlJson );
                while (networkManagerSettingWorker.MoveNext ()) {
                    yield return networkManagerSettingWorker.Current;
                }

                string localJson = GetLocalCheckFile();
                int localAssetver = 0;
                int dlAssetver = 0;
                if( localJson.Length > 0 ) {
                    var tmpDict = (IDictionary)Json.Deserialize(localJson);
                    if (tmpDict != null) {
                        AssetBundleManager.SetAssetBundleVersionList( (IList)tmpDict["asset_data"] );
                        localAssetver = GetAssetVerFromDict(tmpDict);
                    }
                }
                dlAssetver = GetAssetVerFromDict(tmpDlDict);
                if( localAssetver == 0 ) {
                    AssetVer = ((dlAssetver==1) ? 1:0);
                }

                initState = InitCheckState.FINISHED;
                yield break;
            }
            else {
                NetworkManagerSecured.Instance.Release (requestCheckID);
                Debug.LogError (string.Format("failed to download {0}. initState:{1}", InitUrl, initState)); 
                initState = InitCheckState.DOWNLOAD_ERROR;
                yield break;
            }
        }
        private static int GetAssetVerFromDict(IDictionary dict)
        {
            IDictionary apkInfo;
            int assetver = 0;
            if (dict.Contains ("apk_info")) {
                apkInfo = (IDictionary)dict ["apk_info"];
            } else {
                apkInfo = dict;
            }
            if (apkInfo != null && apkInfo.Contains (SVNINFO_KEY)) {
                assetver = int.Parse (apkInfo [SVNINFO_KEY].ToString ());
            } else {
                Debug.LogError("Failed to get assetVer. Invalid parameter.");
            }

            return assetver;
        }

        public static IEnumerator CheckSvninfo()
        {
            ResetParam ();

            svninfoState = InitCheckState.NO_ACCESS;
            needCheck = false;
            requestSvnInfoID = NetworkManagerSecured.Instance.Request(SvninfoUrl, false, null, defaultTimeOut);
            svninfoState = InitCheckState.DOWNLOADING;

            bool isFinishDL = false;
            while (true) {
                NetworkManagerSecured.StatusType status = NetworkManagerSecured.Instance.GetStatus (requestSvnInfoID);
                if (status == NetworkManagerSecured.StatusType.Success) {
                    svninfoState = InitCheckState.DOWNLOADED;
                    isFinishDL = true;
                    break;
                }
                else if (status == NetworkManagerSecured.StatusType.Error) {
                    Debug.LogError("Failed to download svninfo file.");
                    svninfoState = InitCheckState.DOWNLOAD_ERROR;
                    break;
                }
                else if (status == NetworkManagerSecured.StatusType.TimeOut) {
                    Debug.LogError("Connection timeout occurred while downloading svninfo file.");
                    svninfoState = InitCheckState.TIMEOUT;
                    break;
                }
                yield return null;
            }

            if (isFinishDL) {
                WWW www = NetworkManagerSecured.Instance.GetWww(requestSvnInfoID);
                string svninfo = (www != null ? www.text : string.Empty);
                NetworkManagerSecured.Instance.Release(requestSvnInfoID);

                int ver;
                bool result = Int32.TryParse(svninfo, out ver);
                if (result) {
                    int localVer = AssetVer;
                    if (localVer > 0) {
                        needCheck = localVer < ver;
                        Debug.Log("needCheck:" + needCheck);
                    } else {
                        needCheck = true;
                        Debug.Log("Failed to get assetver. ");
                    }
                    svninfoState = InitCheckState.DOWNLOADED;
                } else {
                    Debug.LogError("Failed to parse svninfo. " + svninfo);
                    isFinishDL = false;
                }
            }

            if (!isFinishDL) {
                Debug.LogError("Failed to download svninfo file. url:" + SvninfoUrl);
                NetworkManagerSecured.Instance.Release(requestSvnInfoID);
                yield break;
            }
        }

        private static IEnumerator GetCheckFile(string url)
        {
            getCheckFileState = InitCheckState.DOWNLOADING;
            string userID = SystemData.GetUserId ();
            var getData = new Dictionary<string, string>();
            if( !string.IsNullOrEmpty(userID) ) {
                getData.Add("id", userID.ToString());
            }
            url = NetworkUtility.AddQuery(url, getData);

            requestCheckID = NetworkManagerSecured.Instance.Request(url, false, null, -1f);

            abDownloadFileName = System.IO.Path.GetFileName(url);

            float intervalTime = 0.0f;
            while (true) {
                intervalTime += Time.deltaTime;
                if (NetworkManagerSecured.Instance.GetStatus (requestCheckID) == NetworkManagerSecured.StatusType.Success) {
                    Debug.Log ("GetCheckFile() NetworkManager.IsWwwFinished");
                    getCheckFileState = InitCheckState.DOWNLOADED;
                    break;
                }
                else if (NetworkManagerSecured.Instance.GetStatus (requestCheckID) == NetworkManagerSecured.StatusType.Error) {
                    Debug.LogError ("Failed to download asset bundle file list.");
                    getCheckFileState = InitCheckState.DOWNLOAD_ERROR;
                    break;
                }
                if (intervalTime >= 0.1f) {
                    intervalTime = 0.0f;
                }

                yield return null;
            }
            Debug.Log ("GetCheckFile(). url:" + url + ", state:" + getCheckFileState);
        }

        public static IEnumerator Check ()
        {
            ResetParam ();

            Debug.Log ("Start InitCheck.Check()");
            Debug.Log ("Download:" + CheckUrl);

            checkState = InitCheckState.DOWNLOADING;
            IEnumerator getCheckFile = GetCheckFile (CheckUrl);
            while (getCheckFile.MoveNext ()) {
                yield return getCheckFile.Current;
            }
            checkState = getCheckFileState;

            if (checkState == InitCheckState.TIMEOUT) {
                NetworkManagerSecured.Instance.Release(requestCheckID);
                Controller.OnError(Controller.ErrorType.NetworkTimeOut, null);
                yield break;
            }
            else if (checkState == InitCheckState.DOWNLOAD_ERROR) {
                NetworkManagerSecured.Instance.Release(requestCheckID);
                Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
                yield break;
            }
            else if (checkState == InitCheckState.DOWNLOADED) {
                WWW www = NetworkManagerSecured.Instance.GetWww (requestCheckID);
                string dlJson = (www != null ? www.text : string.Empty);
                NetworkManagerSecured.Instance.Release(requestCheckID);

                if (Json.Deserialize(dlJson) == null) {
                    Debug.Log( "failed to deserialize dlJson. dlJson:" + dlJson );
                    yield break;
                }

                string localJson = GetLocalFile (localCheckFilePath);

                IEnumerator cache = CacheAllAssetBundle( localJson, dlJson );
                while (cache.MoveNext ()) {
                    yield return cache.Current;
                }

                if (checkState != InitCheckState.CACHED) {
                    Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
                    yield break;
                }

                try {
                    SetLocalFile (localCheckFilePath, dlJson);
                } catch (Exception e) {
                    Debug.LogError ("failed to save check file. " + e.Message);
                    checkState = InitCheckState.FILE_ERROR;
                    AssetVer = 1;
                    Controller.OnError(Controller.ErrorType.Unknown, null);
                    yield break;
                }

                AssetBundleManager.SetAssetBundleVersionList ();

                IEnumerator networkManagerSettingWorker = SetNetworkManager( dlJson );
                while (networkManagerSettingWorker.MoveNext ()) {
                    yield return networkManagerSettingWorker.Current;
                }

                Debug.Log ("AssetBundleManager.InitCheck() : checkState = AssetBundleManager.CHECK_STATE.FILE_SAVED");
                checkState = InitCheckState.FINISHED;
                yield break;
            }
        }

        private static IEnumerator CacheAllAssetBundle (string localJson, string dlJson)
        {
            Debug.Log("CacheAllAssetBundle Start");

            Dictionary<string, List<string>> tmpLocalAbVerDict = new Dictionary<string, List<string>>();
            List<string> oldVersionFileList = new List<string>();
            bool isOldVersionFile = true;


            var tmpDlDict = (IDictionary)Json.Deserialize(dlJson);
            IDictionary apkInfo = (tmpDlDict.Contains ("apk_info")) ? (IDictionary)tmpDlDict ["apk_info"] : null;
            int assetver = 0;
            if (apkInfo == null) {
                Debug.LogError("Failed to download check json. url:" + CheckUrl);
                yield break;
            }

            assetver = GetAssetVerFromDict(tmpDlDict);
            if (assetver == 0) {
                Debug.LogError("Failed to download check json. wrong format. no assetver");
                yield break;
            }
            if (assetver == 1) {
                Debug.LogError("Maintenance.");
                yield break;
            }

            abTotalNum = 0;

            yield return null;

            if (localJson.Length > 0) {
                var tmpLocalDict = (IDictionary)Json.Deserialize(localJson);
                if (tmpLocalDict == null) {
                    Debug.Log ("tmpLocalDict is empty. localJson:" + localJson);
                } else {
                    foreach (IDictionary ab in (IList)tmpLocalDict["asset_data"]) {
                        string k = ab ["filename"].ToString();
                        string crc = (ab.Contains("crc")) ? ab ["crc"].ToString() : string.Empty;
                        List<string> tmpList = new List<string>();
                        tmpList.Add(crc);
                        if (tmpLocalAbVerDict.ContainsKey(k)) {
                            tmpLocalAbVerDict [k] = tmpList;
                        } else {
                            tmpLocalAbVerDict.Add (k, tmpList);
                        }
                    }
                }

                if (tmpDlDict == null) {
                    Debug.Log ("tmpDlDict is empty. dlJson:" + dlJson);
                } else {
                    foreach (IDictionary ab in (IList)tmpDlDict["asset_data"]) {
                        string k = ab ["filename"].ToString();
                        string crc = (ab.Contains("crc")) ? ab ["crc"].ToString () : string.Empty;
                        if (!tmpLocalAbVerDict.ContainsKey (k) || tmpLocalAbVerDict [k][0] != crc) {
                            tmpCacheList.Add (ab);
                            oldVersionFileList.Add (k);
                        }
                    }
                }
            } else {
                isOldVersionFile = false;
                tmpCacheList = (tmpDlDict.Contains ("asset_data")) ? (IList)tmpDlDict ["asset_data"] : null;
            }
                
            if (tmpCacheList != null && tmpCacheList.Count > 0) {
                foreach (IDictionary ab in tmpCacheList) {
                    bool isCacheOnTitle = (bool)ab ["is_cache_on_title"];

                    if (!isCacheOnTitle) {
                        continue;
                    }

                    abCacheList.Add (ab);
                    abTotalNum++;
                }
            }

            abDownloadedNum = 0;
            Debug.Log("CacheAllAssetBundle abTotalNum:" + abTotalNum);
            if (abTotalNum > 0) {
                checkState = InitCheckState.CACHEING;
                foreach (IDictionary ab in abCacheList) {
                    float intervalTime = 0.0f;

                    string filename = ab["filename"].ToString();
                    if( !filename.EndsWith(".unity3d") ) {
                        filename += ".unity3d";
                    }

                    string url = AssetBundleManager.GetUrlByFilename (filename);
                    string crc = (ab.Contains("crc")) ? ab ["crc"].ToString () : "false";

                    if( abDownloadFileName != System.IO.Path.GetFileName(url) ) {
                        abDownloadFileName = System.IO.Path.GetFileName(url);
                    }
                    AssetBundleManager.Release (url);
                    AssetBundleManager.Request(url, assetBundleDownloadTimeOutLoader, crc);

                    while( AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Access ) {
                        intervalTime += Time.deltaTime;
                        if (intervalTime >= 0.1f) {
                            intervalTime = 0.0f;
                        }

                        yield return null;
                    }

                    if ( AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Finished ) {
                        Debug.Log ("CacheAllAssetBundle url:" + url);
                        abDownloadedNum++;
                        AssetBundleManager.Release (url);

                        yield return null;
                    }
                    else {
                        if ( AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.Error ) {
                            Controller.OnError(Controller.ErrorType.NetworkCommunication, null);
                        }
                        else if ( AssetBundleManager.GetStatus(url) == AssetBundleManager.Status.TimeOut ) {
                            Debug.LogError ("[Timeout] CacheAllAssetBundle url:" + url);
                            Controller.OnError(Controller.ErrorType.NetworkTimeOut, null);
                        }
                        DeleteLocalData();
                        AssetBundleManager.Release (url);
                        yield break;
                    }
                }
            }

            checkState = InitCheckState.CACHED;
            AssetVer = assetver;

            IEnumerator audioModuleBooter = AudioHelper.BootOrRebootAudioModule();
            while (audioModuleBooter.MoveNext()) {
                yield return audioModuleBooter.Current;
            }

            Debug.Log ("CacheAllAssetBundle checkState = AssetBundleManager.CHECK_STATE.CACHE_CREATED");
        }

        public static string GetLocalCheckFile ()
        {
            return GetLocalFile (localCheckFilePath);
        }

        private static IEnumerator SetNetworkManager( string checkJson )
        {
            if( checkJson != null )
            {
                var tmpDict = Json.Deserialize(checkJson) as Dictionary<string, object>;
                Debug.Log("NetworkManager.Instance.SetParameter() dlJson:" + checkJson);
                if( tmpDict != null && tmpDict.ContainsKey("fqdn") )
                {
                    NetworkManagerSecured.Instance.OverrideFqdn = tmpDict["fqdn"].ToString();
                }
                if( tmpDict != null && tmpDict.ContainsKey("ssl_base_url") )
                {
                    NetworkManagerSecured.Instance.OverrideSfqdn = tmpDict["ssl_base_url"].ToString();
                }
                if( tmpDict != null && tmpDict.ContainsKey("asset_base_url") )
                {
                    AssetBundleManager.BaseUrl = tmpDict["asset_base_url"].ToString();
                }

                yield return null;

                var tmpApkInfo = tmpDict.ContainsKey("apk_info") ? tmpDict["apk_info"] as Dictionary<string, object> : null;

                if( tmpApkInfo != null && tmpApkInfo.ContainsKey("ad_enable") ) {
                    var tmpAdConfig = tmpApkInfo["ad_enable"] as Dictionary<string, object>;
                    if( tmpAdConfig != null ) {
                        foreach( KeyValuePair<string, object> kvp in tmpAdConfig ) {
                            bool isOn = true;
                            if( kvp.Value != null && kvp.Value.GetType() == typeof(bool) ) {
                                isOn = (bool)kvp.Value;
                            }
                            switch( kvp.Key ) {
                                case "app":
                                Controller.SetAd(isOn, Ad.AdType.Applilink);
                                break;
                                default:
                                break;
                            }
                        }
                    }
                }
                yield return null;
                if (tmpApkInfo != null && tmpApkInfo.ContainsKey("apkver"))
                {
                    SystemData.MinAppVersion = tmpApkInfo["apkver"].ToString();
                }
                yield return null;
                if (tmpApkInfo != null && tmpApkInfo.ContainsKey("need_versionup"))
                {
                    bool tmpNeedVersionUp = false;
                    bool.TryParse(tmpApkInfo["need_versionup"].ToString(), out tmpNeedVersionUp);
                    SystemData.NeedUpdate = tmpNeedVersionUp;
                }
                yield return null;
                if (tmpApkInfo != null && tmpApkInfo.ContainsKey("dont_use_wkWebView"))
                {
                    bool dontUseWKWebView = false;
                    bool.TryParse(tmpApkInfo["dont_use_wkWebView"].ToString(), out dontUseWKWebView);
                    SystemData.DontUseWKWebView = dontUseWKWebView;
                }
                yield return null;

                // チャットオートリードの既読数上限
                SystemData.ChatReadMax = tmpApkInfo != null && tmpApkInfo.ContainsKey("chat_read_max") ? Convert.ToInt32(tmpApkInfo["chat_read_max"]) : 10;
                // チャットオートリードのタイミング
                SystemData.ChatIntervalTimeWhenClose = tmpApkInfo != null && tmpApkInfo.ContainsKey("chat_interval_time_close") ? float.Parse(tmpApkInfo["chat_interval_time_close"].ToString()) : 60f;
                SystemData.ChatIntervalTimeWhenOpen = tmpApkInfo != null && tmpApkInfo.ContainsKey("chat_interval_time_open") ? float.Parse(tmpApkInfo["chat_interval_time_open"].ToString()) : 5f;
                yield return null;

                if( tmpApkInfo != null && tmpApkInfo.ContainsKeyAndValueIsNotNull("other_games_url") ) {
                    SystemData.OtherGameUrl = tmpApkInfo["other_games_url"].ToString();
                }
            }
        }

        /*
        既存のデータを会得するテンプレート
        */
        public static string GetLocalFile (string path)
        {
            Debug.Log("GetLocalFile:" + path);
            string text = string.Empty;

            if (!System.IO.File.Exists (path)) {
                Debug.Log ("GetLocalFile : no " + path);
                return text;
            }

            try {
                text = System.IO.File.ReadAllText(path);
            } catch (Exception e) {
                Debug.Log ("GetLocalCheckFilePath error:" + e.Message);
            }

            return text;
        }

        /*
        既存データを保存するテンプレート
        */
        private static void SetLocalFile(string path, string text)
        {
            Debug.Log ("SetLocalFile : " + path);
            if(!System.IO.Directory.Exists(StoragePath())){
                System.IO.Directory.CreateDirectory(StoragePath());
            }
            System.IO.File.WriteAllText(path, text);
        }

        public static void DeleteLocalData()
        {
            Debug.Log("DeleteLocalData isDeleteAllCache");

            AssetVer = 0;

            try {
                if (System.IO.File.Exists (localCheckFilePath)) {
                    System.IO.File.Delete (localCheckFilePath);
                }
            } catch(Exception e) {
                Debug.LogException (e);
            }
        }
    }
}
