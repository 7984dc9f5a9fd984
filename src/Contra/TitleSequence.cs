/*
 * Runs the title screen. OnInitialize builds the title prefab, caches its child UI objects, wires
 * the start, quit, help, unlock and difficulty buttons, and picks the starting difficulty from the
 * save data. SwitchDifficulty is where the difficulty button states are swapped: it also refreshes
 * the high score text, saves the choice and rebuilds the stage list through BuildStageSelectUI
 * when that panel exists. Stage buttons lead to StartGame, which fades out before play starts.
 * Other buttons hand off to sibling sequences by Change or Add. m_lock gates the start, quit and
 * help buttons once a stage list or quit prompt has been opened, and OnSleep, OnReturn and
 * OnUpdate hide the UI and later restart its BGM after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LORBERIA;

namespace Contra {
	/// <summary>
	/// タイトルシーケンスクラス 
	/// </summary>
	public class TitleSequence : ContraSequenceBase {
		
		// ------------------------------------------------------------
		// member

		private UIController m_uiController;
		/// <summary>
		/// Shared records from the common work; m_saveData drives the unlock checks, the high
		/// scores and the remembered difficulty.
		/// </summary>
		private PlayData m_playData;
		private SaveData m_saveData;
		
		// タイトル画面 UIオブジェクト
		private UIObject m_titleUI;
		/// <summary>
		/// Child named "bgm" cast with as, so it is null if that child is another type; OnUpdate
		/// checks for null before restarting playback.
		/// </summary>
		private ContraUIObject m_bgm;

		private UIObject m_logo;

		// ステージ選択 UIオブジェクト
		private UIObject m_selectStageUI;

		// ハイスコア 表示テキスト
		private UIObject m_txt_highscore;
		/// <summary>
		/// Per-difficulty high score texts, looked up with the second argument true; they get real
		/// scores only when HARD_UNLOCK is held.
		/// </summary>
		private UIObject m_txt_highscore_hard;
		private UIObject m_txt_highscore_normal;

		/// <summary>
		/// Each plain difficulty button has a _selected twin that takes its place while that
		/// difficulty is active; the twins are made non-interactive below, so only the unselected
		/// button can be tapped.
		/// </summary>
		private UIObject m_btn_unlock;
		private UIObject m_btn_normal;
		private UIObject m_btn_hard;
		private UIObject m_btn_normal_selected;
		private UIObject m_btn_hard_selected;
		/// <summary>
		/// Single-score panel and two-difficulty panel; OnInitialize makes exactly one visible,
		/// chosen by HARD_UNLOCK.
		/// </summary>
		private UIObject m_highScore;
		private UIObject m_highScore_hard;

		private UIObject m_copyright;

		// 難易度
		private ContraType.STAGE_DIFFICULT m_difficult = ContraType.STAGE_DIFFICULT.NORMAL;

		/// <summary>
		/// BGM再開までの時間
		/// </summary>
		private float m_bgmRestartTimer = 0;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TitleSequence() {}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="tParam">引数</param>
		public TitleSequence(System.Object tParam) : base(tParam) {}
		
		/// <summary>
		/// フェードアウトを挟まない画面遷移を止めるためのロック
		/// </summary>
		private UIObject m_lock = null;
		
		/// <summary>
		/// フェードイン開始
		/// </summary>
		/// <param name="tPreSeq">影響を受けたシーケンス</param>
		public override void OnInitialize(Sequence tPreSeq) {
			
			// -------------------------------------
			// 初期化処理

			ContraGameEngine ge = ContraGameEngine.GetInstance();
			// Root object under which every UI prefab on this screen is instantiated, including
			// the stage list and quit prompt created later by the button handlers.
			GameObject cv = ge.GetTopGameObject();
			PathFactory pathUI = new PathFactory("AssetBundle/UI");
			
			// UI
			this.m_uiController = ge.GetUIController();
			this.m_playData = ContraGameEngine.GetCommonWork().PlayData;
			this.m_saveData = ContraGameEngine.GetCommonWork().SaveData;
			
			// タイトル表示UI生成
			this.m_titleUI = this.m_uiController.Instantiate(pathUI.GetPath("Prefab", "UI.Title"), cv);
			
			// BGM
			this.m_bgm = this.m_titleUI.GetUIObject("bgm") as ContraUIObject;

			// ロゴ
			this.m_logo = this.m_titleUI.GetUIObject("logo");
			
			// ハイスコアの表示オブジェクト取得
			this.m_txt_highscore = this.m_titleUI.GetUIObject("txt_myHighScore");
			this.m_txt_highscore_hard = this.m_titleUI.GetUIObject("txt_myHighScore_hard", true);	
			this.m_txt_highscore_normal = this.m_titleUI.GetUIObject("txt_myHighScore_normal", true);

			// 難易度ボタンの取得
			this.m_btn_unlock = this.m_titleUI.GetUIObject("btn_unlock");
			this.m_btn_normal = this.m_titleUI.GetUIObject("btn_difficultyNormal");
			this.m_btn_hard = this.m_titleUI.GetUIObject("btn_difficultyHard");
			this.m_btn_normal_selected = this.m_titleUI.GetUIObject("btn_difficultyNormal_selected");
			this.m_btn_hard_selected = this.m_titleUI.GetUIObject("btn_difficultyHard_selected");

			this.m_highScore = this.m_titleUI.GetUIObject("highScore");
			this.m_highScore_hard = this.m_titleUI.GetUIObject("highScore_hard", true);

			this.m_copyright = this.m_titleUI.GetUIObject("copyright", true);

			// プリロード
			this.m_uiController.Preload(pathUI.GetPath("Prefab", "UI.SelectStage"));
			// Preloads the same two prefabs that the start and quit handlers instantiate later.
			this.m_uiController.Preload(pathUI.GetPath("Prefab", "UI.Quit"));
			
			// スタートを押した時の処理
			this.m_titleUI.AddPointerDownEventListener("btn_start", delegate(UIEventData data) {
				// While a stage list or quit prompt is recorded in m_lock, further start taps are
				// ignored, so a second panel cannot be stacked on the first.
				if (m_lock != null) return;

				// ステージ選択UI生成
				this.m_selectStageUI = m_uiController.Instantiate(pathUI.GetPath("Prefab", "UI.SelectStage"), cv);

				// Recording the panel here also blocks the quit and help buttons, which test the
				// same field.
				m_lock = this.m_selectStageUI;

				// 戻る
				this.m_selectStageUI.AddPointerDownEventListener("btn_close", delegate(UIEventData d) {
					m_selectStageUI.Close();
				});

				// デバッグ系ボタンは表示しない
				UIObject debug = m_selectStageUI.GetUIObject("debug", true);
				UIObject btnDebug = m_selectStageUI.GetUIObject("btn_debug", true);
				debug.SetVisibility(false);
				btnDebug.SetVisibility(false);

				// Fills the new panel with lock and clear icons for the current difficulty; later
				// difficulty switches rebuild it while m_selectStageUI still refers to it.
				BuildStageSelectUI(this.m_difficult);
	
			});

			// 終了する
			this.m_titleUI.AddPointerDownEventListener("btn_back", delegate(UIEventData data) {
				if (m_lock != null) return;

				// 終了確認UI表示
				UIObject quitUI = m_uiController.Instantiate(pathUI.GetPath("Prefab", "UI.Quit"), cv);
				// Uses the same lock as the stage list, so start and help do nothing while the
				// quit prompt is up.
				this.m_lock = quitUI;

				// Confirm and cancel use click events, unlike the pointer-down handlers on the
				// title buttons; either way the prompt closes first.
				quitUI.AddPointerClickEventListener("btn_yes", delegate(UIEventData d) {
					quitUI.Close();
					// GotoSWFC stops the music, fades out and then calls CallbackFinished on the
					// engine.
					GotoSWFC();
				});
				quitUI.AddPointerClickEventListener("btn_no", delegate(UIEventData d) {
					quitUI.Close();
				});
			});

			// ヘルプ
			
			this.m_titleUI.AddPointerDownEventListener("btn_help", delegate(UIEventData data) {
				if (m_lock != null) return;
				// Help is pushed with Add rather than Change, and without the fade-out that
				// StartGame and GotoSWFC use.
				this.GotoHelpSequence();
			});


			// GameObject.Find returns only an active object with this name anywhere in the scene,
			// so the group is hidden only if it is currently active; if no such object exists,
			// nothing happens.
			GameObject go = GameObject.Find("btn_autoShoot_group");
			if (go != null) {
			    go.SetActive(false);
			}


			// ハイスコアの表示
			this.m_txt_highscore.SetText(string.Format("{0:#,0}", 0));
			this.m_txt_highscore_hard.SetText(string.Format("{0:#,0}", 0));
			this.m_txt_highscore_normal.SetText(string.Format("{0:#,0}", 0));

			// 難易度の選択
			this.m_btn_unlock.AddPointerDownEventListener(delegate (UIEventData data) {
				// Opens the code entry sequence; this button is visible only when HARD_READY is
				// held without HARD_UNLOCK, as set further down.
				this.GotoGarvetraCodeSequence();
			});
			this.m_btn_normal.AddPointerDownEventListener(delegate (UIEventData data) {
				this.SwitchDifficulty(ContraType.STAGE_DIFFICULT.NORMAL);
			});
			this.m_btn_hard.AddPointerDownEventListener(delegate (UIEventData data) {
				this.SwitchDifficulty(ContraType.STAGE_DIFFICULT.HARD);
			});

			// The selected twins only display the current choice, so they take no input.
			this.m_btn_normal_selected.SetButtonInteractive(false);
			this.m_btn_hard_selected.SetButtonInteractive(false);

			// With hard unlocked, the saved choice is restored; SwitchDifficulty maps any value
			// other than NORMAL or HARD to NORMAL.
			if (this.m_saveData.HasGameKey(ContraType.GAME_KEY.HARD_UNLOCK)) {
				this.SwitchDifficulty(this.m_saveData.selectedDifficult);
				this.m_highScore.SetVisibility(false);
				this.m_highScore_hard.SetVisibility(true);
				this.m_btn_unlock.SetVisibility(false);
			} else {
				// UNKNOWN falls into SwitchDifficulty's default branch, which hides all four
				// difficulty buttons and stores NORMAL.
				this.SwitchDifficulty(ContraType.STAGE_DIFFICULT.UNKNOWN);
				this.m_highScore.SetVisibility(true);
				this.m_highScore_hard.SetVisibility(false);
				// The unlock button appears only in the in-between state where HARD_READY is held
				// but HARD_UNLOCK is not.
				if (this.m_saveData.HasGameKey(ContraType.GAME_KEY.HARD_READY)) {
					this.m_btn_unlock.SetVisibility(true);
				} else {
					this.m_btn_unlock.SetVisibility(false);
				}
			}

			// コピーライトを非表示
			this.m_copyright.SetVisibility(false);
		
			// ローディングテスト
			this.m_uiController.StartLoadingCoroutine(TestLoading);
			
			// Clears the user score in the common work each time the title is initialised.
			CommonWork work = ContraGameEngine.GetCommonWork();
			work.UserData.Score = 0;
			
			// ロゴを設定
			if (this.m_logo != null) {
				// The logo is swapped only when ExternalParam has this key and its value is a
				// non-empty string containing "logoChange"; a non-string value becomes null
				// through as, and the default logo stays.
				Dictionary<string, System.Object> param = ContraGameEngine.GetCommonWork().ExternalParam;
				bool isLogoChange = false;
				if (param.ContainsKey("EXTERNAL_APP_LOGO_CHANGE")) {
					var appParam = param["EXTERNAL_APP_LOGO_CHANGE"] as string;
					isLogoChange = !string.IsNullOrEmpty(appParam) && appParam.IndexOf("logoChange") != -1;
				}
				if (isLogoChange) {
					ResourceManager resourceManager = ge.GetResourceManager();
					Sprite logo = resourceManager.Load("AssetBundle/RC/UI.Logo_t", typeof(Sprite), null) as Sprite;
					// If the alternate sprite cannot be loaded, the logo is hidden instead of
					// keeping the default image.
					if (logo != null) {
						this.m_logo.SetImage(logo);
					} else {
						this.m_logo.SetVisibility(false);
					}
				}
			}
			
			// フェードイン 処理
			StartFadeIn(() => {

			});
		}

		/// <summary>
		/// シーケンスの中身を更新
		/// </summary>
		public override void OnUpdate() {
			//オプション画面遷移から戻った際BGMがビープ音に戻ってしまの不具合対応
			//BGMの再生開始に若干時間をあける
			if(this.m_bgmRestartTimer > 0) {
				// Counts down from the 0.5 set in OnReturn. BGM restarts once the timer reaches
				// 0.1, so the wait is about 0.4 seconds, roughly 24 frames at 60 fps.
				this.m_bgmRestartTimer -= Time.deltaTime;
				if(this.m_bgmRestartTimer <= 0.1f)  {
					// Zeroing the timer ends the countdown, so StartBGM runs once per return.
					this.m_bgmRestartTimer = 0;
			
					if(this.m_bgm != null)
						this.m_bgm.StartBGM();
				}
			}
		}
		
		/// <summary>
		/// シーケンスの中身を更新 (並列)
		/// </summary>
		public override void OnParallelUpdate() {
		}
		
		/// <summary>
		/// シーケンスの描画
		/// </summary>
		public override void OnGUI() {
		}
		
		/// <summary>
		/// シーケンスの描画 (並列)
		/// </summary>
		public override void OnParallelOnGUI() {
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnTerminate() {
			// Destroying the root object removes every title UI child with it.
			if (this.m_titleUI != null) {
				UnityEngine.Object.Destroy(this.m_titleUI.gameObject);
			}
		}
		
		/// <summary>
		/// スリープ
		/// </summary>
		/// <param name="tChildSeq">イベントの起因となったイベント</param>
		public override void OnSleep(Sequence tChildSeq) {
			if (this.m_titleUI != null) {
				// Hides the UI instead of destroying it, so OnReturn can show the same objects
				// again without rerunning OnInitialize.
				this.m_titleUI.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// ウェイク
		/// </summary>
		/// <param name="tChildSeq">イベントの起因となったイベント</param>
		public override void OnReturn(Sequence tChildSeq) {
			if (this.m_titleUI != null) {
				/*****************
				 * 最後に前画面に戻った際、
				 * TitleSeqenceのコンストラクタ、OnInitializeが
				 * 呼ばれない対応。
				 * 
				 * 該当しないケースはOnReturn内にての対応となります
				 *****************/
				this.m_titleUI.gameObject.SetActive(true);

				// BGMループ再開
				this.m_bgmRestartTimer = 0.5f;
			}
		}

		public override void OnMessage(System.Object tMes) {
		}
		
		/// <summary>
		/// Applies a difficulty choice. It shows the plain button for the other difficulty and the
		/// selected twin for the chosen one; for example, HARD activates btn_difficultyNormal and
		/// btn_difficultyHard_selected. Any other value hides all four buttons and falls back to
		/// NORMAL. It then refreshes the high score texts, writes the choice to the save data and
		/// saves, so every call, including the one from OnInitialize, triggers a save.
		/// </summary>
		private void SwitchDifficulty(ContraType.STAGE_DIFFICULT difficult) {
			switch (difficult) {
			case ContraType.STAGE_DIFFICULT.NORMAL:
				m_btn_normal.gameObject.SetActive(false);
				m_btn_normal_selected.gameObject.SetActive(true);
				m_btn_hard.gameObject.SetActive(true);
				m_btn_hard_selected.gameObject.SetActive(false);
				
				m_difficult = difficult;
				break;
			case ContraType.STAGE_DIFFICULT.HARD:
				m_btn_normal.gameObject.SetActive(true);
				m_btn_normal_selected.gameObject.SetActive(false);
				m_btn_hard.gameObject.SetActive(false);
				m_btn_hard_selected.gameObject.SetActive(true);
				
				m_difficult = difficult;
				break;
			default:
				m_btn_normal.gameObject.SetActive(false);
				m_btn_normal_selected.gameObject.SetActive(false);
				m_btn_hard.gameObject.SetActive(false);
				m_btn_hard_selected.gameObject.SetActive(false);
				
				m_difficult = ContraType.STAGE_DIFFICULT.NORMAL;
				break;
			}

			// With hard unlocked, both per-difficulty scores are shown; otherwise only the normal
			// score goes to the single text.
			if (this.m_saveData.HasGameKey(ContraType.GAME_KEY.HARD_UNLOCK)) {
				var hardHighScore = this.m_saveData.GetPlayInfo("HARD").highScore;
				var normalHighScore = this.m_saveData.GetPlayInfo("NORMAL").highScore;
				this.m_txt_highscore_normal.SetText(string.Format("{0:#,0}", normalHighScore));
				this.m_txt_highscore_hard.SetText(string.Format("{0:#,0}", hardHighScore));
			} else {
				var normalHighScore = this.m_saveData.GetPlayInfo("NORMAL").highScore;
				this.m_txt_highscore.SetText(string.Format("{0:#,0}", normalHighScore));
			}

			// Stores m_difficult rather than the argument, so UNKNOWN is saved as NORMAL.
			m_saveData.selectedDifficult = m_difficult;
			m_saveData.Save();
			

			// ステージセレクトの更新
			BuildStageSelectUI(m_difficult);
		}
		
		/// <summary>
		/// ステージ選択UI作成
		/// </summary>
		private void BuildStageSelectUI(ContraType.STAGE_DIFFICULT difficult) {
			
			// Does nothing until the stage list has been opened; SwitchDifficulty also calls this
			// method before that happens.
			if (this.m_selectStageUI != null) {
				if (this.m_saveData.HasGameKey(ContraType.GAME_KEY.HARD_UNLOCK)) {
					// The difficulty headers on the stage list follow the current choice only when
					// hard is unlocked.
					this.m_selectStageUI.SetVisibility("difficulty_normal", difficult == ContraType.STAGE_DIFFICULT.NORMAL);
					this.m_selectStageUI.SetVisibility("difficulty_hard", difficult == ContraType.STAGE_DIFFICULT.HARD);
				} else {
					this.m_selectStageUI.SetVisibility("difficulty_normal", false);
					this.m_selectStageUI.SetVisibility("difficulty_hard", false);
				}

				// 解除状態をリセット
				for (int i = 0; i < 4; ++i) {
					int stageNumber = i + 1;
					string btnObjectName = "btn_stage" + stageNumber;
					// The first pass resets all four buttons to locked and uncleared and drops
					// their old listeners, so a rebuild after a difficulty switch leaves no
					// handlers for the previous difficulty.
					UIObject btnStage = this.m_selectStageUI.GetUIObject(btnObjectName);
					// イベントリスナーを解除
					btnStage.RemoveAllEventListener();
					
					UIObject iconLock = btnStage.GetUIObject("icon_lock"); // 鍵
					if (iconLock != null) {
						iconLock.gameObject.SetActive(true);
					}
					
					UIObject iconClear = btnStage.GetUIObject("icon_clear");
					UIObject iconAllClear = btnStage.GetUIObject("icon_allClear");
					if (iconClear != null && iconAllClear != null) {
						iconClear.gameObject.SetActive(false);		// クリア
						iconAllClear.gameObject.SetActive(false);	// 全クリア
					}	
				}
				//===============================================================
				// GameKeyに登録があるステージはステージボタンタップ時に
				// イベントをセットする
				//===============================================================
				for (int i = 0; i < 4; ++i) {
					// ステージ番号
					int stageIndex = i;
					// ボタンID
					string btnObjectName = "btn_stage" + (i + 1);

					// GameKeyキー
					string stageName = "STAGE" + (i + 1);
					// Keys are built from the stage number and the difficulty name; for example, i
					// = 1 on HARD gives STAGE2_HARD_CLEAR and STAGE2_HARD_UNLOCK. Callers pass
					// m_difficult, which is only NORMAL or HARD.
					string diffName = difficult.ToString();
					string clearKey = stageName + "_" + diffName + "_CLEAR";
					string unlockKey = stageName + "_" + diffName + "_UNLOCK";
					
					UIObject btnStage = this.m_selectStageUI.GetUIObject(btnObjectName);
					// stageIndex is a copy made in each iteration; capturing i directly would give
					// every handler the loop's final value of 4. A locked button still gets this
					// listener but is made non-interactive below.
					btnStage.AddPointerClickEventListener(delegate (UIEventData d) {
						d.sender.Action(delegate() {
							StartGame(stageIndex, diffName);
						});
					});
					
					// セーブデータ確認・表示
					UIObject iconLock = btnStage.GetUIObject("icon_lock"); // 鍵
					if (iconLock != null) {
						// ステージ解放の確認
						if (m_saveData.HasGameKey(unlockKey)) {
							// 解放されているならステージを選択できるようにする
							iconLock.gameObject.SetActive(false);
						} else { // 解放されていないならステージを選択できない
							// A locked stage keeps its lock icon and takes no taps; if the button
							// has no icon_lock child, neither change is made.
							btnStage.SetButtonInteractive(false);
						}
					}
					
					// ステージ全クリアの確認
					bool isStageAllClear = false;
					// && binds tighter than ||, so this reads as (NORMAL and all normal stages
					// cleared) or (HARD and all hard stages cleared).
					if (diffName.Equals(ContraType.STAGE_DIFFICULT.NORMAL.ToString())
						&& m_saveData.HasGameKey(ContraType.GAME_KEY.STAGEALL_NORMAL_CLEAR)
						|| (diffName.Equals(ContraType.STAGE_DIFFICULT.HARD.ToString())
						&& m_saveData.HasGameKey(ContraType.GAME_KEY.STAGEALL_HARD_CLEAR))) {
						isStageAllClear = true;
					}
					
					UIObject iconClear = btnStage.GetUIObject("icon_clear");
					UIObject iconAllClear = btnStage.GetUIObject("icon_allClear");
					if (iconClear != null && iconAllClear != null) {
						// ステージの表示
						if (m_saveData.HasGameKey(clearKey)) {
							// 各ステージ「クリア」or「オールクリア」で切り替え
							iconClear.gameObject.SetActive(!isStageAllClear);	// クリア
							// A cleared stage shows the all-clear badge instead of the clear badge
							// once every stage of this difficulty has been cleared; uncleared
							// stages show neither badge.
							iconAllClear.gameObject.SetActive(isStageAllClear);	// 全クリア
						} else {
							iconClear.gameObject.SetActive(false);		// クリア
							iconAllClear.gameObject.SetActive(false);	// 全クリア
						}
					}	
				}
			}
		}
		
		/// <summary>
		/// ゲームスタート
		/// </summary>
		/// <param name="stageIndex">ステージインデックス</param>
		private void StartGame(int stageIndex, string difficultyName) {
			// BGM再生終了
			m_bgm.StopBGM();
			// タイトル画面用BGMを止めた後に「フェードアウト」を入れる
			StartFadeOut(0.7f, delegate {
				// Runs after the 0.7-second fade: it closes the stage list, then calls the
				// three-argument StartGame with false, whereas the result screen's retry passes
				// true.
				m_selectStageUI.Close();
				
				// ゲーム開始
				this.StartGame(stageIndex, difficultyName, false);
			});
		}
		
		/// <summary>
		/// Stops the title BGM, fades out over 0.7 seconds and replaces this sequence with
		/// OpSequence through Change.
		/// </summary>
		private void GotoOpSequence() {
			// タイトル画面用BGMを止めた後に「フェードアウト」を入れる
			m_bgm.StopBGM();
			StartFadeOut(0.7f, delegate {
				ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
				engine.GetSequenceManager().Change(new OpSequence());
			});
		}
		
		/// <summary>
		/// プロモーションシーケンスへ移行
		/// </summary>
		private void GotoPromoSequence() {
			// Unlike GotoOpSequence, this does not stop the title BGM before fading out and
			// changing to PromoSequence.
			StartFadeOut(0.7f, delegate {
				ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
				engine.GetSequenceManager().Change(new PromoSequence());
			});
		}

		/// <summary>
		/// ヘルプシーケンスへ移行
		/// </summary>
		private void GotoHelpSequence() {
			ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
			engine.GetSequenceManager().Add(new HelpSequence());
		}

		/// <summary>
		/// コード入力シーケンスへ移行
		/// </summary>
		private void GotoGarvetraCodeSequence() {
			// Pushes the code entry sequence with Add and no fade, the same way help is opened.
			ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
			engine.GetSequenceManager().Add(new GarvetraCodeSequence());
		}
		
		/// <summary>
		/// SWFCへ移行
		/// タイトル画面で終了を押したときの処理
		/// </summary>
		private void GotoSWFC() {

			// ゲームを終了させるためのBGMフェードアウト
			SoundEngine se = ContraGameEngine.GetInstance().GetSoundEngine();
			// Stops the title track by its sound label as well as through the bgm object, then
			// fades out over a full second.
			se.Stop(SoundDefine.LabelString.CT_BG_TITLE, 0);
			m_bgm.StopBGM();
			StartFadeOut(1.0f, delegate {
				ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
				// If CallbackFinished returns false, the sequence changes to OpSequence; if it
				// returns true, nothing more happens here.
				bool receive = engine.CallbackFinished();

				if(!receive)
					engine.GetSequenceManager().Change(new OpSequence());
			});
		}

		/// <summary>
		/// ローディングテスト
		/// </summary>
		/// <returns>IEnumerator</returns>
		private IEnumerator TestLoading(UIObject uiObject) {
			// A fixed one-second wait handed to StartLoadingCoroutine; it does no loading work of
			// its own.
			yield return new WaitForSeconds(1.0f);
		}
	}
}
