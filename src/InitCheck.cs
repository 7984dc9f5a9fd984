/*
 * Downloads the server's check JSON and uses it to update network endpoints, app-version flags and
 * the set of asset bundles held in Unity's cache, exposing progress through static state that UI
 * code can poll. Init fetches the check data, applies endpoints and seeds the stored asset version
 * without downloading bundles. Check fetches it again, has CacheAllAssetBundle compare it with the
 * saved checkFile.json and pre-download changed bundles, and saves the new JSON only after every
 * one of them succeeded. CheckSvninfo compares a server version number with the stored one, and
 * all three coroutines start with ResetParam and share the counters, lists and request modes
 * declared below.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

/// <summary>
/// 初回チェック
/// 無音ダウンロード
/// </summary>
public static class InitCheck
{
	/// <summary>
	/// Passed to NetworkManager.SetTimeOut for both the check request and the svninfo request.
	/// </summary>
	private const int DEFAULT_TIMEOUT = 30;
	private const int AB_DOWNLOAD_TIMEOUT = 300;
	/// <summary>
	/// Passed to AssetBundleManager.Request for each bundle pre-downloaded in CacheAllAssetBundle.
	/// </summary>
	private const int AB_DOWNLOAD_TIMEOUT_LOADER = 600;

	/// <summary>
	/// Request-mode keys that tie a NetworkManager request to its later status, progress and WWW
	/// lookups; the check key is shared by Init and Check.
	/// </summary>
	private const string REQUEST_MODE_CHECK = "InitCheck_Check";
	private const string REQUEST_MODE_SVNINFO = "InitCheck_Svninfo";
	private const string DATA_STORAGE_DIR = "data";
	/// <summary>
	/// Earlier location of the check file under the temporary cache; Init moves a file found here
	/// to the persistent path.
	/// </summary>
	private static string storagePathOld = Application.temporaryCachePath + "/" + DATA_STORAGE_DIR;
	/// <summary>
	/// Builds the persistent data directory plus the data folder, adding a separator only when
	/// persistentDataPath lacks a trailing one, so "/x/files" and "/x/files/" both give
	/// "/x/files/data".
	/// </summary>
	private static string StoragePath()
	{
		string path = Application.persistentDataPath;
		if (!path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
		{
			path += System.IO.Path.DirectorySeparatorChar.ToString();
		}
		path += DATA_STORAGE_DIR;
		return path;
	}

	private const string SVNINFO_KEY = "assetver";
	private static int? assetVer;
	/// <summary>
	/// Stored asset version, read lazily from PlayerPrefs on first get (0 if the key was never set)
	/// and kept in assetVer; the setter writes and saves PlayerPrefs at once so the value survives
	/// a restart.
	/// </summary>
	public static int AssetVer
	{
		get
		{
			if (assetVer == null)
			{
				assetVer = PlayerPrefs.GetInt(SVNINFO_KEY);
			}
			DebugEx.Log("get assetVer:" + assetVer);
			return (int)assetVer;
		}

		set
		{
			PlayerPrefs.SetInt(SVNINFO_KEY, value);
			PlayerPrefs.Save();
			assetVer = value;
			DebugEx.Log("set assetVer:" + value);
		}
	}

	/// <summary>
	/// Shared status for the init, check and svninfo flows: negative values are failures, zero
	/// means not started, and positive values rise as a flow advances.
	/// </summary>
	public enum InitCheckState : int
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
	};
	/// <summary>
	/// Built once at type initialization from the base server, platform and app version; checkUrl
	/// adds one more query parameter to it.
	/// </summary>
	private static string initUrl = NetworkManager.GetBaseServer(true) +
	"api/init/check_unity?d=" +
	AssetBundleManager.Platform + "&v=" +
	SystemData.GetVersionName();
	private static InitCheckState initState = InitCheckState.NO_ACCESS;
	public static InitCheckState InitState
	{
		get { return initState; }
	}

	private static string svninfoUrl = NetworkManager.GetBaseServer(true) + "api/native/svninfo";
	private static InitCheckState svninfoState = InitCheckState.NO_ACCESS;

	/// <summary>
	/// abCacheList holds the entries actually downloaded (those flagged is_cache_on_title);
	/// tmpCacheList holds every entry found new, changed or uncached, or the whole server list on a
	/// first run.
	/// </summary>
	private static IList abCacheList;
	private static IList tmpCacheList; // 書き換え部分の一時的な入れ物

	private static bool needCheck = false;

	// サウンドの追加、再設定が必要か
	private static bool needSoundAddTable = false;

	private static string checkUrl = initUrl + "&l=1";
	private static string localCheckFilePathOld = storagePathOld + "/checkFile.json";
	/// <summary>
	/// Current location of the saved check JSON; when it is absent, CacheAllAssetBundle treats
	/// every bundle as new.
	/// </summary>
	private static string localCheckFilePath = StoragePath() + "/checkFile.json";
	private static InitCheckState checkState = InitCheckState.NO_ACCESS;
	public static InitCheckState CheckState
	{
		get { return checkState; }
	}
	/// <summary>
	/// Result of the last GetCheckFile run, copied into initState or checkState by the caller after
	/// the coroutine ends.
	/// </summary>
	private static InitCheckState getCheckFileState = InitCheckState.NO_ACCESS;

	/// <summary>
	/// abTotalNum and abDownloadedNum count pre-download bundles, while abDownloadFileName and
	/// abDownloadProgress describe the current request, including the check JSON request itself.
	/// </summary>
	private static int abTotalNum = 0;
	public static int AbTotalNum
	{
		get { return abTotalNum; }
	}
	private static int abDownloadedNum = 0;
	public static int AbDownloadedNum
	{
		get { return abDownloadedNum; }
	}
	private static string abDownloadFileName = string.Empty;
	public static string AbDownloadFileName
	{
		get { return abDownloadFileName; }
	}
	private static float abDownloadProgress = 0.0f;
	public static float AbDownloadProgress
	{
		get { return abDownloadProgress; }
	}
	public static bool NeedSoundAddTable
	{
		get { return needSoundAddTable; }
	}

	/// <summary>
	/// Clears lists, counters and the sound-table flag and calls ResetAllRequest on both managers;
	/// Init, Check, CheckSvninfo and InitDebug call this first, so starting one flow resets
	/// progress values exposed by another.
	/// </summary>
	private static void ResetParam()
	{
		abCacheList = new List<IDictionary>();
		tmpCacheList = new List<IDictionary>();
		abTotalNum = 0;
		abDownloadedNum = 0;
		abDownloadFileName = string.Empty;
		abDownloadProgress = 0.0f;
		needSoundAddTable = false;

		NetworkManager.ResetAllRequest();
		AssetBundleManager.ResetAllRequest();
	}

	public static void InitDebug()
	{
		ResetParam();
	}

	/// <summary>
	/// online check
	/// </summary>
	public static IEnumerator Init()
	{
		ResetParam();

		initState = InitCheckState.DOWNLOADING;

		// Driving the nested coroutine with MoveNext and yielding null turns each of its steps
		// into a one-frame wait, so getCheckFileState is final once the loop exits.
		IEnumerator getCheckFile = GetCheckFile(initUrl);
		while (getCheckFile.MoveNext())
		{
			yield return null;
		}
		initState = getCheckFileState;

		if (initState == InitCheckState.DOWNLOADED)
		{
			WWW www = NetworkManager.GetWwwData(REQUEST_MODE_CHECK);
			string dlJson = www.text; //check_unity.jsonのURLから取得するデータ。

			// 受け取ったサーバのcheckデータ（dlJson）からdict型を作成
			IDictionary tmpDlDict = (IDictionary)Json.Deserialize(dlJson);
			// An unparsable body leaves tmpDlDict null and ends Init with DOWNLOAD_ERROR;
			// otherwise endpoints are applied from the server JSON, which Init never writes to
			// disk.
			if (tmpDlDict == null)
			{
				DebugEx.LogError("failed to deserialize dlJson. " + dlJson);
				initState = InitCheckState.DOWNLOAD_ERROR;
			}
			else
			{
				// FQDN照合　SFQDNとAssetBundle　URIの書き換え
				SetNetworkConst(dlJson);

				// Move Files
				if (File.Exists(localCheckFilePathOld))
				{
					DebugEx.Log("move localCheckFilePathOld to localCheckFilePath");
					// The old file is read before the delete so its text can be written to the new
					// path; a delete or write exception ends Init with FILE_ERROR.
					string oldFile = GetLocalFile(localCheckFilePathOld);
					try
					{
						File.Delete(localCheckFilePathOld);
						SetLocalFile(localCheckFilePath, oldFile);
					}
					catch (Exception e)
					{
						DebugEx.LogError("failed to move local check file. " + e.Message);
						initState = InitCheckState.FILE_ERROR;
						yield break;
					}
				}

				string localJson = GetLocalCheckFile();
				int localAssetver = 0;
				int dlAssetver = 0;
				// An empty string means no local file or a read failure; then localAssetver stays
				// 0 and no version list is loaded.
				if (localJson.Length > 0)
				{
					IDictionary tmpDict = (IDictionary)Json.Deserialize(localJson);
					if (tmpDict != null)
					{
						// Loads bundle versions from the previously saved check file, not from the
						// server response.
						AssetBundleManager.SetAssetBundleVersionList((IList)tmpDict["asset_data"]);
						localAssetver = GetAssetVerFromDict(tmpDict);
					}
				}
				dlAssetver = GetAssetVerFromDict(tmpDlDict);

				// 保存しているassetverがない場合
				if (localAssetver == 0)
				{
					// Seeds the stored version only when the local file gives none: server
					// assetver "1" stores 1, while "250" stores 0, leaving the real version to be
					// set by CacheAllAssetBundle after a successful Check.
					AssetVer = dlAssetver == 1 ? 1: 0;
				}
				initState = InitCheckState.FINISHED;
			}
		}
		else
		{
			DebugEx.LogError(string.Format("failed to download {0}. initState:{1}",
			initUrl, initState));
			initState = InitCheckState.DOWNLOAD_ERROR;
		}

	}

	/// <summary>
	/// check_unity.jsonからassetverを取り出して数字で返す
	/// </summary>
	/// <returns>The asset ver from dict.</returns>
	/// <param name="dict">Dict.</param>
	private static int GetAssetVerFromDict(IDictionary dict)
	{
		// Reads assetver from apk_info when that key exists, else from the top level; the value
		// must be a JSON string, since MiniJSON yields a number type for unquoted digits, so
		// {"assetver":"42"} gives 42 and {"assetver":42} gives 0.
		IDictionary tmpDict = (dict.Contains("apk_info")) ? (IDictionary)dict["apk_info"] : dict;
		int tmpAssetVer = 0;
		if (tmpDict != null && tmpDict.Contains(SVNINFO_KEY) && tmpDict[SVNINFO_KEY] is string)
		{
			tmpAssetVer = int.Parse((string)tmpDict[SVNINFO_KEY]);
		}
		else
		{
			DebugEx.LogError("Failed to get assetVer. Invalid parameter.");
		}
		return tmpAssetVer;
	}


	/// <summary>
	/// svninfo contineous check
	/// </summary>
	public static IEnumerator CheckSvninfo()
	{
		ResetParam();

		svninfoState = InitCheckState.NO_ACCESS;
		needCheck = false;

		// The svninfo request sends no form data, unlike the check request.
		NetworkManager.SetTimeOut(REQUEST_MODE_SVNINFO, DEFAULT_TIMEOUT);
		NetworkManager.RequestHttp(REQUEST_MODE_SVNINFO, svninfoUrl, null, 60);

		svninfoState = InitCheckState.DOWNLOADING;

		bool isFinishDL = false;
		// Polls once per frame; finishing is tested before error and timeout, and the loop exits
		// only on one of these three states.
		while (true)
		{
			if (NetworkManager.IsWwwFinished(REQUEST_MODE_SVNINFO))
			{
				svninfoState = InitCheckState.DOWNLOADED;
				isFinishDL = true;
				break;
			}
			else if (NetworkManager.CheckWwwAccessMode(REQUEST_MODE_SVNINFO) ==
				NetworkConst.Status.Error)
			{
				DebugEx.LogError("Failed to download svninfo file.");
				svninfoState = InitCheckState.DOWNLOAD_ERROR;
				break;
			}
			else if (NetworkManager.CheckWwwAccessMode(REQUEST_MODE_SVNINFO) ==
				NetworkConst.Status.TimeOut)
			{
				DebugEx.LogError("Connection timeout occurred while downloading svninfo file.");
				svninfoState = InitCheckState.TIMEOUT;
				break;
			}

			yield return null;
		}

		if (isFinishDL)
		{
			WWW www = NetworkManager.GetWwwData(REQUEST_MODE_SVNINFO);
			string svninfo = www.text;

			int ver;
			// The body must be a plain integer; anything else is logged as a failure while
			// svninfoState stays DOWNLOADED from the poll loop.
			bool result = int.TryParse(svninfo, out ver);
			if (result)
			{
				int localVer = AssetVer;
				// needCheck becomes true when no version is stored (0) or the stored one is lower:
				// stored 120 against server 125 gives true, 125 against 125 gives false.
				if (localVer > 0)
				{
					needCheck = (localVer < ver);
					DebugEx.Log("needCheck:" + needCheck);
				}
				else
				{
					needCheck = true;
					DebugEx.Log("Failed to get assetver. ");
				}
				svninfoState = InitCheckState.DOWNLOADED;
			}
			else
			{
				DebugEx.LogError("Failed to parse svninfo. " + svninfo);
				isFinishDL = false;
			}
		}

		if (!isFinishDL)
		{
			DebugEx.LogError("Failed to download svninfo file. url:" + svninfoUrl);
		}
	}

	private static IEnumerator GetCheckFile(string url)
	{
		getCheckFileState = InitCheckState.DOWNLOADING;
		string userID = SystemData.GetUserId();
		Dictionary<string, string> getData = new Dictionary<string, string>();
		// The id parameter is added only when a user id exists.
		if (!string.IsNullOrEmpty(userID))
		{
			getData.Add("id", userID.ToString());
		}
		NetworkManager.SetTimeOut(REQUEST_MODE_CHECK, DEFAULT_TIMEOUT);
		NetworkManager.RequestHttp(REQUEST_MODE_CHECK, url, getData, 60);

		// Path.GetFileName keeps the text after the last slash, so the label shows the endpoint
		// name together with its query string.
		abDownloadFileName = Path.GetFileName(url);
		float intervalTime = 0.0f;
		while (true)
		{
			// Progress is sampled once at least 0.1 seconds of frame time has built up, about
			// every six frames at 60 fps, and once more when the request finishes.
			intervalTime += Time.deltaTime;
			if (NetworkManager.IsWwwFinished(REQUEST_MODE_CHECK))
			{
				DebugEx.Log("GetCheckFile() NetworkManager.IsWwwFinished");
				getCheckFileState = InitCheckState.DOWNLOADED;
				abDownloadProgress = NetworkManager.GetProgress(REQUEST_MODE_CHECK);
				break;
			}
			else if (NetworkManager.CheckWwwAccessMode(REQUEST_MODE_CHECK) ==
				NetworkConst.Status.Error)
			{
				DebugEx.LogError("Failed to download asset bundle file list.");
				getCheckFileState = InitCheckState.DOWNLOAD_ERROR;
				break;
			}
			else if (NetworkManager.CheckWwwAccessMode(REQUEST_MODE_CHECK) ==
				NetworkConst.Status.TimeOut)
			{
				DebugEx.LogError("Connection timeout occurred while downloading asset bundle file list.");
				getCheckFileState = InitCheckState.TIMEOUT;
				break;
			}

			if (intervalTime >= 0.1f)
			{
				abDownloadProgress = NetworkManager.GetProgress(REQUEST_MODE_CHECK);
				intervalTime = 0.0f;
			}

			yield return null;
		}
		DebugEx.Log("GetCheckFile(). url:" + url + ", state:" + getCheckFileState);
	}

	/// <summary>
	/// assetbundle check & cache
	/// </summary>
	public static IEnumerator Check()
	{
		ResetParam();

		DebugEx.Log("Start InitCheck.Check()");
		DebugEx.Log("Download:" + checkUrl);

		checkState = InitCheckState.DOWNLOADING;

		IEnumerator getCheckFile = GetCheckFile(checkUrl);
		while (getCheckFile.MoveNext())
		{
			yield return null;
		}

		checkState = getCheckFileState;

		// タイムアウトエラー
		if (checkState == InitCheckState.TIMEOUT)
		{
			// Timeouts and download errors are reported to BaseSystem here, and Check ends with
			// checkState left at that failure value.
			BaseSystem.OnError(BaseSystem.ErrorType.NetworkTimeOut, null);
		}
		else
			if (checkState == InitCheckState.DOWNLOAD_ERROR)
			{
				BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication, null);
			}
			else
				if (checkState == InitCheckState.DOWNLOADED)
				{
					WWW www = NetworkManager.GetWwwData(REQUEST_MODE_CHECK);

					string dlJson = www.text;

					// 不正なjson文字列の場合は保存しない
					if (Json.Deserialize(dlJson) == null)
					{
						// Invalid JSON is only logged; checkState stays DOWNLOADED, no error is
						// reported, and the saved file and cache are left untouched.
						DebugEx.Log("failed to deserialize dlJson. dlJson:" + dlJson);
					}
					else
					{
						// The saved file, not the server data seen by Init, is the baseline for
						// deciding which bundles changed.
						string localJson = GetLocalFile(localCheckFilePath);

						// cache
						IEnumerator cache = CacheAllAssetBundle(localJson, dlJson);
						while (cache.MoveNext())
						{
							yield return null;
						}

						// CacheAllAssetBundleが失敗していたらここでbreak
						if (checkState != InitCheckState.CACHED)
						{
							// CacheAllAssetBundle sets CACHED only after every pre-download bundle
							// succeeded; any early exit leaves DOWNLOADED or CACHEING here and the
							// new JSON is not saved.
							BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication, null);
							yield break;
						}

						// save data
						try
						{
							// Saving comes after caching, so an interrupted run keeps the old file
							// and the next Check compares against it again.
							SetLocalFile(localCheckFilePath, dlJson);
						}
						catch (Exception e)
						{
							DebugEx.LogError("failed to save check file. " + e.Message);
							checkState = InitCheckState.FILE_ERROR;

							// On a failed save the stored version is forced to 1 before the error
							// is raised.
							AssetVer = 1;
							BaseSystem.OnError(BaseSystem.ErrorType.Unknown, null);
							yield break;
						}

						AssetBundleManager.SetAssetBundleVersionList();
						SetNetworkConst(dlJson);

						DebugEx.Log(
							"AssetBundleManager.InitCheck() : checkState = AssetBundleConst.CHECK_STATE.FILE_SAVED");
						checkState = InitCheckState.FINISHED;
					}
				}
	}

	/// <summary>
	/// True only while DeleteLocalData is running.
	/// </summary>
	private static bool isDeleteLocalData = false;
	public static bool IsDeleteLocalData
	{
		get { return isDeleteLocalData; }
	}
	/// <summary>
	/// check data by local data vs download data, and cache AssetBundle.
	/// </summary>
	private static IEnumerator CacheAllAssetBundle(string localJson, string dlJson)
	{
		DebugEx.Log("CacheAllAssetBundle Start");
		Dictionary<string, List<string>> tmpLocalAbVerDict = new Dictionary<string, List<string>>();
		List<string> oldVersionFileList = new List<string>();
		bool isOldVersionFile = true;

		IDictionary tmpDlDict = (IDictionary)Json.Deserialize(dlJson);
		// Each early exit below leaves checkState unchanged, which Check treats as a failure, and
		// AssetVer and the saved file stay as they were.
		IDictionary apkInfo = (tmpDlDict.Contains("apk_info"))
			? (IDictionary)tmpDlDict["apk_info"]
			: null;
		int assetver = 0;
		if (apkInfo == null)
		{
			DebugEx.LogError("Failed to download check json. url:" + checkUrl);
			yield break;
		}
		// A missing assetver gives 0. Zero and 1 are handled below as a wrong format and as
		// maintenance.
		assetver = GetAssetVerFromDict(tmpDlDict);
		if (assetver == 0)
		{
			DebugEx.LogError("Failed to download check json. wrong format. no assetver");
			yield break;
		}
		if (assetver == 1)
		{
			DebugEx.LogError("Maintenance.");
			yield break;
		}
		abTotalNum = 0;
		yield return null;

		if (localJson.Length > 0)
		{
			// 更新対象のabを選別して、取得するab一覧を作成
			IDictionary tmpLocalDict = (IDictionary)Json.Deserialize(localJson);
			if (tmpLocalDict == null)
			{
				DebugEx.Log("tmpLocalDict is empty. localJson:" + localJson);
			}
			else
			{
				// ローカルのABリストをリスト化。ファイル名をkeyに、バージョンを格納
				foreach (IDictionary ab in (IList)tmpLocalDict["asset_data"])
				{
					// Maps each local filename to [version, crc], with an empty crc when absent; a
					// repeated filename keeps its last entry.
					string k = (string)ab["filename"];
					string v = (string)ab["version"];
					string crc = ab.Contains("crc") ? (string)ab["crc"] : string.Empty;
					List<string> tmpList = new List<string>();
					tmpList.Add(v);
					tmpList.Add(crc);
					if (tmpLocalAbVerDict.ContainsKey(k))
					{
						tmpLocalAbVerDict[k] = tmpList;
					}
					else
					{
						tmpLocalAbVerDict.Add(k, tmpList);
					}
				}
			}

			if (tmpDlDict == null)
			{
				DebugEx.Log("tmpDlDict is empty. dlJson:" + dlJson);
			}
			else
			{
				// 現在キャッシュされているABと差異があったらリストに加える
				foreach (IDictionary ab in (IList)tmpDlDict["asset_data"])
				{
					// A server entry is queued when it is new, its version or crc differs, or
					// Unity's cache lacks that version: with local a=["3","x"], server a at
					// "3"/"x" but uncached is queued only, while server a at "4" also goes to
					// oldVersionFileList.
					string k = (string)ab["filename"];
					string v = (string)ab["version"];
					string crc = ab.Contains("crc") ? (string)ab["crc"] : string.Empty;

					// CRCも比較する
					if (!tmpLocalAbVerDict.ContainsKey(k) ||
						tmpLocalAbVerDict[k][0] != v ||
						tmpLocalAbVerDict[k][1] != crc ||
						!Caching.IsVersionCached(k, int.Parse(v)))
					{
						tmpCacheList.Add(ab);

						if (!tmpLocalAbVerDict.ContainsKey(k) ||
							tmpLocalAbVerDict[k][0] != v ||
							tmpLocalAbVerDict[k][1] != crc)
						{
							// oldVersionFileList records real content changes only and later
							// limits sound unpacking to those bundles.
							oldVersionFileList.Add(k);
						}
					}

				}
			}

		}
		else
		{
			// 全てのAB取得時がここにあたる。
			// checkfile.jsonが削除されると、ここに
			isOldVersionFile = false;
			// With no local file the whole server list is queued and isOldVersionFile is false, so
			// every downloaded sound bundle is unpacked; a missing asset_data leaves nothing to
			// download.
			tmpCacheList = (tmpDlDict.Contains("asset_data"))
				? (IList)tmpDlDict["asset_data"]
				: null;
		}

		// キャッシュファイルを探す
		if (tmpCacheList != null && tmpCacheList.Count > 0)
		{
			foreach (IDictionary ab in tmpCacheList)
			{
				// Only entries flagged is_cache_on_title are downloaded and counted; the rest of
				// the queued list is skipped.
				bool isCacheOnTitle = (bool)ab["is_cache_on_title"];

				// is_cache_on_titleが1は事前ダウンロード対象
				if (!isCacheOnTitle)
				{
					continue;
				}

				abCacheList.Add(ab);
				abTotalNum++;
			}
		}
		abDownloadedNum = 0;

		DebugEx.Log("CacheAllAssetBundle abTotalNum:" + abTotalNum);
		if (abTotalNum > 0)
		{
			checkState = InitCheckState.CACHEING;

			foreach (IDictionary ab in abCacheList)
			{
				float intervalTime = 0.0f;
				string filename = (string)ab["filename"];
				// Filenames get the .unity3d suffix so the URL matches the bundle file; without a
				// crc the string "false" is passed, not the empty string used for comparison.
				if (!filename.EndsWith(".unity3d"))
				{
					filename += ".unity3d";
				}
				string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(filename);

				int version = int.Parse((string)ab["version"]);
				string crc = ab.Contains("crc") ? (string)ab["crc"] : "false";

				abDownloadFileName = Path.GetFileName(url);

				// Each bundle is requested and awaited in turn, so abDownloadedNum counts
				// completed bundles in list order.
				IEnumerator req =
					AssetBundleManager.Request(url, AB_DOWNLOAD_TIMEOUT_LOADER, version, crc);
				while (req.MoveNext())
				{
					yield return null;
				}

				// Waits while the request is still in Access state, sampling progress every 0.1
				// seconds of frame time.
				while (AssetBundleManager.CheckWwwAccessMode(url) ==
					AssetBundleConst.Status.Access)
				{
					intervalTime += Time.deltaTime;
					if (intervalTime >= 0.1f)
					{
						// intervalTime間隔で
						abDownloadProgress = AssetBundleManager.GetProgress(url);
						intervalTime = 0.0f;
					}

					yield return null;

				}

				if (AssetBundleManager.CheckWwwAccessMode(url) ==
					AssetBundleConst.Status.Finished)
				{
					DebugEx.Log("CacheAllAssetBundle url:" + url + " version:" + version);

					/*---SoundAssetBundle関連処理開始---*/

					bool isSuccess = true;

					// Sound handling runs for new or changed bundles only; a bundle that was
					// merely missing from the cache is not unpacked again.
					if (!isOldVersionFile ||
						oldVersionFileList.Contains(Path.GetFileNameWithoutExtension(url)))
					{
						if (SoundAssetBundleManager.IsSoundAssetBundle(url))
						{
							needSoundAddTable = true;

							// The sound system is ended before unpacking whenever it reports a
							// nonzero status.
							if (DNSound.GetSystemStatus() != 0)
							{
								DebugEx.Log("End sound system.");
								int ret = DNSound.End();
								DebugEx.Log("DNSound.End() return:" + ret);
							}

							// Table bundles decide isSuccess through UnpackTableFile; other sound
							// bundles are unpacked by a coroutine and leave isSuccess true.
							if (url.EndsWith(".sdt.unity3d"))
							{
								DebugEx.Log("Unpack sound table " + url);
								isSuccess = SoundAssetBundleManager.UnpackTableFile(url);
							}
							else
							{
								DebugEx.Log("UnpackSound " + url);
								IEnumerator unpackSound = SoundAssetBundleManager.UnpackSound(AssetBundleManager.GetAssetBundle(url));
								while (unpackSound.MoveNext())
								{
									yield return null;
								}
							}
						}
					}

					/*---SoundAssetBundle関連処理終了---*/


					if (isSuccess)
					{
						// Only this branch continues the loop; every other outcome falls through
						// to the cleanup below.
						abDownloadedNum++;
						AssetBundleManager.ResetRequest(url);
						yield return null;
						continue;
					}
				}
				else
					if (AssetBundleManager.CheckWwwAccessMode(url) ==
						AssetBundleConst.Status.Error)
					{
						WWW www = AssetBundleManager.GetWwwData(url);

						DebugEx.LogError(
							"[Error] CacheAllAssetBundle url:" + url + " version:" + version +
							" error:" +
							www.error);

						// The bundle's cache entry is deleted before the network error is
						// reported.
						IEnumerator DeleteCache = AssetBundleManager.DeleteCache(url, 0);
						while (DeleteCache.MoveNext())
						{
							yield return null;
						}

						BaseSystem.OnError(BaseSystem.ErrorType.NetworkCommunication, null);


					}
					else
						if (AssetBundleManager.CheckWwwAccessMode(url) ==
							AssetBundleConst.Status.TimeOut)
						{
							DebugEx.LogError("[Timeout] CacheAllAssetBundle url:" + url + " version:" +
								version);
							BaseSystem.OnError(BaseSystem.ErrorType.NetworkTimeOut, null);
						}

				// Any failure, including a false table unpack or an unexpected status, deletes the
				// check file and stored version so the next Check re-queues every bundle, then
				// stops the run with checkState left at CACHEING.
				IEnumerator deleteLocalData = DeleteLocalData(false);
				while (deleteLocalData.MoveNext())
				{
					yield return null;
				}

				AssetBundleManager.ResetRequest(url);
				yield break;
			}
		}
		// キャッシュファイルがない場合も現在位置にたどり着く
		checkState = InitCheckState.CACHED;

		// The stored version advances only here, after all pre-download bundles succeeded; Check
		// then saves the server JSON.
		AssetVer = assetver;
		DebugEx.Log("CacheAllAssetBundle checkState = AssetBundleConst.CHECK_STATE.CACHE_CREATED");
	}

	public static string GetLocalCheckFile()
	{
		return GetLocalFile(localCheckFilePath);
	}
				  
	/// <summary>
	/// Applies fqdn, ssl_base_url and asset_base_url from the top level and ad_enable, apkver and
	/// need_versionup from apk_info; absent keys leave current values alone.
	/// </summary>
	private static void SetNetworkConst(string checkJson)
	{
		DebugEx.Log("SetNetworkConst( " + checkJson + " )");

		if (checkJson == null)
		{
			return;
		}

		IDictionary dict = (IDictionary)Json.Deserialize(checkJson);
		if (dict != null)
		{
			if (dict.Contains("fqdn"))
			{
				DebugEx.Log("set FQDN : " + (string)dict["fqdn"]);
				NetworkManager.FQDN = (string)dict["fqdn"];
			}
		}

		if (dict != null)
		{
			if (dict.Contains("ssl_base_url"))
			{
				DebugEx.Log("set SFQDN : " + (string)dict["ssl_base_url"]);
				NetworkManager.SFQDN = (string)dict["ssl_base_url"];
			}
		}

		if (dict != null)
		{
			if (dict.Contains("asset_base_url"))
			{
				DebugEx.Log("set AssetBundleManager.BaseUrl : " + (string)dict["asset_base_url"]);
				AssetBundleManager.BaseUrl = (string)dict["asset_base_url"];
			}
		}

		IDictionary abGet;
		if (dict.Contains("apk_info"))
		{
			IDictionary apkInfo = (IDictionary)dict["apk_info"];
			abGet = apkInfo;
		}
		else
		{
			abGet = null;
		}

		if (abGet != null)
		{
			if (abGet.Contains("ad_enable"))
			{
				Settings.setAdEnable((string)abGet["ad_enable"]);

				AdPluginManager.Initialize(SystemData.stopAd());
			}
		}

		if (abGet != null)
		{
			if (abGet.Contains("apkver"))
			{
				SystemData.SetMinAppVersion((string)abGet["apkver"]);
			}
		}

		if (abGet != null)
		{
			if (abGet.Contains("need_versionup"))
			{
				// Only the exact string "true" sets the update flag; nothing here clears it.
				if ((string)abGet["need_versionup"] == "true")
				{
					SystemData.SetNeedUpdate(true);
				}
			}
		}
	}

	/// <summary>
	/// absolute path
	/// </summary>
	public static string GetLocalFile(string path)
	{
		// Returns the empty string both when the file is missing and when reading fails, so
		// callers test Length to mean no local data.
		DebugEx.Log("GetLocalFile:" + path);

		string json = string.Empty;
		if (!File.Exists(path))
		{
			DebugEx.Log("GetLocalFile : no " + path);
			return json;
		}

		try
		{
			json = System.IO.File.ReadAllText(path);

		}
		catch (Exception e)
		{
			DebugEx.Log("GetLocalCheckFilePath error:" + e.Message);
		}
		return json;
	}

	/// <summary>
	/// absolute path
	/// </summary>
	private static void SetLocalFile(string path, string text)
	{
		DebugEx.Log("SetLocalFile : " + path);
		// Creates the storage directory first, since the path is expected to lie inside it; write
		// exceptions reach the caller, where Check and Init turn them into FILE_ERROR.
		if (!Directory.Exists(StoragePath()))
		{
			Directory.CreateDirectory(StoragePath());
		}
		File.WriteAllText(path, text);
	}

	public static IEnumerator DeleteLocalData(bool isDeleteAllCache = false)
	{
		// Resetting AssetVer to 0 and deleting the check file makes the next Check take the
		// full-download path.
		isDeleteLocalData = true;
		DebugEx.Log("DeleteLocalData isDeleteAllCache:" + isDeleteAllCache);
		AssetVer = 0;
		if (File.Exists(localCheckFilePath))
		{
			File.Delete(localCheckFilePath);
		}

		// With isDeleteAllCache the bundle cache and unpacked sound data are cleared too, waiting
		// frame by frame for the sound deletion.
		if (isDeleteAllCache)
		{
			AssetBundleManager.DeleteAllCache();
			IEnumerator deleteSoundData = SoundAssetBundleManager.DeleteSoundData();
			while (deleteSoundData.MoveNext())
			{
				yield return null;
			}
		}
		isDeleteLocalData = false;
	}
}
