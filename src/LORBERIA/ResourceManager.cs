/*
 * Tracks asset bundles under lowercased asset paths and downloads them one at a time through
 * Unity's cache. It loads assets from a finished bundle, or else from Resources, and caches each
 * result under the path the caller gave. AddAssetBundleInfo registers a bundle and Download queues
 * it. UpdateSystem, called repeatedly, starts downloads, watches them, times them out, retries
 * them and delivers finished async loads. SetResourcesBasePath has to come before registration,
 * because keys are built when a bundle is added.
 */
using Garvetra.SwfcContra.SwfcUtility;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LORBERIA
{
/// <summary>
/// リソース管理クラス
/// </summary>
public class ResourceManager : SystemBase
{
  /// <summary>
  /// url, version and crc feed the cached download, and www is the live request. retryCount, time
  /// and lastProgress drive retries and the stall timeout. finishCallback gets the info and the
  /// number of queued downloads still unfinished.
  /// </summary>
  public class AssetBundleInfo
  {
    public string path;
    public string url;
    public int version;
    public uint crc;
    public WWW www;
    public bool isDownloadable;
    public bool isDone;
    public bool isError;
    public ErrorCode errorCode;
    public string error;
    public AssetBundle assetBundle;
    public int retryCount;
    public float time;
    public float lastProgress;
    public Action<AssetBundleInfo, int> finishCallback;
  }

  public enum ErrorCode
  {
    NoError = 0,
    TimeoutError = 1,
    ConnectionError = 2,
    DownloadError = 3,
    Cancelled = 4,
  }


  public class AssetLoadInfo
  {
    public AssetBundleRequest request;
    public string             resourcesPath;
    public Action<bool, UnityEngine.Object> finishCallback;
  }


  public float Progress
  {
    get
    {
      // Averages over the whole download list, counting entries with no request as 0. For example,
      // one bundle at 0.5 and one not yet started give 0.25. An empty list divides 0 by 0 and
      // gives NaN.
      float ret = 0f;

      foreach (AssetBundleInfo info in m_downloadList)
      {
        if (info.www != null)
        {
          ret += info.www.progress;
        }
      }

      return ret / m_downloadList.Count;
    }
  }

  public bool IsDone
  {
    get
    {
      // True when every queued entry is done, whether it succeeded, failed or was cancelled, and
      // also when the list is empty.
      foreach (AssetBundleInfo info in m_downloadList)
      {
        if (info.isDone == false)
        {
          return false;
        }
      }

      return true;
    }
  }
  
  public ErrorCode DownloadErrorCode
  {
    get
    {
      foreach (AssetBundleInfo info in m_downloadList)
      {
        if( info.errorCode != ErrorCode.NoError )
          return info.errorCode;
      }

      return ErrorCode.NoError;
    }
  }

  public bool IsDownloaded(string path)
  {
    string assetPath = GetAssetBundlePath(path);

    if (m_assetBundleMap.ContainsKey(assetPath) == true)
    {
      AssetBundleInfo info = m_assetBundleMap[assetPath];
      return (info.isDone && info.assetBundle != null);
    }

    return false;
  }

  // 指定リソースを読み込んでキャッシュに保持しているかどうか。
  // path で null が指定された場合は、全てのロードが完了したかどうかを判定。
  public bool IsLoaded(string path)
  {
    if( path == null )
    {
      // 全てのロードが完了したか。
      return (m_loadList.Count == 0);
    }
    
    // 指定リソースがロード済みか。
    return m_assetCache.ContainsKey(path);
  }

  /// <summary>
  /// Three attempts in all: the third failure brings retryCount to 3, and no further start is made.
  /// TimeoutSec limits time without progress, not the total time.
  /// </summary>
  private static readonly int MaxRetry = 3;
  private static readonly float TimeoutSec = 300f;

  private Dictionary<string, AssetBundleInfo> m_assetBundleMap = new Dictionary<string, AssetBundleInfo>();

  // key: アセットのパス, value: UnityEngine.Objectのキャッシュ
  private Dictionary<string, UnityEngine.Object> m_assetCache = new Dictionary<string, UnityEngine.Object>();

  private List<AssetBundleInfo> m_downloadList = new List<AssetBundleInfo>();
  private List<AssetLoadInfo> m_loadList = new List<AssetLoadInfo>();
  
  private string m_resourcesBasePath = "Resources";
  
  /// <summary>
  /// リソースのベースパスを設定
  /// ※必ずAddAssetBundleInfo前に呼ぶように！
  /// 
  /// ※リソースのベースパスを Resources以外に変更する。
  /// ex) Assets/RemovableResources
  /// </summary>
  /// <param name="path">パス</param>
  public void SetResourcesBasePath(string path)
  {
    m_resourcesBasePath = path;
  }
  
  /// <summary>
  /// アセットバンドル情報の追加
  /// </summary>
  /// <param name="resourcesPath">プロジェクト内パス</param>
  /// <param name="url">URL</param>
  /// <param name="version">バージョン</param>
  /// <param name="crc">CRC</param>
  /// <returns>追加したアセットバンドル情報</returns>
  public AssetBundleInfo AddAssetBundleInfo(string resourcesPath, string url, int version, uint crc = 0)
  {
    string assetPath = GetAssetBundlePath(resourcesPath);
    // An empty or null url makes the bundle not downloadable. UpdateSystem then finishes it at
    // once with no request, and Load falls back to Resources for its assets.
    AssetBundleInfo info = new AssetBundleInfo
    {
      path = assetPath,
      url = url,
      version = version,
      crc = crc,
      www = null,
      isDownloadable = !string.IsNullOrEmpty(url),
      isDone = false,
      isError = false,
      error = null,
      errorCode = ErrorCode.NoError,
      retryCount = 0,
      time = 0f,
      lastProgress = 0f,
      assetBundle = null,
      finishCallback = null,
    };

    // Adding the same path again replaces the info in the map, along with its callbacks, while the
    // old info may still sit in the download list.
    m_assetBundleMap[assetPath] = info;

    return info;
  }

  /// <summary>
  /// ダウンロードリストの構築開始
  /// </summary>
  public void PrepareDownload()
  {
    // Entries that have not started have no request, so StopDownload skips them and they leave the
    // list without their callback firing.
    foreach (AssetBundleInfo info in m_downloadList)
    {
      StopDownload(info);
    }

    m_downloadList.Clear();
  }
  
  public void StopAllDownload()
  {
    foreach (AssetBundleInfo info in m_downloadList)
    {
      StopDownload(info);
    }

    m_downloadList.Clear();
  }

  /// <summary>
  /// ダウンロードリストへ追加
  /// </summary>
  /// <param name="resourcesPath">プロジェクト内パス</param>
  /// <param name="finishCallback">コールバック関数</param>
  public AssetBundleInfo Download(string resourcesPath, Action<AssetBundleInfo, int> finishCallback = null)
  {
    string assetPath = GetAssetBundlePath(resourcesPath);

    if (m_assetBundleMap.ContainsKey(assetPath) == false)
    {
      UnityEngine.Debug.LogError("AssetBundle: Download: resourcesPath '" + resourcesPath + "' is not found.");
      return null;
    }

    AssetBundleInfo info = m_assetBundleMap[assetPath];

    if (finishCallback != null)
    {
      // The callback is added before the duplicate check, so a repeat Download call while the
      // bundle is running still adds a listener. Callbacks are not cleared on success, so earlier
      // ones fire again on a later run.
      info.finishCallback += finishCallback;
    }

    if (m_downloadList.IndexOf(info) >= 0)
    {
      UnityEngine.Debug.LogWarning("AssetBundle: Download: Downloading resourcesPath '" + resourcesPath + "' is already started.");
      return info;
    }

    // Disposes any earlier request and resets the state so a finished or failed bundle starts
    // over; with isDone left true, UpdateSystem would skip it.
    StopDownload(info);
    info.isDone = false;
    info.retryCount = 0;

    m_downloadList.Add(info);

    return info;
  }
  
  /// <summary>
  /// リソースのロード
  /// </summary>
  /// <param name="resourcesPath">プロジェクト内パス</param>
  /// <returns>ロードしたユニティオブジェクト</returns>
  public UnityEngine.Object Load(string resourcesPath, Action<bool, UnityEngine.Object> callback=null )
  {
    return Load(resourcesPath, typeof(UnityEngine.Object), callback );
  }
    
  public UnityEngine.Object Load(string resourcesPath, System.Type type, Action<bool, UnityEngine.Object> callback=null)
  {
    string assetPath = GetAssetBundlePath(resourcesPath);
    UnityEngine.Object ret = null;

    // Cache keys are the caller's path as given, not the lowercased asset path. A hit with a
    // callback calls it at once and returns null.
    if (resourcesPath != null && m_assetCache.ContainsKey(resourcesPath))
    {
      // 一度ロードしたオブジェクトならそれを返す
      ret = m_assetCache[resourcesPath];
      
      if( callback != null )
      {
        callback( false, ret );
        return null;
      }
      else
      {
        return ret;
      }
    }

    AssetBundleInfo info = null;

    // ダウンロードされたものか(パスは、前方一致で検索）
    foreach (var item in m_assetBundleMap)
    {
      // The slash stops a key "ui" from matching "uix/...", and the first match found ends the
      // search. For example, key "assets/resources/battle" serves "assets/resources/battle/enemy".
      if (assetPath.StartsWith(item.Key + "/"))
      {
        info = item.Value;
        break;
      }
    }

    while (info != null)
    {
      if (info.isDownloadable == false)
      {
        break;
      }

      if (info.isDone == false || info.assetBundle == null)
      {
        // The bundle is registered but not finished or holds no bundle, so this returns null and
        // never calls the callback.
        return null;
      }
      
      if( callback != null )
      {
        AssetLoadInfo async_info = new AssetLoadInfo()
        {
          request       = info.assetBundle.LoadAssetAsync( AssetBundleUtility.FormatAssetName(info.assetBundle, assetPath), type ),
          resourcesPath = resourcesPath,
          finishCallback= callback,
        };
        
        // UpdateSystem finishes this request, caches the asset and calls back with isError false.
        m_loadList.Add( async_info );
        return null;
      }
      else
      {
        ret = info.assetBundle.LoadAsset(AssetBundleUtility.FormatAssetName(info.assetBundle, assetPath), type);
        m_assetCache[resourcesPath] = ret;
        return ret;
      }
    }

    // ダウンロードされていないなら、ローカルから
    ret = UnityEngine.Resources.Load(resourcesPath, type);

    // A null result is cached too, so later calls for this path return null from the cache without
    // trying again.
    if (resourcesPath != null)
    {
      m_assetCache[resourcesPath] = ret;
    }
    
    if( callback != null )
    {
      callback( false, ret );
      return null;
    }
    else
    {
      return ret;
    }
  }

  /// <summary>
  /// リソースのアンロード
  /// </summary>
  /// <param name="path">アンロードするパス(アセットバンドルのパスを渡してください)</param>
  public void Unload(string path = null)
  {
    // nullだったら全てのキャッシュを削除
    if (string.IsNullOrEmpty(path))
    {
      m_assetCache.Clear();
      return;
    }

    // Bundle keys are lowercased asset paths, so only that form matches here. Unload(false) frees
    // the bundle but keeps the objects already loaded from it, along with their cache entries. The
    // info stays registered, so Download can fetch it again.
    if (m_assetBundleMap.ContainsKey(path) == true)
    {
      AssetBundleInfo info = m_assetBundleMap[path];

      if (info.assetBundle != null)
      {
        info.assetBundle.Unload(false);
      }

      if (info.www != null)
      {
        info.www.Dispose();
      }

      info.isDone = false;
      info.isError = false;
      info.error = null;
      info.errorCode = ErrorCode.NoError;
      info.assetBundle = null;

      info.www = null;

      return;
    }

    // 名前が違うのは、各リソースパスのキャッシュを削除
    if (m_assetCache.ContainsKey(path))
    {
      m_assetCache.Remove(path);
    }
  }
  
  //--------------------------------
  // void StopAllLoad()
  // すべてのロード中処理を停止
  //--------------------------------
  public void StopAllLoad()
  {
    // Runs backwards so that removing by index skips nothing. Each stopped load calls back with
    // isError true, while its request is left to finish unwatched.
    for( int i = m_loadList.Count-1; i >= 0; --i )
    {
      AssetLoadInfo info = m_loadList[i];
      m_loadList.RemoveAt( i );
      StopLoad( info );
    }
  }
  
  public GameObject Instantiate(string resourcesPath, GameObject parent = null)
  {
    UnityEngine.Object prefab = Load(resourcesPath);

    if (prefab == null)
    {
      return null;
    }

    GameObject ret = GameObject.Instantiate(prefab) as GameObject;

    if (ret != null)
    {
      if (parent!= null)
      {
        // SetParent keeps the world position by default. The cast above gives null when the asset
        // is not a GameObject.
        ret.transform.SetParent(parent.transform);
      }
    }

    return ret;
  }
  public void Instantiate(string resourcesPath, Action<GameObject> callback, GameObject parent = null)
  {
    // Follows Load's cases, including a registered but unfinished bundle, where Load makes no call
    // back; callback is then never called.
    Load(resourcesPath, typeof(UnityEngine.Object),
        (bool isError, UnityEngine.Object prefab) =>
    {
      if (isError == true || prefab == null)
      {
        if (callback != null)
        {
          callback(null);
        }

        return;
      }

      GameObject ret = GameObject.Instantiate(prefab) as GameObject;

      if (ret != null)
      {
        if (parent != null)
        {
          ret.transform.SetParent(parent.transform);
        }
      }

      if (callback != null)
      {
        callback(ret);
      }

      return;
    });
  }

  public void UpdateSystem()
  {
    // Runs from the end, so the latest queued entry is served first. It breaks after touching one
    // live download, so each call starts or watches at most one. Done and non-downloadable entries
    // are passed over without stopping.
    for (int i = m_downloadList.Count - 1; i >= 0; i--)
    {
      AssetBundleInfo info = m_downloadList[i];

      if (Caching.ready == false)
      {
        break;
      }

      // 既に終了している
      if (info.isDone == true)
      {
        continue;
      }

      // ダウンロード可能では無い
      if (info.isDownloadable == false)
      {
        info.isDone = true;
        info.isError = false;
        info.error = null;
        info.errorCode = ErrorCode.NoError;

        if (info.finishCallback != null)
        {
          info.finishCallback(info, GetDownloadRemainCount());
          info.finishCallback = null;
        }

        continue;
      }


      // まだdownload開始待ち
      if (info.www == null)
      {
        StartDownload(info);
        break;
      }

      // まだdownload中の場合
      if (info.www.isDone == false)
      {
        // The timer counts only time without progress. For example, a request stuck at 0.4 for
        // more than 300 seconds times out, while one that keeps moving does not.
        if (info.www.progress != info.lastProgress)
        {
          info.time = 0f;
          info.lastProgress = info.www.progress;
        }

        info.time += Time.deltaTime;

        if (info.time > TimeoutSec)
        {
          // The timed-out request is neither disposed nor stripped of its callback here.
          // StopDownload later only disposes it, because isDone is already set.
          info.isDone = true;
          info.isError = true;
          info.error = "Download Timeout.";
          info.errorCode = ErrorCode.TimeoutError;
          info.assetBundle = null;

          if (info.finishCallback != null)
          {
            info.finishCallback(info, GetDownloadRemainCount());
          }
        }
        // この1つが終わるまで次はとらない
        break;
      }

      // download終了
      // 成功か失敗かに関わらず「終了」
      if (info.www.isDone == true)
      {
        info.isError = string.IsNullOrEmpty(info.www.error) == false;
        info.error = info.www.error;
        info.errorCode = ErrorCode.NoError;
        info.assetBundle = info.www.assetBundle;

        if (info.isError == true)
        {
          info.errorCode = ErrorCode.DownloadError;

          // もしインターネットに接続されてなかったら
          if (Application.internetReachability == NetworkReachability.NotReachable)
          {
            // A failure while the device reports no network is classed as a connection error
            // instead of a download error.
            info.errorCode = ErrorCode.ConnectionError;
          }
        }

        if (info.isError == true)
        {
          UnityEngine.Debug.LogError("AssetBundle: UpdateSystem: Download failed with error '" + info.error + "'!: '" + info.url + "'");
          ++info.retryCount;

          if (info.retryCount < MaxRetry)
          {
            UnityEngine.Debug.LogWarning("retrying ... (" + info.retryCount + ")");
            StartDownload(info);
            break;
          }
        }


        info.isDone = true;

        if (info.finishCallback != null)
        {
          info.finishCallback(info, GetDownloadRemainCount());
          // コールだけして削除しない。途中取りでリトライす
          // る場合があるので。
        }

        // この1つが終わるまで次はとらない
        break;
      }

    }
    
    for( int i = m_loadList.Count-1; i >= 0; --i )
    {
      AssetLoadInfo info = m_loadList[i];
      
      if( info.request.isDone == false )
        continue;
      
      m_loadList.RemoveAt(i);
      
      if( info.finishCallback != null )
      {
        // The asset is cached only when a callback remains, and the callback here always gets
        // isError false.
        m_assetCache[ info.resourcesPath ] = info.request.asset;
        info.finishCallback( false, info.request.asset );
      }
    }
  }

  /// <summary>
  /// クリア
  /// </summary>
  public void Clear()
  {
    // Downloads are cancelled first. Unload(true) then also destroys objects already loaded from
    // each bundle, so the bundle infos are reset to not downloaded and the cache is emptied. Map
    // entries are kept.
    PrepareDownload();

    foreach (KeyValuePair<string, AssetBundleInfo> pair in m_assetBundleMap)
    {
      AssetBundleInfo info = pair.Value;

      if (info.assetBundle != null)
      {
        info.assetBundle.Unload(true);
        info.assetBundle = null;
        info.isDone = false;
      }
    }

    m_assetCache.Clear();
  }

  private void StartDownload(AssetBundleInfo info)
  {
    // Unity's cache serves the bundle when this url and version are stored, and downloads it
    // otherwise.
    info.www = WWW.LoadFromCacheOrDownload(info.url, info.version, info.crc);

    info.isDone = false;
    info.isError = false;
    info.error = null;
    info.errorCode = ErrorCode.NoError;
    info.assetBundle = null;

    info.time = 0f;
    info.lastProgress = 0f;
  }

  private void StopDownload(AssetBundleInfo info)
  {
    if (info.www == null)
    {
      return;
    }

    // A running request is reported as cancelled once and its callback dropped; a finished one is
    // only disposed.
    if (info.isDone == false)
    {
      info.isDone = true;
      info.isError = true;
      info.error = "Download cancelled.";
      info.errorCode = ErrorCode.Cancelled;

      if (info.finishCallback != null)
      {
        info.finishCallback(info, GetDownloadRemainCount());
        info.finishCallback = null;
      }
    }

    info.www.Dispose();
    info.www = null;
  }
  
  //---------------------------------------
  // void StopLoad( AssetLoadInfo info )
  // 終了したときに通知がいくものを変更して中断
  //---------------------------------------
  private void StopLoad( AssetLoadInfo info )
  {
    // 変更可能として中断処理をかける
    if( info.finishCallback != null )
    {
      info.finishCallback( true, null );
      info.finishCallback = null;
    }
  }

  private int GetDownloadRemainCount()
  {
    int ret = 0;

    foreach (AssetBundleInfo info in m_downloadList)
    {
      if (info.isDone == false)
      {
        ret++;
      }
    }

    return ret;
  }

  // {リソースフォルダ} + '/' + 名前
  private string GetAssetBundlePath(string resourcesPath)
  {
    // For example, base "Resources" and "Battle/Enemy" give "assets/resources/battle/enemy".
    // Lowercasing makes lookups ignore case.
    return ( "Assets/" + m_resourcesBasePath + "/" + resourcesPath ).ToLower();
  }
}
}
