/*
 * Turns each scoring hit into a combo-weighted score through a local task manager that Update runs
 * every frame, category by category. AddScore queues a one-shot score task and restarts the combo
 * wait. The score task adds the bonus-weighted score to the local total and to the user and stage
 * scores in CommonWork, then starts the UI effects. When no hit arrives for m_comboTime, the wait
 * task ends the combo effect and resets the combo count and that hit's critical streak.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LORBERIA;

namespace Contra
{
	public class ComboScore : ObjectBase
	{
		private enum TASK_TYPE
		{
			ADD_SCORE,
			CHECK_TIME,

			MAX_NUM,
		}

		protected struct ScoreInfo{
			public int	addScore;
			public int	criticalDmgHash;
			public ScoreInfo( int score,int hash ){
				addScore		= score;
				criticalDmgHash	= hash;
			}
		}
		private int						m_totalScore;							//!<	累計スコア					
		private int						m_combo;								//!<	コンボ数
		[SerializeField] private float	m_comboTime			=	2.5f;			//!<	コンボ計算時間
		[SerializeField] private float	m_comboScoreRatio	=	.1f;			//!<	コンボによるスコア比率
		[SerializeField] private float	m_criticalComboRatio=	1.5f;			//!<	クリティカルのコンボ比率
		[SerializeField] private float	m_criticalBaseRatio	=	2;		//!<	クリティカルのスコア比率
		[SerializeField] private int	m_criticalComboLimit=	5;
		private TaskManager				m_taskManager		=	new TaskManager(10, 50);	//!<	ローカルタスクマネージャ
		private Dictionary<int,int>		m_criticalComboList	=	new Dictionary<int,int>();


		void Update()
		{
			for (int i = 0, num = (int)TASK_TYPE.MAX_NUM; i < num; i++)
				m_taskManager.Execute(i, true);
		}

		public void AddScore( int score,int criticalDmgHash ){
			if( score <= 0 ){
				return;
			}

			ScoreInfo info = new ScoreInfo( score,criticalDmgHash );

			m_taskManager.Add( (int)TASK_TYPE.ADD_SCORE,new TaskManager.Task(Task_AddScroe),info );
			// Removing the pending wait before adding a new one restarts the timeout on every hit,
			// so with m_comboTime 2.5, hits at 0s and 2s end the combo at 4.5s.
			m_taskManager.RemoveCategory( (int)TASK_TYPE.CHECK_TIME);
			m_taskManager.Add( (int)TASK_TYPE.CHECK_TIME,new TaskManager.Task(Task_ComboWait),info );
		}

		protected int AddComboScore( ScoreInfo info ){
			int addScore = info.addScore;
			// The bonus grows linearly with the hits already in the combo. The first hit (m_combo
			// 0) gets none, and the fourth gets 0.3 with the default ratio.
			float comboRatio = m_comboScoreRatio * m_combo;
			if( info.criticalDmgHash != 0 ){
				//	クリティカルボーナススコアの加算
				if( !m_criticalComboList.ContainsKey( info.criticalDmgHash ) ){
					m_criticalComboList.Add( info.criticalDmgHash,0 );
				}
				m_criticalComboList[ info.criticalDmgHash ] +=1;
				int critical = m_criticalComboList[ info.criticalDmgHash ];
				if( m_criticalComboLimit < critical ){
					critical = m_criticalComboLimit;
				}
				// The first critical with a given hash gives exponent 0, so the streak multiplier
				// starts from the second one. The clamp caps the exponent at m_criticalComboLimit
				// - 1, which is 4 by default (1.5^4 ≈ 5.06).
				critical -= 1;

				//	クリティカルのコンボ
				if( 0 < critical ){
					comboRatio = comboRatio * Mathf.Pow( m_criticalComboRatio,critical );
				}
				addScore = (int)(addScore * m_criticalBaseRatio);
			}
			// Rounds to the nearest integer. For score 100, m_combo 3 and the third critical of
			// one hash: 200 * (1 + 0.3 * 1.5^2) + 0.5 = 335.5, stored as 335.
			int comboScore = (int)(addScore * (1.0f + comboRatio ) + 0.5f);
			m_totalScore += comboScore;

			//	ユーザー累計スコアの加算
			CommonWork commonWork = ContraGameEngine.GetCommonWork();
			commonWork.UserData.Score += comboScore;
			commonWork.UserData.StageScore += comboScore;
			m_combo++;

			return comboScore;
		}

		protected void StartScoreEffect(  int score,bool isCritical ){
			ContraUIController	uiController;

			uiController = ContraGameEngine.GetInstance().GetUIController();
			if( uiController == null )
				return;

			uiController.SetScoreEffect( score );
			if( isCritical ){
				uiController.SetCriticalEffect( score );
			}
			if( 1 < m_combo ){
				uiController.StartComboEffect( m_combo,m_comboTime );
			}
		}
		protected void EndScoreEffect(){
			ContraUIController	uiController = ContraGameEngine.GetInstance().GetUIController();
			if( 1 < m_combo ){
				uiController.StopComboEffect();
			}
		}

		//-----------------------------------------------------
		//	Task
		//-----------------------------------------------------
		private bool Task_AddScroe(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			if( tParam == null ){
				return true;
			}
			// Each queued hit runs this once. Exceptions are logged rather than thrown into the
			// task manager, and the task still returns true.
			try{
				ScoreInfo info = (ScoreInfo)tParam;
				int comboScore =AddComboScore( info );
				StartScoreEffect( comboScore,info.criticalDmgHash!=0 );
			}catch( Exception ex ){
				Debug.LogException( ex,this );
			}
			return true;
		}

		private bool Task_ComboWait(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			ContraUIController	uiController = ContraGameEngine.GetInstance().GetUIController();
			uiController.UpdateComboEffect();

			// Returns false until m_comboTime has passed since the task was last added, which
			// keeps it running. The combo effect is refreshed each frame meanwhile.
			if( fExecSec < m_comboTime ){
				return false;
			}
			ScoreInfo info = (ScoreInfo)tParam;
			EndScoreEffect();
			m_combo = 0;
			// Only the last hit's critical streak is cleared. A zero hash is never stored, so
			// removing it changes nothing.
			m_criticalComboList.Remove( info.criticalDmgHash );
			return true;
		}
	};
}
