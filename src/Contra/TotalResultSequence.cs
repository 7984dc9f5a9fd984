/*
 * Shows the end-of-run results. OnInitialize reads the four stage records from PlayData, totals
 * the played scores and decides whether retry is offered. It then updates the high score and
 * all-clear keys in the save data, reports the total to StatData and, on a new high score, plays a
 * sound and opens a high score animation. The share button draws the total onto a copy of a share
 * image with ProcessShareTexture, writes it as a PNG and passes it to ContraShare. m_transition is
 * a one-shot latch taken through CanTransition: the first of title, retry or share to claim it
 * wins, and only a share failure or OnShareFinished clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra {
	/// <summary>
	/// ゲーム終了画面シーケンスクラス
	/// </summary>
	public class TotalResultSequence : ContraSequenceBase {
		#region private
		private UIController m_uiController;
		private PathFactory m_pathUI;

		private UIObject m_resultUI;

		/// <summary>
		/// Total score kept for ProcessShareTexture, which runs later from the share handler.
		/// </summary>
		private int m_shareScore;
		/// <summary>
		/// The latch for this screen's exits; NONE means no title, retry or share is in progress.
		/// </summary>
		private TRANSITION_TYPE m_transition;
		
		private enum TRANSITION_TYPE {
			NONE = 0,
			TITLE = 1,
			RETRY = 2,
			SHARE = 3,
		}
		
		// ブロックサイズ (ピクセル)
		private const int NUM_BLOCK = 30;
		/// <summary>
		/// Digit cells in the number sheet are NUM_BLOCK pixels square; digits are drawn
		/// NUM_MARGIN_X pixels from the right edge and NUM_MARGIN_Y pixels from the bottom of the
		/// share image.
		/// </summary>
		private const int NUM_MARGIN_X = 5;
		private const int NUM_MARGIN_Y = 5;
		/// <summary>
		/// Messages from the high score UI that start with this prefix carry the cancel time; for
		/// example, "btn=1.5" sets it to 1.5 seconds.
		/// </summary>
		private static readonly string BtnMessagePrefix = "btn=";

		// シェア演出 暗転時間
		private const float SHARE_FADE = 0.8f;
		#endregion
		
		#region public
		#region TotalResultSequence
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TotalResultSequence() {
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="tParam">パラメータ</param>
		public TotalResultSequence(System.Object tParam) : base(tParam) {
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="tPreSeq">前回シーケンス</param>
		public override void OnInitialize(Sequence tPreSeq) {
			// -------------------
			// 共通処理
			// -------------------
			
			ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
			GameLevelFlow gameLevelFlow = ge.GetGameLevelFlow();
			GameObject cv = ge.GetTopGameObject();

			PlayData playData = ContraGameEngine.GetCommonWork().PlayData;
			SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;
			StatData statData = ContraGameEngine.GetCommonWork().StatData;

			// PlayData numbers stages from 1, so a lastStageNumber of 3 gives index 2 for a retry.
			int stageIndex = playData.lastStageNumber - 1;
			string difficultyName = gameLevelFlow.GetDifficulty();
			
			// UI
			this.m_uiController = ge.GetUIController();
			this.m_pathUI = new PathFactory("AssetBundle/UI");
			
			m_resultUI = m_uiController.Instantiate(m_pathUI.GetPath("Prefab", "UI.Results"), cv);
			UIObject label_normal = m_resultUI.GetUIObject("label_normal");
			UIObject label_hard = m_resultUI.GetUIObject("label_hard");
			
			// 次へボタン
			m_resultUI.AddPointerClickEventListener("btn_next", delegate(UIEventData data) {
				// Both buttons go through sender.Action, and their targets check the transition
				// latch, so once either exit has started the other does nothing.
				data.sender.Action(() => {
					GotoTitleSequence();
				});
			});

			// リトライボタン
			m_resultUI.AddPointerClickEventListener("btn_retry", delegate(UIEventData data) {
				data.sender.Action(() => {
					RetryGame(stageIndex, difficultyName);
				});
			});

			// -------------------
			// ステージリザルト
			// -------------------
			int playedStageScore = 0;
			bool anyPadding = false;
			int failedStageNumber = 0;
			for (int i = 0; i < 4; ++i) {
				int stageNumber = i + 1;
				string objectName = "txt_stage" + stageNumber + "Score";
				UIObject stageScore = m_resultUI.GetUIObject(objectName);
				
				// PlayDataよりステージ情報を取得
				PlayData.StageInfo stageInfo = playData.stageInfo[i];
				bool isPlayed = stageInfo.isPlayed;
				bool isStageClear = stageInfo.isStageClear;
				int score = stageInfo.score;

				// Counts the stages with isStageClear set; a count of 4 below marks every stage of
				// this difficulty as cleared.
				if (isStageClear) {
					failedStageNumber++;
				}

				if (isPlayed) {
					stageScore.SetText(string.Format("{0:#,0}", score));
					playedStageScore += score;
					// Retry is offered if any played stage was not cleared. For example, stage 1
					// cleared with 1200 and stage 2 failed with 300 give a total of 1500 and show
					// retry.
					anyPadding |= ! isStageClear;
				} else {
					// Unplayed stages up to the last one reached show a dash; later stages keep
					// whatever text the prefab holds.
					if (i <= playData.lastStageNumber - 1) {	// プレイした or プレイ中のステージ
						stageScore.SetText("-");
					}
				}
			}
			
			m_resultUI.SetVisibility("btn_retry", anyPadding);

			if (saveData.HasGameKey(ContraType.GAME_KEY.HARD_UNLOCK)) {

				if (difficultyName == ContraType.STAGE_DIFFICULT.HARD.ToString()) {
					label_normal.SetVisibility(false);
					label_hard.SetVisibility(true);
				} else {
					label_normal.SetVisibility(true);
					label_hard.SetVisibility(false);
				}
			} else {
				label_normal.SetVisibility(false);
				label_hard.SetVisibility(false);
			}

			//===============================================================
			// 画面遷移演出なしでリザルトの保存
			//===============================================================
			bool isScoreSaveRequire = false;
			
			// ハイスコアの保存
			bool isHighScore = false;

			// If PlayData already flagged a high score, the save data is left alone here.
			// Otherwise the total must strictly beat the stored score for this difficulty, and
			// only then is a save needed.
			if (playData.isHighScore) {
				isHighScore = true;
			} else {
				SaveData.PlayInfo playInfo = saveData.GetPlayInfo(difficultyName);
				if (playedStageScore > playInfo.highScore) {
					playInfo.highScore = playedStageScore;
					isHighScore = true;
					isScoreSaveRequire = true;
				}
			}

			// A count of 4 sets the all-clear key for the current difficulty, which the title
			// screen's stage list reads to show all-clear badges.
			if (failedStageNumber == 4) {
				if (difficultyName.Equals(ContraType.STAGE_DIFFICULT.HARD.ToString())) {
					saveData.SetGameKey(ContraType.GAME_KEY.STAGEALL_HARD_CLEAR);
					isScoreSaveRequire = true;
				} else {
					saveData.SetGameKey(ContraType.GAME_KEY.STAGEALL_NORMAL_CLEAR);
					isScoreSaveRequire = true;
				}
			}
			
			Dictionary<string, System.Object> externalParam = ContraGameEngine.GetCommonWork().ExternalParam;
			Dictionary<string, string> shareParameters = new Dictionary<string, string>();
			// Each default share parameter can be replaced by an ExternalParam entry named
			// EXTERNAL_SNS_ plus its key; if there is no such entry, the default stays.
			foreach (KeyValuePair<string, string> kv in ContraType.SHARE.DEFAULT_PARAMS) {
				string key = "EXTERNAL_SNS_" + kv.Key;
				shareParameters[kv.Key] = externalParam.ContainsKey(key) ? (string)externalParam[key] : ContraType.SHARE.DEFAULT_PARAMS[kv.Key];
			}
			shareParameters["SCORE"] = playedStageScore.ToString();
			// USER_NAME is overridden only by a non-empty string.
			if (externalParam.ContainsKey("EXTERNAL_APP_USER_NAME")) {
				string userName = externalParam["EXTERNAL_APP_USER_NAME"] as string;
				if (!string.IsNullOrEmpty(userName)) {
					shareParameters["USER_NAME"] = userName;
				}
			}
			// On HARD, five parameters are set to brace-wrapped names, which
			// ContraType.SHARE.GetString receives along with the rest when it builds the text and
			// landing page.
			if (difficultyName == ContraType.STAGE_DIFFICULT.HARD.ToString()) {
				shareParameters["LANDING_PAGE"] = "{LANDING_PAGE_HARD}";
				shareParameters["REDIRECT_URL"] = "{REDIRECT_URL_HARD}";
				shareParameters["TEXT"] = "{TEXT_HARD}";
				shareParameters["PICTURE"] = "{PICTURE_HARD}";
				shareParameters["PICTURE_CUSTOM"] = "{PICTURE_CUSTOM_HARD}";
			}

			string btnObjectName = "btn_share_";
			btnObjectName += "android";
			m_resultUI.SetVisibility(btnObjectName, true, true);
			m_resultUI.AddPointerClickEventListener(btnObjectName, delegate(UIEventData data) {
				// The lock is released by OnShareFinished, or here when preparing the share throws,
				// so if sharing never reports finishing, retry and title stay blocked as well.
				if (!CanTransition(TRANSITION_TYPE.SHARE)) {
					return;
				}

				string message = ContraType.SHARE.GetString("TEXT", shareParameters);
				string url = ContraType.SHARE.GetString("LANDING_PAGE", shareParameters);
				string path = "AssetBundle/UI/Texture/UI.ShareImage";
				// Hard runs use the _HARD variant of the share image.
				path += difficultyName == ContraType.STAGE_DIFFICULT.HARD.ToString() ? "_HARD" : string.Empty;
				string image = AndroidApplication.ExternalTemporaryCachePath + "/ContraShareImage.png";
				Texture2D tnkpal = m_uiController.GetResourceManager().Load(path) as Texture2D;
				Texture2D tnkpalnum = m_uiController.GetResourceManager().Load("AssetBundle/UI/Texture/UI.ShareNum") as Texture2D;
				try {
					// Copies the loaded image into a new RGBA32 texture, so the digits are drawn
					// on the copy rather than on the loaded asset; if the load returned null, this
					// line throws and control goes to the catch.
					Texture2D tnkpal2 = new Texture2D(tnkpal.width, tnkpal.height, TextureFormat.RGBA32, false);
					tnkpal2.SetPixels32(tnkpal.GetPixels32());
					ProcessShareTexture(tnkpal2, tnkpalnum);
					// The PNG overwrites the same file in the external temporary cache each time,
					// and the copy is destroyed once it is encoded.
					System.IO.File.WriteAllBytes(image, tnkpal2.EncodeToPNG());
					Object.Destroy(tnkpal2);
					tnkpal2 = null;
					ContraShare.Instance.Share(message, url, image);
				} catch (System.Exception ex) {
					Debug.LogException(ex);
					// Releasing the latch here lets the player share again, retry or go to the
					// title after a failed preparation.
					ResetTransition();
				}
			});
			// Subscribed on the singleton for this sequence's lifetime; OnTerminate removes the
			// handler, so the singleton no longer calls into a finished sequence.
			ContraShare.Instance.OnFinish += OnShareFinished;
			
			// Writes to storage only when the high score or an all-clear key changed above.
			if (isScoreSaveRequire) {
				saveData.Save();
			}
			
			// 合計スコアの送信
			statData.CountTotalResult(difficultyName, playedStageScore);
			
			// 合計スコアの表示
			m_shareScore = playedStageScore;
			UIObject totalScore = m_resultUI.GetUIObject("txt_overAllScore");
			totalScore.SetText(string.Format("{0:#,0}", playedStageScore));

			UIObject txt_highScore = m_resultUI.GetUIObject("txt_highScore");
			txt_highScore.SetVisibility(false);
			
			if (isHighScore) {
				// ハイスコア時の SE
				SoundEngine se = ContraGameEngine.GetInstance().GetSoundEngine();
				se.Play(SoundDefine.LabelString.CT_SE_HISCORE);

				UIObject highScoreUI = m_uiController.Instantiate(m_pathUI.GetPath("Prefab","UI.HighScore"), cv);
				// Default number of seconds before a tap ends the high score animation. The UI can
				// replace it by message, and a failed float.TryParse sets it to 0.
				float cancelTime = 0.9f;

				highScoreUI.AddEventListener(delegate(UIEventData data) {
					if (data.ev == UIEvent.OnMessage) {
						if (data.message.StartsWith(BtnMessagePrefix)) {
							string sas = data.message.Substring(BtnMessagePrefix.Length);
							float.TryParse(sas, out cancelTime);
						}
					}
				});

				highScoreUI.AddPointerClickEventListener("btn", delegate (UIEventData data){
					highScoreUI.SetAnimationState(cancelTime); // cancelTime秒後にハイスコアアニメーションを終了
				});


				highScoreUI.AddFinishEventListener(delegate (UIEventData data) {
					// Shows the high score label once the animation finishes; isHighScore is
					// always true inside this branch.
					txt_highScore.SetVisibility(isHighScore);
				});
			}
			
			// フェードイン 終了
			StartFadeIn(0.2f, () => {
				
			});
		}
		
		/// <summary>
		/// シーケンスの中身を更新
		/// </summary>
		public override void OnUpdate() {
		}
		
		/// <summary>
		/// シーケンスの中身を更新
		/// </summary>
		public override void OnParallelUpdate () {
		}
		
		/// <summary>
		/// シーケンスの描画
		/// </summary>
		public override void OnGUI () {
		}
		
		/// <summary>
		/// シーケンスの描画
		/// </summary>
		public override void OnParallelOnGUI () {
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnTerminate () {
			ContraShare.Instance.OnFinish -= OnShareFinished;
			if (m_resultUI != null) {
				Object.Destroy(m_resultUI.gameObject);
			}
		}
		
		/// <summary>
		/// スリープ
		/// </summary>
		/// <param name="tChildSeq">イベントの起因となったイベント</param>
		public override void OnSleep (Sequence tChildSeq) {
		}
		
		/// <summary>
		/// ウィーク
		/// </summary>
		/// <param name="tChildSeq">イベントの起因となったイベント</param>
		public override void OnReturn (Sequence tChildSeq) {
		}
		#endregion
		#endregion

		/// <summary>
		/// Draws the total into tex from right to left: i = 1 is the last character of the grouped
		/// string and goes at x = width - i * 30 - 5. Each character takes a 30-pixel cell from num
		/// at its SCORE_CHARMAP index times 30, and a character missing from the map uses cell 0.
		/// For example, 1500 becomes "1,500", five characters, with the final 0 at width - 35 and
		/// the 1 at width - 155.
		/// </summary>
		private void ProcessShareTexture(Texture2D tex, Texture2D num) {
			string scorestr = string.Format("{0:#,0}", m_shareScore);
			int numsc = scorestr.Length;
			var charmap = ContraType.UI_NAME.GAME_UI.SCORE_CHARMAP;
			for (int i = 1; i <= numsc; ++i) {
				string c = i > numsc ? null : scorestr.Substring(numsc - i, 1);
				int a = charmap.ContainsKey(c) ? charmap[c] : 0;
				int x = tex.width - i * NUM_BLOCK - NUM_MARGIN_X;
				Color[] pix = num.GetPixels(a * NUM_BLOCK, 0, NUM_BLOCK, NUM_BLOCK);
				tex.SetPixels(x, NUM_MARGIN_Y, NUM_BLOCK, NUM_BLOCK, pix);
			}
		}
		
		private void ResetTransition() {
			m_transition = TRANSITION_TYPE.NONE;
		}

		/// <summary>
		/// Test-and-set: claims the latch for next only when it is free, and reports whether it
		/// did.
		/// </summary>
		private bool CanTransition(TRANSITION_TYPE next) {
			bool can = m_transition == TRANSITION_TYPE.NONE;
			if (can) {
				m_transition = next;
			}
			return can;
		}

		private void RetryGame (int stageIndex, string difficultyName) {
			if (!CanTransition(TRANSITION_TYPE.RETRY)) {
				return;
			}
			StopBGM();
			// After the 0.7-second fade, destroys the result UI, clears the user score and
			// restarts the same stage and difficulty with the last StartGame argument true.
			StartFadeOut(0.7f, delegate {
				Object.Destroy(m_resultUI.gameObject);
				var work = ContraGameEngine.GetCommonWork();
				work.UserData.Score = 0;
				StartGame(stageIndex, difficultyName, true);
			});
		}
		
		private void GotoTitleSequence() {
			if (!CanTransition(TRANSITION_TYPE.TITLE)) {
				return;
			}
			StopBGM();
			// The title exit uses a longer 2-second fade before replacing this sequence with a new
			// TitleSequence, whose OnInitialize rebuilds the title UI.
			StartFadeOut(2.0f, delegate {
				// タイトルシーケンスへ移行
				ContraGameEngine.GetCommonWork().GameEngine.GetSequenceManager().Change(new TitleSequence());
			});
		}
		
		private void StopBGM() {
			SoundEngine se = ContraGameEngine.GetInstance().GetSoundEngine();
			// Stops the whole BGM category rather than a single label.
			se.StopCategory(SoundDefine.Category.BGM);
		}
		
		private void OnShareFinished() {
			// Clearing the latch after a share lets the other exits work again.
			ResetTransition();
		}
	}
}
