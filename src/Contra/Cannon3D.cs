/*
 * Ground cannon enemy that moves a marker onto the player, fires a burst of 3D explosion bullets
 * at it, then cools down and repeats. Start hides the graphics and queues an initialize task.
 * Update runs only that task until its category is empty, then, when not paused and on camera,
 * runs every other category in enum order. State tasks form a cycle: cool down, idle until attack
 * is allowed, grow the main target, chase the player, hand each target to a MOVE task that fires
 * when its warning ends, then wait for ATTACK and MOVE to drain. A death check and an empty-state
 * check run beside this cycle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GameDataTable;
using LORBERIA;

namespace Contra
{
	/*================================================*/
	/*! @class      Cannon3D
	 *  @brief      キャノン
	 */
	/*================================================*/
	public class Cannon3D : Enemy
	{
		public const float			ALERT_SOUND_DELAY		= 0.5f;		//!< 警戒状態のアラート音までの距離. 
		
		/*================================================*/
		/*! @brief      タスク識別情報列挙
		 */
		/*================================================*/
		private enum TASK_TYPE
		{
			INITIALIZE		,	//!< 初期化タスク
			SYSTEM			,	//!< システムタスク
			STATE			,	//!< 状態タスク
			MOVE			,	//!< 移動タスク
			ATTACK			,	//!< 攻撃タスク
			SHUTTER			,	//!< シャッター関係タスク

			/// <summary>
			/// Runs after STATE, MOVE, ATTACK and SHUTTER in Update's loop. Once IsDead holds, it
			/// replaces every task with the death state.
			/// </summary>
			DIE_CHECK		,	//!< 死亡チェックタスク
			NON_STATE_CHECK	,	//!< 状態タスクステート無し確認タスク
			CHANGE_ANIM		,	//!< アニメ変更タスク

			/// <summary>
			/// Loop bound for Update; categories above INITIALIZE run in declaration order.
			/// </summary>
			MAX_NUM			,
		};
		
		//!< ステータスデータ
		[System.Serializable]
		public class StatusData
		{
			public 	GameObject		pivotBulletFirePoint;						//!< バレルの弾丸設置部分Pivot
			public	float			cannonTargetSpeed		= 1.0f;				//!< 照準器の移動速度
			/// <summary>
			/// Distance from the aim point within which the marker counts as on target, provided
			/// the player is grounded.
			/// </summary>
			public	float			cannonTargetBound		= 1.0f;				//!< 照準器ターゲット許容範囲
			/// <summary>
			/// Seconds of chasing after which the cannon fires even if the marker never came within
			/// bound.
			/// </summary>
			public	float			cannonTargetMaxTime		= 5.0f;				//!< 照準器ターゲット探索最大時間
			public	float			attackChargeTime		= 0.4f;				//!< 攻撃チャージ時間
			public	float			attackCoolDownTime		= 2.0f;				//!< 攻撃終了クールダウン時間
			/// <summary>
			/// Shots fired at one target point; a value of 3 queues shot, wait, shot, wait, shot.
			/// </summary>
			public	int				attackBurstPoint		= 3;				//!< ターゲット場所での攻撃一点数
			/// <summary>
			/// Number of targets; values of 0 or less are raised to 1 during initialization.
			/// </summary>
			public	int				attackWayNum			= 1;				//!< ターゲット数
			/// <summary>
			/// Total spread in degrees across all targets. With 3 ways and 15 degrees, the targets
			/// sit at 7.5, 0 and -7.5 degrees.
			/// </summary>
			public	int				attackWayAngle			= 15;				//!< ターゲット数の散開度
		};

		//!< プレファブ
		[System.Serializable]
		public class PrefabData
		{
			/// <summary>
			/// Prefab cloned once per way into m_cannonTarget.
			/// </summary>
			public GameObject		cannonTarget;										//!< ターゲットオブジェクト
			/// <summary>
			/// Loaded from the common asset bundle at initialization, replacing any serialized
			/// value.
			/// </summary>
			public GameObject		prefabBlustEffect;									//!< 爆発プレファブ
		};
		
		/*================================================*/
		/*! @brief      攻撃情報
		 */
		/*================================================*/
		private class AttackInfo
		{
															//!< バレット種類
			public ContraType.BULLET_TYPE		bulletType		= ContraType.BULLET_TYPE.ENEMY_EXPLOSION_BULLET_3D;	
			public Vector3						targetPos		= Vector3.zero;		//!< ターゲット位置
			/// <summary>
			/// The shadow runs from the cannon's ground position to the target's ground position,
			/// with x taken from the target object itself.
			/// </summary>
			public Vector3						shadowStartPos	= Vector3.zero;		//!< 投影開始場所
			public Vector3						shadowTargetPos	= Vector3.zero;		//!< 投影終了場所
		}
		
		/*================================================*/
		/*! @brief      ターゲット情報
		 */
		/*================================================*/
		private class TargetInfo
		{
			public CannonTarget					obj;								//!< 対象オブジェクト
			public Vector3						targetPos		= Vector3.zero;		//!< ターゲット位置
			public Vector3						startPos		= Vector3.zero;		//!< 開始場所
			/// <summary>
			/// Seconds taken to slide a spread target from the aim point to its own position; set
			/// to half the charge time when created.
			/// </summary>
			public float						moveTime		= 0.5f;				//!< 移動時間
		}
		
		private Cannon3DAnimationController	m_animationController;	//!< アニメーションコントローラー

		/// <summary>
		/// Categories listed here are passed false as Execute's second argument in Update, and all
		/// others pass true.
		/// </summary>
		private readonly TASK_TYPE[]		NOT_CLEAR_TASK_LIST		//!< クリアしないタスクリスト
											= {
												TASK_TYPE.MOVE,
											};
		
		//!< ステータスデータ
		[SerializeField] protected  StatusData	m_enemyStatus	= new StatusData();
		[SerializeField] protected  PrefabData	m_prefabData	= new PrefabData();

		/// <summary>
		/// Index 0 is the main target that chases the player; the rest are used only when
		/// attackWayNum exceeds 1.
		/// </summary>
		private CannonTarget[]		m_cannonTarget;									//!< キャノンターゲット
		
		private PathFactory			m_commonBundlePath = new PathFactory( "AssetBundle/Common" );
		private TaskManager			m_taskManager = new TaskManager( 10, 50 );
		/// <summary>
		/// Static, so every Cannon3D shares which side the last marker popped on: -1 left of the
		/// player, 1 right, and 0 after a cool down.
		/// </summary>
		private static int			m_popSide = 0;

		/*================================================*/
		/*! @brief      Start in [public]
		 *  @param[in]  なし
		 */
		/*================================================*/
		protected override void Start()
		{
			base.Start();
			
			// グラフィックスオフ
			SetGraphicsEnable( false );
			
			// 初期化タスク追加
			m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, Task_Initialize, null );
		}

		/*================================================*/
		/*! @brief      Update in [public]
		 *  @param[in]  なし
		 */
		/*================================================*/
		protected override void Update()
		{
			base.Update();

			// 初期化処理終了まで回る
			if( !m_taskManager.IsEmpty( (int)TASK_TYPE.INITIALIZE ) )
			{	
				m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE ); 
				return;
			}


			// ポーズ中は処理しない
			if( IsPause() ){ return; }
			
			// 画面内確認
			if( !IsActive( ContraGameEngine.GetInstance().GetGameCamera() ) ){ return; }

			// タスク実行
			for( int type = (int)TASK_TYPE.INITIALIZE + 1; type < (int)TASK_TYPE.MAX_NUM; type++ )
			{
				m_taskManager.Execute( type, !IsNotClearTask( type ) );	
			}
		}
		
		//!< デストロイ
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		/*================================================*/
		/*! @brief      衝突イベント
		 *  @param[in]  colData	衝突情報
		 */
		/*================================================*/
		public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
		{
			base.OnUnitCollisionEnter2D( colData );
		}
		
		
		/*================================================*/
		/*! @brief      ターゲット位置
		 *  @param[in]  なし
		 *  @retval     ターゲット位置
		 */
		/*================================================*/
		protected Vector3 GetCannonTargetPosition()
		{
			Player player = ContraGameEngine.GetCommonWork().Player;
			
			if( player == null ){ return Vector3.zero; }
			
			// プレイヤー取得
			Vector3 pos = Vector3.zero;
			player.GetGroundPosition( ref pos );
			
			// Raises the player's ground position by 0.8 so the aim point sits above the feet;
			// with no player, the origin is returned.
			pos += Vector3.up * 0.8f;

			return pos;
		}

		/*================================================*/
		/*! @brief      メインターゲット取得
		 *  @param[in]  なし
		 *  @retval     成功ならターゲット
		 */
		/*================================================*/
		private CannonTarget GetMainTarget()
		{
			// Null only before targets are created; initialization creates at least one.
			if( m_cannonTarget == null || m_cannonTarget.Length <= 0 ){ return null; }
			
			return m_cannonTarget[0];
		}
		
		/*================================================*/
		/*! @brief      クリアしないタスクか
		 *  @param[in]  type	タスク種類
		 *  @retval     クリアしないタスクならTRUE
		 */
		/*================================================*/
		private bool IsNotClearTask( int type )
		{
			foreach( var notClearTask in NOT_CLEAR_TASK_LIST )
			{
				if( type == (int)notClearTask ){ return true; }
			}
			
			return false;
		}
		
		/*================================================*/
		/*! @brief      背景壁エリアか
		 *  @param[in]  なし
		 *  @retval     領域内ならTRUE
		 */
		/*================================================*/
		bool IsBackgroundWallArea()
		{
			// True when the cannon's position lies in the 3D background wall rect, checked with a
			// 0.9 by 1.0 factor passed to Math2D.
			return LORBERIA.Math2D.IsRectInPoint
			( 
				GetInfo3D().GetBackgroundWallAreaRect(),
				transform.position,
				new Vector2( 0.9f, 1.0f )
			);
		}
		
		/*================================================*/
		/*! @brief      シューター位置
		 *  @param[in]  なし
		 *  @retval     成功ならシューター位置
		 */
		/*================================================*/
		private Vector3 GetPlayerAttackTargetPos()
		{
			//プレイヤー取得
			Player player = ContraGameEngine.GetCommonWork().Player;
			if( player == null ){ return Vector3.zero; }
			
			return player.GetAttackTargetPoint();
		}
		
		/*================================================*/
		/*! @brief      攻撃実行
		 *  @param[in]  targetObj	ターゲットオブジェクト
		 */
		/*================================================*/
		private void ExecuteAttack( CannonTarget targetObj )
		{
			// 生存領域じゃなければ攻撃しない
			if( !IsBackgroundWallArea() ){ return; }

			// 攻撃情報
			AttackInfo			attackInfo = new AttackInfo();
			// Aims at where the target object is now, so later target movement does not change
			// this burst.
			attackInfo.targetPos   = targetObj.gameObject.transform.position;
			
			GetGroundPosition( ref attackInfo.shadowStartPos );
			targetObj.GetGroundPosition( ref attackInfo.shadowTargetPos );
			// Keeps the target's ground y and z but takes x from the target object, so the shadow
			// ends under the marker.
			attackInfo.shadowTargetPos.Set( targetObj.gameObject.transform.position.x, attackInfo.shadowTargetPos.y, attackInfo.shadowTargetPos.z );
			 
			Bullet.Status tStatus = Bullet.GetStatus( attackInfo.bulletType );

			// Queues burst-1 shot and wait pairs, using the bullet type's burstReload as the wait,
			// then a final shot. A burst of 1, or of 0 or less, queues a single shot.
			for( int i = 0; i < m_enemyStatus.attackBurstPoint - 1; i++ )
			{
				m_taskManager.Add( (int)TASK_TYPE.ATTACK, Task_AttackShot, attackInfo );
				m_taskManager.Add( (int)TASK_TYPE.ATTACK, Task_Wait, tStatus.burstReload );
			}			
			
			m_taskManager.Add( (int)TASK_TYPE.ATTACK, Task_AttackShot, attackInfo );
		}

		#region State Function
		
		/*================================================*/
		/*! @brief      初期化タスク
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// プレイヤー
			Player player = ContraGameEngine.GetCommonWork().Player;
			// Stays queued while the player is missing or not initialized, and the cannon stays
			// hidden until then.
			if( player == null || !player.IsInitialized()){ return false; }
			
			// グラフィックスオン
			SetGraphicsEnable( true );
			
			// コンポーネント設定
			SetupComponent();			
			
			GameObject obj = GetUnitGraphics2DObject();
			m_animationController = obj.GetComponent<Cannon3DAnimationController>();	
			if( m_animationController != null ){ m_animationController.ClearState(); }
			
			ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager();
			m_prefabData.prefabBlustEffect		= resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect", "effect_blust01" ) ) as GameObject;
			
			// 発射場図設定
			GameObject graphicsObj = GetUnitPivotObject();
			if( graphicsObj != null )
			{
     			// Bullets fire from the [BulletFirePoint] child of the pivot object when that
     			// child exists; otherwise the serialized pivot stays.
     			Transform bulletFirePoint = graphicsObj.transform.FindChild( "[BulletFirePoint]" );
				if( bulletFirePoint != null )
				{
					m_enemyStatus.pivotBulletFirePoint	= bulletFirePoint.gameObject;
				}
			}
			
			GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			
			// 照準器セット
			if( m_enemyStatus.attackWayNum <= 0 ){ m_enemyStatus.attackWayNum = 1;  }
			
			// One CannonTarget per way, each a child clone placed at the cannon's position and
			// inactive until searching shows it.
			m_cannonTarget = new CannonTarget[m_enemyStatus.attackWayNum];
			for( int i = 0; i < m_enemyStatus.attackWayNum; ++i )
			{
				GameObject targetObj = InstantiateChild2D( m_prefabData.cannonTarget, transform.position );
				CannonTarget cTarget = targetObj.GetComponent<CannonTarget>();
				cTarget.gameObject.SetActive( false );
				m_cannonTarget[i] = cTarget;
			}
			
			// ステートタスク追加
			m_taskManager.Add( (int)TASK_TYPE.STATE		, StateTask_AttackCoolDown, null );
			// The cycle starts at cool down, so the first search begins only after
			// attackCoolDownTime.
			m_taskManager.Add( (int)TASK_TYPE.DIE_CHECK	, Task_DieCheck, null				);
			m_taskManager.Add( (int)TASK_TYPE.NON_STATE_CHECK, Task_NonStateCheck, null				);
			m_taskManager.Add( (int)TASK_TYPE.CHANGE_ANIM, Task_ChangeAnimation, null				);
			
			// 初期化完了
			InitializeFinished();
			return true;
		}

		/*================================================*/
		/*! @brief      待機
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_Idle( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// アタック可能領域
			if( !IsAttackEnable() ){ return false; }
			
			// アタック開始
			m_taskManager.AddNext( (int)TASK_TYPE.STATE, StateTask_StartSearching );
			// Hands STATE over to the search start once IsAttackEnable allows it.
			return true;
		}
		
		/*================================================*/
		/*! @brief      攻撃チャージ
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_StartSearching( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Duration in seconds of the marker's grow-in.
			float endTime = 0.2f;
			
			if( nExecNum == 1 )
			{
				// 索敵音
				SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
				soundEngine.Play( SoundDefine.LabelString.CT_SE_AT_READY, 0.0f );
				
				GameLevelFlow gameLevelFlow					= ContraGameEngine.GetInstance().GetGameLevelFlow();
				
				Player3DArea			   	area			= gameLevelFlow.GetNowPlayer3DArea();
				Rect						areaRect		= area.GetAreaRect();
				
				Player						player			= ContraGameEngine.GetCommonWork().Player;

				// The marker pops a quarter of the 3D area's width from the player, toward the
				// area center. For example, area width 20 with the player right of center gives
				// offset -5 and side -1.
				float offsetX = areaRect.width / 4.0f;
				int popSide = 0;
				
				if( player.transform.position.x > areaRect.center.x )
				{
					offsetX *= -1.0f;
					popSide = -1;
				}
				else
				{
					popSide = 1;
				}
				
				// 前回と同じ側なら反対側に出す
				if( popSide == m_popSide )
				{
					// If the last pop used the same side, both values flip: a last side of -1
					// turns -5 into +5 and the side into 1.
					offsetX *= -1.0f;
					popSide *= -1;
				}
				
				m_popSide = popSide;
				
				GetMainTarget().gameObject.SetActive( true );
				Vector3	targetPos = GetCannonTargetPosition();
				targetPos.x = player.transform.position.x + offsetX;
				// Clamped to the area's x range so the marker starts inside the 3D area.
				targetPos.x = Mathf.Clamp( targetPos.x, areaRect.min.x, areaRect.max.x );
				GetMainTarget().transform.position = targetPos;
			}
			
			
			// Scale grows linearly from 0 to 1 over endTime: at 0.1 seconds the scale is 0.5.
			float scal = Mathf.Clamp( fExecSec / endTime, 0.0f, 1.0f );			
			GetMainTarget().transform.localScale = Vector3.one * scal;
			
			if( fExecSec > endTime )
			{
				m_taskManager.AddNext( (int)TASK_TYPE.STATE, StateTask_Searching );
				return true;
			}

			return false;
		}
		
		/*================================================*/
		/*! @brief      攻撃
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_Searching( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{			
			// プレイヤー取得
			Player player = ContraGameEngine.GetCommonWork().Player;
			
			if( player == null ){ return false; }

			// ターゲットデータ
			Vector3	moveTargetPos       = GetMainTarget().gameObject.transform.position;
			// プレイヤー位置
			Vector3 playerPos  			= GetCannonTargetPosition();
			Vector3	targetVect			= playerPos - moveTargetPos;
			
			float	mag					= targetVect.magnitude;
			
			// Fires when the marker is within cannonTargetBound of the aim point while the player
			// is grounded, or unconditionally after cannonTargetMaxTime.
			if( ( mag <= m_enemyStatus.cannonTargetBound && player.GetPlayerStatus().isGround ) 
				|| fExecSec > m_enemyStatus.cannonTargetMaxTime )
			{
				// アニメーション
				m_animationController.Attack();

				if( 1 < m_enemyStatus.attackWayNum )
				{
					// Point at the cannon's height with the marker's x, so the direction from it
					// to the marker has no x component before rotation.
					Vector3 cannonPos = new Vector3( moveTargetPos.x, transform.position.y, transform.position.z );

					// バチバチ
					float cannonHeight = playerPos.y - transform.position.y;
					Vector3 dist = Math2D.Normalized( moveTargetPos - cannonPos );
										
					int    wayNum    = m_enemyStatus.attackWayNum;
					// The spread is split evenly: 3 ways over 15 degrees gives perAngle 7.5 and
					// startAngle 7.5, so the angles are 7.5, 0 and -7.5. Here wayNum is above 1,
					// so the divisor is never zero.
					float  perAngle  = (float)m_enemyStatus.attackWayAngle / ( wayNum - 1 );
					float  startAngle = m_enemyStatus.attackWayAngle / 2.0f;
					
					for( int i = 0; i < wayNum; ++i )
					{
						CannonTarget target = m_cannonTarget[i];
						
						target.gameObject.SetActive( true );
						
						
						float nowAngle = startAngle - ( perAngle ) * i;
						Vector3 nextDist = Quaternion.AngleAxis( nowAngle, Vector3.forward ) * dist;
						
						// Stretches the rotated direction until its y change equals cannonHeight,
						// giving the x where that ray reaches the player's height.
						float nextTargetX = cannonPos.x + nextDist.x * ( cannonHeight / nextDist.y );
						TargetInfo targetInfo = new TargetInfo();
						targetInfo.obj = target;
						targetInfo.moveTime = m_enemyStatus.attackChargeTime / 2.0f;
						targetInfo.targetPos = new Vector3( nextTargetX, playerPos.y, playerPos.z );
						// Each spread target starts at the aim point and slides to its own x over
						// half the charge time.
						targetInfo.startPos = playerPos;
								
						target.SetWarning( m_enemyStatus.attackChargeTime );
						// One MOVE task per target; target 0 is the main marker and is moved too.
						m_taskManager.AddNext( (int)TASK_TYPE.MOVE, StateTask_AttackShot, targetInfo );
					}
				}
				else
				{	
					// With a single way, the main target is warned and fired at where it already
					// stands, with no slide.
					GetMainTarget().SetWarning( m_enemyStatus.attackChargeTime );
					m_taskManager.AddNext( (int)TASK_TYPE.MOVE, StateTask_AttackShot, null );
				}			
				
				//攻撃クールダウン
				m_taskManager.AddNext( (int)TASK_TYPE.STATE, StateTask_Attacking, null );
				// STATE moves to Attacking, which waits for these MOVE and ATTACK tasks to finish.
				return true;
			}
						
			float speed = m_enemyStatus.cannonTargetSpeed;
			// Chases at cannonTargetSpeed units per second along the normalized vector toward the
			// aim point.
			GetMainTarget().transform.position += targetVect.normalized * speed * Time.deltaTime;
			   
			return false;
		}

		/*================================================*/
		/*! @brief      攻撃発射
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_AttackShot( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			CannonTarget localTarget = null;
			
			if( tParam != null )
			{
				TargetInfo info = (TargetInfo)tParam;
				
				localTarget = info.obj;
				// Local data is set once the slide ends, so later runs leave the target where it
				// landed.
				if( m_taskManager.GetLocalData( tThis ) == null )
				{
					var targetPos = info.targetPos;
					var startPos	 = info.startPos;
					var diff		 = targetPos - startPos;
					
					float progress = fExecSec / info.moveTime;
					
					if( 1.0f <= progress )
					{
						localTarget.transform.position = targetPos;
						
						m_taskManager.SetLocalData( tThis, true );
					}
					
					
					// Position follows Mathf.Sin of progress scaled by Math2D.R_PI_H rather than
					// moving linearly in time.
					float moveProgress = Mathf.Sin( Math2D.R_PI_H * progress );
					
					localTarget.transform.position = startPos + ( diff ) * moveProgress;
				}
			
			
			}
			else
			{
				// Without a TargetInfo, the main target is used and is not moved.
				localTarget = GetMainTarget();
			}
			
			if( nExecNum == 1 )
			{
				// 狙いを付ける音
				SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
				soundEngine.Play( SoundDefine.LabelString.CT_SE_AT_LOCKON, 0.0f );
			}
			
			if( localTarget.IsWarning() ){ return true; }
			
			//プレイヤー取得
			Player player = ContraGameEngine.GetCommonWork().Player;
			if( player == null ){ return false; }
			
			// The burst is queued into ATTACK, and this MOVE task removes itself.
			ExecuteAttack( localTarget );
			
			m_taskManager.Remove( tThis );
			return true; 
		}

		/*================================================*/
		/*! @brief      攻撃
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_Attacking( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Holds STATE until every queued shot, wait and target slide has finished.
			if( !m_taskManager.IsEmpty( (int)TASK_TYPE.ATTACK ) || !m_taskManager.IsEmpty( (int)TASK_TYPE.MOVE ) ){ return false; }

			m_taskManager.AddNext( (int)TASK_TYPE.STATE, StateTask_AttackCoolDown, null );
			return true;
		}
		
		/*================================================*/
		/*! @brief      攻撃クールテイム
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_AttackCoolDown( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( nExecNum == 1 )
			{
				m_animationController.Idle();
				// Hides every target, including spread ones, and resets the shared pop side to 0,
				// which never matches a computed side.
				foreach( var target in m_cannonTarget )
				{
					target.gameObject.SetActive( false );
				}
				
				m_popSide = 0;//default
			}
			
			// Stays in cool down for attackCoolDownTime seconds before idling.
			if( fExecSec < m_enemyStatus.attackCoolDownTime )
			{
				return false;
			}
			
			m_taskManager.AddNext( (int)TASK_TYPE.STATE, StateTask_Idle, null );
			return true;
		}
		
		
		/*================================================*/
		/*! @brief      死亡
		 *  @param[in]  tThis		タスクの識別ID
		 *  @param[in]  nExecNum	実行回数、初回が1
		 *  @param[in]  fExecSec	実行開始秒
		 *  @param[in]  param		特別なパラメータ
		 *  @retval     成功ならTRUE
		 */
		/*================================================*/
		private bool StateTask_Dead( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// The first run spawns the explosion, drops an item and returns false; the next run
			// destroys the cannon, so death spans two runs.
			if( nExecNum == 1 )
			{
				if( m_prefabData.prefabBlustEffect != null )
				{
					Instantiate2D( m_prefabData.prefabBlustEffect, transform.position );
				}

				// アイテムドロップ
				Item item = DropItem( false );
				if( item != null )
				{		
					// プレイヤー
					Player player = ContraGameEngine.GetCommonWork().Player;
			
					// プレイヤー位置取得
					Vector3 playerPos = Vector3.zero;
					player.GetGroundPosition( ref playerPos );
					// The drop point uses the player's ground y and z with the cannon's x, so the
					// item lands on the player's floor line below the cannon.
					playerPos.Set( transform.position.x, playerPos.y, playerPos.z );
					
					// アイテムの足元位置置き換え
                	item.Throw( item.GetPositionOnFoot( playerPos ), 2.0f, 1.0f, true );

				}

				
				return false;
			}
			
			Destroy( gameObject );
			
			return true;
		}
		
		//!< 死亡チェック
		private bool Task_DieCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( !IsDead() ){ return false; }
			
			// Clears every category, this task included, so only the death state remains.
			m_taskManager.RemoveAll();
			
			m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Dead, null ); 
			
			return true;
		}
		
		//!< 状態タスク
		private bool Task_NonStateCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 状態がなにもないとき
			if( m_taskManager.IsEmpty( (int)TASK_TYPE.STATE ) )
			{
				// With no state task left, the cannon kills itself; returning false keeps this
				// check queued.
				ControlKill( true );
			}
			
			return false;
		}

		//!< アニメチェンジ
		private bool Task_ChangeAnimation( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			return false;
		}
		
		//!< 攻撃
		private bool Task_AttackShot( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// プレイヤー
			Player player = ContraGameEngine.GetCommonWork().Player;
			if( player == null ){ return true; }
			
			AttackInfo attackInfo = null;
			// Only an AttackInfo parameter fires a bullet; any other parameter leaves the task
			// pending.
			if( tParam is AttackInfo )
			{
				attackInfo = (AttackInfo)tParam;
			}
			else{ return false; }
			
			
			// The bullet spawns at the fire point and is aimed at the target position captured
			// when the burst was queued.
			Bullet bullet = Bullet.CreateBullet
			(
				this,
				attackInfo.bulletType,
				m_enemyStatus.pivotBulletFirePoint.transform.position
			);
	
			if( bullet == null ) 
			{
				return true; 
			}
			
			bullet.Sniping( attackInfo.targetPos );
			
			// シャドウ作成
			if( bullet is NormalBullet3D )
			{
				// 3D normal bullets also draw a ground shadow from the cannon's foot to the point
				// under the target.
				NormalBullet3D normalBullet3D = (NormalBullet3D)bullet;
				normalBullet3D.CreateShadow( attackInfo.shadowStartPos , attackInfo.shadowTargetPos );
			}
			
			return true;
		}
		
		//!< 待機
		private bool Task_Wait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// tParam is unboxed as a float; ExecuteAttack passes the bullet type's burstReload
			// here.
			float					waitTime		= (float)tParam;
			
			if( fExecSec < waitTime ){ return false; }

			return true;
		}

		#endregion
	};
}
