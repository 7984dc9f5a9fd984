/*
 * Runs the area-exit sequence as a per-frame state machine. It stops player control and waits for
 * the player to settle, then hands the player the exit action. Once the player is clear, it
 * removes bullets and items, hides the control UI, optionally swaps the BGM and stops the game
 * timer. It then waits for the clear state to end and for any screen fade to finish, and finally
 * finishes the event and restores the UI.
 */
using UnityEngine;

namespace Contra
{
    /// <summary>
    /// UnitEvent派生クラス：エリア終了
    /// </summary>
	public class ExitAreaEvent : UnitEvent
	{
        /// <summary>
        /// OnEventUpdate advances through these states in declaration order; Init and Done do
        /// nothing.
        /// </summary>
        public enum State
        {
            Init,
            WaitForIdle,
            WaitForCleanup,
            ExitArea,
            FadeOut,
            FinishEvent,
            Done
        }

        public bool m_isChangeBGM;

        [SoundSelector.Label]
        public string m_bgmLabel = SoundDefine.LabelString.NON;

        /// <summary>プレイヤーの制御が終わってから、クリーンアップを開始するまでに
        /// 体や性で画面を覆っていた場合、その制御を行うと別の動きに見えてしまう事があるので、
        /// クリーンアップは少し座してから始める
        /// </summary>
        private float m_cleanupWaitTime = 0.2f;

		private State m_state;
        private float m_cleanupWaitTimeCount;
        private bool m_isSecretExitArea;

		protected override void OnEventStarted()
		{
            Player3D player3D = GetPlayer3D();

            // If the player is missing or dead, the state stays Init, so the sequence never runs.
            if(player3D != null && player3D.IsDead() == false)
            {
                player3D.ControlStop();
                m_state = State.WaitForIdle;
            }
		}

		protected override void OnEventUpdate()
		{
			switch (m_state)
			{
                case State.WaitForIdle:
                    Player3D player3D = GetPlayer3D();
                    if (player3D != null && player3D.IsNeutral())
                    {
                        m_state = State.WaitForCleanup;
                    }
                    break;

            case State.WaitForCleanup:
                // The counter is never reset, so this delay applies only once per event.
                m_cleanupWaitTimeCount += Time.deltaTime;
                if (m_cleanupWaitTimeCount >= m_cleanupWaitTime)
                {
                    player3D = GetPlayer3D();
                    if (player3D != null)
                    {
                        // Called every frame until the player reports clear. The secret flag must
                        // be set through EnableSecretExitArea before this point to take effect.
                        player3D.ControlExitArea(m_isSecretExitArea);
                        if (player3D.IsClear())
                        {
                            // Cleanup runs only once the player is clear, just before the switch
                            // to ExitArea.
                            EnemyPopEventBase.RemoveEnemyBullet();
                            EnemyPopEventBase.RemoveItem();
                            ContraGameEngine engine = ContraGameEngine.GetInstance();
                            ContraUIController uiController = engine.GetUIController();
                            uiController.DisableControlUI();
                            m_state = State.ExitArea;

                            // BGM変更
                            if (m_isChangeBGM)
                            {
                                SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
                                soundEngine.StopCategory(SoundDefine.Category.BGM, 0);
                                // Stops all BGM at once, then plays the chosen label.
                                soundEngine.Play(m_bgmLabel, 0f, -1);
                            }

                            // 時間計測
                            CommonWork cw = ContraGameEngine.GetCommonWork();
                            cw.GameTimer.StopTimer();
                        }
                    }
                }
                break;

            case State.ExitArea:
				player3D = GetPlayer3D();
				// When the player leaves the clear state, the exit action is over and the wait for
				// the fade begins.
				if(player3D != null && player3D.IsClear() == false)
				{
					m_state = State.FadeOut;
				}
				break;
			
			case State.FadeOut:
				if(ScreenFade.IsFade() == false)
				{
					m_state = State.FinishEvent;
				}
				break;
			
			case State.FinishEvent:
				player3D = GetPlayer3D();
				if(player3D != null)
				{
					// Finishing waits until a player exists; the control UI disabled during
					// cleanup is re-enabled here.
					FinishEvent();
					m_state = State.Done;

                    ContraGameEngine engine = ContraGameEngine.GetInstance();
                    ContraUIController uiController = engine.GetUIController();

                    uiController.EnableControlUI();
				}

				break;
			
			case State.Init:
			case State.Done:
			default:
				break;
			}
		}

        public void EnableSecretExitArea()
        {
            m_isSecretExitArea = true;
        }

        private Player3D GetPlayer3D()
        {
            Player player = ContraGameEngine.GetCommonWork().Player;
            // Returns null for a player that is not a Player3D, which stalls the states that need
            // the player.
            if (player is Player3D == false)
            {
                return null;
            }

            return player as Player3D;
        }
	}
}
