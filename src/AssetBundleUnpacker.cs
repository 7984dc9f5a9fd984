/*
 * Writes the files packed in an asset bundle out to the sound save folder. The bundle must hold a
 * text asset named "fileList" that lists entries as "name,extension", separated by whitespace.
 * Each listed entry is read as a TextAsset and its bytes are saved as name.extension, with a
 * leading "_" written as ".". Static Unpack and UnpackAsync find one AssetBundleUnpacker in the
 * scene, cache it in pthis and run the work on it. UnpackAsync runs a coroutine whose outcome is
 * polled through GetAsyncLoadStatus.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

/// <summary>
/// Sound asset bundle manager.
/// サウンド用のアセットバンドルアンパッカーとそれに関わるAssetBundelManagerの関数を集めたスクリプト
/// </summary>
public class AssetBundleUnpacker : MonoBehaviour
{
    const string FILE_LIST = "fileList";


    /// <summary>
    /// Values of asyncLoadStatus; GetAsyncLoadStatus also returns UNSET when no unpacker has been
    /// found yet.
    /// </summary>
    public const int ASYNC_LOAD_STATUS_ERROR = -1;
    public const int ASYNC_LOAD_STATUS_UNSET = 0;
    public const int ASYNC_LOAD_STATUS_LOADING = 1;
    public const int ASYNC_LOAD_STATUS_FINISH = 2;

    [HideInInspector]
    public int asyncLoadStatus;


    /// <summary>
    /// The scene instance found on first use. Every static entry point goes through it, so the
    /// scene needs an active AssetBundleUnpacker before any unpack call.
    /// </summary>
    static AssetBundleUnpacker pthis = null;

    // サウンド以外は見ないようにしている
    static string GetSavePath()
    {
        // The returned path is joined directly with the file name, so it must end with a directory
        // separator for files to land inside it.
        return SoundAssetBundleManager.GetSoundSavePath();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    static public bool Unpack(AssetBundle bundle)
    {
        if (pthis == null)
        {
            //このスクリプトがくっついているオブジェクトを探す
            pthis = (AssetBundleUnpacker)FindObjectOfType(typeof(AssetBundleUnpacker));
            if (!pthis)
            {
                DebugEx.LogError("!!!! There needs to be one active AssetBundleUnpacker script on a GameObject int your scene.");
            }
        }
        if (pthis != null)
        {
            // Runs synchronously on the calling frame; returns false when no unpacker is in the
            // scene.
            return pthis.unpack(bundle);
        }
        return false;
    }

    static public void UnpackAsync(AssetBundle bundle)
    {
        if (pthis == null)
        {
            //このスクリプトがくっついているオブジェクトを探す
            pthis = (AssetBundleUnpacker)FindObjectOfType(typeof(AssetBundleUnpacker));
            if (!pthis)
            {
                DebugEx.LogError("!!!! There needs to be one active AssetBundleUnpacker script on a GameObject int your scene.");
            }
        }
        if (pthis != null)
        {
            DebugEx.Log("!!!! asset unpack start");
            // LOADING is set before the coroutine starts, so a poll right after this call does not
            // see a FINISH left from an earlier run.
            pthis.asyncLoadStatus = ASYNC_LOAD_STATUS_LOADING;
            pthis.StartCoroutine(pthis.unpackImpl(bundle));
        }
    }

    static public int GetAsyncLoadStatus()
    {
        if (pthis == null)
        {
            return ASYNC_LOAD_STATUS_UNSET;
        }
        else
        {
            return pthis.asyncLoadStatus;
        }
    }

    IEnumerator unpackImpl(AssetBundle bundle)
    {
        AssetBundleRequest req = null;
        if (bundle.Contains(FILE_LIST))
        {
            DebugEx.Log("!!!! fileList load");
            // The request is polled once per frame until it is done.
            req = bundle.LoadAsync(FILE_LIST, typeof(TextAsset));
            if (req == null)
            {
                asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
                DebugEx.Log("!!!! fileList load async error");
            }
            else
            {
                while (!req.isDone)
                {
                    DebugEx.Log("!!!! fileList load wait");
                    yield return null;
                }

                TextAsset list = (TextAsset)req.asset;
                // Split() with no arguments splits on any whitespace, so entries may be separated
                // by spaces or line breaks.
                string[] audioList = list.ToString().Split();

                // All listed entries start loading first and are then awaited in list order. Names
                // missing from the bundle get a null slot and are skipped.
                AssetBundleRequest[] reqList = new AssetBundleRequest[audioList.Length];
                for (int i = 0; i < audioList.Length; i++)
                {
                    string[] pair = audioList[i].Split(',');
                    if (bundle.Contains(pair[0]))
                    {
                        DebugEx.Log("!!!! load async:" + pair[0]);
                        reqList[i] = bundle.LoadAsync(pair[0], typeof(TextAsset));
                    }
                    else
                    {
                        reqList[i] = null;
                    }
                }

                for (int i = 0; i < audioList.Length; i++)
                {
                    if (reqList[i] != null)
                    {
                        while (!reqList[i].isDone)
                        {
                            yield return null;
                        }

                        string[] pair = audioList[i].Split(',');
                        string path = GetSavePath();
                        if (path != null)
                        {
                            TextAsset data = (TextAsset)reqList[i].asset;
                            if (data == null)
                            {
                                DebugEx.LogWarning(pair[0] + " is null.");
                                continue;
                            }
                            string fileName = pair[0];
                            // For example, entry "_foo" with extension "ogg" is written as
                            // ".foo.ogg".
                            fileName = fileName.StartsWith("_") ? "." + fileName.Substring(1) : fileName;
                            // Entries without an extension are skipped with a warning rather than
                            // failing the run.
                            if (pair.Length < 2)
                            {
                                DebugEx.LogWarning("invalid file name: " + pair[0]);
                                continue;
                            }
                            string filePath = path + fileName + "." + pair[1];
                            try
                            {
                                File.WriteAllBytes(filePath, data.bytes);
                            }
                            catch (System.Exception e)
                            {
                                // A write failure stops the whole run with ERROR; files already
                                // written stay on disk.
                                asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
                                DebugEx.LogWarning("write error: " + filePath + " " + e.Message);
                                yield break;
                            }
                            DebugEx.Log("!!!! write file: " + filePath);
                        }
                    }
                }
                // FINISH is set even if some entries were skipped for missing data or names.
                asyncLoadStatus = ASYNC_LOAD_STATUS_FINISH;
                DebugEx.Log("!!!! load finish");
            }
        }
        else
        {
            asyncLoadStatus = ASYNC_LOAD_STATUS_ERROR;
            DebugEx.Log("!!!! fileList not found asset bundle");
        }
    }

    bool unpack(AssetBundle bundle)
    {
        if (bundle.Contains(FILE_LIST))
        {
            TextAsset assetFileList = (TextAsset)bundle.Load(FILE_LIST, typeof(TextAsset));
            if (assetFileList != null)
            {
                string path = GetSavePath();
                string[] audioList = assetFileList.ToString().Split();
                for (int i = 0; i < audioList.Length; i++)
                {
                    string[] pair = audioList[i].Split(',');
                    if (bundle.Contains(pair[0]))
                    {
                        TextAsset sound = (TextAsset)bundle.Load(pair[0], typeof(TextAsset));
                        // Entries are skipped without a log when their load returns null or no
                        // save path is available.
                        if (sound != null && path != null)
                        {
                            // A leading "_" becomes "." in the written file name, as in the async path.
                            string fileName = pair[0].StartsWith("_") ? "." + pair[0].Substring(1) : pair[0];
                            File.WriteAllBytes(path + fileName + "." + pair[1], sound.bytes);
                        }
                    }
                }
                // Returns true once the file list loads, whatever happened to individual entries.
                return true;
            }
            else
            {
                DebugEx.Log("!!!! fileList load error");
            }
        }
        else
        {
            DebugEx.Log("!!!! fileList not found asset bundle");
        }
        return false;
    }
}
