/*
 * Shows the result screen at the end of a stage. On initialization it works out the stage score,
 * clear bonus and time bonus, writes progress and high score through UpdatePlayData, and builds
 * the stage's result prefab. The counting animation is started by messages from the UI: each
 * "...CountUp=" message starts one CountInfo counting over the given number of seconds. OnUpdate
 * then moves all three counters forward every frame and redraws the texts. A click before the
 * animation reaches CountCancelTime jumps every counter to its end. A click once the state reaches
 * 1 leaves for the next stage, the ending or the total result.
 */
using System;
using System.Globalization;
using UnityEngine;
using LORBERIA;
using Contra;

namespace Contra
{
	public class ResultSequence : ContraSequenceBase
	{
		/// <summary>
		/// Input passed in through the constructor; a clearBonus or timeBonusBase of zero or less
		/// is replaced with a default in OnInitialize.
		/// </summary>
		public class Param
		{
			public int stageNumber = 1;
			public int timeBonusBase;
			public int clearBonus;
			public bool isStageClear;
		}

		/// <summary>
		/// Normalized animation state that marks counting as finished: a click before it skips the
		/// count-up, and reaching it shows the button.
		/// </summary>
		public const float CountCancelTime = 0.98f;
		/// <summary>
		/// One animated counter. m_count rises linearly from 0 to m_countMax while m_countTime goes
		/// from 0 to m_countTimeMax seconds, and nothing moves until a UI message sets
		/// m_isCounting.
		/// </summary>
		public class CountInfo
		{
			public bool m_isCounting;
			public double m_count;
			public double m_countMax;
			public double m_countTime;
			public double m_countTimeMax;
		}
		private UIObject m_resultUI = null;
		private UIObject m_titleUI = null;
		private UIObject m_scoreUI = null;
		private UIObject m_clearBonusUI = null;
		private UIObject m_timeBonusUI = null;
		private UIObject m_totalUI = null;
		private UIObject m_autoShoot = null;
		private UIObject m_btn = null;

		private CountInfo m_score = new CountInfo();
		private CountInfo m_clearBonus = new CountInfo();
		private CountInfo m_timeBonus = new CountInfo();
		/// <summary>
		/// Counting state from the previous frame, so a count sound plays only when that state
		/// changes.
		/// </summary>
		private bool m_isCountUpLast = false;

		/// <summary>
		/// Clear bonus plus time bonus, added to UserData.Score once, on whichever path leaves this
		/// screen.
		/// </summary>
		private int m_bonusStageScore = 0;
		private int m_totalStageScore = 0;
		private int m_totalScore = 0;

		private Param m_param;

		private string m_uiPrefix = "UI.StageClear";
		private string m_scoreCountUpPrefix = "scoreCountUp=";
		private string m_clearBonusCountUpPrefix = "clearBonusCountUp=";
		private string m_timeBonusCountUpPrefix = "timeBonusCountUp=";

		/// <summary>
		/// Points for each second of UserData.TimeSec; falls back to 100.
		/// </summary>
		private double m_timeBonusBase = 100;

		public ResultSequence():base(null)
		{
		}
		public ResultSequence(object tParam): base(tParam)
		{
		}
		public override void OnInitialize(Sequence tPreSeq)
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			PlayData playData = ContraGameEngine.GetCommonWork().PlayData;
			ContraUIController uiController = gameEngine.GetUIController();
			GameObject topGameObj = gameEngine.GetTopGameObject();

			PathFactory uiPath = new PathFactory("AssetBundle/UI");

			m_param = GetParam() as Param;

			m_timeBonusBase = m_param.timeBonusBase > 0 ? m_param.timeBonusBase : 100;
			
			// Default clear bonus is stage number times 10000, halved with integer division
			// outside manual shot mode; for example, stage 3 gives 30000, or 15000 with auto shot.
			int clearBonus = m_param.clearBonus;
			if (clearBonus <= 0) {
				clearBonus = m_param.stageNumber * 10000;
			}
			if(!playData.isManualShotMode)
			{
				clearBonus /= 2;
			}
			m_score.m_countMax = ContraGameEngine.GetCommonWork().UserData.StageScore;
			// On a failed stage both bonuses have a max of 0, so CountUp never runs them and they
			// stay at 0.
			m_clearBonus.m_countMax = m_param.isStageClear ? clearBonus : 0;
			m_timeBonus.m_countMax = m_param.isStageClear ? ContraGameEngine.GetCommonWork().UserData.TimeSec : 0;
			// TimeSec is rounded down to tenths before it is multiplied; for example, 42.37
			// becomes 42.3, giving 4230 at base 100, and with a 15000 clear bonus
			// m_bonusStageScore is 19230.
			double timeBonusTimeSec = Math.Floor(m_timeBonus.m_countMax * 10) / 10;
			double timeBonus = m_timeBonusBase * timeBonusTimeSec;
			m_bonusStageScore = (int)(m_clearBonus.m_countMax + timeBonus);
			m_totalStageScore = (int)(m_score.m_countMax + m_bonusStageScore);
			// Cumulative score including this stage's bonus, which is used for the high score
			// check; UserData.Score itself is only raised when the screen is left.
			m_totalScore = commonWork.UserData.Score + m_bonusStageScore;

			// Save data is updated here at start-up, so it is written even if the player never
			// clicks through.
			UpdatePlayData(m_param.isStageClear, m_totalStageScore, m_totalScore);

			// The prefab is chosen per stage, for example "UI.StageClear3" for stage 3.
			string prefix = m_uiPrefix + m_param.stageNumber.ToString();
			m_resultUI = uiController.Instantiate(uiPath.GetPath("Prefab", prefix), topGameObj);
			m_titleUI = m_resultUI.GetUIObject("title");
			m_scoreUI = m_resultUI.GetUIObject("text_score");
			m_clearBonusUI = m_resultUI.GetUIObject("text_clearBonus");
			m_timeBonusUI = m_resultUI.GetUIObject("text_timeBonus");
			m_totalUI = m_resultUI.GetUIObject("text_totalScore");
			m_autoShoot = m_resultUI.GetUIObject("autoShoot");
			m_btn = m_resultUI.GetUIObject("btn");

			// Builds a text key such as "lang:stageClear3_title_clear" on a clear, or the same key
			// without "_clear" on a failure.
			string titleText = "lang:stageClear" + m_param.stageNumber + "_title" + (m_param.isStageClear ? "_clear" : string.Empty);
			m_titleUI.SetText(titleText);
			// The button stays hidden until the animation passes CountCancelTime or a click skips
			// the count.
			m_btn.SetVisibility(false);

			// From here on, clicks and count-up messages all come in through OnEventData.
			m_resultUI.AddEventListener(OnEventData);

			StartFadeIn(0.2f);
		}

		public override void OnUpdate()
		{
			// A compound |= always evaluates its right side, so all three counters advance every
			// frame.
			bool isCountUp = false;
			isCountUp |= CountUp(m_score);
			isCountUp |= CountUp(m_clearBonus);
			isCountUp |= CountUp(m_timeBonus);

			SoundEngine se = ContraGameEngine.GetInstance().GetSoundEngine();
			// CT_SE_COUNT_01 plays when counting starts and CT_SE_COUNT_02 when every counter has
			// stopped.
			if(isCountUp != m_isCountUpLast)
			{
				m_isCountUpLast = isCountUp;
				if(m_isCountUpLast){
					se.Play(SoundDefine.LabelString.CT_SE_COUNT_01);
				}else{
					se.Play(SoundDefine.LabelString.CT_SE_COUNT_02);
				}
			}

			// タイムボーナス計算
			double timeBonusTimeSec = Math.Floor(m_timeBonus.m_count * 10) / 10;
			double timeBonus = m_timeBonusBase * timeBonusTimeSec;
			// This local holds the running total of all three displayed values and feeds the total
			// field.
			double clearBonus = m_score.m_count + m_clearBonus.m_count + timeBonus;

			m_scoreUI.SetText(string.Format("{0:#,0}", (int)Math.Floor(m_score.m_count)));
			m_clearBonusUI.SetText(string.Format("{0:#,0}", (int)Math.Floor(m_clearBonus.m_count)));
			if (m_param.isStageClear) {
				// On a clear this shows, for example, "42.3 x 100 = 4,230"; on a failure only the
				// bonus, which is 0.
				m_timeBonusUI.SetText(string.Format("{0:0.0} x {1} = {2:#,0}", timeBonusTimeSec, (int)m_timeBonusBase, (int)timeBonus));
			} else {
				m_timeBonusUI.SetText(string.Format("{0:#,0}", (int)timeBonus));
			}

			m_totalUI.SetText(string.Format("{0:#,0}", (int)Math.Floor(clearBonus)));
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
			if(m_resultUI!=null)
			{

				GameObject.Destroy(m_resultUI.gameObject);
			}
		}
		public override void OnSleep(Sequence tChildSeq)
		{

		}
		public override void OnReturn(Sequence tChildSeq)
		{

		}

		/// <summary>
		/// Returns true only while the counter is still running. It returns false if counting has
		/// not started, the max is zero or less, or the end has been reached. m_countTime is
		/// clamped to the range 0 to m_countTimeMax; for example, with a 2-second duration, 0.5 s
		/// in gives a rate of 0.25 and 25% of the max.
		/// </summary>
		private bool CountUp(CountInfo info)
		{
			if(!info.m_isCounting) return false;
			if(info.m_countMax <= 0) return false;
			double count = info.m_countTime;
			double countMax = info.m_countTimeMax;
			info.m_countTime = Math.Max(Math.Min(count + Time.deltaTime, countMax), 0);
			double rate = info.m_countTime / info.m_countTimeMax;
			info.m_count = info.m_countMax * rate;

			return rate < 1;
		}

		private void OnEventData(UIEventData data)
		{
			// Normalized animation progress, compared against CountCancelTime and against 1.
			float state = m_resultUI.GetAnimationState();

			// Any UI event that arrives after the animation passes CountCancelTime reveals the
			// button.
			if (state >= CountCancelTime && !m_btn.GetVisibility()) {
				m_btn.SetVisibility(true);
			}

			if(data.ev == UIEvent.OnPointerClick)
			{
				// The skip sets every counter to its end, so the next OnUpdate shows the final
				// values and CountUp returns false.
				if (state < CountCancelTime) {
					m_resultUI.SetAnimationState(CountCancelTime);
					m_score.m_count = m_score.m_countMax;
					m_score.m_countTime = m_score.m_countTimeMax;
					m_clearBonus.m_count = m_clearBonus.m_countMax;
					m_clearBonus.m_countTime = m_clearBonus.m_countTimeMax;
					m_timeBonus.m_count = m_timeBonus.m_countMax;
					m_timeBonus.m_countTime = m_timeBonus.m_countTimeMax;
					m_btn.SetVisibility(true);
				}
				// state was read before the skip, so a click that skips the count does not also
				// leave the screen.
				if (state >= 1f) {
					if (m_param.isStageClear) {
						GotoNextStage();
					} else {
						GotoTotalResult();
					}
				}
			}
			if(data.ev == UIEvent.OnMessage)
			{
				// A message such as "scoreCountUp=1.5" starts that counter with a 1.5-second
				// duration.
				if(data.message.StartsWith(m_scoreCountUpPrefix))
				{
					// double.Parse uses the invariant culture and throws on text that is not a
					// number.
					double count = double.Parse(data.message.Substring(m_scoreCountUpPrefix.Length), CultureInfo.InvariantCulture);
					m_score.m_isCounting = true;
					m_score.m_countTimeMax = count;
				}
				if(data.message.StartsWith(m_clearBonusCountUpPrefix))
				{
					double count = double.Parse(data.message.Substring(m_clearBonusCountUpPrefix.Length), CultureInfo.InvariantCulture);
					m_clearBonus.m_isCounting = true;
					m_clearBonus.m_countTimeMax = count;
				}
				if(data.message.StartsWith(m_timeBonusCountUpPrefix))
				{
					double count = double.Parse(data.message.Substring(m_timeBonusCountUpPrefix.Length), CultureInfo.InvariantCulture);
					m_timeBonus.m_isCounting = true;
					m_timeBonus.m_countTimeMax = count;
				}
			}
		}

		/// <summary>
		/// Stage 4 or later goes to EdSequence, otherwise the next stage loads if the level flow
		/// has one, otherwise the total result is shown. Every path adds m_bonusStageScore exactly
		/// once.
		/// </summary>
		private void GotoNextStage()
		{
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			ContraGameEngine gameEngine = commonWork.GameEngine;
			GameLevelFlow gameLevelFlow = gameEngine.GetGameLevelFlow();

			// プレファブプールをクリア
			PrefabPool.Clear();

			if(gameLevelFlow.GetStageNumber() >= 4)
			{
				commonWork.UserData.Score += m_bonusStageScore;
				gameEngine.GetSequenceManager().Change(new EdSequence());
				return;
			}
			if(gameLevelFlow.HasNext())
			{
				commonWork.UserData.Score += m_bonusStageScore;
				gameEngine.GetSequenceManager().Change(new GameLoadingSequence());
				return;
			}

			GotoTotalResult();
		}

		/// <summary>
		/// Passes on whether the stage was cleared so the total result screen can tell a clear from
		/// a game over.
		/// </summary>
		private void GotoTotalResult()
		{
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			ContraGameEngine gameEngine = commonWork.GameEngine;
			commonWork.UserData.Score += m_bonusStageScore;
			gameEngine.GetSequenceManager().Change(new TotalResultSequence(m_param.isStageClear));
		}

		/// <summary>
		/// Records the stage result in PlayData, sets clear and unlock keys, and raises the
		/// per-difficulty high score. It saves only if something changed, then reports the result
		/// to StatData.
		/// </summary>
		private void UpdatePlayData(bool isStageClear, double stageScore, double playedStageScore)
		{
			ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
			GameLevelFlow gameLevelFlow = gameEngine.GetGameLevelFlow();
			PlayData playData = ContraGameEngine.GetCommonWork().PlayData;
			SaveData saveData = ContraGameEngine.GetCommonWork().SaveData;
			StatData statData = ContraGameEngine.GetCommonWork().StatData;

			// 入力パラメータから更新データを作成する
			int stageNumber = m_param.stageNumber;
			// Zero-based index into stageInfo; stage 1 is index 0.
			int stageIndex = stageNumber - 1;
			string stageName = "STAGE" + stageNumber;
			int stageNumberNext = stageNumber+1;
			string stageNameNext = "STAGE" + stageNumberNext;

			string difficulty = gameLevelFlow.GetDifficulty();
			// Keys are built as "STAGE" + number + "_" + difficulty + "_CLEAR", and the same
			// pattern with the next stage number and "_UNLOCK".
			string clearKey = stageName + "_" + difficulty + "_CLEAR";
			string unLockKey = stageNameNext + "_" + difficulty + "_UNLOCK";
			ContraType.GAME_KEY hardReadyKey = ContraType.GAME_KEY.HARD_READY;

			bool isUpdateData = false;

			int round_StageScore = (int)Math.Floor(stageScore);
			int round_PlayedStageScore = (int)Math.Floor(playedStageScore);

			// ステージクリア情報を更新
			PlayData.StageInfo stage = playData.stageInfo[stageIndex];
			stage.isStageClear = isStageClear;
			stage.score = round_StageScore;

			// セーブデータを更新
			if (isStageClear) {
				// ステージスコアをクリア状態にする
				if (!saveData.HasGameKey(clearKey)) {
					// Keys are written only when absent, so a save is triggered only by the first
					// clear.
					saveData.SetGameKey(clearKey, false);
					isUpdateData = true;
				}
				// 次のステージを選択肢に出す
				if (stageNumber < 4 && !saveData.HasGameKey(unLockKey)) {
					// The next stage is unlocked only when there is one below stage 5.
					saveData.SetGameKey(unLockKey, false);
					isUpdateData = true;
				}
				// ノーマルをクリアした場合はハードが選択肢になる
				if (stageNumberNext > 4 &&
					difficulty == ContraType.STAGE_DIFFICULT.NORMAL.ToString() && !saveData.HasGameKey(hardReadyKey)) {
					// HARD_READY is granted by clearing stage 4 or later on NORMAL.
					saveData.SetGameKey(hardReadyKey);
					isUpdateData = true;
				}
			}

			
			// ハイスコア更新の場合
			SaveData.PlayInfo playInfo = saveData.GetPlayInfo(difficulty);
			// The check uses the cumulative total, m_totalScore, rather than this stage's score
			// alone.
			if (round_PlayedStageScore > playInfo.highScore)
			{
				playInfo.highScore = round_PlayedStageScore;
				playData.isHighScore = true;
				isUpdateData = true;
			}
			
			if (isUpdateData) {
				// Saving is skipped when no key or high score changed.
				saveData.Save();
			}

			// データ収集を送信する
			statData.CountResult(stageIndex, difficulty, round_StageScore, isStageClear);
		}
	}
}
