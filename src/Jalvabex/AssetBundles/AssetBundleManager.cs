using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Jalvabex.Core;


/// <summary>
/// AssetBundle管理クラス
/// </summary>
namespace Jalvabex.AssetBundles
{
	/// <summary>
	/// AssetBundleのリクエストを管理する
	/// </summary>
	public static class AssetBundleManager
	{
		/// <summary>
		/// リクエストの状態 (None: nothing has been requested under the name)
		/// </summary>
		public enum Status {
			None	= -10,		// リクエストなし.
			Error	= -9,		// エラー発生.
			TimeOut	=	-1,		// タイムアウト.
			NoAccess =	0,		// アクセスしていない.
			Access	=	1,		// アクセス中.
			Finished =	2		// アクセス終了
		}

		/// <summary>
		/// 読み込み状態 (older names of the states GetStatus returns)
		/// </summary>
		public static class LOAD_STATUS {
			public const Status NOT_EXIST = Status.None;
		}

		/// <summary>
		/// AssetBundle取得情報を保持する
		/// </summary>
		private class AssetBundleRef
		{
			/// <summary>
			/// mode is the key the ref is stored under, and fileName, taken from the URL, is the
			/// key into the per-file dictionaries.
			/// </summary>
			public string mode;
			public string url;
			public int version;
			public int timeOut;
			public string crc;
			public string fileName;
			//-- WWWが完了したものをキープっしておくアセットバンドル
			public UnityEngine.AssetBundle assetBundle;
			
			/// <summary>
			/// A new ref starts as Access; only GetAssetBundle and the finished-file branch of
			/// Request set it to Finished.
			/// </summary>
			public Status status = Status.Access;
			
			public AssetBundleRef (string strModeIn, string strUrlIn, int intVersionIn, int intTimeOutIn, string strCrcIn)
			{
				mode = strModeIn;
				url = strUrlIn;
				version = intVersionIn;
				timeOut = intTimeOutIn;
				crc = strCrcIn;
				fileName = System.IO.Path.GetFileName (url);
			}
		}

		//-- パスとファイル名を変換するためのディレクトリリスト
		private static List<string> assetsDirList = new List<string> {
			"/img/",
			"/swf/",
			"/sound/"
		};
		//-- isbサイズからimgサイズに変換するためのリスト
		private static Dictionary<string, string> imgCardSizeConvertList = new Dictionary<string, string> {
			{"ll", "l"},
			{"ms", "m"},
			{"s", "m"}
		};

		/// <summary>
		/// Static initializers run in text order, so platform is set before baseUrl is built from
		/// it below.
		/// </summary>
		private static string platform = "android";
		/// <summary>
		/// Read from NetworkManager once, when the class is first used; UpdateBaseUrl or the
		/// BaseUrl setter replaces it.
		/// </summary>
		private static string baseUrl = GetBaseUrl ( );
		
		//-- AssetBundleの参照を保持する
		private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs = new Dictionary<string, AssetBundleRef> ( );
		//-- WWWによるバンドル取得リクエストを保持する
		private static Dictionary<string, float> connectTimes = new Dictionary<string, float> ( );
		//-- WWWの最終通信時間
		private static Dictionary<string, float> lastConnectTimes = new Dictionary<string, float> ( );
		//-- プログレス取得
		private static Dictionary<string, int> lastProgresses = new Dictionary<string, int> ( );
		//-- WWWのタイムアウト保持する
		private static Dictionary<string, int> customTimeOuts = new Dictionary<string, int> ( );
		//-- WWWの通信結果を保持する
		private static Dictionary<string, Status> accessModes = new Dictionary<string, Status> ( );
		//-- WWWデータのキャッシュ
		private static Dictionary<string, WWW> wwwObjects = new Dictionary<string, WWW> ( );
		//-- アセットバンドルのバージョンリストを保持する
		private static Dictionary<string, List<string>> assetBundleVersionList = new Dictionary<string, List<string>> ( );
		//-- アセットバンドルのバージョンリストが保持済みか
		private static bool isAssetBundleVersionList = false;


		/// <summary>
		/// プラットフォームを取得する
		/// </summary>
		/// <value>プラットフォーム文字列('ios' or 'android')</value>
		public static string Platform
		{
			get {
				return platform;
			}
		}



		/// <summary>
		/// ベースURLを取得する
		/// </summary>
		public static string BaseUrl
		{
			get
			{
				return baseUrl;
			}
			set
			{
				baseUrl = value;
			}
		}


		private static string GetBaseUrl ( )
		{
			// While platform is 'android', the result is the server base followed by
			// 'app_assets/android_u/'.
			return NetworkManager.GetBaseServer ( false ) + "app_assets/" + platform + "_u/";
		}
		
		/// <summary>
		/// このクラスが目的にしているパスが更新されたかどうかをチェックします。
		/// <para>チェックが入った場合 "BaseUrl"プロパティを再生成します</para>
		/// </summary>
		public static void UpdateBaseUrl ( )
		{
			BaseUrl = GetBaseUrl ( );
		}


		/// <summary>
		/// AssetBundleRefリストを取得する
		/// </summary>
		/// <returns>文字列のリスト</returns>
		public static List<string> GetAbRefList ( )
		{
			var listData = new List<string> ( );;
			
			if (dictAssetBundleRefs.Count == 0)
				return listData;
			
			// Each ref is listed as its file name followed by ' status:' and its status name.
			foreach (KeyValuePair<string, AssetBundleRef> entry in dictAssetBundleRefs)
			{
				string strRet = entry.Value.fileName + " status:" + entry.Value.status.ToString ( );
				listData.Add (strRet);
			}
			return listData;
		}




		/// <summary>
		/// WWWObjects数を取得する
		/// </summary>
		/// <returns>The www object number.</returns>
		public static int GetWwwObjectNum ( )
		{
			return wwwObjects.Count;
		}
		
		/// <summary>
		/// dictAssetBundleRefs数を取得する
		/// </summary>
		/// <returns>The www object number.</returns>
		public static int GetDictAssetBundleRefNum ( )
		{
			return dictAssetBundleRefs.Count;
		}


		/// <summary>
		/// アセットバージョンリストを返却する
		/// </summary>
		public static Dictionary<string, List<string>> AssetBundleVersionList
		{
			get {
				return assetBundleVersionList;
			}
		}

		/// <summary>
		///　アセットバージョンリストを持っているかどうかのフラグ
		/// </summary>
		public static bool IsAssetBundleVersionList
		{
			get {
				return isAssetBundleVersionList;
			}
		}

		
		/// <summary>
		/// AssetBundleぉリクエストする
		/// </summary>
		/// <param name="mode">モード（パラレルロード時の結果取得キーになる）<para>'Path.GetFileName()' を指定しないとエラーを返す</para></param>
		/// <param name="url">取得するバンドルのURL</param>
		/// <param name="timeOut">タイムアウト（秒）</param>
		/// <param name="version">バージョン名</param>
		/// <param name="crc">CRC文字列</param>
		public static IEnumerator Request (string mode, string url, int timeOut = 300, int version = 0, string crc = "")
		{
			// The mode may not contain a directory separator, because GetStatus and the other
			// lookups rebuild the key with Path.GetFileName.
			if (mode != Path.GetFileName (mode))
			{
				Debug.LogError ("ABM: Invalide character in mode. Cannot use any directory separator characters. mode:" + mode);
				yield break;
			}
			
			if (string.IsNullOrEmpty (url))
			{
				Debug.LogError ("ABM: Invalid url. url:" + url);
				yield break;
			}
			
			string fileName = Path.GetFileName (url);
			// A version-list entry holds the version and, if present, the CRC. A caller's non-zero
			// version wins, and the list's CRC is used only when crc is empty.
			List<string> assetInfo = GetAssetBundleInfo (url);
			int ver = version;
			string strCrc = crc;
			if (assetInfo != null && assetInfo.Count > 0)
			{
				ver = version == 0 ? int.Parse (assetInfo[0]) : version;
				if (strCrc == string.Empty && assetInfo.Count >= 2)
				{
					strCrc = assetInfo[1];
				}
			}
			
			// With no version from either side the file is marked Error without adding a ref, so
			// GetStatus for this mode still returns None.
			if (ver == 0)
			{
				Debug.LogError ("ABM: Invalid version. LoadFromCacheOrDownload url:" + url
				                      + ", ver:" + ver + ", crc:" + strCrc);
				accessModes[fileName] = Status.Error;
				yield break;
			}
			
			Debug.Log ("ABM: Request mode:" + mode + " url:" + url
			                    + ", ver:" + ver + ", crc:" + strCrc);
			
			// A file that already has a state is joined rather than downloaded again.
			if (accessModes.ContainsKey (fileName) && accessModes[fileName] != Status.None)
			{
				if (accessModes[fileName] == Status.Finished)
				{
					if (!dictAssetBundleRefs.ContainsKey (mode))
					{
						dictAssetBundleRefs.Add (mode, new AssetBundleRef (mode, url, ver, timeOut, strCrc));
					}
					// A file already finished gives this ref its bundle at once from the existing
					// WWW and returns without a new download.
					dictAssetBundleRefs[mode].assetBundle = wwwObjects[fileName].assetBundle.mainAsset as UnityEngine.AssetBundle;
					dictAssetBundleRefs[mode].status = Status.Finished;
					Debug.Log ("ABM: new AssetBundleRef. " + mode + ", " + url
					                    + ", " + ver + ", " + timeOut + ", " + strCrc + " status:" + dictAssetBundleRefs[mode].status);
					yield break;
				}
				else if (accessModes[fileName] == Status.Access)
				{
					// A download in progress only gains this ref and its timeout; the shared WWW
					// serves it.
					if (!dictAssetBundleRefs.ContainsKey (mode))
					{
						dictAssetBundleRefs.Add (mode, new AssetBundleRef (mode, url, ver, timeOut, strCrc));
						SetTimeOut (mode, timeOut);
					}
					Debug.Log ("ABM: new AssetBundleRef. " + mode + ", " + url
					                    + ", " + ver + ", " + timeOut + ", " + strCrc + " status:" + dictAssetBundleRefs[mode].status);
					if (wwwObjects.ContainsKey (fileName) && wwwObjects[fileName] != null)
					{
						yield break;
					}
				}
				else
				{
					// Error, TimeOut or NoAccess stops here without starting a download.
					Debug.LogWarning ("ABM: Failed to download asset bundle. url:" + url
					                           + ", ver:" + ver + ", crc:" + strCrc);
					yield break;
				}
			}
			else
			{
				// A new file is set to Access before the first yield, so another Request for the
				// same file in the meantime takes the joining branch.
				accessModes[fileName] = Status.Access;
				dictAssetBundleRefs.Add (mode, new AssetBundleRef (mode, url, ver, timeOut, strCrc));
			}
			
			while (!Caching.ready)
			{
				yield return null;
			}

			// Checked again after the wait, because another Request for the same file may have
			// created the WWW meanwhile; there is no yield between this check and the WWW creation
			// below.
			if (wwwObjects.ContainsKey (fileName) && wwwObjects[fileName] != null)
			{
				yield break;
			}

			wwwObjects[fileName] = null;
			// A CRC string of 'false' or an empty one downloads without a CRC check; any other is
			// read as hex, so '1A2B' becomes 6699.
			if (!string.IsNullOrEmpty (strCrc) && strCrc != "false")
			{
				uint crcUint = Convert.ToUInt32 (strCrc, 16);
				wwwObjects[fileName] = WWW.LoadFromCacheOrDownload (url, ver, crcUint);
			}
			else
			{
				wwwObjects[fileName] = WWW.LoadFromCacheOrDownload (url, ver);
			}
		
			// connectTimes marks the start that the timeout is measured from; lastConnectTimes and
			// lastProgresses start here for the progress tracking in GetStatus.
			connectTimes[fileName] = Time.realtimeSinceStartup;
			lastConnectTimes[fileName] = Time.realtimeSinceStartup;
			lastProgresses[fileName] = 0;
			
			// mode has no separators, so SetTimeOut's Path.GetFileName returns it unchanged and
			// finds the ref added above.
			SetTimeOut (mode, timeOut);
			Debug.Log ("ABM: new AssetBundleRef. " + mode + ", " + url
			                    + ", " + ver + ", " + timeOut + ", " + strCrc);
		}
		
		/// <summary>
		/// AssetBundleのリクエストを要求する
		/// <para>The file name of url is the name GetStatus, GetAssetBundle and Release take.</para>
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="timeOut">タイムアウト</param>
		/// <param name="crc">CRC ("false" skips the check; empty takes the version list's)</param>
		public static void Request (string url, int timeOut = 300, string crc = "")
		{
			// A bundle the version list does not hold yet (the first check caches the title's
			// bundles before it saves the list) is requested as version 1; its crc decides.
			int version = GetAssetBundleInfo (url).Count > 0 ? 0 : 1;
			IEnumerator request = Request (Path.GetFileName (url), url, timeOut, version, crc);
			// The steps run at once: the request waits only while the cache is not ready.
			while (request.MoveNext ( ))
			{
			}
		}


		/// <summary>
		/// WWWの通信結果を確認する
		/// </summary>
		/// <returns>通信結果 (None when nothing was requested under the name)</returns>
		/// <param name="url">URL</param>
		public static Status GetStatus (string url)
		{
			// A ref whose status has left Access is answered from the ref; otherwise the shared
			// per-file state is checked and advanced here.
			string mode = Path.GetFileName (url);
			if (!dictAssetBundleRefs.ContainsKey (mode))
			{
				return Status.None;
			}
			
			if (dictAssetBundleRefs[mode].status != Status.Access)
			{
				Debug.Log ("ABM: GetStatus dictAssetBundleRefs[" + mode + "] " + dictAssetBundleRefs[mode].status);
				return dictAssetBundleRefs[mode].status;
			}
			
			string fileName = dictAssetBundleRefs[mode].fileName;
			
			// A ref with no per-file state is reported as NoAccess.
			if (!accessModes.ContainsKey (fileName))
			{
				accessModes[fileName] = Status.NoAccess;
			}
			else if (wwwObjects.ContainsKey (fileName) && wwwObjects[fileName] != null && wwwObjects[fileName].isDone && accessModes[fileName] == Status.Access)
			{
				// A done WWW becomes Finished with no error and Error otherwise; every ref on the
				// file sees the change.
				if (wwwObjects[fileName].error == null)
				{
					accessModes[fileName] = Status.Finished;
				}
				else
				{
					accessModes[fileName] = Status.Error;
				}
			}
			else if (wwwObjects.ContainsKey (fileName) && wwwObjects[fileName] != null && !wwwObjects[fileName].isDone && accessModes[fileName] == Status.Access)
			{
				// Progress is compared in whole percent, and a change refreshes lastConnectTimes.
				if (lastProgresses.ContainsKey (fileName) && lastProgresses[fileName] != GetProgress (mode))
				{
					lastConnectTimes[fileName] = Time.realtimeSinceStartup;
				}
				lastProgresses[fileName] = GetProgress (mode);
				
				if (!connectTimes.ContainsKey (fileName))
				{
					connectTimes[fileName] = Time.realtimeSinceStartup;
				}
				
				// The timeout counts from the start of the download, not from the last progress
				// change. A download started at 10.0 s with a 300 s timeout turns TimeOut once
				// realtimeSinceStartup passes 310.0.
				if (connectTimes[fileName] + GetTimeOut (mode) < Time.realtimeSinceStartup)
				{
					accessModes[fileName] = Status.TimeOut;
				}
			}
			
			if (accessModes[fileName] != Status.Access)
			{
				string strDebug = "ABM: GetStatus " + mode + " " + accessModes[fileName];
				if (accessModes[fileName] == Status.Error)
					strDebug = strDebug + " Error " + wwwObjects[fileName].error;
				Debug.Log (strDebug);
			}
			
			return accessModes[fileName];
		}


		/// <summary>
		/// WWWが終了しているか
		/// </summary>
		/// <returns>終了していたらtrue/未終了OR存在していないならfalse</returns>
		/// <param name="url">URL</param>
		public static bool IsWwwFinished (string url)
		{
			string mode = Path.GetFileName (url);
			GetStatus (mode);
			// This throws if the URL was never requested, because GetStatus adds no
			// reference.
			string fileName = dictAssetBundleRefs[mode].fileName;
			return accessModes[fileName] == Status.Finished;
		}


		/// <summary>
		/// 取得したWww情報を返却する
		/// </summary>
		/// <returns>WWW情報</returns>
		/// <param name="url">URL</param>
		public static WWW GetWwwData (string url)
		{
			// The URL must already have been requested: the dictionary indexer throws
			// KeyNotFoundException for an unknown mode.
			string mode = Path.GetFileName (url);
			string fileName = dictAssetBundleRefs[mode].fileName;
			return wwwObjects.ContainsKey (fileName) ? wwwObjects[fileName] : null;
		}


		/// <summary>
		/// assetBundleを取得する
		/// </summary>
		/// <returns>assetBundle</returns>
		/// <param name="url">URL</param>
		public static UnityEngine.AssetBundle GetAssetBundle (string url)
		{
			string mode = Path.GetFileName (url);
			if (dictAssetBundleRefs == null || !dictAssetBundleRefs.ContainsKey (mode))
			{
				Debug.LogWarning ("ABM: failed to get AssetBundle. dictAssetBundleRefs is null. " + mode);
				return null;
			}
			
			// A bundle already taken out for this ref is returned as is.
			if (dictAssetBundleRefs[mode].assetBundle != null)
			{
				Debug.Log ("ABM: dictAssetBundleRefs[" + mode + "] exists.");
				return dictAssetBundleRefs[mode].assetBundle;
			}
			
			string fileName = dictAssetBundleRefs[mode].fileName;
			
			// Otherwise the bundle is read from the shared WWW and stored, with Finished status,
			// on every ref of the same file, so those refs share one bundle.
			UnityEngine.AssetBundle assetBundle = wwwObjects.ContainsKey (fileName) ? wwwObjects[fileName].assetBundle : null;
			if (assetBundle == null)
			{
				Debug.LogWarning ("ABM: wwwObjects [" + fileName + "].assetBundle is null.");
			}
			
			foreach (KeyValuePair<string, AssetBundleRef> entry in dictAssetBundleRefs)
			{
				if (entry.Value.fileName == fileName)
				{
					Debug.Log ("ABM: Set AssetBundle to dictAssetBundleRefs[" + entry.Key + "] " + entry.Value.fileName);
					dictAssetBundleRefs[entry.Key].assetBundle = assetBundle;
					dictAssetBundleRefs[entry.Key].status = Status.Finished;
				}
			}
			return assetBundle;
		}


		/// <summary>
		/// AssetBundleのリクエストをリセットする
		/// <para>再度AssetBundleの取得をさせたいパスに対してコールバックする必要がある</para>
		/// </summary>
		/// <param name="url">URL</param>
		public static void Release (string url)
		{
			string mode = Path.GetFileName (url);
			string fileName = string.Empty;
			// A mode that was never requested changes nothing and is only logged.
			if (dictAssetBundleRefs.ContainsKey (mode))
			{
				fileName = dictAssetBundleRefs[mode].fileName;
				// The per-file state and the bundle are freed only when no other mode still refers
				// to the same file; otherwise only this ref is removed and the shared download
				// remains.
				bool keyFlag = false;
				foreach (KeyValuePair<string, AssetBundleRef> entry in dictAssetBundleRefs)
				{
					if (entry.Value.mode != mode && entry.Value.fileName == fileName)
					{
						keyFlag = true;
						break;
					}
				}

				if (!keyFlag)
				{
					if (wwwObjects.ContainsKey (fileName))
					{
						wwwObjects[fileName].Dispose ( );
					}
					wwwObjects.Remove (fileName);
					accessModes.Remove (fileName);
					connectTimes.Remove (fileName);
					lastConnectTimes.Remove (fileName);
					lastProgresses.Remove (fileName);
					customTimeOuts.Remove (fileName);
					
					// Unload(false) frees the bundle but keeps the assets already loaded from it.
					if (dictAssetBundleRefs[mode].assetBundle != null)
					{
						dictAssetBundleRefs[mode].assetBundle.Unload (false);
					}
				}

				dictAssetBundleRefs.Remove (mode);
			}
			
			Debug.Log ("ABM: AssetBundle.Release. " + mode + " " + fileName);
		}


		/// <summary>
		/// AssetBundleのリクエストを全て初期化する
		/// </summary>
		public static void ReleaseAll ( )
		{
			// As Release does for each, the bundles taken out are unloaded (their loaded assets stay).
			foreach (AssetBundleRef abRef in dictAssetBundleRefs.Values)
			{
				if (abRef.assetBundle != null)
				{
					abRef.assetBundle.Unload (false);
				}
			}
			// Every WWW is disposed and all per-file and per-mode state is cleared; the version
			// list and BaseUrl are kept.
			foreach (WWW www in wwwObjects.Values)
			{
				www.Dispose ( );
			}
			wwwObjects.Clear ( );
			accessModes.Clear ( );
			connectTimes.Clear ( );
			lastConnectTimes.Clear ( );
			lastProgresses.Clear ( );
			customTimeOuts.Clear ( );
			dictAssetBundleRefs.Clear ( );
		}


		/// <summary>
		/// URL毎にタイムアウト時間を設定する
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="timeOut">タイムアウト</param>
		public static void SetTimeOut (string url, int timeOut)
		{
			// Stores the timeout both on the ref and per file. GetTimeOut reads the per-file
			// value, so when several modes share a file, the last one set applies to all of them.
			string mode = Path.GetFileName (url);
			if (!dictAssetBundleRefs.ContainsKey (mode))
			{
				Debug.LogWarning ("ABM: Failed to set time out. mode:" + mode);
				return;
			}
			
			string fileName = dictAssetBundleRefs[mode].fileName;
			customTimeOuts[fileName] = timeOut;
			dictAssetBundleRefs[mode].timeOut = timeOut;
		}


		/// <summary>
		/// URL毎にタイムアウト時間を取得する
		/// </summary>
		/// <returns>タイムアウト</returns>
		/// <param name="url">URL</param>
		public static int GetTimeOut (string url)
		{
			// Falls back to 60 seconds when the mode is unknown or no timeout was set for its
			// file.
			string mode = Path.GetFileName (url);
			if (!dictAssetBundleRefs.ContainsKey (mode))
			{
				Debug.LogWarning ("ABM: Failed to get time out. mode:" + mode);
				return 60;
			}
			
			string fileName = dictAssetBundleRefs[mode].fileName;
			
			int timeOut;
			if (!customTimeOuts.TryGetValue (fileName, out timeOut))
			{
				timeOut = 60;
			}
			return timeOut;
		}


		/// <summary>
		/// WWWのキャッシュを削除する<para>
		/// WWWObject参照作成後に実行すること</para>
		/// </summary>
		/// <param name="url">URL</param>
		public static IEnumerator DeleteCache (string url, int version = 0)
		{
			Debug.Log ("ABM: DeleteCache start");
			while (!Caching.ready)
			{
				yield return null;
			}
			Debug.Log ("ABM: Caching.ready");
			
			// A version of 0 is looked up in the version list, and a file not in the list gives 0.
			int ver = version == 0 ? GetVersion (url) : version;
			// Loading with a deliberately wrong CRC of 1 makes the cached copy fail the check,
			// which evicts it; the WWW is disposed once it is done.
			using (WWW www = WWW.LoadFromCacheOrDownload (url, ver, 1))
			{
				yield return www;
				Debug.Log ("ABM: Delete cache using WWW.LoadFromCacheOrDownload with wrong crc. URL:" + url);
			}
		}


		/// <summary>
		/// キャッシュを全てクリーンアップする
		/// </summary>
		public static void DeleteAllCache ( )
		{
			Debug.Log ("ABM: Delete all cache.");
			Caching.CleanCache ( );
		}


		/// <summary>
		/// キャッシュフォルダ (downloaded bundle files and their .crc notes); made when first asked for
		/// </summary>
		public static string CachePath
		{
			get {
				string path = Path.Combine (Application.temporaryCachePath, "AssetBundles");
				Directory.CreateDirectory (path);
				return path;
			}
		}


		/// <summary>
		/// リクエストとキャッシュを全て削除する
		/// </summary>
		public static IEnumerator Clear ( )
		{
			// All requests are released and their WWWs disposed before Unity's cache is cleaned;
			// then the files directly in CachePath are deleted, leaving any subfolders.
			ReleaseAll ( );
			while (!Caching.ready)
			{
				yield return null;
			}
			DeleteAllCache ( );
			foreach (string file in Directory.GetFiles (CachePath))
			{
				File.Delete (file);
			}
		}


		/// <summary>
		/// Progress状態を取得する
		/// </summary>
		/// <returns>進捗状態</returns>
		/// <param name="url">URL</param>
		public static int GetProgress (string url)
		{
			string mode = Path.GetFileName (url);
			if (!dictAssetBundleRefs.ContainsKey (mode))
			{
				Debug.LogWarning ("ABM: Failed to get progress.");
				return -1;
			}

			string fileName = dictAssetBundleRefs[mode].fileName;
			// Progress is a truncated whole percent from 0 to 100, so 0.456 gives 45; -1 means the
			// mode or its WWW is unknown.
			return wwwObjects.ContainsKey (fileName) ? (int)(wwwObjects[fileName].progress * 100) : -1;
		}
		
		
		/// <summary>
		/// AssetBundleかどうかを判定する
		/// </summary>
		/// <returns><c>true</c>, 判定成功, <c>false</c> 判定失敗</returns>
		/// <param name="path">パス</param>
		public static bool IsAssetBundle (string path)
		{
			string filename = Path.GetFileNameWithoutExtension (path).IndexOf ("@") == -1 ? GetFilenameByUrl (path) : path;
			return GetVersion (filename) > 0;
		}


		/// <summary>
		/// アセットバージョンリストにあるバージョン番号を取得する
		/// </summary>
		/// <returns>バージョン番号文字列</returns>
		/// <param name="url">URL</param>
		private static int GetVersion (string url)
		{
			// Version-list keys are file names without their last extension; a missing file logs a
			// warning and gives version 0.
			string fileName = Path.GetFileNameWithoutExtension (url);
			if (!assetBundleVersionList.ContainsKey (fileName))
			{
				Debug.LogWarning ("ABM: " + fileName + " not found in asset version list");
				return 0;
			}
			
			return int.Parse (assetBundleVersionList[fileName][0]);
		}


		/// <summary>
		/// アセットバンドル情報を取得する
		/// </summary>
		/// <returns>The asset bundle info.</returns>
		/// <param name="url">URL</param>
		private static List<string> GetAssetBundleInfo (string url)
		{
			string fileName = Path.GetFileNameWithoutExtension (url);
			if (!assetBundleVersionList.ContainsKey (fileName))
			{
				Debug.LogWarning ("ABM: " + fileName + " not found in asset version list");
				// Unknown files get a fresh empty list, so callers can test Count without a null
				// check.
				return new List<string>();
			}
			
			return assetBundleVersionList[fileName];
		}


		/// <summary>
		/// AssetBundleのバージョンリストを設定する
		/// </summary>
		public static void SetAssetBundleVersionList ( )
		{
            // The string from InitCheck.GetLocalCheckFile is parsed as JSON text and its
            // 'asset_data' array is loaded; an empty string leaves the list untouched.
            string path = InitCheck.GetLocalCheckFile();
			if (path.Length > 0)
            {
                var dict = (IDictionary)MiniJSON.Json.Deserialize(path);
                SetAssetBundleVersionList((IList)dict["asset_data"]);
			}
		}

		/// <summary>
		/// AssetBundleのバージョンリストを設定する
		/// </summary>
		public static void SetAssetBundleVersionList (IList list)
		{
			// Each entry needs string 'filename' and 'version' fields and may carry 'crc'. The
			// entry with filename 'a', version '3' and crc '1A2B' stores ['3', '1A2B'] under 'a',
			// replacing any earlier entry for 'a' while other entries stay.
			if (list != null)
			{
				foreach (IDictionary data in list)
				{
					List<string> info = new List<string> ( );
					string fileName = (string)data["filename"];
					string strVer = (string)data["version"];
					info.Add (strVer);
					if (data.Contains ("crc"))
					{
						string strCrc = (string)data["crc"];
						info.Add (strCrc);
					}
					if (assetBundleVersionList.ContainsKey (fileName))
					{
						assetBundleVersionList[fileName] = info;
					}
					else
					{
						assetBundleVersionList.Add (fileName, info);
					}
				}
			}
			
			// The flag becomes true even when list is null.
			isAssetBundleVersionList = true;
		}


		/// <summary>
		/// ファイル名からアセットバンドルパスを返却する
		/// </summary>
		/// <param name="filename">ファイル名</param>
		/// <returns>パス</returns>
		public static string GetPathByFilename (string filename)
		{
			string path = filename.Replace ("@", "/");
			string retsetpath = Path.GetDirectoryName (path);
			path = retsetpath + "/" + filename;
			
			return path;
		}


		/// <summary>
		/// ファイル名からアセットバンドルのURLを返却する
		/// </summary>
		/// <param name="filename">ファイル名</param>
		/// <returns>URL (BaseUrl and the path GetPathByFilename gives)</returns>
		public static string GetUrlByFilename (string filename)
		{
			return BaseUrl + GetPathByFilename (filename);
		}
		
		
		/// <summary>
		/// パスからファイル名を返却する
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>ファイル名.unity3d</returns>
		public static string GetFilenameByUrl (string path)
		{
			// For an http URL, everything before the earliest '/img/', '/swf/' or '/sound/' is cut
			// together with that leading slash, so a URL ending in '/img/card/x_s.png' becomes
			// 'img/card/x_s.png'.
			if (path.StartsWith ("http"))
			{
				int index = 0;
				foreach (string dir in assetsDirList)
				{
					int dirIndex = path.IndexOf (dir);
					if (dirIndex > 0)
					{
						if (index == 0 || dirIndex < index)
						{
							index = dirIndex;
						}
					}
				}
				
				if (index > 0)
				{
					path = path.Replace (path.Substring (0, index + 1), string.Empty);
				}
			}
		
			// Card image sizes are mapped before naming: '_ll.png' becomes '_l.png', and '_ms.png'
			// and '_s.png' become '_m.png'. Only the first match is replaced.
			if (path.IndexOf ("img/card/") >= 0)
			{
				foreach (KeyValuePair<string, string> o in imgCardSizeConvertList)
				{
					string checkSize = "_" + o.Key + ".png";
					if (path.EndsWith (checkSize))
					{
						path = path.Replace (checkSize, "_" + o.Value + ".png");
						break;
					}
				}
			}
		
			// The remaining path is joined with '@' and given the '.unity3d' extension, the bundle
			// file name form that GetPathByFilename turns back into a path.
			string filename = path.Replace ("/", "@") + ".unity3d";
			
			return filename;
		}
	}
}
