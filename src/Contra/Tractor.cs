/*
 * Flies this object to a target unit, holds the target under its foot for a moment, then rises
 * with it until it is well above the camera, and then destroys itself. Initialization waits for
 * the player and a target. It then makes the physics kinematic with trigger colliders, faces the
 * player, finds the FootCollision and records the pivot's offset from the foot's bottom, so
 * positions can be set by the foot point. State tasks on the STATE slot run in sequence: a
 * two-second eased approach, a one-second hold and a rise. Position steps go through the MOVE
 * slot, and a DELETE_CHECK task runs alongside until the object leaves the view.
 */
using UnityEngine;
using LORBERIA;


namespace Contra {
	//*************************************************************
	//	CLASS : Tractor
	//=============================================================
	//	牽引機
	//*************************************************************
	public class Tractor : Gimick
	{
		//-----------------------------------------------
		//	enum list
		//-----------------------------------------------
		#region ENUM_LIST

		private enum TASK_TYPE
		{
			INITIALIZE,		// 初期化処理UPDATE
			
			STATE,			// 状態処理UPDATE
			
			MOVE,			// 移動
			WAVE,			// 揺れ
			
			DELETE_CHECK,	// 削除チェック
			
			MAX_NUM,		// 最大数
		}
		
		#endregion // ENUM_LIST

		
		//-----------------------------------------------
		//	class list
		//-----------------------------------------------
		#region CLASS_LIST

		//=============================================================
		/// <summary>
		/// ステータスデータ
		/// </summary>
		//=============================================================
		public class StatusData
		{
			// 足判定
			public	FootCollision	foot			= null;

			// 角度
			public Vector3	characterDir			= Vector3.right;

			// 牽引機として調整する距離
			public Vector3	tractorAdjustDist		= Vector3.zero;

		}		
		
		#endregion // CLASS_LIST
		
		
		//-----------------------------------------------
		//	member variable
		//-----------------------------------------------
		#region MEMBER_VARIABLE_LIST
		
		// データ-----

		[SerializeField]
		private GameUnit			m_targetUnit;			// 対象ユニット

		/// <summary>
		/// Optional; every Play call checks it for null first.
		/// </summary>
		private	Animator			m_animationController;	
		private	TaskManager			m_taskManager	= new TaskManager( 10, 50 );

		/// <summary>
		/// Shared by all tasks: the foot found at initialization, the current facing, and the
		/// pivot-to-foot offset that SetTractorPosition adds.
		/// </summary>
		private	Tractor.StatusData	m_statusData	= new Tractor.StatusData();	// ステータスデータ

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
				m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE, true );
			}
			else {
				// ゲームがポーズ中ならこれ以降の処理を行わない
				if( IsPause() ) {
					return;
				}
				// 処理
				for( int i = (int)TASK_TYPE.STATE; i < (int)TASK_TYPE.MAX_NUM; i++ ) {
					// Runs STATE, MOVE, WAVE and DELETE_CHECK in that order, so a step queued by
					// the state task is handled after it.
					m_taskManager.Execute( i, true );
				}
			}
		}
		
		//----------------------
		// 当たり判定などを設定
		//----------------------
		protected override bool SetupComponent()
		{
			// Rigidbody２Dがアタッチされてなければくっつける。
			if( gameObject.GetComponent<Rigidbody2D>() == null ) {
				gameObject.AddComponent<Rigidbody2D>();
			}

			Rigidbody2D rigidBody = gameObject.GetComponent<Rigidbody2D>();
			if( rigidBody != null ) {
				// キネマティックにする
				rigidBody.isKinematic = true;
			}

			// 当たり判定処理を無効化する
			Collider2D[] cols = GetComponentsInChildren<Collider2D>();
			foreach( var col in cols ) {
				// Every collider under this object becomes a trigger, so it reports contact
				// without physically pushing other bodies.
				col.isTrigger = true;
			}
			return	true;
		}

		//----------------------
		// 当たり判定時
		//----------------------
		public override void	OnUnitCollisionEnter2D( UnitCollisionData colData )
		{}
		
		//===========================
		// ターゲットオブジェクトのセット
		//===========================	
		public	void	SetTargetObject( GameUnit target )
		{
			if( target == null ) {
				return;
			}

			GameObject mainObject = target.GetUnitMainObject();
			if( mainObject != null ) {
				GameUnit oldTarget = mainObject.GetComponent<GameUnit>();
				if( oldTarget != null ) {
					// Prefers the GameUnit on the target's main object; the passed target is used
					// only when that lookup found nothing and no target was already set.
					m_targetUnit = oldTarget;
				}
			}

			if( m_targetUnit == null ) {
				m_targetUnit = target;
			}
		}

		//-----------------------------
		// 構築
		//-----------------------------
		protected override void	Construct( ContraType.UNIT_TYPE type )
		{
			// An unset unit type becomes SUPPORT.
			if( type == ContraType.UNIT_TYPE.NONE ) {
				type = ContraType.UNIT_TYPE.SUPPORT;
			}

			base.Construct( type );
		}

		//----------------------
		// キャラクターの向きを変える
		//----------------------
		private	void	ChangeCharacterDir( Vector3 dir )
		{
			// The fly clip is chosen by the sign of dir.x, and the scale is flipped only when the
			// facing changes; dir.x 0 plays nothing and keeps the facing.
			bool	flip	= false;
			if( dir.x < 0.0f ) {
				if( m_animationController != null ) {
					m_animationController.Play( "r2_fly_r" );
				}
				if( m_statusData.characterDir != -Vector3.right ) {
					flip	= true;
				}
				m_statusData.characterDir = -Vector3.right;
			}
			else if( dir.x > 0.0f ) {
				if( m_animationController != null ) {
					m_animationController.Play( "r2_fly_l" );
				}
				if( m_statusData.characterDir != Vector3.right ) {
					flip	= true;
				}
				m_statusData.characterDir = Vector3.right;
			}

			if( flip ) {
				// 反転
				transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
			}
		}

		//------------------------------
		// 牽引機のポジションを取得
		//------------------------------
		private Vector3	GetTractorPosition()
		{
			// Bottom-centre of the foot collider in world space, kept at this object's z.
			float	x		= m_statusData.foot.GetComponent<Collider2D>().bounds.center.x;
			float	y		= m_statusData.foot.GetComponent<Collider2D>().bounds.min.y;
			return	new Vector3( x, y, transform.position.z );
		}

		//------------------------------
		// ターゲットのポジションを取得
		//------------------------------
		private Vector3	GetTargetTractorPosition()
		{
			// Top-centre of the target's world graphics bounds: the point the foot is brought to.
			var			rect	= m_targetUnit.GetUnitGraphics2DWorldBounds( false );
			float	x		= rect.center.x;
			float	y		= rect.max.y;
			return	new Vector3( x, y, m_targetUnit.transform.position.z );
		}

		//------------------------------
		// 牽引機のポジションを設定
		//------------------------------
		private void	SetTractorPosition( Vector3 pos )
		{
			// Adding the offset recorded at initialization puts the foot's bottom-centre, not the
			// pivot, at pos.
			transform.position = pos + m_statusData.tractorAdjustDist;
		}
		
		//------------------------------
		// ターゲットのポジションを設定
		//------------------------------
		private void	SetTargetTractorPosition( Vector3 pos )
		{
			Vector3	targetTractorPos	= GetTargetTractorPosition();
			
			// Keeps the pivot-to-top offset, so the target's top-centre lands on pos: with the
			// pivot at y 0 and the top at y 1.5 the offset is -1.5, so a pos.y of 4 puts the pivot
			// at 2.5.
			Vector3	dist				= m_targetUnit.transform.position - targetTractorPos;

			m_targetUnit.transform.position = pos + dist;
		}
		
		#endregion // MEMBER_METHOD_LIST
		
		
		//-----------------------------------------------
		//	task method
		//-----------------------------------------------
		#region TASK_METHOD
		
		// 初期化処理
		private bool	Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// プレイヤーの初期化がまだならfalse
			var player = ContraGameEngine.GetCommonWork().Player;
			// Returns false, so the task is retried next frame, until the player is initialized
			// and a target is set.
			if( player == null || ! player.IsInitialized() ) {
				return false;
			}

			// ターゲットの取得
			if( m_targetUnit == null ) {
				return false;
			}

			// 必要なコンポーネントをセットアップ
			SetupComponent();
			
			// 向く方向を決める
			Vector3	playerDiff	= player.transform.position - transform.position;
			// A player at the same x counts as left.
			m_statusData.characterDir = ( playerDiff.x > 0.0d ) ? Vector3.right : Vector3.left;

			// 座標
			if( m_statusData.characterDir.x < 0.0f ) {
				// 左向き
				transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
			}

			// 足判定を取得
			GameObject	unitObj	= GetUnitCollisionObject();
			// The foot must exist here, because GetTractorPosition reads its collider on every
			// movement step.
			m_statusData.foot = unitObj.GetComponentInChildren<FootCollision>();

			// 牽引機として調整する距離
			m_statusData.tractorAdjustDist	= transform.position - GetTractorPosition();


			// モデルオブジェクトを取得
			GameObject	graphicsObj	= GetUnitGraphics2DObject();
			m_animationController = graphicsObj.GetComponent<Animator>();

			// 削除チェック
			m_taskManager.Add( (int)TASK_TYPE.DELETE_CHECK, new TaskManager.Task( this.Task_DeleteCheck ), null );

			// 状態処理
			m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Move ), 2.0f );

			// 初期化完了
			InitializeFinished();

			return true;
		}

		// 状態：移動中UPDATE
		private bool StateTask_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float	maxMoveTime	= 0.0f;
			if( tParam != null ) {
				// tParam is the 2.0 s passed in at initialization.
				maxMoveTime	= (float)tParam;
			}
			// 移動完了
			float	rate		= fExecSec / maxMoveTime;
			// Example: after 1 s of 2 the rate is 0.5. The move ends only once the rate exceeds 1;
			// this object then snaps onto the target's top, and the hold and the rise are queued.
			if( rate > 1.0f ) {
				float	waitTime	= 1.0f;
				// 次は待機
				m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Wait ), waitTime );
				// 次は削除
				m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Remove ), null );
				// 最後に座標を合わせる
				SetTractorPosition( GetTargetTractorPosition() );
				return true;
			}
			// 方向
			Vector3	dist	= GetTargetTractorPosition() - GetTractorPosition();
			// A rate of 0.5 moves about 6.7 percent of the remaining gap this frame, and a rate of
			// 0.9 about 21 percent.
			rate	= 1.0f - Mathf.Pow( ( 1.0f - rate ), 0.1f );	// イージング調整し、後半速くする
			dist	*= rate;
			// dist is measured from the foot point to the target's top, and the MOVE task adds it
			// to the foot point.
			m_taskManager.Add( (int)TASK_TYPE.MOVE, new TaskManager.Task( this.Task_SetPosition ), dist );
			return false;
		}

		// 状態：待機処理UPDATE
		private bool StateTask_Wait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float	waitTime	= 0.0f;
			if( tParam != null ) {
				waitTime	= (float)tParam;
			}

			// The eye clip starts on the first run; the target is pulled under the foot on every
			// frame of the hold.
			if( nExecNum == 1 && m_animationController != null ) {
				m_animationController.Play( "r2_fly_eye" );
			}
			
			// ターゲットユニットを暫く牽引する処理
			SetTargetTractorPosition( GetTractorPosition() );

			// Ends when its own elapsed time reaches the 1.0 s passed in.
			if( fExecSec < waitTime ) {
				return false;
			}
			return true;
		}

		// 状態：削除処理UPDATE
		private bool StateTask_Remove( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// On the first run the kinematic body gets an upward velocity of 7, which nothing in
			// this class changes afterward.
			if( nExecNum == 1 ) {
				// 上方向へ移動
				GetComponent<Rigidbody2D>().velocity = Vector3.up * 7.0f;
				if( m_animationController != null ) {
					m_animationController.Play( "r2_fly_front" );
				}
			}
			
			// ターゲットユニットを暫く牽引する処理
			SetTargetTractorPosition( GetTractorPosition() );
				
			// Never finishes; the rise and the carrying continue until Task_DeleteCheck destroys
			// the object.
			return false;
		}

		// 削除チェック処理UPDATE
		private bool Task_DeleteCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 画面外で自身を破棄
			float cameraMargin				= 2.0f;
			
			Camera	gameCamera	= ContraGameEngine.GetInstance().GetGameCamera();

			// Viewport y runs from 0 at the bottom of the view to 1 at the top, so the threshold
			// of 1 + 2 = 3 destroys the object once it is two view heights above the top edge.
			if( gameCamera.WorldToViewportPoint( transform.position ).y >= 1.0f + cameraMargin )
			{
				// 自身を破棄
				Destroy( gameObject );
				// The carried target is moved along with this object but is not destroyed here.
				return true;
			}
			return false;
		}
		
		// 座標を設定
		private bool Task_SetPosition( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 座標
			Vector3 dist = Vector3.zero;
			// A missing or non-Vector3 parameter gives a zero step, which moves nothing and keeps
			// the facing.
			if( tParam != null && ( tParam is Vector3 ) ) {
				dist	=	(Vector3)tParam;
			}
			SetTractorPosition( GetTractorPosition() + dist );
			// 向き
			ChangeCharacterDir( dist );
			// Runs once per step; StateTask_Move queues a new step every frame.
			return true;
		}
		
		#endregion // TASK_METHOD
	}
}
