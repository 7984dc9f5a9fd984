/*
 * Times a barrier effect: it stays in a normal state for part of m_activeTime, then plays its
 * finish animation and raises the flag that IsFinished reports. Start looks up the Animator and
 * queues the normal and finish state tasks on the STATE slot, each with its duration as the
 * parameter. Start then marks initialization done at once. Update runs that slot every frame.
 */
using UnityEngine;
using LORBERIA;


namespace Contra {
	//*************************************************************
	//	CLASS : PlayerBarrier
	//=============================================================
	//	プレイヤーバリア
	//*************************************************************
	public class PlayerBarrier : Gimick
	{
		//-----------------------------------------------
		//	enum list
		//-----------------------------------------------
		#region ENUM_LIST

		private enum TASK_TYPE
		{
			STATE,			// 状態処理UPDATE
			
			MAX_NUM,		// 最大数
		}
		
		#endregion // ENUM_LIST
		
		
		//-----------------------------------------------
		//	member variable
		//-----------------------------------------------
		#region MEMBER_VARIABLE_LIST

		[SerializeField]
		private float			m_activeTime	= 6.0f;												// バリア有効時間
		/// <summary>
		/// Share of m_activeTime set aside for the finish; with the defaults the normal state is
		/// given 6.0 × 0.7 = 4.2 s.
		/// </summary>
		private	const float		FINISH_ANIM_START_RATIO	= 0.3f;

		private Animator		m_animator;		// アニメーター
		/// <summary>
		/// Becomes true only when StateTask_Finish completes; nothing in this class resets it.
		/// </summary>
		private bool			m_isFinished	= false;

		private	TaskManager		m_taskManager	= new TaskManager( 10, 50 );
		#endregion // MEMBER_VARIABLE_LIST


		//-----------------------------------------------
		//	member function
		//-----------------------------------------------
		#region MEMBER_METHOD_LIST

		//------------------------------
		// 初期化処理。
		//------------------------------
		protected void	Start()
		{
			// アニメーション取得
			GameObject	unitObj	= GetUnitGraphics2DObject();
			if( unitObj != null ) {
				m_animator = unitObj.GetComponent<Animator>();
			}
			// 状態処理
			m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Normal ), m_activeTime * ( 1.0f - PlayerBarrier.FINISH_ANIM_START_RATIO ) );
			// 状態処理
			m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Finish ), m_activeTime );
			// 初期化完了
			this.InitializeFinished();
		}


		//--------------------------------------
		// 更新処理。
		//--------------------------------------
		protected override void Update()
		{
			// 親の更新
			base.Update();
			// 状態更新
			for( int i = 0; i < (int)TASK_TYPE.MAX_NUM; i++ ) {
				// No pause check is made here, so the state tasks keep running while the game is
				// paused.
				m_taskManager.Execute( i, true );
			}
		}

		// 終了しているか
		public bool	IsFinished()
		{
			return	m_isFinished;
		}
		#endregion // MEMBER_METHOD_LIST


		//-----------------------------------------------
		//	Task method.
		//-----------------------------------------------
		#region TASK_METHOD

		// 通常状態
		bool	StateTask_Normal( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// tParam must be the float queued by Start; it is unboxed without a null check.
			float	time	= (float)tParam;
			if( fExecSec < time ) {
				return	false;	// 処理継続
			}
			return	true;	// 処理破棄
		}

		// 終了状態
		bool	StateTask_Finish( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// The finish clip starts on the first run only; the task then waits until its elapsed
			// time reaches the m_activeTime passed in.
			if( nExecNum <= 1 ) {
				m_animator.Play( "player_barrier_finish" );
			}
			float	time	= (float)tParam;
			if( fExecSec < time ) {
				return	false;	// 処理継続
			}
			m_isFinished	= true;
			return	true;	// 処理破棄
		}

		#endregion // TASK_METHOD
	}
}
