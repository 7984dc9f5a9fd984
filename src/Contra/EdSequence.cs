/*
 * Plays the all-stages-clear ending: it instantiates the ending UI prefab, picks its HARD or
 * NORMAL branch from the current difficulty, switches to the result music and fades in. The movie
 * ends either when its animation finishes or when the skip button is pressed after a set point;
 * both fade out and then go to TotalResultSequence through one shared callback. A message from the
 * "cut2" child plays the congratulations sound.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LORBERIA;

namespace Contra {

public class EdSequence : ContraSequenceBase {
	public const string EdMovieUI = "UI.AllStageClear";

	private ContraUIController m_uiController;
	private UIObject m_edMovieUI;


	public EdSequence() : base() {}
	public EdSequence(object tParam) : base(tParam) {}


	//============================================================
	// Sequence Methods
	//============================================================

	public override void OnInitialize(Sequence tPreSeq) {
		ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
		SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();

		GameObject uiRoot = engine.GetTopGameObject();
		GameLevelFlow gameLevelFlow = engine.GetGameLevelFlow();
		string difficulty = gameLevelFlow.GetDifficulty();
		// Difficulty is stored as a string, so it is compared with the HARD enum name.
		bool isHard = (difficulty == ContraType.STAGE_DIFFICULT.HARD.ToString());

		m_uiController = engine.GetUIController();

		PathFactory pathFactory = new PathFactory("AssetBundle/UI");
		m_edMovieUI = m_uiController.Instantiate(pathFactory.GetPath("Prefab", EdMovieUI), uiRoot);
		m_edMovieUI.SetTrigger( isHard? "HARD" : "NORMAL");


		// One callback serves both the movie finish and the skip button, so both lead to the same
		// sequence change.
		Action end = delegate() {
			GotoTotalResultSequence();
		};

		UIObject cut2 = m_edMovieUI.GetUIObject("cut2", true);
        cut2.AddEventListener((UIEventData data) => {
            if (data.ev == UIEvent.OnMessage) {
				if (data.message == "PlayCongra") {
					soundEngine.Play(SoundDefine.LabelString.CT_SE_CONGRA,0.0f,-1);
				}
            }
        });

		m_edMovieUI.AddFinishEventListener((UIEventData data) => {
			// While a fade is pending, a second finish or skip request is dropped by StartFadeOut.
			StartFadeOut(end);
		});

		// スキップ.
		UIObject btn = m_edMovieUI.GetUIObject("btn");
		btn.AddPointerClickEventListener((UIEventData data) => {
			// 2番目のラベルに入ったらスキップ可.
			float state = m_edMovieUI.GetAnimationState();
			// Skip is accepted only once the animation state reaches 0.25, which the label comment
			// ties to entering the second label.
			if (0.25f <= state) {
				StartFadeOut(end);
			}
		});

		// Every BGM in the category is stopped before the result music starts.
		soundEngine.StopCategory(SoundDefine.Category.BGM,-1);
		soundEngine.Play(SoundDefine.LabelString.CT_BG_RESULT,0.0f,-1);

		StartFadeIn();
	}

	public override void OnUpdate() {}
	public override void OnParallelUpdate() {}
	public override void OnGUI() {}
	public override void OnParallelOnGUI() {}
	public override void OnTerminate() {
		// The ending UI was created in OnInitialize and is destroyed here when the sequence ends.
		if (m_edMovieUI != null) {
			GameObject.Destroy(m_edMovieUI.gameObject);
		}

	}
	public override void OnSleep(Sequence tChildSeq) {}
	public override void OnReturn(Sequence tChildSeq) {}
	public override void OnMessage(object tMes) {}


	//============================================================
	// Methods
	//============================================================

	private void GotoTitleSequence() {
		ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;
		engine.GetSequenceManager().Remove();

		engine.GetSequenceManager().Change(new TitleSequence());
	}

	private void GotoTotalResultSequence() {
		ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;

		engine.GetSequenceManager().Remove();
		engine.GetSequenceManager().Change(new TotalResultSequence(true));
	}

	private void GotoStaffRollSequence(object param = null) {
		ContraGameEngine engine = ContraGameEngine.GetCommonWork().GameEngine;

		engine.GetSequenceManager().Remove();
		engine.GetSequenceManager().Change(new StaffRollSequence(param));
	}
}

}
