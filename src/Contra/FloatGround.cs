/*
 * Makes a floating platform dip under a character that lands on it and then rise back to where it
 * started. Start queues an initialization task that waits for the game engine instance and records
 * the resting position. Update keeps retrying that task before anything else; once it is done, and
 * while the game is not paused, Update runs the movement slots. A landing seen by
 * OnUnitCollisionEnter2D queues a push task and then a return task on the MOVE slot. Both tasks
 * aim at fixed points derived from m_basePosition, so repeated bounces end at the same heights.
 */
using UnityEngine;
using LORBERIA;


namespace Contra {

	//*************************************************************
	//	CLASS : FloatGround
	//=============================================================
	//	float床
	//*************************************************************
	public class FloatGround : Ground
	{
		//-----------------------------------------------
		//	enum list
		//-----------------------------------------------
		#region ENUM_LIST
		
		private enum TASK_TYPE
		{
			INITIALIZE,		// 初期化処理UPDATE
			
			MOVE,			// 移動
			SET_GROUND,		// 足場に補助セット
			
			MAX_NUM,		// 最大数
		}
		
		#endregion // ENUM_LIST
		
		//-----------------------------------------------
		//	member variable
		//-----------------------------------------------
		#region MEMBER_VARIABLE_LIST
		
		// データ-----

		[SerializeField]
		private float				m_pushDistance = 0.07f;						// 押す距離
		/// <summary>
		/// Length in seconds of each leg of the bounce; the push down and the return each divide
		/// their own elapsed time by it.
		/// </summary>
		[SerializeField]
		private float				m_pushTime	   = 0.1f;						// 押す時間

		/// <summary>
		/// Set to this object's own GameObject during initialization; it is the object the push and
		/// return tasks move.
		/// </summary>
		private GameObject	m_floatObject;							// 浮く床達のゲームオブジェクト

		/// <summary>
		/// Resting position captured at initialization; the push aims at this point lowered by
		/// m_pushDistance on y, and the return aims at this point exactly.
		/// </summary>
		private Vector3				m_basePosition		 = Vector3.zero;		// 基準場所

		private	TaskManager			m_taskManager	= new TaskManager( 10, 50 );

		#endregion // MEMBER_VARIABLE_LIST
		
		//-----------------------------------------------
		//	member method
		//-----------------------------------------------
		#region MEMBER_METHOD_LIST
		
		//----------------------
		// 初期化
		//----------------------
		private void Start()
		{
			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new TaskManager.Task( this.Task_Initialize ), null );
		}
		
		//----------------------
		// 更新
		//----------------------
		protected override void Update()
		{
			base.Update();

			// 初期化処理を最優先で処理
			if( !m_taskManager.IsEmpty( (int)TASK_TYPE.INITIALIZE ) ) {
				// Initialization is retried every frame until its task returns true; the pause
				// check below is only reached after that.
				m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE, true );
			}
			else {
				// ゲームがポーズ中ならこれ以降の処理を行わない
				if( IsPause() ) {
					return;
				}

				// Runs MOVE and then SET_GROUND, in enum order, on each unpaused frame.
				for( int i = (int)TASK_TYPE.MOVE; i < (int)TASK_TYPE.MAX_NUM; i++ ) {
					m_taskManager.Execute( i, true );
				}
			}
		}

		//----------------------
		// 当たり判定時
		//----------------------
		public override void	OnUnitCollisionEnter2D( UnitCollisionData colData )
		{
			// 基本処理
			base.OnUnitCollisionEnter2D( colData );
			
			// 足判定との当たり判定で、まだ動いていないなら
			if( colData.hitUnitCol is FootCollision && ! colData.hitUnitCol.GetComponent<Collider2D>().isTrigger && m_taskManager.IsEmpty( (int)TASK_TYPE.MOVE ) ) {
				//動いている敵なら処理を行わない
				var mainObject	= colData.hitUnitCol.GetUnitMainObject();
				// A bounce only starts for a solid (non-trigger) foot collider and only while the
				// MOVE slot is empty, so a bounce already under way is never stacked with another.
				var enemy		= mainObject.GetComponent<Enemy>();
				// An enemy that is in motion does not set off a bounce.
				if( enemy != null && enemy.IsMotion() ) {
					return;
				}

				//プレイヤーの落ちる速度
				if( mainObject.GetComponent<Rigidbody2D>() != null ) {
					// Only a body that is falling or at rest (velocity.y <= 0) triggers the dip;
					// one moving upward through the platform does not.
					if( mainObject.GetComponent<Rigidbody2D>().velocity.y <= 0.0f ) {
						// 揺れる
						m_taskManager.Add( (int)TASK_TYPE.MOVE, new TaskManager.Task( this.Task_PushGround ), null );
						// 戻る
						m_taskManager.Add( (int)TASK_TYPE.MOVE, new TaskManager.Task( this.Task_ReturnGround ), null );
					}
				}
			}
		}

		#endregion // MEMBER_METHOD_LIST
		
		
		//-----------------------------------------------
		//	private method
		//-----------------------------------------------
		#region PRIVATE_METHOD_LIST

		//----------------------------
		// 初期化処理。
		//----------------------------
		private	bool		Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// ContraGameEngineの初期化がまだならfalse
			if( ContraGameEngine.GetInstance() == null ) {
				return	false;
			}
			
			m_basePosition	= transform.position;
			m_floatObject	= gameObject;

			// 初期化完了
			this.InitializeFinished();

			return true;
		}
		
		// 空中床の沈む処理
		private bool Task_PushGround( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 初回実行
			if( nExecNum == 1 ) {
				// On the first run the current position is stored as this task's local data, so
				// every later frame interpolates from the same start.
				m_taskManager.SetLocalData( tThis, m_floatObject.transform.position );
			}

			// 最初に取った床位置
			var	startPosition	= (Vector3)m_taskManager.GetLocalData( tThis );

			// 移動座標
			Vector3	end		= new Vector3( m_basePosition.x, m_basePosition.y - m_pushDistance, m_basePosition.z );
			// Example with the default 0.1 s: after 0.05 s, time is 0.5; at 0.1 s or later the
			// platform is placed exactly at the end point and the task returns true.
			float	time	= fExecSec / m_pushTime;
			
			if( time >= 1.0f ) {
				m_floatObject.transform.position = end;
				return true;
			}

			// The rate is a sine of the normalized time rather than the time itself.
			float	rate	= Mathf.Sin( (float)Math2D.R_PI_H * time );

			m_floatObject.transform.position = startPosition + ( end - startPosition ) * rate;
			
			return false;
		}
		
		// 空中床の戻る処理
		private bool Task_ReturnGround( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 移動座標
			Vector3	end	= m_basePosition;

			// 初回実行
			if( nExecNum == 1 ) {
				// Starts from wherever the push left the platform, normally m_basePosition lowered
				// by m_pushDistance.
				m_taskManager.SetLocalData( tThis, m_floatObject.transform.position );
			}

			// 最初に取った床位置
			var			startPosition	= (Vector3)m_taskManager.GetLocalData( tThis );

			float	time	= fExecSec / m_pushTime;

			if( time >= 1.0f ) {
				m_floatObject.transform.position = end;
				return true;
			}
			// Linear, unlike the push: after 0.05 s of 0.1 s the platform sits halfway between the
			// captured start and m_basePosition.
			float	rate	= time;

			m_floatObject.transform.position = startPosition + ( end - startPosition ) * rate;

			return false;
		}

		#endregion // PRIVATE_METHOD_LIST
	}
}
