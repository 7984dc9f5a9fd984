/*
 * First boot step: shows a background, downloads only the Boot bundle, and once it is done changes
 * to BootLoadingSequence, which builds its loading screen from that bundle. Each frame OnUpdate
 * checks the download error code before completion, so a failed download reports a network error
 * instead of advancing.
 */
using UnityEngine;

namespace Contra {

public class BootSequence : ContraSequenceBase {
    public LORBERIA.ResourceManager m_resourceManager;
    /// <summary>
    /// Guards the change to BootLoadingSequence so it is queued once even if OnUpdate runs again
    /// before the change takes effect.
    /// </summary>
    public bool m_isDone;

    private GameObject m_bg;

    public BootSequence() : base() {}
    public BootSequence(object tParam) : base(tParam) {}

    public override void OnInitialize(LORBERIA.Sequence tPreSeq) {
        ContraGameEngine commonWork = ContraGameEngine.GetCommonWork().GameEngine;
        GameObject uiRoot = ContraGameEngine.GetInstance().GetTopGameObject();

        // The background stays up for the whole download and is destroyed in OnTerminate.
        m_bg = LORBERIA.UIBuilder.CreateBackground("bg", commonWork.GetGameCamera(), uiRoot);

        m_resourceManager = commonWork.GetResourceManager();
        m_resourceManager.PrepareDownload();
        m_resourceManager.Download("AssetBundle/Boot");
    }

    public override void OnUpdate() {
        LORBERIA.ResourceManager.ErrorCode code = m_resourceManager.DownloadErrorCode;
        // Network failures stop all downloads and report CONNECTION_FAILED or DOWNLOAD_FAILED before any
        // completion check.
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

        if (!m_isDone) {
            m_isDone = true;
            GotoLoadingSequence();
        }
    }

    public override void OnParallelUpdate() {}
    public override void OnGUI() {}
    public override void OnParallelOnGUI() {}
    public override void OnTerminate() {
        GameObject.Destroy(m_bg);
    }
    public override void OnSleep(LORBERIA.Sequence tChildSeq) {}
    public override void OnReturn(LORBERIA.Sequence tChildSeq) {}
    public override void OnMessage(object tMes) {}

    private void GotoLoadingSequence() {
        ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
        // Change replaces this sequence, which triggers OnTerminate and removes the background.
        engine.GetSequenceManager().Change(new BootLoadingSequence());
    }
}

}
