/*
 * Manages downloaded sound data for the DNSound system: unpacking sound bundles, saving table
 * files under a folder in persistentDataPath, starting the system, adding or reloading tables,
 * applying volumes and deleting saved files. The IEnumerator methods are coroutines, and nested
 * ones are stepped with MoveNext so their yields become frames of the caller. InitSound moves
 * files from the parent folder into the save folder, calls InitSystemOption, waits for a system
 * status of 2, optionally runs AddSoundTable, then loads everything. Shared static state links the
 * steps: currentInitState reports InitSound's progress, isAddSoundTable makes AddSoundTable runs
 * wait for each other, and addSoundTableNum counts those runs.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンドアセットバンドルを管理するクラス
/// </summary>
public static class SoundAssetBundleManager
{
    /// <summary>
    /// Subfolder appended to persistentDataPath by GetSoundSavePath.
    /// </summary>
    public const string ASSET_BUNDLE_DIR = "SoundAssetBundle"; //デバイスの保存先ディレクトリ
    /// <summary>
    /// Name of the downloaded table inside the save folder; IsAddSound without a name checks for
    /// this file.
    /// </summary>
    public const string SDT_FILE = "a_sound_add.sdt";

    /// <summary>
    /// Raised once per AddSoundTable run that gets past its wait; with UseStreamingAssets it
    /// becomes the table id, and a value above 1 picks UpdateTable over AddTable.
    /// </summary>
    public static int addSoundTableNum = 0;
    /// <summary>
    /// Set while an AddSoundTable run is active; later runs poll each frame until it clears.
    /// </summary>
    private static bool isAddSoundTable = false;

    private static bool useStreamingAssets = false;
    public static bool UseStreamingAssets
    {
        get
        {
            return useStreamingAssets;
        }
    }

    /// <summary>
    /// サウンドファイルアンパック
    /// </summary>
    /// <param name="ab">アンパック対象のアセットバンドル</param>
    public static IEnumerator UnpackSound(AssetBundle ab)
    {
        DebugEx.Log("start unpack sound : " + ab.name);

        AssetBundleUnpacker.UnpackAsync(ab);
        // Status 1 is polled once per frame; -1 after the wait is logged as a failure, and any
        // other value ends quietly.
        while (AssetBundleUnpacker.GetAsyncLoadStatus() == 1)
        {
            yield return null;
        }

        if (AssetBundleUnpacker.GetAsyncLoadStatus() == -1)
        {
            DebugEx.LogError("failed to unpack sound. " + ab.name);
        }

        DebugEx.Log("end unpack sound : " + ab.name);
        ab.Unload(false); // アンロードしないとテーブルファイル(*.sdt)が残ってしまう。
    }

    public static bool IsSoundAssetBundle(string url)
    {
        string filename = Path.GetFileNameWithoutExtension(url);
        bool ret = filename.StartsWith("Sound@");
        DebugEx.Log("filename : " + filename + " return : " + ret);
        return ret;
    }

    public static bool UnpackTableFile(string url)
    {
        AssetBundle ab = AssetBundleManager.GetAssetBundle(url);

        string filename = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(url));
        bool ret;
        if (ab.Contains(filename) == false)
        {
            DebugEx.LogError("No " + filename + " found.");
            ret = false;
        }

        TextAsset tableTextAsset = (TextAsset)ab.Load(filename, typeof(TextAsset));

        if (tableTextAsset == null)
        {
            DebugEx.LogError("Failed to unpack sound table file. " + filename);
            ret = false;
        }
        else
        {
            // Example: asset "Sound@bgm" is saved as "<save folder>bgm.sdt".
            string tableFileName = filename.Replace("Sound@", string.Empty);
            string saveTableFilePath = GetSoundSavePath() + tableFileName + ".sdt";
            try
            {
                // Write errors, such as a missing save folder, are logged and returned as false
                // instead of thrown; InitSound creates the folder.
                File.WriteAllBytes(saveTableFilePath, tableTextAsset.bytes);
                DebugEx.Log("unpack sound table file. " + saveTableFilePath);
                ret = true;
            }
            catch (System.Exception)
            {
                DebugEx.LogError("failed to unpack sound table file. " + saveTableFilePath);
                ret = false;
            }
        }

        // Unload(false) releases the bundle but keeps the already loaded TextAsset.
        ab.Unload(false);
        return ret;
    }

    public static List<string> GetSoundList()
    {
        List<string> ret = new List<string>();

        foreach (KeyValuePair<string, List<string>> pair in AssetBundleManager.AssetBundleVersionList)
        {
            // Only version-list keys starting with "Sound@" become urls: BaseUrl, the key's path
            // and ".unity3d".
            if (pair.Key.StartsWith("Sound@"))
            {
                string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(pair.Key) + ".unity3d";
                ret.Add(url);
            }
        }

        return ret;
    }

    public static string GetTableFilePath()
    {
        // Fixed relative table; InitSound passes it to InitSystemOption only when
        // UseStreamingAssets is set.
        string url = "Sound/Android/app/a_sound.sdt";
        return url;
    }

    public static string GetSoundPath()
    {
        // Fixed relative sound folder passed alongside the save folder to the init and reload
        // calls.
        string url = "Sound/Android/app/";
        return url;
    }

    public static string GetSoundSavePath()
    {
        string saveDir = string.Empty;
        saveDir = Application.persistentDataPath;
        // Example: "/files" becomes "/files/SoundAssetBundle/"; the trailing slash lets callers
        // append file names directly.
        if (saveDir.EndsWith("/") == false)
        {
            saveDir += "/";
        }
        saveDir += ASSET_BUNDLE_DIR + "/";

        return saveDir;
    }

    public static bool IsAddSound(string name = "")
    {
        bool ret = false;
        // Empty name checks the downloaded table; any other name is checked as an .ogg in the save
        // folder, so "se01" means "<save folder>se01.ogg".
        if (name == string.Empty)
        {
            ret = File.Exists(GetSoundSavePath() + SDT_FILE);
        }
        else
        {
            ret = File.Exists(GetSoundSavePath() + name + ".ogg");
        }
        return ret;
    }

    public static IEnumerator AddSoundTable()
    {
        if (isAddSoundTable == true)
        {
            while(isAddSoundTable == true)
            {
                yield return null;
            }
        }

        // Every exit below clears the flag again, both the early return and the end of the method.
        isAddSoundTable = true;
        addSoundTableNum++;
  
        string dlTableFilePath = GetSoundSavePath() + SDT_FILE;
        string dlSoundPath = GetSoundSavePath();

        // Without a downloaded table there is nothing to add.
        if (File.Exists(dlTableFilePath) == false)
        {
            DebugEx.Log("no sound table found. " + dlTableFilePath);
            isAddSoundTable = false;
            yield break;
        }

        // 2 is the status this class waits for before using the system; any other value runs
        // InitSound instead of adding a table.
        bool isSystemActive = (DNSound.GetSystemStatus() == 2);

        // The id stays 0 unless UseStreamingAssets is set and the system is running; then the run
        // count is used, so the second such run uses id 2.
        int tableId = 0;
        if (UseStreamingAssets && isSystemActive == true)
        {
            tableId = addSoundTableNum;
        }

        if (isSystemActive == false)
        {
            IEnumerator initSound = InitSound();
            while (initSound.MoveNext())
            {
                yield return null;
            }
        }
        else
        {
            int ret = -1;
            string logMsg = string.Empty;

            // The first streaming-assets run adds the table; later runs, or any run without
            // streaming assets, update it.
            if (!UseStreamingAssets || addSoundTableNum > 1)
            {
                ret = DNSound.UpdateTable(dlTableFilePath, tableId, true);
                logMsg = "DNSound.UpdateTable(" + dlTableFilePath + ", " + tableId + ", true)  result:" + ret;
            }
            else
            {
                ret = DNSound.AddTable(tableId, dlTableFilePath, dlSoundPath, tableId, true);
                logMsg = "DNSound.AddTable(" + tableId + ", " + dlTableFilePath + ", " + dlSoundPath + ", " + tableId + ", true)  result:" + ret;
            }

            if(ret != 0)
            {
                DebugEx.LogError(logMsg);
            }
            else
            {
                DebugEx.Log(logMsg);
                // Polled once per frame: 0 ends with an error, 2 reloads and ends, and 1 or other
                // values keep waiting.
                while (true)
                {
                    int status = -1;
                    if (!UseStreamingAssets || addSoundTableNum > 1)
                    {
                        status = DNSound.GetUpdateTableStatus(tableId);
                    }
                    else
                    {
                        status = DNSound.GetAddTableStatus(tableId);
                    }

                    if (status == 0)
                    {
                        DebugEx.LogError("DNSound Load ID (" + tableId + ") not found");
                        break;
                    }
                    else if (status == 2)
                    {
                        DebugEx.Log("DNSound.ReloadTable(" + tableId + "," + tableId + "," + dlTableFilePath + "," + GetSoundPath() + "," + dlSoundPath + ")");
                        // Once the table is ready it is reloaded so the downloaded files take
                        // effect, and the loop ends once the reload no longer reports 1.
                        DNSound.ReloadTable(tableId, tableId, dlTableFilePath, GetSoundPath(), dlSoundPath);

                        while (DNSound.GetReloadTableStatus(tableId) == 1)
                        {
                            yield return 0;
                        }
                        break;
                    }
                    else
                    {
                        if (status == 1)
                        {
                            DebugEx.Log("DNSound TableStatus " + status);
                        }

                        yield return 0;
                    }
                }
            }
        }

        // Reached after both the InitSound path and the add or update path, whatever their result.
        isAddSoundTable = false;
    }

    public static IEnumerator ReloadSound()
    {
        string tableFilePath = GetTableFilePath();
        string soundPath = GetSoundPath();
        string dlTableFilePath = GetSoundSavePath() + SDT_FILE;
        string dlSoundPath = GetSoundSavePath();

        // Without the downloaded table there is nothing to reload.
        if (IsAddSound() == false)
        {
            DebugEx.LogWarning("DNSound no sound table found.");
            yield break;
        }

        // Reloads table id 0 from the downloaded table, then waits each frame while its reload
        // status is 1.
        int res = DNSound.ReloadTable(0, 0, dlTableFilePath, soundPath, dlSoundPath);
        string logMsg = "DNSound.ReloadTable(0, 0, " + dlTableFilePath + ", " + soundPath + ", " + dlSoundPath + ") result:" + res;

        if (res != 0)
        {
            DebugEx.LogError(logMsg);
            yield break;
        }
        else
        {
            DebugEx.Log(logMsg);
            while (DNSound.GetReloadTableStatus(0) == 1)
            {
                DebugEx.Log("DNSound.GetReloadTableStatus(0) : " + DNSound.GetReloadTableStatus(0));
                yield return 0;
            }

            // Same follow-up as in InitSound: with streaming assets the downloaded table is added
            // on top, then the system status must return to 2.
            if (IsAddSound() && UseStreamingAssets)
            {
                DebugEx.Log("AddSoundTable");
                IEnumerator addSoundTable = AddSoundTable();
                while (addSoundTable.MoveNext())
                {
                    yield return 0;
                }

                // サブシステムをアクティブにするのを待つ。念のため。
                while (DNSound.GetSystemStatus() != 2)
                {
                    yield return 0;
                }
            }

            DebugEx.Log("DNSound ReloadSound end");
        }
    }

    /// <summary>
    /// Progress values InitSound writes to currentInitState; negative values are failures and
    /// FINISHED is the end.
    /// </summary>
    public enum initState
    {
        NO_FILE = -2,
        ERROR = -1,
        WAIT = 0,
        PREPARE = 1,
        FILE_MOVE = 2,
        INIT_SYSTEM = 3,
        LOADING = 4,
        FINISHED = 5,
    };

    /// <summary>
    /// Static, so it starts at 0 (WAIT) until InitSound first runs; callers can poll it while the
    /// coroutine works.
    /// </summary>
    public static initState currentInitState;

    public static IEnumerator InitSound()
    {
        currentInitState = initState.PREPARE;

        string tableFilePath = GetTableFilePath();
        string soundPath = GetSoundPath();
        string dlTableFilePath = GetSoundSavePath() + SDT_FILE;
        string dlSoundPath = GetSoundSavePath();

        int status = DNSound.GetSystemStatus();
        // Any nonzero status ends the running system so the init below starts from scratch.
        if (status != 0)
        {
            DebugEx.Log("End sound system.");
            int ret = DNSound.End();
            DebugEx.Log("DNSound.End() return:" + ret);
        }

        if (Directory.Exists(dlSoundPath) == false)
        {
            Directory.CreateDirectory(dlSoundPath);
            string createDirLog = "Failed to Directory.CreateDirectory()";

            // The folder is checked again after creating it; if it still is missing, InitSound
            // stops with NO_FILE.
            if (Directory.Exists(dlSoundPath) == false)
            {
                DebugEx.LogError(createDirLog);
                currentInitState = initState.NO_FILE;
                yield break;
            }
            else
            {
                DebugEx.Log("Sound directory was created successfully.");
            }
        }

        // Example: "/files/SoundAssetBundle/" is searched for "/" before its trailing slash,
        // giving "/files", the parent of the save folder.
        string oldDlSoundPath = dlSoundPath.Substring(0, dlSoundPath.LastIndexOf("/", dlSoundPath.Length - 2));
        string oldDlTableFilePath = oldDlSoundPath + "/" + SDT_FILE;
        // A table in the parent folder triggers moving its .ogg files and then the table into the
        // save folder.
        if (File.Exists(oldDlTableFilePath))
        {
            currentInitState = initState.FILE_MOVE;

            string[] soundFiles = Directory.GetFiles(oldDlSoundPath, "*.ogg");
            if (soundFiles.Length > 0)
            {
                foreach (var file in soundFiles)
                {
                    string fileName = Path.GetFileName(file);
                    // Replacing the table name in the table path gives the same file name inside
                    // the save folder.
                    string newPath = dlTableFilePath.Replace(SDT_FILE, fileName);
                    DebugEx.Log("File.Move(" + file + ", " + newPath + ")");
                    try
                    {
                        if (File.Exists(newPath))
                        {
                            // An existing target is deleted first because File.Move throws when
                            // the destination exists; a failed move is logged and the loop goes
                            // on.
                            File.Delete(newPath);
                        }

                        File.Move(file, newPath);
                    }
                    catch (System.Exception e)
                    {
                        DebugEx.LogError(string.Format("failed to move {0}. {1}", fileName, e.Message));
                    }

                    // One file per frame, so a large move is spread over frames.
                    yield return 0;
                }
            }

            DebugEx.Log("File.Move(" + oldDlTableFilePath + ", " + dlTableFilePath + ")");
            try
            {
                if (File.Exists(dlTableFilePath))
                {
                    File.Delete(dlTableFilePath);
                }

                File.Move(oldDlTableFilePath, dlTableFilePath);
            }
            catch (System.Exception e)
            {
                DebugEx.LogError(string.Format("failed to move {0}. {1}", oldDlTableFilePath, e.Message));
            }
        }

        int res = -1;
        string logMsg = string.Empty;
        

        // If no table is in the save folder, even after the move, there is nothing to start.
        if (File.Exists(dlTableFilePath) == false)
        {
            currentInitState = initState.NO_FILE;
            yield break;
        }

        // Without streaming assets the downloaded table starts the system; with them the fixed
        // table does, and the downloaded one is added later by AddSoundTable.
        if (UseStreamingAssets == false)
        {
            if (IsAddSound())
            {
                res = DNSound.InitSystemOption(0, dlTableFilePath, soundPath, dlSoundPath);
                logMsg = "DNSound.InitSystemOption(0, " + dlTableFilePath + ", " + soundPath + ", " + dlSoundPath + ") result:" + res;
            }
            else
            {
                DebugEx.Log("DNSound no sound table found.");
                currentInitState = initState.NO_FILE;
                yield break;
            }
        }
        else
        {
            if (IsAddSound())
            {
                res = DNSound.InitSystemOption(0, tableFilePath, soundPath, dlSoundPath);
                logMsg = "DNSound.InitSystemOption(0, " + tableFilePath + ", " + soundPath + ", " + dlSoundPath + ") result:" + res;
            }
            else
            {
                res = DNSound.InitSystemOption(0, tableFilePath, soundPath, dlSoundPath);
                logMsg = "DNSound.InitSystem(0, " + tableFilePath + ", " + soundPath + ") result:" + res;
            }
        }

        // Any nonzero result from InitSystemOption stops the run with ERROR.
        if (res != 0)
        {
            DebugEx.LogError(logMsg);
            currentInitState = initState.ERROR;
            yield break;
        }
        else
        {
            DebugEx.Log(logMsg);
            currentInitState = initState.INIT_SYSTEM;

            while (true)
            {
                // Waits frame by frame for status 2 with no time limit.
                if (DNSound.GetSystemStatus() == 2)
                {
                    break;
                }
                yield return 0;
            }

            if (IsAddSound() && UseStreamingAssets)
            {

                DebugEx.Log("AddSoundTable");
                IEnumerator addSoundTable = AddSoundTable();
                while (addSoundTable.MoveNext())
                {
                    yield return 0;
                }

                // サブシステムをアクティブにするのを待つ。念のため。
                while (DNSound.GetSystemStatus() != 2)
                {
                    yield return 0;
                }
            }

            DebugEx.Log("DNSound.LoadAll");
            currentInitState = initState.LOADING;
            // LoadAll is started, then the loop waits until no labels remain waiting.
            DNSound.LoadAll();

            while (DNSound.GetLoadWaitLabelNum() != 0)
            {
                yield return 0;
            }

            DebugEx.Log("DNSound InitSound finished.");
            currentInitState = initState.FINISHED;
        }
    }

    public static void SetSoundSetting()
    {
        DebugEx.Log("SetSoundSetting");

        // Volumes are 0 to 1, with -1 replaced by 1, and scaled to 0 to 100 with truncation, so
        // 0.555 becomes 55. Channel 0 takes BGM volume and is muted while other audio plays;
        // channel 1 takes SE volume; sound off mutes both.
        if (SystemData.GetSoundOff() == false)
        {
            if (DNSound.IsOtherAudioPlaying() == false)
            {
                DNSound.SetMasterVolume(0, (int)((SystemData.GetBgmVolume() != -1 ? SystemData.GetBgmVolume() : 1f) * 100), 0);
            }
            else
            {
                DNSound.SetMasterVolume(0, 0, 0);
            }
            DNSound.SetMasterVolume(1, (int)((SystemData.GetSeVolume() != -1 ? SystemData.GetSeVolume() : 1f) * 100), 0);
        }
        else
        {
            DNSound.SetMasterVolume(0, 0, 0);
            DNSound.SetMasterVolume(1, 0, 0);
        }
    }

    public static IEnumerator DeleteSoundData()
    {
        // A failed End only logs a warning and deletion continues.
        int ret = DNSound.End();
        if (ret != 0)
        {
            DebugEx.LogWarning("Failed to DNSound.End()");
        }

        string dir = GetSoundSavePath();
        if (Directory.Exists(dir) == false)
        {
            DebugEx.LogWarning("sound directory not found. " + dir);
            yield break;
        }

        // Deletes each file directly inside the save folder, one per frame; a failed delete is
        // logged and skipped, and subfolders are left alone.
        string[] soundFiles = Directory.GetFiles(dir);
        if (soundFiles.Length > 0)
        {
            foreach (var file in soundFiles)
            {
                try
                {
                    DebugEx.Log("File.Delete : "+file);
                    File.Delete(file);
                }
                catch (System.Exception e)
                {
                    DebugEx.LogError(e.Message);
                }
                yield return null;
            }
        }
        else
        {
            DebugEx.LogWarning("sound files not found. " + dir);
        }
    }
}
