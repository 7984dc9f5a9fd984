/*
 * Common base for the game's sequences: empty defaults for every Sequence callback, a fade helper
 * and the StartGame entry point. The fade helpers store a callback in one static field and start
 * ScreenFade; OnUpdateSystem polls ScreenFade.IsFade each frame and runs the callback once the
 * fade ends. Because the field is static, only one fade is tracked across all sequences, and any
 * start request made while one is pending is dropped.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Contra {
public class ContraSequenceBase : LORBERIA.Sequence {
    public const float DEFAULT_FADEOUT_TIME = 0.3f;
    public const float DEFAULT_FADEIN_TIME = 0.3f;

    /// <summary>
    /// Shared by every sequence instance; non-null means a fade is in progress and its completion
    /// callback is still owed.
    /// </summary>
    private static Action m_fadeAction = null;

    public enum MESSAGE_ID {
        UNKNOWN,
        ON_APPLICATION_PAUSE_TRUE,
        ON_APPLICATION_PAUSE_FALSE,
        ON_APPLICATION_ESCAPE,
    };

    public ContraSequenceBase() : base() {}
    public ContraSequenceBase(object tParam) : base(tParam) {}

    // フェード.
    protected void StartFadeOut(Action action = null) {
        StartFadeOut(DEFAULT_FADEOUT_TIME, action);
    }
    protected void StartFadeIn(Action action = null) {
        StartFadeIn(DEFAULT_FADEIN_TIME, action);
    }

    protected void StartFadeOut(float time, Action action = null) {
        if (m_fadeAction == null) {
            // DoNothing keeps the field non-null when no callback is given, so IsFading still
            // reports the fade.
            m_fadeAction = (action != null) ? action : DoNothing;
            ScreenFade.FadeOut(time);
        }
    }
    protected void StartFadeIn(float time, Action action = null) {
        if (m_fadeAction == null) {
            m_fadeAction = (action != null) ? action : DoNothing;
            ScreenFade.FadeIn(time);
        }
    }
    protected bool IsFading() {
        return m_fadeAction != null;
    }

    // ゲーム開始.
    protected void StartGame(int stageIndex, string difficultyName, bool isRetry) {
        ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
        GameLevelFlow gameLevelFlow = engine.GetGameLevelFlow();

        // プレイ回数の更新.
        SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;
        // The play count is saved right away, before any stage loads.
        saveData.playCount += 1;
        saveData.Save();

        // プレイ回数の記録.
        StatData statData = ContraGameEngine.GetCommonWork().StatData;
        statData.CountPlay(stageIndex, difficultyName, isRetry);

        // Flow制御
        gameLevelFlow.ClearFlow();
        // Queues stages from stageIndex up to index 3; stageIndex 1 adds list entries 1, 2 and 3
        // and sets stage number 2, since stage numbers are 1-based.
        for (int i = stageIndex; i < 4; i++) {
            gameLevelFlow.AddFlow(ContraType.STAGE_ASSETS_LIST[i]);
        }
        gameLevelFlow.SetStageNumber(stageIndex + 1);
        gameLevelFlow.SetDifficulty(difficultyName);

        // ゲームへ進む.
        engine.GetSequenceManager().Add(new GameLoadingSequence());
    }

    //==========================================================================
    // Sequence.
    //==========================================================================
    public override void OnInitialize(LORBERIA.Sequence tPreSeq) {}

    public override void OnUpdateSystem() {
        if (m_fadeAction != null) {
            if (!ScreenFade.IsFade()) {
                // The field is cleared before the callback runs so the callback can start the next
                // fade itself.
                Action action = m_fadeAction;
                m_fadeAction = null;
                action.Invoke();
            }
        }
    }

    public override void OnUpdate() {}
    public override void OnParallelUpdate() {}
    public override void OnGUI() {}
    public override void OnParallelOnGUI() {}
    public override void OnTerminate() {}
    public override void OnSleep(LORBERIA.Sequence tChildSeq) {}
    public override void OnReturn(LORBERIA.Sequence tChildSeq) {}
    public override void OnMessage(object tMes) {}

    private void DoNothing() {}
}

}
