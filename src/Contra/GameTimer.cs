/*
 * Measures elapsed time with a Timewatch against a limit and plays countdown warnings as the limit
 * nears. Update advances the watch before running the local task, so each check sees this frame's
 * time. StartTimer, StopTimer and ResetTimer only drive the watch. The sound task builds its
 * threshold list on its first run and keeps running until every warning has played.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LORBERIA;

namespace Contra
{
	/*! @brief	タイマークラス
	 */
	public class GameTimer : ObjectBase
	{
		private enum TASK_TYPE
		{
			SYSTEM,
			MAX_NUM,
		}

		private TaskManager		m_taskManager	= new TaskManager(10, 50);	//!<	ローカルタスクマネージャ
		private Timewatch		m_timeWatch		= new Timewatch();		//!<	計測時間
		/// <summary>
		/// Stays at 100 until SetTimeLimit is called. Remaining time goes negative once the elapsed
		/// time passes it.
		/// </summary>
		private float			m_timeLimit		= 100;					//!<	タイマー残量


		/*! @brief	Start
		 */
		void Start()
		{
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, new TaskManager.Task(Task_CheckTimeSound), null);
		}


		/*! @brief	Update
		 */
		void Update()
		{
			m_timeWatch.UpdateSystem();

			for (int i = 0, num = (int)TASK_TYPE.MAX_NUM; i < num; i++)
				m_taskManager.Execute(i, true);
		}


		/*! @brief	計測開始
		 */
		public void StartTimer()
		{
			m_timeWatch.Start();
		}


		/*! @brief	計測停止
		 */
		public void StopTimer()
		{
			m_timeWatch.Stop();
		}


		/*! @brief	リセット
		 */
		public void ResetTimer()
		{
			m_timeWatch.Reset();
		}


		/*! @brief	現在の計測時間取得
		 */
		public double GetNowTime()
		{
			return m_timeWatch.GetTime();
		}


		/*! @brief	制限時間を設定する
		 */
		public void SetTimeLimit(float timeLimit)
		{
			m_timeLimit = timeLimit;
		}


		/*! @brief	制限時間に到達したか
		 */
		public bool IsTimeLimit()
		{
			return (m_timeLimit <= (float)GetNowTime());
		}


		/*! @brief	残り時間の取得
		 */
		public float GetRemainingTime()
		{
			return (m_timeLimit - (float)GetNowTime());
		}


		/*! @brief	時間切れ音のタスク
		 */
		private bool Task_CheckTimeSound(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//	初期化
			if (nExecNum == 1)
			{
				// Thresholds must stay in descending order, because only the head of the list is
				// checked.
				var checkList = new List<TimeSound>();
				checkList.Add(new TimeSound(30, SoundDefine.LabelString.CT_SE_TIMEUP_01));
				checkList.Add(new TimeSound(10, SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(9,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(8,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(7,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(6,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(5,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(4,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(3,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(2,  SoundDefine.LabelString.CT_SE_TIMEUP_02));
				checkList.Add(new TimeSound(1,  SoundDefine.LabelString.CT_SE_TIMEUP_02));

				m_taskManager.SetLocalData(tThis, checkList);
			}

			var localList = (List<TimeSound>)m_taskManager.GetLocalData(tThis);
			// The list is built only when nExecNum is 1, so removed entries never come back, even
			// if SetTimeLimit changes the limit later.
			if (localList.Count <= 0) return true;

			// At most one warning plays per frame. With limit 100 and elapsed time jumping to 92,
			// the 30, 10, 9 and 8 sounds play on consecutive frames, and 7 then waits.
			var timeSound = localList[0];

			//	検出
			if (GetRemainingTime() <= timeSound.remainingTime)
			{
				ContraGameEngine.GetInstance().GetSoundEngine().Play(timeSound.label);
				localList.Remove(timeSound);
			}

			//	timeLimitの初回判定のため終了しない
			return false;
		}

		private struct TimeSound
		{
			public float		remainingTime;
			public string		label;

			public TimeSound(float time, string labelName)
			{
				remainingTime	= time;
				label			= labelName;
			}
		}
	}
}
