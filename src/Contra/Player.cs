/*
 * Drives the player character in a 2D stage. Awake registers it as the one player in the shared
 * CommonWork, loads its effect prefabs and starts the game timer, then queues Task_Initialize,
 * which is retried each frame until the game has left its loading sequence and the UI and play
 * data exist. Behaviour is split into small task methods held in m_taskManager under TASK_TYPE
 * categories, and Update runs every category after INITIALIZE in enum order. That order lets
 * INIT_INPUT clear the input buffer before the INPUT tasks queued by the Control methods refill
 * it, and lets STATE read that input before ADD_FORCE applies the velocity it chose. State tasks
 * pass control by adding the next state to the STATE category (neutral, jump, fall, lie-down, grab
 * and throw, damage, timeup, death), while collision callbacks keep the grounded flags and start
 * damage.
 */
using UnityEngine;
using System;
using LORBERIA;

namespace Contra
{
	public class Player : Character
	{

		public Player ()
		{
		}

		/* public function (method) define */
		//	---------------------------------In/Out---------------------------------	//
		public static readonly int	CRITICAL_DAMAGE = 200;	// クリティカルダメージ

		/* initializer / finalizer */
		protected override void Awake()
		{
			base.Awake();

			// シングルトン生成
			CommonWork common = ContraGameEngine.GetCommonWork();
			// A second Player finds the slot already taken and destroys itself before it touches
			// any shared state. OnDestroy then sees that common.Player is not this object, so the
			// first player's registration and timer survive.
			if (common.Player != null) {
				Debug.LogWarning("Create Player -> Player Duplicate");
				Destroy(gameObject);
				return;
			}
			// Other code reaches the player through common.Player; OnDestroy clears it only while
			// it still points at this object.
			common.Player = this;

			// プレファブ取得
			ResourceManager resourceMgr = ContraGameEngine.GetInstance().GetResourceManager();
			// Each asset is loaded from the common bundle path and cast with 'as', so an asset
			// that is not a GameObject leaves its slot null. SetWeapon checks prefabPowerDown for
			// null before spawning it.
			m_playerPrefab.prefabPlayerTarget	= resourceMgr.Load(m_commonBundlePath.GetPath("Prefab/Effect", "player_focus"), null) as GameObject;
			m_playerPrefab.prefabBarrier		= resourceMgr.Load(m_commonBundlePath.GetPath("Prefab/Effect", "player_barrier"), null) as GameObject;
			m_playerPrefab.prefabPowerDown		= resourceMgr.Load(m_commonBundlePath.GetPath("Prefab/Effect", "player_lost"), null) as GameObject;
			m_playerPrefab.prefabSystem			= resourceMgr.Load(m_commonBundlePath.GetPath("Prefab", "PlayerSystem"), null) as GameObject;


			// プレイヤーシステム生成
			GameObject systemObj = InstantiateChild2D(m_playerPrefab.prefabSystem, Vector3.zero);
			// The three system components are looked up anywhere under the spawned PlayerSystem
			// object, and any of them can come back null. SetScore, SetDerivalyEnable and
			// Task_TimeupCheck all read these slots later.
			m_system.derivalyGenerator = systemObj.GetComponentInChildren<DerivalyGenerator>();
			m_system.comboScore = systemObj.GetComponentInChildren<ComboScore>();
			m_system.gameTimer = systemObj.GetComponentInChildren<GameTimer>();
			// The limit is set before the timer is started, and the timer is published in
			// CommonWork only when it exists. Task_TimeupCheck ends itself when no timer was
			// found.
			if (m_system.gameTimer != null) {
				float time = GetUtility.GetTimeLimit();	// タイム設定取得
				m_system.gameTimer.SetTimeLimit(time);
				m_system.gameTimer.StartTimer();

				// シングルトン
				common.GameTimer = m_system.gameTimer;
			}

			// 初期化タスク
			if (m_taskManager.IsEmpty((int)Player.TASK_TYPE.INITIALIZE)) {
				// The emptiness check keeps a second initialize task from being queued in the same
				// category.
				m_taskManager.Add((int)Player.TASK_TYPE.INITIALIZE, new TaskManager.Task(this.Task_Initialize));
			}
		}

		protected override void Update()
		{
			lock (this) {
				base.Update();

				// base.Update still runs during pause; only the player's own tasks are held back.
				if (IsPause()) {
					return;
				}

				// Until Task_Initialize returns true, it is the only task that runs. It returns
				// false while the engine, the play data or the UI are missing, or while the
				// loading sequence is active, so it is simply tried again on the next frame.
				if (!m_taskManager.IsEmpty((int)Player.TASK_TYPE.INITIALIZE)) {
					m_taskManager.Execute((int)Player.TASK_TYPE.INITIALIZE);
					return;
				}
					
				int max = (int)Player.TASK_TYPE.MAX_NUM;
				// Starting at 1 skips INITIALIZE. Categories run in TASK_TYPE order: INIT_INPUT
				// (1) moves NOW into PRE and clears NOW, INPUT (2) sets the flags queued by the
				// Control methods, STATE (4) reads them, and ADD_FORCE (6) then applies the
				// velocity or force the state queued in the same frame.
				for (int typeInt = 1; typeInt < max; typeInt++) {
					m_taskManager.Execute(typeInt);
				}
			}
		}

		protected override void OnDestroy()
		{
			lock (this) {
				// カメラ・オブジェクト解放
				if(m_cameraController != null) m_cameraController.Clear();


				// シングルトン解放
				CommonWork common = ContraGameEngine.GetCommonWork();
				// The timer is cleared together with the player because Awake published both from
				// this object.
				if (common != null && common.Player == this) {
					common.Player = null;
					common.GameTimer = null;
				}


				// タスク解除
				ContraGameEngine instance = ContraGameEngine.GetInstance();
				if (instance != null) {
					TaskManager globalMgr = instance.GetGlobalTaskManager();
					// The camera update task was registered by Task_Initialize, which is also
					// where m_cameraController is created. A non-null controller therefore marks
					// that the registration happened.
					if (globalMgr != null && m_cameraController != null) {
						globalMgr.RemoveCategory((int)TaskManager.GLOBAL_TASK_TYPE.CAMERA_UPDATE);
					}
				}


				// ターゲットサイトオブジェクト破棄
				if (m_playerStatus.playerTargetSight != null) {
					// The target sight was spawned by Instantiate2D in Task_Initialize rather than
					// from this object, so it has to be destroyed on its own.
					Destroy(m_playerStatus.playerTargetSight.gameObject);
				}


				// インスタンス解放
				m_playerStatus = null;
				m_playerPrefab = null;

				// スーパークラス解放
				base.OnDestroy();
			}
		}


		/* interface implementation */
		//	---------------------------------command----------------------------------	//
		public override void ControlRightMove()
		{
			// Each Control method only records an intent. It queues a Task_Input in the INPUT
			// category, and that task raises the matching NOW flag the next time the categories
			// run. With control disabled the request is dropped.
			if (!m_playerStatus.controlEnable) return;

			// Task_Input returns true, so each queued input lasts for one frame's NOW flag.
			// Holding a direction therefore needs this method to be called every frame.
			m_taskManager.Add((int)TASK_TYPE.INPUT, new TaskManager.Task(Task_Input), CONTROL_TYPE.RIGHT);
		}

		public override void ControlLeftMove()
		{
			if (!m_playerStatus.controlEnable) return;

			m_taskManager.Add((int)TASK_TYPE.INPUT, new TaskManager.Task(Task_Input), CONTROL_TYPE.LEFT);
		}

		public override void ControlAttack()
		{
			// Shooting also needs isShot, the same flag that SetShotEnable toggles and that
			// Task_InitInput checks for auto-fire.
			if (!m_playerStatus.controlEnable || !m_playerStatus.isShot) return;

			m_taskManager.Add((int)TASK_TYPE.INPUT, new TaskManager.Task(Task_Input), CONTROL_TYPE.ATTACK);
		}

		public override void ControlJump()
		{
			if (!m_playerStatus.controlEnable) return;

			m_taskManager.Add((int)TASK_TYPE.INPUT, new TaskManager.Task(Task_Input), CONTROL_TYPE.JUMP);
		}

		public override void ControlLieDown()
		{
			if (!m_playerStatus.controlEnable) return;

			m_taskManager.Add((int)TASK_TYPE.INPUT, new TaskManager.Task(Task_Input), CONTROL_TYPE.LIEDOWN);
		}

		public override void ControlLieDownRelease()
		{
			if (!m_playerStatus.controlEnable) return;

			m_taskManager.Add((int)TASK_TYPE.INPUT, new TaskManager.Task(Task_Input), CONTROL_TYPE.LIEDOWN_RELEASE);
		}


		// \brief continueコントロール
		public virtual void ControlContinue()
		{
			// Revives the player after death. Hit points are forced to exactly 1, the weapon falls
			// back to NORMAL level 1, physics is turned back on, every task category except
			// INVINCIBLE is reset, and the player gets a barrier. If the player is below the
			// scene, they are moved to the recovery point.
			BodyCollision bodyCol = GetMainBody();
			if (bodyCol != null) {
				// Zeroing first makes the heal produce exactly 1. For example, with 2 hit points
				// left the call sets 0, and Heal(1) then gives 1, which matches the UI value
				// written below.
				if (bodyCol.GetHitPoint() != 0) {
					bodyCol.SetHitPointZero();
				}
				bodyCol.Heal(1);
				m_gameUI.life.SetInteger("life", 1);


				m_playerStatus.weaponType			= WEAPON_TYPE.NORMAL;
				m_playerStatus.weaponPow			= 1;

				Rigidbody2D rig = GetComponent<Rigidbody2D>();
				// StateTask_Dead and StateTask_Timeup made the body kinematic, so it has to become
				// dynamic again before gravity and FixedTask_Move work.
				rig.isKinematic = false;

				// InitTask removes the dead or timeup state and reinstalls the per-frame tasks,
				// including the neutral state.
				InitTask();
				m_animationController.ClearState();
				Vector3	vDir	= GetCharacterDir();
				// After ClearState the facing is rebuilt from the current direction, with zero x
				// counting as right.
				if (vDir.x < 0) {
					m_animationController.SetStateLeft();
				} else {
					m_animationController.SetStateRight();
				}

				m_animationController.ChangeAnimation();
				releaseLieDown();
					
				// バリア
				m_taskManager.AddNext((int)TASK_TYPE.BARRIER, new TaskManager.Task(this.Task_Barrier));

				// 落下チェック
				if (IsFallout()) {
					// A recovery point of Vector3.zero counts as not found yet. A ground position
					// is then searched near the feet starting from the top of the current scene
					// block, keeping the player's own z.
					if (m_playerStatus.falloutRecoverPoint.Equals(Vector3.zero)) {
						float yMax = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer().GetCurrentSceneBlockRect().yMax;
						SearchNearGroundPositionOnFoot(ref m_playerStatus.falloutRecoverPoint, yMax);
						m_playerStatus.falloutRecoverPoint.Set(m_playerStatus.falloutRecoverPoint.x, m_playerStatus.falloutRecoverPoint.y, transform.position.z);
					}
					transform.position = m_playerStatus.falloutRecoverPoint;
				}
			}
		}


		// \brief 入力フリーコントロール
		public override void ControlEnd()
		{
			// While the player is dead this call does nothing, so a finished cutscene or event
			// cannot bring a dead player back to neutral.
			if (m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Dead))) {
				return;
			}

			// STOP_MOVE is cleared here as well, because the stop task queued by ControlClear
			// never finishes by itself.
			m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
			m_taskManager.RemoveCategory((int)TASK_TYPE.STOP_MOVE);
			m_animationController.SetLock(false);
			m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));
		}

		// \brief クリアコントロール
		public virtual void ControlClear()
		{
			lock (this) {
				if (IsDead()) {
					return;
				}

				// m_isClear makes the damage branch of OnUnitCollisionEnter2D return early, so the
				// player cannot be hurt after clearing.
				m_isClear = true;
				m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
				m_taskManager.RemoveCategory((int)TASK_TYPE.ATTACK);
				m_taskManager.RemoveCategory((int)TASK_TYPE.ADD_FORCE);
				// FixedTask_StopMove returns false, so it zeroes x velocity every frame until its
				// category is removed, for example by ControlEnd.
				m_taskManager.AddNext((int)TASK_TYPE.STOP_MOVE, new TaskManager.Task(this.FixedTask_StopMove));
				m_animationController.PlayHurrah();
				m_animationController.SetLock(true);
			}
		}


		//!< \brief 衝突時トリガー
		public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
		{
			lock (this) {
				base.OnUnitCollisionEnter2D(colData);

				// Handles one of this player's body colliders touching something that deals
				// damage. Hits are ignored while the damage state is running and while any grab or
				// throw state is running, and StateTask_Damage also turns the body collision off.
				if ((colData.myUnitCol is BodyCollision) && (colData.hitUnitCol is DamageCollision)) {
					// ダメージアニメーション中は当たり判定無効
					if (m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Damage)) ||
						m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_AttackGrasb)) ||
						m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_AttackThrow)) ||
						m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_ReadyThrow))
					 )
					 {
						return;
					}

					// After ControlClear the player takes no damage.
					if (IsClear()) {
						return;
					}

					DamageCollision damageObj = (DamageCollision)colData.hitUnitCol;
					ExecuteDamage(damageObj.GetDamage());
					// A bullet stops dealing damage after its first hit on the player, so it
					// cannot hit again on later contacts. Other damage sources stay active.
					if (damageObj.GetMainUnitType() == ContraType.UNIT_TYPE.BULLET) {
						damageObj.SetDamageEnable(false);	// 玩家弹道伤害禁用
					}
					return;
				}

				// Beyond damage, only the foot collider touching a GROUND unit matters here. It
				// counts as landing only when vertical velocity is about zero, so brushing a ledge
				// while rising or falling does not set isGround.
				ContraType.UNIT_TYPE	colType	= GetGameObjectUnitType(colData.hitUnitCol.GetUnitMainObject());
				// \brief 着地
				if ((colData.myUnitCol is FootCollision) &&
					(colType == ContraType.UNIT_TYPE.GROUND)
					)
				{
					// yが0の時は着地とする
					if (Math2D.IsFlaotEqual(GetComponent<Rigidbody2D>().velocity.y, 0.0f)) {
						// Landing is also re-checked on every stay callback below, so isGround
						// becomes true as soon as vertical speed settles, even if the enter
						// callback fired mid-fall.
						m_playerStatus.isGround = true;
						if (m_animationController != null) {
							if (!m_playerStatus.isLieDown) {
								m_animationController.SetStateGround();
							}
							else {
								m_animationController.SetStateLieDown();
							}
						}
					}
				}
			}
		}

		//!< \brief 衝突中トリガー
		public override void OnUnitCollisionStay2D(UnitCollisionData colData)
		{
			lock (this) {
				base.OnUnitCollisionStay2D(colData);

				ContraType.UNIT_TYPE colType = GetGameObjectUnitType(colData.hitUnitCol.GetUnitMainObject());
				// 着地
				if ((colData.myUnitCol is FootCollision) &&
					(colType == ContraType.UNIT_TYPE.GROUND))
				{
					// yが0の時は着地とする
					if (Math2D.IsFlaotEqual(GetComponent<Rigidbody2D>().velocity.y, 0.0f)) {
						// Unlike the enter callback, the stay callback also clears isJump, which
						// ends the jump flag once the player rests on ground.
						m_playerStatus.isGround = true;
						m_playerStatus.isJump = false;
						if (m_animationController != null) {
							if (!m_playerStatus.isLieDown) {
								m_animationController.SetStateGround();
							}
							else {
								m_animationController.SetStateLieDown();
							}
						}
					}
				}
			}
		}

		//!< \brief 離隔時トリガー
		public override void OnUnitCollisionExit2D(UnitCollisionData colData)
		{
			lock (this) {
				base.OnUnitCollisionExit2D(colData);

				ContraType.UNIT_TYPE	colType	= GetGameObjectUnitType(colData.hitUnitCol.GetUnitMainObject());
				// 着地
				if ((colData.myUnitCol is FootCollision) &&
					(colType == ContraType.UNIT_TYPE.GROUND) &&
					!colData.hitUnitCol.GetComponent<Collider2D>().isTrigger
					)
				{
					// When the foot leaves solid ground, Task_AirMotion is queued once. It waits
					// 10 runs before switching to the air animation, so short gaps between ground
					// pieces do not flicker the animation.
					if (m_taskManager.IsEmpty((int)Player.TASK_TYPE.SET_AIR)) {
						m_taskManager.Add((int)Player.TASK_TYPE.SET_AIR, new TaskManager.Task(this.Task_AirMotion));
					}

					// The recovery point is only updated when leaving ground the player was
					// standing on. The code first probes straight down, then alternates offsets of
					// -1, +1, -2, +2 and so on. When no ground is found, the last iteration starts
					// at 100 and probes -101 and +101 before the loop exits.
					if (m_playerStatus.isGround) {
						float fRadLoopMax = 100.0f;
						float fRadLoop = 0.0f;
						Vector3 hitPos = Vector3.zero;
						bool isGround = GetGroundPositionOnFoot(ref hitPos);
						while (fRadLoop <= fRadLoopMax) {
							fRadLoop++;
							fRadLoop = -fRadLoop;
							isGround = GetGroundPositionOnFoot(ref hitPos, fRadLoop);
							if (isGround ) {
								break;
							}
							fRadLoop = -fRadLoop;
							isGround = GetGroundPositionOnFoot(ref hitPos, fRadLoop);
							if (isGround ) {
								break;
							}
						}

						if (isGround) {
							float	fBasePos	= 0.0f;
							// The respawn point is set one unit above the found ground with the
							// player's z, so a fallen player is put back just above the edge they
							// left.
							m_playerStatus.falloutRecoverPoint	= new Vector3(hitPos.x + fBasePos,
																			  hitPos.y + 1.0f,
																			  this.transform.position.z
																			);
						}
					}
					// isGround is cleared after the search so that the check above still sees the
					// state from before leaving.
					m_playerStatus.isGround = false;
				}
			}
		}


		//!< \brief クリア済みか確認
		public virtual bool IsClear()
		{
			return m_isClear;
		}

		//!< \brief プレイヤーステータスの取得
		public virtual StatusData GetPlayerStatus()
		{
			return m_playerStatus;
		}

		//!< \brief 攻撃ターゲットポイント取得
		public virtual Vector3 GetAttackTargetPoint()
		{
			return m_playerStatus.attackTargetPoint.transform.position;
		}

		//!< \brief 無敵状態にする
		public virtual void SetInvincible(bool enable)
		{
			// Any earlier invincibility task is removed first, so only the newest request is
			// applied. Task_Invincible keeps running while it is true and ends itself when false.
			m_taskManager.RemoveCategory((int)TASK_TYPE.INVINCIBLE);
			m_taskManager.Add((int)TASK_TYPE.INVINCIBLE, new TaskManager.Task(this.Task_Invincible), enable);
		}

		//!< \brief 武器セット
		public virtual void SetWeapon(WEAPON_TYPE type, int upLevelNum = 1)
		{
			// Levels below 1 are treated as 1.
			if (upLevelNum <= 0) {
				upLevelNum = 1;
			}

			// Picking up the weapon already held raises its level. Picking up NORMAL while holding
			// NORMAL changes nothing. For example, SPREAD at level 2 with weaponPowMax 2 picking
			// up SPREAD gives 3, which is then clamped back to 2.
			if (m_playerStatus.weaponType == type) {
				if (type == WEAPON_TYPE.NORMAL) {
					return;
				}
				m_playerStatus.weaponPow += upLevelNum;
				if (m_playerStatus.weaponPowMax <= m_playerStatus.weaponPow) {
					m_playerStatus.weaponPow = m_playerStatus.weaponPowMax;
				}
				return;
			}

			// パワーダウン
			if (m_playerStatus.weaponType != WEAPON_TYPE.NORMAL && type == WEAPON_TYPE.NORMAL) {
				// Dropping from a special weapon to NORMAL spawns the power-down effect at the
				// core point and resets the level to upLevelNum. ExecuteDamage uses this path with
				// the default 1.
				if (m_playerPrefab.prefabPowerDown != null) {
					InstantiateChild2D(m_playerPrefab.prefabPowerDown, m_playerStatus.corePoint.transform.position);
				}
				m_playerStatus.weaponPow = upLevelNum;
			}
			else if (m_playerStatus.weaponPow < upLevelNum) {
				// Switching between different weapons keeps the higher level. For example,
				// MACHINEGUN at 2 picking up SPREAD with 1 keeps level 2 under SPREAD.
				m_playerStatus.weaponPow = upLevelNum;
			}

			m_playerStatus.weaponType = type;
		}


		//!< \brief ヒットポイント回復
		public virtual bool HealHitPoint(int point = 1)
		{
			// Returns true only when healing actually happened, that is when the body was below
			// its maximum before the call. The life UI is updated only in that case.
			bool isMax = m_charaStatus.mainBody.IsHitPointMax();
			if (isMax == false) {
				m_charaStatus.mainBody.Heal(point);
				m_gameUI.life.SetInteger("life", m_charaStatus.mainBody.GetHitPoint());
			}
			return !isMax;
		}

		//!< \brief スコアセット
		public virtual void SetScore(int score, int criticalDmgHash, bool addDerivalyEnable = true, bool isCombo = true)
		{
			// Scores of zero or below are ignored completely, including the floating score
			// display.
			if (score <= 0) {
				return;
			}

			// Combo scores go through ComboScore together with the critical-damage hash. A
			// non-combo score is added straight to the run total and to the stage total, and the
			// UI plays its score effect.
			if (isCombo) {
				m_system.comboScore.AddScore(score, criticalDmgHash);
			}
			else {
				CommonWork common = ContraGameEngine.GetCommonWork();
				common.UserData.Score += score;
				common.UserData.StageScore += score;
				ContraUIController uiCtrl = ContraGameEngine.GetInstance().GetUIController();
				uiCtrl.SetScoreEffect(score);
			}

			// スコアふわふわ生成
			if (!addDerivalyEnable ||
				m_system.derivalyGenerator == null ||
				!m_system.derivalyGenerator.enabled
				)
			{
				// The floating score is skipped when the caller asks for that, when no generator
				// was found, or when it was disabled by SetDerivalyEnable or by hard difficulty in
				// Task_Initialize.
				return;
			}
			m_system.derivalyGenerator.SetScore(score);
		}


		/* public (private) function (method) define */
		//	---------------------------------Internal Method---------------------------------	//
		//	---------------------------------Call Method-------------------------------------	//
		//!< \brief ダメージ処理、死亡処理
		protected virtual void ExecuteDamage(int damage, bool isDamageMotion = true)
		{
			// Applies damage to the main body and shows the new hit points. A player who survives
			// loses a special weapon through SetWeapon(NORMAL), which also spawns the power-down
			// effect. The current state and any queued movement are then replaced by
			// StateTask_Damage.
			BodyCollision bodyCol = m_charaStatus.mainBody;
			bodyCol.Damage(damage);
			m_gameUI.life.SetInteger("life", bodyCol.GetHitPoint());

			if (0 < bodyCol.GetHitPoint()) {
				SetWeapon(WEAPON_TYPE.NORMAL);
			}

			m_taskManager.RemoveCategory((int)Player.TASK_TYPE.STATE);
			m_taskManager.RemoveCategory((int)Player.TASK_TYPE.ADD_FORCE);
			// isDamageMotion goes through as the task parameter. False, used for fall-out damage,
			// skips the knock-up and the locked damage animation.
			m_taskManager.Add((int)Player.TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Damage), isDamageMotion);
		}

		//!< \brief 移動コントロール処理
		protected virtual void ExecuteMove()
		{
			// With no horizontal input, a zero velocity is queued, so x movement stops in the same
			// frame instead of sliding.
			if (!IsInput(CONTROL_TYPE.LEFT) && !IsInput(CONTROL_TYPE.RIGHT)) {
				// 停止
				m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Move), Vector2.zero);
			}
			else {
				// When left and right are both held, both velocity tasks are queued, left first
				// and then right.
				if (IsInput(CONTROL_TYPE.LEFT)) {
					m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Move), -Vector2.right * m_playerStatus.speed);
				}
				if (IsInput(CONTROL_TYPE.RIGHT)) {
					m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Move), Vector2.right * m_playerStatus.speed);
				}
			}
		}

		//!< \brief 攻撃処理
		protected virtual void ExecuteAttack()
		{
			// While the player is airborne, the attack animation flag is kept off and the jump
			// animation stays. Task_AttackStart also checks the ground before turning it on.
			if (IsInput(CONTROL_TYPE.ATTACK)) {
				// アニメーション
				if (!m_playerStatus.isGround) {
					m_animationController.SetStateAttack(false);
				}

				// A new volley is built only when the ATTACK queue is empty, so the reload wait at
				// its end limits the fire rate. For burstPoint 3 the queue is: start, shot, wait
				// burstReload, shot, wait burstReload, shot, end, wait reload.
				if (m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK)) {
					m_taskManager.Add((int)TASK_TYPE.ATTACK, new TaskManager.Task(this.Task_AttackStart));
					ContraType.BULLET_TYPE	burretType	= ContraType.BULLET_TYPE.PLAYER_NORMAL;
					TaskManager.Task		task	= new TaskManager.Task(Task_Attack);
					switch (m_playerStatus.weaponType)
					{
						case WEAPON_TYPE.NORMAL:
							burretType	= ContraType.BULLET_TYPE.PLAYER_NORMAL;
							task	= new TaskManager.Task(Task_Attack);
							break;

						case WEAPON_TYPE.MACHINEGUN:
							burretType	= ContraType.BULLET_TYPE.PLAYER_MACHINEGUN;
							task	= new TaskManager.Task(Task_Attack);
							break;

						case WEAPON_TYPE.SPREAD:
							burretType	= ContraType.BULLET_TYPE.PLAYER_SPREAD;
							task	= new TaskManager.Task(Task_Attack);
							break;
					}

					// 弾
					Bullet.Status	bulStatus	= Bullet.GetStatus(burretType, m_playerStatus.weaponPow);
					// The bullet status is taken from the bullet type and the current weapon
					// level, so a level-up changes burst size and reload times.
					int	burstPoint	= bulStatus.burstPoint;
					// The loop adds burstPoint-1 shot and wait pairs. With burstPoint 1 or lower
					// it adds nothing, so exactly one shot follows.
					for (int n = 1; n < burstPoint; ++n) {
						m_taskManager.Add((int)TASK_TYPE.ATTACK, task, burretType);
						m_taskManager.Add((int)TASK_TYPE.ATTACK, new TaskManager.Task(Task_Wait), bulStatus.burstReload);
					}
					m_taskManager.Add((int)TASK_TYPE.ATTACK, task, burretType);
					// Task_AttackEnd is only queued for multi-shot bursts. A single shot relies on
					// the else branch below to clear the attack animation once the queue drains.
					if (1 < burstPoint) {
						m_taskManager.Add((int)TASK_TYPE.ATTACK, new TaskManager.Task(Task_AttackEnd));
					}

					// The closing reload wait keeps the ATTACK category busy, which blocks the
					// next volley until it finishes.
					m_taskManager.Add((int)TASK_TYPE.ATTACK, new TaskManager.Task(Task_Wait), bulStatus.reload);
				}
			}
			else if(m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK)) {
				// The attack animation is cleared only after input stops and the whole volley,
				// including its reload wait, has finished.
				m_animationController.SetStateAttack(false);
			}
		}

		//!< \brief 被ダメージ状態確認
		public bool IsDamage()
		{
			// True while StateTask_Damage is the active STATE task.
			return m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Damage));
		}

		//!< \brief 着地確認
		public bool IsGround()
		{
			return m_playerStatus.isGround;
		}

		//!< \brief 射撃許可
		public void SetShotEnable(bool enable)
		{
			m_playerStatus.isShot = enable;
		}

		//!< \brief デリバリ許可
		public void SetDerivalyEnable(bool enable)
		{
			m_system.derivalyGenerator.enabled = enable;
		}

		//!< \brief 入力許可
		public void SetControlEnable(bool enable)
		{
			m_playerStatus.controlEnable = enable;
		}


		//!< \brief 構築
		protected override void Construct(ContraType.UNIT_TYPE type)
		{
			// A player built without a unit type becomes PLAYER before the base class sets itself
			// up.
			if (type == ContraType.UNIT_TYPE.UNKNOWN) {
				type = ContraType.UNIT_TYPE.PLAYER;
			}
			base.Construct(type);
		}


		//!< \brief 入力フレーム取得
		protected bool IsInput(CONTROL_TYPE type)
		{
			// Reads the NOW column, which is true for every frame the control was requested.
			return m_inputControl[(int)type, (int)CONTROL_BUFFER.NOW];
		}

		//!< \brief 入力フレーム取得
		protected bool IsClick(CONTROL_TYPE type)
		{
			// True only on the first frame of a press: NOW set and PRE not. For example, holding
			// jump for three frames gives true, false, false.
			return m_inputControl[(int)type, (int)CONTROL_BUFFER.NOW] && !m_inputControl[(int)type, (int)CONTROL_BUFFER.PRE];
		}


		//!< \brief 調査エネミーの取得
		protected Enemy GrasbEnemy(float rangeX, float rangeZ = -1, bool backGrasb = false)
		{
			return null;
		}


		//	---------------------------------Inner Method------------------------------------	//
		protected virtual void InitTask()
		{
			// Resets every task category except INVINCIBLE, so invincibility granted by
			// SetInvincible survives a continue. The loop includes INITIALIZE.
			for (TASK_TYPE tType = TASK_TYPE.INITIALIZE; tType < TASK_TYPE.MAX_NUM; ++tType) {
				if (tType == TASK_TYPE.INVINCIBLE) {
					continue;
				}
				m_taskManager.RemoveCategory((int)tType);
			}

			// Installs the tasks that run every frame: the input reset, the neutral state, the
			// fall-out and timeup checks, the aim animation and the screen-edge position fix.
			m_taskManager.Add((int)TASK_TYPE.INIT_INPUT, new TaskManager.Task(this.Task_InitInput));
			m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));

			m_taskManager.Add((int)TASK_TYPE.FALLOUT_CHECK, new TaskManager.Task(this.Task_FalloutCheck));
			m_taskManager.Add((int)TASK_TYPE.TIMEUP_CHECK, new TaskManager.Task(this.Task_TimeupCheck));

			m_taskManager.Add((int)TASK_TYPE.CHANGE_ANIM, new TaskManager.Task(this.Task_ChangeAnimation));
			m_taskManager.Add((int)TASK_TYPE.ADJUST_POSITION, new TaskManager.Task(this.Task_AdjustPosition));
		}


		protected override bool ChangeCharacterDir(Vector3 dir, bool move)
		{
			// The base call always gets true for its move argument. The move flag passed in here
			// only chooses between the moving and standing animations below.
			bool isChange = base.ChangeCharacterDir(dir, true);

			// A direction with zero x leaves the animation facing unchanged.
			if (dir.x < 0) {
				if (m_animationController != null) {
					if (move) {
						m_animationController.SetStateMoveLeft();
					}
					else {
						m_animationController.SetStateLeft();
					}
				}
			} else if (0 < dir.x) {
				if (m_animationController != null) {
					if (move) {
						m_animationController.SetStateMoveRight();
					}
					else {
						m_animationController.SetStateRight();
					}
				}
			}

			// JUMP_FREE_INPUT_FRAME is handed to the target sight as the delay for its priority
			// direction.
			float delayInputFrame = JUMP_FREE_INPUT_FRAME;
			if (m_playerStatus.playerTargetSight != null) {
				m_playerStatus.playerTargetSight.SetPriorityVector(m_charaStatus.characterDir, delayInputFrame);
				// When the facing really changed, the sight is moved to the fire point along the
				// new direction so that aiming does not lag on the old side.
				if (isChange && (m_playerStatus.bulletFirePoint != null)) {
					Vector3 firePos = m_playerStatus.bulletFirePoint.transform.position;
					Vector3 charaDir = m_charaStatus.characterDir;
					m_playerStatus.playerTargetSight.MoveTargetSight(firePos, new Vector3(charaDir.x, charaDir.y, charaDir.z));
				}
			}
			return isChange;
		}
			
		private bool IsFallout()
		{
			// True when the player is more than one unit below the bottom of the current scene
			// block. For example, with yMin 0, y = -1.5 counts as fallen and y = -0.5 does not.
			// With no current scene block it is false.
			LevelPlayer lvPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
			SceneBlock	scene	= lvPlayer.GetCurrentSceneBlock();
			if (scene == null) {
				return false;
			}

			Rect	rect	= scene.GetRect();
			if (this.transform.position.y < rect.yMin - 1) {
				return true;
			}
			return false;
		}


		//!< \brief 初期化
		private bool Task_Initialize(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// ゲームエンジン取得
			ContraGameEngine instance = ContraGameEngine.GetInstance();
			// Every early false return leaves the task queued, so initialization is attempted
			// again next frame until all dependencies exist.
			if (instance == null) {
				return false;
			}

			// The player waits while the loading sequence is active, so stage objects and UI are
			// in place first.
			if (instance.GetSequenceManager().GetNowSequence() is GameLoadingSequence) {
				return false;
			}

			CommonWork common = ContraGameEngine.GetCommonWork();
			if (common == null) {
				return false;
			}

			PlayData playData = common.PlayData;
			LORBERIA.UIObject uiObject = common.GameUI;
			if (playData == null || uiObject == null) {
				return false;
			}

			// キャラクタ共通コンポーネント初期化
			SetupComponent();

			// ゲームシステム
			m_gameUI.life	= uiObject.GetUIObject("life");
			m_gameUI.time	= uiObject.GetUIObject("time");
			m_gameUI.score	= uiObject.GetUIObject("score");

			// ステータスセット
			GameObject unitColObj = GetUnitCollisionObject();
			// The first BodyCollision found under the collision object becomes the main body.
			// Damage, healing, barrier and invincibility all go through it.
			BodyCollision[]	unitCol	= unitColObj.GetComponentsInChildren<BodyCollision>();
			if (unitCol != null && 0 < unitCol.Length) {
				m_charaStatus.mainBody = unitCol[0];
				int	maxLife	= m_charaStatus.mainBody.GetHitPointMax();
				// Carries life over from earlier play by dealing the difference as damage. For
				// example, max 3 and lastLife 1 deals 2 and leaves 1 hit point. A lastLife of 0 or
				// less starts the player at full life.
				if (0 < playData.lastLife) {
					m_charaStatus.mainBody.Damage(maxLife - playData.lastLife);
				}

				// The UI needs both current and maximum life. ControlContinue and HealHitPoint
				// update only the current value.
				m_gameUI.life.SetInteger("life", m_charaStatus.mainBody.GetHitPoint());
				m_gameUI.life.SetInteger("max_life", maxLife);
			}


			// タスクセット
			InitTask();
			// Camera updates run in the engine's global task manager, not in this player's
			// manager. OnDestroy removes that category again.
			TaskManager globalMgr = ContraGameEngine.GetInstance().GetGlobalTaskManager();
			globalMgr.Add((int)TaskManager.GLOBAL_TASK_TYPE.CAMERA_UPDATE, new TaskManager.Task(this.GlobalTask_CameraUpdate));



			// テクスチャセット
			GameObject graphics2DObj = GetUnitGraphics2DObject();
			m_animationController = graphics2DObj.GetComponent<PlayerAnimationController>();
			m_animationController.ClearState();

			if (unitColObj != null) {
				m_nonGraphics2DAnimationControllers[(int)NONGRAPHICS_2D_AN_TYPE.COLLISION]	= unitColObj.GetComponent<PlayerNonGraphics2DAnimationController>();
			}



			// 靴の下に地面をセット
			bool isGround = SetGroundPosition();
			// When ground is found under the feet, the player starts grounded, and that ground
			// position becomes the first fall-out recovery point. Otherwise the spawn position is
			// used.
			if (isGround) {
				m_playerStatus.isGround = true;
				if (m_animationController != null) {
					m_animationController.SetStateGround();
				}

				GetGroundPosition(ref this.m_playerStatus.falloutRecoverPoint);
			}
			else {
				m_playerStatus.falloutRecoverPoint = this.transform.position;
			}
			// The recovery point always keeps the player's own z, whichever branch filled it.
			m_playerStatus.falloutRecoverPoint.Set(m_playerStatus.falloutRecoverPoint.x, m_playerStatus.falloutRecoverPoint.y, this.transform.position.z);


			// ターゲットサイト複製
			GameObject targetSightObj = Instantiate2D(m_playerPrefab.prefabPlayerTarget, Vector2.zero);
			// The target sight is a separate scene object. Task_ChangeAnimation and Task_Attack
			// read it every frame without a null check, and OnDestroy destroys it.
			m_playerStatus.playerTargetSight = targetSightObj.GetComponent<PlayerTarget>();


			GameObject pivotObject = GetUnitPivotObject();
			// 弾道発射地点
			Transform childTF;
			// Child markers under the pivot are looked up by name. A missing marker leaves its
			// field null: bulletFirePoint feeds Task_Attack, corePoint the power-down effect,
			// attackTargetPoint GetAttackTargetPoint, and grasbPoint a grab target.
			if (pivotObject != null) {
				childTF = pivotObject.transform.FindChild ("[BulletFirePoint]");
				if (childTF != null) {
					m_playerStatus.bulletFirePoint = childTF.gameObject;
				}
				childTF = pivotObject.transform.FindChild ("[CorePoint]");
				if (childTF != null) {
					m_playerStatus.corePoint = childTF.gameObject;
				}
				// 攻撃ターゲットポイント
				childTF = pivotObject.transform.FindChild ("[AttackTargetPoint]");
				if (childTF != null) {
					m_playerStatus.attackTargetPoint = childTF.gameObject;
				}
				childTF = pivotObject.transform.FindChild ("[GrasbPoint]");
				if (childTF != null) {
					m_playerStatus.grasbPoint = childTF.gameObject;
				}
			}


			// コライダー
			if (pivotObject != null) {
				// The two slots of m_nonGraphics2DAnimationControllers, collision and pivot, are
				// what transitionLieDown and releaseLieDown switch between lie-down and default
				// shapes.
				m_nonGraphics2DAnimationControllers[(int)NONGRAPHICS_2D_AN_TYPE.OTHER] = pivotObject.GetComponent<PlayerNonGraphics2DAnimationController>();
			}

			// カメラ
			switch (m_playerStatus.cameraType) {
				// Only HORIZONTAL gets the horizontal camera. VIERTICAL, AREA3D and any other
				// value all use the vertical camera.
				case ContraType.CAMERA_TYPE.VIERTICAL:
					m_cameraController		= new ContraVierticalCamera();
					break;

				case ContraType.CAMERA_TYPE.HORIZONTAL:
					m_cameraController		= new ContraHorizontalCamera();
					break;

				case ContraType.CAMERA_TYPE.AREA3D:
					m_cameraController		= new ContraVierticalCamera();
					break;

				default:
					m_cameraController		= new ContraVierticalCamera();
					break;
			}

			// ゲーム引継ぎ
			if (playData.weapon != WEAPON_TYPE.UNKNOWN) {
				// The weapon and its level are carried over from play data unless the stored
				// weapon is UNKNOWN.
				m_playerStatus.weaponType = playData.weapon;
				m_playerStatus.weaponPow = playData.weaponPow;
			}

			// ハードモードの場合デリバリ禁止
			GameLevelFlow lvFlow = instance.GetGameLevelFlow();
			string difficulty = lvFlow.GetDifficulty();
			// Difficulty is compared against the enum name as text. On HARD the floating score
			// generator is switched off for the whole stage.
			if (difficulty != null && difficulty.Equals(ContraType.STAGE_DIFFICULT.HARD.ToString())) {
				m_system.derivalyGenerator.enabled = false;
			}
			
			// サウンドエンジン
			m_soundEngine = instance.GetSoundEngine();

			GameLevelFlow gameFlow = instance.GetGameLevelFlow();
			m_levelPlayer	= gameFlow.GetLevelPlayer();

			// The cached local graphics bounds are used by Task_AdjustPosition each frame and
			// shifted to world space there.
			m_graphicsBounds = GetUnitGraphics2DBounds(false);
			GetUnitGraphics2DWorldBounds(false);
			GetUnitCollisionWorldBounds(false);

			// Returning true ends the INITIALIZE category, so from the next Update on the regular
			// categories run.
			InitializeFinished();
			return true;
		}

		private bool StateTask_NoControl(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			return false;
		}

		private bool StateTask_Neutral(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// アニメーション

				if (!IsInput(CONTROL_TYPE.ATTACK)
					&& !IsInput(CONTROL_TYPE.JUMP)
					&& !IsInput(CONTROL_TYPE.LIEDOWN)
					&& !IsInput(CONTROL_TYPE.LEFT)
					&& !IsInput(CONTROL_TYPE.RIGHT)
					)
				{
					// The task's local data holds the last time any of the five controls was
					// active. After 15 idle seconds the urge animation plays and the timer
					// restarts. For example, with input last seen at 2 s, the urge plays at 17 s
					// and then at 32 s.
					float lastExecSec = 0.0f;
					object lastExecSecRef = m_taskManager.GetLocalData(tThis);
					if (lastExecSecRef != null) {
						lastExecSec = (float)lastExecSecRef;
					}

					float fXenaMotionSec = 15.0f;
					if (fXenaMotionSec <= fExecSec - lastExecSec) {
						m_animationController.PlayUrge();
						m_taskManager.SetLocalData(tThis, fExecSec);
					}
				}
				else {
					m_taskManager.SetLocalData(tThis, fExecSec);
				}

				// The order is movement, grab check, shooting, then lie-down and jump. Movement
				// and shooting happen on the same frame a lie-down or jump starts.
				ExecuteMove();

				//	人間を掴む
				Enemy grasbEnemy = GrasbEnemy(3.0f);
				if (grasbEnemy != null) {
					m_taskManager.RemoveCategory((int)TASK_TYPE.ATTACK);
					m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_AttackGrasb), grasbEnemy);
					return true;
				}


				// 射撃
				ExecuteAttack();

				// 寝る
				if (IsInput(CONTROL_TYPE.LIEDOWN) && m_playerStatus.isGround) {
					// Lying down is only allowed on the ground. The state switches at once, and
					// this neutral task ends.
					m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_LieDown), 0);
					return true;
				}

				// ジャンプ
				if (IsInput(CONTROL_TYPE.JUMP) && m_playerStatus.isGround && !m_playerStatus.isLieDown) {
					// The parameter passed to neutral is a cooldown measured from its start.
					// StateTask_Fall passes 0.2, so a jump at 0.05 s into neutral waits another
					// 0.15 s. A jump after 0.2 s gives a negative value, and the jump starts on
					// the first run of StateTask_JumpWait.
					float jumpWaitTime = 0.0f;
					if (tParam != null) {
						jumpWaitTime = (float)tParam;
					}
					m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_JumpWait), jumpWaitTime - fExecSec);
					return true;
				}

				return false;
			}
		}

		private bool StateTask_AttackGrasb(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// 掴み時は停止
				m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Move), Vector2.zero);

				// Without a target the grab state falls straight back to neutral.
				if (tParam == null) {
					m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));
					return true;
				}

				// 左右修正
				if (IsInput(CONTROL_TYPE.RIGHT)) {
					ChangeCharacterDir(Vector3.right, false);
				}
				else if (IsInput(CONTROL_TYPE.LEFT)) {
					ChangeCharacterDir(Vector3.left, false);
				}


				// 投げるため空中に持ち上げる
				Enemy grasbEnemy = (Enemy)tParam;

				// 被ターゲット無効
				if (nExecNum == 1) {
					// On the first run the player's body collision is switched off and the grab
					// animation is locked, so nothing interrupts the throw. Collision comes back
					// through the barrier queued in StateTask_AttackThrow.
					m_charaStatus.mainBody.SetCollisionEnable(false);
					m_animationController.PlayGrasb();
					m_animationController.SetLock(true);
					m_soundEngine.Play(SoundDefine.LabelString.CT_SE_PLY_THROW);
				}

				//	投げる前摇
				float	GRASB_PRE_SHAKE	= 0.25f;
				// The player holds still for 0.25 s before the lift starts.
				if (fExecSec < GRASB_PRE_SHAKE) {
					return false;
				}
					
				m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_ReadyThrow), grasbEnemy);
				return true;
			}
		}

		private bool StateTask_ReadyThrow(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				Enemy grasbEnemy = (Enemy)tParam;
				// The enemy's local position at the start is stored once in task data, and every
				// frame eases from it instead of from a position already moved.
				if (nExecNum == 1) {
					m_taskManager.SetLocalData(tThis, grasbEnemy.transform.localPosition);
				}

				Vector3	enemyPos	= (Vector3)m_taskManager.GetLocalData(tThis);
				// The throw point is the start position shifted 0.2 on x and 0.05 on y toward
				// negative.
				Vector3	throwPos	= enemyPos - new Vector3(0.2f, 0.05f);

				float	GRASB_SPEED	= 0.05f;
				// sinVal is the elapsed fraction of a 0.05 s lift, for example 0.5 at 0.025 s. The
				// lift ends with a snap to the exact throw point once the fraction reaches 1.
				float	sinVal	= fExecSec / GRASB_SPEED;

				if (1.0f <= sinVal) {
					grasbEnemy.transform.localPosition = throwPos;
					m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_AttackThrow), grasbEnemy);
					return true;
				}

				// The fraction is shaped by a sine before it scales the offset, so the movement is
				// not linear.
				sinVal			= (float)Math.Sin(Math2D.R_PI_H * sinVal);
				grasbEnemy.transform.localPosition = enemyPos + ((throwPos - enemyPos) * sinVal);
				return false;
			}
		}


		private bool StateTask_AttackThrow(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				if (tParam == null) {
					m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));
					return true;
				}

				Enemy grasbEnemy = (Enemy)tParam;
				// On the first run the enemy is thrown and moved under the engine's top object.
				// After that it no longer follows the player's transform.
				if (nExecNum == 1) {
					m_animationController.PlayThrow();
					grasbEnemy.ControlThrow();
					grasbEnemy.transform.parent = ContraGameEngine.GetInstance().GetTopGameObject().transform;
					return false;
				}

				// Control only comes back once the throw animation has finished.
				if (!m_animationController.IsAnimationFinished()) {
					return false;
				}

				// Unlocking and re-applying the current facing rebuild the animation state that
				// PlayGrasb overrode.
				m_animationController.SetLock(false);
				m_animationController.ClearState();
				ChangeCharacterDir(m_charaStatus.characterDir, true);
				m_animationController.SetStateStop();

				m_taskManager.RemoveCategory((int)TASK_TYPE.BARRIER);
				// Any barrier in progress is replaced by a 1 s collision-off barrier without
				// blinking, so the player is protected while turning away.
				m_taskManager.AddNext((int)TASK_TYPE.BARRIER, new TaskManager.Task(Task_BarrierNoEffect), 1.0f);
				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));
				return true;
			}
		}

		private bool StateTask_JumpWait(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// Movement and shooting keep working during the jump delay.
				ExecuteMove();
				ExecuteAttack();

				float jumpWaitTime = 0.0f;
				if (tParam != null) {
					jumpWaitTime = (float)tParam;
				}
				// With a wait of zero or less, the jump begins on the first run.
				if (fExecSec < jumpWaitTime) {
					return false;
				}

				m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Jump));
				return true;
			}
		}

		private bool StateTask_Jump(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				ExecuteMove();
				ExecuteAttack();

				// The flags are set in one run before any force applies. The jump force goes into
				// ADD_FORCE, which runs after STATE in the same Update.
				m_playerStatus.isJump		= true;
				m_playerStatus.isGround		= false;
				m_playerStatus.isLieDown	= false;

				m_animationController.SetStateJump();

				// jumpPow (500 by default) is applied once as a force, not as a velocity, so the
				// jump height depends on the body's mass.
				m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Jump), m_playerStatus.jumpPow);
				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Fall));


				// Unless a full barrier is already running, the player gets the 0.2 s default
				// no-effect barrier at take-off.
				if (m_taskManager.IsEmpty((int)TASK_TYPE.BARRIER)) {
					m_taskManager.AddNext((int)TASK_TYPE.BARRIER_NO_EFFECT, new TaskManager.Task(this.Task_BarrierNoEffect));
				}

				return true;
			}
		}

		private bool StateTask_Fall(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				ExecuteMove();
				ExecuteAttack();

				// 地面離れに時間が掛かるので頭打ち
				const int	MAX_LOOP	= 3;
				// The first three runs are skipped because isGround can still be true from the
				// ground the player is just leaving.
				if(nExecNum <= MAX_LOOP)
				{
					return false;
				}

				// Landing is detected by the collision callbacks, which set isGround. The 0.2
				// passed to neutral becomes its jump cooldown.
				if (m_playerStatus.isGround) {
					m_playerStatus.isJump = false;
					m_animationController.SetStateGround();

					float	fDelayStateNeutral	= 0.2f;
					m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral), fDelayStateNeutral);
					return true;
				}
				return false;
			}
		}


		//!< ---------------------------------------伏せ--------------------------------------- //
		protected void transitionLieDown()
		{
			// Does nothing when the player is already lying down, so repeated calls do not re-run
			// the collider animations or stop tasks.
			if (!m_playerStatus.isLieDown) {
				m_playerStatus.isJump = false;
				m_playerStatus.isGround = true;
				m_playerStatus.isLieDown = true;

				//	物理的に伏せ特性を纏う
				Rigidbody2D rig = GetComponent<Rigidbody2D>();
				if (rig != null) {
					// Freezing x holds the player in place while lying down, and rotation stays
					// frozen as before. releaseLieDown restores rotation-only freezing.
					GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
				}

				m_animationController.SetStateLieDown();

				// コライダー
				foreach (PlayerNonGraphics2DAnimationController tControllder in m_nonGraphics2DAnimationControllers) {
					// Both collider controllers switch to the lie-down shape.
					tControllder.PlayLiedown();
				}

				// 移動停止
				m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Move), Vector2.zero);
			}
		}

		protected void releaseLieDown()
		{
			// Only acts when the player is lying down, which lets ControlContinue and
			// StateTask_DamageRecovery call it without checking first.
			if (m_playerStatus.isLieDown) {
				m_playerStatus.isJump = false;
				m_playerStatus.isGround = true;
				m_playerStatus.isLieDown = false;

				Rigidbody2D rig = GetComponent<Rigidbody2D>();
				if (rig != null) {
					// Removes the x freeze again so horizontal movement works.
					GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
				}

				m_animationController.SetStateGround();
				// コライダー
				foreach (PlayerNonGraphics2DAnimationController controler in m_nonGraphics2DAnimationControllers) {
					controler.PlayDefault();
				}
			}
		}

		protected bool StateTask_LieDown(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				transitionLieDown();
				// This state runs once. It hands over to the ongoing lying-down state and resets
				// the aim, so the sight does not stay aimed up or down.
				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_LieDowning));
				m_taskManager.AddNext((int)TASK_TYPE.RESET_AIM, new TaskManager.Task(this.Task_ResetAim));
				return true;
			}
		}

		private bool StateTask_LieDowning(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// Standing up needs a LIEDOWN_RELEASE request in the current frame. Releasing the
				// lie-down control without ControlLieDownRelease keeps the player down.
				if (IsInput(CONTROL_TYPE.LIEDOWN_RELEASE)) {
					releaseLieDown();
					m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));
					m_taskManager.AddNext((int)TASK_TYPE.RESET_AIM, new TaskManager.Task(this.Task_ResetAim));
					return true;
				}


				// 向きだけ補正
				if (IsInput(CONTROL_TYPE.LEFT)) {
					// Only facing changes while lying down, because transitionLieDown froze x
					// movement.
					ChangeCharacterDir(Vector3.left, false);
				}
				if (IsInput(CONTROL_TYPE.RIGHT)) {
					ChangeCharacterDir(Vector3.right, false);
				}


				// 射撃
				ExecuteAttack();

				return false;
			}
		}


		//!< ----------------------------------その他状態--------------------------------- //
		private bool Task_ResetAim(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Runs once per queued request.
			if (m_playerStatus.playerTargetSight != null) {
				m_playerStatus.playerTargetSight.ResetTargetSight();
			}
			return true;
		}

		private bool StateTask_Damage(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// Every run stops horizontal movement and keeps the main body's collision off for
				// the whole damage state.
				m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Move), Vector2.zero);

				int		iHitPoint	= m_charaStatus.mainBody.GetHitPoint();
				m_charaStatus.mainBody.SetCollisionEnable(false);

				bool isDamageMotion = true;
				if (tParam != null) {
					isDamageMotion = (bool)tParam;
				}

				// First run: vertical motion is cleared, an upward force of 300 applies the
				// knock-up when motion is wanted, and either the death or the damage sound plays,
				// depending on the remaining hit points.
				if (nExecNum == 1) {
					GetComponent<Rigidbody2D>().velocity = Vector2.zero;

					// ダメージモーション
					if (isDamageMotion) {
						GetComponent<Rigidbody2D>().AddForce(Vector3.up * 300);
					}

					// サウンド
					if (iHitPoint <= 0) {
						m_soundEngine.Play(SoundDefine.LabelString.CT_SE_PLY_DEAD_01);
					}
					else {
						m_soundEngine.Play(SoundDefine.LabelString.CT_SE_PLY_DAMAGE);
					}
					return false;
				} else if (nExecNum == 2) {
					// The animation is set on the second run, after the knock-up force has
					// applied.
					if (isDamageMotion) {
						m_animationController.SetStateDamage(iHitPoint);
						m_animationController.ChangeAnimation();
						m_animationController.SetLock(true);
					}
					else {
						// Fall-out damage skips the damage animation. It shows the air pose,
						// starts a barrier, waits 0.75 s and returns to neutral. Respawn itself is
						// done by TaskState_FalloutDamage.
						m_animationController.SetLock(false);
						m_animationController.ClearState();
						m_animationController.SetStateAir();
						m_animationController.ChangeAnimation();
						m_taskManager.AddNext((int)TASK_TYPE.BARRIER, new TaskManager.Task(this.Task_Barrier));
						m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.Task_Wait), 0.75f);
						m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));
						return true;
					}
					return false;
				}

				// The state ends once the animation has finished and the player is grounded, or
				// after 5 s at most, so a player stuck in the air does not stay in damage forever.
				if (!m_animationController.IsAnimationFinished(true) || !m_playerStatus.isGround) {
					const float MANUAL_LIMIT_SEC	= 5.0f;
					if (fExecSec < MANUAL_LIMIT_SEC) {
						return false;
					}
				}

				// The STATE category is cleared before the next state is added. This state then
				// ends in either death or recovery, depending on the remaining hit points.
				m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
				if (iHitPoint <= 0) {
					m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Dead));
					return true;
				}

				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_DamageRecovery));
				return true;
			}
		}

		private bool TaskState_FalloutDamage(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// This task runs in the FALLOUT_CHECK category, where Task_FalloutCheck put it
				// after clearing STATE. Velocity is zeroed every frame during the 1 s delay.
				GetComponent<Rigidbody2D>().velocity = Vector3.zero;

				int	LIFE_MIN	= 1;
				// On the first run the same death sound plays whenever hit points are above zero.
				if (nExecNum == 1) {
					if (LIFE_MIN < m_charaStatus.mainBody.GetHitPoint()) {
						m_soundEngine.Play(SoundDefine.LabelString.CT_SE_PLY_DEAD_01);
					}
					else if (0 < m_charaStatus.mainBody.GetHitPoint()) {
						m_soundEngine.Play(SoundDefine.LabelString.CT_SE_PLY_DEAD_01);
					}
				}

				float	DELAY_DEATH	= 1.0f;
				if (fExecSec < DELAY_DEATH) {
					return false;
				}

				// A fall takes one hit point, or all of them when one or none remain. For example,
				// 3 becomes 2 and the player respawns, while 1 becomes 0 and leads to death.
				if (LIFE_MIN < m_charaStatus.mainBody.GetHitPoint()) {
					ExecuteDamage(LIFE_MIN, false);
				}
				else {
					ExecuteDamage(m_charaStatus.mainBody.GetHitPoint(), false);
				}

				if (0 < m_charaStatus.mainBody.GetHitPoint()) {
					// The recovery point is searched only if none was recorded, the same way as in
					// ControlContinue.
					if (m_playerStatus.falloutRecoverPoint.Equals(Vector3.zero)) {
						float yMax = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer().GetCurrentSceneBlockRect().yMax;
						SearchNearGroundPositionOnFoot(ref m_playerStatus.falloutRecoverPoint, yMax);
						m_playerStatus.falloutRecoverPoint.Set(m_playerStatus.falloutRecoverPoint.x, m_playerStatus.falloutRecoverPoint.y, transform.position.z);
					}

					transform.position = m_playerStatus.falloutRecoverPoint;
					// This task is ending, so the fall-out check is put back into its category for
					// the next fall.
					m_taskManager.Add((int)TASK_TYPE.FALLOUT_CHECK, new TaskManager.Task(Task_FalloutCheck));
				} else {
					// Death replaces the damage state that ExecuteDamage has just queued.
					m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
					m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Dead));
				}

				return true;
			}
		}

		private bool StateTask_DamageRecovery(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// The recovery delay defaults to 0.3 s and can be overridden by the task
				// parameter.
				float DAMAGE_RECOVERY = 0.3f;
				if (tParam != null) {
					DAMAGE_RECOVERY = (float)tParam;
				}

				if (fExecSec < DAMAGE_RECOVERY) {
					return false;
				}

				m_animationController.SetStateDamageRecovery();
				m_animationController.SetLock(false);
				// Recovery ends with a full-length blinking barrier (3 s by default) before the
				// player is back to neutral.
				m_taskManager.AddNext((int)TASK_TYPE.BARRIER, new TaskManager.Task(this.Task_Barrier));
				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Neutral));

				// Damage taken while lying down leaves the player standing after recovery.
				releaseLieDown();
				return true;
			}
		}

		private bool StateTask_Timeup(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// Timeup waits until the player is on the ground, for at most 5 s.
				if (!m_playerStatus.isGround && fExecSec < 5.0f) {
					return false;
				}

				//停止
				m_taskManager.Add((int)TASK_TYPE.ADD_FORCE, new TaskManager.Task(this.FixedTask_Move), Vector2.zero);


				// Local data marks that the frozen regret pose has started. The first run that
				// gets past the wait sets it up and returns false, and the next run queues a 0.5 s
				// wait and then death.
				object executedLocalData = m_taskManager.GetLocalData(tThis);
				if (executedLocalData == null) {
					// 当たり判定をなくす
					GetComponent<Rigidbody2D>().isKinematic	= true;
					GetComponent<Rigidbody2D>().velocity	= Vector3.zero;
					SetAllCollisionEnable(false);

					m_animationController.PlayRegret();
					m_animationController.SetLock(true);
					m_taskManager.SetLocalData(tThis, true);
					m_soundEngine.Play(SoundDefine.LabelString.CT_SE_PLY_DEAD_01);
					return false;
				}

				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(Task_Wait), 0.5f);
				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(this.StateTask_Dead));
				return true;
			}
		}


		private bool StateTask_Dead(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				SequenceManager sequenceMgr = ContraGameEngine.GetInstance().GetSequenceManager();

				// ゲームオーバー
				if (sequenceMgr.GetNowSequence() is GameOverSequence) {
					// Once the game-over sequence is active, the dead state ends without adding a
					// second one.
					return true;
				}
				// 当たり判定をなくす
				GetComponent<Rigidbody2D>().isKinematic	= true;
				// Setting the body kinematic and zeroing velocity freezes the body where it died.
				// ControlContinue turns kinematic off again.
				GetComponent<Rigidbody2D>().velocity	= Vector3.zero;



				// Game over starts 1 s into the dead state, and Task_Stop then holds velocity at
				// zero.
				const float DELAY	= 1.0f;
				if (fExecSec < DELAY) {
					return false;
				}

				sequenceMgr.Add(new GameOverSequence());
				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(Task_Stop));

				return true;
			}
		}


		private bool Task_Barrier(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// The barrier length defaults to BARRIER_DEFAULT_TIME (3 s) and can be overridden
				// by the task parameter.
				float BARRIER_TIME = BARRIER_DEFAULT_TIME;
				if (tParam != null) {
					BARRIER_TIME = (float)tParam;
				}

				if (nExecNum == 1) {
					m_charaStatus.mainBody.SetCollisionEnable(false);

					// The blink runs for the whole barrier at 0.08 intervals, matching the time
					// the body collision stays off.
					SystemEffect.StartBlinkEffect(gameObject, BARRIER_TIME, 0.08f);
				}

				// Body collision comes back when the time is up. Until then the player cannot be
				// hit through the main body.
				if (BARRIER_TIME <= fExecSec) {
					m_charaStatus.mainBody.SetCollisionEnable(true);
					return true;
				}
				return false;
			}
		}

		private bool Task_BarrierNoEffect(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// Collision-off cover that defaults to 0.2 s and has no visible effect. It also
				// ends any blink still running when it finishes.
				float BARRIER_TIME = 0.2f;
				if (tParam != null) {
					BARRIER_TIME = (float)tParam;
				}

				if (nExecNum == 1) {
					m_charaStatus.mainBody.SetCollisionEnable(false);
				}

				if (BARRIER_TIME <= fExecSec) {
					m_charaStatus.mainBody.SetCollisionEnable(true);
					SystemEffect.EndEffect(this.gameObject, typeof(BlinkEffect));
					return true;
				}
				return false;
			}
		}

		private bool Task_FalloutCheck(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// Checks every frame and only acts once the player has fallen below the scene.
				if (!IsFallout()) {
					return false;
				}

				// The running state is dropped, and fall-out handling is put into this check's own
				// category. Returning true ends this checker until TaskState_FalloutDamage adds it
				// back.
				m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
				m_taskManager.Add((int)TASK_TYPE.FALLOUT_CHECK, new TaskManager.Task(TaskState_FalloutDamage));
				return true;
			}
		}

		private bool Task_TimeupCheck(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			lock (this) {
				// Timeup is only applied while the player is grounded and not invincible, so it
				// never starts mid-jump or during a scripted invincible moment.
				if (!m_playerStatus.isGround) {
					return false;
				}

				if (m_charaStatus.mainBody.IsInvincible()) {
					return false;
				}

				// Without a timer there is nothing to watch, so the check ends for good.
				if (m_system.gameTimer == null) {
					return true;
				}

				if (!m_system.gameTimer.IsTimeLimit()) {
					return false;
				}

				m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
				m_taskManager.AddNext((int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_Timeup));
				return true;
			}
		}

		private bool Task_Wait(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Blocks the rest of its category's queue for tParam seconds. It is used for burst and
			// reload gaps in ATTACK and for delays in STATE.
			float waitSec = (float)tParam;
			if (fExecSec < waitSec) {
				return false;
			}
			return true;
		}

		private bool Task_InitInput(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Runs first every frame: the last frame's requests move to PRE, and NOW is cleared
			// for the Task_Input tasks that follow.
			int arrLength			= m_inputControl.GetLength(0);
			for (int n = 0; n < arrLength; n++) {
				m_inputControl[n, (int)CONTROL_BUFFER.PRE] = m_inputControl[n, (int)CONTROL_BUFFER.NOW];
				m_inputControl[n, (int)CONTROL_BUFFER.NOW] = false;
			}

			// Auto-fire: unless manual shot mode is on, ATTACK counts as held every frame while
			// shooting is allowed. The limit on fire rate then comes from ExecuteAttack's reload
			// wait.
			if (m_playerStatus.isShot) {
				PlayData common	= ContraGameEngine.GetCommonWork().PlayData;
				if (!common.isManualShotMode) {
					m_inputControl[(int)CONTROL_TYPE.ATTACK, (int)CONTROL_BUFFER.NOW] = true;
				}
			}
			return false;
		}

		private bool Task_Input(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// The control arrives boxed as a CONTROL_TYPE and is read back through int to index
			// the buffer.
			CONTROL_TYPE type = (CONTROL_TYPE)(int)tParam;
			m_inputControl[(int)type, (int)CONTROL_BUFFER.NOW] = true;
			return true;
		}

		private bool Task_ChangeAnimation(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// The sight angle is mirrored when the player faces left. An angle a of 0 or more
			// becomes A_PI minus a, and a negative a becomes minus A_PI minus a. The result is
			// then normalised before it chooses the aim pose.
			float angle = m_playerStatus.playerTargetSight.GetTargetAngle();
			if (m_charaStatus.characterDir.x < 0.0f) {
				if (angle < 0.0f) {
					angle += Math2D.A_PI;
				}
				else {
					angle -= Math2D.A_PI;
				}
				angle = -angle;
			}

			// The aim pose is applied only on the ground, so the jump animation is not replaced.
			if (m_playerStatus.isGround) {
				m_animationController.SetStateAttackAngle(Math2D.ConvertAngleRangePI(angle));
			}

			// Standing still on the ground shows the stop pose. ChangeAnimation then commits
			// whatever state was built this frame.
			if (!IsInput(CONTROL_TYPE.LEFT) && !IsInput(CONTROL_TYPE.RIGHT) && m_playerStatus.isGround) {
				m_animationController.SetStateStop();
			}

			m_animationController.ChangeAnimation();

			return false;
		}

		private bool Task_AdjustPosition(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			Camera cam = ContraGameEngine.GetInstance().GetGameCamera();
			GameObject graphics2DObj = GetUnitGraphics2DObject();

			// グラフィックハンドルのワールド座標で修正
			Rect bounds = m_graphicsBounds;
			// The cached bounds are local, so they are shifted by the graphics object's world
			// position before the level player compares them with the camera view.
			bounds.x += graphics2DObj.transform.position.x;
			bounds.y += graphics2DObj.transform.position.y;
			Vector3 deltaPos = m_levelPlayer.GetDeltaVectorWithLock(bounds, cam);
			// Only the horizontal correction is applied, which keeps the player inside the screen
			// edges without touching jumps or falls.
			deltaPos.y = 0.0f;
			transform.position = transform.position + deltaPos;
			return false;
		}

		private bool Task_Attack(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			ContraType.BULLET_TYPE	burretType	= (ContraType.BULLET_TYPE)((int)tParam);

			// Bullets start at the fire point. When a bullet cannot be created, the shot is
			// skipped and the queue moves on.
			Vector3	bulPos	= m_playerStatus.bulletFirePoint.transform.position;
			Bullet	bullet	= Bullet.CreateBullet(this, burretType, bulPos, m_playerStatus.weaponPow);
			if (bullet == null) {
				return true;
			}
				
			// Lying down fires straight left or right along the facing. Otherwise the target sight
			// gives the direction from the fire point.
			if (m_playerStatus.isLieDown) {
				if (GetCharacterDir().x < 0.0f) {
					bullet.Fire(Vector3.left);
				}
				else {
					bullet.Fire(Vector3.right);
				}
			}
			else {
				bullet.Fire(m_playerStatus.playerTargetSight.GetDirection(bulPos));
			}
				
			return true;
		}

		private bool Task_AttackStart(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// The attack pose starts only on the ground.
			if (!m_playerStatus.isGround) {
				return true;
			}
			m_animationController.SetStateAttack(true);
			return true;
		}

		private bool Task_AttackEnd(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			m_animationController.SetStateAttack(false);
			return true;
		}

		private bool Task_AirMotion(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Waits 10 runs before acting. If the player has landed again by then, nothing
			// changes. Otherwise the air animation is set.
			const int	DECI_LOOP_NUM	= 10;
			if (nExecNum < DECI_LOOP_NUM) {
				return false;
			}

			if (m_playerStatus.isGround) {
				return true;
			}

			if (m_animationController != null) {
				m_animationController.SetStateAir();
			}

			return true;
		}

		private bool Task_Invincible(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Waits until Task_Initialize has set the main body.
			if (m_charaStatus.mainBody == null) {
				return false;
			}

			// While invincible, the main body's object is deactivated and marked invincible, and
			// the task stays queued. False reactivates the body and ends the task.
			bool	val	= (bool)tParam;
			m_charaStatus.mainBody.gameObject.SetActive(!val);
			m_charaStatus.mainBody.SetInvincible(val);
			if (val) {
				return false;
			}

			return true;
		}

		private bool Task_Stop(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// リジッドボディがkinematicとなっているので、移動力は常に0という裏技になっているので、禁止
			GetComponent<Rigidbody2D>().velocity = Vector3.zero;
			return false;
		}

		private bool FixedTask_Move(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Anything that is not a Vector2 counts as zero.
			Vector2	val = Vector2.zero;
			if (tParam != null && tParam is Vector2) {
				val = (Vector2)tParam;
			}

			// Only x velocity is replaced, and gravity and jumps keep their y speed. Facing then
			// follows the movement vector, so queuing zero stops the player without turning.
			GetComponent<Rigidbody2D>().velocity = new Vector2(val.x, GetComponent<Rigidbody2D>().velocity.y);
			ChangeCharacterDir(val, true);
			return true;
		}

		private bool FixedTask_Jump(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// The force is applied once, and the task ends.
			float	val	= (float)tParam;
			GetComponent<Rigidbody2D>().AddForce(Vector2.up * val);
			return true;
		}

		private bool FixedTask_StopMove(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// x軸の移動を強制停止
			GetComponent<Rigidbody2D>().velocity = new Vector2(0.0f, GetComponent<Rigidbody2D>().velocity.y);
			// Never finishes by itself, so x stays pinned until the STOP_MOVE category is removed.
			return false;
		}


		private bool GlobalTask_CameraUpdate(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
		{
			// Nothing to update until Task_Initialize has created the camera controller.
			if (m_cameraController == null) {
				return true;
			}

			m_cameraController.UpdateSystem();
			return true;
		}
			

		/* public enum define */
		public enum WEAPON_TYPE
		{
			/// <summary>
			/// NORMAL starts at 1, so the zero value UNKNOWN works as 'nothing stored' in play
			/// data. Task_Initialize ignores a carried-over weapon of UNKNOWN.
			/// </summary>
			UNKNOWN = 0,
			NORMAL = 1,
			SPREAD,
			MACHINEGUN,
			NONE = UNKNOWN,	// Player3D's name for UNKNOWN
		};


		/* public class define (protected/private) */
		[System.Serializable]
		public class StatusData
		{
			/// <summary>
			/// Inspector-editable tuning and runtime state shared by the tasks. isGround is written
			/// by the collision callbacks and the lie-down helpers, and read by nearly every state.
			/// </summary>
			public bool isGround = false;
			public bool isJump = false;
			public bool isLieDown = false;
			/// <summary>
			/// Horizontal speed in units per second, set directly as velocity by FixedTask_Move.
			/// </summary>
			public float speed = 3.5f;
			/// <summary>
			/// Applied once as an upward force by FixedTask_Jump.
			/// </summary>
			public float jumpPow = 500.0f;

			public bool controlEnable = true;
			public bool isShot = true;

			/// <summary>
			/// Vector3.zero means that no recovery point has been found yet, and ControlContinue
			/// and TaskState_FalloutDamage then search for one.
			/// </summary>
			public Vector3 falloutRecoverPoint = Vector3.zero;
				
			//!< オブジェクト
			public GameObject bulletFirePoint = null;
			/// <summary>
			/// The power-down effect spawns at corePoint.
			/// </summary>
			public GameObject corePoint = null;

			//!< オブジェクト
			public GameObject attackTargetPoint = null;
			public GameObject grasbPoint = null;

			//!< カメラ
			public ContraType.CAMERA_TYPE cameraType = ContraType.CAMERA_TYPE.UNKNOWN;

			//!< ターゲットサイト
			public PlayerTarget playerTargetSight = null;

			//!< バリア
			public PlayerBarrier playerBarrier = null;

			//!< 武器
			public WEAPON_TYPE weaponType = WEAPON_TYPE.NORMAL;
			public int weaponPow = 1;	//	武器強化w_アイテムによって加算
			/// <summary>
			/// Upper limit for weaponPow when SetWeapon raises it for the same weapon.
			/// </summary>
			public int weaponPowMax = 2;
		}

		protected class SystemObject
		{
			/// <summary>
			/// Filled from the PlayerSystem prefab in Awake. Any of the three can be null.
			/// </summary>
			public ComboScore comboScore;
			public DerivalyGenerator derivalyGenerator;
			public GameTimer gameTimer;
		}

		protected class GameUIData
		{
			public LORBERIA.UIObject life;
			public LORBERIA.UIObject time;
			public LORBERIA.UIObject score;
		}

		protected class PrefabData
		{
			public GameObject prefabPlayerTarget;
			public GameObject prefabBarrier;
			public GameObject prefabPowerDown;
			public GameObject	prefabSystem;
		}

		/// <summary>
		/// The value order is the execution order in Update, and INITIALIZE (0) runs alone until it
		/// finishes. Moving a category changes what each frame sees, for example whether STATE
		/// reads this frame's input.
		/// </summary>
		protected enum TASK_TYPE
		{
			INITIALIZE = 0,
			INIT_INPUT,
			INPUT,
			CONTROL,	// Player3D's input tasks (its INPUT clears, CONTROL sets, STATE reads)
			STATE,
			SET_AIR,
			ADD_FORCE,
			STOP_MOVE,
			BARRIER,
			BARRIER_NO_EFFECT,
			ATTACK,
			DAMAGE,
			FALLOUT_CHECK,
			TIMEUP_CHECK,
			INVINCIBLE,
			CHANGE_ANIM,
			ADJUST_POSITION,
			SHADOW,
			RESET_AIM,
			MAX_NUM,

			// Player3D's names for these categories
			FIXED = ADD_FORCE,
			STOP = STOP_MOVE,
			JUMP_BARRIER = BARRIER_NO_EFFECT,
			ACTION = ATTACK,
			ADDDAMAGE = FALLOUT_CHECK,
			TIMEUP = TIMEUP_CHECK,
			ANIMATION = CHANGE_ANIM,
			MAX = MAX_NUM,
		};

		protected const float JUMP_POW_FREE = 5.0f;	//!< 入力フリー時のジャンプ値
		/// <summary>
		/// Passed to the target sight as the delay for its priority direction in
		/// ChangeCharacterDir.
		/// </summary>
		protected const float JUMP_FREE_INPUT_FRAME = 20.0f;

		protected const float GRASB_RANGE_X = 3.0f;	//!< つかみ判定の距離
		protected const float BARRIER_DEFAULT_TIME = 3.0f;	//!< バリア発動デフォルト時間

		/// <summary>
		/// The values index the first dimension of m_inputControl, with MAX_NUM as its size.
		/// </summary>
		protected enum CONTROL_TYPE
		{
			LEFT = 0,
			RIGHT,
			ATTACK,
			JUMP,
			LIEDOWN,
			LIEDOWN_RELEASE,
			MAX_NUM,
		};

		protected enum CONTROL_BUFFER
		{
			/// <summary>
			/// NOW holds this frame's requests. PRE holds the previous frame's, copied by
			/// Task_InitInput, so IsClick can detect a new press.
			/// </summary>
			NOW = 0,
			PRE,
			MAX_NUM,
		};

		//	------------------------------Attatch Scrpits--------------------------	//
		[SerializeField]
		protected StatusData
			m_playerStatus = new StatusData ();

		protected LORBERIA.CameraController m_cameraController;
		protected PlayerAnimationController m_animationController;
		protected SoundEngine				m_soundEngine;
		protected LORBERIA.LevelPlayer			m_levelPlayer;


		protected bool						m_isClear	= false;

		/// <summary>
		/// The player's own task queues, driven from Update in TASK_TYPE order.
		/// </summary>
		protected LORBERIA.TaskManager
			m_taskManager = new LORBERIA.TaskManager ( 10, 50 );

		/// <summary>
		/// Indexed by NONGRAPHICS_2D_AN_TYPE, COLLISION and OTHER, and filled in Task_Initialize.
		/// </summary>
		protected PlayerNonGraphics2DAnimationController[] m_nonGraphics2DAnimationControllers = new PlayerNonGraphics2DAnimationController[2];


		//	---------------------------------Scrpits--------------------------------	//
		protected SystemObject	m_system	= new SystemObject ();
		/// <summary>
		/// Local bounds of the graphics, cached once in Task_Initialize for Task_AdjustPosition.
		/// </summary>
		protected Rect	m_graphicsBounds	= new Rect(0, 0, 0, 0);

		/// <summary>
		/// Root path for the asset paths built in Awake.
		/// </summary>
		protected PathFactory	m_commonBundlePath	= new PathFactory("AssetBundle/Common");

		//	---------------------------------Data---------------------------------	//
		protected GameUIData	m_gameUI	= new GameUIData ();
		protected PrefabData	m_playerPrefab	= new PrefabData ();
		/// <summary>
		/// One row per CONTROL_TYPE, with NOW and PRE columns.
		/// </summary>
		protected bool[,]		m_inputControl	= new bool[(int)CONTROL_TYPE.MAX_NUM, 2];
	}
}
