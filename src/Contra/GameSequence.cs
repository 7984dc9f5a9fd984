/*
 * Runs one stage of play. OnInitialize builds the game UI from a prefab and registers its buttons
 * and score parts with the UI controller. It also advances the level flow to the stage being
 * played and records the play count, the PLAYED key and the stage's played flag in play and save
 * data. OnUpdate then runs each frame: it delays the first fade-in, redraws score, remaining time
 * and progress only when their shown values change, and turns button states into player moves.
 * StartPause opens a pause pane whose buttons either resume play or fade out to the title
 * sequence. OnTerminate stops the timer and tears down the player, the UI, the level listener and
 * the prefab pool.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// ゲームシーケンス.
	/// </summary>
	public class GameSequence : ContraSequenceBase
	{
		/// <summary>
		/// Taken from the engine in OnInitialize; UpdateScore and StartPause both use it, so they
		/// only work after initialization.
		/// </summary>
		private ContraUIController	m_uiController		= null;

		/// <summary>
		/// Looked up by name from the game UI. OnUpdate reads the left, right, jump and lie-down
		/// states every frame without null checks, so the prefab must contain these elements.
		/// </summary>
		private LORBERIA.UIObject		m_btn_left			= null;
		private LORBERIA.UIObject		m_btn_right			= null;
		private LORBERIA.UIObject		m_btn_attack		= null;
		private LORBERIA.UIObject		m_btn_jump			= null;
		private LORBERIA.UIObject		m_btn_liedown		= null;

		/// <summary>
		/// Of these HUD elements, only the three progress elements are null-checked before use, so
		/// the prefab may leave those out.
		/// </summary>
		private LORBERIA.UIObject		m_scoreDetail		= null;
		private LORBERIA.UIObject		m_combo				= null;
		private LORBERIA.UIObject		m_time				= null;
		private LORBERIA.UIObject       m_text_time_s       = null;
		private LORBERIA.UIObject       m_text_time_ms      = null;
		private LORBERIA.UIObject		m_text_progress		= null;
		private LORBERIA.UIObject		m_bar_progress		= null;
		private LORBERIA.UIObject		m_icon_progress		= null;

		/// <summary>
		/// Animated by OnLevelPlayerEvent when the level player sends a move-up or move-right
		/// notice.
		/// </summary>
		private LORBERIA.UIObject		m_icon_arrowUp		= null;
		private LORBERIA.UIObject		m_icon_arrowRight	= null;

		/// <summary>
		/// Holds the open pause pane, or null. StartPause closes any existing pane before it builds
		/// a new one, and OnTerminate closes it too.
		/// </summary>
		private LORBERIA.UIObject		m_pauseUI			= null;

		/// <summary>
		/// Last shown whole seconds and tenths. Both start at -1, and the computed values are never
		/// negative, so the first frame always writes both texts.
		/// </summary>
		private int					m_lastSec			= -1;
        private int                 m_lastMilliSec      = -1;
		/// <summary>
		/// Starts at -1, so the first frame always differs from it and redraws the progress UI.
		/// </summary>
		private float				m_lastProgress		= -1;
		/// <summary>
		/// Stage time limit in seconds, read in OnInitialize; remaining time is this minus the
		/// timer's elapsed time.
		/// </summary>
		private float				m_timeMax			= 0;
		/// <summary>
		/// One-based stage number; stageInfo is indexed with this value minus 1.
		/// </summary>
		private int					m_stageNumber		= 1;
		/// <summary>
		/// Latched true once the level player confirms its progress has ended; after that the bar
		/// is held at 100%.
		/// </summary>
		private bool				m_isMaxProgress		= false;
		/// <summary>
		/// With a count of 2, the first OnUpdate lowers it to 1 and the second lowers it to 0 and
		/// starts a one-second fade-in; after that the block is skipped.
		/// </summary>
		private bool				m_isFadeIn			= false;
		private int					m_fadeInCount		= 2;
		/// <summary>
		/// Reused for the time texts and cleared before each format. The builder starts at 5
		/// characters and can hold at most 10, so a longer text would throw.
		/// </summary>
		private StringBuilder       m_secString         = new StringBuilder(5, 10);
        private StringBuilder       m_millisecString    = new StringBuilder(5, 10);

		public GameSequence() : base()
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="tParam">継承先のパラメータ.</param>
		public GameSequence(object tParam) : base(tParam)
		{
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="tPreSeq">遷移元シーケンス.</param>
		public override void OnInitialize(LORBERIA.Sequence tPreSeq)
		{
			// The engine, play data and save data all come from the shared common work object.
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			GameObject topGameObject = gameEngine.GetTopGameObject();
			PlayData playData = ContraGameEngine.GetCommonWork().PlayData;
			SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;

			// プレイ回数のカウント
			playData.playCount++;
			// チュートリアル終了
			ContraType.GAME_KEY key = ContraType.GAME_KEY.PLAYED;
			// The PLAYED key is written only when it is not yet set.
			if (!saveData.HasGameKey(key)) {
				saveData.SetGameKey(key, true);
			}

			m_uiController = gameEngine.GetUIController();
			var path = new PathFactory("AssetBundle/UI");

			// ゲーム用UIの生成
			commonWork.GameUI = m_uiController.Instantiate(path.GetPath("Prefab", "UI.Game"), topGameObject);

			// ユーザ操作用ボタン取得
			m_btn_left = commonWork.GameUI.GetUIObject("btn_left");
			m_btn_right = commonWork.GameUI.GetUIObject("btn_right");
			m_btn_attack = commonWork.GameUI.GetUIObject("btn_attack");
			m_btn_jump = commonWork.GameUI.GetUIObject("btn_jump");
			m_btn_liedown = commonWork.GameUI.GetUIObject("btn_liedown");

			m_scoreDetail = commonWork.GameUI.GetUIObject("scoreDetail");
			m_combo = commonWork.GameUI.GetUIObject("combo");
			m_time = commonWork.GameUI.GetUIObject("time");
			m_text_time_s = commonWork.GameUI.GetUIObject("text_time_s");
			m_text_time_ms = commonWork.GameUI.GetUIObject("text_time_ms");
			m_text_progress = commonWork.GameUI.GetUIObject("text_progress");
			m_bar_progress = commonWork.GameUI.GetUIObject("bar_progress");
			m_icon_progress = commonWork.GameUI.GetUIObject("icon_progress");
			m_icon_arrowUp = commonWork.GameUI.GetUIObject("icon_arrowUp");
			m_icon_arrowRight = commonWork.GameUI.GetUIObject("icon_arrowRight");

			// Pressing the pause button goes through the same StartPause path as an application
			// resume.
			commonWork.GameUI.AddPointerDownEventListener("btn_pause", delegate(LORBERIA.UIEventData data) {
				StartPause();
			});

			// Clears any control UI registered earlier, then adds the five buttons of this UI.
			m_uiController.ClearControlUI();
			m_uiController.AddControlUI(m_btn_left);
			m_uiController.AddControlUI(m_btn_right);
			m_uiController.AddControlUI(m_btn_attack);
			m_uiController.AddControlUI(m_btn_jump);
			m_uiController.AddControlUI(m_btn_liedown);

			// スコア
			m_uiController.SetScoreUI(commonWork.GameUI, "char_");

			// 獲得スコア
			m_uiController.SetScoreEffectUI(m_scoreDetail, "scoreDetail_char_");
			// コンボ回数
			m_uiController.SetComboEffectUI(m_combo, "combo_char_");
			// 獲得スコア
			m_uiController.ClearScoreBonusUI();
			// Registers the slots scoreBonus0, scoreBonus1 and so on, up to 16, and stops at the
			// first name that is missing. For example, if scoreBonus3 is absent, only slots 0 to 2
			// are used, even when scoreBonus4 exists.
			for (int idx = 0; idx < 16; ++idx) {
				LORBERIA.UIObject scoreBonus = commonWork.GameUI.GetUIObject("scoreBonus" + idx);
				if (scoreBonus == null) {
					break;
				}

				m_uiController.AddScoreBonusUI(scoreBonus, "scoreBonus_char_");
			}

			// Maps the buttons to named inputs. The attack button gets no mapping and is hidden,
			// because manual shot mode is switched off.
			m_btn_left.SetInputEmulation("left");
			m_btn_right.SetInputEmulation("right");
			m_btn_jump.SetInputEmulation("x");
			m_btn_liedown.SetInputEmulation("z");

			playData.isManualShotMode = false;
			m_btn_attack.SetVisibility(false);

			// スコアUIの状態を更新
			UpdateScore();

			// ステージクリア
			commonWork.UserData.StageScore = 0;

			// 進行状態を更新し最初のステージに進める
			GameLevelFlow gameLevelFlow = gameEngine.GetGameLevelFlow();
			// Next must run before GetLevelPlayer so that the player returned is the one for the
			// stage now starting. The stage number then comes from that player's "StageNumber"
			// value, with the flow's number passed as the second argument, and is written back to
			// the flow.
			gameLevelFlow.Next();

			// プレイ中のステージを取得
			LORBERIA.LevelPlayer player = gameLevelFlow.GetLevelPlayer();

            // クリア時間制限取得
			m_timeMax = GetUtility.GetTimeLimit();
			// プレイ中のステージ番号
			m_stageNumber = player.GetInteger("StageNumber", gameLevelFlow.GetStageNumber());
			// ゲーム進行クラスに値をセットする
			gameLevelFlow.SetStageNumber(m_stageNumber);

			// 最後にプレイしたステージ
			playData.lastStageNumber = m_stageNumber;

			// ステージ情報の更新

			// 配列上は -1 オフセットにする
			int index = m_stageNumber - 1;

			// Stage 1 maps to element 0, so the stage number must lie between 1 and the length of
			// stageInfo.
			playData.stageInfo[index].isPlayed = true;

			// Removed again in OnTerminate, before the level player is unloaded.
			player.AddEventListener(OnLevelPlayerEvent);

			// アセットひと通りロードしたのでいらないアセットを解放する
			Resources.UnloadUnusedAssets();
			EnemyPopEventBase.ClearStatics();
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override void OnUpdate()
		{
			// 初回は数フレーム待つと裏の2D画像が見えてしまうので待機させる
			if (m_isFadeIn == false) {
				// Counts down frames until the delayed fade-in described above starts.
				m_fadeInCount--;
				if (m_fadeInCount <= 0) {
					m_isFadeIn = true;
					StartFadeIn(1f);
				}
			}

			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			LORBERIA.LevelPlayer levelPlayer = gameEngine.GetGameLevelFlow().GetLevelPlayer();

			UserData userData = commonWork.UserData;
			Player player = commonWork.Player;

			// Until a player exists, the HUD and input are left alone, but the fade-in countdown
			// above still runs.
			if (player == null) {
				return;
			}

			// スコア
			UpdateScore();

			// 残り時間
			float sec = 0f;
			// These stay 0 when there is no timer, so the HUD then shows 0 seconds.
			int intSec = 0;
			int intMilliSec = 0;
			if (commonWork.GameTimer != null) {
				// Remaining time is the limit minus elapsed time, clamped so it never drops below
				// 0.
				userData.TimeSec = Mathf.Max(m_timeMax - (float)commonWork.GameTimer.GetNowTime(), 0);

				// 100分の一秒単位を切り捨てて整数化することで、秒数更新表示を正確にし
				// ミリ秒の表示を実態との差がない状態にします。
				sec = userData.TimeSec;
				// Example: 12.37 seconds left gives intSec 12 and intMilliSec Truncate(3.7) = 3,
				// so the texts read "12." and "3". The second value is tenths of a second, from 0
				// to 9.
				intSec = (int)Math.Truncate(sec);
				intMilliSec = (int)Math.Truncate(sec % 1f * 10f);
			}

			// The float goes to the time object every frame; the two texts below are rebuilt only
			// when their integers change.
			m_time.SetFloat("time", sec);
			if( m_lastSec != intSec ) {
				m_lastSec = intSec;
                // The builder is cleared first, or each update would append to the old text and
                // soon pass the 10-character limit.
                m_secString.Remove(0, m_secString.Length);
                m_text_time_s.SetText(m_secString.AppendFormat("{0}."  , intSec).ToString());
			}
            if (m_lastMilliSec != intMilliSec) {
                m_lastMilliSec = intMilliSec;
                m_millisecString.Remove(0, m_millisecString.Length);
                m_text_time_ms.SetText(m_millisecString.AppendFormat("{0:0}", intMilliSec).ToString());
            }

			// プログレス
			float progress = levelPlayer.GetLevelProgress(gameEngine.GetGameCamera());
            // Only once progress reaches 1 is the level player asked whether progress has really
            // ended. The check stops after the first true result, because the flag never goes back
            // to false.
            if( (1.0f <= progress) &&
                (m_isMaxProgress == false) ) {
                m_isMaxProgress = levelPlayer.IsProgressEnd();
            }
            // ステージボス出現で止まっている場合でもプログレスバーは100％にする
            if(m_isMaxProgress == true) {
                // Forces 100% while the level stays at its end, even though the raw progress value
                // may differ.
                progress = 1.0f;
            }
			float v = progress;
			// The percentage is truncated, so 0.999 shows as 99.
			int percent = (int)(100f * v);
			// Compares exact floats, so any change at all redraws the text, the bar and the icon.
			if (m_lastProgress != v)
			{
				m_lastProgress = v;

				if (m_text_progress != null)
				{
					m_text_progress.SetText(percent.ToString());
					m_text_progress.SetInteger("progress", percent);
				}
				if (m_bar_progress != null)
				{
					m_bar_progress.SetAnimationState(v);
				}
				if (m_icon_progress != null)
				{
					m_icon_progress.SetAnimationState(v);
				}
			}


			// ユーザー入力のチェック
			if (m_btn_right.IsPressing())
			{
				// When both are held, right wins and left is ignored for that frame.
				player.ControlRightMove();
			}
			else if (m_btn_left.IsPressing())
			{
				player.ControlLeftMove();
			}

			// Priority order is lie-down release, then lie-down held, then a new jump press. A
			// jump is therefore ignored on any frame when lie-down is held or released.
			if (m_btn_liedown.IsReleased()) {
				player.ControlLieDownRelease();
			} else if (m_btn_liedown.IsPressing()) {
				player.ControlLieDown();
			} else if (m_btn_jump.IsPressed()) {
				player.ControlJump();
			}
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override void OnFixedUpdate()
		{
		}

		/// <summary>
		/// 別スレッド更新処理.
		/// </summary>
		public override void OnParallelUpdate()
		{
		}

		/// <summary>
		/// 描画処理.
		/// </summary>
		public override void OnGUI()
		{
		}

		/// <summary>
		/// 別スレッド描画処理.
		/// </summary>
		public override void OnParallelOnGUI()
		{
		}

		/// <summary>
		/// 終了処理.
		/// </summary>
		public override void OnTerminate()
		{
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			// ゲームの状態を初期化
			commonWork.GameTimer.StopTimer();

			// The player object is destroyed and the reference is set to null, so a later
			// StartPause returns early.
			Player player = commonWork.Player;
			if (player != null) {
				GameObject.Destroy(player.gameObject);
			}
			commonWork.Player = null;

			if (commonWork.GameUI != null)
			{
				commonWork.GameUI.Destroy();
			}
			commonWork.GameUI = null;

			if (m_pauseUI != null)
			{
				m_pauseUI.Close();
			}

			// The level player is fetched again from the engine. Its listener is removed before
			// Unload.
			var player2 = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
			player2.RemoveEventListener(OnLevelPlayerEvent);
			player2.Unload();

			// The prefab pool is cleared last, after the player, UI and level have been torn down.
			PrefabPool.Clear();
		}

		/// <summary>
		/// 子シーケンス動作中に呼び出し.
		/// </summary>
		/// <param name="tChildSeq">子シーケンス.</param>
		public override void OnSleep(LORBERIA.Sequence tChildSeq)
		{
		}

		/// <summary>
		/// 子シーケンス動作終了時に呼び出し.
		/// </summary>
		/// <param name="tChildSeq">子シーケンス.</param>
		public override void OnReturn(LORBERIA.Sequence tChildSeq)
		{
		}

		/// <summary>
		/// 通知.
		/// </summary>
		/// <param name="tMes">通知内容.</param>
		public override void OnMessage(object tMes)
		{
			// Takes the same lock as StartPause, so a resume message and a button press never
			// build panes at the same moment.
			lock (this) {
				// The message is unboxed as an int and mapped to MESSAGE_ID; any other ID is
				// ignored.
				switch ((MESSAGE_ID)((int)tMes)) {
					case MESSAGE_ID.ON_APPLICATION_PAUSE_TRUE: {
						ContraGameEngine.GetInstance().Pause(true);
						break;
					}
					// After the engine is unpaused, the pause pane opens at once. The pane then
					// pauses the engine again when it sends its "pause" message.
					case MESSAGE_ID.ON_APPLICATION_PAUSE_FALSE: {
						ContraGameEngine.GetInstance().Pause(false);

						StartPause();
						break;
					}
				}
			}
		}


		/// <summary>
		/// タイトルへ戻る
		/// </summary>
		private void GotoTitleSequence()
		{
			// Fades out over 0.5 seconds. When the fade ends, it removes this sequence, changes to
			// the title sequence and fades back in.
			StartFadeOut(0.5f, delegate {
				ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
				gameEngine.GetSequenceManager().Remove();
				gameEngine.GetSequenceManager().Change(new TitleSequence());

				StartFadeIn(0.5f);
			});
		}

		/// <summary>
		/// Only the two move notices start an arrow animation; all other level events are ignored.
		/// </summary>
		private void OnLevelPlayerEvent(LORBERIA.LevelPlayer.EventType ev, LORBERIA.SceneBlock sceneBlock)
		{
			switch (ev) {
			case LORBERIA.LevelPlayer.EventType.OnNotifyMoveUp:
				m_icon_arrowUp.SetTrigger("Display");
				break;
			case LORBERIA.LevelPlayer.EventType.OnNotifyMoveRight:
				m_icon_arrowRight.SetTrigger("Display");
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// スコアUI更新処理
		/// </summary>
		private void UpdateScore()
		{
			// Pushes the current score to the UI; called once in OnInitialize and on every frame
			// that has a player.
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			UserData userData = commonWork.UserData;

			m_uiController.SetScore(userData.Score);
		}

		/// <summary>
		/// 一時停止
		/// </summary>
		void StartPause()
		{
			// Returns without a pane when there is no common work, no player or a dead player.
			lock (this) {
				CommonWork commonWork = ContraGameEngine.GetCommonWork();
				if (commonWork == null) {
					return;
				}

				Player player = commonWork.Player;
				if (player == null || player.IsDead() == true) {
					return;
				}

				if (m_pauseUI != null) {
					m_pauseUI.Close();
				}

				ContraGameEngine gameEngine = commonWork.GameEngine;
				GameObject topGameObject = gameEngine.GetTopGameObject();

				var path = new PathFactory("AssetBundle/UI");

				// ポーズペインを作る
				m_pauseUI = m_uiController.Instantiate(path.GetPath("Prefab", "UI.Pause"), topGameObject);

				// ポーズ開始時の音
				SoundEngine soundEngine = gameEngine.GetSoundEngine();
				// Plays the open sound and the two ducking sounds. Both pane buttons below stop
				// the ducking sounds again.
				soundEngine.Play(SoundDefine.LabelString.CT_SE_OPEN, 0, -1);
				soundEngine.Play(SoundDefine.LabelString.CT_SE_DUCKING_01, 0, -1);
				soundEngine.Play(SoundDefine.LabelString.CT_SE_DUCKING_02, 0, -1);

				// 終了ボタンで問答無用でタイトル
				m_pauseUI.AddPointerDownEventListener("btn_quit", delegate(LORBERIA.UIEventData d) {
					// Quit unpauses the engine, stops the ducking sounds and starts the fade to
					// the title, then pauses the player object.
					ContraGameEngine.GetInstance().Pause(false);
					soundEngine.Stop(SoundDefine.LabelString.CT_SE_DUCKING_01, 0);
					soundEngine.Stop(SoundDefine.LabelString.CT_SE_DUCKING_02, 0);

					GotoTitleSequence();

					if (player != null) {
						player.SetPause(true);
					}
				});

				// 再開ボタンでポーズを解除
				m_pauseUI.AddPointerDownEventListener("btn_resume", delegate(LORBERIA.UIEventData d) {
					// Resume unpauses the engine and closes the pane, then clears the field so the
					// next StartPause builds a fresh one.
					ContraGameEngine.GetInstance().Pause(false);
					soundEngine.Stop(SoundDefine.LabelString.CT_SE_DUCKING_01, 0);
					soundEngine.Stop(SoundDefine.LabelString.CT_SE_DUCKING_02, 0);
					m_pauseUI.Close();
					m_pauseUI = null;
				});

				// The engine is paused only when the pane sends its "pause" message; StartPause
				// itself does not call Pause(true).
				m_pauseUI.AddEventListener(delegate(LORBERIA.UIEventData d) {
					if (d.ev == LORBERIA.UIEvent.OnMessage && d.message == "pause") {
						ContraGameEngine.GetInstance().Pause(true);
					}
				});
			}
		}
	}
}
