/*
 * Plays the opening movie prefab and moves to the title sequence. The move happens either when the
 * movie UI reports that it has finished or when its "btn" element is clicked. Both paths go
 * through GotoTitleSequence, which also marks the opening as skippable in the save data.
 */
namespace Contra
{
	/// <summary>
	/// オープニングシーケンス
	/// </summary>
	public class OpSequence : ContraSequenceBase
	{
		private ContraUIController	m_uiController		= null;
		private LORBERIA.UIObject		m_opMovieUI			= null;
		private LORBERIA.UIObject		m_btn				= null;
		private LORBERIA.UIObject		m_skip				= null;

		public OpSequence() : base()
		{
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="tParam">継承先のパラメータ.</param>
		public OpSequence(object tParam) : base(tParam)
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

			m_uiController = gameEngine.GetUIController();
			var path = new PathFactory("AssetBundle/OpMovie");
			m_opMovieUI = m_uiController.Instantiate(path.GetPath("Prefab", "OpMovie"), topGameObject);

			// Both elements are cast to ContraUIObject and then made visible at the end of
			// OnInitialize.
			m_btn = m_opMovieUI.GetUIObject("btn") as ContraUIObject;
			m_skip = m_opMovieUI.GetUIObject("skip") as ContraUIObject;

			// Runs when the movie UI reports that it has finished, on the same path as a click.
			m_opMovieUI.AddFinishEventListener(delegate(LORBERIA.UIEventData data) {
				GotoTitleSequence();
			});

			// Looks up the same "btn" element again to attach the click handler that skips
			// straight to the title.
			LORBERIA.UIObject btn = m_opMovieUI.GetUIObject("btn");
			btn.AddPointerClickEventListener(delegate(LORBERIA.UIEventData data) {
				GotoTitleSequence();
			});

			m_btn.SetVisibility(true);
			m_skip.SetVisibility(true);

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
			if (m_opMovieUI != null)
			{
				UnityEngine.GameObject.Destroy(m_opMovieUI.gameObject);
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
		/// タイトルへ戻る
		/// </summary>
		private void GotoTitleSequence()
		{
			SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;

			// The save is written only the first time, when isOpSkip changes from false to true;
			// later calls skip the save.
			if (saveData.isOpSkip == false) {
				saveData.isOpSkip = true;
				saveData.Save();
			}

			// The title sequence replaces this one only once the fade-out has completed.
			StartFadeOut(() => {
				ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
				gameEngine.GetSequenceManager().Change(new TitleSequence());
			});
		}
	}
}
