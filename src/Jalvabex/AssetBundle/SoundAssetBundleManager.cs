/*
 * Manages the sound data that arrives in asset bundles and drives the DNSound system through
 * setup, table loading and teardown. Bundles whose file name starts with "Sound@" are unpacked
 * into a save folder under Application.persistentDataPath, where the downloaded table named by
 * SDT_FILE and the .ogg files sit side by side. InitSound is the main path. It ends any running
 * sound system, moves files from an older save location, starts DNSound with a table, then waits
 * for status 2 and for LoadAll to drain, publishing its progress in currentInitState.
 * AddSoundTable and ReloadSound feed the downloaded table into a system that is already running,
 * and overlapping AddSoundTable callers queue behind the isAddSoundTable flag.
 */
using JALVABEX.Core;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVABEX.AssetBundle
{
    /// <summary>
    /// Assetbundle県際棋紛曇弗何
    /// </summary>
    public static class SoundAssetBundleManager
    {
        public const string ASSET_BUNDLE_DIR = "SoundAssetBundle";
        public const string SDT_FILE = "a_sound_add.sdt";
        /// <summary>
        /// Counts the AddSoundTable runs that got past the wait. It is incremented even when the
        /// table file turns out to be missing, and it decides both the table id and whether
        /// AddTable or UpdateTable is called.
        /// </summary>
        public static int addSoundTableNum;
        /// <summary>
        /// Set while one AddSoundTable run is active; later callers keep yielding until it is
        /// cleared, so their table calls are not interleaved.
        /// </summary>
        private static bool isAddSoundTable;
        /// <summary>
        /// Last stage InitSound reached. Negative values mark where it stopped (NO_FILE, ERROR),
        /// and FINISHED marks completion.
        /// </summary>
        public static initState currentInitState;

        /// <summary>
        /// streamingAssets幻胤茅創輝注壓Application.dataPath住住住住住住住住
        /// </summary>
        private static bool useStreamingAssets = false;

        /// <summary>
        /// SoundAssetBundleManager.UseStreamingAssets幻胤
        /// </summary>
        /// <value> true : streamingAssets幻胤茅創輝注壔false : Application.dataPath住住住住住住住住</value>
        public static bool
            UseStreamingAssets
        {
            get
            {
                return useStreamingAssets;
            }
        }

        /// <summary>
        /// Starts an asynchronous unpack and yields each frame while the unpacker reports 1. A
        /// result of -1 is only logged. Either way the bundle is unloaded with false, so objects
        /// already loaded from it stay alive.
        /// </summary>
        public static IEnumerator
            UnpackSound(UnityEngine.AssetBundle ab)
        {
            Debug.Log("start unpack sound : " + ab.name);
            AssetBundleUnpacker.UnpackAsync(ab);
            while (AssetBundleUnpacker.GetAsyncLoadStatus() == 1)
            {
                yield return null;
            }
            if (AssetBundleUnpacker.GetAsyncLoadStatus() == -1)
            {
                Debug.LogError("failed to unpack sound. " + ab.name);
            }
            Debug.Log("end unpack sound : " + ab.name);
            ab.Unload(false);
        }

        /// <summary>
        /// 盾鷹krAssetBundle議坪弼譜崔についてサウンド購沐議坪弼貧音寄弼父
        /// </summary>
        /// <returns></returns>
        public static bool
            IsSoundAssetBundle(string url)
        {
            // SoundAssetBundle議坪弼河じ考判唔
            string filename = System.IO.Path.GetFileNameWithoutExtension(url);
            bool isSoundAssetBundle = filename.StartsWith("Sound@");
            Debug.Log("filename : " + filename + " return : " + isSoundAssetBundle);
            return isSoundAssetBundle;
        }

        /// <summary>
        /// AB縮↑云SDT猟周
        /// </summary>
        /// <param name="url"></param>
        public static bool
            UnpackTableFile(string url)
        {
            UnityEngine.AssetBundle ab = AssetBundleManager.GetAssetBundle(url);
            string filename = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(url));
            bool result;
            if (!ab.Contains(filename))
            {
                Debug.LogError("No " + filename + " found.");
                result = false;
            }
            var tableFile = ab.Load(filename, typeof(TextAsset)) as TextAsset;
            if (tableFile == null)
            {
                Debug.LogError("Failed to unpack sound table file. " + filename);
                result = false;
            }
            else
            {
                // The saved file drops the "Sound@" prefix and gets .sdt, so the example above is
                // written as a_sound_add.sdt in the save folder, the name SDT_FILE expects.
                string prefix = filename.Replace("Sound@", string.Empty);
                string path = SoundAssetBundleManager.GetSoundSavePath() + prefix + ".sdt";
                try
                {
                    // WriteAllBytes overwrites an existing file of the same name; any exception is
                    // caught and turned into a false result.
                    File.WriteAllBytes(path, tableFile.bytes);
                    Debug.Log("unpack sound table file. " + path);
                    result = true;
                }
                catch (System.Exception)
                {
                    Debug.LogError("failed to unpack sound table file. " + path);
                    result = false;
                }
            }
            // Reached on every path, so the bundle is always unloaded; passing false keeps the
            // loaded TextAsset usable.
            ab.Unload(false);
            return result;
        }

        /// <summary>
        /// Builds one download URL for every version-list key that starts with "Sound@", as BaseUrl
        /// plus the key's path plus .unity3d. If no sound bundles are listed, the list is empty.
        /// </summary>
        public static List<string> GetSoundList()
        {
            var soundList = new List<string>();
            foreach (KeyValuePair<string,List<string>> vs in AssetBundleManager.AssetBundleVersionList)
            {
                if (vs.Key.StartsWith("Sound@"))
                {
                    string url = AssetBundleManager.BaseUrl + AssetBundleManager.GetPathByFilename(vs.Key) + ".unity3d";
                    soundList.Add(url);
                }
            }
            return soundList;
        }

        /// <summary>
        /// OS考に弼子侍克⇧013▲兵
        /// </summary>
        /// <returns></returns>
        public static string
            GetTableFilePath()
        {
            // Fixed relative table path shipped with the app; InitSound passes it as the table
            // when UseStreamingAssets is true.
            string path = "Sound/Android/app/a_sound.sdt";
            return path;
        }

        /// <summary>
        /// OS考に貧音掴罷序泣擦⇧013▲兵
        /// </summary>
        /// <returns></returns>
        public static string
            GetSoundPath()
        {
            // Passed to DNSound alongside the download folder in every InitSystemOption and
            // ReloadTable call made here.
            string path = "Sound/Android/app/";
            return path;
        }

        /// <summary>
        /// ダウンロードした貧音掴罷序泣も住住
        /// </summary>
        /// <returns></returns>
        public static string
            GetSoundSavePath()
        {
            string path = string.Empty;
            path = UnityEngine.Application.persistentDataPath;
            // Avoids a doubled slash: a persistentDataPath of "/data/files" becomes
            // "/data/files/SoundAssetBundle/".
            if (!path.EndsWith("/"))
            {
                path += "/";
            }

            // The trailing slash lets callers append file names directly, and InitSound's old-path
            // lookup depends on it.
            path += ASSET_BUNDLE_DIR + "/";
            return path;
        }

        /// <summary>
        /// ダウンロードした貧音掴罷序泣音注辛宀
        /// </summary>
        /// <param name="name">省議貧貧音孖格設峺不狛貧貧音兆</param>
        /// <returns></returns>
        public static bool
            IsAddSound(string name = "")
        {
            bool isAdd = false;
            // An empty name checks for the downloaded table file. Any other name checks for
            // name.ogg in the save folder, so "bgm" looks for SoundAssetBundle/bgm.ogg.
            if (name == string.Empty)
            {
                isAdd = File.Exists(GetSoundSavePath() + SDT_FILE);
            }
            else
            {
                isAdd = File.Exists(GetSoundSavePath() + name + ".ogg");
            }
            return isAdd;
        }

        /// <summary>
        /// 僅宸興神貧音孖をDNSound.AddTable
        /// </summary>
        /// <returns>IEnumerator</returns>
        public static IEnumerator
            AddSoundTable()
        {
            // Waits for a run already in progress to clear the flag before claiming it.
            if (isAddSoundTable)
            {
                // 喇壓僅宸忖宸中の嶄仟議和夸葎
                while (isAddSoundTable)
                {
                    yield return null;
                }
            }

            isAddSoundTable = true;
            addSoundTableNum++;

            string dlTableFilePath = GetSoundSavePath() + SDT_FILE;
            string dlSoundPath = GetSoundSavePath();
            // A missing table ends the run early, but the flag is still cleared so waiting callers
            // can go on.
            if (!File.Exists(dlTableFilePath))
            {
                Debug.Log("no sound table found. " + dlTableFilePath);
                isAddSoundTable = false;
                yield break;
            }

            // Status 2 is the state the other coroutines wait for after InitSystemOption. Until it
            // is reached, the whole InitSound sequence runs instead of a table call.
            bool isSystemActive = (DNSound.GetSystemStatus() == 2);
            // With UseStreamingAssets false the id is 0 and UpdateTable is chosen. With it true
            // and the system running, the first run (count 1) calls AddTable with id 1, and the
            // second run calls UpdateTable with id 2.
            int tableId = (isSystemActive && UseStreamingAssets) ? addSoundTableNum : 0;
            if (!isSystemActive)
            {
                // 僅宸興神貧音孖議debug爺秘岷③
                var initSound = InitSound();
                while (initSound.MoveNext())
                {
                    yield return null;
                }
            }
            else
            {
                // addSoundTableNum=0議扮昆(SDCard貧音亳戦體)賠騒村AddTable;徭篆議扮寂贋刈AddTable
                int ret = ((!UseStreamingAssets || addSoundTableNum > 1) ?
                    DNSound.UpdateTable(dlTableFilePath, tableId, true) :
                    DNSound.AddTable(tableId, dlTableFilePath, dlSoundPath, tableId, true));

                string logMsg = ((!UseStreamingAssets || addSoundTableNum > 1) ?
                    "DNSound.UpdateTable(" + dlTableFilePath + ", " + tableId + ", true)  result:" + ret :
                    "DNSound.AddTable(" + tableId + ", " + dlTableFilePath + ", " + dlSoundPath + ", " + tableId + ", true)  result:" + ret);
                // A nonzero return from the chosen DNSound call is logged as an error, and the
                // status loop is skipped.
                if (ret != 0)
                {
                    Debug.LogError(logMsg);
                }
                else
                {
                    Debug.Log(logMsg);
                    // Polls the table status every frame. A status of 0 logs a missing id and
                    // stops. A status of 2 reloads the same id with both the app and download
                    // folders and waits for the reload. A status of 1 only logs, and any other
                    // value keeps polling.
                    while (true)
                    {
                        // addSoundTableNum=0議扮昆(SDCard貧音亳戦體)賠騒村GetUpdateTableStatus;徭篆議扮寂贋刈GetAddTableStatus
                        int status = ((!UseStreamingAssets || addSoundTableNum > 1) ? DNSound.GetUpdateTableStatus(tableId) :
                            DNSound.GetAddTableStatus(tableId));
                        if (status == 0)
                        {
                            // 僅宸興神悶嬬貶
                            Debug.LogError("DNSound Load ID (" + tableId + ") not found");
                            break;
                        }
                        else if (status == 2)
                        {
                            // 僅宸興神互壙崗貧音孖払扮仇ReloadTable
                            string dirPath = SoundAssetBundleManager.GetSoundPath();
                            Debug.Log("DNSound.ReloadTable(" + tableId + "," + tableId + "," + dlTableFilePath + "," + dirPath + "," + dlSoundPath + ")");
                            DNSound.ReloadTable(tableId, tableId, dlTableFilePath, dirPath, dlSoundPath);
                            // Waits while the reload reports 1; any other status ends the wait,
                            // including failure.
                            while (DNSound.GetReloadTableStatus(tableId) == 1)
                            {
                                yield return 0;
                            }
                            break;
                        }
                        else if (status == 1)
                        {
                            // 僅宸興神僅宸copllte払扮
                            Debug.Log("DNSound TableStatus " + status);
                        }
                        yield return 0;
                    }
                }
            }

            // Cleared on every path that reaches the end, error branches included, so the next
            // queued caller can start.
            isAddSoundTable = false;
        }

        /// <summary>
        /// 僅宸興神互壙崗AB戻廨貧音孖
        /// </summary>
        /// <returns></returns>
        public static IEnumerator
            ReloadSound()
        {
            string tableFilePath = SoundAssetBundleManager.GetTableFilePath();
            string soundPath = SoundAssetBundleManager.GetSoundPath();
            string dlTableFilePath = GetSoundSavePath() + SDT_FILE;
            string dlSoundPath = GetSoundSavePath();
            // 互壙崗AB戻廨縮↑云貧音孖
            if (!IsAddSound())
            {
                // Without a downloaded table there is nothing to reload, so the coroutine stops
                // with only a warning.
                Debug.LogWarning("DNSound no sound table found.");
                yield break;
            }

            // Table 0 is reloaded from the downloaded table; a nonzero return ends the coroutine
            // after logging.
            int retLabelSoundTable = DNSound.ReloadTable(0, 0, dlTableFilePath, soundPath, dlSoundPath);

            string logMsg = "DNSound.ReloadTable(0, 0, " + dlTableFilePath + ", " + soundPath + ", " + dlSoundPath + ") result:" + retLabelSoundTable;

            if (retLabelSoundTable != 0)
            {
                Debug.LogError(logMsg);
                yield break;
            }
            else
            {
                Debug.Log(logMsg);
                // Yields each frame while the reload status is 1, logging the status on each pass.
                while (DNSound.GetReloadTableStatus(0) == 1)
                {
                    Debug.Log("DNSound.GetReloadTableStatus(0) : " + DNSound.GetReloadTableStatus(0));
                    yield return 0;
                }
                // When UseStreamingAssets is true, the downloaded table is then added through
                // AddSoundTable, and the loop waits for system status 2 again.
                if (IsAddSound() && UseStreamingAssets)
                {
                    Debug.Log("AddSoundTable");
                    var adss = AddSoundTable();
                    while (adss.MoveNext())
                    {
                        yield return 0;
                    }
                    while (DNSound.GetSystemStatus() != 2)
                    {
                        yield return 0;
                    }
                }
                Debug.Log("DNSound ReloadSound end");
            }
        }

        /// <summary>
        /// 貧音孖を學塀する
        /// </summary>
        /// <returns></returns>
        public static IEnumerator
            InitSound()
        {
            // The state starts at PREPARE and is overwritten at each stage, so callers can poll
            // progress without holding the enumerator.
            currentInitState = initState.PREPARE;

            string tableFilePath = SoundAssetBundleManager.GetTableFilePath();
            string soundPath = SoundAssetBundleManager.GetSoundPath();
            string dlTableFilePath = GetSoundSavePath() + SDT_FILE;
            string dlSoundPath = GetSoundSavePath();

            // debug爺秘貫音孖刮秘DNSound.End()
            var sysStatus = DNSound.GetSystemStatus();
            // Any nonzero system status is ended before the system is initialised again below.
            if (sysStatus != 0)
            {
                // 僅宸兆扮仇End
                Debug.Log("End sound system.");
                int retEnd = DNSound.End();
                Debug.Log("DNSound.End() return:" + retEnd);
            }

            // dlSoundPath購沐貧音孖議hags侭嗤払扮仇
            if (!Directory.Exists(dlSoundPath))
            {
                Directory.CreateDirectory(dlSoundPath);
                string createDirLog = "Failed to Directory.CreateDirectory()";
                // The directory is checked again after being created. If it still does not exist,
                // the state becomes NO_FILE and initialisation stops.
                if (!Directory.Exists(dlSoundPath))
                {
                    Debug.LogError(createDirLog);
                    currentInitState = initState.NO_FILE;
                    yield break;
                }
                Debug.Log("Sound directory was created successfully.");
            }

            // Strips the last folder from the save path, so "/data/files/SoundAssetBundle/" gives
            // "/data/files". Starting the search at Length - 2 skips the trailing slash.
            string oldDlSoundPath = dlSoundPath.Substring(0, dlSoundPath.LastIndexOf("/", dlSoundPath.Length - 2));
            string oldDlTableFilePath = oldDlSoundPath + "/" + SDT_FILE;
            if (File.Exists(oldDlTableFilePath))
            {
                currentInitState = initState.FILE_MOVE;
                // The old .ogg files are moved only when the old table exists. Each file replaces
                // one of the same name in the new folder, a failed move is logged and skipped, and
                // one frame is yielded per file.
                var soundFiles = Directory.GetFiles(oldDlSoundPath, "*.ogg");
                if (soundFiles.Length > 0)
                {
                    foreach (var soundFile in soundFiles)
                    {
                        var filename = Path.GetFileName(soundFile);
                        // Swapping the table name in the table path gives the save folder plus the
                        // sound file's name.
                        var newPath = dlTableFilePath.Replace(SDT_FILE, filename);
                        Debug.Log("File.Move(" + soundFile + ", " + newPath + ")");
                        try
                        {
                            // 耽唯景嶝
                            if (File.Exists(newPath))
                            {
                                File.Delete(newPath);
                            }

                            File.Move(soundFile, newPath);
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError(string.Format("failed to move {0}. {1}", filename, e.Message));
                        }
                        yield return 0;
                    }
                }

                Debug.Log("File.Move(" + oldDlTableFilePath + ", " + dlTableFilePath + ")");
                try
                {
                    // The old table is moved last, replacing any table already in the new folder;
                    // a failure is only logged.
                    if (File.Exists(dlTableFilePath))
                    {
                        File.Delete(dlTableFilePath);
                    }

                    File.Move(oldDlTableFilePath, dlTableFilePath);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(string.Format("failed to move {0}. {1}", oldDlTableFilePath, e.Message));
                }
            }

            // If the save folder still has no table after the move step, initialisation stops with
            // NO_FILE.
            if (!File.Exists(dlTableFilePath))
            {
                currentInitState = initState.NO_FILE;
                yield break;
            }

            int res; string logMsg;
            // Without streaming assets, the downloaded table itself starts the system and must
            // exist. With streaming assets, the built-in table is used either way, and the
            // downloaded table is added later through AddSoundTable.
            if (!UseStreamingAssets)
            {
                if (IsAddSound())
                {
                    res = DNSound.InitSystemOption(0, dlTableFilePath, soundPath, dlSoundPath);
                    logMsg = "DNSound.InitSystemOption(0, " + dlTableFilePath + ", " + soundPath + ", " + dlSoundPath + ") result:" + res;
                }
                else
                {
                    Debug.Log("DNSound no sound table found.");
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
            // A nonzero result sets ERROR, and the coroutine ends without the load steps.
            if (res != 0)
            {
                Debug.LogError(logMsg);
                currentInitState = initState.ERROR;
            }
            else
            {
                Debug.Log(logMsg);
                currentInitState = initState.INIT_SYSTEM;
                // Waits one frame at a time until the system reports status 2, with no timeout.
                while (true)
                {
                    if (DNSound.GetSystemStatus() == 2)
                    {
                        break;
                    }
                    yield return 0;
                }
                // This is the same add step as in ReloadSound, done before LoadAll is issued.
                if (IsAddSound() && UseStreamingAssets)
                {
                    Debug.Log("AddSoundTable");
                    var adss = AddSoundTable();
                    while (adss.MoveNext())
                    {
                        yield return 0;
                    }
                    while (DNSound.GetSystemStatus() != 2)
                    {
                        yield return 0;
                    }
                }
                Debug.Log("DNSound.LoadAll");
                currentInitState = initState.LOADING;
                DNSound.LoadAll();
                // After LoadAll the coroutine waits until no labels are pending, and only then
                // sets FINISHED.
                while (DNSound.GetLoadWaitLabelNum() != 0)
                {
                    yield return 0;
                }
                Debug.Log("DNSound InitSound finished.");
                currentInitState = initState.FINISHED;
            }
        }

        /// <summary>
        /// Deletes the downloaded sound files.
        /// </summary>
        /// <returns></returns>
        public static IEnumerator
            DeleteSoundData()
        {
            // The system is ended first; a failure here is only a warning, and deletion goes on.
            int ret = DNSound.End();
            if (ret
                != 0)
            {
                Debug.LogWarning("Failed to DNSound.End()");
            }

            string dir = GetSoundSavePath();
            if (!Directory.Exists(dir))
            {
                Debug.LogWarning("sound directory not found. " + dir);
                yield break;
            }

            // Only files directly in the save folder are listed. Each one is deleted on its own
            // frame, and a failure is logged without stopping the rest.
            var soundFiles = Directory.GetFiles(dir);
            if (soundFiles.Length <= 0)
            {
                Debug.LogWarning("sound files not found. " + dir);
                yield break;
            }

            foreach (var soundFile in soundFiles)
            {
                try
                {
                    Debug.Log("File.Delete : " + soundFile);
                    File.Delete(soundFile);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.Message);
                }
                yield return null;
            }
        }

        /// <summary>
        /// 貧音孖篇兜
        /// </summary>
        public static void
            SetSoundSetting()
        {
            Debug.Log("SetSoundSetting");
            // 兜兵幻怏議優真峪
            if (!SystemData.GetSoundOff())
            {
                // A stored volume of -1 counts as unset and becomes 1. The value is multiplied by
                // 100, so 0.5 becomes 50.
                float bgmSoundVolume = (SystemData.GetBgmVolume() != -1 ? SystemData.GetBgmVolume() : 1f) * 100;
                // Channel 0 is silenced when IsOtherAudioPlaying reports true, while channel 1
                // still gets the same volume.
                float bgmVolume = DNSound.IsOtherAudioPlaying() ? 0 : bgmSoundVolume;
                float soundVolume = bgmSoundVolume;
                // The int cast drops the fraction, so 0.333 times 100 is set as 33.
                DNSound.SetMasterVolume(0, (int)bgmVolume, 0);
                DNSound.SetMasterVolume(1, (int)soundVolume, 0);
            }
            else
            {
                // With sound off, both channels are set to 0.
                DNSound.SetMasterVolume(0, 0, 0);
                DNSound.SetMasterVolume(1, 0, 0);
            }
        }

        /// <summary>
        /// Values below zero record where InitSound stopped, and the positive values follow the
        /// order it passes through. InitSound itself does not set WAIT.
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
        }
    }
}
