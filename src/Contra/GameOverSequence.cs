/*
 * Shows the time-up or game-over screen when play ends, then routes to a continue or to the result
 * screen. OnInitialize updates and saves the death count, decides whether to offer a continue,
 * instantiates the matching UI, and stops the BGM and the game timer. The UI's OnFinish event then
 * calls GotoContinue or GotoResult.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LORBERIA;

namespace Contra
{
	public class GameOverSequence
		: ContraSequenceBase
	{
#region Constructor/Destructor
		public GameOverSequence()
			: base( null )
		{
		}
		
		public GameOverSequence(object tParam)
			: base( tParam )
		{
		}
#endregion Constructor/Destructor
		
		
		
		#region Public-methods
		
		public override void OnInitialize (Sequence tPreSeq)
		{
			ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
			ContraUIController ui = ge.GetUIController();
			UserData userData = ContraGameEngine.GetCommonWork().UserData;
			GameObject canvasGo = ge.GetTopGameObject();
			
			
			// Zero or negative remaining time selects the "UI.TimeUp" prefab; otherwise
			// "UI.GameOver" is used.
			bool isTimeUp = (userData.TimeSec<=0f);
			
			string uiFileName = "UI." + (isTimeUp?"TimeUp":"GameOver");
			
			PlayData playData = ContraGameEngine.GetCommonWork().PlayData;
			SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;
			
			int MAX_ERROR_NUM =  playData.ContinueCount;
			
			int oldDeadCount = saveData.deadCount;
			// 敗北回数加算
			saveData.deadCount = oldDeadCount + (isTimeUp || playData.isContinued ? 0 : 1);
			saveData.Save();
			
			bool isContinue = false;
			
			// コンティニュー可能判定
			GameLevelFlow gameLevelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow();
			string diffStr = gameLevelFlow.GetDifficulty();
			// HARD difficulty never offers a continue; a null difficulty counts as not HARD.
			if( diffStr == null || !diffStr.Equals(ContraType.STAGE_DIFFICULT.HARD.ToString())){
				// Example: with ContinueCount 3, the third, sixth and each further multiple of
				// three counted deaths offer a continue, and a ContinueCount of 0 makes the modulo
				// throw. Once isContinued is set, later losses go to the result screen.
				if( !isTimeUp & !playData.isContinued && saveData.deadCount >0 && saveData.deadCount % MAX_ERROR_NUM == 0 ){
					playData.isContinued = true;
					isContinue = true;
				}
			}
			
			
			// GameOver
			PathFactory factory = new PathFactory("AssetBundle/UI");
			UIObject uiIns = ui.Instantiate(
				factory.GetPath("Prefab", uiFileName),
				canvasGo
			);
			uiIns.AddEventListener((data)=>{
				if( data.ev == UIEvent.OnFinish ){
					if (!isTimeUp & isContinue) {
						this.GotoContinue();
					} else {
						this.GotoResult();
					}
				}
			});
			
			// BGM
			BgmPlayer bgmPlayer = ContraGameEngine.GetCommonWork().BgmPlayer;
			if( bgmPlayer != null ){
				bgmPlayer.PauseBGM();
			}

			SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
			soundEngine.StopCategory(SoundDefine.Category.BGM, 0);
			soundEngine.Play(SoundDefine.LabelString.CT_BG_GAMEOVER, 0f, -1);


			CommonWork cw = ContraGameEngine.GetCommonWork();
			cw.GameTimer.StopTimer();
		}
		
		public override void OnUpdate ()
		{
		}
		
		public override void OnParallelUpdate ()
		{
		}
		
		public override void OnParallelOnGUI ()
		{
		}
		
		public override void OnTerminate ()
		{
		}
		
		public override void OnSleep (Sequence tChildSeq)
		{
		}
		
		public override void OnReturn (Sequence tChildSeq)
		{
		}
		
		public override void OnMessage (object tMes)
		{
		}
		#endregion Public-methods
		
		
		
		#region Private-methods
		void GotoContinue()
		{
			ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
			// Uses Add rather than Change, and unlike GotoResult it removes nothing first.
			ge.GetSequenceManager().Add(new ContinueSequence());
		}
		
		void GotoResult()
		{
			ContraGameEngine ge = ContraGameEngine.GetCommonWork().GameEngine;
			// Removes two sequences, then replaces the current one with a ResultSequence for the
			// current stage marked as not cleared.
			ge.GetSequenceManager().Remove();
			ge.GetSequenceManager().Remove();
			ge.GetSequenceManager().Change(
				new ResultSequence(
					new ResultSequence.Param(){
						stageNumber = ge.GetGameLevelFlow().GetStageNumber(),
						isStageClear = false
					}
				)
			);
		}
		#endregion Private-methods
	}

}
