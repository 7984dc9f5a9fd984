/*
 * Keeps a Ground object hidden until Generate is called, then slides this object onto it, opens it
 * with an animation and a sound, and reveals the ground. Initialization waits until the player is
 * initialized and m_targetUnit is set. It then makes this object's physics kinematic with trigger
 * colliders, faces it toward the player, hides its graphics and deactivates the target. A chain of
 * state tasks on the STATE slot then runs in order: a wait for Generate, an eased move, a timed
 * wait and the opening. Each movement step is queued on the MOVE slot, which Update runs after
 * STATE. When the open animation ends, the target is reactivated and this object destroys itself.
 */
using UnityEngine;
using LORBERIA;


namespace Contra {

	//*************************************************************
	//	CLASS : GroundGenerator
	//=============================================================
	//	床生成
	//*************************************************************
	public class GroundGenerator : Gimick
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
			
			MAX_NUM,		// 最大数
		}
		
		#endregion // ENUM_LIST
		
		
		//-----------------------------------------------
		//	class list
		//-----------------------------------------------
		#region CLASS_LIST

		//=============================================================
		/// <summary>
		/// サウンドパラメーター.
		/// </summary>
		//=============================================================
		[System.Serializable]
		public class Sound {
			// 生成
			[SoundSelector.Label]
			public string	create	= SoundDefine.Label.CT_SE_GIM_FLOOR.ToString();
		}

		//=============================================================
		/// <summary>
		/// ステータスデータ
		/// </summary>
		//=============================================================
		[System.Serializable]
		public class StatusData
		{
			// 生成フラグ
			public bool		generate	= false;

			// 角度
			public Vector3	characterDir	= Vector3.right;
		}		
		
		#endregion // CLASS_LIST


		//-----------------------------------------------
		//	member variable
		//-----------------------------------------------
		#region MEMBER_VARIABLE_LIST
		
		// データ-----

		[SerializeField]
		private Ground				m_targetUnit;			// 対象ユニット
		/// <summary>
		/// Seconds the eased approach to the target takes; a value of zero or less makes the first
		/// movement frame finish at once.
		/// </summary>
		[SerializeField]
		private float				m_moveTime;				// 移動時間
		/// <summary>
		/// Seconds to wait, once in place, before the open animation starts.
		/// </summary>
		[SerializeField]
		private float				m_waitTime;				// 待機時間

		/// <summary>
		/// Animator on the graphics object, looked up during initialization; it is only used when
		/// opening.
		/// </summary>
		private	Animator			m_animationController;	
		
		/// <summary>
		/// generate is the flag StateTask_Start polls; characterDir records which way the object
		/// faces, so ChangeCharacterDir flips the scale only when the facing changes.
		/// </summary>
		[SerializeField]
		private	GroundGenerator.StatusData	m_statusData = new GroundGenerator.StatusData();	// ステータスデータ

		[SerializeField]
		private GroundGenerator.Sound		m_sound = new GroundGenerator.Sound();				// サウンド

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
				m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE, true );
			}
			else {
				// ゲームがポーズ中ならこれ以降の処理を行わない
				if( IsPause() ) {
					return;
				}

				// Runs STATE and then MOVE, so a position step queued by StateTask_Move is handled
				// after the state task that queued it.
				for( int i = (int)TASK_TYPE.STATE; i < (int)TASK_TYPE.MAX_NUM; i++ ) {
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
				// Adding a body when one is missing means the kinematic setting below applies in
				// every case.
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

		//----------------------
		// 生成
		//----------------------
		public void	Generate()
		{
			// Only sets the flag; the next StateTask_Start run after initialization picks it up
			// and starts the move.
			m_statusData.generate	= true;
		}

		//===========================
		// ターゲットオブジェクトのセット
		//===========================	
		public	void	SetTargetObject( Ground target )
		{
			// A null target leaves the current target unchanged.
			if( target == null ) {
				return;
			}

			GameObject mainObject = target.GetUnitMainObject();
			if( mainObject != null ) {
				// Prefers the Ground on the target's main object. The passed target is used only
				// when that lookup found nothing and no target was set before, so an earlier
				// target stays if the lookup fails.
				Ground oldTarget = mainObject.GetComponent<Ground>();
				if( oldTarget != null ) {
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
			// An unset unit type is registered as SUPPORT.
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
			// Example: facing right with dir.x -0.3 sets flip, records left and negates
			// localScale.x; dir.x 0 changes nothing.
			bool	flip	= false;
			// 基本は右向き
			if( dir.x < 0.0f ) {
				if( m_statusData.characterDir != -Vector3.right ) {
					flip	= true;
				}
				m_statusData.characterDir = -Vector3.right;
			}
			else if( dir.x > 0.0f ) {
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
		// 自身のポジションを取得
		//------------------------------
		private Vector3	GetPosition()
		{
			return	transform.position;
		}
		
		//------------------------------
		// ターゲットのポジションを取得
		//------------------------------
		private Vector3	GetTargetPosition()
		{
			return	m_targetUnit.transform.position;
		}

		//------------------------------
		// 自身のポジションを設定
		//------------------------------
		private void	SetPosition( Vector3 pos )
		{
			transform.position = pos;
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
			// Returns false, so the task is retried next frame, until the player exists and is
			// initialized and a target has been assigned.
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
			// Faces right when the player is to the right; a player at the same x gives left,
			// which the next step applies by negating localScale.x.
			m_statusData.characterDir = ( playerDiff.x > 0.0d ) ? Vector3.right : Vector3.left;

			// 座標
			if( m_statusData.characterDir.x < 0.0f ) {
				// 左向き
				transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
			}

			// モデルオブジェクトを取得
			GameObject	unitObj	= GetUnitGraphics2DObject();
			// The graphics object is expected to exist here; the Animator on it may be missing,
			// and StateTask_Open checks for that before playing.
			m_animationController = unitObj.GetComponent<Animator>();

			// 描画停止
			SetGraphicsEnable( false );

			// ターゲットオブジェクトを非表示
			m_targetUnit.gameObject.SetActive( false );

			// 状態処理
			m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Start ), null );

			// 初期化完了
			InitializeFinished();

			return true;
		}

		// 状態：開始待ち
		private bool StateTask_Start( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Waits with no timeout until Generate sets the flag.
			if( ! m_statusData.generate ) {
				return false;
			}
			
			// 移動
			m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Move ), m_moveTime );

			return true;
		}

		// 状態：移動中
		private bool StateTask_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// tParam carries m_moveTime, which was passed in when this task was queued.
			float	maxMoveTime	= 0.0f;
			if( tParam != null ) {
				maxMoveTime	= (float)tParam;
			}
			// 移動完了
			float	rate		= ( m_moveTime > 0.0f ) ? ( fExecSec / maxMoveTime ) : 1.0f;
			// Example with m_moveTime 2: after 1 s the rate is 0.5. At 2 s or later the object
			// snaps onto the target and queues the wait and the open tasks on the STATE slot.
			if( rate >= 1.0f ) {
				float	waitTime	= m_waitTime;
				// 次は開く
				m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Wait ), waitTime );
				m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task( this.StateTask_Open ), null );
				// 最後に座標を合わせる
				SetPosition( GetTargetPosition() );
				return true;
			}
			// 方向
			Vector3	dist	= GetTargetPosition() - GetPosition();
			// Each frame moves a fraction of the remaining distance. A rate of 0.5 becomes about
			// 0.067 and a rate of 0.99 about 0.37, so the steps grow as the deadline nears.
			rate	= 1.0f - Mathf.Pow( ( 1.0f - rate ), 0.1f );	// イージング調整し、後半速くする
			dist	*= rate;
			// The step vector is handed to a MOVE task, which applies it and updates the facing.
			m_taskManager.Add( (int)TASK_TYPE.MOVE, new TaskManager.Task( this.Task_SetPosition ), dist );
			return false;
		}

		// 状態：開くまで待つ
		private bool StateTask_Wait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float	waitTime	= 0.0f;
			if( tParam != null ) {
				waitTime	= (float)tParam;
			}
			// Finishes once its own elapsed time reaches the wait passed in; a null parameter
			// means no wait.
			if( fExecSec < waitTime ) {
				return false;
			}
			return true;
		}

		// 状態：開く
		private bool StateTask_Open( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// On the first run it shows the graphics, starts the open clip and the sound, and
			// returns false, so the clip gets at least one frame before the end check.
			if( nExecNum == 1 ) {
				// 開く直前に描画を有効化
				SetGraphicsEnable( true );
				if( m_animationController != null ) {
					// アニメーション
					m_animationController.Play( "stage3_floor05_open" );
					// サウンド
					SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
					soundEngine.Play( m_sound.create, 0, -1 );
					return false;
				}
			}
			// アニメーション終了待ち
			if( m_animationController.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f ) {
				// Keeps running while normalizedTime on layer 0 is below 1, that is, until the
				// current state has played through once.
				return	false;
			}

			// ターゲットオブジェクトを再表示
			m_targetUnit.gameObject.SetActive( true );
			
			// 自身を破棄
			Object.Destroy( gameObject );

			return true;
		}

		// 座標を設定
		private bool Task_SetPosition( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 座標
			Vector3 dist = Vector3.zero;
			// A missing or non-Vector3 parameter gives a zero step, which moves nothing and leaves
			// the facing as it was.
			if( tParam != null && ( tParam is Vector3 ) ) {
				dist	=	(Vector3)tParam;
			}
			SetPosition( GetPosition() + dist );
			// 向き
			ChangeCharacterDir( dist );
			// Returns true so each step runs once; StateTask_Move queues a new step every frame.
			return true;
		}
		
		#endregion // TASK_METHOD
	}
}
