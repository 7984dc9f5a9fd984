/*
 * Runs the timed continue prompt on top of GarvetraCodeSequence, which supplies the UI and calls
 * the Start, Success, Fail and Close hooks. A countdown from LIMIT_TIME runs only while
 * m_isCountTime is set: it pauses while a success or fail result plays and resumes after a fail.
 * When elapsed time reaches the limit, InvokeTimeUp fires the UI's TimeUp trigger, and the UI's
 * "TimeUp" message then calls TimeUp to go to results. Success resumes the BGM, restores player
 * control with a possible weapon bonus and fades back in. Close or time-up fades out and opens
 * ResultSequence as a failed stage.
 */
using UnityEngine;

namespace Contra {

public class ContinueSequence : GarvetraCodeSequence {
    /// <summary>
    /// Just under 10 so the first display reads "9." and "9": floor(9.999) is 9 and the tenths
    /// digit is (int)(0.999 * 10) = 9.
    /// </summary>
    public const float LIMIT_TIME = 9.999f;
    /// <summary>
    /// Compared with the whole-second display, so the first alert plays when the display first
    /// shows 6.
    /// </summary>
    public const float ALERT_TIME = 6f;
    public const float ALERT_SEC_TIME = 3f;

    private float m_time;
    private bool m_isCountTime;
    private bool m_isTimeUp;
    private LORBERIA.UIObject m_ui_time;
    private LORBERIA.UIObject m_text_time_s;
    private LORBERIA.UIObject m_text_time_ms;
    /// <summary>
    /// Starts at 0, so the change to 9 on the first frame plays no sound; sounds fire only when the
    /// whole second changes.
    /// </summary>
    private int m_lastSec;

    public ContinueSequence() : base() {}
    public ContinueSequence(object tParam) : base(tParam) {}

    protected override string GetUIName() {
        return "UI.Continue";
    }

    protected override void Start() {
        m_isCountTime = true;
    }

    protected override void StartSuccess() {
        // カウンターストップ.
        m_isCountTime = false;
    }
    protected override void Success() {
        BgmPlayer bgmPlayer = ContraGameEngine.GetCommonWork().BgmPlayer;
        if (bgmPlayer != null) {
            bgmPlayer.ResumeBGM();
        }
        GotoGameSequence();
    }

    protected override void StartFail() {
        // カウンターストップ.
        m_isCountTime = false;
    }
    protected override void Fail() {
        // カウンター再開.
        m_isCountTime = true;
    }

    protected virtual void StartTimeUp() {
        // カウンターストップ.
        m_isCountTime = false;
    }
    /// <summary>
    /// Reached through the UI's "TimeUp" message after the TimeUp animation trigger set in
    /// InvokeTimeUp.
    /// </summary>
    protected virtual void TimeUp() {
        GotoResultSequence();
    }

    protected override void Close() {
        m_isCountTime = false;
        GotoResultSequence();
    }

    protected override void StartSound() {
        SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
        soundEngine.Play(SoundDefine.Label.CT_SE_DUCKING_02.ToString(), 0.0f, -1);
    }
    protected override void StopSound() {
        SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
        soundEngine.Stop(SoundDefine.Label.CT_SE_DUCKING_02.ToString());
    }

    public override void OnInitialize(LORBERIA.Sequence tPreSeq) {
        base.OnInitialize(tPreSeq);

        LORBERIA.UIObject ui = GetGarvetraCodeUI();
        m_ui_time = ui.GetUIObject("time");
        m_text_time_s = ui.GetUIObject("text_time_s");
        m_text_time_ms = ui.GetUIObject("text_time_ms");
        ui.AddEventListener(delegate(LORBERIA.UIEventData data) {
            if (data.ev == LORBERIA.UIEvent.OnMessage) {
                if (data.message == "TimeUp") {
                    TimeUp();
                }
            }
        });

        m_time = 0f;
        // The counter stays stopped until the base class calls Start.
        m_isCountTime = false;
    }

    public override void OnUpdate() {
        base.OnUpdate();
        UpdateTime();
    }

    public override void OnParallelUpdate() {}
    public override void OnGUI() {}
    public override void OnParallelOnGUI() {}
    public override void OnTerminate() {
        base.OnTerminate();
    }
    public override void OnSleep(LORBERIA.Sequence tChildSeq) {}
    public override void OnReturn(LORBERIA.Sequence tChildSeq) {}
    public override void OnMessage(object tMes) {}

    protected void InvokeTimeUp() {
        Debug.LogError("GarvetraCode: Timeup");

        StartTimeUp();
        GetGarvetraCodeUI().SetTrigger("TimeUp");

        SoundEngine engine = ContraGameEngine.GetInstance().GetSoundEngine();
        engine.Play(SoundDefine.LabelString.CT_SE_FAILED, 0.0f, -1);
    }

    private void UpdateTime() {
        if (m_isCountTime) {
            m_time += Time.deltaTime;
        }

        // Remaining time is clamped at 0 so the display never goes negative after the limit.
        float time = Mathf.Max(LIMIT_TIME - m_time, 0f);

        int sec = (int)Mathf.Floor(time);
        // Tenths digit: with 4.37 seconds left, sec is 4 and ms is (int)(0.37 * 10) = 3, shown as
        // "4." and "3".
        int ms = (int)((time - Mathf.Floor(time)) * 10f);
        // The animator receives elapsed time, not the remaining time shown as text.
        m_ui_time.SetFloat("time", m_time);
        m_text_time_s.SetText(sec + ".");
        m_text_time_ms.SetText(ms.ToString("0"));

        if (m_lastSec != sec) {
            m_lastSec = sec;
            // Second 6 plays TIMEUP_01 once, seconds 5 and 4 play nothing, and 3, 2, 1 and 0 each
            // play TIMEUP_02 as they are reached.
            if (sec == ALERT_TIME) {
                SoundEngine engine = ContraGameEngine.GetInstance().GetSoundEngine();
                engine.Play(SoundDefine.LabelString.CT_SE_TIMEUP_01, 0.0f, -1);
            } else if (sec <= ALERT_SEC_TIME) {
                SoundEngine engine = ContraGameEngine.GetInstance().GetSoundEngine();
                engine.Play(SoundDefine.LabelString.CT_SE_TIMEUP_02, 0.0f, -1);
            }
        }

        // m_isTimeUp keeps InvokeTimeUp to a single call; StartTimeUp inside it also stops the
        // counter.
        if (m_time >= LIMIT_TIME) {
            if (!m_isTimeUp) {
                m_isTimeUp = true;
                InvokeTimeUp();
            }
        }
    }

    private void GotoGameSequence() {
        ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
        engine.GetSequenceManager().Remove();
        engine.GetSequenceManager().Remove();

        Player player = ContraGameEngine.GetCommonWork().Player;
        // Without a player there is nothing to continue with, so the prompt falls back to the
        // result screen.
        if (player == null) {
            GotoResultSequence();
            return;
        }
        player.ControlContinue();

        PlayData playData = ContraGameEngine.GetCommonWork().PlayData;
        SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;

        int continueCount = playData.ContinueCount;
        int deadCount = saveData.deadCount;
        // continueCount is a divisor and must be non-zero here; with continueCount 1, deadCount 10
        // or 20 gives SPREAD, while 5 or 15 gives MACHINEGUN because the multiple-of-10 check runs
        // first.
        if (0 < deadCount) {
            if (deadCount % (continueCount * 10) == 0) {
                player.SetWeapon(Player.WEAPON_TYPE.SPREAD, 2);
            } else if (deadCount % (continueCount * 5) == 0) {
                player.SetWeapon(Player.WEAPON_TYPE.MACHINEGUN, 2);
            }
        }

        // ゲームタイマー再開.
        CommonWork work = ContraGameEngine.GetCommonWork();
        work.GameTimer.StartTimer();

        // 描画開始.
        StartFadeIn(0.5f);
    }

    private void GotoResultSequence() {
        // The sequence work runs in the fade callback once the screen is dark; the call is ignored
        // while another fade is still pending in the base class.
        StartFadeOut(1f, delegate() {
            ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
            engine.GetSequenceManager().Remove();
            engine.GetSequenceManager().Remove();
            engine.GetSequenceManager().Remove();

            LORBERIA.SequenceManager seqManager = engine.GetSequenceManager();
            ResultSequence.Param param = new ResultSequence.Param();
            param.stageNumber = engine.GetGameLevelFlow().GetStageNumber();
            // Continue ending in results always reports the stage as not cleared.
            param.isStageClear = false;
            seqManager.Change(new ResultSequence(param));
        });
    }
}

}
