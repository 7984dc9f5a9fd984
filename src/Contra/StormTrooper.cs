/*
 * Runs a ground enemy that walks toward the player, shoots along an aimed direction, punches when
 * the player is in a trigger range, can be grabbed and thrown, and may first rise out of the
 * background. All behaviour is built from small task functions queued into categories of a
 * LORBERIA.TaskManager. Update runs the INITIALIZE category alone until it empties, then runs
 * every other category once per frame in enum order. State tasks chain by queuing their successor
 * before finishing, and the Control* calls take over by replacing the STATE category. The tasks
 * share m_enemyStatus, m_charaStatus, m_animationController and the Rigidbody2D velocity.
 */
using UnityEngine;

namespace Contra
{
	/**
	 * ストームトルーパー
	 */
	public class StormTrooper : Enemy
	{
		#region // EDITABLE

		// ステータスデータ
		[System.Serializable]
		public class StatusData
		{
			/// <summary>
			/// Built in Task_Initialize from the bullet fire point, the player's attack target
			/// point and 32 divisions; GetDir gives the shot direction passed to Task_AttackShot.
			/// </summary>
			public TargetDirection attackTargetDir;
			/// <summary>
			/// Written only by Task_Hide; while it is true, IsTargetEnable reports this enemy as
			/// not targetable.
			/// </summary>
			public bool isHide;
			/// <summary>
			/// Filled in Awake from the "[AttackPunchPoint]" child of the unit pivot; its
			/// PlayerDamageCollision children are switched on only while Task_AttackPunch runs.
			/// </summary>
			public GameObject pivotAttackPunch;
			/// <summary>
			/// Filled in Awake from the "[BulletFirePoint]" child; Task_AttackShot spawns bullets
			/// at its position.
			/// </summary>
			public GameObject pivotBulletFirePoint;
			/// <summary>
			/// Lower bound of IsAttackEnableDistance (exclusive) and the stop distance handed to
			/// StateTask_MoveNear after a volley.
			/// </summary>
			public float shootRangeMin = 2f;
			/// <summary>
			/// Exclusive upper firing distance; Task_Initialize multiplies it once by the level's
			/// enemyBulletRangeRatio, so a ratio of 0.8 turns 4.5 into 3.6.
			/// </summary>
			public float shootRangeMax = 4.5f;
		}
		[SerializeField]
		protected StatusData m_enemyStatus = new StatusData();

		// 背景から飛び出すかどうか。
		public enum ENTER_FROM_BACKGROUND_TYPE : int
		{
			/// <summary>
			/// Picks the hide and enter animations; any value not listed falls back to SQUAT
			/// through the switch's default label.
			/// </summary>
			SQUAT = 0,
			STAND,
		}
		/// <summary>
		/// When true, Task_Initialize hides the unit, disables its collisions and starts
		/// StateTask_BackgoundEntry instead of StateTask_EntryMove.
		/// </summary>
		[SerializeField]
		protected bool m_enterFromBackGround = false;

		[SerializeField]
		protected ENTER_FROM_BACKGROUND_TYPE m_enterFromBackGroundType = ENTER_FROM_BACKGROUND_TYPE.SQUAT;

		#endregion

		// アニメーション制御
		private StormTrooperAnimationController m_animationController;

		/// <summary>
		/// Looks up the punch and fire point children under the unit pivot; a missing pivot or
		/// child just leaves the field as set in the inspector.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// 攻撃判定取得
			GameObject pivot = GetUnitPivotObject();
			if (pivot != null)
			{
				Transform pivotAttackPunch = pivot.transform.FindChild("[AttackPunchPoint]");
				if (pivotAttackPunch != null)
				{
					m_enemyStatus.pivotAttackPunch = pivotAttackPunch.gameObject;
					PlayerDamageCollision col = m_enemyStatus.pivotAttackPunch.GetComponentInChildren<PlayerDamageCollision>();
					if (col != null)
					{
						// The punch hitbox starts disabled so it can only hurt the player during
						// Task_AttackPunch.
						col.SetCollisionEnable(false);
					}
				}
				Transform pivotBulletFirePoint = pivot.transform.FindChild("[BulletFirePoint]");
				if (pivotBulletFirePoint != null)
				{
					m_enemyStatus.pivotBulletFirePoint = pivotBulletFirePoint.gameObject;
				}
			}
		}

		// タスクマネージャー
		private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager(10, 50);

		/// <summary>
		/// Task categories; Update runs them in ascending numeric order, so state decisions come
		/// before movement and attacks, and CHANGE_ANIM applies the accumulated animation state
		/// last in each frame.
		/// </summary>
		private enum TASK_TYPE : int
		{
			INITIALIZE = 0,
			SYSTEM,
			STATE,
			SET_AIR,
			UPDATE_MOVE_STOP,
			MOVE,
			ATTACK,
			ATTACK_DILAY,
			SOUND,
			DIE_CHECK,
			NON_STATE_CHECK,
			RUN_ERROR_CHECK,
			CHANGE_ANIM,

			/// <summary>
			/// Only a loop bound for Update, never a real category.
			/// </summary>
			MAX_NUM,
		}

		private static readonly int TARGET_DIVIDE_ANGLE_NUM = 32; // 狙う方向
		/// <summary>
		/// Angular width of one of the 32 aiming divisions of LORBERIA.Math2D.A_PI_2;
		/// IsAttackEnableAngle scales it by its ratio argument.
		/// </summary>
		private static readonly float ATTACK_ANGLE_RANGE = LORBERIA.Math2D.A_PI_2 / TARGET_DIVIDE_ANGLE_NUM;

		/// <summary>
		/// Caches bounds and queues Task_Initialize; no other category gets tasks until that task
		/// succeeds.
		/// </summary>
		protected override void Start()
		{
			// エフェクトを使用可能にしておく
			base.Start();

			// 座標を事前にキャッシュ（コルーチンで動かす場合、初回の処理のduration時間が無駄になる事を避けるため）。
			base.GetUnitGraphics2DWorldBounds(false);
			base.GetUnitCollisionWorldBounds(false);

			// 初期化処理
			m_taskManager.Add((int)(TASK_TYPE.INITIALIZE), Task_Initialize);
		}

		// フレーム更新処理
		protected override void Update()
		{
			// Update and the collision callbacks lock the same object, so queue changes from
			// collisions and per-frame execution do not interleave.
			lock (this)
			{
				base.Update();

				if (IsPause())
				{
					return;
				}

				// 初期化
				if (!m_taskManager.IsEmpty((int)(TASK_TYPE.INITIALIZE)))
				{
					// Task_Initialize returns false until the player exists and is initialized, so
					// this early return keeps every other category idle until then.
					m_taskManager.Execute((int)(TASK_TYPE.INITIALIZE), true);
					return;
				}

				if (IsPause())
				{
					return;
				}

				// タスクマネージャーの実行
				for (int i = (int)(TASK_TYPE.INITIALIZE) + 1; i < (int)(TASK_TYPE.MAX_NUM); ++i)
				{
					// One pass per frame over SYSTEM through CHANGE_ANIM; a task returning false
					// stays for the next frame, and one returning true is finished.
					m_taskManager.Execute(i, true);
				}
			}
		}

		// 外部からの衝突時用判定
		public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
		{
			base.OnUnitCollisionEnter2D( colData );

			// 着地状態なら
			if (m_commonStatus.isGround && m_animationController != null)
			{
				// Landing is forwarded to the animation controller on every contact, not only on
				// the first frame of it.
				m_animationController.SetStateGround();
			}
		}
		// 外部からの衝突時用判定
		public override void OnUnitCollisionStay2D( UnitCollisionData colData )
		{
            // Besides landing, this handles the punch trigger: the enemy's TriggerCollision
            // touching a range marked "AttackPunchRange" while the player is grounded and not
            // already damaged.
            lock (this)
			{
				base.OnUnitCollisionStay2D( colData );

				// 着地状態なら
				if (m_commonStatus.isGround && m_animationController != null)
				{
					m_animationController.SetStateGround();
				}

				// 格闘攻撃
				if (colData.myUnitCol is TriggerCollision)
				{
					TriggerCollision myCol = (TriggerCollision)colData.myUnitCol;
					// 衝突対象のメッセージ
					string message = myCol.GetMessage();
					Player player = ContraGameEngine.GetCommonWork().Player;
					if (player != null)
					{
						if (
							!player.IsDamage() // プレイヤーがダメージ状態でない。
							&&
							player.IsGround() // プレイヤーが接地している
							&&
							message.Equals("AttackPunchRange") // 格闘攻撃範囲と接触
							)
						{
							// The punch may not interrupt manual control, a punch in progress, a
							// grab, a throw or death, and an empty STATE category also blocks it.
							if (
								!m_taskManager.IsEmpty((int)TASK_TYPE.STATE) // タスクが空でない
								&&
								!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_ManualControl) // マニュアル状態でない
								&&
								!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_AttackPunch) // 格闘攻撃状態ではない
								&&
								!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Grasb) // 掴み攻撃状態ではない
								&&
								!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Throw) // 投げ状態ではない
								&&
								!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead) // 死亡状態ではない
								&&
								!IsDead() // 死亡していない
							)
							{
								// Replaces the whole state chain: punch, a one-second wait, then
								// clearing the attack animation; StateTask_AttackPunch itself
								// queues a further wait and StateTask_Move when it finishes.
								m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
								m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_AttackPunch);
								m_taskManager.Add((int)(TASK_TYPE.STATE), Task_Wait, 1f);
								m_taskManager.Add((int)(TASK_TYPE.STATE), Task_AttackEnd);
							}
						}
					}
				}
			}
		}
		// 外部からの衝突時用判定
		public override void OnUnitCollisionExit2D( UnitCollisionData colData )
		{
			// Leaving a contact while off the ground schedules the air animation; the empty check
			// keeps one Task_AirMotion at a time.
			base.OnUnitCollisionExit2D( colData );

			// 着地状態でなく、落下状態でないなら
			if (!m_commonStatus.isGround
			    &&
			    m_taskManager.IsEmpty((int)TASK_TYPE.SET_AIR))
			{
				// Task_AirMotion waits ten executions before switching to the air pose, so short
				// gaps in ground contact do not flicker the animation.
				m_taskManager.Add((int)TASK_TYPE.SET_AIR, Task_AirMotion);
			}
		}

		// 敵を手操作で繰り作業を変更できるようにする
		public override void ControlEnd()
		{
			// Dead units and units already in the death state ignore every Control* request.
			if (IsDead()
				|| m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}

			// マニュアル制御か
			if (!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_ManualControl))
			{
				// Only a unit currently held in StateTask_ManualControl is handed back to
				// automatic behaviour; in any other state the call does nothing.
				return;
			}

			// 状態をクリア
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			// Unhides the unit, resumes StateTask_Move and clears the attack pose, in that order
			// of categories.
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Hide, false);
			m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_Move);
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);
		}
		public override void ControlMoveStop()
		{
			// The stop is queued before the death check, so even a dead unit has its horizontal
			// velocity zeroed.
			m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, Vector2.zero);

			if (IsDead()
				|| m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}

			// StateTask_ManualControl never finishes, so the unit stays under manual control until
			// ControlEnd, a grab, a throw or death replaces STATE.
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_ManualControl);
		}
		public override void ControlRightMove()
		{
			// The velocity is the unit's own m_speed; Task_Move turns the unit to match the sign
			// of x.
			Vector2 vec = Vector2.right * m_speed;
			m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, vec);
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);

			if (IsDead()
				|| m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}

			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_ManualControl);
		}
		public override void ControlLeftMove()
		{
			// Mirror of ControlRightMove with a negative x speed, which Task_Move uses to face
			// left.
			Vector2 vec = -Vector2.right * m_speed;
			m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, vec);
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);

			if (IsDead()
				|| m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}

			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_ManualControl);
		}

		public virtual void ControlHide()
		{
			// Task_Move only reads a Vector2 parameter; this Vector3 leaves its speed at zero, so
			// the unit still stops.
			m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, Vector3.zero);
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackEnd);

			// Task_Hide with true sets isHide, plays the hide animation and locks it until
			// ControlEnd queues Task_Hide with false.
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Hide, true);

			if (IsDead()
				|| m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}

			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_ManualControl);
		}
		
		/// <summary>
		/// Takes manual control and fires one aimed shot; airborne units ignore the request.
		/// </summary>
		public override void ControlAttack()
		{
			if (IsDead() || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
			{
				return;
			}

			// 空中では自動攻撃をさせない。
			if (!IsGround())
			{
				return;
			}

			// マニュアル制御へ切り替え
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_ManualControl);

			// 攻撃処理
			if (m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK))
			{
				// Sequence: shoot, wait 0.5 s, clear the attack pose, then wait 2 s more before
				// the ATTACK category empties and another manual shot is accepted.
				float addWait = 2.0f;
				m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_AttackShot, this.m_enemyStatus.attackTargetDir.GetDir());
				m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_Wait, 0.5f); // 撃った後0.5秒待つ
				m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_AttackEnd); // 攻撃モーション終了
				m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_Wait, addWait); // 撃つの終了
				m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, Vector2.zero); // 移動処理終了
			}
		}
		
		/// <summary>
		/// Puts the unit into the grabbed state and returns true, or returns false for a dead unit;
		/// it stops movement, attacks, animation switching and run correction, and makes the body
		/// kinematic and unhittable.
		/// </summary>
		public override bool ControlGrasb()
		{
            lock (this)
			{
				if (IsDead() || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
				{
					return false;
				}

				m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
				m_taskManager.RemoveCategory((int)TASK_TYPE.MOVE);
				m_taskManager.RemoveCategory((int)TASK_TYPE.ATTACK);
				m_taskManager.RemoveCategory((int)TASK_TYPE.CHANGE_ANIM);
				m_taskManager.RemoveCategory((int)TASK_TYPE.RUN_ERROR_CHECK);

				if (m_animationController != null)
				{
					m_animationController.SetStateStop();
					m_animationController.PlayGrasb();
					// Locking keeps Task_ChangeAnimation and later state changes from replacing
					// the grab animation.
					m_animationController.SetLock(true);
				}

				if (GetComponent<Rigidbody2D>() != null)
				{
					GetComponent<Rigidbody2D>().isKinematic = true;
				}

				// 無敵
				GameObject obj = GetUnitCollisionObject();
				BodyCollision col = obj.GetComponentInChildren<BodyCollision>();
				// With the body collision off the unit cannot be hit while held.
				col.SetCollisionEnable( false );

				m_enemyStatus.pivotAttackPunch.SetActive(false);
				
				// 向きを矯正する
				Player player = ContraGameEngine.GetCommonWork().Player;
				Vector3 tgtPos = player.transform.position - transform.position;
				// Faces the player on the x axis only; a player exactly level in x is treated as
				// being to the left.
				Vector3 tgtDir = tgtPos.x > 0 ? Vector3.right : Vector3.left;
				ChangeCharacterDir(tgtDir, true);

				// StateTask_Grasb never finishes, so the manual control task queued after it never
				// runs until a throw or control call replaces STATE.
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Grasb);
				m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_ManualControl);

				return true;
			}
		}
		
		public override void ControlThrow()
		{
            lock (this)
			{
				if (IsDead() || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead))
				{
					return;
				}

				m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
				// Clears any direction-only movement before StateTask_Throw takes over the state.
				m_taskManager.RemoveCategory((int)TASK_TYPE.UPDATE_MOVE_STOP);
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Throw);
				m_taskManager.Add((int)(TASK_TYPE.STATE), StateTask_ManualControl);
			}
		}
		
		// 対象の敵として有効かどうか
		public override bool IsTargetEnable()
		{
			if (!base.IsTargetEnable())
			{
				return false;
			}

			// 潜伏中は有効にならない
			if (m_enemyStatus.isHide)
			{
				return false;
			}

			// 当たり判定を持っていない
			if (!m_mainBody.GetComponent<Collider2D>().enabled)
			{
				return false;
			}

			// 掴み状態、投げ状態の場合、有効にできない。
			if (m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Grasb)
				|| m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Throw))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Disabling movement also queues a stop, so a unit that was walking halts on the next
		/// frame.
		/// </summary>
		public void SetMoveEnable(bool enable)
		{
			m_isMove = enable;
			if (!enable)
			{
				m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, Vector2.zero);
			}
		}

		/// <summary>
		/// Reports true only while the background entry animation or its one-frame follow-up is in
		/// STATE.
		/// </summary>
		public override bool IsMotion()
		{
			bool ret = false;

			// 背景演出中
			if (m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_BackgoundEntry)
			    ||
			    m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_BackgoundEntryWait))
			{
				return true;
			}

			return ret;
		}

		#region // コントロール処理

		/// <summary>
		/// Queues the next horizontal move and returns true when the unit turns toward the player;
		/// a cliff or wall ahead reverses the walk and also returns true, and a false m_isMove
		/// returns false without moving.
		/// </summary>
		private bool ExecuteMove(float speed)
		{
			if (!m_isMove)
			{
				return false; // 終了
			}

			// プレイヤーを攻撃できないなら近づく
			Player player = ContraGameEngine.GetCommonWork().Player;

			// 足元に足場がなくなったら、逆方向に動く
			Vector3 groundPos = Vector3.zero;
			// The probe point is raised 0.1 above the ground hit so the fall and wall checks start
			// just above the surface.
			bool isHitGround = GetGroundPosition(ref groundPos, 0f);
			if (isHitGround)
			{
				groundPos.Set(groundPos.x, groundPos.y + 0.1f, groundPos.z);
				// Cliff checks are skipped while m_isFall is set, but the wall check still
				// applies.
				if (!m_isFall && IsFallPoint(groundPos, m_charaStatus.characterDir, 0.5f))
				{
					m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, new Vector2(-m_charaStatus.characterDir.x * speed, 0f));
					return true;
				}
				else if (IsWallPoint(groundPos, m_charaStatus.characterDir, 0.5f))
				{
					m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, new Vector2(-m_charaStatus.characterDir.x * speed, 0f));
					return true;
				}
			}
			
			// When the unit cannot attack and is outside the camera's active width, it walks
			// toward the player instead of keeping its heading.
			if (!this.IsAttackEnable() && !IsActiveWidth(ContraGameEngine.GetInstance().GetGameCamera()))
			{
				Vector3 playerPos = player.transform.position - transform.position;
				
				// 移動方向を変える(プレイヤーに近づく)
				bool retTrunConst = false;

				// Example: facing right (x = 1) with the player 3 units to the left gives dirX =
				// -1 and a turn flag of true. A player exactly level in x leaves dirX at 0, which
				// queues a stop.
				float dirX = 0f;
				if (playerPos.x < 0)
				{
					if (m_charaStatus.characterDir.x > 0)
					{
						retTrunConst = true;
					}
					dirX = Vector3.left.x;
				}
				else if (playerPos.x > 0)
				{
					if (m_charaStatus.characterDir.x < 0)
					{
						retTrunConst = true;
					}
					dirX = Vector3.right.x;
				}

				m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, new Vector2(dirX * speed, 0f));
				
				return retTrunConst;
			}
			else
			{
				// In range or on screen, the unit keeps walking the way it faces and reports no
				// turn.
				Vector2 setSpeed = new Vector2(m_charaStatus.characterDir.x * speed, 0f);
				m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, setSpeed);
			}

			return false; // 終了
		}
		
		/// <summary>
		/// Same shot sequence as ControlAttack, but the last step is Task_NextAttackWait, which can
		/// end early and start an ATTACK_DILAY cool-down when the player leaves range or angle.
		/// </summary>
		private void ExecuteAttack()
		{
			float addWait = 2.0f;
			m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_AttackShot, this.m_enemyStatus.attackTargetDir.GetDir());
			m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_Wait, 0.5f); // 撃った後0.5秒待つ
			m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_AttackEnd); // 攻撃モーション終了
			m_taskManager.Add((int)(TASK_TYPE.ATTACK), Task_NextAttackWait, addWait); // 撃つの終了
		}

		// キャラクターの方向変更
		protected override bool ChangeCharacterDir(Vector3 dir, bool move)
		{
			// The base call always gets true for its move argument; the walking or standing
			// animation is then chosen from m_isMove and the sign of dir.x, and an x of zero
			// leaves the animation unchanged.
			bool retConst = base.ChangeCharacterDir( dir, true );

			if (dir.x < 0)
			{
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
			else if (dir.x > 0)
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

			return retConst;
		}

		// 攻撃方向との角度(現座標と攻撃座標を合わせて、計算しているので、攻撃方向との角度を示す)
		private float GetAttackAngle(Vector3 dir)
		{
			// The sign is flipped when facing left so the aim animation uses the same up and down
			// sense on both sides.
			float angle = LORBERIA.Math2D.GetRotateAngle(m_charaStatus.characterDir, dir);
			if (m_charaStatus.characterDir == -Vector3.right)
			{
				angle = -angle;
			}
			return angle;
		}

		// 攻撃可能か(ラジアン判定)
		private bool IsAttackEnableAngle(float attacAngleRangeRatio = 1.0f)
		{
			// 角度から攻撃範囲内かどうか、
			float nAngle = LORBERIA.Math2D.GetRotateAngle(m_enemyStatus.attackTargetDir.GetDir(), m_charaStatus.characterDir);
			float atackAngle = m_enemyStatus.attackTargetDir.GetAngleLimit();
			if (-atackAngle <= nAngle && nAngle <= atackAngle)
			{
				// 1で完全に攻撃範囲内
				// 0.5で攻撃範囲の半分から中心点までが攻撃判定
				if (attacAngleRangeRatio >= 1.0f)
				{
					return true;
				}
				
				float rotateAngle = LORBERIA.Math2D.GetRotateAngle(m_enemyStatus.attackTargetDir.GetDir(), m_enemyStatus.attackTargetDir.GetDirectDir());
				float range = (ATTACK_ANGLE_RANGE * attacAngleRangeRatio);
				if (-range < rotateAngle && rotateAngle < range)
				{
					return true;
				}
			}
			return false;
		}

		// 攻撃可能か(距離判定)
		private bool IsAttackEnableDistance(bool checkMinRange = true)
		{
			if (!IsInnerCamera(ContraGameEngine.GetInstance().GetGameCamera()))
			{
				return false;
			}
			
			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null)
			{
				return false;
			}

			Vector3 playerPos = player.transform.position;
			float dis = LORBERIA.Math2D.Magnitude(playerPos, transform.position);
			if (checkMinRange)
			{
				return m_enemyStatus.shootRangeMin < dis && dis < m_enemyStatus.shootRangeMax;
			}
			else
			{
				return dis < m_enemyStatus.shootRangeMax;
			}
		}
		#endregion
		
		#region // 状態ごとに初期化処理
		// 初期化処理
		private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Returning false keeps this task at the head of INITIALIZE, which blocks all other
			// categories until the player is ready.
			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null || !player.IsInitialized())
			{
				return false;
			}

			SetupComponent();

			GameLevelParameter levelParam = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelParameter();
			if (levelParam != null)
			{
				// Scaling here runs once per unit because this task finishes by returning true.
				m_enemyStatus.shootRangeMax *= levelParam.enemyBulletRangeRatio;
			}

			// 初期の向きを設定する
			Vector3 tgtPos = player.transform.position - transform.position;
			// A player exactly level in x counts as left; the sprite is then mirrored through
			// localScale, since the facing was set directly and not through ChangeCharacterDir.
			m_charaStatus.characterDir = tgtPos.x > 0 ? Vector3.right : Vector3.left;
			if (m_charaStatus.characterDir.x < 0)
			{
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}

			// アニメーション制御を取得する
			GameObject spriteObj = GetUnitGraphics2DObject();
			// The controller may be absent; most later uses check for null, so the unit runs
			// without animation in that case.
			m_animationController = spriteObj.GetComponent<StormTrooperAnimationController>();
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
			
			// アニメーション制御
			m_taskManager.Add((int)(TASK_TYPE.CHANGE_ANIM), Task_ChangeAnimation);

			// 指定のプレハブを読み込み
			LORBERIA.ResourceManager resMgr = ContraGameEngine.GetInstance().GetResourceManager();
			// Task_AttackShot finishes without firing while this prefab is null.
			m_prefabData.prefabNormalBullet = resMgr.Load(m_commonBundlePath.GetPath("Prefab/Effect", "enemy_bullet")) as GameObject;

			// 指定情報初期化
			m_enemyStatus.attackTargetDir = new TargetDirection(
				m_enemyStatus.pivotBulletFirePoint,
				player.GetPlayerStatus().attackTargetPoint,
				TARGET_DIVIDE_ANGLE_NUM);

			// 動きを止める
			GetComponent<Rigidbody2D>().velocity = Vector3.zero;

			// 背景から飛び出る場合
			if (m_enterFromBackGround)
			{
				// While the background entry runs, the unit has no punch pivot, no collisions and
				// no physics movement; StateTask_BackgoundEntry restores all three.
				m_enemyStatus.pivotAttackPunch.SetActive(false);
				SetAllCollisionEnable(false);
				GetComponent<Rigidbody2D>().isKinematic = true;

				float waitTime = 0.2f;
				if (m_animationController != null)
				{
					switch (m_enterFromBackGroundType)
					{
					default:
					case ENTER_FROM_BACKGROUND_TYPE.SQUAT:
						m_animationController.PlayBackgroundHide();
						break;
					case ENTER_FROM_BACKGROUND_TYPE.STAND:
						m_animationController.PlayBackgroundHideStand();
						break;
					}
					m_animationController.SetLock(true);
				}
				// The 0.2 s is read by StateTask_BackgoundEntry as a delay before the enter
				// animation starts.
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_BackgoundEntry, waitTime);
			}
			else
			{
				// 行動開始
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_EntryMove);
			}

			// 死亡したかどうか
			m_taskManager.Add((int)TASK_TYPE.DIE_CHECK, Task_DieCheck);

			// 何も行っていない場合
			m_taskManager.Add((int)TASK_TYPE.NON_STATE_CHECK, Task_NonStateCheck);

			// 特殊実装処理
			m_taskManager.Add((int)TASK_TYPE.RUN_ERROR_CHECK, Task_RunErrorCheck);

			// Returning true removes this task, so Update moves on to the other categories from
			// the next frame.
			InitializeFinished();
			return true;
		}
		#endregion
		
		#region // 各状態ごとに個別処理
		// マニュアル制御
		private bool StateTask_ManualControl(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Never finishes; it only holds the STATE slot so Task_NonStateCheck does not destroy
			// the unit and no automatic state runs.
			return false; // 終了
		}

		// こちらの背景へ出てくる
		private bool StateTask_BackgoundEntry(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Three phases: wait for tParam seconds, then play the enter animation once (marked by
			// the task's local data), then wait for that animation to finish before restoring
			// collisions and physics.
			float waitSec = 0.0f;
			if (tParam != null)
			{
				waitSec = (float)tParam;
			}
			if (fExecSec < waitSec)
			{
				return false;
			}

			object obj = m_taskManager.GetLocalData(tThis);
			if (obj == null)
			{
				// The local data is only a marker that the enter animation has already been
				// started.
				m_taskManager.SetLocalData(tThis, true);
				if (m_animationController != null)
				{
					switch (m_enterFromBackGroundType)
					{
					default:
					case ENTER_FROM_BACKGROUND_TYPE.SQUAT:
						m_animationController.PlayBackgroundEnter();
						break;
					case ENTER_FROM_BACKGROUND_TYPE.STAND:
						m_animationController.PlayBackgroundEnterStand();
						break;
					}
					m_animationController.SetLock(true);
				}
				return false;
			}
			
			// 完了していない(アニメーションで位置を制御しているので、アニメーションが完了するまで待つ必要がある)
			if (!m_animationController.IsAnimationFinished(false))
			{
				return false;
			}

			if (m_animationController != null)
			{
				m_animationController.SetLock(false);
			}
			m_enemyStatus.pivotAttackPunch.SetActive(true);
			SetAllCollisionEnable(true);
			GetComponent<Rigidbody2D>().isKinematic = false;
			
			// 完了
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_BackgoundEntryWait);
			return true;
		}

		// 背景から出てきて、登場アニメーションを
		private bool StateTask_BackgoundEntryWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 1フレーム待つ
			int waitFrame = 1;
			// nExecNum starts at 1, so this finishes on the second execution, one frame after the
			// entry ends.
			if (nExecNum <= waitFrame)
			{
				return false;
			}

			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
			return true;
		}
		
		// 登場時の移動処理
		private bool StateTask_EntryMove(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 地面にいないか画面外なら止めて待つ
			if (!IsGround() || !IsActive(ContraGameEngine.GetInstance().GetGameCamera()))
			{
				m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, new Vector2(0f, 0f));
				return false;
			}
			
			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null)
			{
				return false;
			}
			
			// Standing units and units already within shooting range skip the approach and go
			// straight to StateTask_Move.
			if (!m_isMove || this.IsAttackEnableDistance(false))
			{
				// 移動していない場合、次の状態へ
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
				return true;
			}
			
			Player.StatusData playerStatus = player.GetPlayerStatus();
			// The approach is 1 faster than the player's speed, or 4.5 if the player has no status
			// data.
			float speed = playerStatus == null ? 4.5f : playerStatus.speed + 1f;
			bool retTrunConst = ExecuteMove(speed);
			if (retTrunConst)
			{
				// 方向を反転させたので、場合によっては次の行動へ移る
				if (IsEntry())
				{
					// A turn during the entry ends the approach when IsEntry holds.
					m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
					return true;
				}
				
				// (一歩だけ下がる処理)
				m_taskManager.RemoveCategory((int)(TASK_TYPE.MOVE));
				Vector3 playerVec = LORBERIA.Math2D.Normalized(player.transform.position - transform.position);
				m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, playerVec * speed);
			}
			
			return false; // 待機
		}

		// 移動処理
		private bool StateTask_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 待機アニメーションへ
			if (nExecNum == 1)
			{
				// On the first execution the attack pose is cleared to return to the idle pose.
				m_animationController.SetStateAttack(false);
			}

			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null)
			{
				return false;
			}
			
			if (m_animationController != null)
			{
				m_animationController.SetStateAttack(false);
			}
			
			// 地面にいないなら処理を抜ける
			if (!IsGround())
			{
				// Nothing is decided while airborne; the state stays and retries next frame.
				return false;
			}

			// 攻撃状態
			if (IsAttackEnable())
			{
				// Both branches give 1.0, so the full angle window applies whether or not the unit
				// walks.
				float ratio = m_isMove ? 1.0f : 1.0f;
				if (IsAttackEnableDistance() && IsAttackEnableAngle(ratio))
				{
					// Stops, then hands STATE to StateTask_AttackShot; returning true ends this
					// state.
					m_taskManager.Add((int)(TASK_TYPE.MOVE), Task_Move, Vector2.zero);
					m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_AttackShot);
					return true;
				}
			}

			// 攻撃できない位置にいる
			if (m_isMove)
			{
				bool retTrunConst = ExecuteMove(m_speed);
				// A turn while the unit could shoot and the player is on the fire line cancels the
				// reversal and holds the unit still; the state keeps running and tests the attack
				// again next frame.
				if (IsAttackEnableAngle() && IsAttackEnable() && retTrunConst)
				{
					if (IsFireLinePlayer(m_enemyStatus.attackTargetDir.GetDir()))
					{
						// 止まるのは繰り返し続けるようにする
						m_taskManager.RemoveCategory((int)TASK_TYPE.MOVE);
						m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, Vector2.zero);
						return false;
					}
				}
			}
			else if(!m_isMove && IsAttackEnable())
			{
				// 過度に精密な位置を把握する実装は行わないが、プレイヤーの方向へ向く。
				// 値によっては前後のどちらかを向いてしまう
				Vector3 playerPos = player.transform.position - transform.position;
				// The 0.1 dead zone stops a standing unit from flipping back and forth when the
				// player is almost directly above or below.
				if (Mathf.Abs(playerPos.x) > 0.1f)
				{
					Vector3 dir = playerPos.x > 0 ? Vector3.right : Vector3.left;
					ChangeCharacterDir(dir, true);
				}
			}
			
			return false;
		}
		
		// 撃つ
		private bool StateTask_AttackShot(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 攻撃中は移動させない
			m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, Vector2.zero);

			// The first 0.3 s of the state are a pause before any shot.
			float waitTime = 0.3f;
			if (fExecSec < waitTime)
			{
				return false;
			}

			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null)
			{
				return false;
			}

			// 攻撃追加待機中(攻撃できない場合は動けるようにする)
			if (m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK_DILAY))
			{
				// The task's local data counts queued shot sequences; the first one fires
				// regardless of distance and angle.
				object callCountObj = m_taskManager.GetLocalData(tThis);
				int callCount = 0;
				if (callCountObj != null)
				{
					callCount = (int)callCountObj;
				}

				// 1回目は連射時間関係なしで射撃
				if (callCount == 0)
				{
					ExecuteAttack();
					m_taskManager.SetLocalData(tThis, callCount + 1);
					return false;
				}
				else
				{
					// 射撃もの場合、撃たせない手もある。
					if (IsAttackEnableDistance())
					{
						// A walking unit needs the player within a quarter of one aiming division
						// to keep firing; a standing one only needs the full window.
						float ratio = m_isMove ? 0.25f : 1.0f;
						if (IsAttackEnableAngle(ratio))
						{
							if (m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK))
							{
								ExecuteAttack();
								m_taskManager.SetLocalData(tThis, callCount + 1);
							}
							// 同じ攻撃を継続させるためfalseを返す
							return false;
						}
					}
				}
			}

			// 攻撃終了待機中
			if (!m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK))
			{
				return false;
			}
			
			// アニメーションを戻す。
			if (m_animationController != null)
			{
				m_animationController.SetStateAttack(false);
				m_animationController.SetStateAttackAngle(0);
				m_animationController.ChangeAnimation();
			}

			Vector3 playerPos = player.transform.position;
			float dis = LORBERIA.Math2D.Magnitude(playerPos, transform.position) - 1.0f;
			if (dis < m_enemyStatus.shootRangeMin)
			{
				dis = m_enemyStatus.shootRangeMin;
			}
			// The follow-up chain is a 1 s pause, then either closing in to shootRangeMin for a
			// walking unit or StateTask_Move for a standing one.
			m_taskManager.Add((int)TASK_TYPE.STATE, Task_Wait, 1.0f);
			if (m_isMove)
			{
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_MoveNear, m_enemyStatus.shootRangeMin);
			}
			else
			{
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
			}
			return true;
		}
		
		// 格闘攻撃を行う
		private bool StateTask_AttackPunch(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 初回の更新は慣性を消すために強制で行っている。
			if (nExecNum == 1)
			{
				// The first execution faces the player, replaces any shot in ATTACK with the punch
				// hitbox task and stops movement.
				Player player = ContraGameEngine.GetCommonWork().Player;
				if (player != null)
				{
					ChangeCharacterDir( player.transform.position - transform.position, false );
				}
				
				m_taskManager.RemoveCategory((int)TASK_TYPE.ATTACK);
				m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackPunch);
				m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, Vector2.zero);
				return false;
			}

			// 攻撃モーション終了待ち
			if (m_animationController != null && !m_animationController.IsAnimationFinished(false))
			{
				return false;
			}
			
			// 攻撃モーション終了後、ちょっと待機。
			float addWaitTime = 1.0f;
			// A successor must be queued before returning true, otherwise Task_NonStateCheck finds
			// STATE empty and destroys the unit.
			m_taskManager.Add((int)TASK_TYPE.STATE, Task_Wait, addWaitTime);
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
			return true;
		}
		
		// 爆弾を投げる
		private bool StateTask_AttackBomb(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			return true;
		}
		
		// 近くまで移動するようにする
		private bool StateTask_MoveNear(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 待機アニメーションへ
			if (nExecNum == 1)
			{
				// On the first execution the attack pose is cleared to return to the idle pose.
				m_animationController.SetStateAttack(false);
			}

			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null)
			{
				return false;
			}
			
			if (player.IsDead())
			{
				m_animationController.SetStateAttack(false);
			}
			
			// 移動してないなら終了
			if (!m_isMove)
			{
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
				return true;
			}

			// tParam must be a float distance; StateTask_AttackShot passes shootRangeMin.
			float dis = (float)tParam;
			Vector3 playerPos = player.transform.position;
			float playerDis = LORBERIA.Math2D.Magnitude(playerPos, transform.position);
			// Closer than the target distance, the unit goes back to StateTask_Move, which decides
			// whether to shoot again.
			if (playerDis < dis)
			{
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
				return true;
			}
			
			bool retTrunConst = ExecuteMove(m_speed);
			// A turn may mean the unit has passed its waiting spot, so it stops when it faces the
			// player on a clear fire line, and in every case hands over to StateTask_Move.
			if (retTrunConst)
			{
				// 方向を反転させたので、待機位置に到達した可能性がある。
				if (IsAttackEnable() && IsCharacterDirPlayer() && IsFireLinePlayer(m_enemyStatus.attackTargetDir.GetDir()))
				{
					// 止まるのは繰り返し続けるようにする
					m_taskManager.RemoveCategory((int)TASK_TYPE.MOVE);
					m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, Vector2.zero);
				}
				
				// 次の状態へ
				m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Move);
				return true;
			}
			
			// 待機
			return false;
		}
		
		// ダメージを受けた
		private bool StateTask_Damage(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			if (IsDead())
			{
				return true;
			}
			
			return true;
		}
		
		// 掴み攻撃を受けている
		private bool StateTask_Grasb(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// リリースされるまで何もさせない
			return false;
		}

		// 投げられた
		private bool StateTask_Throw(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// First execution: faces the player and triggers the critical throw. Second: plays the
			// locked throw animation, plays the sound and drops items. Later executions wait until
			// the unit leaves the camera's active area, then disable its collisions once.
			if (nExecNum == 1)
			{
				Player player = ContraGameEngine.GetCommonWork().Player;
				Vector3 tgtPos = player.transform.position - transform.position;
				// Clearing the x facing first makes the following ChangeCharacterDir start from no
				// horizontal direction.
				m_charaStatus.characterDir.x = 0;
				ChangeCharacterDir( tgtPos, true );
				
				ExecuteCriticalThrow();

				return false;
			}

            if (nExecNum == 2)
            {
                if (m_animationController != null)
                {
                    m_animationController.PlayThrow();
                    m_animationController.SetLock(true);
                }

                // 投げられたことを知らせる
                SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
                soundEngine.Play(SoundDefine.LabelString.CT_SE_GIM_STONE, 0.15f, -1);

                // 敵を排除
                DropItem( true );

                return false;
            }

			// 画面外に出たら当たり判定を無効にする
			object obj = m_taskManager.GetLocalData(tThis);
			if (obj == null)
			{
                if (IsActive(ContraGameEngine.GetInstance().GetGameCamera()))
				{
					return false;
				}

				SetAllCollisionEnable(false);
				// The local data flag keeps collisions from being disabled again on later frames;
				// the task never finishes.
				m_taskManager.SetLocalData(tThis, true);
			}

			return false;
		}

		// 死亡
		private bool StateTask_Dead(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// tgtPos points from the player to this unit, so the facing turns toward the player
			// while the launch pushes away from them.
			if (nExecNum == 1)
			{
				Player player = ContraGameEngine.GetCommonWork().Player;
				
				Vector3 tgtPos = this.transform.position - player.transform.position;
				ChangeCharacterDir(-tgtPos, true);
				
				float time = Random.Range(0.5f, 1.5f);
				
				// The up component is random in [0.5, 1.5]. Example: player directly to the left,
				// random 1, gives (1, 1) normalized to about (0.71, 0.71), times 400, or 600 for a
				// critical hit.
				tgtPos = LORBERIA.Math2D.Normalized(tgtPos) + Vector3.up * time;
				GetComponent<Rigidbody2D>().velocity = Vector3.zero;
				if (IsCritical())
				{
					GetComponent<Rigidbody2D>().AddForce(LORBERIA.Math2D.Normalized(tgtPos) * 600f);

					// 攻撃を受けたことを示す
					SystemEffect.StartFlashEffect(this.gameObject, new Color(1.0f,0.6f,0.6f), 0.2f, 1, 10000f);
				}
				else
				{
					GetComponent<Rigidbody2D>().AddForce(LORBERIA.Math2D.Normalized(tgtPos) * 400f);
				}
				GetComponent<Rigidbody2D>().gravityScale = 2.0f;
				SetAllCollisionEnable(false);
				return false;
			}

            // On the second execution the damage animation is set and items are dropped; the task
            // then stays forever, so no successor is needed.
            if (nExecNum == 2)
            {
                // 通常に戻す
                if (m_animationController != null)
                {
                    m_animationController.SetStateDamage(0);
                    m_animationController.ChangeAnimation();
                }

                // 敵を排除
                DropItem( true );

                return false;
            }

			return false;
		}
		#endregion
		
		#region // システム用処理
		// 死亡チェック
		private bool Task_DieCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Runs every frame after STATE; a death clears every category, including this check
			// and Task_NonStateCheck, so only StateTask_Dead is left.
			if (!IsDead())
			{
				return false;
			}
			
			// 死亡
			m_taskManager.RemoveAll();
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Dead);
			
			return true;
		}

		// 未定義チェック
		private bool Task_NonStateCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// An empty STATE category means no state queued a successor, and the unit is destroyed
			// through ControlKill; this check never finishes.
			if (m_taskManager.IsEmpty((int)TASK_TYPE.STATE))
			{
				// 破棄する
				this.ControlKill(true);
			}
			return false;
		}

		// 走りながら射撃が実装上難しいため、実装上の回避処理
		private bool Task_RunErrorCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// If the run animation flag is on while horizontal velocity is about zero, the unit is
			// turned around so it walks instead of running in place.
			bool isRun = m_animationController.GetAnimationParamBool(StormTrooperAnimationController.IS_RUN);
			if (isRun)
			{
				if (LORBERIA.Math2D.IsFlaotEqual(GetComponent<Rigidbody2D>().velocity.x, 0f))
				{
					ChangeCharacterDir(-m_charaStatus.characterDir, true);
				}
			}
			return false;
		}
		
		// アニメーションの切り替え
		private bool Task_ChangeAnimation(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Runs in the last category, so all animation flags set by earlier categories in the
			// frame are applied together.
			if (m_animationController != null)
			{
				m_animationController.ChangeAnimation();
			}
			return false;
		}
		#endregion
		
		#region // 共通処理周りをタスク化したもの
		// 移動処理(方向制御のみの処理)
		private bool Task_UpdateMoveStop(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 移動処理がなくなったら
			if (!m_taskManager.IsEmpty((int)TASK_TYPE.MOVE))
			{
				return false;
			}
			
			// つぎの行動へ
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
			return false;
		}
		
		// 待機時間
		private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// fExecSec is the time the task has run; with 0.5 the task finishes on the first frame
			// at or past half a second.
			float time = (float)tParam;
			if (fExecSec < time)
			{
				return false;
			}
			return true;
		}
		
		// 射撃処理
		private bool Task_AttackShot(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			Player player = ContraGameEngine.GetCommonWork().Player;
			if (player == null)
			{
				return true;
			}
			
			if (m_prefabData.prefabNormalBullet == null)
			{
				return true;
			}

			Vector3 shotDir = Vector3.zero;
			if (tParam is Vector3)
			{
				shotDir = (Vector3)tParam;
			}
			else
			{
				return true;
			}
			
			// A purely vertical shot is allowed in either facing.
			if (!LORBERIA.Math2D.IsFlaotEqual(shotDir.x, 0f))
			{
				// 撃とうとしている方向が向いている方向でない場合、撃たずに終了する。
				if ((m_charaStatus.characterDir.x < 0 && shotDir.x > 0) || (m_charaStatus.characterDir.x > 0 && shotDir.x < 0))
				{
					return true;
				}
			}
			
			// 攻撃待機時間を過ぎたら撃つ
			if (m_attackWait + 0.5f < fExecSec)
			{
				GameObject shotEffect = Instantiate2D(m_prefabData.prefabNormalBullet, m_enemyStatus.pivotBulletFirePoint.transform.position);
				Bullet bulletScript = shotEffect.GetComponent<Bullet>();
				bulletScript.Initialize(this, false);
				
				if (bulletScript != null)
				{
					// 親を変更して画面と一緒に動かないようにする
					shotEffect.transform.parent = ContraGameEngine.GetInstance().GetTopGameObject().transform;
					bulletScript.Fire(shotDir, true);
					
					if (m_animationController != null)
					{
						m_animationController.SetStateAttack(true);
						m_animationController.ChangeAnimation();
					}
				}
				else
				{
					Destroy(shotEffect);
				}
				
				return true;
			}
			else
			{
				// 射撃の構えに移行する。
				if (m_animationController != null)
				{
					m_animationController.SetStateStop();
					m_animationController.SetStateAttack(false);
					m_animationController.SetStateAttackTypeShot();
					// The aim angle is relative to the facing, mirrored for left, so the pose
					// matches the shot direction.
					m_animationController.SetStateAttackAngle(GetAttackAngle(shotDir));
					m_animationController.ChangeAnimation();
				}
			}

			return false;
		}
		
		// 格闘攻撃を行う
		private bool Task_AttackPunch(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// The hitbox is enabled on the first execution and disabled on the third, so it is
			// live for two executions; a missing pivot or hitbox ends the task right away.
			if (nExecNum == 1)
			{
				// 格闘範囲を設定
				if (m_animationController != null)
				{
					m_animationController.SetStateAttack(true);
					m_animationController.SetStateAttackTypePunch();
				}
				
				if (m_enemyStatus.pivotAttackPunch == null)
				{
					// 攻撃モーション
					return true;
				}

				PlayerDamageCollision[] col1 = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>(); 
				if (col1 == null || col1.Length == 0)
				{
					return true;
				}
				foreach(UnitCollision tgt in col1)
				{
					tgt.SetCollisionEnable(true);
				}
				return false;
			}
			else if (nExecNum > 2)
			{
				// 2回目の更新の後で攻撃判定を無効にする
				PlayerDamageCollision[] col1 = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>(); 
				foreach(UnitCollision tgt in col1)
				{
					tgt.SetCollisionEnable(false);
				}
				// 格闘攻撃を止めている
				return true;
			}
			
			return false;
		}
		
		// 攻撃モーションを解除する
		private bool Task_AttackEnd(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Only clears the attack flag; the pose change itself is applied later in the frame by
			// Task_ChangeAnimation.
			if (m_animationController != null)
			{
				m_animationController.SetStateAttack(false);
			}
			return true;
		}
		
		// 再指定の攻撃時間待機
		private bool Task_NextAttackWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// 攻撃判定前に向きを正しくしておく
			if (!m_isMove && IsAttackEnable())
			{
				Player player = ContraGameEngine.GetCommonWork().Player;
				if (player == null)
				{
					return false;
				}
				
				Vector3 playerPos = player.transform.position - transform.position;
				if (Mathf.Abs(playerPos.x) > 0.1f)
				{
					Vector3 dir = playerPos.x > 0 ? Vector3.right : Vector3.left;
					ChangeCharacterDir(dir, true);
				}
			}
			
			// 射撃方向にアニメーションを調整しておく
			m_animationController.SetStateAttackAngle(GetAttackAngle(m_enemyStatus.attackTargetDir.GetDir()));
			
			float time = (float)tParam;
			// 目標の距離に接近していない場合、再度狙える距離までの待機を追加する。
			if (!IsAttackEnableDistance() || !IsAttackEnableAngle())
			{
				float addTime = time - fExecSec;
				m_taskManager.Add((int)TASK_TYPE.ATTACK_DILAY, Task_AttackDilay, addTime);
				
				return true;
			}

			if (fExecSec < time)
			{
				return false;
			}
			
			return true;
		}

		// 攻撃追加可能になるまでの待機時間
		private bool Task_AttackDilay(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// With no time given the cool-down ends at once.
			if (tParam == null)
			{
				return true;
			}
			
			float time = (float)tParam;
			if (fExecSec < time)
			{
				return false;
			}

			return true;
		}
		
		// 移動コマンド
		private bool Task_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Anything other than a Vector2 parameter, including null or a Vector3, counts as zero
			// speed and stops the unit.
			Vector2 speedVec = Vector2.zero;
			if (tParam != null && tParam is Vector2)
			{
				speedVec = (Vector2)tParam;
			}
			
			// 移動速度を設定
			GetComponent<Rigidbody2D>().velocity = new Vector2(speedVec.x, GetComponent<Rigidbody2D>().velocity.y);
			if (speedVec.x == 0)
			{
				if (m_animationController != null)
				{
					m_animationController.SetStateStop();
				}
				return true;
			}
			
			// アニメーションを戻す。
			if (m_animationController != null)
			{
				m_animationController.SetStateAttack(false);
			}
			
			// 符号で正しい方向に設定する
			ChangeCharacterDir(speedVec, true);
			
			return true;
		}

		private bool Task_AirMotion(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Waits ten executions before acting; if the unit has landed by then, the air pose is
			// skipped.
			if (nExecNum < 10)
			{
				return false;
			}

			if (m_commonStatus.isGround)
			{
				return true;
			}

			if (m_animationController != null)
			{
				m_animationController.SetStateAir();
			}

			return true;
		}

		// 敵を隠すタスク
		private bool Task_Hide(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// tParam must be a bool; true plays and locks the hide animation, false unlocks it and
			// reapplies the current state.
			bool ctrl = (bool)tParam;
			m_enemyStatus.isHide = ctrl;
			if (m_animationController != null)
			{
				if (m_enemyStatus.isHide)
				{
					m_animationController.PlayHide();
					m_animationController.SetLock(true);
				}
				else
				{
					m_animationController.SetLock(false);
					m_animationController.ChangeAnimation();
				}
			}

			return true;
		}
		#endregion

		#region // 初期化情報
		/// <summary>
		/// Holds prefabs loaded at initialization; Task_AttackShot spawns prefabNormalBullet.
		/// </summary>
		private class PrefabData
		{
			public GameObject prefabNormalBullet;
			public GameObject prefabBomb;
		}
		/// <summary>
		/// Root for asset paths; Task_Initialize asks it for the "Prefab/Effect" enemy bullet path.
		/// </summary>
		private PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");
		private PrefabData m_prefabData = new PrefabData();
		#endregion
	}
}
