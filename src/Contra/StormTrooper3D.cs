/*
 * Drives an enemy that walks along the ground, turns back at cliffs and walls, and fires aimed 3D
 * bullets at the player while it is inside the background wall area. All behaviour is made of
 * callbacks registered in a task manager under the TASK_TYPE categories. Update runs the
 * INITIALIZE category alone until it is finished, then runs every other category once per frame in
 * enum order. The STATE category holds the current behaviour (entry walk, move, standing attack,
 * damage, manual control, death), and each state hands over by adding its successor before it
 * returns true. MOVE and ATTACK tasks carry parameters such as velocities, wait seconds and
 * AttackInfo. Collision callbacks and the Control* methods replace the state from outside the
 * frame loop, and on death every task is cleared and a death sequence ends by destroying the
 * GameObject.
 */
using UnityEngine;
namespace Contra
{
	/// <summary>
	/// 3Dストーム・トルーパー (敵キャラの一種)
	/// </summary>
	public class StormTrooper3D : Enemy
	{
		/// <summary>
		/// タスクの種類 (実行順)
		/// </summary>
		private enum TASK_TYPE
		{
			/// <summary>
			/// Categories run in this numeric order each frame, so state decisions come before
			/// movement and attack tasks, death is checked after them, and the animation is
			/// refreshed last.
			/// </summary>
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
			//--------
			MAX_NUM
		}

		/// <summary>
		/// Inspector-editable data; pivotBulletFirePoint is filled during initialization from a
		/// child named [BulletFirePoint] under the unit pivot, and Task_AttackShot spawns bullets
		/// at its position.
		/// </summary>
		[System.Serializable]
		public class StatusData
		{
			public GameObject pivotBulletFirePoint; // ピボット(弾の発射位置)
			public Vector3 characterDir = Vector3.right;
		}
		[SerializeField]
		protected StatusData m_enemyStatus = new StatusData();

		/// <summary>
		/// When true, the enemy fires while walking (ExecuteRunAttack from StateTask_Move) and
		/// keeps the attack animation on after shots; when false, walking clears the attack flag
		/// and each standing shot ends the attack animation.
		/// </summary>
		[SerializeField]
		protected bool m_runAttack = true;
		/// <summary>
		/// Seconds that StateTask_Move must have been running before it may switch to the standing
		/// attack; it is passed as that state's task parameter.
		/// </summary>
		[SerializeField]
		protected float m_moveTime = 2.0f;

		/// <summary>
		/// Looked up on the 2D graphics object during initialization and may stay null, so every
		/// use is null-checked.
		/// </summary>
		private StormTrooperAnimationController m_animationController = null;
		/// <summary>
		/// Sized by MAX_NUM so that each TASK_TYPE value has its own category.
		/// </summary>
		private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager((int)TASK_TYPE.MAX_NUM);

		/// <summary>
		/// 開始処理
		/// </summary>
		protected override void Start()
		{
			// Only the initialization task is registered here; Task_Initialize adds all the other
			// tasks once the player is ready.
			base.Start();
			m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize);
		}

		/// <summary>
		/// 更新
		/// </summary>
		protected override void Update()
		{
			lock (this)
			{
				base.Update();
				//------------------------------------------
				// 初期化処理
				//------------------------------------------
				if (!m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE))
				{
					// The frame ends here whenever the INITIALIZE category was non-empty at the
					// check, so no other category runs until initialization has finished, even
					// when paused.
					m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
					return;
				}
				//------------------------------------------
				// ポーズ状態なら、処理中断
				//------------------------------------------
				if (IsPause())
				{
					// Pause skips every gameplay category for this frame.
					return;
				}
				//------------------------------------------
				// 各状態処理
				//------------------------------------------
				for (int i = (int)TASK_TYPE.SYSTEM; i < (int)TASK_TYPE.MAX_NUM; i++)
				{
					// Runs SYSTEM through CHANGE_ANIM in enum order; a task added during this loop
					// to a category that has already been passed is not reached until the next
					// frame.
					m_taskManager.Execute(i);
				}
			}
		}

		/// <summary>
		/// 衝突時
		/// </summary>
		public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
		{
			base.OnUnitCollisionEnter2D(colData);
			//------------------------------------------
			// 地面の有無をチェック
			//------------------------------------------
			if (m_commonStatus.isGround)
			{
				// Every enter and stay event that finds ground refreshes the animator's grounded
				// flag.
				if (m_animationController != null)
				{
					m_animationController.SetStateGround();
				}
			}
			//------------------------------------------
			// その他衝突
			//------------------------------------------
			if (colData.myUnitCol is BodyCollision && // 自分が、ボディ
				colData.hitUnitCol is DamageCollision) // 相手がダメージを受ける側
			{
				// A contact between this body and a damage collision interrupts the current state
				// with StateTask_Damage unless the enemy is dying. The hit point is passed as the
				// task parameter. The STATE category is emptied first so that the damage task does
				// not run alongside the old state.
				if (!IsDead() && // 死んでいないとき && 
					!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead)) // 死んでいる処理以外のとき
				{
					m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
					BodyCollision my = (BodyCollision)colData.myUnitCol;
					m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Damage, my.GetHitPoint());
				}
			}
		}

		/// <summary>
		/// 衝突時
		/// </summary>
		public override void OnUnitCollisionStay2D(UnitCollisionData colData)
		{
			base.OnUnitCollisionStay2D(colData);
			//------------------------------------------
			// 地面の有無をチェック
			//------------------------------------------
			if (m_commonStatus.isGround)
			{
				if (m_animationController != null)
				{
					m_animationController.SetStateGround();
				}
			}
		}

		/// <summary>
		/// 衝突時
		/// </summary>
		public override void OnUnitCollisionExit2D(UnitCollisionData colData)
		{
			base.OnUnitCollisionExit2D(colData);
			//------------------------------------------
			// 地面の有無をチェック
			//------------------------------------------
			if (!m_commonStatus.isGround)
			{
				// The emptiness check stops repeated exit events from stacking several copies of
				// Task_AirMotion.
				if (m_taskManager.IsEmpty((int)TASK_TYPE.SET_AIR))
				{
					m_taskManager.Add((int)TASK_TYPE.SET_AIR, Task_AirMotion);
				}
			}
		}

		/// <summary>
		/// 操作終了時
		/// </summary>
		public override void ControlEnd()
		{
			// 死亡処理中なら、無効
			if (IsDead() || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}
			// 手動操作中のみ有効
			if (!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_ManualControl))
			{
				// Manual control can only be ended while StateTask_ManualControl is the state;
				// otherwise the call changes nothing.
				return;
			}
			// 前の状態を解除
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			// 移動処理へ変更
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
			// 攻撃終了時のタスクも追加
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);
		}

		/// <summary>
		/// 移動を停止
		/// </summary>
		public override void ControlMoveStop()
		{
			// 移動量を0にして、停止
			m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, Vector2.zero);
			// 死亡処理中は無効
			if (IsDead() || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				// The zero-velocity Move task is queued before this check, so horizontal motion
				// stops even while dying; only the switch to manual control is refused.
				return;
			}
			// 前の状態を解除
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			// 手動操作を有効
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_ManualControl);
		}

		/// <summary>
		/// 右への移動を開始
		/// </summary>
		public override void ControlRightMove()
		{
			// Example: with m_speed 3 this is (3, 0), which Task_Move applies before turning the
			// enemy right. The move task and the attack-end task are both added before the death
			// check.
			Vector2 tMoveDir = Vector2.right * m_speed;
			// 右へ移動
			m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, tMoveDir);
			// 攻撃終了時のタスクも追加
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);
			// 死亡処理中は無効
			if (IsDead() || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}
			// 前の状態を解除
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			// 手動操作を有効
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_ManualControl);
		}

		/// <summary>
		/// 左への移動を開始
		/// </summary>
		public override void ControlLeftMove()
		{
			// Same as ControlRightMove but mirrored: with m_speed 3 this is (-3, 0).
			Vector2 tMoveDir = -Vector2.right * m_speed;
			// 左へ移動
			m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, tMoveDir);
			// 攻撃終了時のタスクも追加
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);
			// 死亡処理中は無効
			if (IsDead() || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}
			// 前の状態を解除
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			// 手動操作を有効
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_ManualControl);
		}

		/// <summary>
		/// ターゲット可能状態かを判定する
		/// </summary>
		public override bool IsTargetEnable()
		{
			//------------------------------------------
			// 死亡時は、ターゲットにはならない
			//------------------------------------------
			if (!base.IsTargetEnable())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 移動状態を設定
		/// </summary>
		public void SetMoveEnable(bool enable)
		{
			// m_isMove gates ExecuteMove and also chooses between the moving and standing
			// animation variants in ChangeCharacterDir.
			m_isMove = enable;
			//--------------------------------------
			// 移動しないなら、速度を0に設定
			//--------------------------------------
			if (!enable)
			{
				// Disabling also queues a zero-velocity Move, so the body does not keep its
				// previous horizontal speed.
				m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, Vector2.zero);
			}
		}

		/// <summary>
		/// 背景の壁エリアに居る場合true
		/// </summary>
		private bool IsBackgroundWallArea()
		{
			// Tests the current position against the background wall rectangle from Info3D,
			// passing a fixed (0.9, 1.0) vector to the test. The entry walk, the switch from
			// moving to attacking and both attack routines depend on this result.
			return LORBERIA.Math2D.IsRectInPoint(GetInfo3D().GetBackgroundWallAreaRect(), transform.position, new Vector2(0.9f, 1.0f));
		}

		/// <summary>
		/// プレイヤーへ攻撃する座標
		/// </summary>
		private Vector3 GetPlayerAttackTargetPos()
		{
			//------------------------------------------
			// 判定用のプレイヤーを取得
			//------------------------------------------
			Player tPlayer = ContraGameEngine.GetCommonWork().Player;
			if (tPlayer == null)
			{
				// Without a player, the target falls back to the world origin.
				return Vector3.zero;
			}
			//------------------------------------------
			// 攻撃の目標座標を計算
			//------------------------------------------
			return tPlayer.GetAttackTargetPoint();
		}

		/// <summary>
		/// 移動処理
		/// </summary>
		/// <param name="speed">移動速度</param>
		/// <returns>壁または足場が無いときにtrue</returns>
		private bool ExecuteMove(float speed)
		{
			//------------------------------------------
			// 移動不可能なら、無効
			//------------------------------------------
			if (!m_isMove)
			{
				// Returns false without queuing a Move task, so the body keeps whatever horizontal
				// velocity it last had.
				return false;
			}
			//------------------------------------------
			// 2D版の地面情報を参照する
			//------------------------------------------
			Vector3 tGroundPos = Vector3.zero;
			// When no ground is found, the cliff and wall probes are skipped and the enemy keeps
			// walking in its facing direction.
			bool tIsGround = GetGroundPosition(ref tGroundPos);
			if (tIsGround)
			{
				// The probes start 0.1 above the ground point and look 0.5 ahead along
				// characterDir.
				tGroundPos.Set(tGroundPos.x, tGroundPos.y + 0.1f, tGroundPos.z);
				// 落下する場所なら、Back
				if (!m_isFall && IsFallPoint(tGroundPos, m_charaStatus.characterDir, 0.5f))
				{
					// Example of a turn: facing right (x = 1) at speed 2 queues (-2, 0). Task_Move
					// then turns the enemy left, so the next call probes the other side. While
					// m_isFall is set, the cliff check is skipped entirely.
					m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, 
						new Vector2(-m_charaStatus.characterDir.x * speed, 0));
					return true;
				}
				// 壁に衝突するなら、Back
				if (IsWallPoint(tGroundPos, m_charaStatus.characterDir, 0.5f))
				{
					// Walls turn the enemy back the same way, even when m_isFall allows walking
					// off ledges.
					m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, 
						new Vector2(-m_charaStatus.characterDir.x * speed, 0));
					return true;
				}
			}
			//------------------------------------------
			// 左右移動 (2D版の左右が Xだと考える)
			//------------------------------------------
			Vector2 move = new Vector2(m_charaStatus.characterDir.x * speed, 0);
			// Only x is set here; Task_Move leaves vertical velocity to physics.
			m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, move);
			//------------------------------------------
			// 妨害なし
			//------------------------------------------
			return false;
		}

		/// <summary>
		/// 攻撃処理
		/// </summary>
		private bool ExecuteAttack()
		{
			//------------------------------------------
			// 攻撃可能状態かを判定する
			//------------------------------------------
			if (!IsBackgroundWallArea())
			{
				// Outside the wall area nothing is scheduled, and StateTask_AttackShot takes this
				// false as the cue to go back to moving.
				return false;
			}
			//------------------------------------------
			// 攻撃の発射を行うアニメーション化する
			//------------------------------------------
			if (m_animationController != null)
			{
				// Unlike the running attack, the animator is first set to stop so that the enemy
				// fires standing.
				m_animationController.SetStateStop();
				m_animationController.SetStateAttack(true);
				m_animationController.SetStateAttackTypeShot();
				m_animationController.ChangeAnimation();
			}
			//------------------------------------------
			// 3D弾の発生関連
			//------------------------------------------
			ContraType.BULLET_TYPE tBulletType = ContraType.BULLET_TYPE.ENEMY_NORMAL_3D;
			// The burst count and the reload times come from the status of this bullet type.
			Bullet.Status tBulletStatus = Bullet.GetStatus(tBulletType);
			//------------------------------------------
			// プレイヤーを取得
			//------------------------------------------
			Player tPlayer = ContraGameEngine.GetCommonWork().Player;
			AttackInfo tAttackInfo = new AttackInfo();
			tAttackInfo.bulletType = tBulletType;
			// Every shot in the burst shares this one AttackInfo object, so all of them aim at the
			// player position captured now, not where the player is when each shot fires.
			tAttackInfo.targetPos = GetPlayerAttackTargetPos();
			//------------------------------------------
			// 弾の軌道 (影のスタート位置、終了位置) を計算
			//------------------------------------------
			GetShadowGroundPosition(ref tAttackInfo.shadowStartPos);
			// The shadow path starts at this enemy's shadow ground point. It ends at the player's
			// ground y and z, with x replaced by the player's attack target x.
			tPlayer.GetGroundPosition(ref tAttackInfo.shadowTargetPos);
			tAttackInfo.shadowTargetPos.Set(tPlayer.GetAttackTargetPoint().x, tAttackInfo.shadowTargetPos.y, tAttackInfo.shadowTargetPos.z);
			//------------------------------------------
			// 攻撃完了までのウェイト
			//------------------------------------------
			float tWait = 0.5f;
			// ATTACK receives, in order: a 0.5 second wait, the shots separated by burstReload
			// waits, an optional Task_AttackEnd, and a final reload wait. Example: burstPoint 3
			// gives Wait 0.5, Shot, Wait, Shot, Wait, Shot, then Wait(reload); a burstPoint of 1
			// or less gives a single shot.
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_Wait, tWait);
			//--------------------------------------
			// バーストポイントまで設定
			//--------------------------------------
			for (int i = 1; i < tBulletStatus.burstPoint; ++i)
			{
				// 攻撃の弾を発射
				m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackShot, tAttackInfo);
				// バーストの再装填
				m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_Wait, tBulletStatus.burstReload);
			}
			// 攻撃の弾を発射
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackShot, tAttackInfo);
			//------------------------------------------
			// 撃ち終わったら、攻撃アニメーションは停止する
			//------------------------------------------
			if (!m_runAttack)
			{
				// With m_runAttack false, the attack flag is cleared before the reload wait
				// begins.
				m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);
			}
			// 再装填
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_Wait, tBulletStatus.reload);
			// StateTask_AttackShot waits for the ATTACK category to empty, so the reload wait also
			// delays the return to moving.
			return true;
		}

		/// <summary>
		/// 走り撃ち処理
		/// </summary>
		private void ExecuteRunAttack()
		{
			//------------------------------------------
			// 攻撃可能状態かを判定する
			//------------------------------------------
			if (!IsBackgroundWallArea())
			{
				// Called only from StateTask_Move when the ATTACK category is empty, so only one
				// running burst is queued at a time.
				return;
			}
			//------------------------------------------
			// 攻撃の発射を行うアニメーションを実行
			//------------------------------------------
			if (m_animationController != null)
			{
				// The animator is not set to stop, so the walk animation continues while the
				// attack flag is on.
				m_animationController.SetStateAttack(true);
				m_animationController.SetStateAttackTypeShot();
				m_animationController.ChangeAnimation();
			}
			//------------------------------------------
			// 3D弾の発生関連
			//------------------------------------------
			ContraType.BULLET_TYPE tBulletType = ContraType.BULLET_TYPE.ENEMY_RUN_NORMAL_3D;
			// Uses the running bullet type and, unlike ExecuteAttack, schedules neither the
			// initial 0.5 second wait nor Task_AttackEnd.
			Bullet.Status tBulletStatus = Bullet.GetStatus(tBulletType);
			//------------------------------------------
			// プレイヤーを取得
			//------------------------------------------
			Player tPlayer = ContraGameEngine.GetCommonWork().Player;
			AttackInfo tAttackInfo = new AttackInfo();
			tAttackInfo.bulletType = tBulletType;
			tAttackInfo.targetPos = GetPlayerAttackTargetPos();
			//------------------------------------------
			// 弾の軌道 (影のスタート位置、終了位置) を計算
			//------------------------------------------
			GetGroundPosition(ref tAttackInfo.shadowStartPos);
			// The shadow start is this enemy's ground point rather than its shadow ground point;
			// the target is built as in ExecuteAttack.
			tPlayer.GetGroundPosition(ref tAttackInfo.shadowTargetPos);
			tAttackInfo.shadowTargetPos.Set(tPlayer.GetAttackTargetPoint().x, tAttackInfo.shadowTargetPos.y, tAttackInfo.shadowTargetPos.z);
			//------------------------------------------
			// バーストポイントまで設定
			//------------------------------------------
			for (int i = 1; i < tBulletStatus.burstPoint; ++i)
			{
				// 攻撃の弾を発射
				m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackShot, tAttackInfo);
				// バーストの再装填
				m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_Wait, tBulletStatus.burstReload);
			}
			// 攻撃の弾を発射
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackShot, tAttackInfo);
			// 再装填
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_Wait, tBulletStatus.reload);
		}

		/// <summary>
		/// 3Dキャラ方向を変更
		/// </summary>
		protected override bool ChangeCharacterDir(Vector3 dir, bool move)
		{
			//------------------------------------------
			// 基底処理の結果
			//------------------------------------------
			bool tIsChange = base.ChangeCharacterDir(dir, true);
			//------------------------------------------
			// 左右方向を変更
			//------------------------------------------
			if (dir.x < 0)
			{
				// A negative x selects a left animation and a positive x a right one, each in its
				// moving or standing variant according to m_isMove. An x of exactly 0 leaves the
				// animator's direction untouched, and the base result is still returned.
				if (m_animationController != null)
				{
					if (m_isMove)
					{
						m_animationController.SetStateMoveLeft();
					}
					else
					{
						m_animationController.SetStateLeft();
					}
				}
			}
			else if (0 < dir.x)
			{
				if (m_animationController != null)
				{
					if (m_isMove)
					{
						m_animationController.SetStateMoveRight();
					}
					else
					{
						m_animationController.SetStateRight();
					}
				}
			}
			return tIsChange;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// プレイヤーが初期化未完了なら、保留
			//------------------------------------------
			Player tPlayer = ContraGameEngine.GetCommonWork().Player;
			// Returning false keeps this task pending, so initialization is retried every frame
			// until the player exists and reports itself initialized.
			if ((tPlayer == null) || !tPlayer.IsInitialized())
			{
				return false;
			}
			//------------------------------------------
			// 基礎設定
			//------------------------------------------
			InitializeInfo3D(Info3D.AREA.FORWARD);
			SetupComponent();
			//------------------------------------------
			// プレイヤーを向く
			//------------------------------------------
			Vector3 tPlayerVec = tPlayer.transform.position - transform.position;
			// Faces the player horizontally; an exactly equal x counts as left.
			m_charaStatus.characterDir = 0 < tPlayerVec.x ? Vector3.right : Vector3.left;
			if (m_charaStatus.characterDir.x < 0)
			{
				// Facing left mirrors the whole transform by negating localScale.x.
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}
			//------------------------------------------			
			// アニメーションを設定
			//------------------------------------------
			GameObject tGraphic2D = GetUnitGraphics2DObject();
			// The initial ground or air flag reflects isGround at this moment; collision callbacks
			// keep it updated afterwards.
			m_animationController = tGraphic2D.GetComponent<StormTrooperAnimationController>();
			if (m_animationController != null)
			{
				m_animationController.ClearState();
				if (m_commonStatus.isGround)
				{
					m_animationController.SetStateGround();
				}
				else
				{
					m_animationController.SetStateAir();
				}
			}
			//------------------------------------------
			// アニメーションを更新するタスクを追加
			//------------------------------------------
			m_taskManager.Add((int)TASK_TYPE.CHANGE_ANIM, Task_ChangeAnimation);
			//------------------------------------------
			// 攻撃発射位置を確認
			//------------------------------------------
			GameObject tPivot = GetUnitPivotObject();
			if (tPivot != null)
			{
				// If this child is missing, the field keeps its inspector value.
				Transform tFirePoint = tPivot.transform.FindChild("[BulletFirePoint]");
				if (tFirePoint != null)
				{
					m_enemyStatus.pivotBulletFirePoint = tFirePoint.gameObject;
				}
			}
			//------------------------------------------
			// 物理
			//------------------------------------------
			GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			m_commonStatus.isDeadPositionFront = false;
			//------------------------------------------
			// 状態を変更
			//------------------------------------------
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_EntryMove);
			//------------------------------------------
			// 共有タスクを追加
			//------------------------------------------
			m_taskManager.Add((int)TASK_TYPE.DIE_CHECK, Task_DieCheck);
			// Task_DieCheck only returns true on death and Task_NonStateCheck always returns
			// false, so death and an empty state are checked every frame.
			m_taskManager.Add((int)TASK_TYPE.NON_STATE_CHECK, Task_NonStateCheck);
			//------------------------------------------
			// 初期化完了
			//------------------------------------------
			InitializeFinished();
			// Returning true finishes initialization, and Update moves on to the normal loop from
			// the next frame.
			return true;
		}

		/// <summary>
		/// 状態タスク 手動操作に設定
		/// </summary>
		private bool StateTask_ManualControl(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Never finishes by itself. It keeps STATE occupied, so Task_NonStateCheck does not
			// kill the enemy, until ControlEnd or another Control* call replaces it.
			return false;
		}

		/// <summary>
		/// 状態処理 開始処理
		/// </summary>
		private bool StateTask_EntryMove(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 画面範囲内に居ない場合は動かない
			//------------------------------------------
			if (!IsActive(ContraGameEngine.GetInstance().GetGameCamera()) ||
				!m_commonStatus.isGround)
			{
				// Off camera or in the air, the enemy neither moves nor changes state.
				return false;
			}
			//--------------------------------------
			// 初期移動処理
			//--------------------------------------
			ExecuteMove(m_speed);
			//------------------------------------------
			// 背景の壁エリアに入ったら、移動状態へ
			//------------------------------------------
			if (!IsBackgroundWallArea())
			{
				// Walking continues each frame until the position enters the wall area.
				return false;
			}
			// The successor is added before returning true; m_moveTime becomes the Move state's
			// delay before it may attack.
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move, m_moveTime);
			return true;
		}

		/// <summary>
		/// 状態処理 移動
		/// </summary>
		private bool StateTask_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// プレイヤーを取得
			//------------------------------------------
			Player tPlayer = ContraGameEngine.GetCommonWork().Player;
			if (tPlayer == null)
			{
				return false;
			}
			//------------------------------------------
			// 飛んでいないかを判定
			//------------------------------------------
			if (!m_commonStatus.isGround)
			{
				// In the air, the attack flag is cleared and no movement is queued, so the current
				// horizontal velocity carries on.
				if (m_animationController != null)
				{
					m_animationController.SetStateAttack(false);
				}
				return false;
			}
			//------------------------------------------
			// 攻撃可能状態かを判定する
			//------------------------------------------
			if (IsAttackEnable())
			{
				// 一定時間のみ、攻撃状態に遷移可能
				float tWait = 0.0f;
				// tParam is the boxed wait in seconds. A null parameter, as passed from ControlEnd
				// and StateTask_Damage, lets the attack start at once.
				if (tParam != null)
				{
					tWait = (float)tParam;
				}
				// Example: with m_moveTime 2, the enemy walks for the first 2 seconds of this
				// state. After that, on the first frame in which both IsAttackEnable and the wall
				// area test pass, it stops and switches to StateTask_AttackShot.
				if ((tWait < fExecSec) && IsBackgroundWallArea())
				{
					// Zero velocity is queued before the switch, so the standing attack starts
					// from rest.
					m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, Vector2.zero);
					//----------------------------------
					// 攻撃状態へ変更する
					//----------------------------------
					m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_AttackShot);
					return true;
				}
			}
			//------------------------------------------
			// 移動可能状態かを判定する
			//------------------------------------------
			if (m_isMove)
			{
				if (m_runAttack)
				{
					// 攻撃を行っていない場合は実行する
					if (m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK))
					{
						// Fires a running burst only when no attack is queued, so bursts do not
						// overlap.
						ExecuteRunAttack();
					}
				}
				else
				{
					if (m_animationController != null)
					{
						m_animationController.SetStateAttack(false);
					}
				}
				//------------------------------------------
				// 移動処理
				//------------------------------------------
				ExecuteMove(m_speed);
				// This state never ends by returning true from here; it only ends through the
				// attack switch or a replacement from outside.
				return false;
			}
			return false;
		}

		/// <summary>
		/// 状態処理 攻撃発射
		/// </summary>
		private bool StateTask_AttackShot(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 待機時間
			//------------------------------------------
			float tWait = 0.3f;
			// The first 0.3 seconds in this state are a pause before firing.
			if (fExecSec < tWait)
			{
				return false;
			}
			//------------------------------------------
			// プレイヤーが存在しなかったら、待機
			//------------------------------------------
			Player tPlayer = ContraGameEngine.GetCommonWork().Player;
			if (tPlayer == null)
			{
				return false;
			}
			//------------------------------------------
			// 攻撃可能か?
			//------------------------------------------
			object tLocalData = m_taskManager.GetLocalData(tThis);
			// The local data records whether this state has already scheduled a burst: it is null
			// on the first pass after the pause and true afterwards.
			if (tLocalData == null)
			{
				bool tAttack = ExecuteAttack();
				if (!tAttack)
				{
					// 攻撃できなければ、移動状態へ
					m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move, 0.5f);
					// Leaving the wall area sends the enemy back to moving with only a 0.5 second
					// delay before it may attack again.
					return true;
				}
				// 攻撃開始
				m_taskManager.SetLocalData(tThis, true);
				return false;
			}
			else
			{
				// 攻撃中
				if (!m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK))
				{
					// Waits until every queued shot and wait in ATTACK has run, including the
					// final reload.
					return false;
				}
			}
			//------------------------------------------
			// 移動状態へ遷移
			//------------------------------------------
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move, m_moveTime);
			// After a completed burst, the Move state gets the full m_moveTime again before the
			// next standing attack.
			return true;
		}

		/// <summary>
		/// 状態タスク 被弾起状態
		/// </summary>
		private bool StateTask_Damage(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 死亡していたら、すぐに終了
			//------------------------------------------
			if (IsDead())
			{
				// Ends at once when already dead; Task_DieCheck then sets up the death state later
				// in the same frame.
				return true;
			}
			//------------------------------------------
			// 初回は待機
			//------------------------------------------
			if (nExecNum == 1)
			{
				// The first execution only holds the enemy for one frame. On the second, it hands
				// back to StateTask_Move without a parameter, so attacking may resume immediately.
				return false;
			}
			//------------------------------------------
			// 次回に移動状態へ戻す
			//------------------------------------------
			m_taskManager.AddNext((int)TASK_TYPE.STATE, StateTask_Move);
			return true;
		}

		/// <summary>
		/// 状態タスク 死亡時の動き
		/// ※ W1-1 の無人砲台のイメージの動き
		/// </summary>
		private bool StateTask_Dead(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 開始時の設定
			//------------------------------------------
			if (nExecNum == 1)
			{
				// First run: face right, launch upward with a force of 400 under gravityScale 2,
				// and throw an item if DropItem returns one.
				ChangeCharacterDir(Vector3.right, false);
				// 吹き飛び
				GetComponent<Rigidbody2D>().AddForce(Vector2.up * 400);
				GetComponent<Rigidbody2D>().gravityScale = 2;
				// アイテムを落とす
				Item tItem = DropItem(false);
				if (tItem != null)
				{
					Player tPlayer = ContraGameEngine.GetCommonWork().Player;
					Vector3 tGroundPoint = Vector3.zero;
					tPlayer.GetGroundPosition(ref tGroundPoint);
					// The item is thrown toward a point at this enemy's x on the player's ground
					// level.
					tGroundPoint.Set(transform.position.x, tGroundPoint.y, tGroundPoint.z);
					tItem.Throw(tItem.GetPositionOnFoot(tGroundPoint), 2.0f, 1.0f, true);
				}
				//------------------------------------------
				// 倒れて地面に着く
				//------------------------------------------
				m_commonStatus.isGround = false;
				return false;
			}
			//------------------------------------------
			// 2回目は、死亡アニメーションをさせる。
			//------------------------------------------
			if (nExecNum == 2)
			{
				// The damage animation is changed directly because Task_DieCheck removed the
				// CHANGE_ANIM task along with everything else.
				if (m_animationController != null)
				{
					m_animationController.SetStateDamage(0);
					m_animationController.ChangeAnimation();
				}
				return false;
			}
			//------------------------------------------
			// 以後更新
			//------------------------------------------
			transform.localScale = transform.localScale * 0.997f;
			// 死亡時は、横移動を止める
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
			//------------------------------------------
			// 地面に着いたら、終了
			//------------------------------------------
			if (!m_commonStatus.isGround)
			{
				// From the third run, the enemy shrinks by 0.3 percent per frame (to about 0.74 of
				// its size after 100 frames) and loses its horizontal speed until it lands.
				return false;
			}
			// 着いたから、動きは完全に止める
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			// Once the enemy has landed, the fade-and-destroy phase follows through AddNext.
			m_taskManager.AddNext((int)TASK_TYPE.STATE, StateTask_DeadWait);
			return true;
		}

		/// <summary>
		/// 状態タスク 死亡時の動きの待機
		/// </summary>
		private bool StateTask_DeadWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 着いたから、動きは完全に止める
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			//------------------------------------------
			// 初回は、消失エフェクトを開始
			//------------------------------------------
			if (nExecNum == 1)
			{
				// The first run starts a one second fade-out; later runs wait while a FadeEffect
				// is active on this object and then destroy it, with velocity held at zero
				// throughout.
				SystemEffect.StartFadeEffect(gameObject, FadeEffect.FADE_TYPE.FADE_OUT, 1.0f);
				return false;
			}
			//------------------------------------------
			// エフェクト中は何もしない
			//------------------------------------------
			if (SystemEffect.IsEffect<FadeEffect>(gameObject))
			{
				return false;
			}
			//------------------------------------------
			// エフェクトが終了したから、自分を破棄する
			//------------------------------------------
			Destroy(gameObject);
			return true;
		}

		/// <summary>
		/// タスク 死亡状態をチェックする
		/// </summary>
		private bool Task_DieCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 死亡判定
			//------------------------------------------
			if (!IsDead())
			{
				return false;
			}
			//------------------------------------------
			// 全ての動作を解除する
			//------------------------------------------
			m_taskManager.RemoveAll();
			//------------------------------------------
			// 死亡状態に変更
			//------------------------------------------
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Dead);
			// RemoveAll clears every category, including this check, CHANGE_ANIM and
			// NON_STATE_CHECK, so after death only StateTask_Dead and its successor run.
			return true;
		}

		/// <summary>
		/// 状態無しチェック
		/// </summary>
		private bool Task_NonStateCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 状態タスクが無かったら、自身を消去
			//------------------------------------------
			if (m_taskManager.IsEmpty((int)TASK_TYPE.STATE))
			{
				// An empty STATE category means no state handed over a successor, and the enemy is
				// killed. Every state that ends must therefore add the next one first.
				ControlKill();
			}
			return false;
		}

		/// <summary>
		/// タスク アニメーション更新
		/// </summary>
		private bool Task_ChangeAnimation(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 移動状態でアニメーションの状態遷移
			//------------------------------------------
			if (m_animationController != null)
			{
				// Pushes the flags set this frame by the state and move tasks into the animator;
				// CHANGE_ANIM is the last category in the frame order.
				m_animationController.ChangeAnimation();
			}
			return false;
		}

		/// <summary>
		/// タスク 移動停止
		/// </summary>
		private bool Task_UpdateMoveStop(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 何かしらの移動タスクが残っていたら、パス
			//------------------------------------------
			if (!m_taskManager.IsEmpty((int)TASK_TYPE.MOVE))
			{
				// Zeroes only horizontal velocity, and only in a frame where no MOVE task is
				// queued; vertical speed is kept for gravity.
				return false;
			}
			//------------------------------------------
			// 横移動を止めて終了
			//------------------------------------------
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
			return false;
		}

		/// <summary>
		/// ウェイトタスク
		/// </summary>
		private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// tParam must be a boxed float. The task finishes once its own elapsed seconds reach
			// that value; for example, 0.5 ends on the first execution at or past 0.5 seconds.
			float tWait = (float)tParam;
			if (fExecSec < tWait)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// タスク 攻撃発射
		/// </summary>
		private bool Task_AttackShot(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// プレイヤーが存在しなかったら、終了
			//------------------------------------------
			Player tPlayer = ContraGameEngine.GetCommonWork().Player;
			if (tPlayer == null)
			{
				return true;
			}
			//------------------------------------------
			// 引数が有効かチェック
			//------------------------------------------
			AttackInfo tAttackInfo = null;
			if (!(tParam is AttackInfo))
			{
				return false;
			}
			tAttackInfo = (AttackInfo)tParam;
			//------------------------------------------
			// 弾を生成
			//------------------------------------------
			Bullet tBullet = Bullet.CreateBullet(this, tAttackInfo.bulletType, m_enemyStatus.pivotBulletFirePoint.transform.position);
			// A failed creation still ends the task, so the burst sequence continues.
			if (tBullet == null)
			{
				// 生成失敗
				return true;
			}
			//------------------------------------------
			// 弾のパラメータを変更
			//------------------------------------------
			tBullet.Sniping(tAttackInfo.targetPos);
			// Only NormalBullet3D gets the shadow path; other bullet types are only aimed.
			if (tBullet is NormalBullet3D)
			{
				NormalBullet3D tNormalBullet3D = (NormalBullet3D)tBullet;
				tNormalBullet3D.CreateShadow(tAttackInfo.shadowStartPos, tAttackInfo.shadowTargetPos);
			}
			//------------------------------------------
			// 攻撃の弾を発射したら、攻撃アニメーションは停止する
			//------------------------------------------
			if (!m_runAttack)
			{
				// Standing attacks clear the attack flag after each shot; running attacks keep it
				// on.
				if (m_animationController != null)
				{
					m_animationController.SetStateAttack(false);
					m_animationController.ChangeAnimation();
				}
			}
			return true;
		}

		/// <summary>
		/// 攻撃終了処理
		/// </summary>
		private bool Task_AttackEnd(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Finishes after one execution; the Control* methods queue it to drop the attack pose
			// when manual control starts or ends.
			if (m_animationController != null)
			{
				m_animationController.SetStateAttack(false);
			}
			return true;
		}

		/// <summary>
		/// 次の攻撃ウェイトタスク
		/// </summary>
		private bool Task_NextAttackWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// プレイヤーの方向へ向く
			//------------------------------------------
			if (!m_isMove &&
				IsAttackEnable())
			{
				// Turns toward the player only while standing still and able to attack; the wait
				// itself works like Task_Wait.
				Player tPlayer = ContraGameEngine.GetCommonWork().Player;
				if (tPlayer == null)
				{
					return false;
				}
				Vector3 tPlayerVec = tPlayer.transform.position - transform.position;
				// The 0.1 dead zone avoids flipping when the player is almost straight above or
				// below.
				if (Mathf.Abs(tPlayerVec.x) > 0.1f)
				{
					Vector3 tNewCharacterDir = 0 < tPlayerVec.x ? Vector3.right : Vector3.left;
					ChangeCharacterDir(tNewCharacterDir, true);
				}
			}
			float tWait = (float)tParam;
			if (fExecSec < tWait)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 移動ベクトルタスク
		/// </summary>
		private bool Task_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//--------------------------------------
			// 引数を取得する
			//--------------------------------------
			Vector2 tMoveVelocity = Vector3.zero;
			// A null or non-Vector2 parameter is treated as zero velocity.
			if ((tParam != null) && (tParam is Vector2))
			{
				tMoveVelocity = (Vector2)tParam;
			}
			//--------------------------------------
			// 移動ベクトルを適用
			//--------------------------------------
			GetComponent<Rigidbody2D>().velocity = new Vector2(tMoveVelocity.x, GetComponent<Rigidbody2D>().velocity.y);
			//------------------------------------------
			// 横移動なしの場合 Idle状態
			//------------------------------------------
			if (tMoveVelocity.x == 0)
			{
				// A zero x sets the stop animation and leaves the facing as it was.
				if (m_animationController != null)
				{
					m_animationController.SetStateStop();
				}
				return true;
			}
			//------------------------------------------
			// 移動速度の方向が違ったら、向きを変更する
			//------------------------------------------
			ChangeCharacterDir(tMoveVelocity, true);
			// Runs once. The rigidbody keeps this velocity after the task ends, until another Move
			// task or physics changes it. For example, (-3, 0) turns the enemy left.
			return true;
		}

		/// <summary>
		/// 空中時にアニメーションを切り替え、地面に着いたら、通常状態に戻す
		/// </summary>
		private bool Task_AirMotion(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			//------------------------------------------
			// 着地判定のため、10回待つ
			//------------------------------------------
			if (nExecNum < 10)
			{
				// Waits through the first nine executions, so only contact still missing on the
				// tenth switches to the air animation.
				return false;
			}
			//------------------------------------------
			// 地面があるなら、通常状態へ
			//------------------------------------------
			if (m_commonStatus.isGround)
			{
				// Landed again: nothing changes, because the collision callbacks already set the
				// ground flag.
				return true;
			}
			//------------------------------------------
			// 空中状態へ設定
			//------------------------------------------
			if (m_animationController != null)
			{
				// Still in the air on the tenth execution: the animator is switched to air and the
				// task finishes.
				m_animationController.SetStateAir();
			}
			return true;
		}

		/// <summary>
		/// 攻撃情報
		/// </summary>
		private class AttackInfo
		{
			/// <summary>
			/// Both attack routines overwrite the default bulletType and fill the positions before
			/// any shot task reads them.
			/// </summary>
			public ContraType.BULLET_TYPE bulletType = ContraType.BULLET_TYPE.ENEMY_NORMAL_3D;
			public Vector3 targetPos = Vector3.zero;
			public Vector3 shadowStartPos = Vector3.zero;
			public Vector3 shadowTargetPos = Vector3.zero;
		}
	}
}
