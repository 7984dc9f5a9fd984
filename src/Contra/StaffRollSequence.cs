/*
 * Plays the ending UI and then moves to the total result screen as a cleared run. The ending
 * prefab is instantiated on initialization. Either its finish event or a click on its button
 * starts a fade out, and the fade's end callback changes to TotalResultSequence(true). A click
 * counts only once the animation state is at least 0.25. OnTerminate destroys the instantiated
 * prefab.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
	public class StaffRollSequence : ContraSequenceBase
	{
		public const string EdMovieUI = "UI.Ending";

		private ContraUIController m_uiController = null;

		private UIObject m_edMovieUI = null;
		public StaffRollSequence()
		: base(null)
		{
		}
		public StaffRollSequence(object tParam)
		: base(tParam)
		{
		}
		public override void OnInitialize(Sequence tPreSeq)
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			GameObject topGameObj = gameEngine.GetTopGameObject();

			m_uiController = gameEngine.GetUIController();

			PathFactory edMoviePath = new PathFactory("AssetBundle/UI");
			m_edMovieUI = m_uiController.Instantiate(edMoviePath.GetPath("Prefab", EdMovieUI), topGameObj);

			// Shared end action, so the finish event and the click lead to the same transition.
			System.Action end = () => {
				GotoTotalResultSequence();
			};

			m_edMovieUI.AddFinishEventListener((data=>
				{
					// 演出終了リスナー
					StartFadeOut(end);
				}));

			UIObject btn = m_edMovieUI.GetUIObject("btn");
				btn.AddPointerClickEventListener(data => {
					float state = m_edMovieUI.GetAnimationState();
					// Clicks in the first quarter of the animation are ignored.
					if(state >= 0.25f){
						StartFadeOut(end);
					}
			});

			StartFadeIn();
		}
		public override void OnUpdate()
		{

		}
		public override void OnParallelUpdate()
		{

		}
		public override void OnGUI()
		{

		}
		public override void OnParallelOnGUI()
		{

		}
		public override void OnTerminate()
		{
			// Destroys the whole ending prefab, including its listeners, when the sequence ends.
			if(m_edMovieUI!=null)
			{
				GameObject.Destroy(m_edMovieUI.gameObject);
			}
		}
		public override void OnSleep(Sequence tChildSeq)
		{

		}
		public override void OnReturn(Sequence tChildSeq)
		{

		}

		public override void OnMessage(System.Object tMes)
		{

		}

		private void GotoTitleSequence()
		{

			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			gameEngine.GetSequenceManager().Change(new TitleSequence());
		}

		private void GotoTotalResultSequence()
		{

			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			gameEngine.GetSequenceManager().Change(new TotalResultSequence(true));
		}

	}
}
