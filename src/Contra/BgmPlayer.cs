/*
 * Wraps UnitSound for background music and keeps one static m_isPlaying flag, shared by every
 * BgmPlayer, in step with the sound through the overrides of PlaySound, StopSound and FinishSound.
 * Start registers the instance in CommonWork so other code can reach it, so CommonWork must exist
 * by then. Each StartBGM, StopBGM, PauseBGM and ResumeBGM call ends in the PlaySound or
 * StopSound(int) override. When no time is given, they pass BGM_PAUSE_FADE_TIME.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    // サウンド.
    public class BgmPlayer : UnitSound
    {
        #region Constants
        // BGMフェード用時間
        public const int BGM_PAUSE_FADE_TIME = -1; // default
        #endregion

        #region Variables
        // ========================================.
        // 変数.
        // ========================================.
        // 再生中かどうか.
        public static bool m_isPlaying = false;
        // 継続再生を受け付けるか
        [SerializeField] private bool m_isAcceptContinuePlaying = false;
        #endregion
        
        #region Functions
        // 初期化.
        protected override void Start()
        {
            // 親クラス.
            base.Start();

            CommonWork common = ContraGameEngine.GetCommonWork();
            common.BgmPlayer = this;
        }

        // 再生.
        protected override bool PlaySound(int fadeInTime)
        {
            // 継続再生を受け付けない場合は再生中のBGMを止めてから再生する.
            if (m_isPlaying && !m_isAcceptContinuePlaying)
            {
                StopSound();
                m_isPlaying = false;
            }
            if (!m_isPlaying && base.PlaySound(fadeInTime))
            {
                // 再生中フラグを保存.
                m_isPlaying = true;
                return true;
            }
            return false;
        }

        protected override void StopSound(int fadeOutTime)
        {
            base.StopSound(fadeOutTime);
            m_isPlaying = false;
        }

        public void StartBGM()
        {
            StartBGM(BGM_PAUSE_FADE_TIME);
        }

        public void StartBGM(int fadeInTime)
        {
            PlaySound(fadeInTime);
        }

        public void StartBGM(string label)
        {
            StartBGM(label, BGM_PAUSE_FADE_TIME);
        }

        public void StartBGM(string label, int fadeInTime)
        {
            // A playing track of another label is stopped under its own label first, so the new
            // track starts even when continue play is on.
            if (m_isPlaying && label != GetMainSound())
            {
                StopSound();
            }
            SetMainSound(label);
            PlaySound(fadeInTime);
        }

        public void StopBGM()
        {
            StopBGM(BGM_PAUSE_FADE_TIME);
        }

        public void StopBGM(int fadeOutTime)
        {
            StopSound(fadeOutTime);
        }

        /// <summary>
        /// Pause and resume are the same StopSound and PlaySound calls as StopBGM and StartBGM, so
        /// a paused track leaves m_isPlaying false.
        /// </summary>
        public void PauseBGM()
        {
            StopSound(BGM_PAUSE_FADE_TIME);
        }

        public void ResumeBGM()
        {
            PlaySound(BGM_PAUSE_FADE_TIME);
        }

        protected override void FinishSound()
        {
            // Clearing the flag here lets the next PlaySound start a fresh track even when
            // continue play is on.
            m_isPlaying = false;
        }
        #endregion
    }
}
