/*
 * Downloads the game's asset bundles behind a progress display, then applies language and volume
 * settings and moves on to OpSequence. OnInitialize queues every bundle and builds the loading UI.
 * OnUpdate polls the resource manager each frame: it stops on any download error, and otherwise
 * waits until the batch is done and the sound engine reports either active or error. The Sound
 * bundle's callback is what initializes the sound engine, so the last check depends on that bundle
 * arriving. m_isDone makes sure Setup and the sequence change happen only once.
 */
using UnityEngine;

namespace Contra {

public class BootLoadingSequence : ContraSequenceBase {
    private SoundEngine m_soundEngine;
    private LORBERIA.ResourceManager m_resourceManager;
    private LORBERIA.LanguageManager m_languageManager;
    private LORBERIA.UIObject m_loadingUI;
    /// <summary>
    /// Set on the first frame where every condition holds, so later OnUpdate calls cannot repeat
    /// Setup or queue a second OpSequence.
    /// </summary>
    private bool m_isDone;

    public BootLoadingSequence() : base() {}
    public BootLoadingSequence(object tParam) : base(tParam) {}

    public override void OnInitialize(LORBERIA.Sequence tPreSeq) {
        ContraGameEngine commonWork = ContraGameEngine.GetCommonWork().GameEngine;
        GameObject uiRoot = commonWork.GetTopGameObject();

        m_soundEngine = commonWork.GetSoundEngine();
        m_resourceManager = commonWork.GetResourceManager();
        m_languageManager = commonWork.GetLanguageManager();

        m_resourceManager.PrepareDownload();

        m_resourceManager.Download("AssetBundle/OpMovie");
        m_resourceManager.Download("AssetBundle/Endor");
        m_resourceManager.Download("AssetBundle/Base3D");
        m_resourceManager.Download("AssetBundle/BaseTower");
        m_resourceManager.Download("AssetBundle/Common");
        m_resourceManager.Download("AssetBundle/Data");
        m_resourceManager.Download("AssetBundle/UI");
        // Only the Sound bundle has a completion callback; on a successful load its bundle
        // initializes the sound engine, whose state OnUpdate later waits on.
        m_resourceManager.Download("AssetBundle/Sound", delegate(LORBERIA.ResourceManager.AssetBundleInfo info, int cnt) {
            if (!info.isError) {
                m_soundEngine.Initialize(info.assetBundle);
            }
        });
        m_resourceManager.Download("AssetBundle/RC");

        string loadingUIFile = "AssetBundle/Boot/Prefab/UI.Download";
        // The loading prefab comes from the Boot bundle, which BootSequence downloads before it
        // switches to this sequence.
        m_loadingUI = LORBERIA.UIObject.GetCanvas(m_resourceManager.Instantiate(loadingUIFile, uiRoot));

        // Draws the bar once here so it is visible before the first OnUpdate.
        UpdateLoadingUI();

        m_isDone = false;
    }

    public override void OnUpdate() {
        UpdateLoadingUI();

        LORBERIA.ResourceManager.ErrorCode code = m_resourceManager.DownloadErrorCode;
        // Any non-success code stops every pending download and reports CONNECTION_FAILED for
        // ConnectionError, DOWNLOAD_FAILED for all others; this check runs before IsDone so a failed batch
        // never advances.
        if (code != LORBERIA.ResourceManager.ErrorCode.NoError) {
            m_resourceManager.StopAllDownload();

            ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
            ContraError.NETWORK error = (code == LORBERIA.ResourceManager.ErrorCode.ConnectionError) ? ContraError.NETWORK.CONNECTION_FAILED : ContraError.NETWORK.DOWNLOAD_FAILED;
            engine.CallbackError(error.ToString());
            return;
        }

        if (!m_resourceManager.IsDone) {
            return;
        }

        // Either outcome of sound startup lets boot continue, so a sound system error does not
        // hold the game on this screen.
        if (m_soundEngine.IsSystemError() || m_soundEngine.IsSystemActive()) {
            if (!m_isDone) {
                m_isDone = true;
                Setup();
                GotoOpSequence();
            }
        }
    }

    public override void OnParallelUpdate() {}
    public override void OnGUI() {}
    public override void OnParallelOnGUI() {}
    public override void OnTerminate() {
        if (m_loadingUI != null) {
            GameObject.Destroy(m_loadingUI.gameObject);
        }
    }
    public override void OnSleep(LORBERIA.Sequence tChildSeq) {}
    public override void OnReturn(LORBERIA.Sequence tChildSeq) {}
    public override void OnMessage(object tMes) {}

    private void Setup() {
        SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;
        var externalParam = ContraGameEngine.GetCommonWork().ExternalParam;
        bool isSaved = false;

        // 言語設定.
        LORBERIA.Language language = LORBERIA.XmlObjectProcessor<LORBERIA.Language>.Load("AssetBundle/Data/Language", m_resourceManager);
        if (language != null) {
            m_languageManager.SetLanguageData(language);
        }

        // 外部から受け取った音量設定.
        if (externalParam.ContainsKey("EXTERNAL_SOUND_VOLUME_BGM")) {
            // The external value is a 0 to 1 fraction stored as a boxed float, so the unboxing
            // cast needs exactly a float; scaling truncates, for example 0.75 gives 75 and 0.999
            // gives 99.
            int bgmVolume = (int)((float)externalParam["EXTERNAL_SOUND_VOLUME_BGM"] * 100f);
            if (bgmVolume != saveData.bgmVolume) {
                saveData.bgmVolume = bgmVolume;
                // A volume of 0 marks the channel silent and any positive value clears it; save
                // data changes only when the value differs from the stored one.
                saveData.isBGMSilent = (0 < bgmVolume) ? false : true;
                isSaved = true;
            }
        }
        if (externalParam.ContainsKey("EXTERNAL_SOUND_VOLUME_SE")) {
            int seVolume = (int)((float)externalParam["EXTERNAL_SOUND_VOLUME_SE"] * 100f);
            if (seVolume != saveData.seVolume) {
                saveData.seVolume = seVolume;
                saveData.isSESilent = (0 < seVolume) ? false : true;
                isSaved = true;
            }
        }

        // 音量設定.
        int bgmSound = saveData.bgmVolume * ((saveData.isBGMSilent) ? 0 : 1);
        int seSound = saveData.seVolume * ((saveData.isSESilent) ? 0 : 1);
        m_soundEngine.SetBGMVolume(bgmSound);
        m_soundEngine.SetSEVolume(seSound);

        // Save data is written only when an external value changed it.
        if (isSaved) {
            saveData.Save();
        }
    }

    private void UpdateLoadingUI() {
        float progress = m_resourceManager.Progress;
        // Progress is read as a fraction; 0.456 shows "45%" after truncation, while the animation
        // state gets the raw fraction.
        int percent = (int)(progress * 100f);
        m_loadingUI.SetAnimationState(progress);
        m_loadingUI.SetText("txt_download", percent.ToString() + "%");
    }

    private void GotoOpSequence() {
        ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
        // Change replaces this sequence, and OnTerminate then destroys the loading UI.
        engine.GetSequenceManager().Change(new OpSequence());
    }
}

}
