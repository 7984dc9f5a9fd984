/*
 * Shows a download screen while the resource manager loads, then fades out to the title sequence.
 * OnInitialize builds the loading canvas from a fixed prefab path, draws the starting progress and
 * begins a fade-in. OnUpdate redraws the progress every frame and starts the move to the title
 * once loading is done and no fade is running.
 */
using System;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// オープニングローディングシーケンス
	/// </summary>
	public class OpLoadingSequence : ContraSequenceBase
	{
		private LORBERIA.ResourceManager	m_resourceManager	= null;
		private LORBERIA.UIObject			m_loadingUI			= null;
		/// <summary>
		/// Ensures GotoTitleSequence is started only once, even though OnUpdate keeps running after
		/// loading ends.
		/// </summary>
		private bool					m_isDone			= false;

		public OpLoadingSequence() : base()
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="tParam">継承先のパラメータ.</param>
		public OpLoadingSequence(object tParam) : base(tParam)
		{
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="tPreSeq">遷移元シーケンス.</param>
		public override void OnInitialize(LORBERIA.Sequence tPreSeq)
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			GameObject topGameObject = gameEngine.GetTopGameObject();
			m_resourceManager = gameEngine.GetResourceManager();
			// ロード中のUIを生成
			string path = "AssetBundle/UI/Prefab/UI.Download";
			// The prefab is instantiated through the resource manager, and its canvas is what
			// UpdateLoadingUI draws on.
			m_loadingUI = LORBERIA.UIObject.GetCanvas(m_resourceManager.Instantiate(path, topGameObject));
			UpdateLoadingUI();

			StartFadeIn();
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		public override void OnUpdate()
		{
			UpdateLoadingUI();

			// The progress UI above is still redrawn while loading continues; only the move to the
			// title waits.
			if(m_resourceManager.IsDone == false) {
				return;
			}

			// Waits for any running fade, such as the fade-in started in OnInitialize, to finish
			// before the fade-out begins.
			if(IsFading() == true) {
				return;
			}

			if(m_isDone == false) {
				m_isDone = true;
				GotoTitleSequence();
			}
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
			if(m_loadingUI != null) {
				GameObject.Destroy(m_loadingUI.gameObject);
			}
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
		/// ローディングUI更新
		/// </summary>
		private void UpdateLoadingUI() {
			float progress = m_resourceManager.Progress;
			// Example: a progress of 0.456 gives a bar state of 0.456 and the text "45%", because
			// the percentage is truncated.
			int percent = (int)(progress * 100f);
			m_loadingUI.SetAnimationState("img_progressBar", progress);
			m_loadingUI.SetText("txt_download", percent + "%");
		}

		/// <summary>
		/// タイトルへ戻る
		/// </summary>
		private void GotoTitleSequence()
		{
			// The change to the title sequence happens only after the fade-out has finished.
			StartFadeOut(() => {
				ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
				gameEngine.GetSequenceManager().Change(new TitleSequence());
			});
		}
	}
}
