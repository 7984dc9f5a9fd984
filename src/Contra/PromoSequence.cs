/*
 * Shows the promotion UI and then leaves it. Its finish event or a click on "btn" starts a
 * fade-out that ends in GotoSWFC. GotoSWFC stops the background music category and calls the
 * engine's CallbackFinished. When that call returns false, it falls back to the opening sequence.
 */
namespace Contra
{
	/// <summary>
	/// 企画書シーケンス
	/// </summary>
	public class PromoSequence : ContraSequenceBase
	{
		private ContraUIController	m_uiController		= null;
		private LORBERIA.UIObject		m_promoUI			= null;

		public PromoSequence() : base()
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="tParam">継承先のパラメータ.</param>
		public PromoSequence(object tParam) : base(tParam)
		{
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		/// <param name="tPreSeq">遷移元シーケンス.</param>
		public override void OnInitialize(LORBERIA.Sequence tPreSeq)
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			UnityEngine.GameObject topGameObject = gameEngine.GetTopGameObject();
			var path = new PathFactory("AssetBundle/UI");
			m_uiController = gameEngine.GetUIController();

			m_promoUI = m_uiController.Instantiate(path.GetPath("Prefab", "UI.Promotion"), topGameObject);
			// When the promotion UI finishes, the screen fades out before GotoSWFC runs.
			m_promoUI.AddFinishEventListener(delegate(LORBERIA.UIEventData data)
			{
				// 表示後、フェードアウトしてからSWFCロゴに切り替える
				StartFadeOut(delegate {
					GotoSWFC();
				});
			});
			// A click on "btn" takes the same fade-out path as the finish event.
			LORBERIA.UIObject btn = m_promoUI.GetUIObject("btn");
			btn.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data)
			{
				StartFadeOut(delegate {
					GotoSWFC();
				});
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
				UnityEngine.GameObject.Destroy(m_promoUI.gameObject);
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
		/// SWFCへ戻る
		/// </summary>
		private void GotoSWFC()
		{
			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			// The background music category is stopped only when a sound engine exists, with 500
			// passed as the second argument.
			if(soundEngine != null) {
				soundEngine.StopCategory(SoundDefine.Category.BGM, 500);
			}

			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			// A false result from CallbackFinished changes to a new OpSequence; a true result
			// leaves the sequences as they are.
			bool result = gameEngine.CallbackFinished();
			if(result == false) {
				gameEngine.GetSequenceManager().Change(new OpSequence());
			}
		}
	}
}
