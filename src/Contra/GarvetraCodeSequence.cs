using System.Collections.Generic;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// コナミコマンドシーケンス
	/// </summary>
	public class GarvetraCodeSequence : ContraSequenceBase
	{
		/// <summary>
		/// 上
		/// </summary>
		public const string Up = "U";

		/// <summary>
		/// 下
		/// </summary>
		public const string Down = "D";

		/// <summary>
		/// 左
		/// </summary>
		public const string Left = "L";

		/// <summary>
		/// 右
		/// </summary>
		public const string Right = "R";

		/// <summary>
		/// ボタンＢ
		/// </summary>
		public const string BtnB = "B";

		/// <summary>
		/// ボタンＡ
		/// </summary>
		public const string BtnA = "A";

		/// <summary>
		/// コナミコマンド
		/// </summary>
		public const string GarvetraCode = "UUDDLRLRBA";

		/// <summary>
		/// UIコントローラ
		/// </summary>
		private ContraUIController m_uiController = null;

		/// <summary>
		/// コナミコマンドUI
		/// </summary>
		private LORBERIA.UIObject m_garvetraCodeUI = null;

		/// <summary>
		/// 入力したコード
		/// </summary>
		private string m_inputCode = string.Empty;

		public GarvetraCodeSequence() : base()
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="tParam">継承先のパラメータ.</param>
		public GarvetraCodeSequence(object tParam) : base(tParam)
		{
		}

		/// <summary>
		/// UI名を取得
		/// </summary>
		/// <returns>
		/// UI名
		/// </returns>
		protected virtual string GetUIName()
		{
			return "UI.GarvetraCode";
		}

		/// <summary>
		/// コナミコードUIを取得
		/// </summary>
		/// <returns>
		/// コナミコードUI
		/// </returns>
		protected virtual LORBERIA.UIObject GetGarvetraCodeUI()
		{
			return m_garvetraCodeUI;
		}

		/// <summary>
		/// 開始処理.
		/// </summary>
		protected virtual void Start()
		{
		}

		/// <summary>
		/// 成功開始処理
		/// </summary>
		protected virtual void StartSuccess()
		{
		}

		/// <summary>
		/// 成功処理
		/// </summary>
		protected virtual void Success()
		{
			// Runs when the UI sends "Success" once its success animation is done, not right when
			// the last button is pressed.
			SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;

			// 難易度選択方式に変更
			saveData.selectedDifficult = ContraType.STAGE_DIFFICULT.HARD;
			// コナミコマンドを削除しバグを解除しておく
			saveData.SetGameKey(ContraType.GAME_KEY.HARD_UNLOCK, false);
			// 選択状態の難易度を保存
			saveData.Save();

			GotoTitleSequence();
		}

		/// <summary>
		/// 失敗開始処理
		/// </summary>
		protected virtual void StartFail()
		{
		}

		/// <summary>
		/// 失敗処理
		/// </summary>
		protected virtual void Fail()
		{
		}

		/// <summary>
		/// 閉じる処理
		/// </summary>
		protected virtual void Close()
		{
			// コマンド入力を終了して前のシーケンスに戻る
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			// Returns to the calling sequence without saving any input.
			gameEngine.GetSequenceManager().Remove();
		}

		/// <summary>
		/// 音再生開始処理
		/// </summary>
		protected virtual void StartSound()
		{
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			soundEngine.Play(SoundDefine.Label.CT_SE_DUCKING_01.ToString(), 0, -1);
		}

		/// <summary>
		/// 音再生停止処理
		/// </summary>
		protected virtual void StopSound()
		{
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			soundEngine.Stop(SoundDefine.Label.CT_SE_DUCKING_01.ToString(), 0);
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="tPreSeq">遷移元シーケンス.</param>
		public override void OnInitialize(LORBERIA.Sequence tPreSeq)
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			GameObject topGameObject = gameEngine.GetTopGameObject();
			var path = new PathFactory("AssetBundle/UI");

			m_uiController = gameEngine.GetUIController();
			m_garvetraCodeUI = m_uiController.Instantiate(path.GetPath("Prefab", GetUIName()), topGameObject);

			// 矢印ボタン
			LORBERIA.UIObject up = m_garvetraCodeUI.GetUIObject("btn_arrow_up");
			LORBERIA.UIObject down = m_garvetraCodeUI.GetUIObject("btn_arrow_down");
			LORBERIA.UIObject left = m_garvetraCodeUI.GetUIObject("btn_arrow_left");
			LORBERIA.UIObject right = m_garvetraCodeUI.GetUIObject("btn_arrow_right");

			// A/Bボタン
			LORBERIA.UIObject btnB = m_garvetraCodeUI.GetUIObject("btn_b");
			LORBERIA.UIObject btnA = m_garvetraCodeUI.GetUIObject("btn_a");

			// 閉じるボタン
			LORBERIA.UIObject btnClose = m_garvetraCodeUI.GetUIObject("btn_close");

			// ボタンのタップイベントを購読
			up.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				InputCode(Up);
			});
			down.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				InputCode(Down);
			});
			left.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				InputCode(Left);
			});
			right.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				InputCode(Right);
			});
			btnB.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				InputCode(BtnB);
			});
			btnA.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				InputCode(BtnA);
			});
			btnClose.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				Close();
			});

			// Unityちゃん決戦OPのUIから受け取る成功/失敗メッセージを購読
			m_garvetraCodeUI.AddEventListener(delegate(LORBERIA.UIEventData data) {
				if (data.ev == LORBERIA.UIEvent.OnMessage && data.message == "Start") {
					Start();
				}
				if (data.ev == LORBERIA.UIEvent.OnMessage && data.message == "Success") {
					Success();
				}
				if (data.ev == LORBERIA.UIEvent.OnMessage && data.message == "Fail") {
					Fail();
				}
			});
			// スタートと同時に音も再生する
			StartSound();
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override void OnUpdate()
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
			if (m_garvetraCodeUI != null) {
				GameObject.Destroy(m_garvetraCodeUI.gameObject);
			}
			// 念のため音も止める
			StopSound();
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
		}

		/// <summary>
		/// 成功処理呼び出し
		/// </summary>
		protected void InvokeSuccess()
		{
			StartSuccess();
			m_garvetraCodeUI.SetTrigger("Success");

			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			soundEngine.Play(SoundDefine.LabelString.CT_SE_SUCCESS, 0, -1);
		}

		/// <summary>
		/// 失敗処理呼び出し
		/// </summary>
		protected void InvokeFail()
		{
			// Input is reset on failure, so the next press starts the code over from the first
			// letter.
			m_inputCode = string.Empty;
			StartFail();
			m_garvetraCodeUI.SetTrigger("Fail");

			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			soundEngine.Play(SoundDefine.LabelString.CT_SE_ERROR, 0, -1);
		}

		/// <summary>
		/// タイトルへ戻る
		/// </summary>
		protected void GotoTitleSequence()
		{
			// Fades out over 0.2 s, then removes this sequence and replaces the one under it with
			// the title.
			StartFadeOut(0.2f, delegate
			{
				ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
				gameEngine.GetSequenceManager().Remove();
				gameEngine.GetSequenceManager().Change(new TitleSequence());
			});
		}

		/// <summary>
		/// コードを入力してチェックする
		/// </summary>
		/// <param name="code">入力したコード</param>
		private void InputCode(string code)
		{
			if (m_inputCode == GarvetraCode) {
				return;
			}
			m_inputCode += code;

			int len = m_inputCode.Length;
			// The input is checked as a prefix after every press. For example "UUD" matches and
			// waits for more, while "UUL" fails at once. Input can never grow longer than the
			// code, because a wrong press resets it and presses after a full match are ignored.
			if (GarvetraCode.Substring(0, len) != m_inputCode) {
				InvokeFail();
				return;
			}
			if (GarvetraCode == m_inputCode) {
				InvokeSuccess();
				return;
			}
		}
	}
}
