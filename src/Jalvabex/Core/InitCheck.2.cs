/*
 * Runs the startup check: it downloads a JSON check file from the server, compares it with the
 * copy saved under the persistent data path, and pre-caches asset bundles that changed or are
 * missing from Unity's cache. Init, CheckSvninfo and Check are coroutines the caller steps, and
 * each starts with ResetParam, which clears the shared lists and counters and resets pending
 * requests in NetworkManager and AssetBundleManager. Init and Check both drive GetCheckFile, which
 * polls one request mode and leaves its outcome in getCheckFileState. Check then runs
 * CacheAllAssetBundle, saves the downloaded JSON and applies server settings. The local asset
 * version is kept in PlayerPrefs behind AssetVer, and the Ab* properties expose download progress
 * for polling while the coroutines run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JALVABEX.Core
{
	public static class InitCheck
	{
		/// <summary>
		/// Values below zero mark failures, NO_ACCESS is the starting value, and positive values
		/// are the progress stages assigned by the coroutines below.
		/// </summary>
		public enum InitCheckState
		{
			TIMEOUT = -9,
			FILE_ERROR = -2,
			DOWNLOAD_ERROR = -1,
			NO_ACCESS = 0,
			DOWNLOADING = 1,
			DOWNLOADED = 2,
			CACHEING = 3,
			CACHED = 4,
			FILE_SAVED = 5, 
			FINISHED = 6
		}

		/// <summary>
		/// Passed to NetworkManager.SetTimeOut for both the check and svninfo requests.
		/// </summary>
		private const int DEFAULT_TIMEOUT = 30;
		private const int AB_DOWNLOAD_TIMEOUT = 60*5;
		/// <summary>
		/// Passed to AssetBundleManager.Request for every bundle downloaded in CacheAllAssetBundle.
		/// </summary>
		private const int AB_DOWNLOAD_TIMEOUT_LOADER = 60*10;

		/// <summary>
		/// Keys that identify requests inside NetworkManager. GetCheckFile issues its request under
		/// REQUEST_MODE_CHECK, and Init and Check read the response back with GetWwwData under the
		/// same key, so these keys must match.
		/// </summary>
		private const string REQUEST_MODE_CHECK = "InitCheck_Check";
		private const string REQUEST_MODE_SVNINFO= "InitCheck_Svninfo";

		private const string DATA_STORAGE_DIR = "data";
		/// <summary>
		/// Location under temporaryCachePath. When a check file exists here, Init moves it to the
		/// persistent storage path.
		/// </summary>
		private static string storagePathOld = UnityEngine.Application.temporaryCachePath + "/"+DATA_STORAGE_DIR;		
		private const string SVNINFO_KEY = "assetver";

		/// <summary>
		/// In-memory copy of the PlayerPrefs value. It is null until the first get or set.
		/// </summary>
		private static int? assetVer = null;
		public static int AssetVer {
			get {
				// ローカルのアセットバージョンを保存する
				// PlayerPrefsストレージを使う
				if( !assetVer.HasValue ){
					// PlayerPrefs.GetInt returns 0 when the key was never written, so 0 means no
					// recorded version. CheckSvninfo and Init treat it that way.
					assetVer = PlayerPrefs.GetInt(SVNINFO_KEY);
				}
				Debug.Log("get assetVer:" + assetVer);
				return (int)assetVer;
			}
			set {
				// Writes through and calls Save immediately, so the stored value survives even if
				// the app stops before a normal PlayerPrefs flush.
				PlayerPrefs.SetInt(SVNINFO_KEY, value);
				PlayerPrefs.Save();
				assetVer = value;
				Debug.Log("set assetVer:" + value);
			}
		}

		private static InitCheckState initState = InitCheckState.NO_ACCESS;
		public static InitCheckState InitState { get { return initState; } }

		private static InitCheckState svninfoState = InitCheckState.NO_ACCESS;
		/// <summary>
		/// Set by CheckSvninfo. It is true when the server's asset version is newer than the local
		/// one, or when the local one is unknown (0).
		/// </summary>
		private static bool needCheck = false;

		/// <summary>
		/// The response body is expected to be a plain integer; CheckSvninfo parses it with
		/// int.TryParse.
		/// </summary>
		private static string SvninfoUrl { get { return NetworkManager.GetBaseServer(true) + "api/native/svninfo"; } }

		/// <summary>
		/// Carries the asset bundle platform and the app version name as query parameters. Init
		/// requests this URL, while Check requests CheckUrl, which appends l=1.
		/// </summary>
		private static string InitUrl { get { return NetworkManager.GetBaseServer(true)
					+ "api/init/check_unity?"
					+ "d=" + JALVABEX.AssetBundle.AssetBundleManager.Platform
					+ "&v=" + SystemData.GetVersionName(); } }

		private static string localCheckFilePathOld = storagePathOld + "/checkFile.json";
		/// <summary>
		/// Computed once during static initialization from StoragePath, i.e.
		/// "&lt;persistentDataPath&gt;/data/checkFile.json".
		/// </summary>
		private static string localCheckFilePath = StoragePath() + "/checkFile.json";

		private static InitCheckState checkState = InitCheckState.NO_ACCESS;
		public static InitCheckState CheckState { get { return checkState; } }

		private static InitCheckState getCheckFileState = InitCheckState.NO_ACCESS;

		private static string CheckUrl { get { return InitUrl + "&l=1"; } }

		/// <summary>
		/// abCacheList holds the entries actually downloaded at startup, those flagged
		/// is_cache_on_title. tmpCacheList holds every entry that needs updating before that
		/// filter. ResetParam replaces both, and CacheAllAssetBundle only appends to them.
		/// </summary>
		private static IList abCacheList;
		private static IList tmpCacheList;


		// サウンド作り直しフラグ
		private static bool needSoundAddTable = false;

		public static bool NeedSoundAddTable {
			get {
				return needSoundAddTable;
			}
		}

		// ローカルデータ削除中フラグ
		private static bool isDeleteLocalData = false;

		public static bool IsDeleteLocalData {
			get {
				return isDeleteLocalData;
			}
		}

		// ファイルの保存先
		private static string StoragePath()
		{
			// Adds a separator only when one is missing. For example, "/app/files" becomes
			// "/app/files/data", and "/app/files/" also becomes "/app/files/data" rather than
			// having a doubled separator.
			string path = UnityEngine.Application.persistentDataPath;
			if( !path.EndsWith(Path.DirectorySeparatorChar.ToString()) )
				path = path + Path.DirectorySeparatorChar.ToString();
			path = path + DATA_STORAGE_DIR;
			return path;
		}


		private static int abTotalNum;
		private static int abDownloadedNum;
		public static int AbTotalNum { get { return abTotalNum; } }
		public static int AbDownloadedNum { get { return abDownloadedNum; } }

		private static string abDownloadFileName;
		public static string AbDownloadFileName { get { return abDownloadFileName; } }

		private static float abDownloadProgress;
		public static float AbDownloadProgress { get { return abDownloadProgress; } }

		//========================================================================
		// 通信用の変数を初期化する
		//========================================================================
		private static void ResetParam()
		{
			// Must run at the start of each coroutine: CacheAllAssetBundle appends to these lists
			// and counts up abTotalNum without clearing them itself.
			abCacheList = new List<IDictionary>();
			tmpCacheList = new List<IDictionary>();
			abTotalNum = 0;
			abDownloadedNum = 0;
			abDownloadFileName = string.Empty;
			abDownloadProgress = 0.0f;
			needSoundAddTable = false;

			NetworkManager.ResetAllRequest();
			JALVABEX.AssetBundle.AssetBundleManager.ResetAllRequest();
		}

		//========================================================================
		// デバッグ用
		//========================================================================
		public static void InitDebug()
		{
			ResetParam();
		}

		//========================================================================
		// CHECK_STATE.NO_ACCESS
		// ドットネットからINITのチェックと更新
		//========================================================================
		public static IEnumerator Init(){
			// initState is the value callers poll. It stays DOWNLOADING until the check file
			// request ends.
			ResetParam();
			initState = InitCheckState.DOWNLOADING;

			// ドットネットから取得
			IEnumerator checkFileRoutine = GetCheckFile( InitUrl );
			// Steps the nested coroutine by hand and yields one frame per step, so GetCheckFile's
			// own per-frame polling maps onto this coroutine's frames.
			while( checkFileRoutine.MoveNext() ){
				yield return null;
			}
			initState = getCheckFileState;
			if (initState == InitCheckState.DOWNLOADED) {
				var www = NetworkManager.GetWwwData (REQUEST_MODE_CHECK);
				var dlJson = www.text;
				// Only a JSON object is accepted. Any other shape, or unparsable text, ends Init
				// with DOWNLOAD_ERROR.
				var tmpDlDict = MiniJSON.Json.Deserialize( dlJson ) as IDictionary;
				if (tmpDlDict == null) {
					Debug.LogError ("failed to deserialize dlJson. " + dlJson);
					initState = InitCheckState.DOWNLOAD_ERROR;
				} else {
					// サーバーから取得した値を設定
					SetNetworkConst (dlJson);

					// The old file's text is read into memory before it is deleted, then written
					// to the new path. If either file operation throws, Init stops with
					// FILE_ERROR.
					if (File.Exists (localCheckFilePathOld)) {
						//----------------------------------------------------------------------------
						// ver old → verNew 異動対応(Temporary→Persistent)
						//----------------------------------------------------------------------------
						Debug.Log ("move localCheckFilePathOld to localCheckFilePath");
						string oldFile = GetLocalFile (localCheckFilePathOld);
						try {
							File.Delete (localCheckFilePathOld);
							SetLocalFile (localCheckFilePath, oldFile);
						} catch (System.Exception e) {
							Debug.LogError ("failed to move local check file. " + e.Message);
							initState = InitCheckState.FILE_ERROR;
							yield break;
						}
					}

					// GetLocalCheckFile returns an empty string when no file exists, in which case
					// localAssetver stays 0. When a file does exist, its asset_data list is handed
					// to AssetBundleManager.
					string localJson = GetLocalCheckFile ();
					int localAssetver = 0;
					int dlAssetver = 0;
					if (localJson.Length > 0) {
						IDictionary tmpDict = MiniJSON.Json.Deserialize (localJson) as IDictionary;
						if (tmpDict != null) {
							JALVABEX.AssetBundle.AssetBundleManager.SetAssetBundleVersionList (tmpDict ["asset_data"] as IList);
							localAssetver = GetAssetVerFromDict (tmpDict);
						}
					}
					dlAssetver = GetAssetVerFromDict (tmpDlDict);
					// Only touches AssetVer when no local version could be read. For example, if
					// the server reports "1", AssetVer becomes 1; if it reports "1234", AssetVer
					// becomes 0. When a local version exists, AssetVer is left as it was.
					if (localAssetver == 0) {
						AssetVer = (dlAssetver == 1) ? 1 : 0;
					}

					// Reached even when no local check file exists, since only the download and
					// parse of the server file decide success.
					initState = InitCheckState.FINISHED;
				}
			} else {
				// Every non-DOWNLOADED outcome, including TIMEOUT, is reported to callers as
				// DOWNLOAD_ERROR.
				Debug.LogError (string.Format ("failed to download {0}. initState:{1}", InitUrl, initState));
				initState = InitCheckState.DOWNLOAD_ERROR;
			}
		}

		/// <summary>
		/// ディクショナリから、assetvarを取得します
		/// </summary>
		private static int GetAssetVerFromDict( IDictionary dict ){
			// Looks inside "apk_info" when that key exists, and otherwise at the top level. For
			// example, {"apk_info":{"assetver":"57"}} and {"assetver":"57"} both yield 57. A
			// return of 0 means the value was not found.
			IDictionary apkInfo = null;
			int ret = 0;
			if (dict.Contains ("apk_info")) {
				apkInfo = dict ["apk_info"] as IDictionary;
			} else {
				// とりあえず、直下にあったら見ます
				apkInfo = dict;
			}
			// Only a string value is accepted; any other type logs an error and yields 0. A string
			// that is not an integer makes int.Parse throw.
			if (apkInfo != null && apkInfo.Contains (SVNINFO_KEY) && apkInfo [SVNINFO_KEY] is string) {
				ret = int.Parse ((string)apkInfo [SVNINFO_KEY]);
			} else {
				Debug.LogError ("Failed to get assetVer. Invalid parameter.");
			}
			return ret;
		}

		//========================================================================
		// MainにてCheck無しの場合の起動時チェック
		// CHECK_STATE.NO_ACCESS or CHECK_STATE.FINISHED
		//========================================================================
		public static IEnumerator CheckSvninfo()
		{
			// needCheck is reset to false first, so it stays false on every failure path.
			ResetParam();
			svninfoState = InitCheckState.NO_ACCESS;
			needCheck = false;

			NetworkManager.SetTimeOut( REQUEST_MODE_SVNINFO, DEFAULT_TIMEOUT );
			NetworkManager.RequestHttp( REQUEST_MODE_SVNINFO, SvninfoUrl, null, 60 );

			svninfoState = InitCheckState.DOWNLOADING;

			bool isFinishDL = false;
			// Polls once per frame. Completion is tested before error and timeout, so a finished
			// request is never classified as a failure.
			while(true)
			{
				if( NetworkManager.IsWwwFinished( REQUEST_MODE_SVNINFO ) ) {
					svninfoState = InitCheckState.DOWNLOADED;
					isFinishDL = true;
					break;
				}
				if( NetworkManager.CheckWwwAccessMode( REQUEST_MODE_SVNINFO ) == NetworkConst.Status.Error ) {
					Debug.LogError( "Failed to download svninfo file." );
					svninfoState = InitCheckState.DOWNLOAD_ERROR;
					break;
				}
				if( NetworkManager.CheckWwwAccessMode( REQUEST_MODE_SVNINFO ) == NetworkConst.Status.TimeOut ) {
					Debug.LogError( "Connection timeout occurred while downloading svninfo file." );
					svninfoState = InitCheckState.TIMEOUT;
					break;
				}
				yield return null;
			}
			if (isFinishDL) {
				var www = NetworkManager.GetWwwData (REQUEST_MODE_SVNINFO);
				var svninfo = www.text;
				int ver;
				var result = int.TryParse (svninfo, out ver);
				if (result) {
					// Worked cases: local 120 with server 125 gives needCheck true; local 125 with
					// server 125 gives false; a local value of 0 gives true whatever the server
					// reports.
					int localVer = AssetVer;
					if (localVer > 0) {
						needCheck = localVer < ver;
						Debug.Log ("needCheck:" + needCheck);
					} else {
						needCheck = true;
						Debug.Log ("Failed to get assetver. ");
					}
					svninfoState = InitCheckState.DOWNLOADED;
				} else {
					Debug.LogError ("Failed to parse svninfo. " + svninfo);
					// A body that is not an integer is routed to the same failure log as a failed
					// download, and needCheck stays false.
					isFinishDL = false;
				}
			}
			if (!isFinishDL) {
				Debug.LogError ("Failed to download svninfo file. url:" + SvninfoUrl);
			}
		}

		//========================================================================
		// バージョンファイルを取得
		//========================================================================
		static IEnumerator GetCheckFile( string url ) {
			getCheckFileState = InitCheckState.DOWNLOADING;

			// The "id" parameter is only sent when a user id is available.
			string userID = SystemData.GetUserId();
			Dictionary<string, string> getData = new Dictionary<string, string>();
			if(!string.IsNullOrEmpty(userID) ){
				getData.Add("id", userID.ToString());
			}
			NetworkManager.SetTimeOut(REQUEST_MODE_CHECK, DEFAULT_TIMEOUT);
			NetworkManager.RequestHttp(REQUEST_MODE_CHECK, url, getData, 60);
			// Used only as a display name for progress. It is the last path segment of the URL,
			// which here includes the query string.
			abDownloadFileName = Path.GetFileName(url);

			// 進捗率取得は0.1秒毎にする
			float intervalTime = 0.0f;
			while( true )
			{
				// Accumulates frame time so progress is sampled at most about every 0.1 seconds
				// rather than every frame.
				intervalTime += Time.deltaTime;
				// 途中で進捗率を取得
				// ダウンロード終了
				if( NetworkManager.IsWwwFinished( REQUEST_MODE_CHECK ) ) {
					Debug.Log("GetCheckFile() NetworkManager.IsWwwFinished");
					getCheckFileState = InitCheckState.DOWNLOADED;
					// Takes one last progress sample on completion, so the reported value reflects
					// the finished request.
					abDownloadProgress = NetworkManager.GetProgress( REQUEST_MODE_CHECK );
					break;
				}
				// ネットワーク通信エラー
				if( NetworkManager.CheckWwwAccessMode( REQUEST_MODE_CHECK ) == NetworkConst.Status.Error ) {
					Debug.LogError( "Failed to download asset bundle file list." );
					getCheckFileState = InitCheckState.DOWNLOAD_ERROR;
					break;
				}
				// 接続タイムアウト
				if( NetworkManager.CheckWwwAccessMode( REQUEST_MODE_CHECK ) == NetworkConst.Status.TimeOut ) {
					Debug.LogError( "Connection timeout occurred while downloading asset bundle file list." );
					getCheckFileState = InitCheckState.TIMEOUT;
					break;
				}
				
				if( intervalTime >= 0.1f ){
					abDownloadProgress = NetworkManager.GetProgress( REQUEST_MODE_CHECK );
					intervalTime = 0.0f;
				}
				
				yield return null;
			}
			// On exit getCheckFileState is DOWNLOADED, DOWNLOAD_ERROR or TIMEOUT; Init and Check
			// copy it into their own state.
			Debug.Log("GetCheckFile(). url:" + url + ", state:" + getCheckFileState);
		}

		//========================================================================
		// CHECK_STATE.NO_ACCESS → CHECK_STATE.CHECK_CACHE_CONTENT
		// ドットネットからJSONファイルダウンロード
		//========================================================================
		public static IEnumerator Check() {
			// Unlike Init, Check reports failures to the app controller through OnError as well as
			// through checkState.
			ResetParam();

			Debug.Log("Start InitCheck.Check()");
			Debug.Log("Download:" + CheckUrl);

			// ドットネットから取得
			checkState = InitCheckState.DOWNLOADING;
			IEnumerator checkFileRoutine = GetCheckFile( CheckUrl );
			while( checkFileRoutine.MoveNext() ){
				yield return null;
			}

			// Only DOWNLOADED continues to caching; TIMEOUT and DOWNLOAD_ERROR are mapped to their
			// matching error types.
			checkState = getCheckFileState;

			if (checkState == InitCheckState.TIMEOUT) {
				JALVABEX.App.Controller.OnError(JALVABEX.App.Controller.ErrorType.NetworkTimeOut, null);
			} else if (checkState == InitCheckState.DOWNLOAD_ERROR) {
				JALVABEX.App.Controller.OnError(JALVABEX.App.Controller.ErrorType.NetworkCommunication, null);
			} else if (checkState == InitCheckState.DOWNLOADED) {
				var www = NetworkManager.GetWwwData (REQUEST_MODE_CHECK);
				var dlJson = www.text;
				if( MiniJSON.Json.Deserialize( dlJson ) == null ){
					Debug.Log("failed to deserialize dlJson. dlJson:" + dlJson);
				} else {
					// An empty string here, meaning no saved file, makes CacheAllAssetBundle treat
					// every bundle on the server as new.
					string localJson = GetLocalFile (localCheckFilePath);
					
					IEnumerator cacheRoutine = CacheAllAssetBundle (localJson, dlJson);
					while( cacheRoutine.MoveNext() ){
						yield return null;
					}
					// CacheAllAssetBundle sets CACHED only after every bundle it selected
					// succeeded. A missing apk_info, an assetver of 0 or 1, or any download
					// failure leaves checkState at another value.
					if (checkState != InitCheckState.CACHED) {
						JALVABEX.App.Controller.OnError(JALVABEX.App.Controller.ErrorType.NetworkCommunication, null);
						yield break;
					}

					// ダウンロードしたファイルを保存
					try {
						// The new check file is saved only after caching succeeded. If caching
						// fails, the previous file stays (or was deleted by DeleteLocalData), so
						// the next Check compares against it again.
						SetLocalFile(localCheckFilePath, dlJson);
					}catch( System.Exception e ){
						Debug.LogError( "failed to save check file. " + e.Message );
						checkState = InitCheckState.FILE_ERROR;
						// Sets the stored asset version to 1. CheckSvninfo then sets needCheck
						// whenever the server reports a version above 1.
						AssetVer = 1;//reset
						JALVABEX.App.Controller.OnError(JALVABEX.App.Controller.ErrorType.Unknown, null);
						yield break;
					}

					//ドットネット上のがとれるのは、キャッシュチェックしてから
					JALVABEX.AssetBundle.AssetBundleManager.SetAssetBundleVersionList ();
					// サーバーから取得した値を設定
					SetNetworkConst (dlJson);

					Debug.Log("AssetBundleManager.InitCheck() : checkState = AssetBundleConst.CHECK_STATE.FILE_SAVED");
					
					// FINISHED is set only after the file is saved and the server settings are
					// applied.
					checkState = InitCheckState.FINISHED;
				}
			}
		}

		//========================================================================
		// CreateCache()の待ち時間を減らすために、アセットバンドルのバージョンを1個ずつ作る
		//========================================================================
		static IEnumerator CacheAllAssetBundle( string localJson, string dlJson )
		{
			Debug.Log("CacheAllAssetBundle Start");

			// Maps each filename in the saved check file to [version, crc]. If a filename appears
			// twice, the later entry wins.
			Dictionary<string, List<string>> tmpLocalAbVerDict = new Dictionary<string, List<string>>();
			// Filenames whose version or crc differ from the saved file. A bundle that is only
			// missing from Unity's cache is not listed here.
			List<string> oldVersionFileList = new List<string>();
			// False on a first run, meaning no saved file. The sound handling below then treats
			// every downloaded bundle as new.
			bool isOldVersionFile = true;

			IDictionary tmpDlDict = MiniJSON.Json.Deserialize( dlJson ) as IDictionary;
			//アプリバージョン
			IDictionary apkInfo = (tmpDlDict.Contains ("apk_info"))? tmpDlDict ["apk_info"] as IDictionary: null;
			int assetver = 0;
			if ( apkInfo == null ) {
				Debug.LogError ("Failed to download check json. url:" + CheckUrl);
				yield break;
			}
			assetver = GetAssetVerFromDict (tmpDlDict);
			// 0 means the version could not be read, and 1 is logged as maintenance. Both exit
			// without setting CACHED, so Check reports an error.
			if (assetver == 0) {
				Debug.LogError("Failed to download check json. wrong format. no assetver");
				yield break;
			} else if (assetver == 1) {
				Debug.LogError ("Maintenance.");
				yield break;
			}
			
			abTotalNum = 0;
			//キャッシュされた状態が見たい
			yield return null;
			if (localJson.Length > 0) {
				var tmpLocalDict = MiniJSON.Json.Deserialize (localJson) as IDictionary;
				if (tmpLocalDict == null) {
					Debug.Log ("tmpLocalDict is empty. localJson:" + localJson);
				} else {
					foreach (IDictionary ab in tmpLocalDict ["asset_data"] as IList) {
						string k = (string)ab ["filename"];
						string v = (string)ab ["version"];
						// A missing crc becomes an empty string on both the local and the server
						// side, so two entries without crc compare as equal.
						string crc = (ab.Contains ("crc")) ? (string)ab ["crc"] : string.Empty;

						var tmpList = new List<string> ();
						tmpList.Add (v);
						tmpList.Add (crc);

						if (tmpLocalAbVerDict.ContainsKey (k)) {
							tmpLocalAbVerDict [k] = tmpList;
						} else {
							tmpLocalAbVerDict.Add (k, tmpList);
						}
					}
				}
				if (tmpDlDict == null) {
					Debug.Log ("tmpDlDict is empty. dlJson:" + dlJson);
				} else {
					foreach (IDictionary ab in tmpDlDict ["asset_data"] as IList) {
						string k = (string)ab ["filename"];
						string v = (string)ab ["version"];
						string crc = (ab.Contains ("crc")) ? (string)ab ["crc"] : string.Empty;

						//サーバーと同じcrcかをチェック
						if (!tmpLocalAbVerDict.ContainsKey (k) || tmpLocalAbVerDict [k] [0] != v || tmpLocalAbVerDict [k] [1] != crc || !Caching.IsVersionCached (k, int.Parse (v))) {
							tmpCacheList.Add (ab);
							//バージョン or crcが異なっていたら
							if (!tmpLocalAbVerDict.ContainsKey (k) || tmpLocalAbVerDict [k] [0] != v || tmpLocalAbVerDict [k] [1] != crc) {
								oldVersionFileList.Add (k);
							}
						}
					}
				}
			}else{
				//キャッシュのないユーザーの場合はすべてが新しいファイル
				isOldVersionFile = false;
				// On a first run the server's whole asset_data list is used as the candidate list.
				tmpCacheList = (tmpDlDict.Contains ("asset_data"))
					? tmpDlDict ["asset_data"] as IList
					: null;
			}

			if( tmpCacheList != null && tmpCacheList.Count > 0 ){
				foreach (IDictionary ab in tmpCacheList) {
					//PC起動時にキャッシュしておくべきかどうか
					//trueなら起動時にキャッシュするので、それが終わってからアプリ起動
					//falseならアプリ起動してから画像ダウンロード
					bool isCacheOnTitle = (bool) ab ["is_cache_on_title"];
					if (!isCacheOnTitle) {
						continue;
					}

					// Only entries whose is_cache_on_title is true are counted in abTotalNum and
					// downloaded in this pass.
					abCacheList.Add (ab);
					abTotalNum++;
				}
			}

			abDownloadedNum = 0;
			Debug.Log("CacheAllAssetBundle abTotalNum:" + abTotalNum);
			if (abTotalNum > 0) {
				// CACHEING is set only when there is something to download. With zero entries the
				// method goes straight to CACHED.
				checkState = JALVABEX.Core.InitCheck.InitCheckState.CACHEING;
				foreach (IDictionary ab in abCacheList) {

					// 進捗率取得は0.1秒毎にする
					float intervalTime = 0.0f;
					string filename = (string)ab ["filename"];
					// The extension is added when missing, e.g. "chara01" becomes
					// "chara01.unity3d", before the path is looked up.
					if( !filename.EndsWith(".unity3d") ){
						filename = filename + ".unity3d";
					}
					string url = JALVABEX.AssetBundle.AssetBundleManager.BaseUrl + JALVABEX.AssetBundle.AssetBundleManager.GetPathByFilename( filename );
					int version = int.Parse((string)ab ["version"]);
					// When no crc is given, the string "false" is passed to Request, unlike the
					// empty-string default used in the comparison above.
					string crc = (ab.Contains ("crc"))
								? (string)ab ["crc"]
								: "false";
					abDownloadFileName = Path.GetFileName(url);
					// キャッシュバージョンを考慮
					IEnumerator requestRoutine = JALVABEX.AssetBundle.AssetBundleManager.Request( url , AB_DOWNLOAD_TIMEOUT_LOADER, version, crc );
					while( requestRoutine.MoveNext() ){
						yield return null;
					}

					// Waits, sampling progress about every 0.1 seconds, for as long as the bundle
					// request reports Access.
					while( JALVABEX.AssetBundle.AssetBundleManager.CheckWwwAccessMode( url ) == JALVABEX.AssetBundle.AssetBundleConst.Status.Access ) {
						intervalTime += Time.deltaTime;
						if( intervalTime >= 0.1f ){
							abDownloadProgress = JALVABEX.AssetBundle.AssetBundleManager.GetProgress( url );
							intervalTime = 0.0f;
						}
						
						yield return null;
					}

					if( JALVABEX.AssetBundle.AssetBundleManager.CheckWwwAccessMode( url ) == JALVABEX.AssetBundle.AssetBundleConst.Status.Finished ) {
						Debug.Log("CacheAllAssetBundle url:" + url + " version:" + version);

						bool isSuccess = true;
						// Sound handling runs only for new or changed bundles, not for ones merely
						// re-fetched into the cache. The extension is stripped so the URL matches
						// the plain filenames in oldVersionFileList.
						if( !isOldVersionFile || oldVersionFileList.Contains(Path.GetFileNameWithoutExtension(url)) ){
							if( JALVABEX.AssetBundle.SoundAssetBundleManager.IsSoundAssetBundle( url ) ){
								needSoundAddTable = true;
								// DNSound is ended when its status is not 0, before any sound data
								// is unpacked.
								if(DNSound.GetSystemStatus() != 0) {
									Debug.Log("End sound system.");
									int ret = DNSound.End();
									Debug.Log("DNSound.End() return:"+ret.ToString());
								}
								// Table bundles (".sdt.unity3d") decide isSuccess through
								// UnpackTableFile. Other sound bundles are unpacked by a
								// coroutine, and isSuccess stays true.
								if( url.EndsWith(".sdt.unity3d") ){
									Debug.Log("Unpack sound table " + url );
									isSuccess = JALVABEX.AssetBundle.SoundAssetBundleManager.UnpackTableFile(url);
								}else{
									Debug.Log("UnpackSound " + url );
									IEnumerator unpackRoutine = JALVABEX.AssetBundle.SoundAssetBundleManager.UnpackSound(JALVABEX.AssetBundle.AssetBundleManager.GetAssetBundle(url));
									while( unpackRoutine.MoveNext() ){
										yield return null;
									}
								}
							}
						}

						// On success the request is released and the loop moves to the next
						// bundle. Anything else falls through to the cleanup below.
						if(isSuccess) {
							abDownloadedNum++;
							JALVABEX.AssetBundle.AssetBundleManager.ResetRequest( url );
							yield return null;
							continue;
						}
					}

					// A finished bundle whose table unpack failed matches neither Error nor
					// TimeOut here, so it skips OnError but still runs the cleanup and stops the
					// loop.
					if( JALVABEX.AssetBundle.AssetBundleManager.CheckWwwAccessMode( url ) == JALVABEX.AssetBundle.AssetBundleConst.Status.Error ) {
						WWW www = JALVABEX.AssetBundle.AssetBundleManager.GetWwwData( url );
						Debug.LogError( "[Error] CacheAllAssetBundle url:" + url + " version:" + version + " error:" + www.error );
						// The failed bundle's cache entry is deleted before the error is reported.
						IEnumerator deleteCacheRoutine = JALVABEX.AssetBundle.AssetBundleManager.DeleteCache(url, 0);
						while( deleteCacheRoutine.MoveNext() ){
							yield return null;
						}
						JALVABEX.App.Controller.OnError(JALVABEX.App.Controller.ErrorType.NetworkCommunication, null);
					}else if( JALVABEX.AssetBundle.AssetBundleManager.CheckWwwAccessMode( url ) == JALVABEX.AssetBundle.AssetBundleConst.Status.TimeOut ) {
						Debug.LogError( "[Timeout] CacheAllAssetBundle url:" + url + " version:" + version );
						JALVABEX.App.Controller.OnError(JALVABEX.App.Controller.ErrorType.NetworkTimeOut, null);
					}

					// Any failure clears the saved check file and sets AssetVer to 0, so the next
					// Check starts as a first run and re-evaluates every bundle.
					IEnumerator deleteLocalRoutine = DeleteLocalData(false);
					while( deleteLocalRoutine.MoveNext() ){
						yield return null;
					}
					JALVABEX.AssetBundle.AssetBundleManager.ResetRequest( url );
					yield break;
				}
			}

			// AssetVer is updated to the server's version only after every selected bundle was
			// cached successfully.
			checkState = InitCheckState.CACHED;
			AssetVer = assetver;
			Debug.Log("CacheAllAssetBundle checkState = AssetBundleConst.CHECK_STATE.CACHE_CREATED");
		}

		public static string GetLocalCheckFile()
		{
			// Returns an empty string when the file is missing or cannot be read.
			return GetLocalFile (localCheckFilePath);
		}

		private static void SetNetworkConst( string checkJson )
		{
			// Every key is optional, and only keys that are present overwrite the current
			// NetworkManager, AssetBundleManager, Settings or SystemData values.
			Debug.Log ("SetNetworkConst( " + checkJson + " )");
			if (checkJson == null) {
				return;
			}
			var tmpDlDict = MiniJSON.Json.Deserialize (checkJson) as IDictionary;
			// FQDNをセットする
			if (tmpDlDict != null && tmpDlDict.Contains ("fqdn")) {
				Debug.Log ("set FQDN : " + (string)tmpDlDict ["fqdn"]);
				NetworkManager.FQDN = (string)tmpDlDict ["fqdn"];
			}
			// SFQDNをセットする
			if (tmpDlDict != null && tmpDlDict.Contains ("ssl_base_url")) {
				Debug.Log ("set SFQDN : " + (string)tmpDlDict ["ssl_base_url"]);
				NetworkManager.SFQDN = (string)tmpDlDict ["ssl_base_url"];
			}
			// アセットバンドルダウンロードURLをセットする
			if (tmpDlDict != null && tmpDlDict.Contains ("asset_base_url")) {
				Debug.Log ("set AssetBundleManager.BaseUrl : " + (string)tmpDlDict ["asset_base_url"]);
				JALVABEX.AssetBundle.AssetBundleManager.BaseUrl = (string)tmpDlDict ["asset_base_url"];
			}

			//アプリバージョンを考慮する為に apk_verstion or resource list verstion のみ見る
			var apkInfo = (tmpDlDict.Contains ("apk_info")) ? tmpDlDict ["apk_info"] as IDictionary : null;

			if (apkInfo != null && apkInfo.Contains ("ad_enable")) {
				Settings.setAdEnable ((string)apkInfo ["ad_enable"]);
			}

			if (apkInfo != null && apkInfo.Contains ("apkver")) {
				SystemData.MinAppVersion = (string)apkInfo ["apkver"];
			}

			// This only ever sets NeedUpdate to true; nothing in this method sets it back to
			// false.
			if (apkInfo != null && apkInfo.Contains ("need_versionup") && (string)apkInfo ["need_versionup"] == "true") {
				SystemData.NeedUpdate = true;
			}

			// Applied only when the value is a JSON boolean and the app controller reports that it
			// is available.
			if (apkInfo != null && apkInfo.Contains ("sf_invalidate_cache") && apkInfo ["sf_invalidate_cache"] is bool 
				&& JALVABEX.App.Controller.IsAvailable ) {
				JALVABEX.App.Controller.SwfCamera.InvalidateCache = (bool) apkInfo ["sf_invalidate_cache"];
			}
		}

		//========================================================================
		// ファイルを読み込んで、utf8にしてリターン
		//========================================================================
		public static string GetLocalFile(string path)
		{
			Debug.Log("GetLocalFile:" + path);
			// Missing files and read errors both yield an empty string, so callers cannot tell
			// them apart from an empty file.
			string ret = string.Empty;
			if( !File.Exists( path ) ){
				Debug.Log("GetLocalFile : no " + path);
				return ret;
			}
			try {
				ret = File.ReadAllText( path );
			}catch( System.Exception e ){
				Debug.Log("GetLocalCheckFilePath error:" + e.Message);
			}
			
			return ret;
		}

		//========================================================================
		// ファイルの保存
		//========================================================================
		static void SetLocalFile(string path, string text)
		{
			Debug.Log("SetLocalFile : "+path);
			
			// Creates the storage directory rather than the directory of the given path. Both
			// paths written by this class sit directly inside that storage directory.
			if( !Directory.Exists(StoragePath()) )
				Directory.CreateDirectory(StoragePath());
			
			// Exceptions from writing are not caught here; both callers wrap this call in
			// try/catch.
			File.WriteAllText(path, text);
		}

		//========================================================================
		// ローカルデータの削除
		//========================================================================
		 public static IEnumerator DeleteLocalData( bool isDeleteAllCache = false )
		{
			// Stays true while this coroutine runs, so other code can poll IsDeleteLocalData to
			// see a deletion is in progress.
			isDeleteLocalData = true;

			Debug.Log("DeleteLocalData isDeleteAllCache:"+isDeleteAllCache.ToString());

			// Resetting the stored version to 0 and removing the check file makes the next Init or
			// Check behave as a first run.
			AssetVer = 0;
			if (File.Exists(localCheckFilePath))
				File.Delete(localCheckFilePath);

			// Only a full deletion clears the asset bundle cache and the sound data as well;
			// CacheAllAssetBundle calls this with false.
			if (isDeleteAllCache) {
				JALVABEX.AssetBundle.AssetBundleManager.DeleteAllCache ();

				IEnumerator deleteSoundRoutine = JALVABEX.AssetBundle.SoundAssetBundleManager.DeleteSoundData();
				while( deleteSoundRoutine.MoveNext() ){
					yield return null;
				}
			}

			isDeleteLocalData = false;
		}
		
	}
}
