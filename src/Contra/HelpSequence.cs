using System.Collections.Generic;
using UnityEngine;

namespace Contra
{
	/// <summary>
	/// ヘルプシーケンス
	/// </summary>
	public class HelpSequence : ContraSequenceBase
	{
		/// <summary>
		/// Help screen shown on top of the calling sequence; Back removes it and returns there.
		/// </summary>
		private ContraUIController	m_uiController		= null;
		private LORBERIA.UIObject		m_promoUI			= null;

		public HelpSequence() : base()
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="tParam">継承先のパラメータ.</param>
		public HelpSequence(object tParam) : base(tParam)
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
			var path = new PathFactory("AssetBundle/UI");
			m_uiController = gameEngine.GetUIController();

			m_promoUI = m_uiController.Instantiate(path.GetPath("Prefab", "UI.Help"), topGameObject);
			LORBERIA.UIObject back = m_promoUI.GetUIObject("btn_back");

			// The back button reacts to a click, so the screen leaves only after the finger lifts.
			back.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				Back();
			});

			StartFadeIn();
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
			if (m_promoUI != null)
			{
				GameObject.Destroy(m_promoUI.gameObject);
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
		/// Goto back.
		/// </summary>
		private void Back()
		{
			StartFadeOut(delegate
			{
				// ヘルプを終了して前のシーケンスに戻る
				ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
				// Only Remove is called, with no Change, so the sequence underneath becomes the
				// current one again.
				gameEngine.GetSequenceManager().Remove();

				StartFadeIn();
			});
		}
	}
}
