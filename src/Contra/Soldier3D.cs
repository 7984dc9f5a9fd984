//=============================================
// FILE   : Soldier3D.cs
// ABOUT  : Soldier３Dクラス
//=============================================
using UnityEngine;

namespace Contra
{
    //==========================================================
    // クラス
    //==========================================================
    /// <summary>
    /// Soldier３Dクラス
    /// </summary>
    [System.Serializable]
    public class Soldier3D : Enemy
    {
        //-------------------------------------------
        #region 定数列挙定義
        //-------------------------------------------
        /// <summary>
        /// [TASK]タスクタイプ
        /// </summary>
        private enum TASK_TYPE
        {
			/// <summary>
			/// Each value is a category index in m_taskManager. Update executes categories 1
			/// through 9 in ascending order every frame, so STATE decisions run before the SET_AIR,
			/// MOVE, UPDATE_MOVE_STOP and ATTACK tasks they queue, and CHANGE_ANIM runs last.
			/// INITIALIZE is executed separately, before all of them.
			/// </summary>
			INITIALIZE          = 0,    // 初期化系
			SYSTEM              = 1,    // システム
			STATE               = 2,    // モード・状態
			SET_AIR             = 3,    // 着地接触無効
            MOVE                = 4,    // 移動処理
            UPDATE_MOVE_STOP    = 5,    // 移動停止更新処理
            ATTACK              = 6,    // 攻撃処理
            DIE_CHECK           = 7,    // 死亡チェック
            NON_STATE_CHECK     = 8,    // モード無しチェック
            CHANGE_ANIM         = 9,    // アニメーション変更
			/// <summary>
			/// Upper bound of the per-frame loop in Update and excluded from it. The value 10 also
			/// matches the first argument given to the TaskManager constructor.
			/// </summary>
			MAX_NUM             =10,    //
        }
        #endregion
        //=============================================
        // 構造体
        //=============================================
        #region 構造体定義
        /// <summary>
        /// Soldier３Dステータスデータ
        /// </summary>
        [System.Serializable]
        public class StatusData
        {
            /// <summary>
            /// Task_Initialize fills this with the child named "[BulletFirePoint]" under the unit
            /// pivot when that child exists. Task_AttackBomb reads its position as the grenade
            /// spawn point.
            /// </summary>
            public GameObject pivotBulletFirePoint;   // 弾発射点ピボット
            public Vector3  characterDir        = Vector3.right;
        }

        /// <summary>
        /// アタック情報
        /// </summary>
        private class AttackInfo
        {
            /// <summary>
            /// Built by ExecuteAttack and handed to Task_AttackBomb as its task parameter.
            /// ExecuteAttack overwrites this ENEMY_NORMAL_3D default with ENEMY_GRENADE_3D.
            /// </summary>
            public ContraType.BULLET_TYPE   bulletType      = ContraType.BULLET_TYPE.ENEMY_NORMAL_3D; // 弾種
            public Vector3                  targetPos       = Vector3.zero; // 目標位置
            /// <summary>
            /// The shadow path runs from this soldier's own ground position to the target, and
            /// Task_AttackBomb passes both points to Grenade3D.CreateShadow.
            /// </summary>
            public Vector3                  shadowStartPos  = Vector3.zero; // 影開始位置
            public Vector3                  shadowTargetPos = Vector3.zero; // 影目標位置
        }
        #endregion

        //-------------------------------------------
        #region 変数定義
        //-------------------------------------------
        /// <summary>
        /// 敵独自のステータス
        /// </summary>
        [SerializeField]
        protected StatusData m_enemyStatus  = new StatusData();     // 敵独自のステータス


        [SerializeField]
        protected bool          m_runAttack     = false;
        /// <summary>
        /// Seconds StateTask_Move must run before it may switch to the bomb attack, passed as that
        /// task's parameter. For example, 2.0 means the move state must run for more than two
        /// seconds before the soldier throws.
        /// </summary>
        [SerializeField]
        protected float         m_moveTime      = 2.0f;
        /// <summary>
        /// Fetched from the 2D graphics object in Task_Initialize and null until then. Most callers
        /// check it for null before use.
        /// </summary>
        private StormTrooperAnimationController m_animationController = null;

        /// <summary>
        /// Holds every behaviour of this soldier as tasks filed under TASK_TYPE categories. State
        /// changes are made by clearing and adding tasks here rather than through a separate state
        /// field.
        /// </summary>
        private LORBERIA.TaskManager       m_taskManager   = new LORBERIA.TaskManager(10, 50);
        #endregion
        //=============================================
        // 操作定義
        //=============================================
        #region メソッド定義
        //-------------------------------------------
        // [System]開始時処理
        //-------------------------------------------
        /// <summary>
        /// [System]開始時処理
        /// </summary>
        protected override void Start()
        {
            // 基底クラス開始時処理
            base.Start();

            // Manager登録
            m_taskManager.Add((int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task(Task_Initialize));
        }
        //-------------------------------------------
        // [System]更新処理
        //-------------------------------------------
        /// <summary>
        /// [System]更新処理
        /// </summary>
        protected override void Update()
        {
            // The whole frame update, including task execution, runs inside this lock on the
            // instance.
            lock( this )
            {
            // 基底クラス更新
            base.Update();

            // 初期化
            if( !m_taskManager.IsEmpty( (int)TASK_TYPE.INITIALIZE ) )
            {
                // While the initialization task is still queued, only it runs and the update
                // returns here, so no state, movement or attack task executes before
                // Task_Initialize reports success. That task reports failure, and is retried every
                // frame, until the player exists and is initialized.
                m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE );
                return;
            }

            // ポーズ状態
            if( IsPause() )
            {
                // When paused, none of the other categories execute this frame.
                return;
            }

            // Manager更新
            for( int i = 1, cnt = (int)TASK_TYPE.MAX_NUM ; i < cnt ; i++ )
            {
                // Executes category i. The loop starts at 1 to skip INITIALIZE and stops before
                // MAX_NUM.
                m_taskManager.Execute( i );
            }
            }   // lock
        }

        //-------------------------------------------
        // [機体接触]開始時の接触通知
        //-------------------------------------------
        /// <summary>
        /// [機体接触]開始時の接触通知
        /// </summary>
        /// <param name="colData">接触した時の当たり判定情報</param>
        public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
        {
            // 基底クラス機体接触開始時の接触通知
            base.OnUnitCollisionEnter2D( colData );

            // 設置している
            if( m_commonStatus.isGround == true )
            {
                // アニメーション状態を待機にする
                if( m_animationController != null )
                {
                    // Any contact while grounded forces the ground animation state, so landing
                    // after a fall resets the air animation.
                    m_animationController.SetStateGround();
                }
            }

            // 相手ダメージ判定の場合
            if( ( colData.myUnitCol is BodyCollision      ) &&
                ( colData.hitUnitCol is DamageCollision ) &&
                ( IsDead() == false )                    )
            {
                // 死なない場合
                if( !IsDead() )
                {
                    // A hit from a damage collision on the body replaces the current state with
                    // StateTask_Damage unless the death state is already queued. This check keeps
                    // a late hit from overriding the death sequence.
                    if( !m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Dead ) ) )
                    {
                        // 現在のモードマネージャ処理をクリア
                        m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );

                        // パーツ処理をセットする
                        BodyCollision body = (BodyCollision)colData.myUnitCol;
                        // The body collision's hit point is passed as the damage task's parameter,
                        // although StateTask_Damage does not read it.
                        m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Damage ), body.GetHitPoint() );
                    }
                }
            }
        }
        //-------------------------------------------
        // [機体接触]接触継続中の接触通知
        //-------------------------------------------
        /// <summary>
        /// [機体接触]接触継続中の接触通知
        /// </summary>
        /// <param name="colData">接触した時の当たり判定情報</param>
		public override void OnUnitCollisionStay2D( UnitCollisionData colData )
        {
            // 基底クラス機体接触開始時の接触通知
            base.OnUnitCollisionStay2D( colData );

            // 設置している
            if( m_commonStatus.isGround == true )
            {
                // アニメーション状態を待機にする
                if( m_animationController != null )
                {
                    // Same grounding rule as on contact start, repeated every frame of continued
                    // contact so the animation returns to ground even if another path set it to
                    // air.
                    m_animationController.SetStateGround();
                }
            }
        }
        //-------------------------------------------
        // [機体接触]終了時の接触通知
        //-------------------------------------------
        /// <summary>
        /// [機体接触]終了時の接触通知
        /// </summary>
        /// <param name="colData">接触した時の当たり判定情報</param>
        public override void OnUnitCollisionExit2D( UnitCollisionData colData )
        {
            // 基底クラス機体接触開始時の接触通知
            base.OnUnitCollisionExit2D( colData );

            // Leaving a contact while not grounded schedules the air animation. The empty-category
            // test keeps repeated exits from stacking several air tasks.
            if( ( m_commonStatus.isGround == false ) &&
                ( m_taskManager.IsEmpty( (int)TASK_TYPE.SET_AIR ) == true ) )
            {
                // Task_AirMotion waits several executions before acting, so a brief loss of
                // contact does not switch to the air animation.
                m_taskManager.Add( (int)TASK_TYPE.SET_AIR, new LORBERIA.TaskManager.Task( Task_AirMotion ) );
            }
        }
        //-------------------------------------------
        // [操作]終了
        //-------------------------------------------
        /// <summary>
        /// [操作]終了
        /// </summary>
        public override void ControlEnd()
        {
            // A dead soldier keeps its current tasks untouched.
            if( IsDead() )
            {
                return;
            }

            // A queued death state must never be replaced, so this returns before the STATE
            // category is cleared.
            if( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Dead ) ) )
            {
                return;
            }

            // Without manual control there is nothing to hand back, so the autonomous state is
            // left running.
            if( !m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_ManualControl ) ) )
            {
                return;
            }

            // 現在のモードマネージャ処理をクリア
            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );

            // モードをアニメーション状態に戻す
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ) );

            // 攻撃モーション終了にセットする
            m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_AttackEnd ) );
        }

        //-------------------------------------------
        // [操作]移動停止
        //-------------------------------------------
        /// <summary>
        /// [操作]移動停止
        /// </summary>
		public override void ControlMoveStop()
		{
			// 移動
			m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), Vector2.zero );

            // The zero-force move above is queued even for a dead soldier, so its horizontal
            // velocity is still cleared. Only the state switch below depends on being alive.
            if( IsDead() )
            {
                return;
            }

            // Same rule as in ControlEnd: a queued death state is never replaced by manual
            // control.
            if( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Dead ) ) )
            {
                return;
            }

            // 現在のモードマネージャ処理をクリア
            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );

            // リクエストモードを自コントロールへ
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_ManualControl ) );
		}

        //-------------------------------------------
        // [操作]右移動
        //-------------------------------------------
		/// <summary>
		/// [操作]右移動
		/// </summary>
		public override void ControlRightMove()
		{
			// The horizontal force equals the speed to the right, for example m_speed 3 gives (3,
			// 0). Task_Move applies it as the x velocity while keeping the current y velocity.
			Vector2 force = Vector2.right * m_speed;

			// 移動
			m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), force );

				// Ends any attack pose before the alive checks, so a manual move always cancels
				// the attack animation.
				m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_AttackEnd ) );
            // Below here the soldier enters manual control, and the autonomous move and attack
            // states stop running while StateTask_ManualControl fills the STATE category.
            if( IsDead() )
            {
                return;
            }

            if( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Dead ) ) )
            {
                return;
            }

            // 現在のモードマネージャ処理をクリア
            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );

            // リクエストモードを自コントロールへ
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_ManualControl ) );
		}

        //-------------------------------------------
        // [操作]左移動
        //-------------------------------------------
		/// <summary>
		/// [操作]左移動
		/// </summary>
		public override void ControlLeftMove()
		{
			// Mirror of the right move: m_speed 3 gives (-3, 0), which makes Task_Move select the
			// left-facing animation through ChangeCharacterDir.
			Vector2 force = -Vector2.right * m_speed;

			// 移動
			m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), force );

				// As in the right move, the attack pose ends even if the checks below return
				// early.
				m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_AttackEnd ) );
            if( IsDead() )
            {
                return;
            }

            if( m_taskManager.IsTaskType( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Dead ) ) )
            {
                return;
            }

            // 現在のモードマネージャ処理をクリア
            m_taskManager.RemoveCategory( (int)TASK_TYPE.STATE );

            // リクエストモードを自コントロールへ
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_ManualControl ) );
		}

        //-------------------------------------------
        // [持ってる機能]攻撃対象になるか
        //-------------------------------------------
        /// <summary>
        /// [持ってる機能]攻撃対象になるか
        /// </summary>
        /// <returns>
        /// 攻撃対象可否
        /// false:攻撃されない
        /// true :攻撃される
        /// </returns>
        public override bool IsTargetEnable()
        {
            // The result is exactly the base class result, and this override adds no condition of
            // its own.
            if( !base.IsTargetEnable() )
            {
                return false;
            }

            return true;
        }

        //-------------------------------------------
        // [Enemy]移動可否セット
        //-------------------------------------------
        /// <summary>
        /// [Enemy]移動可否セット
        /// </summary>
        public void SetMoveEnable( bool enable )
        {
            // m_isMove gates ExecuteMove and chooses between walking and standing animations in
            // ChangeCharacterDir.
            m_isMove = enable;
            if( !enable )
            {
                // Disabling movement also queues a zero-force move, so the soldier stops at once
                // instead of keeping its last horizontal velocity.
                m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), Vector2.zero );
            }
        }

        #region プライベートメソッド
        //-------------------------------------------
        // [判定]地面障害物か
        //-------------------------------------------
        /// <summary>
        /// [判定]地面障害物か
        /// </summary>
        /// <returns></returns>
        private bool IsBackgroundWallArea()
        {
            // True when this soldier's position lies in the background wall area rectangle of its
            // 3D info, tested with a (0.9, 1.0) extent. Entry movement, the move-to-attack
            // transition and ExecuteAttack all depend on it.
            return LORBERIA.Math2D.IsRectInPoint( GetInfo3D().GetBackgroundWallAreaRect(), this.transform.position, new Vector2( 0.9f, 1.0f ) );
        }
        //-------------------------------------------
        // [取得]プレイヤー攻撃の位置
        //-------------------------------------------
        /// <summary>
        /// [取得]プレイヤー攻撃の位置
        /// </summary>
        /// <returns>攻撃位置取得</returns>
        private Vector3 GetPlayerAttackTargetPos()
        {
            // With no player, the target falls back to the origin.
            Player player = ContraGameEngine.GetCommonWork().Player;
            if( player == null )
            {
                return Vector3.zero;
            }

            Vector3 targetPos = Vector3.zero;
            // The bool result is not checked, so targetPos holds whatever GetGroundPosition
            // writes, starting from zero.
            player.GetGroundPosition( ref targetPos, 0.0f );
            return targetPos;
        }
        //-------------------------------------------
        // [処理]移動
        //-------------------------------------------
        /// <summary>
        /// [処理]移動
        /// </summary>
        /// <param name="speed">移動速度</param>
        //-------------------------------------------
        private bool ExecuteMove( float speed )
        {
            // With movement disabled, nothing is queued and the caller sees false, the same as for
            // a normal step.
            if( !m_isMove )
            {
                return false;
            }

            // 地面位置を取得する
            Vector3 groundPos = Vector3.zero;
            // Edge and wall probes run only when ground is found below. Without ground, the
            // soldier keeps walking forward.
            bool isGround = GetGroundPosition( ref groundPos, 0.0f );
            if( isGround )
            {
                // The probe point is lifted 0.1 above the ground so the checks start just over the
                // surface.
                groundPos.Set( groundPos.x, groundPos.y + 0.1f, groundPos.z );

                    // 落下判定位置との高さの差が1以上ならば
                    if( !m_isFall && IsFallPoint( groundPos, m_charaStatus.characterDir, 0.5f ) )
                    {
                        // 移動
                        m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), new Vector2( -m_charaStatus.characterDir.x * speed, 0.0f ) );
                        // Reversal: facing right (characterDir.x 1) at speed 2 queues (-2, 0),
                        // which Task_Move passes to ChangeCharacterDir. True tells the caller the
                        // soldier turned back, though the callers in this class ignore the result.
                        return true;
                    }
                    else if( IsWallPoint( groundPos, m_charaStatus.characterDir, 0.5f ) )
                    {
                        m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), new Vector2( -m_charaStatus.characterDir.x * speed, 0.0f ) );
                        // A wall ahead reverses direction the same way. Unlike the edge test, it
                        // is also checked while m_isFall is set.
                        return true;
                    }
            }

            // 現在方向に移動する
            Vector2 force = new Vector2( m_charaStatus.characterDir.x * speed, 0.0f );
            // A normal step in the current facing direction at the given speed, for example
            // characterDir.x -1 and speed 2 give (-2, 0).
            m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), force );

            return false;
        }

        //-------------------------------------------
        // [処理]アタック
        //-------------------------------------------
        /// <summary>
        /// [処理]アタック
        /// </summary>
        /// <param name="targetPos">攻撃する位置</param>
        private bool ExecuteAttack( Vector3 targetPos )
        {
            // 背景地面じゃない場所の場合
            if( !IsBackgroundWallArea() )
            {
                // Outside the wall area no attack is queued, and StateTask_AttackBomb reacts to
                // false by returning to the move state.
                return false;
            }

            ContraType.BULLET_TYPE  bullet  = ContraType.BULLET_TYPE.ENEMY_GRENADE_3D;
            // The grenade's reload value becomes the recovery wait that follows the throw.
            Bullet.Status           bStatus = Bullet.GetStatus( bullet );

            AttackInfo attack   = new AttackInfo();
            attack.bulletType = bullet;
            // The aim point is read fresh from the player's ground position.
            attack.targetPos = GetPlayerAttackTargetPos();

            // The shadow starts at this soldier's own ground position.
            GetGroundPosition( ref attack.shadowStartPos, 0.0f );
            attack.shadowTargetPos = attack.targetPos;

            // 隙
            float pawTime = bStatus.reload;

            // 攻撃
            m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(  Task_AttackBomb ), attack );

            // 硬直
            m_taskManager.Add( (int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task( Task_Wait ), pawTime );

            // Both ATTACK tasks are queued, the throw first and then the reload wait.
            // StateTask_AttackBomb waits until the whole ATTACK category is empty, so the recovery
            // time is part of the attack state.
            return true;
        }
        //-------------------------------------------
        // [処理]キャラ方向変更
        //-------------------------------------------
        /// <summary>
        /// [処理]キャラ方向変更
        /// </summary>
        /// <param name="dir">変更する方向</param>
        /// <param name="move">移動状態か</param>
        /// <returns>
        /// 正面可否
        /// false:背面
        /// true :正面
        /// </returns>
        //-------------------------------------------
        protected override bool ChangeCharacterDir( Vector3 dir, bool move )
        {
            // 正面向きにする
            bool ret = base.ChangeCharacterDir( dir, true );

            // The animation depends on the sign of dir.x and on m_isMove rather than on the move
            // argument, which is always passed to the base as true. A dir.x of exactly zero keeps
            // the current animation.
            if( dir.x < 0.0f )
            {
                if( m_animationController != null )
                {
                    if( m_isMove == true )
                    {
	                    m_animationController.SetStateMoveLeft();
                    }
                    else
                    {
	                    m_animationController.SetStateLeft();
                    }
                }
            }
            else if( 0.0f < dir.x )
            {
                if( m_animationController != null )
                {
                    if( m_isMove == true )
                    {
	                    m_animationController.SetStateMoveRight();
                    }
                    else
                    {
	                    m_animationController.SetStateRight();
                    }
                }
            }
            // The base result is returned unchanged.
            return ret;
        }
        #endregion
        //=============================================
        // メソッド
        //=============================================
        #region プライベートメソッド定義

        //-------------------------------------------
        // [Task]初期化処理
        //-------------------------------------------
        private bool Task_Initialize( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // Returning false leaves initialization pending, so Update retries it next frame until
            // the player exists and is initialized.
            Player player = ContraGameEngine.GetCommonWork().Player;
            if( player == null )
            {
                return false;
            }
            if( !player.IsInitialized() )
            {
                return false;
            }

            // 3D情報設定
            InitializeInfo3D( Info3D.AREA.FORWARD );

            // コンポーネント設定
            SetupComponent();

            // プレイヤーのある方向を向く
            Vector3 targetPos = player.transform.position - transform.position;
            // The soldier faces the player, and a player at exactly the same x counts as being to
            // the left.
            m_charaStatus.characterDir = ( 0.0 < targetPos.x ) ? Vector3.right : Vector3.left;

            if( m_charaStatus.characterDir.x < 0.0f )
            {
                // Facing left is shown by mirroring the local x scale.
                transform.localScale    = new Vector3( -transform.localScale.x, transform.localScale.y, transform.localScale.z );
            }
            // アニメーション初期化
            GameObject graphics2d   = GetUnitGraphics2DObject();
            // The controller may be missing, and the code here checks for null before using it.
            m_animationController   = graphics2d.GetComponent<StormTrooperAnimationController>();
            if( m_animationController != null )
            {
                // The starting animation is ground or air, depending on the current grounded flag.
                m_animationController.ClearState();
                if( m_commonStatus.isGround == true )
                {
				    m_animationController.SetStateGround();
                }
                else
                {
				    m_animationController.SetStateAir();
                }
            }
            // Task_ChangeAnimation always returns false, so this category applies the chosen
            // animation state once per frame until Task_DieCheck clears all tasks.
            m_taskManager.Add( (int)TASK_TYPE.CHANGE_ANIM, new LORBERIA.TaskManager.Task( Task_ChangeAnimation ) );

            GameObject unitPivotObject  = GetUnitPivotObject();
            if( unitPivotObject != null )
            {
                // Looks up the fire point child by name. If it is absent, pivotBulletFirePoint
                // keeps its serialized value.
                Transform trans = unitPivotObject.transform.FindChild( "[BulletFirePoint]" );
                if( trans != null )
                {
                    m_enemyStatus.pivotBulletFirePoint = trans.gameObject;
                }
            }

            // 速度リセット
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;

            // 開始の位置によって正面かを決める
            m_commonStatus.isDeadPositionFront = false;

            // 初期登場モードへ
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_EntryMove ) );

            // 状態チェック
            m_taskManager.Add( (int)TASK_TYPE.DIE_CHECK, new LORBERIA.TaskManager.Task( Task_DieCheck ) );
            // Both checks stay queued every frame, the die check until death and the state check
            // always. The state check calls ControlKill whenever STATE is empty, which is why
            // every state task queues its successor before finishing.
            m_taskManager.Add( (int)TASK_TYPE.NON_STATE_CHECK, new LORBERIA.TaskManager.Task( Task_NonStateCheck ) );

            // 初期化終了
            InitializeFinished();

            // Returning true completes initialization, so from the next frame Update runs the task
            // categories.
            return true;
        }
        //-------------------------------------------
        //  [状態]マニュアルコントロール状態更新
        //-------------------------------------------
        private bool StateTask_ManualControl( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // Always false, so the manual-control state never ends by itself. It keeps the STATE
            // category non-empty while the Control methods drive movement, until ControlEnd or
            // death replaces it.
            return false;
        }
        //-------------------------------------------
        //  [状態]初回登場モード
        //-------------------------------------------
        private bool StateTask_EntryMove( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // Nothing happens until the soldier is active for the game camera and standing on
            // ground.
            if( IsActive( ContraGameEngine.GetInstance().GetGameCamera() ) == true )
            {
				// 地面にいる場合
				if( m_commonStatus.isGround == true )
				{
					// 移動実行
					ExecuteMove( m_speed );

					// 設置可能な位置の場合は
					if( this.IsBackgroundWallArea() == true )
					{
						// 移動
						m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ), m_moveTime );
						// Entry ends once the soldier has walked into the background wall area.
						// The move state receives m_moveTime as its delay before the first attack.
						return true;
					}
				}
            }

            // Until then, the soldier keeps walking each frame.
            return false;
        }
        //-------------------------------------------
        // [状態]移動
        //-------------------------------------------
        private bool StateTask_Move( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // プレイヤー情報生成
            Player player = ContraGameEngine.GetCommonWork().Player;
            if( player == null )
            {
                // Without a player, the state idles without moving.
                return false;
            }

            // 設置していない
            if( m_commonStatus.isGround == false )
            {
                if( m_animationController != null )
                {
                    // In the air, the attack pose is cleared and no move is issued.
                    m_animationController.SetStateAttack( false );
                }
                return false;
            }

            // 追撃時間
            if( IsAttackEnable() )
            {
                float waitTime = 0.0f;
                if( tParam != null )
                {
                    // When given, the parameter must be a boxed float: m_moveTime or 0.5 from the
                    // other states. ControlEnd and StateTask_Damage give none, which means a delay
                    // of zero.
                    waitTime = (float)tParam;
                }

                // 攻撃状態への遷移
                if( ( waitTime < fExecSec ) && ( IsBackgroundWallArea() ) )
                {
                    // 移動停止
                    m_taskManager.Add( (int)TASK_TYPE.UPDATE_MOVE_STOP, new LORBERIA.TaskManager.Task( Task_Move ), Vector2.zero );

                    // 移動直後なので少し待つ
                    m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( Task_Wait ), 0.3f);

                    // 爆弾攻撃モードへ
                    m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_AttackBomb ) );

                    // Example: with a parameter of 2.0, the soldier walks until the task has run
                    // over 2.0 seconds while IsAttackEnable is true and it stands in the wall
                    // area. It then stops, pauses 0.3 seconds in a Task_Wait state and enters
                    // StateTask_AttackBomb.
                    return true;
                }
            }

            // 移動処理
            if( m_isMove == true )
            {
                if( m_animationController != null )
                {
                    m_animationController.SetStateAttack( false );
                }

                // 移動実行
                ExecuteMove( m_speed );
            }

            // Staying false keeps the patrol going every frame, and ExecuteMove itself turns at
            // edges and walls.
            return false;
        }
        //-------------------------------------------
        // [状態]攻撃状態（爆弾）
        //-------------------------------------------
        private bool StateTask_AttackBomb( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // プレイヤー情報生成
            Player player = ContraGameEngine.GetCommonWork().Player;
            if( player == null )
            {
                return false;
            }

            // ローカル処理Objectを取得
            System.Object obj = m_taskManager.GetLocalData( tThis );
            // Null local data marks the first execution, so the throw is set up once and later
            // executions only wait.
            if( obj == null )
            {
                // プレイヤーのいる方向を向く
                Vector3 targetPos = player.transform.position - transform.position ;
                // Here too, a player at the same x counts as being to the left.
                Vector3 bombDir = ( 0.0 < targetPos.x ) ? Vector3.right : Vector3.left;
                ChangeCharacterDir( bombDir, true );

                m_animationController.SetStateStop();

                // ターゲットのいる位置へ攻撃する
                Vector3 targetPos2 = Vector3.zero;
                bool isGround = player.GetGroundPosition( ref targetPos2, 0.0f );
                // A throw is attempted only when the player stands on ground and no other grenade
                // is within 1.0 of that point. Otherwise nothing is queued, and once ATTACK is
                // empty the state returns to moving with m_moveTime.
                if( isGround && !IsUtility.IsOtherGrenade( targetPos2, 1.0f ) )
                {
                    // 守備隊のグレネード攻撃をしたか
                    bool result = ExecuteAttack( targetPos2 );
                    if( !result )
                    {
                        // The soldier is outside the wall area, so it walks again and may retry
                        // after 0.5 seconds.
                        m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ), 0.5f );
                        return true;
                    }
                }


                // 実行した
                m_taskManager.SetLocalData( tThis, true );

                // Marks the setup as done and waits. The check below runs from the next execution.
                return false;
            }

            // 攻撃処理が終わるまで待つ
            if( !m_taskManager.IsEmpty( (int)TASK_TYPE.ATTACK ) )
            {
                // The throw or the reload wait queued by ExecuteAttack is still running.
                return false;
            }

            // 移動モードへ
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ), m_moveTime );

            return true;
        }
        //-------------------------------------------
        // [状態]ダメージ状態
        //-------------------------------------------
        private bool StateTask_Damage( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            if( IsDead() )
            {
                // A dead soldier leaves this state at once, and Task_DieCheck then replaces the
                // STATE category with the death state.
                return true;
            }

            if( nExecNum == 1 )
            {
                // The first execution only holds the state, so a hit interrupts movement for one
                // update.
                return false;
            }

            // 移動モードへ
            m_taskManager.AddNext( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Move ) );

            // From the second execution, the move state is queued with no parameter, which lets it
            // attack again as soon as its time exceeds zero.
            return true;
        }
        //-------------------------------------------
        // [状態]撃破状態
        //-------------------------------------------
        private bool StateTask_Dead( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            if( nExecNum == 1 )
            {
                // Setup on the first execution: face right, stop, and launch upward with a force
                // of 400 under a gravity scale of 2.
                ChangeCharacterDir( Vector3.right, false );
                GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                GetComponent<Rigidbody2D>().AddForce( Vector2.up * 400.0f );
                GetComponent<Rigidbody2D>().gravityScale = 2;

                // アイテムをランダムにドロップ
                Item item = DropItem( false );
                // A dropped item is thrown toward the spot under this soldier, using this
                // soldier's x and the player's ground height.
                if( item != null )
                {
                    Player player = ContraGameEngine.GetCommonWork().Player;
                    Vector3 groundPos = Vector3.zero;
                    player.GetGroundPosition( ref groundPos, 0.0f );

                    groundPos.Set( this.transform.position.x, groundPos.y, groundPos.z );
                    item.Throw( item.GetPositionOnFoot( groundPos ), 2.0f, 1.0f );
                }

                // Clearing the grounded flag keeps the fall below running until isGround becomes
                // true again.
                m_commonStatus.isGround = false;
                return false;
            }

            // ダメージアニメーション
            if( nExecNum == 2 )
            {
                if( m_animationController != null )
                {
	                // Task_DieCheck removed every task, including CHANGE_ANIM, so the damage
	                // animation is applied here directly.
	                m_animationController.SetStateDamage(0);
					m_animationController.ChangeAnimation();
                }

                return false;
            }

            // Each later execution shrinks the soldier by 0.3 percent, to about 0.74 of its size
            // after 100 executions, and removes horizontal drift.
            this.transform.localScale = this.transform.localScale * 0.997f;
            GetComponent<Rigidbody2D>().velocity = new Vector2( 0.0f, GetComponent<Rigidbody2D>().velocity.y );

            if( !m_commonStatus.isGround )
            {
                return false;
            }

            // Once landed, the body is made kinematic and stopped, so it stays in place for the
            // fade.
            GetComponent<Rigidbody2D>().isKinematic = true;
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;

            // AddNext queues the fade-out state to follow this one.
            m_taskManager.AddNext( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_DeadWait ) );

            return true;
        }
        //-------------------------------------------
        // [状態]撃破状態：待機
        //-------------------------------------------
        private bool StateTask_DeadWait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // Velocity is zeroed on every execution, so the body does not move during the fade.
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;

            if( nExecNum == 1 )
            {
                // A one-second fade out starts on the first execution.
                SystemEffect.StartFadeEffect( this.gameObject, FadeEffect.FADE_TYPE.FADE_OUT, 1.0f );
                return false;
            }

            if( SystemEffect.IsEffect<FadeEffect>( this.gameObject ) )
            {
                // Waits while a FadeEffect is still on this object.
                return false;
            }

            // Destroying the object ends this soldier.
            GameObject.Destroy( this.gameObject );
            return true;
        }
        //-------------------------------------------
        // [Task]死亡チェック
        //-------------------------------------------
        private bool Task_DieCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // 死亡状態でない
            if( !IsDead() )
            {
                // While alive, the check stays queued and runs every frame.
                return false;
            }

            // 現在の処理をリセットする
            m_taskManager.RemoveAll();

            // 撃破状態へ
            m_taskManager.Add( (int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task( StateTask_Dead ) );

            // RemoveAll also drops this task and the NON_STATE_CHECK and CHANGE_ANIM tasks, so
            // only the death chain runs from here on.
            return true;
        }
        //-------------------------------------------
        // [Task]モードが無いか
        //-------------------------------------------
        private bool Task_NonStateCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // モードがなければエラー終了
            if( m_taskManager.IsEmpty( (int)TASK_TYPE.STATE ) )
            {
                // An empty STATE category means no state queued a successor, and the soldier is
                // then removed with ControlKill instead of standing idle.
                ControlKill();
            }
            // Always false, so the check stays active.
            return false;
        }
        //-------------------------------------------
        // [Task]アニメーション変更
        //-------------------------------------------
        private bool Task_ChangeAnimation( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            if( m_animationController != null )
            {
	            // Applies whatever animation state the other tasks set this frame, since
	            // CHANGE_ANIM is last in the loop.
	            m_animationController.ChangeAnimation();
            }
            return false;
        }

        //-------------------------------------------
        // [Task]移動停止更新処理
        //-------------------------------------------
		private bool Task_UpdateMoveStop( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			// まだ移動する場合は何もしない
			if( !m_taskManager.IsEmpty( (int)TASK_TYPE.UPDATE_MOVE_STOP ) )
			{
				return false;
			}

            // Clears horizontal velocity, keeping vertical velocity, only when no UPDATE_MOVE_STOP
            // task remains queued.
            GetComponent<Rigidbody2D>().velocity = new Vector2( 0.0f, GetComponent<Rigidbody2D>().velocity.y );

			return false;
		}

        //-------------------------------------------
        // [Task]待機
        //-------------------------------------------
        private bool Task_Wait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // tParam must be a boxed float, as given by ExecuteAttack's reload value and
            // StateTask_Move's 0.3.
            float waitSec = (float)tParam;

            // 待機時間が経過していない
            if( fExecSec < waitSec )
            {
                return false;
            }
            // Completes once execution time reaches the wait.
            return true;
        }

        //-------------------------------------------
        // [Task]アタック
        //-------------------------------------------
        private bool Task_AttackBomb( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam  )
        {
            // プレイヤー情報生成
            Player player = ContraGameEngine.GetCommonWork().Player;
            if( ( player == null ) || ( tParam == null ) )
            {
                // A missing player or parameter ends the throw at once.
                return true;
            }

            // 新しいターゲット位置になっている場合
            AttackInfo attack = null;
            if( tParam is AttackInfo )
            {
                attack = (AttackInfo)tParam;
            }
            else
            {
                return false;
            }

            // カウント１だったら攻撃アニメーション
            if( nExecNum == 1 )
            {
                if( m_animationController != null )
                {
	                // The first execution only starts the bomb attack animation.
	                m_animationController.SetStateAttack(true);
	                m_animationController.SetStateAttackTypeBomb();
					m_animationController.ChangeAnimation();
                }

                return false;
            }

            // 発射時間になるまで待機する
            float waitTime = 0.25f;
            if( fExecSec < waitTime )
            {
                // The grenade leaves 0.25 seconds into the task.
                return false;
            }

            // 生成
            object localObject = m_taskManager.GetLocalData( tThis );
            // Local data is set after spawning, so each task spawns one grenade however many
            // frames it keeps running.
            if( localObject == null )
            {
                // エネミー実弾生成
                Vector3 pos = m_enemyStatus.pivotBulletFirePoint.transform.position;
                Bullet bullet = Bullet.CreateBullet( this, attack.bulletType, pos );

                // グレネードなら
                if( bullet is Grenade3D )
                {
                    Grenade3D grenade = (Grenade3D)bullet;
                    Vector3 targetPos = attack.targetPos;
                    Rect rect = grenade.GetUnitGraphics2DBounds( false );
                    // distanceY is the distance from the bottom of the bounds to their centre, for
                    // example 0.3 for yMin 0 and centre y 0.3. The grenade therefore lands with
                    // its centre that far above the target ground.
                    float distanceY = rect.center.y - rect.yMin;
                    targetPos.Set( targetPos.x, targetPos.y + distanceY, targetPos.z );
                    float h = 0.0f;
                    float disH = targetPos.y - pos.y;
                    if( 0 < disH )
                    {
                        // Arc height: when the target is disH above the fire point, a random 2 to
                        // 4 is added on top, so disH 1 gives 3 to 5. Level or lower targets get a
                        // flat 1 to 1.5.
                        h = Random.Range( 2.0f, 4.0f ) + disH;
                    }
                    else
                    {
                        h = Random.Range( 1.0f, 1.5f );
                    }
		            // The throw speed is read from the ENEMY_GRENADE status.
		            Bullet.Status s = Bullet.GetStatus(ContraType.BULLET_TYPE.ENEMY_GRENADE);
                    grenade.Throw( targetPos, h, s.speed );
                    grenade.CreateShadow( attack.shadowStartPos, attack.shadowTargetPos );
	
	                // 投げる音を再生
	                ContraGameEngine.GetInstance().GetSoundEngine().Play( SoundDefine.LabelString.CT_SE_ENE_THROW );
                }
                // グレネードでないなら
                else
                {
                    // Anything other than a Grenade3D created for this type is destroyed
                    // immediately.
                    GameObject.Destroy( bullet.gameObject );
                }

                m_taskManager.SetLocalData( tThis, true );
            }

            // After the throw, the task waits for the attack animation to finish and then clears
            // the attack pose.
            if( !m_animationController.IsAnimationFinished() )
            {
                return false;
            }

			m_animationController.SetStateAttack(false);
			m_animationController.ChangeAnimation();

            // Completing here lets the reload Task_Wait queued behind it run.
            return true;
        }
        //-------------------------------------------
        // [Task]アタック終了
        //-------------------------------------------
		private bool Task_AttackEnd( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
		{
			if( m_animationController != null )
			{
				// One-shot: clears the attack pose and completes.
				m_animationController.SetStateAttack(false);
			}

			return true;
		}
        //-------------------------------------------
        // [Task]次のアタックまで待機
        //-------------------------------------------
        private bool Task_NextAttackWait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // 回転で向きを制御する
            if( !m_isMove && IsAttackEnable() )
            {
                // プレイヤー情報生成
                Player player = ContraGameEngine.GetCommonWork().Player;
                if( player == null )
                {
                    return false;
                }

                Vector3 targetPos = player.transform.position - transform.position;
                // A 0.1 dead zone stops the soldier flipping back and forth when the player is
                // almost straight above.
                if( Mathf.Abs( targetPos.x ) > 0.1f )
                {
                    Vector3 dir = ( 0.0 < targetPos.x ) ? Vector3.right : Vector3.left;
                    ChangeCharacterDir( dir, true );
                }
            }

            // 待機時間
            float waitTime = (float)tParam;

            // As in Task_Wait, tParam must be a boxed float, and the task completes when execution
            // time reaches it.
            if( fExecSec < waitTime )
            {
                return false;
            }
            return true;
        }
        //-------------------------------------------
        // [Task]移動
        //-------------------------------------------
        private bool Task_Move( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            Vector2 force = Vector2.zero;
            if( ( tParam != null ) &&
                ( tParam is Vector2 ) )
            {
                // Any other parameter type leaves the force at zero, which stops the soldier.
                force = (Vector2)tParam;
            }

            // 判断
            GetComponent<Rigidbody2D>().velocity = new Vector2( force.x, GetComponent<Rigidbody2D>().velocity.y );

            // 移動停止している場合
            if( force.x == 0 )
            {
                // 待機にする
                if( m_animationController != null )
                {
                    // A zero force stops horizontal movement and shows the standing animation
                    // without turning.
                    m_animationController.SetStateStop();
                }
                return true;
            }

            // The Vector2 force converts to a Vector3, and the sign of its x picks the left or
            // right animation in ChangeCharacterDir.
            ChangeCharacterDir( force, true );

            // Move tasks are one-shot: each applies its velocity once and completes. Continuous
            // walking comes from the state task queueing a new move each frame.
            return true;
        }
        //-------------------------------------------
        // [Task]空中
        //-------------------------------------------
        private bool Task_AirMotion( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // 10カウント以下は処理しない（空からの地面防止）
            if( nExecNum < 10 )
            {
                return false;
            }

            // 設置している
            if( m_commonStatus.isGround == true )
            {
                // If the soldier landed during the delay, the task completes without changing the
                // animation.
                return true;
            }

            // アニメーション状態を空中にする
            if( m_animationController != null )
            {
                // The soldier is still airborne after the delay.
                m_animationController.SetStateAir();
            }

            return true;
        }
        #endregion
        #endregion
    }
}
