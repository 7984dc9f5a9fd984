/*
 * An enemy walker unit whose behaviour is driven by a LORBERIA.TaskManager holding one task queue
 * per category, which Update runs every frame. Task_Initialize retries until the player exists. It
 * then binds the parts, pivots, effect prefabs and the aiming sight, and seeds the STATE,
 * DIE_CHECK and optional SUB_STATE queues. StateTask_Main rolls percentages kept in the shared
 * AiData to choose between walking, leaving and re-entering the screen, a main cannon sweep or
 * snipe, and sub cannon bursts; it queues that work into MOVE and ATTACK and re-queues itself at
 * the end. Collision callbacks add stomp attacks and damage effects, and Task_DieCheck replaces
 * everything with a staged death chain that detaches legs, launches the body, flashes, explodes
 * and destroys the objects.
 */
using LORBERIA;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Contra
{
	//
	// ATST
	//
	// 敵ユニット.
	//
	public class ATST : Enemy
	{
// クラス定義
		/// ステータスデータ
		[System.Serializable]
		public class StatusData
		{
			/// <summary>
			/// Body hit collider, found under the collision object at initialization;
			/// ExecuteRandomBlustEffect briefly enables its Collider2D to read world bounds.
			/// </summary>
			public BodyCollision body;
			/// <summary>
			/// Raised by each stomp queued from OnUnitCollisionStay2D and reset to 0 whenever
			/// StateTask_Main picks an attack, so at most two stomps run between attacks.
			/// </summary>
			public int stompContinueNum;					// 踏みつけを連続でいくら行ったか 
			/// <summary>
			/// Created as a child in Task_Initialize and moved, warned and hidden by the
			/// Task_TargetSight tasks; several tasks use it without a null check, so they rely on
			/// the cannon_focus prefab having loaded.
			/// </summary>
			public CannonTarget	    canonSight;

			/// <summary>
			/// Found under the unit pivot and re-parented to the main cannon, so it turns with the
			/// barrel.
			/// </summary>
			public GameObject		pivotMainBulletFirePoint;		// 弾を発射する地点　(メインキャノン)
			/// <summary>
			/// Left under the pivot object; when unset, GetCannonBulletFirePoint falls back to the
			/// sub cannon's own position.
			/// </summary>
			public GameObject		pivotSubBulletFirePoint;		// 弾を発射する地点　(サブキャノン)
			public GameObject		pivotCorePoint;					// コア座標
			/// <summary>
			/// Holds the PlayerDamageCollision children that Task_AttackStomp enables only during
			/// the stomp's hit window; initialization switches them off.
			/// </summary>
			public GameObject		pivotAttackPunch;			// アタックパンチ
		}

		// AIデータ
		[System.Serializable]
		public class AiData
		{
			/// <summary>
			/// When set, Task_Initialize starts the SUB_STATE loop of pilot grenade attacks.
			/// </summary>
			public bool		isPilotAttack;
			/// <summary>
			/// Lets StateTask_Main choose the snipe pattern on a 50/50 roll; without it the sweep
			/// is always used.
			/// </summary>
			public bool		isFullWeapon;

			/// <summary>
			/// Percent chance, compared with Random.Range(0,100), that StateTask_Main attacks while
			/// the unit can move. StateTask_Main raises and lowers it on this same instance with no
			/// clamp, so 0 or below means never and 100 or above means always.
			/// </summary>
			public int		stateAttackRotAi = 50;

			/// <summary>
			/// Percent chance of the main cannon once an attack is chosen and the player is level
			/// or below; each main cannon use lowers it by 20, and each sub cannon attack raises it
			/// by 10 or 20.
			/// </summary>
			public int		mainWeaponRotAi = 50;

			/// <summary>
			/// Shot count, bullets per shot and fan angle in degrees for the level sub cannon
			/// burst; the Air, Back and Walk groups below serve the upward burst, the burst while
			/// leaving the screen and the burst while walking.
			/// </summary>
			public int		attackSubCannonNum = 3;
			public int		attackSubCannonWay = 1;
			public int		attackSubCannonWayAngle = 10;
			public int		attackSubCannonAirNum = 1;
			public int		attackSubCannonAirWay = 3;
			public int		attackSubCannonAirWayAngle = 10;
			public int		attackSubCannonBackNum = 3;
			public int		attackSubCannonBackWay = 1;
			public int		attackSubCannonBackWayAngle = 10;
			public int		attackSubCannonWalkNum = 1;
			public int		attackSubCannonWalkWay = 1;
			public int		attackSubCannonWalkWayAngle = 10;

			/// <summary>
			/// Percent chance per StateTask_Sub roll that the pilot comes out and throws grenades.
			/// </summary>
			public int		pilotAttackRotAi = 50;
		}

		// 攻撃情報
		public struct AttackParam
		{
			/// <summary>
			/// Cannon part to turn and fire; when it is null, the rotate and fire tasks end at once
			/// without effect.
			/// </summary>
			public GameObject cannonObj;
			/// <summary>
			/// World-space aim; Task_RotateCannon normalizes it and flips X when the unit faces
			/// left, while Task_AttackCannon reads the barrel's actual rotation instead.
			/// </summary>
			public Vector3 cannonRotateTargetDir;
			/// <summary>
			/// Seconds Task_RotateCannon takes to reach the aim.
			/// </summary>
			public float rotateTime;
			public ContraType.BULLET_TYPE	bulltType;

			/// <summary>
			/// Bullets per shot; above 1 they fan out evenly across wayAngle degrees centred on the
			/// barrel direction.
			/// </summary>
			public int		wayNum;
			public float	wayAngle;

			/// <summary>
			/// Defaults are aim right, a 0.5 second turn, normal bullets and a single bullet;
			/// callers override the fields before queuing. Being a struct, it is copied into the
			/// boxed task parameter on each Add, so later changes only reach later Adds.
			/// </summary>
			public AttackParam( GameObject cannonObject )
			{
				cannonObj = cannonObject;
				cannonRotateTargetDir = Vector3.right;
				rotateTime = 0.5f;
				bulltType = ContraType.BULLET_TYPE.ENEMY_NORMAL;

				wayNum = 1;
				wayAngle = 10;
			}
		}

		// ターゲット移動情報
		public struct MoveParam
		{
			/// <summary>
			/// Start point, end point and duration passed to CannonTarget.Move through
			/// Task_TargetSightMove.
			/// </summary>
			public Vector3	startPos;
			public Vector3	targetPos;
			public float	moveTime;

			public MoveParam( Vector3 start, Vector3 target, float time )
			{
				startPos = start;
				targetPos = target;
				moveTime = time;
			}
		}

		/// パーツデータ.
		private class PartsData
		{
			/// <summary>
			/// Leg pieces in the interleaved order Task_Initialize builds; StateTask_Dead2 detaches
			/// them from the start of this list onward, and StateTask_Dead4 destroys all of them.
			/// </summary>
			public List<GameObject>	legs = new List<GameObject>( 20 );			// 足
			public GameObject	mainCannon;		// メインキャノン
			public GameObject	subCannon;		// サブキャノン

			public GameObject	body;			// 胴体部分
			public GameObject	hatch;			// 扉
			/// <summary>
			/// Pilot component under the body; the hatch tasks skip their animation when it is
			/// missing.
			/// </summary>
			public PilotATST	pilot;			// パイロット
		}

		/// プレハブデータ.
		private class PrefabData
		{
			/// <summary>
			/// The small blast is placed at random points during death; the large blast is used for
			/// the final explosion.
			/// </summary>
			public GameObject					prefabBlustEffect;
			public GameObject					prefabLargeBlustEffect;
			/// <summary>
			/// Large damage effects are used for the first effect and the small ones once any has
			/// started; only prefabs that actually loaded are added.
			/// </summary>
			public List<GameObject>				prefabDamageEffect = new List<GameObject>(5);
			public List<GameObject>				prefabSmallDamageEffect = new List<GameObject>(5);
		};

// 固定値
		/// タスク実行タイプ.
		private enum TASK_TYPE
		{
			/// <summary>
			/// Update runs the categories in this numeric order each frame, so STATE decisions come
			/// before MOVE and ATTACK work in the same frame; INITIALIZE runs alone until it
			/// empties.
			/// </summary>
			INITIALIZE = 0,	///< 初期化.
			SYSTEM,			///< システム.
			STATE,			///< ステート.
			SUB_STATE,			///< ステート.
			MOVE,			///< 移動.
			ATTACK,			///< 攻撃.
			SUB_ATTACK,		///< サブ攻撃.
			DAMAGE,			///< ダメージ.
			DIE_CHECK,		///< 死亡チェック.
			CHANGE_ANIM,	///< アニメーション変更.

			/// <summary>
			/// Sizes the task manager's categories and is the bound of Update's loop.
			/// </summary>
			MAX_NUM, // タスク最大数
		}

		/// <summary>
		/// Z rotation in degrees of the fully open hatch; opening ramps from 0 up to it and closing
		/// ramps back down.
		/// </summary>
		private const float		OPEN_HATCH_ANGLE = 105.0f;		// 扉が開くときの角度

// 定義

		/// 足
		public enum FOOT_STATE
		{
			FRONT = 0,
			BACK = 1
		}
// 宣言
		private LORBERIA.TaskManager		m_taskManager = new LORBERIA.TaskManager(TASK_TYPE.MAX_NUM);


		/// <summary>
		/// Serialized status; Task_Initialize overwrites the pivot, sight and body fields for
		/// whatever it finds at runtime.
		/// </summary>
		[SerializeField]
		protected StatusData		m_enemyStatus = new StatusData();


		/// <summary>
		/// Serialized AI tuning; StateTask_Main changes its probabilities in place during play and
		/// replaces it with fresh defaults when given a non-null parameter.
		/// </summary>
		[SerializeField]
		protected AiData			m_AiData = new AiData();

		/// <summary>
		/// Root of the common asset bundle from which Task_Initialize builds effect prefab paths.
		/// </summary>
		private PathFactory			m_commonBundlePath = new PathFactory("AssetBundle/Common");

		/// <summary>
		/// Taken from the graphics object in Task_Initialize; many tasks call it without a null
		/// check.
		/// </summary>
		private ATSTAnimationController	m_animationController;

		private PartsData			m_partsData = new PartsData();
		private PrefabData			m_prefabData = new PrefabData();

// 関数

// @defgroup Enemy
// @ingroup Enemy
// @{

// Constructor
		/// コンストラクタ.
		public ATST()
		{
		}

// Public
		//
		// GameObjectです.
		//
		protected override void Start()
		{
			base.Start();

			// Only initialization is queued here; the other queues are seeded by Task_Initialize
			// once the player exists.
			m_taskManager.Add( TASK_TYPE.INITIALIZE, Task_Initialize );
		}

		//
		// サーフェイスオブジェクトを更新します.
		//
		protected override void Update()
		{
			base.Update();

			// 初期化タスクが終わるまで他のタスクを進めません
			if( false == m_taskManager.IsEmpty( TASK_TYPE.INITIALIZE ))
			{
				m_taskManager.Execute( TASK_TYPE.INITIALIZE );
				return;
			}

			// Pause is checked only after the initialization step, so initialization keeps
			// retrying while paused but no other category advances.
			if( IsPause() == true )
			{
				return;
			}

			// Each category from SYSTEM up to CHANGE_ANIM is executed once per frame.
			for( int i = (int)TASK_TYPE.SYSTEM; i < (int)TASK_TYPE.MAX_NUM; ++i )
			{
				m_taskManager.Execute( (TASK_TYPE)i );
			}
		}

		public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
		{
			// Collisions before initialization are ignored, because the status and parts are not
			// bound yet.
			if ( false == IsInitialized() )
			{
				return;
			}

			base.OnUnitCollisionEnter2D( colData );

			// Touching ground sets the ground animation state; OnUnitCollisionExit2D plays the
			// fall once the ground flag clears.
			if( m_commonStatus.isGround &&
				 m_animationController != null )
			{
				m_animationController.SetStateGround();
			}

			// Only hits from a DamageCollision on the living unit's body collider lead to damage
			// effects.
			if ( (colData.myUnitCol is BodyCollision) &&
				(colData.hitUnitCol is DamageCollision) &&
				false == IsDead())
			{
				// HPに合わせてダメージを演出する.
				if (false == IsDead())
				{
					// No damage effects are added once the death state is in STATE.
					if (false == m_taskManager.IsTaskType(TASK_TYPE.STATE, StateTask_Dead))
					{
						BodyCollision body = colData.myUnitCol as BodyCollision;
						if (IsStartDamageEffectMax() == false)
						{
							// The first branch wins whenever HP is under half and no effect has
							// started, even below a quarter. Example: HP 0.2 with 0 started queues
							// one Task_Damage; a later hit at 0.2 with 1 started fails the first
							// test and queues two.
							if( body.GetHitPointPercent() < 0.50f &&
								GetStartDamageEffectNum() < 1)
							{
								m_taskManager.Add(TASK_TYPE.DAMAGE, Task_Damage);
							}
							else if (body.GetHitPointPercent() < 0.25f &&
									  GetStartDamageEffectNum() < 3)
							{
								m_taskManager.Add(TASK_TYPE.DAMAGE, Task_Damage);
								m_taskManager.Add(TASK_TYPE.DAMAGE, Task_Damage);
							}
						}
					}
				}

				return;
			}
		}

		public override void OnUnitCollisionStay2D( UnitCollisionData colData )
		{
			base.OnUnitCollisionStay2D( colData );

			if( m_commonStatus.isGround &&
				 m_animationController != null )
			{
				m_animationController.SetStateGround();
			}

			// Trigger colliders are told apart by their message string; only AttackStompRange is
			// handled here.
			if ( colData.myUnitCol is TriggerCollision )
			{

				// 踏みつけ.
				TriggerCollision col = colData.myUnitCol as TriggerCollision;
				string str = col.GetMessage();
				if( str.Equals( "AttackStompRange" ))
				{
					// 連続で踏みつけ攻撃しないようにチェック
					if( false == m_taskManager.IsTaskType( TASK_TYPE.STATE, StateTask_ManualControl ) &&
						false == m_taskManager.IsTaskType( TASK_TYPE.STATE, StateTask_AttackStomp ) &&
						false == m_taskManager.IsTaskType( TASK_TYPE.STATE, StateTask_AttackMainCannon ) &&
						false == m_taskManager.IsTaskType( TASK_TYPE.STATE, StateTask_MoveScreenOut ) &&
						false == m_taskManager.IsTaskType( TASK_TYPE.STATE, StateTask_Dead ) &&
						m_enemyStatus.stompContinueNum < 2 &&
						false == IsDead())
					{
						// The state, attack and move queues are cleared before the stomp is queued so
						// the stomp replaces whatever was underway instead of waiting behind it.
						m_taskManager.RemoveCategory( TASK_TYPE.STATE );
						m_taskManager.RemoveCategory( TASK_TYPE.ATTACK );
						m_taskManager.RemoveCategory( TASK_TYPE.MOVE );
						// Zeroing the velocity stops any slide left by a walk step that was just
						// removed.
						GetComponent<Rigidbody2D>().velocity = Vector2.zero;

						// The sight is hidden and reset first, since the cleared ATTACK queue may
						// have left it shown mid-attack; after the stomp and a 1 second pause,
						// StateTask_Main takes over again.
						m_taskManager.Add(TASK_TYPE.STATE, Task_TargetSightGraphicEnable, false);
						m_taskManager.Add(TASK_TYPE.STATE, Task_TargetSightReset);
						m_taskManager.Add(TASK_TYPE.STATE, StateTask_AttackStomp);
						m_taskManager.Add(TASK_TYPE.STATE, Task_Wait, 1.0f);
						m_taskManager.Add(TASK_TYPE.STATE, StateTask_Main );						
						
						// Counted so that the guard above blocks a third stomp until
						// StateTask_Main picks an attack and resets the count.
						m_enemyStatus.stompContinueNum++;
					}

					return;
				}
			}
		}

		public override void OnUnitCollisionExit2D( UnitCollisionData colData )
		{
			base.OnUnitCollisionExit2D( colData );

			// Leaving the ground plays the fall animation.
			if( false == m_commonStatus.isGround &&
				 m_animationController != null )
			{
				m_animationController.PlayFall();
			}
		}

		public bool IsExplosionStarted()
		{
			// True only once the chain reaches StateTask_Dead4, the explosion and fade stage, not
			// during the earlier leg and body stages.
			return m_taskManager.IsTaskType( TASK_TYPE.STATE, StateTask_Dead4 );
		}

		// 通常の歩行時間
		private void ExecuteMove( float speedRatio, int num )
		{
			// Each step is one walk animation followed by a pause of 1/speedRatio seconds; for
			// example, speedRatio 2 gives 0.5 s pauses. The steps are appended to MOVE, so callers
			// wait for MOVE to empty.
			float waitTime = 1.0f / speedRatio;
			for( int i = 0; i < num; i++ )
			{
				m_taskManager.Add( TASK_TYPE.MOVE, Task_Move, speedRatio );
				m_taskManager.Add( TASK_TYPE.MOVE, Task_Wait, waitTime );
			}
		}

		private void ExecuteNoWaitMove( float speedRatio, int num )
		{
			for( int i = 0; i < num; i++ )
			{
				// Same steps without pauses; StateTask_MoveScreenOut adds one at a time and
				// decides again after each.
				m_taskManager.Add( TASK_TYPE.MOVE, Task_Move, speedRatio );
			}
		}
		
		//
		// @brief ダメージ演出を実行します.
		//
		private void ExecuteRandomBlustEffect()
		{
			if( m_prefabData.prefabBlustEffect != null )
			{
				// The body collider is turned on just long enough to read the collision bounds and
				// then turned off; this runs during death, after all collisions were switched off.
				m_enemyStatus.body.GetComponent<Collider2D>().enabled = true;
				Rect worldBounds = GetUnitCollisionWorldBounds( false );
				m_enemyStatus.body.GetComponent<Collider2D>().enabled = false;

				float randRateX = UnityEngine.Random.Range( 0.0f, 1.0f );
				float randRateY = UnityEngine.Random.Range( 0.0f, 1.0f );

				float sizeX = worldBounds.max.x - worldBounds.min.x;
				float sizeY = worldBounds.max.y - worldBounds.min.y;

				// Picks a random point inside the bounds; for example, min (2,1), size (4,3) and
				// rates 0.5 and 0.25 give (4, 1.75).
				float effectPosX = worldBounds.min.x + ( sizeX * randRateX );
				float effectPosY = worldBounds.min.y + ( sizeY * randRateY );

				// Uses the same flash colour and first timings that StateTask_Dead3 uses on the
				// body, with a last argument of 7/60 instead of 5/60.
				SystemEffect.StartFlashEffect( gameObject, new Color( 1.0f, 0.6f, 0.6f ), 0.2f, 1, 1.0f / 60.0f * 7.0f );
				Instantiate2D( m_prefabData.prefabBlustEffect, new Vector3( effectPosX, effectPosY, 0.0f ));

			}
		}

		protected override bool ChangeCharacterDir( Vector3 dir, bool move )
		{
			// Facing also updates the animation's left/right state; a zero X leaves that state
			// unchanged.
			bool result = base.ChangeCharacterDir( dir, move );

			if( dir.x < 0.0f )
			{
				if( m_animationController != null )
				{
					m_animationController.SetStateLeft();
				}
			}
			else if( 0.0f < dir.x )
			{
				if( m_animationController != null )
				{
					m_animationController.SetStateRight();
				}
			}

			return result;
		}

		private Vector3 GetCorePoint()
		{
			if( m_enemyStatus.pivotCorePoint == null )
			{
				// 未登録時はATST本体の座標
				return transform.position;
			}

			return m_enemyStatus.pivotCorePoint.transform.position;
		}

		private Vector3 GetCannonBulletFirePoint( GameObject cannonObj )
		{
			GameObject bulletFirePointObj = null;
			// The pivot is chosen by which part was passed, and any other object returns
			// Vector3.zero. If the matching pivot is missing, the cannon's own position is used,
			// and with no cannon object the unit's position. A null argument matches the sub
			// cannon first when that part is also null.
			if( cannonObj == m_partsData.subCannon )
			{
				bulletFirePointObj = m_enemyStatus.pivotSubBulletFirePoint;
			}
			else if( cannonObj == m_partsData.mainCannon )
			{
				bulletFirePointObj = m_enemyStatus.pivotMainBulletFirePoint;
			}
			else
			{
				return Vector3.zero;
			}

			if( bulletFirePointObj == null )
			{
				if( cannonObj == null )
				{
					return transform.position;
				}
				return cannonObj.transform.position;
			}

			return bulletFirePointObj.transform.position;
		}

// @} // Enemy

		//
		// 初期化タスク
		//
		private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Returning false keeps this task in INITIALIZE, so Update retries it each frame and
			// runs nothing else until it succeeds.
			Player player = ContraGameEngine.GetCommonWork().Player;
			if( null == player ||
				false == player.IsInitialized() )
			{
				// プレイヤーが出現するまで繰り返す
				return false;
			}

			SetupComponent();	// まだ出現していない段階でComponent.Bindをしてはいけない
			
			// ただし、キャラ固有の初期パラメータだけは出現したときから初期化しておく.
			Vector3 diff = ( player.transform.position - transform.position );
			// Faces right only when the player is strictly to the right, otherwise left, even when
			// the two are level. Facing left mirrors the whole unit by negating its X scale, which
			// the cannon tasks undo by flipping the X of their directions.
			m_charaStatus.characterDir = ( 0.0 < diff.x ? Vector3.right : Vector3.left );		// プレイヤーの方向を向く
			if( m_charaStatus.characterDir.x < 0.0f )
			{
				transform.localScale = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
			}

			GameObject graphic2DObj = GetUnitGraphics2DObject();
			m_animationController = graphic2DObj.GetComponent<ATSTAnimationController>();
			// 着地するまでは空中のアニメーション
			// ただし、プレハブでステージに配置していたらisGround....
			if( m_animationController != null )
			{
				// The animation state is rebuilt from the ground flag and the facing before the
				// stand animation starts.
				m_animationController.ClearState();
				if( m_commonStatus.isGround == true )
				{
					m_animationController.SetStateGround();
				}
				if( m_charaStatus.characterDir.x < 0.0f )
				{
					m_animationController.SetStateLeft();
				}
				else
				{
					m_animationController.SetStateRight();
				}
				m_animationController.PlayStand();
			}

			// カメラロックのターゲット
			ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager();
			GameObject targetResObj = (GameObject)resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","cannon_focus" ));
			if( targetResObj != null )
			{
				// The sight is a child of the unit and stays hidden until a main cannon attack
				// shows it.
				GameObject cannonFocusEffectObj = InstantiateChild2D( targetResObj, transform.position );
				m_enemyStatus.canonSight = cannonFocusEffectObj.GetComponent<CannonTarget>();
				if( m_enemyStatus.canonSight != null )
				{
					m_enemyStatus.canonSight.SetGraphicsEnable( false );
				}
			}
			
			// パーツ
			GameObject	obj = GetUnitGraphics2DObject();
			if( obj != null )
			{
				Transform	slotTransform;

				// Parts are found by child name under the body; any that is missing stays null.
				slotTransform = obj.transform.FindChild( "enemy_04_body" );
				if( slotTransform != null )
				{
					m_partsData.body = slotTransform.gameObject;
				}

				if( slotTransform != null )
				{
					Transform	pivotSlot = null;

					pivotSlot = slotTransform.FindChild( "enemy_04_cannon" );
					if( pivotSlot != null )
					{
						m_partsData.mainCannon = pivotSlot.gameObject;
					}
					pivotSlot = slotTransform.FindChild( "enemy_04_side" );
					if( pivotSlot != null )
					{
						m_partsData.subCannon = pivotSlot.gameObject;
					}
					pivotSlot = slotTransform.FindChild( "enemy_04_hatch" );
					if( pivotSlot != null )
					{
						m_partsData.hatch = pivotSlot.gameObject;
					}
					pivotSlot = slotTransform.FindChild( "ATST_driver" );
					if( pivotSlot != null )
					{
						m_partsData.pilot = pivotSlot.gameObject.GetComponent<PilotATST>();
					}
				}

				// 足.
				Transform	foot_FrontSlot = obj.transform.FindChild( "enemy_04_leg01_f" );
				Transform	foot_BackSlot = obj.transform.FindChild( "enemy_04_leg01_b" );
				if( foot_FrontSlot != null &&
					foot_BackSlot != null )
				{
					// GetComponentsInChildren also returns the slot's own Transform first, so
					// index 0 of each array is the leg root.
					Transform[]	foot_back_childSlots = foot_BackSlot.GetComponentsInChildren<Transform>();
					Transform[]	foot_front_childSlots = foot_FrontSlot.GetComponentsInChildren<Transform>();

					int		footSlotNum = foot_back_childSlots.Length;
					if( footSlotNum < foot_front_childSlots.Length )
					{
						footSlotNum = foot_front_childSlots.Length;
					}
					// Walks from the deepest index down, adding front then back at each index, so
					// the lists interleave even when they differ in length. For example, 3 front
					// and 2 back transforms give f2, f1, b1, f0, b0, with the root slots last.
					for( int i = footSlotNum - 1 ; 0 <= i; i-- )
					{
						if( i < foot_front_childSlots.Length )
						{
							m_partsData.legs.Add( foot_front_childSlots[i].gameObject );
						}
						if( i < foot_back_childSlots.Length )
						{
							m_partsData.legs.Add( foot_back_childSlots[i].gameObject );
						}
					}
				}

			}

			// ピボット設定と関連付け
			GameObject pivotObj = GetUnitPivotObject();
			// Firing, core and punch pivots are looked up by tag name under the pivot object.
			if( pivotObj != null )
			{
				string tagSearchPrefix;
				tagSearchPrefix = ContraType.PIVOT_TAG.GetPrefixTag( "main", "[BulletFirePoint]" );
				Transform pivotSlot = pivotObj.transform.FindChild( tagSearchPrefix );
				if( pivotSlot != null )
				{
					m_enemyStatus.pivotMainBulletFirePoint = pivotSlot.gameObject;
					if( m_partsData.mainCannon != null )
					{
						// Re-parenting the main fire point to the main cannon makes it follow the
						// barrel as it rotates; the sub fire point stays where it is.
						m_enemyStatus.pivotMainBulletFirePoint.transform.parent = m_partsData.mainCannon.transform;
					}
				}

				tagSearchPrefix = ContraType.PIVOT_TAG.GetPrefixTag( "sub", "[BulletFirePoint]" );
				pivotSlot = pivotObj.transform.FindChild( tagSearchPrefix );
				if( pivotSlot != null )
				{
					m_enemyStatus.pivotSubBulletFirePoint = pivotSlot.gameObject;
				}

				tagSearchPrefix = "[CorePoint]";
				pivotSlot = pivotObj.transform.FindChild( tagSearchPrefix );
				if( pivotSlot != null )
				{
					m_enemyStatus.pivotCorePoint = pivotSlot.gameObject;
				}

				tagSearchPrefix = "[AttackPunchPoint]";
				pivotSlot = pivotObj.transform.FindChild( tagSearchPrefix );
				if( pivotSlot != null )
				{
					m_enemyStatus.pivotAttackPunch = pivotSlot.gameObject;
					PlayerDamageCollision damageCol = m_enemyStatus.pivotAttackPunch.GetComponentInChildren<PlayerDamageCollision>();
					if( damageCol != null )
					{
						// The stomp's damage collision starts off; Task_AttackStomp enables it
						// only during the hit window.
						damageCol.SetCollisionEnable( false );
					}
				}

			}


			// プレハブ
			m_prefabData.prefabBlustEffect = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","effect_blust01" )) as GameObject;
			// A failed load leaves a blast prefab null; ExecuteRandomBlustEffect then does
			// nothing, but the final explosion does not check.
			m_prefabData.prefabLargeBlustEffect = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","effect_blust03" )) as GameObject;
			GameObject prefabTemp;
			// wound_d to wound_f go to the large list and wound_a to wound_c to the small list;
			// Task_Damage picks one at random from either.
			prefabTemp = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","wound_d" )) as GameObject;
			if( prefabTemp != null )
			{
				m_prefabData.prefabDamageEffect.Add( prefabTemp );
			}
			prefabTemp = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","wound_e" )) as GameObject;
			if( prefabTemp != null )
			{
				m_prefabData.prefabDamageEffect.Add( prefabTemp );
			}
			prefabTemp = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","wound_f" )) as GameObject;
			if( prefabTemp != null )
			{
				m_prefabData.prefabDamageEffect.Add( prefabTemp );
			}

			prefabTemp = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","wound_a" )) as GameObject;
			if( prefabTemp != null )
			{
				m_prefabData.prefabSmallDamageEffect.Add( prefabTemp );
			}
			prefabTemp = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","wound_b" )) as GameObject;
			if( prefabTemp != null )
			{
				m_prefabData.prefabSmallDamageEffect.Add( prefabTemp );
			}
			prefabTemp = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect","wound_c" )) as GameObject;
			if( prefabTemp != null )
			{
				m_prefabData.prefabSmallDamageEffect.Add( prefabTemp );
			}
			


			// 本体の当たり判定
			GameObject collisionObj = GetUnitCollisionObject();
			m_enemyStatus.body = collisionObj.GetComponentInChildren<BodyCollision>();			// GetUnitCollision()だとleg_bodyなどの別の当たり判定でNGになるため

			// ダメージエフェクトの生成位置を胴体に
			SetDamageEffectPointParent( m_partsData.body );

			// メインステート
			m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main);

			// 死亡.
			m_taskManager.Add( TASK_TYPE.DIE_CHECK, Task_DieCheck );

			// サブステート
			if( m_AiData.isPilotAttack )
			{
				// The pilot loop runs only when the AI data asks for it; its SUB_STATE queue
				// advances alongside STATE.
				m_taskManager.Add( TASK_TYPE.SUB_STATE, StateTask_Sub);
			}

			// Returning true ends this task, so INITIALIZE empties and Update starts running the
			// other categories.
			InitializeFinished();

			return true;
		}

		//-------------------------------
		// ステートタスク
		//-------------------------------

		// ステート手動制御
		private bool StateTask_ManualControl( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Never finishes, so while it sits in STATE the queue behind it does not advance; the
			// stomp guard also refuses to interrupt it.
			return false;
		}

		// メインステート
		private bool StateTask_Main( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Any non-null parameter resets the AI probabilities to their defaults before
			// deciding.
			if( null != tParam )
			{
				m_AiData = new AiData();
			}
			// AiData is a class, so aiData is the same object as m_AiData, and every adjustment
			// below carries over to later decisions.
			AiData aiData = m_AiData;

			Camera gameCamera = ContraGameEngine.GetInstance().GetGameCamera();
			Vector3 viewCorePos = gameCamera.WorldToViewportPoint( GetCorePoint() );
			// Core position across the screen, measured toward the side the unit faces: 0 at the
			// edge behind it and 1 at the edge ahead. For example, facing left at viewport x 0.3
			// gives 0.7. Below 0 the core is past the rear edge.
			float relativeCoreScreenPos = ( m_charaStatus.characterDir.x < 0.0f ? ( 1.0f - viewCorePos.x ) : viewCorePos.x );								// 向いている方向から見て、どの位置にいるのか？

			// Core past the rear edge and able to move: the attack chance rises by 10, one walking
			// step follows once MOVE is empty, a walking sub cannon burst is fired meanwhile on
			// ATTACK, and then the unit decides again.
			if( relativeCoreScreenPos < 0.0f &&
				 m_isMove == true)
			{
				// プレイヤーが自分の向いている方向と反対に居る場合はその場で方向転換する
				// 待ち時間もここで設定する
				aiData.stateAttackRotAi += 10;

				m_taskManager.Add( TASK_TYPE.STATE, Task_WaitMove );
				m_taskManager.Add( TASK_TYPE.STATE, StateTask_Move );
				AttackParam paramTemp = new AttackParam( m_partsData.subCannon );
				paramTemp.bulltType = ContraType.BULLET_TYPE.ENEMY_NORMAL;
				paramTemp.rotateTime = 0.1f;
				paramTemp.wayNum = m_AiData.attackSubCannonWalkWay;
				paramTemp.wayAngle = m_AiData.attackSubCannonWalkWayAngle;
				float fireInterval = 0.1f;
				// Each walking shot aims at the player, fires and waits 0.1 s; the shot count and
				// fan come from the Walk fields.
				for( int i = 0; i < m_AiData.attackSubCannonWalkNum; i++ )
				{
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannonTargetPlayer, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, fireInterval );
				}

				m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main);

				return true;
			}
			else if( false == IsUtility.IsCharacterDirPlayer( transform.position, m_charaStatus.characterDir ) &&
					m_isMove == true)
			{
				// Not facing the player: the unit walks off the screen ahead, stays gone for 2
				// seconds, re-enters facing the other way, and then decides again.
				m_taskManager.Add( TASK_TYPE.STATE, Task_WaitMove );
				m_taskManager.Add( TASK_TYPE.STATE, StateTask_MoveScreenOut );
				m_taskManager.Add( TASK_TYPE.STATE, Task_Wait, 2.0f );
				m_taskManager.Add( TASK_TYPE.STATE, StateTask_MoveScreenIn );
				m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main );

				return true;
			}

			// 攻撃処理の決定
			float attackableScreenPos = 0.7f;		// 攻撃できる範囲
			// Attacks only while attacking is allowed and the core lies within the first 70% of
			// the screen measured from the rear edge.
			if( IsAttackEnable() == true &&
				 relativeCoreScreenPos < attackableScreenPos )
			{
				// どの攻撃を行うか
				int	rand = UnityEngine.Random.Range(0,100) ;				// 攻撃頻度 AI
				// A unit that cannot move always attacks; otherwise it attacks when the roll is
				// under stateAttackRotAi. At the default 50, a roll of 37 attacks and drops the
				// chance to 20, while a miss adds 30 further down, making it 80.
				if( m_isMove == false ||
					rand < aiData.stateAttackRotAi )
				{
					m_enemyStatus.stompContinueNum = 0;						//  連続踏みつけカウントリセット

					aiData.stateAttackRotAi -= 30;

					// 現照準位置 ープレイヤーのy座標が	高いか低いか
					Player player = ContraGameEngine.GetCommonWork().Player;
					bool bIsUp = false;
					// A player above the unit's origin gets the upward sub cannon; level or below
					// allows the main cannon.
					float diffY = player.transform.position.y - transform.position.y;
					if( 0.0f < diffY )
					{
						bIsUp = true;
					}

					float	attackDistanceRateForX = 0.5f;		// 画面全体から見た場合の初弾の攻撃距離. X軸基準で計算する
					// The main cannon needs the player level or below and the core in the rear
					// half of the screen; failing either test or the roll falls through to the
					// level sub cannon.
					if( false == bIsUp &&
						 relativeCoreScreenPos < attackDistanceRateForX )
					{
						// メインキャノン攻撃決定
						int	mainRand = UnityEngine.Random.Range(0,100) ;		// メイン攻撃決定
						if( mainRand < aiData.mainWeaponRotAi )
						{
							// A main cannon attack lowers both chances. Starting from 50 and 50,
							// after the earlier -30, stateAttackRotAi ends at -30 and
							// mainWeaponRotAi at 30; a moving unit then needs two non-attacks,
							// each adding 30, before it has any chance to attack.
							aiData.mainWeaponRotAi -= 20;
							aiData.stateAttackRotAi -= 50;

							// fullRand stays 0 without full weapon, so the sweep is always chosen;
							// with it, rolls of 50 to 99 choose the snipe.
							int fullRand = 0;
							if( m_AiData.isFullWeapon )
							{
								fullRand = UnityEngine.Random.Range( 0, 100 );		// フルウェポンフラグ
							}
							if( fullRand < 50 )
							{
								
								// メインキャノン
								m_taskManager.Add( TASK_TYPE.STATE, Task_Wait, 0.5f );
								// After a 0.5 s pause, a 10-shot sweep across the ground toward
								// the far edge.
								m_taskManager.Add( TASK_TYPE.STATE, StateTask_AttackMainCannon, 10 );			// 画面を左から右になぞるように撃つ
								m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main );
							}
							else
							{
								// メインキャノン（フルウェポン）
								m_taskManager.Add( TASK_TYPE.STATE, Task_Wait, 0.5f );
								m_taskManager.Add( TASK_TYPE.STATE, StateTask_AttackMainCannonSnipe , 2);		// 連続して二回撃つ
								m_taskManager.Add( TASK_TYPE.STATE, StateTask_AttackMainCannonSnipe , 2);		// 連続して二回撃つ
								AttackParam paramTemp = new AttackParam( m_partsData.mainCannon );
								paramTemp.cannonRotateTargetDir = GetCharacterDir();
								// After the two 2-shot snipes, the main cannon turns back to the
								// facing direction.
								m_taskManager.Add( TASK_TYPE.STATE, Task_RotateCannon, paramTemp );

								m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main );
							}
							return true;
						}
					}

					// The upward burst raises the main cannon chance by 10 and the level burst
					// raises it by 20.
					if( bIsUp )
					{
						// サブキャノン攻撃距離が高い時の攻撃回数調整
						aiData.mainWeaponRotAi += 10;
						
						// サブキャノン
						m_taskManager.Add( TASK_TYPE.STATE, Task_Wait,0.5f );
						m_taskManager.Add( TASK_TYPE.STATE, StateTask_AttackSubCannonAir , m_AiData.attackSubCannonAirNum);
						m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main );
					}
					else
					{
						// サブキャノン攻撃距離が近い時の攻撃回数調整
						aiData.mainWeaponRotAi += 20;

						// サブキャノン
						m_taskManager.Add( TASK_TYPE.STATE, Task_Wait,0.5f );
						m_taskManager.Add( TASK_TYPE.STATE, StateTask_AttackSubCannon, m_AiData.attackSubCannonNum );
						m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main );
					}
					return true;
				}
				
			}

			// 攻撃しなかった場合は少し移動してから再度行う
			if( m_isMove == true )
			{
				// No attack: the chance rises by 30, one walking step follows once MOVE is empty,
				// and then the unit decides again. A unit that cannot move and did not attack
				// returns false, so this task runs again next frame.
				aiData.stateAttackRotAi += 30;

				m_taskManager.Add( TASK_TYPE.STATE, Task_WaitMove );
				m_taskManager.Add( TASK_TYPE.STATE, StateTask_Move );
				m_taskManager.Add( TASK_TYPE.STATE, StateTask_Main );

				return true;
			}
			return false;
		}

		private bool StateTask_Sub( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// A roll under pilotAttackRotAi queues the pilot sequence and a further StateTask_Sub.
			// In every case, a 3 second wait and another StateTask_Sub are appended after that.
			int	subRand = UnityEngine.Random.Range(0,100) ;		// サブ攻撃.
			if(  subRand < m_AiData.pilotAttackRotAi )
			{
				m_taskManager.Add( TASK_TYPE.SUB_STATE, Task_Wait, 0.5f );
				m_taskManager.Add( TASK_TYPE.SUB_STATE, StateTask_AttackPilot );
				m_taskManager.Add( TASK_TYPE.SUB_STATE, StateTask_Sub );
			}

			float WaitTime = 3;
			m_taskManager.Add( TASK_TYPE.SUB_STATE, Task_Wait, WaitTime );
			m_taskManager.Add( TASK_TYPE.SUB_STATE, StateTask_Sub );

			return true;
		}

		// 移動をランダムで行います
		private bool StateTask_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// On its first run it ends at once if a walk is already queued; otherwise it queues
			// tParam steps (default 1) at normal speed. After that it waits for MOVE to empty.
			if( nExecNum == 1 )
			{
				// 移動中の場合は終了
				if( false == m_taskManager.IsEmpty( TASK_TYPE.MOVE ) )
				{
					return true;
				}
				int moveLengthFirstRate = 1;
				if( tParam != null )
				{
					moveLengthFirstRate = (int)tParam;
				}
				float speedRate = 1.0f;
				ExecuteMove( speedRate, moveLengthFirstRate );
				return false;
			}

			if( false == m_taskManager.IsEmpty( TASK_TYPE.MOVE ) )
			{
				return false;
			}
			return true;
		}

		private bool StateTask_MoveScreenOut( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Each step must finish before the next decision is made.
			if( false == m_taskManager.IsEmpty( TASK_TYPE.MOVE ) )
			{
				return false;
			}

			Camera gameCamera = ContraGameEngine.GetInstance().GetGameCamera();
			Vector3 viewCorePos = gameCamera.WorldToViewportPoint( GetCorePoint() );
			float relativeCoreScreenPos = ( m_charaStatus.characterDir.x < 0.0f ? ( 1.0f - viewCorePos.x ) : viewCorePos.x );								// 向いている方向から見て、どの位置にいるのか？

			// 画面から出るまで移動する.
			if( m_taskManager.IsEmpty( TASK_TYPE.MOVE ) )
			{
				// Once the core is past the edge ahead, the unit is hidden, loses its collisions
				// and becomes kinematic. This task then ends, so STATE moves on to the wait and
				// StateTask_MoveScreenIn.
				if( 1.0f < relativeCoreScreenPos )
				{
					// 処理打ち切りで移動無し
					SetGraphicsEnable(false);

					SetAllCollisionEnable( false );
					GetComponent<Rigidbody2D>().isKinematic = true;

					// 攻撃もない
					return true;
				}

				// 数回移動分実行
				{
					// ここは画面から出るまでずっと行う処理なので、1回分の処理になんと待ち時間を付けばよい。
					float speedRate = 2.0f;
					// One double-speed step without a pause; this task decides again after MOVE
					// empties.
					ExecuteNoWaitMove( speedRate, 1 );				// 移動開始
				}

				{
					// 攻撃処理
					int AttackCounter = 0;
					// The step counter lives in this task's local data and starts at 0; the back
					// burst fires on even counts, that is on the 1st, 3rd and 5th steps.
					object localData = m_taskManager.GetLocalData( tThis );
					if( null == localData )
					{
						m_taskManager.SetLocalData( tThis, 0 );
					}
					else
					{
						AttackCounter = (int)localData;
					}
					if( ( AttackCounter % 2 ) == 0 )
					{
						AttackParam paramTmp = new AttackParam( m_partsData.subCannon );
						paramTmp.bulltType = ContraType.BULLET_TYPE.ENEMY_NORMAL;
						paramTmp.rotateTime = 0.1f;
						paramTmp.wayNum = m_AiData.attackSubCannonBackWay;
						paramTmp.wayAngle = m_AiData.attackSubCannonBackWayAngle;
						float fireInterval = 0.1f;
						for( int i = 0; i < m_AiData.attackSubCannonBackNum; i++ )
						{
							m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannonTargetPlayer, paramTmp );
							m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTmp );
							m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, fireInterval );
						}
					}
					m_taskManager.SetLocalData( tThis, AttackCounter + 1 );
				}
			}
			return false;
		}

		private bool StateTask_MoveScreenIn( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 移動中の場合は終了
			if( false == m_taskManager.IsEmpty( TASK_TYPE.MOVE ) )
			{
				// Waits for any queued step to end.
				return false;
			}

			Vector3 baseCorePos = GetCorePoint();
			Camera gameCamera = ContraGameEngine.GetInstance().GetGameCamera();
			Vector3 viewCorePos = gameCamera.WorldToViewportPoint( baseCorePos );
			// Measured before the first-run repositioning below; later runs measure after it.
			float relativeCoreScreenPos = ( m_charaStatus.characterDir.x < 0.0f ? ( 1.0f - viewCorePos.x ) : viewCorePos.x );								// 向いている方向から見て、どの位置にいるのか？

			// On the first run, the unit is placed so that its core sits on the screen edge of its
			// current facing side, then shown, given its collisions and physics back, and turned
			// around to walk in. For example, facing left puts the core at viewport x 0, and the
			// unit then faces right.
			if( nExecNum == 1 )
			{
				// 移動の速さを元に戻す
				m_animationController.SetEnable(false);

				// 出現位置を戻す
				float entryScreenPos = ( m_charaStatus.characterDir.x < 0.0f ? 0.0f: 1.0f );
				Vector3 entryCorePos = gameCamera.ViewportToWorldPoint(new Vector3(entryScreenPos, transform.position.y, transform.position.z));
				float diffX = transform.position.x - baseCorePos.x;
				// diffX keeps the offset between the unit origin and its core, so the core rather
				// than the origin lands on the edge.
				transform.position = new Vector3( entryCorePos.x + diffX, transform.position.y, transform.position.z );

				SetGraphicsEnable(true);

				SetAllCollisionEnable( true );
				GetComponent<Rigidbody2D>().isKinematic = false;

				// ホントはランダムの方がよい
				ChangeCharacterDir( -m_charaStatus.characterDir, true );

				return false;
			}

			// Animation is enabled again on the second run, after the repositioning has taken
			// effect.
			if( nExecNum == 2 )
			{
				// 動いた位置でアニメーションさせたい
				m_animationController.SetEnable( true );
			}

			// 移動中の場合は終了
			if( m_taskManager.IsEmpty( TASK_TYPE.MOVE ) )
			{
				// たまに出て行った方向と同じ方向を向いて出てくる時があるので、そのチェック
				if( 0.0f < relativeCoreScreenPos )
				{
					return true;
				}
				float speedRate = 1.0f;
				ExecuteMove( speedRate, 1 );

				// サブキャノン
				AttackParam paramTemp = new AttackParam( m_partsData.subCannon );
				paramTemp.bulltType = ContraType.BULLET_TYPE.ENEMY_NORMAL;
				paramTemp.rotateTime = 0.1f;
				paramTemp.wayNum = m_AiData.attackSubCannonWalkWay;
				float fireInterval = 0.1f;
				for( int i = 0; i < m_AiData.attackSubCannonWalkNum; i++ )
				{
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannonTargetPlayer, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, fireInterval );
				}

			}

			return false;
		}


		private bool StateTask_AttackMainCannon( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )		// 互い違いに攻撃
		{
			// The first run queues the whole sweep into ATTACK; every run then waits for ATTACK to
			// empty.
			if( nExecNum == 1 )
			{
				int nShotNum = 1;
				if( tParam != null )
				{
					nShotNum = (int)tParam;
				}

				// メインキャノン
				AttackParam paramTemp = new AttackParam( m_partsData.mainCannon );
				paramTemp.bulltType = ContraType.BULLET_TYPE.ENEMY_EXPLOSION_BULLET;
				paramTemp.rotateTime = 0.5f;
				paramTemp.cannonRotateTargetDir = Vector3.down;

				Vector3 cannonFirePoint = GetCannonBulletFirePoint( paramTemp.cannonObj );
				Vector3 cannonCenter = cannonFirePoint;
				if( paramTemp.cannonObj != null )
				{
					cannonCenter = paramTemp.cannonObj.transform.position;
				}
				Player player = ContraGameEngine.GetCommonWork().Player;		// プレイヤー
				// The sight starts on the ground one unit behind the cannon, opposite the facing
				// direction, at the player's depth minus 5.
				float	sightOffse = (-m_charaStatus.characterDir.x) * 1.0f;		// キャノンの照準の距離
				Vector3 fireStartGround = Vector3.zero;
				GetGroundPosition( ref fireStartGround, 0.0f );
				fireStartGround.Set( cannonCenter.x + sightOffse, fireStartGround.y, player.transform.position.z - 5.0f );

				m_enemyStatus.canonSight.SetGraphicsEnable( true );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_PlaySound, SoundDefine.LabelString.CT_SE_AT_READY );
				// Task_TargetSightMove only starts the movement and then ends, so the cannon turns
				// down over 0.5 s while the sight travels; Task_WaitTargetSightMove then holds
				// ATTACK until the sight arrives.
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_TargetSightMove, new MoveParam( cannonCenter, fireStartGround, paramTemp.rotateTime) );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannon, paramTemp );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_WaitTargetSightMove );

				float waitTime = 0.1f;

				// カメラの画面左右をセットする
				Camera gameCamera = ContraGameEngine.GetInstance().GetGameCamera();
				Vector3 fireEndGround = Vector3.zero;
				// The end point is just past the screen edge ahead, with waitTime's 0.1 used as a
				// viewport margin: -0.1 facing left, 1.1 facing right. Only its X is kept.
				if( m_charaStatus.characterDir.x < 0.0f )
				{
					fireEndGround = gameCamera.ViewportToWorldPoint( new Vector3(0.0f - waitTime, 0.0f, 0.0f ));
				}
				else
				{
					fireEndGround = gameCamera.ViewportToWorldPoint( new Vector3(1.0f + waitTime, 0.0f, 0.0f ));
				}
				fireEndGround.Set( fireEndGround.x, fireStartGround.y, fireStartGround.z );

				float lockOnTime = 0.5f;
				float mainCannonSightMovingTime = 1.0f;
				// Timing: 0.5 s, lock-on sound and warning, 0.5 s, a 1 s sight sweep to the end
				// point, the sight hidden, then 0.3 s before the first shot.
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, lockOnTime );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_PlaySound, SoundDefine.LabelString.CT_SE_AT_LOCKON );

				m_taskManager.Add( TASK_TYPE.ATTACK, Task_TargetSightWarning );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, lockOnTime );

				m_taskManager.Add( TASK_TYPE.ATTACK, Task_TargetSightMove, new MoveParam( fireStartGround, fireEndGround, mainCannonSightMovingTime ));
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_WaitTargetSightMove );

				m_taskManager.Add( TASK_TYPE.ATTACK, Task_TargetSightGraphicEnable, false );

				float fireFirstTime = 0.3f;
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, fireFirstTime );

				// カノン攻撃座標を計算
				float moveLength = fireEndGround.x - fireStartGround.x;
				// Shots land at equal steps beyond the start, with the last exactly on the end
				// point. For example, start x 2, end x 12 and 10 shots give a step of 1 and
				// impacts at x 3 through 12.
				float moveStep = moveLength / nShotNum;
				for( int i = 1; i <= nShotNum; i++ )
				{
					paramTemp.rotateTime = 0.1f;

					// 座標を取得
					float BulletFirePoint = fireStartGround.x + ( moveStep * i );
					Vector3 targetPos = new Vector3( BulletFirePoint, fireStartGround.y, fireStartGround.z );

					// 弾着点までの角度を求める
					paramTemp.cannonRotateTargetDir = targetPos - cannonFirePoint;

					// Because AttackParam is a struct, each pair of Adds keeps this pass's target,
					// so every queued shot aims at its own point.
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannon, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTemp );
				}

				// Finally the cannon turns back to the facing direction over 0.3 s, and the attack
				// ends after one more second.
				paramTemp.rotateTime = 0.3f;
				paramTemp.cannonRotateTargetDir = GetCharacterDir();
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannon, paramTemp );

				float backTime = 1.0f;
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, backTime );
			}

			// メインキャノンの砲撃タスクが終わればOK
			if( false == m_taskManager.IsEmpty( TASK_TYPE.ATTACK ) )
			{
				return false;
			}

			return true;
		}

		private bool StateTask_AttackMainCannonSnipe( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )			// 同じ場所に二連攻撃
		{
			if( nExecNum == 1 )
			{
				int nShotNum = 1;
				if( tParam != null )
				{
					nShotNum = (int)tParam;
				}

				AttackParam paramTemp = new AttackParam( m_partsData.mainCannon );
				paramTemp.bulltType = ContraType.BULLET_TYPE.ENEMY_EXPLOSION_BULLET;
				paramTemp.rotateTime = 0.2f;

				// メインキャノン
				Vector3 cannonCenter = paramTemp.cannonObj.transform.position;		
				Player	player = ContraGameEngine.GetCommonWork().Player;		// プレイヤー
				if( null == player )
				{
					return true;
				}
				Vector3 fireStartGround = Vector3.zero;
				GetGroundPosition( ref fireStartGround, 0.0f );

				// Aims at the ground under the player's X as it is when the attack is queued, so
				// every shot of this snipe hits that same point.
				fireStartGround.Set( player.transform.position.x, fireStartGround.y, player.transform.position.z - 5.0f );

				// キャノンを向はせて置く
				paramTemp.cannonRotateTargetDir = fireStartGround - cannonCenter;

				float sightOffse = m_charaStatus.characterDir.x * 1.0f;		// キャノンの照準の距離
				// The sight slides in over 0.2 s from one unit rearward and one unit above the
				// target while the cannon turns.
				Vector3 sightPos = new Vector3( fireStartGround.x - sightOffse, fireStartGround.y + 1.0f, fireStartGround.z );

				m_enemyStatus.canonSight.SetGraphicsEnable( true );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_PlaySound, SoundDefine.LabelString.CT_SE_AT_READY );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_TargetSightMove, new MoveParam( sightPos, fireStartGround, paramTemp.rotateTime) );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannon, paramTemp );

				m_taskManager.Add( TASK_TYPE.ATTACK, Task_WaitTargetSightMove );

				float waitCannon = 0.25f;
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, waitCannon );

				float lockOnTime = 0.25f;
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_PlaySound, SoundDefine.LabelString.CT_SE_AT_LOCKON );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_TargetSightWarning );
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, lockOnTime );

				float fireInterval = 0.15f;
				// nShotNum shots 0.15 s apart at the same aim; then the sight is hidden and 1 s
				// passes before the state can end.
				for( int i = 0; i < nShotNum; i++ )
				{
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, fireInterval );
				}

				m_taskManager.Add( TASK_TYPE.ATTACK, Task_TargetSightGraphicEnable, false );

				float lockOn_2Time = 1.0f;
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, lockOn_2Time );
			}

			// メインキャノンの砲撃タスクが終わればOK
			if( false == m_taskManager.IsEmpty( TASK_TYPE.ATTACK ) )
			{
				return false;
			}

			return true;
		}

		private bool StateTask_AttackSubCannon( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )		// 普通に攻撃します.
		{
			if( nExecNum == 1 )
			{
				int nShotNum = 1;
				if( tParam != null )
				{
					nShotNum = (int)tParam;
				}

				{
					AttackParam paramTemp = new AttackParam( m_partsData.subCannon );
					paramTemp.bulltType = ContraType.BULLET_TYPE.ENEMY_NORMAL;
					paramTemp.rotateTime = 0.5f;
					paramTemp.wayNum = m_AiData.attackSubCannonWay;
					paramTemp.wayAngle = m_AiData.attackSubCannonWayAngle;

					// 普通のサブキャノン
					float unchYield = 0.5f;
					float shotWaitTime = 0.3f;
					// The loop queues nShotNum - 1 quick shots, each being 0.3 s, a fresh aim at
					// the player, 0.5 s and fire. The final shot below waits 1 s before aiming and
					// 1.5 s after. For example, 3 gives two quick shots plus the final one, and 1
					// gives only the final one.
					for( int i = 1; i < nShotNum; i++ )
					{
						// 一発目はタスク全体の管理で待つ
						m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, shotWaitTime );
						// Task_RotateCannonTargetPlayer inserts the actual rotation right behind
						// itself, so each aim uses the player's position at that moment.
						m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannonTargetPlayer, paramTemp );
						m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, unchYield );
						m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTemp );
					}

					float lockOnTime = 1.0f;
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, lockOnTime );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannonTargetPlayer, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, unchYield );

					m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTemp );

					float lockOn_2Time = 1.5f;
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, lockOn_2Time );
				}

			}

			// サブキャノンの砲撃タスクが終わればOK
			if( false == m_taskManager.IsEmpty( TASK_TYPE.ATTACK ) )
			{
				return false;
			}

			return true;
		}

		// 普通に攻撃します.
		private bool StateTask_AttackSubCannonAir( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( nExecNum == 1 )
			{
				int nShotNum = 1;
				if( tParam != null )
				{
					nShotNum = (int)tParam;
				}

				Player player = ContraGameEngine.GetCommonWork().Player;		// プレイヤー
				// A null parameter ends the task at once, so callers must pass the shot count.
				if( null == player ||
					null == tParam )
				{
					return true;
				}
				AttackParam paramTemp = new AttackParam( m_partsData.subCannon );
				paramTemp.bulltType = ContraType.BULLET_TYPE.ENEMY_NORMAL;
				paramTemp.rotateTime = 0.5f;
				paramTemp.wayNum = m_AiData.attackSubCannonAirWay;
				paramTemp.wayAngle = m_AiData.attackSubCannonAirWayAngle;

				// 普通にプレイヤーのいる方向へ攻撃
				Vector3 posCannonBulletFirePoint = GetCannonBulletFirePoint( paramTemp.cannonObj );
				// The direction is fixed when the attack is queued, and a downward aim is
				// flattened to level, so this burst never fires below horizontal.
				paramTemp.cannonRotateTargetDir = player.GetAttackTargetPoint() - posCannonBulletFirePoint;
				if( paramTemp.cannonRotateTargetDir.y < 0.0f )
				{
					paramTemp.cannonRotateTargetDir = new Vector3( paramTemp.cannonRotateTargetDir.x, 0.0f, paramTemp.cannonRotateTargetDir.z );
				}

				// 普通のサブキャノン
				float shotYield = 0.5f;
				float shotWaitTime = 0.3f;
				for( int i = 0; i < nShotNum; i++ )
				{
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, shotWaitTime );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_RotateCannon, paramTemp );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, shotYield );
					m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackCannon, paramTemp );
				}

				float lockOn_2Time = 1.5f;
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_Wait, lockOn_2Time );
			}

			// サブキャノンの砲撃タスクが終わればOK
			if( false == m_taskManager.IsEmpty( TASK_TYPE.ATTACK ) )
			{
				return false;
			}

			return true;
		}

		// 踏みつけ攻撃.
		private bool StateTask_AttackStomp( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( nExecNum == 1 )
			{
				// Only queues the stomp into ATTACK; the state then waits for ATTACK to empty.
				m_taskManager.Add( TASK_TYPE.ATTACK, Task_AttackStomp );
			}

			// 踏みつけ攻撃のタスクが終わればOK
			if( false == m_taskManager.IsEmpty( TASK_TYPE.ATTACK ) )
			{
				return false;
			}

			return true;
		}

		// パイロット攻撃
		private bool StateTask_AttackPilot( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( nExecNum == 1 )
			{
				int nBombCount = 1;

				// More grenades once damage effects have started: 1 with none, 2 from one started,
				// 3 from three started.
				if ( 3 <= GetStartDamageEffectNum() )
				{
					nBombCount = 3;
				}
				else if ( 1 <= GetStartDamageEffectNum() )
				{
					nBombCount = 2;
				}

				// The SUB_ATTACK sequence is: open the hatch over 0.5 s, pilot in, 0.8 s,
				// grenades, pilot out, close the hatch over 0.5 s. This state waits until that
				// queue empties.
				m_taskManager.Add( TASK_TYPE.SUB_ATTACK, Task_OpenHatch, 0.5f );
				m_taskManager.Add( TASK_TYPE.SUB_ATTACK, Task_EntryPilot, 0.5f );
				m_taskManager.Add( TASK_TYPE.SUB_ATTACK, Task_Wait, 0.8f );
				m_taskManager.Add( TASK_TYPE.SUB_ATTACK, Task_AttackPilotGrenade, nBombCount );

				m_taskManager.Add( TASK_TYPE.SUB_ATTACK, Task_HidePilot, 0.5f );
				m_taskManager.Add( TASK_TYPE.SUB_ATTACK, Task_CloseHatch, 0.5f );
			}

			// パイロット攻撃のタスクが終わればOK
			if( false == m_taskManager.IsEmpty( TASK_TYPE.SUB_ATTACK ) )
			{
				return false;
			}

			return true;
		}

		//
		// @brief ダメージ演出
		//
		private bool Task_Damage( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// A dead unit skips the effect.
			if ( IsDead() )
			{
				return true;
			}

			if( nExecNum == 1 )
			{
				// The first effect comes from the large list, and later effects from the small
				// list once any has started.
				if( 1 <= GetStartDamageEffectNum() )
				{
					int index = UnityEngine.Random.Range( 0, m_prefabData.prefabSmallDamageEffect.Count );
					ExecuteDamageEffect( m_prefabData.prefabSmallDamageEffect[ index ]);
				}
				else
				{
					int index = UnityEngine.Random.Range( 0, m_prefabData.prefabDamageEffect.Count );
					ExecuteDamageEffect( m_prefabData.prefabDamageEffect[ index ]);
				}
			}

			return true;
		}


	// ステートタスク	
		// 死亡.
		private bool StateTask_Dead( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// The first run freezes the unit: sight hidden, animation stopped, velocity zeroed and
			// body made kinematic, collisions off, and the pilot told to die.
			if( nExecNum == 1 )
			{
				m_enemyStatus.canonSight.SetGraphicsEnable( false );

				// キー入力制御
				m_animationController.SetEnable(false);

				// 徐々に落下
				GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				GetComponent<Rigidbody2D>().isKinematic = true;

				// パイロットとの当たり判定時に落下しないように
				SetAllCollisionEnable( false );

				if(  m_partsData.pilot != null )
				{
					m_partsData.pilot.ControlKill( false );
				}
			}

			int effectCycle = 15;
			// nExecNum counts runs, so a blast appears on every 15th frame rather than at a fixed
			// time interval.
			if( nExecNum % effectCycle == 0 )
			{
				ExecuteRandomBlustEffect();
			}

			float stateTime = 3.0f;
			// After 3 seconds the leg stage is queued.
			if( fExecSec < stateTime )
			{
				return false;
			}
	
			m_taskManager.Add( TASK_TYPE.STATE, StateTask_Dead2 );
			return true;
		}

		private bool StateTask_Dead2( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			int	effectCycle = 15;
			if( nExecNum % effectCycle == 0 )		// エフェクト
			{
				ExecuteRandomBlustEffect();
			}

			// 内部状態（何番目の足が消えるか
			int nCounter = 0;
			object localData = m_taskManager.GetLocalData( tThis );
			if( null == localData )
			{
				m_taskManager.SetLocalData( tThis, 1 );
				nCounter = 1;
			}
			else
			{
				nCounter = (int)localData;
			}

			int legDestroyCycle = 15;

			GameObject ground = ContraGameEngine.GetInstance().GetTopGameObject();
			// The leg for nCounter detaches on run 15 × nCounter. With 5 legs, legs 1 to 4 go on
			// runs 15, 30, 45 and 60; on run 75 the fifth leg goes, and that same run launches the
			// body below.
			if( nExecNum == legDestroyCycle * nCounter )
			{
				// 足を分離
				GameObject legObj = m_partsData.legs[nCounter - 1];
				Vector3 pTmp = transform.localScale;
				Vector3 pTmp2 = legObj.transform.localScale;
				Vector3 pTmp3 = legObj.transform.rotation.eulerAngles;
				legObj.transform.parent = ground.transform;
				// Scale is multiplied by the unit's scale, and the Z rotation by its X scale, so a
				// leg of a unit mirrored with X scale -1 stays mirrored after leaving the
				// hierarchy.
				legObj.transform.localScale = new Vector3( pTmp2.x * pTmp.x , pTmp2.y * pTmp.y, pTmp2.z * pTmp.z );
				legObj.transform.localRotation = Quaternion.Euler( new Vector3( pTmp3.x , pTmp3.y,  pTmp.x * pTmp3.z ));


				// A leg without its own Rigidbody2D gets one with a random torque between -50 and
				// 50, so it falls and tumbles.
				if( null == legObj.GetComponent<Rigidbody2D>())
				{
					legObj.AddComponent<Rigidbody2D>();
					legObj.GetComponent<Rigidbody2D>().AddTorque( UnityEngine.Random.Range( -50.0f, 50.0f ) );
				}

				m_taskManager.SetLocalData( tThis, nCounter + 1 );
			}

			// 最後の足を生成したら、本体の生成もする
			if( nCounter < m_partsData.legs.Count )
			{
				// Until the counter reaches the leg count, runs between detachments only wait.
				return false;
			}

			// 飛ばす
			if( nExecNum == legDestroyCycle * nCounter )
			{
				// 足はバラバラ飛んで行ったので
				GroundInpactSound resObj = GameUnit.CreateEmptyGameUnit<GroundInpactSound>( "ATST_Body_Only", ground.transform );		// ATST
				// The body moves into a new unit under the top game object and gets an upward push
				// of 150, so it flies up on its own after the legs.
				resObj.transform.position = m_partsData.body.transform.position;
				resObj.SetMainSound( SoundDefine.LabelString.CT_SE_AT_ATTACK );

				// 位置は下の方がよいのかも
				resObj.transform.position = m_partsData.body.transform.position;
				m_partsData.body.transform.parent = resObj.GetUnitGraphics2DObject().transform;

				// 体部分を飛ばす. ( まっすぐ)
				Rigidbody2D rb2d = resObj.gameObject.AddComponent<Rigidbody2D>();
				rb2d.AddForce( Vector2.up * 150.0f );

				// 序で、体部分に当たり判定を作成し、コリジョンを設定
				// なんか知らんが、このオブジェクトにないと判定が取得しにくい
				// プレハブで作成のが正しい
				GameObject collisionObj = resObj.GetUnitCollisionObject();
				// A box collider the size of the body graphics lets the flying body land; it is
				// kept from colliding with the player and with every existing AirGroundCollision
				// unit.
				GameObject	groundCol = new GameObject( "groundCollision" );
				groundCol.transform.parent = collisionObj.transform;
				groundCol.AddComponent<NormalCollision>();
				BoxCollider2D boxCol = groundCol.AddComponent<BoxCollider2D>();

				Rect worldBounds = resObj.GetUnitGraphics2DWorldBounds( false );
				boxCol.size = worldBounds.size;
				groundCol.transform.position = new Vector3( worldBounds.center.x, worldBounds.center.y, 0.0f );

				// プレイヤーとの当たり判定off
				Player playerObj = ContraGameEngine.GetCommonWork().Player;
				playerObj.SetSwitchCollisionEnable( boxCol, false );

				// エアグラウンドの当たり判定オフ
				UnitContainer unitContainer = ContraGameEngine.GetCommonWork().UnitContainer;
				IList<GameUnit> checkList = unitContainer.GetTypeList( ContraType.UNIT_TYPE.COLLISION );

				foreach( GameUnit objCheck in checkList )
				{
					if( objCheck is AirGroundCollision == false )
					{
						continue;
					}

					// すでに生成済みの航空機
					objCheck.SetSwitchCollisionEnable( boxCol, false );
				}

				// 次状態に移行
				m_taskManager.SetLocalData( tThis, nCounter + 1 );
				m_taskManager.Add( TASK_TYPE.STATE, StateTask_Dead3 );

				return true;
			}

			return false;
		}

		private bool StateTask_Dead3( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float deathTime = 1.2f;
			// The body stays still for 1.2 s, then flashes for 0.8 s with a new flash started
			// whenever none is running, and then the explosion stage is queued.
			if( fExecSec < deathTime )
			{
				return false;
			}

			float flashTime = 0.8f;
			if( fExecSec < deathTime + flashTime )
			{
				// 明滅させる
				if( false == SystemEffect.IsEffect<FlashEffect>( m_partsData.body ))
				{
					SystemEffect.StartFlashEffect( m_partsData.body , new Color( 1.0f, 0.6f, 0.6f ), 0.2f, 1, 1.0f / 60.0f * 5.0f );
				}
				return false;
			}


			m_taskManager.Add( TASK_TYPE.STATE, StateTask_Dead4 );
			return true;
		}		

		private bool StateTask_Dead4( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// The first run places the large blast at the body sprite's centre, fades the body out
			// over 0.5 s and shakes the camera.
			if( nExecNum == 1 )
			{
				// 爆発
				SpriteRenderer spriteRender = m_partsData.body.GetComponentInChildren<SpriteRenderer>();
				Bounds bodySpriteBounds = Garvetra.SwfcContra.SwfcUtility.SpriteRendererUtility.GetBounds( spriteRender );
				Instantiate2D( m_prefabData.prefabLargeBlustEffect, bodySpriteBounds.center );

				// 暗転
				SystemEffect.StartFadeEffect( m_partsData.body , FadeEffect.FADE_TYPE.FADE_OUT, 0.5f );

				// カメラ
				SystemEffect.StartCameraShakeEffect( CameraShakeEffect.SHAKE_TYPE.RANDOM, 2.0f, 0.5f, 10 );
			}

			// 明滅チェックは参照渡しでも、キチンと値が反映されていないので、ここで再度参照しなおさなければいけない
			if( SystemEffect.IsEffect<FadeEffect>( m_partsData.body ))
			{
				// Waits until the fade on the body has ended.
				return false;
			}


			// アイテム処理
			DropItem( true );

			// 足を破壊
			foreach( GameObject leg in m_partsData.legs )
			{
				// Legs and body were re-parented away from the unit, so each is destroyed
				// separately before the unit itself.
				Destroy( leg );
			}
			Destroy( m_partsData.body );

			// 本体を破壊
			Destroy( gameObject );

			return true;
		}

	// 独自
		/// 死亡チェック.
		private bool Task_DieCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Polls every frame in DIE_CHECK until the unit is dead.
			if ( IsDead() == false)
			{
				return false;
			}

			// Clearing every category first stops attacks, moves, pilot actions and pending damage
			// effects, so the death chain runs alone on STATE.
			m_taskManager.RemoveAll();
			m_taskManager.Add( TASK_TYPE.STATE, StateTask_Dead );

			return true;
		}

	// 共通
		//
		// @brief Wait.
		//
		private bool Task_Wait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// tParam must be a boxed float, such as 1.0f, because unboxing to float fails for any
			// other numeric type. The task ends once that many seconds have passed since it
			// started.
			float fWaitTime = (float)tParam;
			if( fExecSec < fWaitTime )
			{
				return false;
			}
			return true;
		}
		
		//
		// @brief 移動が終わるまでウェイト
		//
		private bool Task_WaitMove( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( m_taskManager.IsEmpty( TASK_TYPE.MOVE ) == false )
			{
				return false;
			}
			return true;
		}

		// 照準が動き終わるまで待つ
		private bool Task_WaitTargetSightMove( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( m_enemyStatus.canonSight.IsMoving() )
			{
				return false;
			}
			return true;
		}

		// 照準（赤）の表示
		private bool Task_TargetSightWarning( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float speedRate = 1.0f;
			if( tParam != null )
			{
				speedRate = (float)tParam;
			}
			m_enemyStatus.canonSight.SetWarning(speedRate);
			return true;
		}

		// 照準を移動します.
		private bool Task_TargetSightMove( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Starts the sight's movement and ends at once; pair it with Task_WaitTargetSightMove
			// to wait for the sight to arrive.
			if( tParam == null ||
				false == tParam is MoveParam )
			{
				return true;
			}

			MoveParam moveParam = (MoveParam)tParam;
			m_enemyStatus.canonSight.Move( moveParam.startPos, moveParam.targetPos, moveParam.moveTime );
			return true;
		}

		// 照準をリセット
		private bool Task_TargetSightReset( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			m_enemyStatus.canonSight.Reset();
			return true;
		}

		// 照準のグラフィック表示/非表示
		private bool Task_TargetSightGraphicEnable( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Shows the sight when no bool is given.
			bool enable = true;
			if( tParam != null )
			{
				enable = (bool)tParam;
			}
			m_enemyStatus.canonSight.SetGraphicsEnable( enable );
			return true;
		}

		//=============
		// サウンド
		//=============
		private bool Task_PlaySound( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// tParam must be a string sound label; anything else is ignored.
			if(tParam == null ||
				false == tParam is string)
			{
				return true;
			}

			string labelSE = (string)tParam;
			SoundEngine sound = ContraGameEngine.GetInstance().GetSoundEngine();
			sound.Play( labelSE );

			return true;
		}
		
		//=================
		// アニメーション
		//=================

		// 扉を開く
		private bool Task_OpenHatch( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// A missing hatch or pilot skips the animation and ends at once.
			if( null == m_partsData.hatch ||
				null == m_partsData.pilot )
			{
				return true;
			}

			float openYield = 0;
			if( null != tParam )
			{
				openYield = (float)tParam;
			}

			if( nExecNum == 1 ) 
			{
				SoundEngine sound = ContraGameEngine.GetInstance().GetSoundEngine();
				sound.Play( SoundDefine.LabelString.CT_SE_AT_HATCH );
			}

			float rot = OPEN_HATCH_ANGLE;
			// Progress is elapsed time divided by the duration. With 0.5 s, at 0.25 s the hatch is
			// at 52.5 degrees, and past 1 it snaps to 105 and ends.
			float time = fExecSec / openYield;
			if( 1.0f < time )
			{
				m_partsData.hatch.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, rot );
				return true;
			}

			m_partsData.hatch.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, rot * time );
			return false;
		}

		// 扉を閉じる
		private bool Task_CloseHatch( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( null == m_partsData.hatch ||
				null == m_partsData.pilot )
			{
				return true;
			}

			float openYield = 0;
			if( null != tParam )
			{
				openYield = (float)tParam;
			}

			if( nExecNum == 1 ) 
			{
				SoundEngine sound = ContraGameEngine.GetInstance().GetSoundEngine();
				sound.Play( SoundDefine.LabelString.CT_SE_AT_HATCH );
			}

			float rot = OPEN_HATCH_ANGLE;
			float time = fExecSec / openYield;
			if( 1.0f < time )
			{
				m_partsData.hatch.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
				return true;
			}

			// The reverse of opening, from 105 down to 0; for example, 0.1 s into 0.5 s gives 105
			// × 0.8 = 84 degrees.
			m_partsData.hatch.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, rot * ( 1.0f - time ) );
			return false;
		}

		// パイロット登場
		private bool Task_EntryPilot( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float EntryTime = 0;
			if( null != tParam )
			{
				EntryTime = (float)tParam;
			}

			// Starts the pilot's entry motion once, facing the unit's direction, then waits for
			// the motion to end.
			if( nExecNum == 1 )
			{
				m_partsData.pilot.ControlEntry( EntryTime );
				m_partsData.pilot.ControlDir( m_charaStatus.characterDir ,  m_charaStatus.characterDir );
			}

			if( m_partsData.pilot.IsMotion() )
			{
				return false;
			}
			return true;
		}
		
		// パイロット退場
		private bool Task_HidePilot( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			float DriverHideTime = 0;
			if( null != tParam )
			{
				DriverHideTime = (float)tParam;
			}

			if( nExecNum == 1 )
			{
				// Starts the hide motion once, then waits for it to end.
				m_partsData.pilot.ControlHide( DriverHideTime );
				m_partsData.pilot.ControlDir( m_charaStatus.characterDir ,  m_charaStatus.characterDir );
			}

			if( m_partsData.pilot.IsMotion() )
			{
				return false;
			}
			return true;
		}

		private bool Task_AttackPilotGrenade( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( null == m_partsData.pilot )
			{
				return true;
			}

			if( nExecNum == 1 )
			{
				int nBombCount = 1;
				if( null != tParam )
				{
					nBombCount = (int)tParam;
				}

				// Throws the grenades once; every later run keeps turning the pilot toward the
				// player until the motion ends.
				m_partsData.pilot.ControlBomb( nBombCount );
			}

			m_partsData.pilot.ControlDirPlayer( m_charaStatus.characterDir );

			if( m_partsData.pilot.IsMotion() )
			{
				return false;
			}
			return true;
		}
		
		// キャノン砲撃
		private bool Task_AttackCannon( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( tParam == null ||
				false == tParam is AttackParam )
			{
				return true;
			}

			AttackParam paramTemp = (AttackParam)tParam;
			GameObject	objCannon = paramTemp.cannonObj;

			if( null == objCannon )
			{
				return true;
			}
			// A cannon outside the camera's active area skips the shot.
			if( false == IsUtility.IsActiveArea( ContraGameEngine.GetInstance().GetGameCamera(), objCannon ))
			{
				// 認識外に発射したので何もせずに終了
				return true;
			}

			// 発射させる
			float cannonZAxis = objCannon.transform.localRotation.eulerAngles.z;
			// The direction comes from the barrel's current local Z angle, not from the stored
			// aim, so shots follow wherever the rotation tasks left the barrel.
			Vector3 cannonDir = (Vector3)Math2D.GetVectorAngle( cannonZAxis );
			Vector3 fireStartPoint = GetCannonBulletFirePoint( objCannon );
			
			// Facing left mirrors the unit through its negative X scale, so the direction's X is
			// flipped to match the world.
			if( m_charaStatus.characterDir.x < 0.0f )
			{
				cannonDir.Set(-cannonDir.x, cannonDir.y, cannonDir.z);			// 向きによってX反転
			}
			
			int wayNum = paramTemp.wayNum;
			if( 1 < wayNum )
			{
				// 複数弾
				float allAngle = paramTemp.wayAngle / ( wayNum - 1 );

				// The fan runs from +wayAngle/2 downward in equal steps. For example, 3 bullets
				// over 10 degrees step by 5 and fire at 5, 0 and -5 degrees. A count of 1 or less
				// fires a single bullet.
				float posSpan = paramTemp.wayAngle / 2;
				for( int i = 0; i < wayNum; i++ )
				{
					Bullet bullet = Bullet.CreateBullet( this, paramTemp.bulltType, fireStartPoint );
					float angle;
					angle = posSpan - ( allAngle * i );
					Vector3 fireDir = Quaternion.AngleAxis( angle, Vector3.forward ) * cannonDir; 

					bullet.Fire( fireDir );
				}

			}
			else
			{
				// 1発
				Bullet bullet = Bullet.CreateBullet( this, paramTemp.bulltType, fireStartPoint );
				bullet.Fire( cannonDir );
			}

			return true;
		}
		
		// 踏みつけ攻撃
		private bool Task_AttackStomp( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( null == m_enemyStatus.pivotAttackPunch )
			{
				return true;
			}
			// The first run starts the stomp animation and its sound.
			if( nExecNum == 1 )
			{
				m_animationController.PlayStomp();
				SoundEngine sound = ContraGameEngine.GetInstance().GetSoundEngine();
				sound.Play( SoundDefine.LabelString.CT_SE_AT_READY_03 );
				return false;
			}

			object localdata = m_taskManager.GetLocalData( tThis );
			PlayerDamageCollision[] damageCollList = null;

			// 特定の部分で当たり判定を産む
			if( null == localdata )
			{
				// Past 80% of the animation, the punch collisions are switched on once, marked by
				// this task's local data, and the hit sound plays.
				float attackTiming = 0.8f;
				if( attackTiming < m_animationController.GetNormalizedTime() )
				{
					// PlayerUnitColliderのコンポーネントは遅延実行なので、GetComponentsInChildrenを使う
					m_taskManager.SetLocalData( tThis, true );
					damageCollList = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>();
					if( damageCollList != null )
					{
						foreach( UnitCollision collisonData in damageCollList )
						{
							collisonData.SetCollisionEnable( true );
						}
					}

					SoundEngine sound = ContraGameEngine.GetInstance().GetSoundEngine();
					sound.Play( SoundDefine.LabelString.CT_SE_AT_ATTACK );
				}
			}

			if( false == SystemEffect.IsEffect<CameraShakeEffect>( null ))
			{
				// Past 90% of the animation, a vertical camera shake starts whenever none is
				// running.
				float cameraTiming = 0.9f;
				if( cameraTiming < m_animationController.GetNormalizedTime() )
				{
					// 普通
					SystemEffect.StartCameraShakeEffect( CameraShakeEffect.SHAKE_TYPE.VERTICAL, 0.5f, 0.4f, 10 );
				}
			}

			// When the animation ends, the unit stands and the punch collisions are switched off
			// again.
			if( m_animationController.IsAnimationFinished() == false )
			{
				return false;
			}

			// 通常立ち状態にする
			m_animationController.PlayStand();

			// 当たり判定無効
			damageCollList = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>();
			if( damageCollList != null )
			{
				foreach( UnitCollision collisonData in damageCollList )
				{
					collisonData.SetCollisionEnable( false );
				}
			}

			return true;
		}

		//
		// @brief カノン砲を狙うポジションへ回転させます
		//

		// プレイヤーを狙う
		private bool Task_RotateCannonTargetPlayer( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			Player player = ContraGameEngine.GetCommonWork().Player;
			if( null != player &&
				null != tParam &&
				tParam is AttackParam )
			{
				AttackParam paramTemp = (AttackParam)tParam;

				if( null == paramTemp.cannonObj )
				{
					return true;
				}

				Vector3 posCannonBulletFirePoint = GetCannonBulletFirePoint( paramTemp.cannonObj );
				paramTemp.cannonRotateTargetDir = player.GetAttackTargetPoint() - posCannonBulletFirePoint;
				// Inserting at index 1 puts the rotation ahead of the tasks already queued after
				// this one, such as the following wait and shot; the struct copy carries the
				// freshly aimed direction.
				m_taskManager.Insert( TASK_TYPE.ATTACK, 1, Task_RotateCannon, paramTemp );
			}

			return true;
		}

		private bool Task_RotateCannon( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// Ends at once without a player or a valid AttackParam.
			Player player = ContraGameEngine.GetCommonWork().Player;
			if( null == player ||
				 null == tParam ||
				 false == tParam is AttackParam )
			{
				return true;
			}

			AttackParam paramTemp = (AttackParam)tParam;

			// The aim is normalized and, when facing left, X-flipped into the mirrored unit's
			// local frame.
			Vector3 cannonRotateTargetDir = Math2D.Normalized( paramTemp.cannonRotateTargetDir );
			GameObject	objCannon = paramTemp.cannonObj;
			float rotateTime = paramTemp.rotateTime;

			if( null == objCannon )
			{
				return true;
			}

			if( m_charaStatus.characterDir.x < 0.0f )
			{
				cannonRotateTargetDir.Set(-cannonRotateTargetDir.x, cannonRotateTargetDir.y, cannonRotateTargetDir.z);			// 向きによってX反転
			}

			if( nExecNum == 1 )
			{
				// The starting local angle is stored on the first run, so the turn interpolates
				// from a fixed start rather than from the changing current angle.
				float	zAxis = objCannon.transform.localRotation.eulerAngles.z;
				m_taskManager.SetLocalData( tThis, zAxis);
			}

			object currentAngle = m_taskManager.GetLocalData(tThis);
			float fStartAngle = (float)currentAngle;
			Vector3	worldBaseDir = (Vector3)Math2D.GetVectorAngle( fStartAngle );
			float rotAngle = Math2D.GetRotateAngle( worldBaseDir, cannonRotateTargetDir );

			// A linear turn over rotateTime. For example, start 0, turn 90 and 0.5 s give 45 at
			// 0.25 s; at or past 1 the barrel snaps to the exact end angle.
			float	time = fExecSec / rotateTime;
			if( 1.0f <= time )
			{
				// 正確に目標角度へ.
				objCannon.transform.localRotation = Quaternion.AngleAxis( fStartAngle + rotAngle, Vector3.forward );
				return true;
			}

			float	newAngle = fStartAngle + ( ( rotAngle * time )  );
			objCannon.transform.localRotation = Quaternion.AngleAxis( newAngle, Vector3.forward );

			return false;
		}

		// 通常の歩行
		private bool Task_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// The first run starts the walk animation and its sound.
			if( nExecNum == 1 ) 
			{
				// 歩きモーション
				m_animationController.PlayWalk();

				SoundEngine sound = ContraGameEngine.GetInstance().GetSoundEngine();
				sound.Play( SoundDefine.LabelString.CT_SE_AT_READY_02 );

				return false;
			}

			float animationSpeed = 1.0f;
			if( tParam != null )
			{
				animationSpeed = (float)tParam;
			}

			m_animationController.SetAnimationSpeed( animationSpeed );

			// 歩きモーション中移動する

			float moveTime = 0.6f;
			float normalizeTime = m_animationController.GetNormalizedTime();
			// The unit slides only during the first 60% of the animation, at facing X × m_speed ×
			// speed. For example, m_speed 2, speed 2 and facing left give (-4, 0); after that it
			// stands still.
			if( normalizeTime < moveTime )
			{
				// ATSTの足が完全に地面に付いたので動く
				GetComponent<Rigidbody2D>().velocity = new Vector2( m_charaStatus.characterDir.x * ( m_speed * animationSpeed ), 0.0f );
			}
			else
			{
				GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			}

			// 歩行音
			if( moveTime - 0.1f < normalizeTime )
			{
				if(m_taskManager.GetLocalData( tThis ) == null )
				{
					SoundEngine sound = ContraGameEngine.GetInstance().GetSoundEngine();
					sound.Play( SoundDefine.LabelString.CT_SE_AT_WALK );
				}
				m_taskManager.SetLocalData( tThis, true );
			}

			// 立ちモーション
			if( m_animationController.IsAnimationFinished(false) == false ) 
			{
				return false;
			}

			// At the end the unit stands, and the animation speed goes back to 1 for later
			// animations.
			m_animationController.PlayStand();
			m_animationController.SetAnimationSpeed(1.0f);		// 歩きはじめの速度に戻しておけ

			return true;
		}

	}
}
