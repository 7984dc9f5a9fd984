/*
 * Drives an enemy soldier through a per-frame task queue. Start queues one initialization task,
 * and Update runs only that category until it is empty; after that, each unpaused frame executes
 * every category from SYSTEM up to RUN_ERROR_CHECK in enum order. A STATE task picks the
 * behaviour: background entry, walking in, approaching or backing off, lobbing grenades, punching,
 * being grabbed or thrown, or dying. It acts by queuing helper tasks with parameters into the
 * MOVE, ATTACK and SYSTEM categories. The public Control calls and the collision callbacks replace
 * the STATE queue to hand the unit to outside control or to start a punch. Watchdog tasks look for
 * death, an empty state queue, and a run animation with no horizontal speed.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

namespace Contra
{
    //----------------------------------------------------------------
    // ソルジャー
    //----------------------------------------------------------------
	public class Soldier : Enemy
	{
        /// <summary>
        /// Picks which hide and enter animation pair a background entry plays; any value other than
        /// STAND falls through the default case to the SQUAT pair.
        /// </summary>
        public enum ENTER_FROM_BACKGROUND_TYPE
        {
            SQUAT = 0,
            STAND,
        }

		/// <summary>
		/// Per-instance tuning and runtime references, serialized for the inspector; the two pivots
		/// are filled in by Awake.
		/// </summary>
		[System.Serializable]
		public class StatusData
		{
            /// <summary>
            /// Written only by Task_Hide; while true, IsTargetEnable reports false.
            /// </summary>
            public bool isHide;
            /// <summary>
            /// Parent of the punch damage colliders, taken from the "[AttackPunchPoint]" child.
            /// Background entry, ControlGrasb and the last run of Task_AttackPunch use it without a
            /// null check, so prefabs that reach those paths need that child.
            /// </summary>
            public GameObject pivotAttackPunch;
            /// <summary>
            /// Spawn point for grenades; Task_AttackBomb reads it without a null check, so throwing
            /// needs the "[BulletFirePoint]" child.
            /// </summary>
            public GameObject pivotBulletFirePoint;

			public Vector3 characterDir = Vector3.right;

			/// <summary>
			/// Horizontal throwing band in world units. With the defaults, a player 5 away is in
			/// range, one 1.5 away is too close and one 8 away is too far. Task_Initialize scales
			/// only the maximum, once, by the difficulty ratio.
			/// </summary>
			public float shootRangeMin = 2.0f;
			public float shootRangeMax = 7.0f;
		}

		/// <summary>
		/// Task categories. Update runs SYSTEM through RUN_ERROR_CHECK in this numeric order each
		/// frame, so STATE decisions come before the MOVE and ATTACK tasks they queue, and the
		/// death, empty-state, animation and run checks come last. Reordering members changes that
		/// sequence.
		/// </summary>
		private enum TASK_TYPE
		{
			INITIALIZE = 0,
			SYSTEM,
			STATE,

			SET_AIR,

			MOVE,
            UPDATE_MOVE_STOP,
			ATTACK,

			DIE_CHECK,
			NON_STATE_CHECK,
			CHANGE_ANIM,
			RUN_ERROR_CHECK,

			/// <summary>
			/// Bounds the loop in Update; it is not a category and gets no tasks.
			/// </summary>
			MAX_NUM,
		}


        // public members /////////////////////////////////////////////////////////
        [SerializeField]
        protected bool m_enterFromBackGround = false;
        /// <summary>
        /// Read only by Task_Initialize, and only when m_enterFromBackGround is true.
        /// </summary>
        [SerializeField]
        protected ENTER_FROM_BACKGROUND_TYPE m_enterFromBackGroundType = ENTER_FROM_BACKGROUND_TYPE.SQUAT;
		[SerializeField]
		protected StatusData m_enemyStatus = new StatusData();

		// protected members //////////////////////////////////////////////////////

		// private members ////////////////////////////////////////////////////////
        private SoldierAnimationController m_animationController;
		/// <summary>
		/// Holds every queued task of this soldier, grouped by TASK_TYPE category; all behaviour in
		/// this class goes through it.
		/// </summary>
		private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager( 10, 50 );



        //----------------------------------------
        // 初期化
        //----------------------------------------
        protected override void Awake()
        {
            base.Awake();

            GameObject pivotObject = GetUnitPivotObject();
            if ( pivotObject != null ) {
                // Both child lookups are optional; a missing child leaves the matching pivot field
                // at its previous value.
                Transform tfPunch = pivotObject.transform.FindChild("[AttackPunchPoint]");
                if ( tfPunch != null ) {
                    m_enemyStatus.pivotAttackPunch = tfPunch.gameObject;

                    // パンチ判定消す
                    PlayerDamageCollision punchCol = m_enemyStatus.pivotAttackPunch.GetComponentInChildren<PlayerDamageCollision>();
                    if ( punchCol != null ) {
                        // Punch colliders start disabled, so the punch can only hurt during the
                        // short window Task_AttackPunch opens.
                        punchCol.SetCollisionEnable( false );
                    }
                }

                Transform tfBulletFire = pivotObject.transform.FindChild("[BulletFirePoint]");
                if ( tfBulletFire != null ) {
                    m_enemyStatus.pivotBulletFirePoint = tfBulletFire.gameObject;
                }
            }
        }

		//----------------------------------------
		// 初期化
		//----------------------------------------
        protected override void Start()
		{
			base.Start();

            GetUnitGraphics2DWorldBounds( false );
            GetUnitCollisionWorldBounds( false );

            // Only the initialization task is queued here. It keeps returning false until the
            // player exists and is initialized, and it queues every other standing task itself.
            m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task(Task_Initialize) );
		}

        //----------------------------------------
        // 更新
        //----------------------------------------
        protected override void Update()
        {
            // Takes the same lock on this instance as the collision-stay, grab and throw handlers,
            // so their edits to the task queue cannot interleave with an update running on another
            // thread.
            lock ( this )
            {
                base.Update();

                // タスク管理
                if ( m_taskManager.IsEmpty( (int)TASK_TYPE.INITIALIZE ) == false ) {
                    m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE );
                    return;
                }

                // 一時停止中は更新しない
                if ( IsPause() == true ) {
                    return;
                }

                // タスク管理
                for ( int i = (int)TASK_TYPE.SYSTEM; i < (int)TASK_TYPE.MAX_NUM; i++ ) {
                    m_taskManager.Execute( i );
                }
            }
        }

		//----------------------------------------
		// 衝突開始
		//----------------------------------------
        public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
        {
            base.OnUnitCollisionEnter2D( colData );

            // Contact with the ground switches the animator to its ground state; the air state
            // comes later, from Task_AirMotion after contact ends.
            if ( m_commonStatus.isGround ) {
			    if ( m_animationController != null ) {
                    m_animationController.SetStateGround();
                }
            }
        }

        //----------------------------------------
        // 衝突継続
        //----------------------------------------
        public override void OnUnitCollisionStay2D( UnitCollisionData colData )
        {
            lock ( this )
            {
                // Same ground refresh as on enter, repeated while contact lasts.
                base.OnUnitCollisionStay2D( colData );

                if ( m_commonStatus.isGround ) {
			        if ( m_animationController != null ) {
                        m_animationController.SetStateGround();
                    }
                }

                // Only trigger colliders carry a message. A punch starts when the
                // "AttackPunchRange" trigger overlaps while the player is grounded and not taking
                // damage.
                if ( colData.myUnitCol is TriggerCollision ) {
                    TriggerCollision trigCol = (TriggerCollision)colData.myUnitCol;
                    string message = trigCol.GetMessage();

                    Player player = ContraGameEngine.GetCommonWork().Player;
                    if ( player != null && player.IsDamage() == false && player.IsGround() == true )
                    {
                        if ( message.Equals( "AttackPunchRange" ) == true )
                        {
                            // Needs a state already running, so a soldier still initializing never
                            // punches. It refuses to interrupt manual control, a punch in
                            // progress, a grab, a throw or death, so repeated stay events do not
                            // restart the punch every frame.
                            if ( m_taskManager.IsEmpty( (int)TASK_TYPE.STATE ) == false )
                            {
                                if (    ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) ) == false ) &&
                                        ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_AttackPunch) ) == false ) &&
                                        ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Grasb) ) == false ) &&
                                        ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Throw) ) == false ) &&
                                        ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == false ) && IsDead() == false )
                                {
                                    // The state queue becomes punch, a one-second wait and attack
                                    // end. When its animation finishes, StateTask_AttackPunch adds
                                    // another one-second wait and StateTask_Move after those.
                                    m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
                                    m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_AttackPunch) );
                                    m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(Task_Wait), 1.0f ); // 全然待たないと回転ノックバックしてしまう
                                    m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(Task_AttackEnd) );
                                }
                            }
                            // Leaves after the punch message whether or not a punch was queued.
                            return;
                        }
                    }

                }
            }
        }

		//----------------------------------------
		// 衝突終了
		//----------------------------------------
        public override void OnUnitCollisionExit2D( UnitCollisionData colData )
        {
            base.OnUnitCollisionExit2D( colData );

            if ( m_commonStatus.isGround == false ) {
                // Queues Task_AirMotion only when none is pending, keeping at most one in SET_AIR
                // across repeated exits.
                if ( m_taskManager.IsEmpty( (int)TASK_TYPE.SET_AIR ) ) {
                    m_taskManager.Add( (int)TASK_TYPE.SET_AIR, new LORBERIA.TaskManager.Task( Task_AirMotion ) );
                }
            }
        }

        public override void ControlEnd()
        {
            // Hands the unit back to AI only from manual control: it unhides, restarts
            // StateTask_Move and clears the attack animation flag. Dead or dying units and units
            // under AI control ignore it.
            if ( IsDead() == true || m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == true ) {
                return;
            }

            if ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) ) == false ) {
                return;
            }

            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
            // Task_Hide with false clears isHide, unlocks the animator and refreshes its
            // animation.
            m_taskManager.Add( (int)TASK_TYPE.SYSTEM, new LORBERIA.TaskManager.Task( Task_Hide ), false );
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Move) );
            m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(Task_AttackEnd) );
        }

        public override void ControlMoveStop()
        {
			// The stop velocity is queued before the death check, so even a dying unit receives
			// it; only the switch to manual control is skipped.
			m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), Vector2.zero );

            if ( IsDead() == true || m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == true ) {
                return;
            }

            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) );
        }

        public override void ControlRightMove()
        {
            // The velocity and the attack cancel are queued before the death check; for a dead or
            // dying unit, only the switch to manual control is skipped.
            Vector2  velocity = Vector2.right * m_speed;
			m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), velocity );
            m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(Task_AttackEnd) );

            if ( IsDead() == true || m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == true ) {
                return;
            }

            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) );
        }
        public override void ControlLeftMove()
        {
            // Same as ControlRightMove with the velocity mirrored.
            Vector2  velocity = -Vector2.right * m_speed;
			m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), velocity );
            m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(Task_AttackEnd) );

            if ( IsDead() == true || m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == true ) {
                return;
            }

            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) );
        }
		/// <summary>
		/// Stops the unit, cancels the attack flag and queues the locked hide animation. isHide is
		/// set when Task_Hide runs, and from then IsTargetEnable reports false.
		/// </summary>
		public virtual void ControlHide()
		{
			// Task_Move accepts only a Vector2 parameter; a boxed Vector3 falls back to zero
			// velocity, so this still stops the unit.
			m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), Vector3.zero );
            m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(Task_AttackEnd) );
			m_taskManager.Add( (int)TASK_TYPE.SYSTEM, new LORBERIA.TaskManager.Task( Task_Hide ), true );

            if ( IsDead() == true || m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == true ) {
                return;
            }

            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) );
		}
        public override bool ControlGrasb()
        {
            lock ( this )
            {
                // Fails only for a dead or dying unit. Otherwise it clears the state, movement,
                // attack, animation refresh and run checks, so none of them act while the unit is
                // held; the death and empty-state checks stay queued.
                if ( IsDead() == true || m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == true ) {
                    return false;
                }

                m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
                m_taskManager.RemoveCategory( (int)TASK_TYPE.MOVE );
                m_taskManager.RemoveCategory( (int)TASK_TYPE.ATTACK );
                m_taskManager.RemoveCategory( (int)TASK_TYPE.CHANGE_ANIM );
                m_taskManager.RemoveCategory( (int)TASK_TYPE.RUN_ERROR_CHECK );

                // The animator is stopped and locked in the grab pose, and the body is made
                // kinematic, so physics does not move the unit while it is held.
                m_animationController.SetStateStop();
                m_animationController.PlayGrasb();
                m_animationController.SetLock( true );
                GetComponent<Rigidbody2D>().isKinematic = true;

                // 身体当たり判定消す
                GameObject objCollision = GetUnitCollisionObject();
                // Needs a BodyCollision under the collision object and an animation controller;
                // this path dereferences both directly.
                BodyCollision bodyCollision = objCollision.GetComponentInChildren<BodyCollision>();
                bodyCollision.SetCollisionEnable( false );

                // パンチ判定消す
                m_enemyStatus.pivotAttackPunch.SetActive( false );

                // Turns to face the player. Example: player at x 3 and soldier at x 5 give an
                // offset of -2, so it faces left.
                Player player = ContraGameEngine.GetCommonWork().Player;
                Vector3 offsetPos = player.transform.position - this.transform.position;
                Vector3 dir = ( 0f < offsetPos.x ) ? Vector3.right : Vector3.left;
                ChangeCharacterDir( dir, true );

                // StateTask_Grasb always returns false, so it holds the state slot until
                // ControlThrow or another Control call clears the category.
                m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Grasb) );
                m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) );

                return true;
            }
        }

        public override void ControlThrow()
        {
            lock ( this )
            {
                // Replaces the grab state with the throw; StateTask_Throw never returns true, so
                // it holds the state from then on.
                if ( IsDead() == true || m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead) ) == true ) {
                    return;
                }

                m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );
                m_taskManager.RemoveCategory( (int)TASK_TYPE.UPDATE_MOVE_STOP );

                m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Throw) );
                m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl) );
            }
        }

		//----------------------------------------
		// ターゲット可能か
		//----------------------------------------
		public override bool IsTargetEnable()
		{
			// Excludes a unit in this order: the base checks, a hidden unit, then a unit being
			// held or thrown.
			if ( base.IsTargetEnable() == false )
				return false;

			if ( m_enemyStatus.isHide == true )
				return false;

			// ターゲット無効なステートがあったらここを通す
			if ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Grasb) ) == true ||
				 m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Throw) ) == true )
			{
				return false;
			}

			return true;
		}

        //----------------------------------------
        // 動けるかのフラグをセット
        //----------------------------------------
		public void SetMoveEnable( bool enable )
		{
            // m_isMove is read by ExecuteMove and the state tasks. Disabling it also queues an
            // immediate stop, so the current velocity does not carry on.
            m_isMove = enable;

            if ( enable == false ) {
                m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), Vector2.zero );
            }
		}

		//----------------------------------------
		// モーション中か
		//----------------------------------------
		public override bool IsMotion()
		{
            // True only during the background entry and the one-frame wait that follows it.
            bool ret = false;

            if (    ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_BackgoundEntry) ) == true ) ||
                    ( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_BackgoundEntryWait) ) == true ) )
            {
                ret = true;
            }


            return ret;
        }

        //----------------------------------------
		//----------------------------------------
		private bool ExecuteMove( float speed )
		{
            // Queues a horizontal velocity for Task_Move. Returns true when it stops at a ledge or
            // wall, or when, off camera with attacks disabled, the soldier faces away from the
            // player; StateTask_EntryMove takes that result as its cue to switch states. Returns
            // false when movement is disabled and in every other case.
            if ( m_isMove == false )
                return false;

			Player player = ContraGameEngine.GetCommonWork().Player;


            // Ledge and wall probes start 0.1 above the ground point and look 0.5 ahead in the
            // facing direction; the ledge probe is skipped while m_isFall is set.
            Vector3 groundPos = Vector3.zero;
            bool isGround = GetGroundPosition( ref groundPos, 0f );

            if ( isGround == true ) {
                groundPos.Set( groundPos.x, groundPos.y + 0.1f, groundPos.z );
                if ( ( m_isFall == false ) && ( IsFallPoint( groundPos, m_charaStatus.characterDir, 0.5f ) == true ) ) {
                    m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), Vector2.zero );
                    return true;
                }
                if ( IsWallPoint( groundPos, m_charaStatus.characterDir, 0.5f ) == true ) {
                    m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), Vector2.zero );
                    return true;
                }
            }


			// A soldier that cannot attack and is outside the camera walks toward the player
			// whatever its facing; otherwise it walks along its current facing.
			if ( IsAttackEnable() == false && IsInnerCamera( ContraGameEngine.GetInstance().GetGameCamera() ) == false )
			{
				Vector3 offsetPos = player.transform.position - this.transform.position;
				bool isMove = false;
				float moveX = 0f;
					// Example: player at x 2 and soldier at x 6 facing right give an offset of -4,
					// moveX -1 and isMove true, so the velocity is (-speed, 0). An offset of
					// exactly 0 leaves moveX 0, and the queued velocity stops the soldier.
					if ( offsetPos.x < 0f ) {
						if ( 0f < m_charaStatus.characterDir.x ) {
							isMove = true;
						}
						moveX = Vector3.left.x;
					}
					else if ( 0f < offsetPos.x ) {
						if ( m_charaStatus.characterDir.x < 0f ) {
							isMove = true;
						}
						moveX = Vector3.right.x;
					}


				m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), new Vector2( moveX * speed, 0f ) );

				return isMove;
			}
			else
			{
			// 射程手前で進む
				Vector2 velocity = new Vector2( ( m_charaStatus.characterDir.x * speed ), 0f );
				m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), velocity );
			}

            return false;
		}

		//----------------------------------------
		//----------------------------------------
        private void ExecuteAttack( Vector3 targetPos )
		{
            // 基本逃げる
			Bullet.Status status = Bullet.GetStatus( ContraType.BULLET_TYPE.ENEMY_GRENADE, 0 );
			// Queues throw, wait and escape into ATTACK, so StateTask_AttackBomb sees that
			// category busy until the whole sequence ends. Example: a reload of 2.5 gives a
			// 0.5-second pause after the throw, then 2.0 seconds of escape.
			float reload = status.reload;

			m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_AttackBomb ), targetPos );

			float waitTime = reload / 5f;
			float escapeTime = reload - waitTime;

			m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_Wait ), waitTime );
			m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_Escape ), escapeTime );
		}
	


		//----------------------------------------
		//----------------------------------------
        protected override bool ChangeCharacterDir( Vector3 dir, bool move )
        {
            // The base call does the turn; this override picks the animator state. It chooses
            // moving left or right when move is requested and m_isMove is set, otherwise standing
            // left or right. A zero x leaves the animator as it is.
            bool ret = base.ChangeCharacterDir( dir, move );

            if ( dir.x < 0f ) {
			    if ( m_animationController != null ) {
                    if ( move && m_isMove == true ) {
                        m_animationController.SetStateMoveLeft();
                    }
                    else {
                        m_animationController.SetStateLeft();
                    }
                }
            }
            else if ( 0f < dir.x ) {
			    if ( m_animationController != null ) {
                    if ( move && m_isMove == true ) {
                        m_animationController.SetStateMoveRight();
                    }
                    else {
                        m_animationController.SetStateRight();
                    }
                }
			}
            return ret;
        }

		//----------------------------------------
		// 攻撃可能なエリアにいるか
		//----------------------------------------
		private bool IsAttackScreenArea()
		{
			// The soldier must lie inside the screen vertically and inside the middle 80 percent
			// horizontally. A viewport x of 0.05 or 0.95 fails.
			Camera camera = ContraGameEngine.GetInstance().GetGameCamera();
			Vector3 viewPos = camera.WorldToViewportPoint( base.transform.position );


			if ( ( 0.1f < viewPos.x ) && ( viewPos.x < 0.9f ) &&
				 ( 0f < viewPos.y ) && ( viewPos.y < 1f ) )
			{
				return true;
			}

			return false;
		}


        //----------------------------------------
        // 攻撃が可能な有効距離か
        //----------------------------------------
        private bool IsAttackEnableDistance( float distanceRatio = 1.0f, bool checkMinRange = true )
        {
			// A soldier outside the attack screen area never counts as in range, and only
			// horizontal distance is compared. With the defaults, a distance of 5 passes at ratio
			// 1.0 (limit 7) but fails at 0.7 (limit 4.9); a distance of 1.5 fails unless
			// checkMinRange is false.
			if ( IsAttackScreenArea() == false )
				return false;


			Player player = ContraGameEngine.GetCommonWork().Player;
			Vector3 playerPos = player.transform.position;
            float distance = Mathf.Abs( playerPos.x - base.transform.position.x );

            if ( checkMinRange == true ) {
                return ( ( m_enemyStatus.shootRangeMin < distance ) && ( distance < m_enemyStatus.shootRangeMax * distanceRatio ) );
            }

            // 最小射程は無視
            return ( distance < m_enemyStatus.shootRangeMax * distanceRatio );
        }


		//////////////////////////////////////////////////////////////////////////
		// タスク関数
		//////////////////////////////////////////////////////////////////////////
		//----------------------------------------
		// [TASK]初期化
		//----------------------------------------
		private bool Task_Initialize( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// コンポーネントの初期化
			Player player = ContraGameEngine.GetCommonWork().Player;
			// Returning false keeps this task queued, so Update retries it each frame and runs
			// nothing else until the player is ready.
			if ( player == null || player.IsInitialized() == false )
				return false;

            SetupComponent();


            // 難易度で射程調整
            GameLevelParameter gameLevelParam = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelParameter();
            if ( gameLevelParam != null ) {
                // Applied once, here. Example: a ratio of 1.2 turns the default 7 into 8.4; the
                // minimum range is not scaled.
                m_enemyStatus.shootRangeMax *= gameLevelParam.enemyGrenadeRangeRatio;
            }


			// 初期の向きを決めておく
			Vector3 offsetPos = player.transform.position - this.transform.position;
			// An offset of exactly 0 starts the soldier facing left; a left start flips the sprite
			// by negating its x scale.
			m_charaStatus.characterDir = ( 0d < offsetPos.x ) ? Vector3.right : Vector3.left;
			if ( m_charaStatus.characterDir.x < 0f ) {
				this.transform.localScale = new Vector3( -(this.transform.localScale.x), this.transform.localScale.y, this.transform.localScale.z );
			}


			// アニメーションの取得
			GameObject graphicObject = GetUnitGraphics2DObject();
			// Most code checks this component for null, but ControlGrasb, Task_RunErrorCheck,
			// Task_AttackBomb and the first run of Task_Move use it directly, so those paths need
			// it present.
			m_animationController = graphicObject.GetComponent<SoldierAnimationController>();

            if ( m_animationController != null ) {
                m_animationController.ClearState();
                if ( m_commonStatus.isGround ) {
                    m_animationController.SetStateGround();
                }
                else {
                    m_animationController.SetStateAir();
                }
            }

            // From now on the animator parameters are refreshed every frame, after the state, move
            // and attack tasks have set them.
            m_taskManager.Add( (int)TASK_TYPE.CHANGE_ANIM, new LORBERIA.TaskManager.Task(Task_ChangeAnimation) );


            // 移動クリア
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;


            // A background entry keeps the punch pivot off, all collision off and the body
            // kinematic until StateTask_BackgoundEntry finishes the enter animation and restores
            // all three.
            if ( m_enterFromBackGround ) {
                m_enemyStatus.pivotAttackPunch.SetActive( false );
                SetAllCollisionEnable( false );
                GetComponent<Rigidbody2D>().isKinematic = true;

                // Passed to StateTask_BackgoundEntry as the delay before its enter animation
                // starts.
                float stateWaitTime = 0.2f;
			    if ( m_animationController != null ) {
                    switch ( m_enterFromBackGroundType ) {
                    case ENTER_FROM_BACKGROUND_TYPE.SQUAT:
                    default:
        			    m_animationController.PlayBackgroundHide();
                        break;

                    case ENTER_FROM_BACKGROUND_TYPE.STAND:
        			    m_animationController.PlayBackgroundHideStand();
                        break;
                    }

                    m_animationController.SetLock( true );
                }
                m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_BackgoundEntry), stateWaitTime );
            }
            else {
    			// Without a background entry, the soldier walks in until it is in range or fully
    			// in view.
    			m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_EntryMove) );
            }

			// Watchdogs run every frame in their own categories. Of them, only Task_DieCheck ever
			// finishes, when the unit dies.
			m_taskManager.Add( (int)TASK_TYPE.DIE_CHECK, new LORBERIA.TaskManager.Task(Task_DieCheck) );
			m_taskManager.Add( (int)TASK_TYPE.NON_STATE_CHECK, new LORBERIA.TaskManager.Task(Task_NonStateCheck) );
			m_taskManager.Add( (int)TASK_TYPE.RUN_ERROR_CHECK, new LORBERIA.TaskManager.Task(Task_RunErrorCheck) );


			InitializeFinished();

			// 終了
			return true;
		}

		//////////////////////////////////////////////////////////////////////////
		// ステートタスク関数
		//////////////////////////////////////////////////////////////////////////
		//----------------------------------------
		// [TASK]ステートダミー用：ユーザー制御
		//----------------------------------------
		private bool StateTask_ManualControl( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
            // Placeholder state. It never finishes, so the soldier stays idle under outside
            // Control calls while Task_NonStateCheck still sees the state category occupied.
            return false;
        }

		//----------------------------------------
		// [TASK]ステートダミー用：バックグラウンドエントリーー
		//----------------------------------------
        private bool StateTask_BackgoundEntry( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // After the delay, local data marks that the enter animation has started, so it plays
            // only once. The task then waits for the animation to end, restores the punch pivot,
            // collisions and physics, and hands over to StateTask_BackgoundEntryWait.
            float waitTime = 0f;
            if ( tParam != null ) {
                waitTime = (float)tParam;
            }

            if ( fExecSec < waitTime ) {
                return false;
            }

            object localData = m_taskManager.GetLocalData( tThis );
            if ( localData == null ) {
                // モーション開始
                m_taskManager.SetLocalData( tThis, true );
			    if ( m_animationController != null ) {
                    switch ( m_enterFromBackGroundType ) {
                    case ENTER_FROM_BACKGROUND_TYPE.SQUAT:
                    default:
        			    m_animationController.PlayBackgroundEnter();
                        break;

                    case ENTER_FROM_BACKGROUND_TYPE.STAND:
        			    m_animationController.PlayBackgroundEnterStand();
                        break;
                    }
                    m_animationController.SetLock( true );
                }
                return false;
            }

            if ( m_animationController != null && m_animationController.IsAnimationFinished( false ) == false ) {
                return false;
            }

            if ( m_animationController != null ) {
                m_animationController.SetLock( false );
            }
            m_enemyStatus.pivotAttackPunch.SetActive( true );
            SetAllCollisionEnable( true );
            GetComponent<Rigidbody2D>().isKinematic = false;

			m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_BackgoundEntryWait ) );
            return true;
        }

		//----------------------------------------
		// [TASK]ステートダミー用：バックグラウンドエントリーー後、wait
		//----------------------------------------
        private bool StateTask_BackgoundEntryWait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // The first run returns false, so the soldier holds for one frame after physics
            // resumes before StateTask_Move takes over.
            int MINIMUN_WAIT_FRAME = 1;
            if ( nExecNum <= MINIMUN_WAIT_FRAME ) {
                return false;
            }

			m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ) );
            return true;
        }

		//----------------------------------------
		// [TASK]ステートダミー用：出現中までの移動
		//----------------------------------------
        private bool StateTask_EntryMove( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // Stays still while inactive for the camera or in the air, and retries each frame.
            if ( ( IsActive( ContraGameEngine.GetInstance().GetGameCamera() ) == false ) ||
                 ( m_commonStatus.isGround == false ) )
            {
                // 動きを止めておく
                m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task( Task_Move ), Vector2.zero );
                return false;
            }


			Player player = ContraGameEngine.GetCommonWork().Player;
			if ( player == null )
				return false;


			// ＡＩの動き禁止なら移動状態へ
            if ( m_isMove == false || IsAttackEnableDistance( 1.0f, false ) ) {
				m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Move) );
				return true;
			}

			// プレイヤーの移動速度＋１で出現中は動く
			Player.StatusData playerStatus = player.GetPlayerStatus();
			// Runs one unit faster than the player to catch up; a player speed of 4 gives 5.
			float speed = ( playerStatus == null ) ? 5.0f - 0.5f : playerStatus.speed + 1.0f;

			bool isNext = ExecuteMove( speed );
			// Leaves the entry state only when ExecuteMove reports a stop or a turned-away facing
			// and IsEntry holds at the same time.
			if ( isNext == true && IsEntry() == true ) {
                m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Move) );
                return true;
            }

            return false;
        }

		//----------------------------------------
		// [TASK]ステートダミー用：移動
		//----------------------------------------
        private bool StateTask_Move( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// Main AI state, re-evaluated each frame. It clears the attack flag, does nothing in
			// the air, and hands over to the bomb state after a 0.3-second wait once attacks are
			// allowed and the player is in range.
			Player player = ContraGameEngine.GetCommonWork().Player;
			if ( player == null )
				return false;
			if ( m_animationController != null ) {
                m_animationController.SetStateAttack( false );
            }

            if ( m_commonStatus.isGround == false )
                return false;

			Vector3 offsetPos = player.transform.position - this.transform.position;
			// Uses the full 2D distance, unlike the horizontal-only range test; an offset of (3,
			// 4) gives 5, so a player far above can count as out of range here.
			float distance = LORBERIA.Math2D.Magnitude( offsetPos );

            if ( IsAttackEnable() && IsAttackEnableDistance() )
			{
				m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), Vector2.zero );
				m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( Task_Wait ), 0.3f );
				m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_AttackBomb) );
				return true;
			}
			
			Vector3 dir = ( 0d < offsetPos.x ) ? Vector3.right : Vector3.left;

			if ( m_isMove == true )
			{
				// Too close and on screen: face away and walk off. Too far: face the player and
				// walk in. Otherwise: face the player and stop. With the defaults, a distance of 1
				// backs off, 9 advances and 4 holds.
				if ( ( distance < m_enemyStatus.shootRangeMin ) && IsAttackScreenArea() )
				{
					ChangeCharacterDir( -dir, false );
					ExecuteMove( m_speed );
				}
				else if ( m_enemyStatus.shootRangeMax < distance )
				{
					ChangeCharacterDir( dir, false );

					ExecuteMove( m_speed );
				}
				else
				{
					ChangeCharacterDir( dir, false );
					m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task(Task_Move), Vector2.zero );
				}
			}
			else
			{
				// With movement disabled, the soldier only turns to face the player.
				ChangeCharacterDir( dir, false );
			}

			return false;
		}

		//----------------------------------------
		// [TASK]ステートダミー用：―ム爆弾攻撃
		//----------------------------------------
        private bool StateTask_AttackBomb( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			Player player = ContraGameEngine.GetCommonWork().Player;
			if ( player == null )
				return false;


			// While the player is in range and no throw sequence is queued, the soldier faces the
			// player and stops. It throws only if the player stands on ground with no other
			// grenade within 1 of that point.
			if ( IsAttackEnableDistance( 1.0f ) && m_taskManager.IsEmpty( (int)TASK_TYPE.ATTACK ) == true ) {
				Vector3 offsetPos = player.transform.position - this.transform.position;
				Vector3 dir = ( 0d < offsetPos.x ) ? Vector3.right : Vector3.left;
                ChangeCharacterDir( dir, true );
                m_animationController.SetStateStop();



				Vector3 groundPos = Vector3.zero;
				bool isGround = player.GetGroundPosition( ref groundPos, 0f );

				if ( isGround == true && IsUtility.IsOtherGrenade( groundPos, 1.0f ) == false )
				{
					ExecuteAttack( groundPos );
				}


				// Stays in this state whether or not it threw, and re-checks next frame.
				return false;
			}
			
			// An unfinished throw sequence keeps this state even after the player leaves range.
			if ( m_taskManager.IsEmpty( (int)TASK_TYPE.ATTACK ) == false ) {
				return false;
			}
			
			// The player is out of range and the sequence is done, so control returns to walking.
			m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ) );
			return true;
		}

		//----------------------------------------
		// [TASK]ステートダミー用：パンチ攻撃(１回分）
		//----------------------------------------
        private bool StateTask_AttackPunch( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
            // The first run turns to the player, replaces any attack with Task_AttackPunch and
            // stops. Later runs wait for the animation to end, or finish at once with no animator,
            // then queue a one-second pause and StateTask_Move.
            if ( nExecNum == 1 ) {
                Player player = ContraGameEngine.GetCommonWork().Player;
                if ( player != null ) {
                    ChangeCharacterDir( player.transform.position - this.transform.position, false );
                }

                m_taskManager.RemoveCategory( (int)TASK_TYPE.ATTACK );
                m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_AttackPunch ) );
                m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task( Task_Move ), Vector2.zero );
                return false;
            }

            if ( m_animationController == null || m_animationController.IsAnimationFinished( false ) == true ) {
                float nextAttackWaitTime = 1.0f;
		        m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( Task_Wait ), nextAttackWaitTime );
		        m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ) );
		        return true;
            }

			return false;
        }

		//----------------------------------------
		// [TASK]ステートダミー用：被弾
		//----------------------------------------
        private bool StateTask_Damage( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // A dead unit finishes without queuing anything; otherwise StateTask_Move is queued
            // through AddNext.
            if ( IsDead() == true ) {
                return true;
            }

			m_taskManager.AddNext( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Move) );
            return true;
        }

		//----------------------------------------
		// [TASK]ステートダミー用：掴まれ中
		//----------------------------------------
        private bool StateTask_Grasb( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// Holds the state slot without doing anything while the unit is being held.
			return false;
		}

		//----------------------------------------
		// [TASK]ステートダミー用：投げられ中
		//----------------------------------------
        private bool StateTask_Throw( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
            // The first run faces the player and performs the critical throw. The second run plays
            // the locked throw animation and sound and drops an item. Later runs wait until the
            // unit is no longer active for the camera, then disable all collision once, tracked by
            // local data.
            if ( nExecNum == 1 ) {
                Player player = ContraGameEngine.GetCommonWork().Player;
                Vector3 offsetPos = player.transform.position - this.transform.position;

                m_charaStatus.characterDir.x = 0f;  // 投げる分はなぜかみがぎになってて瞬間的におかしくなるので...
                ChangeCharacterDir( offsetPos, true );

                ExecuteCriticalThrow( );
                return false;
            }

            if ( nExecNum == 2 ) {
                if ( m_animationController != null ) {
                    m_animationController.PlayThrow();
                    m_animationController.SetLock( true );
                }

                // SE再生
                SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
                soundEngine.Play( SoundDefine.LabelString.CT_SE_GIM_STONE, 0.15f );

                DropItem( true );
                return false;
            }

            object localData = m_taskManager.GetLocalData( tThis );
            if ( localData == null ) {
                if ( IsActive( ContraGameEngine.GetInstance().GetGameCamera() ) == true ) {
                    return false;
                }

                SetAllCollisionEnable( false );
                m_taskManager.SetLocalData( tThis, true );
            }
			return false;
		}

		//----------------------------------------
		// [TASK]ステートダミー用：死亡中
		//----------------------------------------
        private bool StateTask_Dead( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
            // The first run faces the player and clears velocity. It then pushes the body away
            // from the player with an upward part between 0.5 and 1.5, using force 600 on a
            // critical hit and 400 otherwise, doubles the gravity and turns collision off.
            if ( nExecNum == 1 ) {
                Player player = ContraGameEngine.GetCommonWork().Player;
                // Points from the player to the soldier; its negation faces the player while the
                // force pushes the other way. Example: a player 3 to the left gives (1, 0), plus
                // an upward part of 1 gives (1, 1), normalized to about (0.71, 0.71) before
                // scaling.
                Vector3 offsetPos = this.transform.position - player.transform.position;
                ChangeCharacterDir( -offsetPos, true );

                float upPower = UnityEngine.Random.Range( 0.5f, 1.5f );
                offsetPos = LORBERIA.Math2D.Normalized( offsetPos ) + ( Vector3.up * upPower );

                GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                if ( IsCritical() ) {
                    // クリティカルは吹っ飛び大きく
                    GetComponent<Rigidbody2D>().AddForce( LORBERIA.Math2D.Normalized( offsetPos ) * 600.0f );

                    // クリティカルは死亡エフェクト出しておく
                    SystemEffect.StartFlashEffect( base.gameObject, new Color( 1.0f, 0.6f, 0.6f ), 0.2f, 1, 10000.0f );
                }
                else {
                    GetComponent<Rigidbody2D>().AddForce( LORBERIA.Math2D.Normalized( offsetPos ) * 400.0f );
                }

                GetComponent<Rigidbody2D>().gravityScale = 2.0f;

                SetAllCollisionEnable( false );
                return false;
            }

            // The second run switches to the damage animation and drops an item; after that the
            // task idles.
            if ( nExecNum == 2 ) {
                if ( m_animationController != null ) {
                    m_animationController.SetStateDamage( 0 );
                    m_animationController.ChangeAnimation();
                }

                DropItem( true );
                return false;
            }

			return false;
		}

		//////////////////////////////////////////////////////////////////////////
		// システムタスク関数
		//////////////////////////////////////////////////////////////////////////
		//----------------------------------------
		// [TASK]死亡チェック
		//----------------------------------------
		private bool Task_DieCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// On death every category is cleared, including this and the other watchdogs, leaving
			// only StateTask_Dead, so the animation refresh and all checks stop.
			if ( base.IsDead() == false )
				return false;

			m_taskManager.RemoveAll();
			m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Dead ) );

			return true;
		}

		//----------------------------------------
		// [TASK]ステート無しチェック
		//----------------------------------------
		private bool Task_NonStateCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// With no state task, nothing drives the soldier, so it is killed.
			if ( m_taskManager.IsEmpty( (int)TASK_TYPE.STATE ) == true ) {
			    this.ControlKill( true );
			}
			return false;
		}

		//----------------------------------------
		// [TASK]走行エラーチェック
		//----------------------------------------
		private bool Task_RunErrorCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// If the animator says run but horizontal velocity is zero, for example against an
			// obstacle, the soldier turns around.
			bool isRun = m_animationController.GetAnimationParamBool( SoldierAnimationController.IS_RUN );
			if ( isRun == true )
            {
                if ( LORBERIA.Math2D.IsFlaotEqual( GetComponent<Rigidbody2D>().velocity.x, 0f ) ) {
                    ChangeCharacterDir( -( m_charaStatus.characterDir ), true );
                }
			}
			return false;
		}

		//----------------------------------------
		// [TASK]アニメーション用パラメータ変更
		//----------------------------------------
		private bool Task_ChangeAnimation( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// CHANGE_ANIM comes after MOVE and ATTACK in Update's order, so this applies the flags
			// those tasks set in the same frame.
			if ( m_animationController != null ) {
                m_animationController.ChangeAnimation();
            }
			return false;
		}

		//----------------------------------------
		// [TASK]X方向移動がキャンセルされて止まったら
		//----------------------------------------
		private bool Task_UpdateMoveStop( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// Once MOVE is empty, horizontal velocity is cleared every frame and vertical speed is
			// kept.
			if ( m_taskManager.IsEmpty( (int)TASK_TYPE.MOVE ) == false ) {
				return false;
			}

			GetComponent<Rigidbody2D>().velocity = new Vector2( 0f, GetComponent<Rigidbody2D>().velocity.y );
			return false;
		}

		//////////////////////////////////////////////////////////////////////////
		// アクション系タスク関数
		//////////////////////////////////////////////////////////////////////////
		//----------------------------------------
		// [TASK]共通：待機
		//----------------------------------------
		private bool Task_Wait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// Needs a float parameter, since the cast has no fallback. Example: 0.3 holds until
			// 0.3 seconds of execution time have passed.
			float delay = (float)tParam;

			if ( fExecSec < delay ) {
				return false;
			}

			return true;
		}
	
		//----------------------------------------
		// [TASK]共通：前進して逃げる
		//----------------------------------------
		private bool Task_Escape( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// The parameter is the escape duration. Until it runs out, a movable, on-screen
			// soldier in the nearer part of the band walks away each frame. With the defaults,
			// that part runs from 2 to 4.9 at ratio 0.7, so 3 retreats. Otherwise it faces the
			// player, stops, and marks local data so later frames only wait for the timer.
			float delay = 0f;
			if ( tParam != null ) {
				delay = (float)tParam;
			}

			Player player = ContraGameEngine.GetCommonWork().Player;
			if ( player == null ) {
				return false;
			}


			Vector3 direction = LORBERIA.Math2D.Normalized( player.transform.position - this.transform.position );

			// At the end of the escape it turns back to the player, stops and finishes.
			if ( delay <= fExecSec ) {
				ChangeCharacterDir( direction, false );
				m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task( Task_Move ), Vector2.zero );
				return true;
			}


			object localData = m_taskManager.GetLocalData( tThis );
			if ( localData != null ) {
				return false;
			}

			if ( m_isMove == true && IsAttackEnableDistance( 0.7f, true ) == true && IsAttackScreenArea() == true ) {
				ChangeCharacterDir( -direction, false );
				ExecuteMove( m_speed );
			}
			else {
				if ( IsCharacterDirPlayer() == false ) {
					ChangeCharacterDir( direction, false );
				}

				m_taskManager.Add( (int)TASK_TYPE.MOVE, new LORBERIA.TaskManager.Task( Task_Move ), Vector2.zero );
				m_taskManager.SetLocalData( tThis, true );
			}
			return false;
		}

		//----------------------------------------
		// [TASK]アクション：―ム爆弾攻撃
		//----------------------------------------
        private bool Task_AttackBomb( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			Player player = ContraGameEngine.GetCommonWork().Player;
			// Ends at once without throwing when the player or the target is missing.
			if ( player == null || tParam == null ) {
				return true;
			}

			Vector3 targetPos = (Vector3)tParam;


			// The first run switches the animator to the bomb attack. The grenade spawns once,
			// from 0.25 seconds of execution time, and the task finishes when the animation ends.
			if ( nExecNum == 1 ) {
			    if ( m_animationController != null ) {
                    m_animationController.SetStateAttack( true );
                    m_animationController.SetStateAttackTypeBomb();
                    m_animationController.ChangeAnimation();
                }
                return false;
            }

			float soundDelay = 0.25f;
			if ( fExecSec < soundDelay ) {
				return false;
			}

			object localData = m_taskManager.GetLocalData( tThis );
			if ( localData == null ) {
				Vector3 bulletFirePos =  m_enemyStatus.pivotBulletFirePoint.transform.position;
				Bullet bullet = Bullet.CreateBullet( this, ContraType.BULLET_TYPE.ENEMY_GRENADE, bulletFirePos );


				if ( bullet is Grenade ) {
					Grenade grenade = (Grenade)bullet;
					Rect grenadeBounds = grenade.GetUnitGraphics2DBounds( false );

                    // Raises the target by the gap between the sprite centre and its bottom;
                    // bounds with yMin 0 and centre 0.2 lift it by 0.2.
                    float centerOffsetY = grenadeBounds.center.y - grenadeBounds.yMin;
                    targetPos = new Vector3( targetPos.x, targetPos.y + centerOffsetY, targetPos.z );


					float t = 0.0f;
					float offsetY = targetPos.y - bulletFirePos.y;

					// A target above the hand gets 2 to 4 plus the height difference, so 1.5
					// higher gives 3.5 to 5.5; a level or lower target gets 1 to 1.5. The value
					// goes to Throw as its second argument.
					if ( 0.0f < offsetY ) {
						t = UnityEngine.Random.Range( 2.0f, 4.0f ) + ( offsetY ); 
					}
					else {
						t = UnityEngine.Random.Range( 1.0f, 1.5f ); 
					}


					Bullet.Status status = Bullet.GetStatus( ContraType.BULLET_TYPE.ENEMY_GRENADE, 0 );
					grenade.Throw( targetPos, t, status.speed );
					ContraGameEngine.GetInstance().GetSoundEngine().Play( SoundDefine.LabelString.CT_SE_ENE_THROW, 0f );
				}
				else {
					// A created bullet that is not a Grenade is destroyed at once.
					Destroy( bullet.gameObject );
				}

				// Marks the spawn done, so later runs only wait for the animation.
				m_taskManager.SetLocalData( tThis, true );
			}


			// アニメーション終了待ち
			if ( m_animationController.IsAnimationFinished( false ) == false ) {
				return false;
			}


			m_animationController.SetStateAttack( false );
			m_animationController.ChangeAnimation();
			return true;
		}

		//----------------------------------------
		// [TASK]アクション：パンチ攻撃(１回分）
		//----------------------------------------
        private bool Task_AttackPunch( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
            PlayerDamageCollision[] collisions = null;

            // The first run enables the punch colliders, the second keeps them on, and the third
            // disables them and finishes, so the hit window spans two runs. A missing pivot or no
            // colliders ends the task on the first run.
            switch ( nExecNum ) {
            case 1:
			    if ( m_animationController != null ) {
                    m_animationController.SetStateAttack( true );
                    m_animationController.SetStateAttackTypePunch();
                }

                if ( m_enemyStatus.pivotAttackPunch == null )
                    return true;

                collisions = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>();
                if ( collisions == null || collisions.Length == 0 )
                    return true;
    			foreach ( UnitCollision col in collisions ) {
				    col.SetCollisionEnable( true );
			    }
                return false;

            case 2: // 0だと探索中に発動してしまうっぽくフレームずれが起きるみたい...
                return false;

            default:
                break;
            }


			collisions = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>();
			foreach ( UnitCollision col in collisions ) {
				col.SetCollisionEnable( false );
			}
			return true;
		}

		//----------------------------------------
		// [TASK]アクション終了
		//----------------------------------------
        private bool Task_AttackEnd( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// Clears the attack flag and finishes in one run.
			if ( m_animationController != null ) {
                m_animationController.SetStateAttack( false );
            }
			return true;
		}

		//----------------------------------------
		//----------------------------------------
        private bool Task_NextAttackWait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
            // With movement off and attacks allowed, keeps facing the player once more than 0.1
            // apart horizontally. Finishes after the float parameter's seconds, or as soon as the
            // player leaves range.
            if ( m_isMove == false && IsAttackEnable() ) {
                Player player = ContraGameEngine.GetCommonWork().Player;
                if ( player == null )
                    return false;

                Vector3 targetPos = player.transform.position;
                Vector3 offsetPos = targetPos - this.transform.position;
                if ( Mathf.Abs( offsetPos.x ) > 0.1f ) {
                    Vector3 dir = ( 0d < offsetPos.x ) ? Vector3.right : Vector3.left;
                    ChangeCharacterDir( dir, true );
                }
            }

			float delay = (float)tParam;
			if ( IsAttackEnableDistance( 1.0f, true ) && fExecSec < delay ) {
				return false;
			}
			return true;
		}

		//----------------------------------------
		// [TASK]移動
		//----------------------------------------
        private bool Task_Move( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
            // Sets horizontal velocity and keeps vertical speed; a zero x stops the animation, any
            // other x turns the soldier with move set. It finishes in one run, and the velocity
            // stays on the body until another Task_Move changes it.
            if ( nExecNum == 1 ) {
			    m_animationController.SetStateAttack( false );
            }

			Vector2 velocity = Vector2.zero;
			if ( tParam != null && ( tParam is Vector2 ) ) {
				velocity = (Vector2)tParam;
			}

			GetComponent<Rigidbody2D>().velocity = new Vector2( velocity.x, GetComponent<Rigidbody2D>().velocity.y );
            if ( LORBERIA.Math2D.IsFlaotEqual( velocity.x, 0f ) ) {
			    if ( m_animationController != null ) {
                    m_animationController.SetStateStop();
                }
                return true;
            }

			if ( m_animationController != null ) {
                m_animationController.SetStateAttack( false );
            }
            ChangeCharacterDir( velocity, true );

            return true;
		}

		//----------------------------------------
		// [TASK]空中かの判定
		//----------------------------------------
        private bool Task_AirMotion( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			if ( nExecNum < 10 ) {	// 空中にいる間はここに来ないので同じtaskを２個持たないように10frame待つ
				return false;
			}

			// From the tenth run, shows the air animation unless the unit has landed again.
			if ( m_commonStatus.isGround ) {
				return true;
			}

			if ( m_animationController != null ) {
                m_animationController.SetStateAir();
            }
			return true;
		}

		//----------------------------------------
		// [TASK]潜伏アニメ
		//----------------------------------------
		private bool Task_Hide( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// Needs a bool parameter: true plays the hide pose and locks the animator, false
			// unlocks it and refreshes the animation.
			bool isHide = (bool)tParam;

			m_enemyStatus.isHide = isHide;


			if ( m_animationController != null ) {
                if ( m_enemyStatus.isHide ) {
        			m_animationController.PlayHide();
                    m_animationController.SetLock( true );
                }
                else {
			        m_animationController.SetLock( false );
                    m_animationController.ChangeAnimation();
		        }
            }
			return true;
		}

	}

}
