/*
 * Drives a pseudo-3D player as callback tasks that m_taskManager groups by category. The Control
 * methods only queue one-shot Task_Input entries. Task_InitInput ages the input table every cycle,
 * and whichever STATE task is current reads that table to move, attack, grab, jump or lie down.
 * Each state task hands over by adding the next state task and returning true, which removes it;
 * damage, time-up, fall-out, clear and exit paths remove the STATE category first. FIXED tasks
 * write the Rigidbody2D velocity, ACTION holds the burst and reload sequences built by
 * ExecuteAttack, and Task_Initialize must finish before the other tasks exist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Contra {
	/// <summary>
	/// 疑似3Dプレイヤークラスです.
	/// </summary>
	public partial class Player3D : Player {
		/// <summary>
		/// Holds the shadow prefab that Task_Initialize loads and then instantiates once into
		/// m_shadow.
		/// </summary>
		protected class Prefab3DData {
			public GameObject prefabShadow = null;		// 影のプレハブ
		}

		// 掴み判定の範囲で使用するZ座標の範囲 +-
		protected const float GRASB_RANGE_Z = 0.175f ;

		//-------------------------------------------------------------------------
		// メンバ変数.
		//-------------------------------------------------------------------------
		private GameObject m_shadow = null ;
		private Player3D.Prefab3DData m_prefab3DData = new Player3D.Prefab3DData() ;
		/// <summary>
		/// Cached result of GetAttackTargetPoint, valid only while m_resetAttackTargetPoint is
		/// false.
		/// </summary>
		private Vector3 m_attackTargetPoint = Vector3.zero ;
		/// <summary>
		/// LateUpdate sets this back to true every frame, so the target point is recomputed at most
		/// once per frame once a ground hit has been found.
		/// </summary>
		private bool m_resetAttackTargetPoint = true ;
		public static readonly int CRITICAL_DAMAGE_3D = 25;			// 疑似3Dのクリティカル値を25に変更

		//-------------------------------------------------------------------------
		// メソッド.
		//-------------------------------------------------------------------------

		// オブジェクトが作成された直後に呼び出されます.

		/// <summary>
		/// WakeUp this instance.
		/// </summary>
		protected override void Awake()
		{
			// タスクを追加
			m_taskManager.Add( (uint)Player.TASK_TYPE.INITIALIZE, this.Task_Initialize, null ) ;

			// The initialize task is registered before the base Awake runs. It returns false, and
			// so keeps being retried, until the engine exists and no loading sequence is current.
			base.Awake() ;

			if( m_system.derivalyGenerator != null ){
				// プレイヤー死亡時に同時に停止するよう Enable を false にする
				m_system.derivalyGenerator.enabled = false ;
			}
		}

		/// <summary>
		/// Update after frame
		/// </summary>
		private void LateUpdate() {
			// 位置計算を再計算するよう切り替える
			m_resetAttackTargetPoint = true;
		}

		/// <summary>
		/// 削除開始イベントです
		/// </summary>
		protected override void OnDestroy(){
			// m_shadow is a separate instance made by Instantiate2D in Task_Initialize and not a
			// child of this object, so it is destroyed here before the base cleanup.
			lock( this ){
				Object.Destroy( m_shadow ) ;

				base.OnDestroy() ;
			}
		}

		/// <summary>
		/// ゲームユニットの衝突を開始した時に呼び出されます.
		/// </summary>
		/// <param name="colData">ユニットの衝突情報</param>
		public override void OnUnitCollisionEnter2D( UnitCollisionData colData ){
			lock( this ){
				// A damage collider touching the body is ignored while the player is in damage,
				// grab, ready-throw or throw state, or while IsClear reports true. Otherwise it
				// deals its damage.
				if( colData.myUnitCol is BodyCollision && colData.hitUnitCol is DamageCollision ) {
					// ダメージタスクの最中ならスキップ
					if( m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_Damage ) ){
						return ;
					}
					// 掴み攻撃中
					if( m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_AttackGrasb ) ){
						return ;
					}
					// 投げ終わりタスク中
					if( m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_AttackThrow ) ){
						return ;
					}
					// 投げ始めタスク中
					if( m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_ReadyThrow ) ){
						return ;
					}
					// エリア外への移動中
					if( this.IsClear() ){
						return ;
					}

					// ダメージ判定コリジョンの場合
					DamageCollision damageCol = (DamageCollision)colData.hitUnitCol ;

					// ExecuteDamage switches the state to StateTask_Damage, so the first check
					// above drops any further hits until that state ends.
					this.ExecuteDamage( damageCol.GetDamage() ) ;

					// Only bullet damage colliders are disabled after a hit, so one bullet cannot
					// damage twice. Other damage sources stay active.
					if( damageCol.GetMainUnitType() == ContraType.UNIT_TYPE.BULLET ){
						damageCol.SetDamageEnable( false ) ;
					}
					return ;
				}
				// A non-damage collision only matters when the foot collider touches a unit whose
				// main object is of type GROUND.
				ContraType.UNIT_TYPE unitType = GameUnit.GetGameObjectUnitType( colData.hitUnitCol.GetUnitMainObject() ) ;
				if( colData.myUnitCol is FootCollision && unitType == ContraType.UNIT_TYPE.GROUND ){
					// Landing is accepted only when vertical velocity is within 0.0001 of zero.
					// For example, -0.00005 counts as grounded, but -0.5 (still falling) or a
					// rising contact does not.
					float difMinY = base.GetComponent<Rigidbody2D>().velocity.y ;

					// 落下中の判定のみ行う
					if( LORBERIA.Math2D.IsFlaotEqual( difMinY, 0.0f, 0.0001f ) ){
						m_playerStatus.isGround = true ;
						if( m_animationController != null ){
							m_animationController.SetStateGround() ;
						}

						return ;
					}
				}
			}
		}

		/// <summary>
		/// 右移動操作を開始した時に呼び出されます.
		/// </summary>
		/// <remarks>
		/// 移動フラグを右方向に変更します.
		/// </remarks>
		public override void ControlRightMove(){
			// Every control method first checks controlEnable, then queues a one-shot Task_Input
			// carrying its CONTROL_TYPE. That task sets the current-frame slot of m_inputControl,
			// which the state tasks read through IsInput.
			if( !m_playerStatus.controlEnable ){
				return ;
			}
			// 入力情報として追加しておく
			m_taskManager.Add( (uint)Player.TASK_TYPE.CONTROL, this.Task_Input, Player.CONTROL_TYPE.RIGHT ) ;
		}
		/// <summary>
		/// 左移動操作を開始した時に呼び出されます.
		/// </summary>
		/// <remarks>
		/// 移動フラグを左方向に変更します.
		/// </remarks>
		public override void ControlLeftMove(){
			if( !m_playerStatus.controlEnable ){
				return ;
			}

			// 入力情報として追加しておく
			m_taskManager.Add( (uint)Player.TASK_TYPE.CONTROL, this.Task_Input, Player.CONTROL_TYPE.LEFT ) ;
		}
		/// <summary>
		/// 攻撃操作を開始した時に呼び出されます.
		/// </summary>
		/// <remarks>
		/// 攻撃フラグを起動させます.
		/// </remarks>
		public override void ControlAttack(){
			if( !m_playerStatus.controlEnable ){
				return ;
			}

			// 入力情報として追加しておく
			m_taskManager.Add( (uint)Player.TASK_TYPE.CONTROL, this.Task_Input, Player.CONTROL_TYPE.ATTACK ) ;
		}
		/// <summary>
		/// ジャンプ操作を開始した時に呼び出されます.
		/// </summary>
		public override void ControlJump(){
			if( !m_playerStatus.controlEnable ){
				return ;
			}

			// 入力情報として追加しておく
			m_taskManager.Add( (uint)Player.TASK_TYPE.CONTROL, this.Task_Input, Player.CONTROL_TYPE.JUMP ) ;
		}

		/// <summary>
		/// 伏せ状態へと遷移します.
		/// </summary>
		public override void ControlLieDown(){
			if( !m_playerStatus.controlEnable ){
				return ;
			}

			// 入力情報として追加しておく
			m_taskManager.Add( (uint)Player.TASK_TYPE.CONTROL, this.Task_Input, Player.CONTROL_TYPE.LIEDOWN ) ;
		}

		/// <summary>
		/// 伏せ状態を解除します.
		/// </summary>
		public override void ControlLieDownRelease(){
			if( !m_playerStatus.controlEnable ){
				return ;
			}

			// 入力情報として追加しておく
			m_taskManager.Add( (uint)Player.TASK_TYPE.CONTROL, this.Task_Input, Player.CONTROL_TYPE.LIEDOWN_RELEASE ) ;
		}

		/// <summary>
		/// 継続処理を実行します
		/// </summary>
		public override void ControlContinue(){
			// Adds nothing beyond the base behaviour.
			base.ControlContinue() ;
		}
		/// <summary>
		/// 終了処理を実行します
		/// </summary>
		public override void ControlEnd(){
			// Nothing happens before initialization, and a dead player stays in StateTask_Dead.
			if( !this.IsInitialized() ){
				return ;
			}
			if( m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_Dead ) ){
				return ;
			}

			// Info3D is reinitialised to the BACKWARD area before the state and stop tasks are
			// dropped.
			this.InitializeInfo3D( Info3D.AREA.BACKWARD ) ;

			// Removing STOP also drops the FixedTask_StopMove that ControlClear installs, which
			// would otherwise keep zeroing horizontal velocity.
			m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;
			m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STOP ) ;

			// ダメージコリジョンの状態を復元する
			if( m_charaStatus.mainBody != null ){
				// Collision is turned back on because jump, grab, damage and exit-area paths
				// switch it off.
				m_charaStatus.mainBody.SetCollisionEnable( true ) ;
			}
			// アニメーション情報をクリアする
			if( m_animationController != null ){
				// Undoes the animation lock and the kinematic body set by ControlExitArea and
				// StateTask_Timeup.
				m_animationController.ClearState() ;
				// アニメーションのイベントを受け取るように戻す
				m_animationController.SetLock( false ) ;
			}
			if( base.GetComponent<Rigidbody2D>() != null ){
				// 移動を戻す
				base.GetComponent<Rigidbody2D>().isKinematic = false ;
			}

            // 強制Neutralへ戻す
			m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral, null ) ;
			// Clears the flag that ControlClear and ControlExitArea set, after the player has been
			// forced back to neutral.
			m_isClear = false ;
		}

		/// <summary>
		/// 移動停止を実行します
		/// </summary>
		public virtual void ControlStop(){
			// ステートタスクを削除
			m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;
		}

		/// <summary>
		/// ボス戦前のエリアクリア演出
		/// </summary>
		/// <param name="isC3PO">C3PO存在有効</param>
		public virtual void ControlExitArea( bool isC3PO = false ){
			// Runs at most once per clear: it is skipped before initialization, while already
			// clearing, or when dead.
			lock( this ){
				if( !this.IsInitialized() ){
					return ;
				}
				if( this.IsClear() ){
					return;
				}
				if( this.IsDead() ){
					return;
				}

				// The flag is set first, so the IsClear guard above rejects a second call.
				m_isClear = true ;

                // エネミーによるダメージコリジョンを無効に
                m_charaStatus.mainBody.SetCollisionEnable( false ) ;

				// 伏せタスクをキャンセルする
				this.releaseLieDown() ;

				// 掴んでいた敵は持っていないように見せておく
				if( m_playerStatus.grasbPoint != null ){
					// childCount is read once. Object.Destroy only takes effect after the current
					// update, so GetChild(i) keeps indexing the same children throughout the loop.
					for( int i = 0, num = m_playerStatus.grasbPoint.transform.childCount; i < num; i++ ){
						Transform childTransform = m_playerStatus.grasbPoint.transform.GetChild( i ) ;
						Object.Destroy( childTransform.gameObject ) ;
					}
				}

				// 向きを強制的に
				this.ChangeCharacterDir( Vector3.right, false ) ;
				// クリアアニメーションを再生する
				((Player3DAnimationController)m_animationController).PlayExitArea() ;
				// アニメーションのイベントを受け取らないようにする
				m_animationController.SetLock( true ) ;

				// 移動を禁止する
				base.GetComponent<Rigidbody2D>().isKinematic = true ;
				// タスクを追加
				m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Move, Vector2.zero ) ;
				// The zero-move FIXED task is added before STATE is cleared, so horizontal drift
				// stops even though no state task will call ExecuteMove.
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;

				// シーンが残り1であればハラショー演出へ
				GameLevelFlow gameLevelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow() ;

				// ボスが残り1で退室する。
				if( gameLevelFlow.IsLastSceneBlock() ){
					// When the level flow reports the last scene block, the Hurrah variant plays
					// first. Both variants receive isC3PO as their task parameter.
					m_taskManager.Add( (int)Player.TASK_TYPE.STATE, StateTask_ExitAreaHurrah, isC3PO ) ;

				// 通常の退出
				} else {
					m_taskManager.Add( (int)Player.TASK_TYPE.STATE, StateTask_ExitArea, isC3PO ) ;
				}
			}
		}

		/// <summary>
		/// クリア演出を始めます.
		/// </summary>
		public override void ControlClear(){
			// Clearing happens once. The flag is set before all state, action and movement tasks
			// are dropped.
			lock( this ){
				if( !this.IsInitialized() || this.IsClear() ){
					return ;
				}

				m_isClear = true ;

				// ステートタスクを全部削除
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;
				// 攻撃タスクを全部削除
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.ACTION ) ;
				// 移動タスクを全部削除
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.FIXED ) ;
				// 移動停止タスクを追加
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STOP, FixedTask_StopMove, null ) ;

				m_animationController.PlayHurrah() ;
				// アニメーションのイベントを受け取らないようにする
				m_animationController.SetLock( true ) ;
			}
		}

		/// <summary>
		/// プレイヤーにダメージを与えます.
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		/// <param name="isDamageMotion">ダメージモーションON/OFF</param>
		protected override void ExecuteDamage( int damage, bool isDamageMotion = true ){
			// ダメージ計算
			BodyCollision body = m_charaStatus.mainBody ;
			// The body applies the damage first, and the UI then shows its remaining hit points.
			body.Damage( damage ) ;

			// UI更新
			m_gameUI.life.SetInteger( "life", body.GetHitPoint() ) ;

			// 生存している場合は、ノーマルショットに戻す
			if( 0 < body.GetHitPoint() ){
				// Surviving a hit drops the weapon back to NORMAL at power 1. A fatal hit leaves
				// the weapon unchanged.
				this.SetWeapon( Player.WEAPON_TYPE.NORMAL, 1 ) ;
			}

			// タスク設定
			m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;
			// 移動も停止させておく
			m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.FIXED ) ;
			// ダメージタスクへ
			m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, this.StateTask_Damage, isDamageMotion ) ;
		}

		/// <summary>
		/// 移動を実行します
		/// </summary>
		protected override void ExecuteMove(){
			// With neither direction held, a zero-velocity move task is added so the body stops
			// horizontally. With both held, one left and one right move task are each added.
			if( !this.IsInput( Player.CONTROL_TYPE.LEFT ) && !this.IsInput( Player.CONTROL_TYPE.RIGHT ) ){
				m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Move, Vector2.zero ) ;
			} else {
				// 左移動入力時の処理
				if( this.IsInput( Player.CONTROL_TYPE.LEFT ) ) {
					// Velocity is the direction times m_playerStatus.speed; a speed of 2 gives
					// (-2, 0) for left.
					m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Move, -Vector2.right * m_playerStatus.speed ) ;
				}

				// 右移動入力時の処理
				if( this.IsInput( Player.CONTROL_TYPE.RIGHT ) ) {
					m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Move, Vector2.right * m_playerStatus.speed ) ;
				}
			}
		}

		/// <summary>
		/// 攻撃処理を実行します
		/// </summary>
		protected override void ExecuteAttack(){
			// A new firing sequence is built only when the ACTION category is empty, so the reload
			// wait at its end sets the fire rate.
			if( this.IsInput( Player.CONTROL_TYPE.ATTACK ) ){
				// ジャンプ中に攻撃ボタン押下時は頂点での攻撃を強制する
				if( !m_playerStatus.isGround ){
					m_animationController.SetStateAttack( false ) ;
				}

				// 攻撃タスクが空なら次弾以降作成
				if( m_taskManager.IsEmpty( (uint)Player.TASK_TYPE.ACTION ) ) {
					// 攻撃開始セットを追加
					m_taskManager.Add( (uint)Player.TASK_TYPE.ACTION, this.Task_AttackStart ) ;

					// These defaults cover any weapon type the switch does not list.
					ContraType.BULLET_TYPE bulletType = ContraType.BULLET_TYPE.PLAYER_NORMAL_3D ;
					// 弾作成
					LORBERIA.TaskManager.Task taskBulletCreate = Task_Attack ;
					// 武器タイプに応じて変更する
					switch( m_playerStatus.weaponType ){
					case Player.WEAPON_TYPE.NORMAL:
						bulletType = ContraType.BULLET_TYPE.PLAYER_NORMAL_3D ;
						taskBulletCreate = Task_Attack ;
						break ;
					case Player.WEAPON_TYPE.MACHINEGUN:
						bulletType = ContraType.BULLET_TYPE.PLAYER_MACHINEGUN_3D ;
						taskBulletCreate = Task_Attack ;
						break ;
					case Player.WEAPON_TYPE.SPREAD:
						bulletType = ContraType.BULLET_TYPE.PLAYER_SPREAD_3D ;
						taskBulletCreate = Task_Attack ;
						break ;
					}
					// Burst count and both wait times come from the bullet status for this type
					// and weaponPow.
					Bullet.Status bulletStatus = Bullet.GetStatus( bulletType, m_playerStatus.weaponPow ) ;

					int burstNum = bulletStatus.burstPoint ;
					// With burstNum 3 the queue is: start, bullet, wait burstReload, bullet, wait,
					// bullet, end, wait reload. With burstNum 1 or less it is: start, bullet, wait
					// reload, with no end task.
					for( int i = 1; i < burstNum; i++ ){
						// バースト射撃弾作成
						m_taskManager.Add( (uint)Player.TASK_TYPE.ACTION, taskBulletCreate, bulletType ) ;
						// バースト射撃再開待ち
						m_taskManager.Add( (uint)Player.TASK_TYPE.ACTION, this.Task_Wait, bulletStatus.burstReload ) ;
					}
					// 弾作成
					m_taskManager.Add( (uint)Player.TASK_TYPE.ACTION, taskBulletCreate, bulletType ) ;

					// バースト弾数が1弾以上なら終了処理を登録する
					if( 1 < burstNum ){
						// 攻撃終了セットを追加
						m_taskManager.Add( (uint)Player.TASK_TYPE.ACTION, this.Task_AttackEnd ) ;
					}

					// 次弾生成までの待ち
					m_taskManager.Add( (uint)Player.TASK_TYPE.ACTION, this.Task_Wait, bulletStatus.reload ) ;
				}
				return ;
			} else {
				// 攻撃中で無い場合は、単発でショットを受け付ける
				if( m_taskManager.IsEmpty( (uint)Player.TASK_TYPE.ACTION ) ) {
					// 攻撃アニメーション終了まで攻撃体勢を解除
					m_animationController.SetStateAttack( false ) ;
				}
			}
		}

		/// <summary>
		/// ターゲットポイントを実行します
		/// </summary>
		/// <returns>ゲーム内座標</returns>
		public override Vector3 GetAttackTargetPoint(){
			// Returns the cached point when it was already computed since the last LateUpdate.
			if( !m_resetAttackTargetPoint ){
				return m_attackTargetPoint ;
			}

			Vector3 rayPos = m_playerStatus.attackTargetPoint.transform.position ;

			Vector3 groundPos = Vector3.zero ;
			// If no ground is found, the raw pivot point is returned and the cache is not filled,
			// so the next call tries again.
			bool isGround = GetGroundPosition( ref groundPos ) ;
			if( !isGround ){
				return rayPos ;
			}

			// 足とのマージンを足す
			float adjust = groundPos.y + ( rayPos.y - m_charaStatus.foot.GetComponent<Collider2D>().bounds.min.y ) ;

			// Height is the ground y plus the point's offset above the foot collider's bottom.
			// With ray y 1.5, foot bottom 0.5 and ground y -2, the result is -1.
			m_attackTargetPoint = new Vector3( rayPos.x, adjust, rayPos.z ) ;
			m_resetAttackTargetPoint = false ;

			return m_attackTargetPoint ;
		}

		/// <summary>
		/// 無敵フラグを設定します.
		/// </summary>
		/// <param name="enable">無敵フラグ</param>
		public override void SetInvincible(bool enable){
			// 点滅タスクを削除
			m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.INVINCIBLE ) ;
			// 点滅タスクを追加
			m_taskManager.Add( (int)Player.TASK_TYPE.INVINCIBLE, this.Task_Invincible, enable ) ;
		}

		/// <summary>
		/// タスクの初期化(共通処理)を実行します
		/// </summary>
		protected override void InitTask(){
			// ポーズ/Initialize用のタスク以外を全て削除
			for( Player.TASK_TYPE i = Player.TASK_TYPE.INITIALIZE; i < Player.TASK_TYPE.MAX; i++ ){
				// スキップ
				if( i == Player.TASK_TYPE.INVINCIBLE ){
					// INVINCIBLE is skipped so an invincibility task set through SetInvincible
					// survives the reset; every other category from INITIALIZE up to MAX is
					// emptied.
					continue ;
				}

				m_taskManager.RemoveCategory( (uint)i ) ;
			}

			// Input
			m_taskManager.Add( (uint)Player.TASK_TYPE.INPUT,   this.Task_InitInput ) ;
			// Re-registers the same recurring tasks that Task_Initialize adds.
			m_taskManager.Add( (uint)Player.TASK_TYPE.STATE,   this.StateTask_Neutral ) ;				// ニュートラル
			m_taskManager.Add( (uint)Player.TASK_TYPE.ADDDAMAGE, this.Task_FalloutCheck, null ) ;		// 落下ダメージタスク追加
			m_taskManager.Add( (uint)Player.TASK_TYPE.TIMEUP, this.Task_TimeupCheck ) ;				// タイムアップの判定
			m_taskManager.Add( (uint)Player.TASK_TYPE.SHADOW,    this.Task_UpdateShadow ) ;
			m_taskManager.Add( (uint)Player.TASK_TYPE.ANIMATION, this.Task_ChangeAnimation ) ;			// アニメーション変更
		}

		/// <summary>
		/// キャラクターの向きを変更する
		/// </summary>
		/// <param name="dir">キャラクターの向き ( 右=+ / 左=- )</param>
		/// <param name="move">移動状態フラグ</param>
		/// <returns>変更成功/失敗</returns>
		protected override bool ChangeCharacterDir( Vector3 dir, bool move ){
			// The three child points are saved in world space before the turn, because flipping
			// the pivot's x scale mirrors its children.
			Vector3 grasbPosition = m_playerStatus.grasbPoint.transform.position ;
			Vector3 attackTargetPointPosition = m_playerStatus.attackTargetPoint.transform.position ;
			Vector3 corePointPosition = m_playerStatus.corePoint.transform.position ;
			bool result = base.ChangeCharacterDir( dir, move ) ;
			if( result ){
				// Graphics2Dの子がUnitPivotなので向き変更を設定
				GameObject unitPivot = this.GetUnitPivotObject() ;
				if( unitPivot != null ){
					Vector3 scale = unitPivot.transform.localScale ;
					// The x scale becomes the sign of dir.x; -3 gives -1 and 0.5 gives 1.
					unitPivot.transform.localScale = new Vector3( dir.x / Mathf.Abs( dir.x ), scale.y, scale.z ) ;
				}
				// 上記のスケーリング変更でずれる分を回復する
				m_playerStatus.grasbPoint.transform.position = grasbPosition ;
				m_playerStatus.attackTargetPoint.transform.position = attackTargetPointPosition ;
				m_playerStatus.corePoint.transform.position = corePointPosition ;
			}
			return result ;
		}

		/// <summary>
		/// クリア判定です.プレイヤーは、3Dの地面に触れている時にクリアになります.
		/// 3D時はクリア直後に消える処理が入らないプレイヤーを想定する
		/// </summary>
		/// <returns>クリア判定</returns>
		public override bool IsClear(){
			return base.IsClear() ;
		}
		/// <summary>
		/// ニュートラルです.プレイヤーは、3Dの地面に触れている時にニュートラルになります.
		/// </summary>
		/// <returns>ニュートラル判定</returns>
		public bool IsNeutral(){
			// Neutral means grounded and not in damage, damage-recovery or dead state.
			return m_playerStatus.isGround &&
				!m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_Damage ) &&
				!m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_DamageRecovery ) &&
				!m_taskManager.IsTaskType( (uint)Player.TASK_TYPE.STATE, this.StateTask_Dead ) ;
		}

		/// <summary>
		/// プレイヤー を作成します.
		/// </summary>
		/// <param name="type">ゲームユニットタイプ</param>
		protected override void Construct( ContraType.UNIT_TYPE type ){
			// UNKNOWN is replaced by PLAYER before the base constructs the unit.
			if( type == ContraType.UNIT_TYPE.UNKNOWN ){
				type = ContraType.UNIT_TYPE.PLAYER ;
			}
			base.Construct( type ) ;
		}

		// タスク：初期化
		private bool Task_Initialize( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Returning false keeps this task queued; it retries each cycle until the engine
			// exists and the loading sequence has ended.
			ContraGameEngine engine = ContraGameEngine.GetInstance() ;
			if( engine == null ){
				return false ;
			}

			LORBERIA.SequenceManager sequenceManager = engine.GetSequenceManager();
			if( sequenceManager.GetNowSequence() is GameLoadingSequence ){
				return false ;
			}

			// Componentの配置
			this.SetupComponent() ;

			// システム系の配置とコンポーネント初期化
			CommonWork commonWork = ContraGameEngine.GetCommonWork() ;
			// PlayData supplies the carried-over life and weapon applied below.
			PlayData playData = commonWork.PlayData ;

			// リソースマネージャの取得
			LORBERIA.ResourceManager resourceManager = ContraGameEngine.GetInstance().GetResourceManager() ;

			// エフェクトのプレハブ作成
			m_playerPrefab.prefabPlayerTarget = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect", "player_focus" ) ) as GameObject ;
			m_playerPrefab.prefabBarrier      = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect", "player_barrier" ) ) as GameObject ;
			m_playerPrefab.prefabPowerDown    = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect", "player_lost" ) ) as GameObject ;
			// プレイヤーシステムのプレハブ
			m_playerPrefab.prefabSystem       = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab", "PlayerSystem" ) ) as GameObject ;

			// 3Dエフェクトのプレハブ作成
			m_prefab3DData.prefabShadow       = resourceManager.Load( m_commonBundlePath.GetPath( "Prefab/Effect", "enemy_attack_shadow_3" ) ) as GameObject ;

			// UIの取得
			LORBERIA.UIObject gameUI = ContraGameEngine.GetCommonWork().GameUI ;

			// The life, time and score UI objects are looked up from the shared game UI.
			m_gameUI.life  = gameUI.GetUIObject( "life",  false ) ;
			m_gameUI.time  = gameUI.GetUIObject( "time",  false ) ;
			m_gameUI.score = gameUI.GetUIObject( "score", false ) ;

			// ダメージコリジョンの取得
			GameObject unitCollision = this.GetUnitCollisionObject() ;
			// The first BodyCollision under the unit collision object becomes the main body that
			// every damage and barrier task uses.
			BodyCollision[] bodyCols = unitCollision.GetComponentsInChildren<BodyCollision>() ;
			if( bodyCols != null && 0 < bodyCols.Length ){
				m_charaStatus.mainBody = bodyCols[0] ;
				int maxHp = m_charaStatus.mainBody.GetHitPointMax() ;
				// プレイヤーの引き継ぎHP情報を登録
				if( 0 < playData.lastLife ){
					// Carried-over life is applied as damage. With max 5 and lastLife 3 the body
					// takes 2 damage; a lastLife of 0 or less leaves full HP.
					m_charaStatus.mainBody.Damage( maxHp - playData.lastLife ) ;
				}
				m_gameUI.life.SetInteger( "life", m_charaStatus.mainBody.GetHitPoint() ) ;
				m_gameUI.life.SetInteger( "max_life", maxHp ) ;
			}

			// タスク追加
			m_taskManager.Add( (uint)Player.TASK_TYPE.INPUT, this.Task_InitInput ) ;											// Input
			// These recurring tasks return false, so they run every cycle until removed.
			m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral ) ;										// ニュートラル
			m_taskManager.Add( (uint)Player.TASK_TYPE.ADDDAMAGE, this.Task_FalloutCheck, null ) ;							// 落下ダメージタスク追加
			m_taskManager.Add( (uint)Player.TASK_TYPE.TIMEUP, this.Task_TimeupCheck ) ;									// タイムアップの判定
			m_taskManager.Add( (uint)Player.TASK_TYPE.ANIMATION, this.Task_ChangeAnimation ) ;								// アニメーション変更
			m_taskManager.Add( (uint)Player.TASK_TYPE.SHADOW,    this.Task_UpdateShadow ) ;

			// カメラ更新タスク
			LORBERIA.TaskManager globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager() ;					// グローバルタスクマネージャ
			// Camera updates run in the engine's global task manager, not in this player's
			// manager.
			globalTaskManager.Add( (uint)GlobalTask.CAMERA, this.GlobalTask_CameraUpdate ) ;

			// Graphics2Dからの各コンポーネント取得
			GameObject graphics2d = this.GetUnitGraphics2DObject() ;
			// The controller is the Player3DAnimationController, which ControlExitArea and the
			// exit tasks later cast back to.
			m_animationController = graphics2d.GetComponent<Player3DAnimationController>() ;
			m_animationController.ClearState() ;
			m_animationController.SetStateAttackAngle( 0.0f ) ;

			// ダメージ用コリジョンからのコンポーネント取得
			if( unitCollision != null ){
				// Slot 0 holds the controller on the unit collision object; slot 1, set below,
				// holds the one on the unit pivot.
				m_nonGraphics2DAnimationControllers[ 0 ] = unitCollision.GetComponent<PlayerNonGraphics2DAnimationController>() ;
			}

			// When ground is found, the fall-out recovery point is the ground position. Otherwise
			// it is the current position.
			bool isGround = this.SetGroundPosition() ;
			if( isGround ){
				m_playerStatus.isGround = true ;
				if( m_animationController != null ){
					m_animationController.SetStateGround() ;
				}

				GetGroundPosition( ref m_playerStatus.falloutRecoverPoint ) ;
			} else {
				m_playerStatus.falloutRecoverPoint = base.transform.position ;
			}

			// ユニットピボット下にあるオブジェクトのコンポーネント作成
			GameObject unitPivot = GetUnitPivotObject() ;
			if( unitPivot != null ){
				// Each named child point is looked up under the pivot; a missing child leaves its
				// field unchanged.
				Transform tmpTransform = unitPivot.transform.FindChild( "[BulletFirePoint]" ) ;
				if( tmpTransform != null ){
					m_playerStatus.bulletFirePoint = tmpTransform.gameObject ;
				}
				tmpTransform = unitPivot.transform.FindChild( "[CorePoint]" ) ;
				if( tmpTransform != null ){
					m_playerStatus.corePoint = tmpTransform.gameObject ;
				}
				tmpTransform = unitPivot.transform.FindChild( "[AttackTargetPoint]" ) ;
				if( tmpTransform != null ){
					m_playerStatus.attackTargetPoint = tmpTransform.gameObject ;
				}
				tmpTransform = unitPivot.transform.FindChild( "[GrasbPoint]" ) ;
				if( tmpTransform != null ){
					m_playerStatus.grasbPoint = tmpTransform.gameObject ;
				}
			}
			// ダメージ用コリジョンのアニメーションを取得
			if( unitPivot != null ){
				m_nonGraphics2DAnimationControllers[ 1 ] = unitPivot.GetComponent<PlayerNonGraphics2DAnimationController>() ;
			}

			// 影インスタンスを生成しておく
			m_shadow = this.Instantiate2D( m_prefab3DData.prefabShadow, Vector2.zero ) ;
			Vector3 shadowPos = Vector3.zero ;
			this.GetShadowPos( ref shadowPos ) ;
			m_shadow.transform.position = shadowPos ;

			// 武器を変更して引き継ぐ
			if( playData.weapon != Player.WEAPON_TYPE.NONE ){
				m_playerStatus.weaponType = playData.weapon ;
				m_playerStatus.weaponPow = playData.weaponPow ;
			}

			// 再生オブジェインスタンスを取得
			m_soundEngine = ContraGameEngine.GetInstance().GetSoundEngine() ;

			// カメラコントローラ作成
			m_cameraController = new ContraVierticalCamera() ;

			// プレイヤーのレベルを記録
			GameLevelFlow gameLevelFlow = ContraGameEngine.GetInstance().GetGameLevelFlow() ;
			m_levelPlayer = gameLevelFlow.GetLevelPlayer() ;
			// Graphics2D情報取得
			m_graphicsBounds = this.GetUnitGraphics2DBounds() ;
			this.GetUnitGraphics2DWorldBounds() ;
			// Collision情報取得
			this.GetUnitCollisionWorldBounds() ;

			// Returning true after InitializeFinished removes this task, so setup runs once.
			this.InitializeFinished() ;

			return true ;
		}
		// タスク：ニュートラル
		[LORBERIA.TaskDebugString( "Player.StateTask_Neutral()" )]
		private bool StateTask_Neutral( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// The task's local data holds a timestamp. While an action input is held, it is
				// refreshed only after 15 s have passed since it was set; with no input it is
				// refreshed on every call. Example: stamp 2.0 and fExecSec 17.5 with input gives
				// 15.5 ≥ 15, so the stamp becomes 17.5.
				if( this.IsInput( Player.CONTROL_TYPE.ATTACK ) ||
				    ( this.IsInput( Player.CONTROL_TYPE.JUMP ) && !this.IsInput( Player.CONTROL_TYPE.LIEDOWN ) ) ||
				    this.IsInput( Player.CONTROL_TYPE.LEFT ) || this.IsInput( Player.CONTROL_TYPE.RIGHT ) ){
					// 改めて操作されたかチェックするためタイマー初期化
					float offsetSec = 0.0f ;
					System.Object data = m_taskManager.GetLocalData( tThis ) ;
					if( data != null ){
						offsetSec = (float)data ;
					}
					float maxSecToReInput = 15.0f ;

					// 経過時間で判定
					if( maxSecToReInput <= fExecSec - offsetSec ){
						m_taskManager.SetLocalData( tThis, fExecSec ) ;
					}
				} else {
					// 改めて操作されたかチェックするためタイマー初期化
					m_taskManager.SetLocalData( tThis, fExecSec ) ;
				}

				// Movement is applied before the grab check, so the move task for this cycle is
				// already queued if a grab follows.
				this.ExecuteMove() ;

				// 目の前に敵が居た場合は持ち上げる
				Enemy grasbEnemy = GrasbEnemy( 3.0f, GRASB_RANGE_Z, true ) ;
				// GrasbEnemy is called with 3.0f, GRASB_RANGE_Z and true. A found enemy takes
				// priority over shooting: queued ACTION tasks are dropped and the grab state
				// starts.
				if( grasbEnemy != null ){
					// 攻撃キャンセル
					m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.ACTION ) ;
					// 敵を掴むタスク
					m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, StateTask_AttackGrasb, grasbEnemy ) ;
					return true ;
				}

				this.ExecuteAttack() ;

				// ジャンプ入力した場合は、パラメータで渡された秒数後にジャンプに行く
				if( this.IsInput( Player.CONTROL_TYPE.JUMP ) && m_playerStatus.isGround ){
					// tParam is the post-landing pause (0.1 from StateTask_Fall), so the jump
					// waits tParam minus the time already spent. Jump pressed at 0.04 s waits 0.06
					// s; pressed after 0.1 s the wait is negative and the jump starts on the first
					// call.
					float jumpWaitSec = 0.0f ;
					if( tParam != null ){
						jumpWaitSec = (float)tParam ;
					}
					m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, StateTask_JumpWait, jumpWaitSec - fExecSec ) ;
					return true ;
				}

				// 伏せ入力した場合
				if( this.IsInput( Player.CONTROL_TYPE.LIEDOWN ) && m_playerStatus.isGround ){
					// Lying down only starts from the ground.
					m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, StateTask_LieDown, 0 ) ;
					return true ;
				}
			}

			// Returning false keeps neutral running until one of the transitions above adds a new
			// state.
			return false ;
		}
		// タスク：掴み攻撃
		[LORBERIA.TaskDebugString( "Player.StateTask_AttackGrasb()" )]
		private bool StateTask_AttackGrasb( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// NULLの場合はニュートラルに戻る
				if( tParam == null ){
					m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral ) ;
					return true ;
				}
				// On the first call the player stops, faces right, turns off body collision, plays
				// the grab animation with events locked and plays the lift sound. A zero-move task
				// is re-added on every call.
				Enemy enemy = (Enemy)tParam ;

				// 掴んだ敵の位置のまま止まるようにタスクを削除
				if( nExecNum == 1 ){
					// 移動を止める
					m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.FIXED ) ;
					// 敵の方を向く
					this.ChangeCharacterDir( Vector3.right, false ) ;
					// 判定を消しておく
					m_charaStatus.mainBody.SetCollisionEnable( false ) ;
					// アニメーション開始
					m_animationController.PlayGrasb() ;
					// アニメーションのイベントを受け取らないようにする
					m_animationController.SetLock( true ) ;
					// サウンド
					m_soundEngine.Play( SoundDefine.LabelString.CT_SE_PLY_THROW ) ;		// 持つサウンド
				}

				// 移動を停止させる
				m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Move, Vector2.zero ) ;

				// 持ち上げきるまで待機
				const float LIFTING_END_SEC = 0.25f ;
				// Lifting lasts 0.25 s, then the enemy is passed on to the ready-throw state.
				if( fExecSec < LIFTING_END_SEC ){
					return false ;
				}

				// 投げ始めタスク
				m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, StateTask_ReadyThrow, enemy ) ;
				return true ;
			}
		}
		// タスク：投げアニメーションに移る
		[LORBERIA.TaskDebugString( "Player.StateTask_ReadyThrow()" )]
		private bool StateTask_ReadyThrow( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// The first call stores the enemy's starting localPosition in the task's local
				// data, and every call eases from that stored value.
				Enemy enemy = (Enemy)tParam ;

				// 掴んだ敵の位置のまま止まるようにタスクを削除
				if( nExecNum == 1 ){
					// 掴んでいる位置を記録する
					m_taskManager.SetLocalData( tThis, enemy.transform.localPosition ) ;
				}
				Vector3 localPos = (Vector3)m_taskManager.GetLocalData( tThis ) ;

				// 頭上で掴んだ感じにちょっと上に移動する
				Vector3 hiddenPos = new Vector3( localPos.x, localPos.y - 0.2f, localPos.z ) ;

				// Over 0.05 s the enemy moves 0.2 down in local y, eased by the sine of
				// Math2D.R_PI_H times the progress. At fExecSec 0.025, progress is 0.5.
				const float EASE_SEC = 0.05f ;
				float localSec = fExecSec / EASE_SEC ;
				// Once progress reaches 1, the enemy is snapped to the end position and the throw
				// state takes over.
				if( 1.0f <= localSec ){
					// 直接エネミーの位置指定をしています
					enemy.transform.localPosition = hiddenPos ;

					// 投げアニメーションのステートを作成へ
					m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, StateTask_AttackThrow, enemy ) ;
					return true ;
				}

				// イーズ移動
				float smoothing = Mathf.Sin( LORBERIA.Math2D.R_PI_H * localSec ) ;
				// 直接エネミーの位置指定をしています
				enemy.transform.localPosition = localPos + ( hiddenPos - localPos ) * smoothing ;
			}

			return false ;
		}
		// タスク：投げ攻撃
		[LORBERIA.TaskDebugString( "Player.StateTask_AttackThrow()" )]
		private bool StateTask_AttackThrow( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// NULLの場合はニュートラルに戻る
				if( tParam == null ){
					m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral ) ;
					return true ;
				}
				// The first call plays the throw, calls the enemy's ControlThrow, and reparents
				// the enemy to the engine's top object so it no longer follows the player; later
				// calls wait for the animation.
				Enemy enemy = (Enemy)tParam ;

				// 掴んだ敵の位置のまま止まるようにタスクを削除
				if( nExecNum == 1 ){
					// アニメーション開始
					m_animationController.PlayThrow() ;

					// 敵を投げる
					enemy.ControlThrow() ;

					// 親指定をエフェクトパネルへ変更
					enemy.transform.parent = ContraGameEngine.GetInstance().GetTopGameObject().transform ;

					return false ;
				}
				// アニメーションが完了するまで
				if( !m_animationController.IsAnimationFinished() ){
					return false ;
				}

				// アニメーションのイベントを受け取るように戻す
				m_animationController.SetLock( false ) ;
				// アニメーション情報をクリアする
				m_animationController.ClearState() ;

				// Restores the stored facing, since grabbing forced the player to face right.
				this.ChangeCharacterDir( m_charaStatus.characterDir, true ) ;
				m_animationController.SetStateStop() ;

				// 点滅演出
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.BARRIER ) ;
				// One second of collision-off barrier without blinking follows the throw,
				// replacing any barrier already running.
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.BARRIER, this.Task_BarrierNoEffect, 1.0f ) ;

				// ニュートラルタスクの追加
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral, null ) ;
			}

			return true ;
		}
		// タスク：ジャンプ前の待機
		[LORBERIA.TaskDebugString( "Player.StateTask_JumpWait()" )]
		private bool StateTask_JumpWait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// Movement and shooting continue during the pre-jump wait.
				this.ExecuteMove( ) ;
				this.ExecuteAttack() ;

				// 渡されたタイマーで待機
				float waitSec = ( tParam != null ) ? (float)tParam : 0.0f ;
				// A null parameter means zero wait, so the jump starts on the first call.
				if( fExecSec < waitSec ){
					return false ;
				}

				// ジャンプへ
				m_taskManager.Add( (uint)Player.TASK_TYPE.STATE, StateTask_Jump ) ;
			}

			return true ;
		}
		// タスク：ジャンプ
		[LORBERIA.TaskDebugString( "Player.StateTask_Jump()" )]
		private bool StateTask_Jump( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				this.ExecuteMove() ;
				this.ExecuteAttack() ;

				// Runs once. It sets jump flags, adds a one-shot upward impulse of jumpPow, queues
				// the fall state, and starts a JUMP_BARRIER with no parameter, so collision is off
				// for the 0.2 s default.
				m_playerStatus.isJump = true ;
				m_playerStatus.isGround = false ;
				// アニメーション開始
				m_animationController.SetStateJump() ;
				// バネ移動を追加
				m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Jump, m_playerStatus.jumpPow ) ;
				// 落下の待ちをタスクに追加
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.StateTask_Fall ) ;
				// 点滅演出
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.JUMP_BARRIER, this.Task_BarrierNoEffect ) ;
				// 敵からの攻撃コリジョンを消す
				m_charaStatus.mainBody.SetCollisionEnable( false ) ;
			}

			return true ;
		}
		// タスク：落下
		[LORBERIA.TaskDebugString( "Player.StateTask_Fall()" )]
		private bool StateTask_Fall( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// Moving and shooting stay available in the air.
				this.ExecuteMove( ) ;
				this.ExecuteAttack() ;

				// 判定落下開始時にジャンプフレームの切り替えが間に合わない問題を回避する
				// アセットを修正すれば、消して良い
				if( nExecNum <= 3 ){
					// Landing is only checked from the fourth call on.
					return false ;
				}
				// 接地しているならニュートラルへ
				if( m_playerStatus.isGround ) {
					// isGround is set by the foot collision in OnUnitCollisionEnter2D; landing
					// hands neutral a 0.1 s pause before the next jump.
					m_playerStatus.isJump = false ;
					// アニメーションの切り替え
					m_animationController.SetStateGround() ;

					// 着地後、${JUMP_END_WAIT_SEC}秒の着地タメ
					const float JUMP_END_WAIT_SEC = 0.1f ;
					m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral, JUMP_END_WAIT_SEC ) ;
					return true ;
				}

				return false;
			}
		}
		// タスク：伏せ中
		[LORBERIA.TaskDebugString( "Player.StateTask_LieDowning()" )]
		private bool StateTask_LieDowning( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Only the release input is handled here. ExecuteMove is not called, so the player
			// shoots but does not walk while lying down.
			lock( this ){
				// 解除が入力されたら解除する
				if( this.IsInput( Player.CONTROL_TYPE.LIEDOWN_RELEASE ) ){
					// 伏せ解除
					this.releaseLieDown() ;

					// ニュートラルへ遷移する
					m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral ) ;
					return true ;
				}

				// 伏せ中は全攻撃を行う
				this.ExecuteAttack();

				return false ;
			}
		}
		// タスク：ダメージ
		[LORBERIA.TaskDebugString( "Player.StateTask_Damage()" )]
		private bool StateTask_Damage( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// 移動を停止させる
			m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Move, Vector2.zero ) ;
			// HP取得
			int hp = m_charaStatus.mainBody.GetHitPoint() ;

			// Collision is forced off on every call; Task_Barrier or ControlEnd turns it back on
			// later.
			m_charaStatus.mainBody.SetCollisionEnable( false ) ;

			// The first call clears velocity, pushes the body up with a force of 300, and plays
			// the death sound at 0 HP or the damage sound otherwise.
			if( nExecNum == 1 ){
				// リジッドボディを使って吹っ飛ばす
				base.GetComponent<Rigidbody2D>().velocity = Vector3.zero ;
				base.GetComponent<Rigidbody2D>().AddForce( Vector3.up * 300 ) ;

				// SE再生のオブジェクトインスタンスを取得
				SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine() ;
				if( hp <= 0 ){
					soundEngine.Play( SoundDefine.LabelString.CT_SE_PLY_DEAD_01 ) ;
				} else {
					soundEngine.Play( SoundDefine.LabelString.CT_SE_PLY_DAMAGE ) ;
				}

				return false;
			}
			// 2フレーム目で実行する
			// animator.SetTrigger( "EventStart" ) -> GameBase::EventStart() -> Component::SendMessage() がフレームに依存しているため。
			if( nExecNum == 2 ){
				bool isAnimation = true ;
				if( tParam != null ){
					// A null parameter means the damage animation plays.
					isAnimation = (bool)tParam ;
				}
				// false固定でない場合は、ダメージアニメーションへ遷移する
				if( isAnimation ){
					// アニメーションのイベントを受け取るように戻す
					m_animationController.SetLock( false ) ;

					// アニメーションを変更する
					m_animationController.SetStateDamage( hp ) ;
					// The lock is lifted only long enough to force the damage animation, then set
					// again.
					m_animationController.ChangeAnimation() ;

					m_animationController.SetLock( true ) ;
				} else {
					// 点滅ダメージタスクを追加
					m_taskManager.AddNext( (uint)Player.TASK_TYPE.BARRIER, this.Task_Barrier ) ;
					// Without the damage motion, the player blinks and returns to neutral right
					// away.
					m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral ) ;
					return true ;
				}
				return false;
			}

			// 一定秒数経過後、着地後に遷移する
			const float DAMAGE_END_SEC = 5.0f ;
			// The state ends once the animation has finished on the ground, or after 5 s at most.
			if( m_animationController.IsAnimationFinished() && m_playerStatus.isGround ){
				// 何もしない
			} else if( DAMAGE_END_SEC <= fExecSec ){
				// 何もしない
			} else {
				return false ;
			}

			// STATE is cleared, then 0 HP leads to death and anything higher to recovery.
			m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;
			if( hp <= 0 ){
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, StateTask_Dead ) ;
				return true ;
			}

			// ダメージ回復タスクを追加
			m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, StateTask_DamageRecovery ) ;

			return true ;
		}
		// タスク：ダメージ回復
		[LORBERIA.TaskDebugString( "Player.StateTask_DamageRecovery()" )]
		private bool StateTask_DamageRecovery( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// 復帰までの待ち時間
			float RECOVERY_END_WAIT_SEC = 0.3f ;
			// Recovery waits 0.3 s unless a float parameter gives another time.
			if( tParam != null ){
				RECOVERY_END_WAIT_SEC = (float)tParam ;
			}
			if( fExecSec < RECOVERY_END_WAIT_SEC ){
				return false ;
			}
			// アニメーションのイベントを受け取るように戻す
			m_animationController.SetStateDamageRecovery() ;
			// After the wait, the recovery animation is set and events are unlocked, then a 3 s
			// blink barrier and neutral are queued and any lying-down is released.
			m_animationController.SetLock( false ) ;

			// 点滅ダメージタスクを追加
			m_taskManager.AddNext( (uint)Player.TASK_TYPE.BARRIER, this.Task_Barrier ) ;
			// ニュートラルタスクを追加
			m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.StateTask_Neutral ) ;
			// 伏せ解除
			this.releaseLieDown() ;

			return true ;
		}
		// タスク：死亡
		[LORBERIA.TaskDebugString( "Player.StateTask_Dead()" )]
		private bool StateTask_Dead( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// If the game-over sequence is already current, the task simply removes itself.
				LORBERIA.SequenceManager sequenceManager = ContraGameEngine.GetInstance().GetSequenceManager() ;
				// ゲームオーバー表示中
				if( sequenceManager.GetNowSequence() is GameOverSequence ){
					return true ;
				}

				// Velocity is zeroed on every call during the 1 s delay before game over.
				base.GetComponent<Rigidbody2D>().velocity = Vector3.zero ;

				// ゲームオーバー表示までのディレイ
				const float SHOW_GAMEOVER_DELAY = 1.0f ;
				if( fExecSec < SHOW_GAMEOVER_DELAY ){
					// After the delay, the game-over sequence is added and a Task_Stop is queued
					// in STATE, which holds velocity at zero indefinitely.
					return false ;
				}

				// ゲームオーバーシーケンスへ
				sequenceManager.Add( new GameOverSequence() ) ;

				// タスク：停止
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, Task_Stop ) ;
			}

			return true ;
		}
		// タスク：制限時間オーバー
		[LORBERIA.TaskDebugString( "Player.StateTask_Timeup()" )]
		private bool StateTask_Timeup( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// 地面上にぶつかるまで
				const float WAIT_SEC = 5.0f ;
				// Waits until the player is grounded, or 5 s at most.
				if( !m_playerStatus.isGround && fExecSec < WAIT_SEC ){
					return false ;
				}

				// 移動停止
				m_taskManager.Add( (uint)Player.TASK_TYPE.FIXED, this.FixedTask_Move, Vector2.zero ) ;

				// Local data works as a run-once flag. The first pass freezes the body, disables
				// every collision, plays the regret animation and sound, and returns false; the
				// next pass queues a 0.5 s wait and then the dead state.
				System.Object localData = m_taskManager.GetLocalData( tThis ) ;
				// ローカル変数から、一度だけ実行する制御し実行してないなら初期設定
				if( localData == null ){
					// 死亡時は停止する
					base.GetComponent<Rigidbody2D>().isKinematic = true ;
					base.GetComponent<Rigidbody2D>().velocity = Vector3.zero ;

					// コリジョンを無効
					this.SetAllCollisionEnable( false ) ;
					//死亡前の溜めモーションへ
					m_animationController.PlayRegret() ;
					// アニメーションのイベントを受け取らないようにする
					m_animationController.SetLock( true ) ;
					// 実行制御フラグを入れる
					m_taskManager.SetLocalData( tThis, true ) ;
					// SE再生のオブジェクトインスタンスを取得
					m_soundEngine.Play( SoundDefine.LabelString.CT_SE_PLY_DEAD_01 ) ;

					// 一番最初の呼び出しは何もせず返す
					return false;
				}

				// ダメージタスクを削除
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;
				// 溜めタスクの後に死亡タスクを入れ替える処理
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.Task_Wait, 0.5f ) ;
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, this.StateTask_Dead );
			}

			return true ;
		}
		/// <summary>
		/// 退室時の「ハラショー」演出
		/// </summary>
		/// <param name="tThis">This</param>
		/// <param name="nExecNum">タスク呼び出し回数</param>
		/// <param name="fExecSec">タスクの開始からの時間(秒)</param>
		/// <param name="tParam">パラメータ</param>
		/// <returns>被実行中フラグ（戻り値がtrueの場合は、タスク削除）</returns>
		[LORBERIA.TaskDebugString( "Player.StateTask_ExitAreaHurrah()" )]
		private bool StateTask_ExitAreaHurrah( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// tParam carries the isC3PO flag given to ControlExitArea.
				bool isC3PO = false;
				if( tParam != null ){
					isC3PO = (bool)tParam ;
				}

				// The first call plays the hurrah. It starts the exit animation only on the first
				// Background in the current scene block that has an Animator, then stops looking.
				if( nExecNum == 1 ){
					// Hurrah 演出
					m_animationController.PlayHurrah() ;
					// アニメーションのイベントを受け取らないようにする
					m_animationController.SetLock( true ) ;

					LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer() ;
					LORBERIA.SceneBlock sceneBlock = levelPlayer.GetCurrentSceneBlock() ;
					// Without a current scene block the task removes itself without queuing the
					// wait state.
					if( sceneBlock == null ){
						return true ;
					}

					// シーンブロック内のBackground背景を取得
					Background[] bgs = sceneBlock.GetComponentsInChildren<Background>() ;
					foreach( Background bg in bgs ){
						Animator animator = bg.GetComponentInChildren<Animator>() ;
						if( animator == null ){
							continue ;
						}

						if( isC3PO ){
							animator.Play( "exit_area_C3PO" ) ;
						} else {
							animator.Play( "exit_area" ) ;
						}
						break ;
					}

					return false ;

				}

				// ディレイ
				const float DELAY_HURRAH_SEC = 1.0f ;
				// One second after the hurrah, the player's exit animation plays and the wait
				// state takes the same parameter.
				if( fExecSec < DELAY_HURRAH_SEC ){
					return false ;
				}

				((Player3DAnimationController)m_animationController).PlayExitArea() ;

				// 退室待ちタスクを追加
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, StateTask_ExitAreaWait, tParam ) ;
				return true ;
			}
		}
		/// <summary>
		/// タスク：退室
		/// </summary>
		/// <param name="tThis">This</param>
		/// <param name="nExecNum">タスク呼び出し回数</param>
		/// <param name="fExecSec">タスクの開始からの時間(秒)</param>
		/// <param name="tParam">パラメータ</param>
		/// <returns>被実行中フラグ（戻り値がtrueの場合は、タスク削除）</returns>
		[LORBERIA.TaskDebugString( "Player.StateTask_ExitArea()" )]
		private bool StateTask_ExitArea( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				bool isC3PO = false;
				if( tParam != null ){
					isC3PO = (bool)tParam ;
				}

				// Same background handling as the hurrah variant, except the player's exit
				// animation starts at once. The second call moves on to the wait state.
				if( nExecNum == 1 ){
					LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer() ;
					LORBERIA.SceneBlock sceneBlock = levelPlayer.GetCurrentSceneBlock() ;
					if( sceneBlock == null ){
						return true ;
					}

					// シーンブロック内のBackground背景を取得
					Background[] bgs = sceneBlock.GetComponentsInChildren<Background>() ;
					foreach( Background bg in bgs ){
						Animator animator = bg.GetComponentInChildren<Animator>() ;
						if( animator == null ){
							continue ;
						}

						if( isC3PO ){
							animator.Play( "exit_area_C3PO" ) ;
						} else {
							animator.Play( "exit_area" ) ;
						}
						break ;
					}

					// Playerの遷移演出
					((Player3DAnimationController)m_animationController).PlayExitArea() ;
					// アニメーションのイベントを受け取らないようにする
					m_animationController.SetLock( true ) ;

					return false ;
				}

				// 退室待ちタスクを追加
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, StateTask_ExitAreaWait, tParam ) ;
				return true ;
			}
		}
		/// <summary>
		/// タスク：退室待ち
		/// </summary>
		/// <param name="tThis">This</param>
		/// <param name="nExecNum">タスク呼び出し回数</param>
		/// <param name="fExecSec">タスクの開始からの時間(秒)</param>
		/// <param name="tParam">パラメータ</param>
		/// <returns>被実行中フラグ（戻り値がtrueの場合は、タスク削除）</returns>
		[LORBERIA.TaskDebugString( "Player.StateTask_ExitAreaWait()" )]
		private bool StateTask_ExitAreaWait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				bool isC3PO = false;
				if( tParam != null ){
					isC3PO = (bool)tParam ;
				}

				Background[] bgs = null ;
				// The first call stores the scene block's Background components in local data for
				// the later calls.
				if( nExecNum == 1 ){
					LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer() ;
					LORBERIA.SceneBlock sceneBlock = levelPlayer.GetCurrentSceneBlock() ;
					if( sceneBlock == null ){
						return true ;
					}

					// シーンブロック内のBackground背景を取得
					bgs = sceneBlock.GetComponentsInChildren<Background>() ;
					// アニメーションのイベントを受け取らないようにする
					m_animationController.SetLock( true ) ;

					// Local用の配列に退避
					m_taskManager.SetLocalData( tThis, bgs ) ;

					return false ;
				}

				System.Object localData = m_taskManager.GetLocalData( tThis ) ;
				// No stored backgrounds, as after a failed first call, ends the task.
				if( localData == null ){
					return true ;
				}

				bgs = (Background[])localData ;

				// Keeps waiting until every background's Animator has reached normalizedTime 1 on
				// layer 0, that is, played through once.
				foreach( Background bg in bgs ){
					Animator animator = bg.GetComponentInChildren<Animator>() ;
					if( animator == null ){
						continue ;
					}

					AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo( 0 ) ;
					if( stateInfo.normalizedTime < 1.0f ){
						return false ;
					}
				}

				GameObject targetPointObj = null ;
				// ターゲットポイントを探して位置を決める
				foreach( Background bg in bgs ){
					GameObject bgPivotObj = bg.GetUnitPivotObject() ;
					Transform targetPointTransform = bgPivotObj.transform.FindChild( "[TargetPoint]" ) ;
					if( targetPointTransform == null ){
						continue ;
					}
					targetPointObj = targetPointTransform.gameObject ;
				}
				if( targetPointObj != null ){
					if( isC3PO ){
						// With isC3PO set, an EVENT_HEAL1 item is created at the destination
						// before the move.
						Item.CreateItem( ContraType.ITEM_TYPE.EVENT_HEAL1, targetPointObj.transform.position ) ;
					}

					// ステートタスクを追加
					m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, StateTask_ExitAreaMove, targetPointObj.transform.position ) ;
				} else {
					// Without a destination no move is queued and the clearing flag is dropped.
					m_isClear = false ;
				}
			}

			return true ;
		}
		/// <summary>
		/// タスク：移動
		/// </summary>
		/// <param name="tThis">This</param>
		/// <param name="nExecNum">タスク呼び出し回数</param>
		/// <param name="fExecSec">タスクの開始からの時間(秒)</param>
		/// <param name="tParam">パラメータ</param>
		/// <returns>被実行中フラグ（戻り値がtrueの場合は、タスク削除）</returns>
		[LORBERIA.TaskDebugString( "Player.StateTask_ExitAreaMove()" )]
		private bool StateTask_ExitAreaMove( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				const string ParamPropertyStartPosKey = "start_pos" ;
				const string ParamPropertyStartFadeFlglKey = "start_fade_flag" ;

				// 初回呼び出し
				if( nExecNum == 1 ){
					// The first call records the start position in a dictionary stored as local
					// data; a second key marks when the fade has begun.
					Dictionary<string, System.Object> work = new Dictionary<string, System.Object>() ;
					work.Add( ParamPropertyStartPosKey, this.transform.position ) ;
					m_taskManager.SetLocalData( tThis, work ) ;
				}

				if( tParam == null ){
					return true ;
				}

				Dictionary<string, System.Object> currentData = (Dictionary<string, System.Object>)m_taskManager.GetLocalData( tThis ) ;

				Vector3 startPos = (Vector3)currentData[ ParamPropertyStartPosKey ] ;

				// シーン移動によりカメラが使用できないので、ここで調整
				Vector3 endPos = (Vector3)tParam ;
				// Only x and y come from the target; the player's own z is kept.
				endPos.Set( endPos.x, endPos.y, startPos.z ) ;

				float easeWaitSec = 0.7f ;
				// Movement is linear over 0.7 s; at fExecSec 0.35 the player is halfway.
				float localSec = fExecSec / easeWaitSec  ;
				if( 1.0f <= localSec ){
					// At the end the player snaps to the target and the clearing flag is dropped.
					this.transform.position = endPos ;

					m_isClear = false ;
					return true ;
				}

				// フィルター稼働していないなら起動する
				if( 0.7f <= localSec && !currentData.ContainsKey( ParamPropertyStartFadeFlglKey ) ){
					// The fade starts once, at 70% progress, and lasts the remaining time: at 0.7
					// that is 0.7 × 0.3 = 0.21 s.
					ScreenFade.FadeOut( easeWaitSec * ( 1.0f - localSec ) ) ;
					currentData.Add( ParamPropertyStartFadeFlglKey, true ) ;
				}

				// イーズ移動
				Vector3 moveOffset = ( endPos - startPos ) * localSec ;
				this.transform.position = startPos + moveOffset ;

				return false ;
			}
		}
		// タスク：バリア
		[LORBERIA.TaskDebugString( "Player.Task_Barrier()" )]
		private bool Task_Barrier( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// 点滅演出
			const float BARRIER_END_WAIT_SEC = 3.0f ;
			// On the first call, collision goes off and a 3 s blink effect starts with 0.08 as its
			// interval argument; collision comes back after 3 s.
			if( nExecNum <= 1 ){
				m_charaStatus.mainBody.SetCollisionEnable( false ) ;
				SystemEffect.StartBlinkEffect( this.gameObject, BARRIER_END_WAIT_SEC, 0.08f ) ;
			}
			if( fExecSec < BARRIER_END_WAIT_SEC ){
				return false ;
			}
			m_charaStatus.mainBody.SetCollisionEnable( true ) ;

			return true ;
		}
		// タスク：バリア(エフェクト無し)
		[LORBERIA.TaskDebugString( "Player.Task_BarrierNoEffect()" )]
		private bool Task_BarrierNoEffect( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// 無敵時間
			float BARRIER_END_WAIT_SEC = 0.2f ;
			// The default is 0.2 s unless a float parameter is given, as the throw passes 1.0.
			if( tParam != null ){
				BARRIER_END_WAIT_SEC = (float)tParam ;
			}
			if( nExecNum == 1 ){
				m_charaStatus.mainBody.SetCollisionEnable( false ) ;
			}
			if( fExecSec < BARRIER_END_WAIT_SEC ){
				return false ;
			}
			m_charaStatus.mainBody.SetCollisionEnable( true ) ;

			return true ;
		}
		// タスク：落下
		[LORBERIA.TaskDebugString( "Player.Task_FalloutCheck()" )]
		private bool Task_FalloutCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			bool isFallout = false ;

			LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer() ;
			LORBERIA.SceneBlock sceneBlock = levelPlayer.GetCurrentSceneBlock() ;
			// A fall-out is the player's y dropping more than 1 below the scene block rect's yMin;
			// with yMin 0 that means y < -1.
			Rect rect = sceneBlock.GetRect() ;
			// 一定深さまで落ちた場合は落下
			if( this.transform.position.y < rect.yMin - 1.0f ) {
				isFallout = true ;
			}

			// 落下していない場合は終了
			if( !isFallout ) {
				return false ;
			}

			// 落下ダメージ
			const int FALLOUT_DAMAGE = 1 ;
			// Above 1 HP, the player is warped back to the recovery point, takes 1 damage without
			// the damage motion, and the check keeps running.
			if( FALLOUT_DAMAGE < m_charaStatus.mainBody.GetHitPoint() ) {
				// 落下位置を強制的に戻す
				this.transform.position = m_playerStatus.falloutRecoverPoint ;
				// 共通ダメージ処理
				this.ExecuteDamage( 1, false ) ;
			} else {
				// HPが1の場合はゲームオーバー
				// UI更新
				m_gameUI.life.SetInteger( "life", 0 ) ;

				// ダメージタスクを削除
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;

				// 死亡タスクの追加
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, StateTask_Dead );
				// At 1 HP or less, the life display is set to 0, death is queued directly, and
				// this check removes itself.
				return true ;
			}
			return false ;
		}
		// タスク：制限時間オーバー
		[LORBERIA.TaskDebugString( "Player.Task_TimeupCheck()" )]
		private bool Task_TimeupCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			lock( this ){
				// 着地してない場合は何もしない
				if( !m_playerStatus.isGround ){
					return false ;
				}

				// 無敵中は除外
				if( m_charaStatus.mainBody.IsInvincible() ){
					return false ;
				}

				// タイマーが無い場合は何もしない
				if( m_system.gameTimer == null ){
					// With no game timer, the check removes itself for good.
					return true ;
				}

				// 制限時間オーバーを検知
				if( !m_system.gameTimer.IsTimeLimit() ){
					return false ;
				}

				// ダメージタスクを削除
				m_taskManager.RemoveCategory( (uint)Player.TASK_TYPE.STATE ) ;
				// 制限時間オーバー死亡タスクを追加
				m_taskManager.AddNext( (uint)Player.TASK_TYPE.STATE, StateTask_Timeup );
			}

			// After time-up is detected, STATE is replaced by the time-up state and this check
			// ends.
			return true ;
		}
		// タスク：一定時間待つ
		private bool Task_Wait( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// The parameter must be a boxed float; the task ends once that many seconds have
			// passed since it started.
			float waitSec = (float)tParam ;
			if( fExecSec < waitSec ){
				return false ;
			}
			return true ;
		}
		// タスク：入力の初期化
		private bool Task_InitInput( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Column 0 is this cycle's input and column 1 the previous cycle's. Each run copies
			// current to previous and clears current, so Task_Input entries must refill column 0.
			for( int i = 0, num = m_inputControl.GetLength( 0 ); i < num; i++ ){
				m_inputControl[i, 1] = m_inputControl[i, 0] ;
				m_inputControl[i, 0] = false ;
			}

			// 自動射撃の設定
			{
				PlayData playData = ContraGameEngine.GetCommonWork().PlayData ;
				// 手動ショットモードでなければ自動で射撃する
				if( !playData.isManualShotMode ) {
					// Unless manual-shot mode is on, ATTACK counts as held every cycle, which
					// makes firing automatic.
					m_inputControl[(int)Player.CONTROL_TYPE.ATTACK, 0] = true ;
				}
			}

			return false ;
		}
		// タスク：入力
		private bool Task_Input( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// The boxed CONTROL_TYPE is unboxed through int, its underlying type. Returning true
			// makes each input entry apply once.
			Player.CONTROL_TYPE controlType = (Player.CONTROL_TYPE)(int)tParam ;
			m_inputControl[(int)controlType, 0] = true ;
			return true ;
		}
		/// <summary>
		/// タスク：アニメーションの切り替え
		/// </summary>
		/// <param name="tThis">This</param>
		/// <param name="nExecNum">タスク呼び出し回数</param>
		/// <param name="fExecSec">タスクの開始からの時間(秒)</param>
		/// <param name="tParam">パラメータ</param>
		/// <returns>被実行中フラグ（戻り値がtrueの場合は、タスク削除）</returns>
		[LORBERIA.TaskDebugString( "Player.Task_ChangeAnimation()" )]
		private bool Task_ChangeAnimation( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// アニメーションを変更する
			if( !this.IsInput( Player.CONTROL_TYPE.LEFT ) && !this.IsInput( Player.CONTROL_TYPE.RIGHT ) && m_playerStatus.isGround ){
				// When grounded and idle the stop state is set, then the animation is updated on
				// every cycle.
				m_animationController.SetStateStop() ;
			}

			// アニメーションを変更する
			m_animationController.ChangeAnimation() ;

			return false ;
		}
		/// <summary>
		/// タスク：攻撃
		/// </summary>
		/// <param name="tThis">This</param>
		/// <param name="nExecNum">タスク呼び出し回数</param>
		/// <param name="fExecSec">タスクの開始からの時間(秒)</param>
		/// <param name="tParam">パラメータ</param>
		private bool Task_Attack( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// tParam is the BULLET_TYPE that ExecuteAttack boxes when queuing this task.
			ContraType.BULLET_TYPE bulletType = (ContraType.BULLET_TYPE)(int)tParam ;

			// 弾の生成
			Vector3 firePoint = m_playerStatus.bulletFirePoint.transform.position ;
			Bullet bullet = Bullet.CreateBullet( this, bulletType, firePoint, m_playerStatus.weaponPow ) ;
			// If no bullet is created, the shot is skipped and the sequence continues.
			if( bullet == null ){
				return true ;
			}
			// 弾の命中エフェクトを無効化
			bullet.SetNoHitEffectEnable( true ) ;

			// Sniping弾を利用するのでターゲット位置をゲーム背景に入る二次元弾に変換しておく
			Info3D info3D = GetInfo3D() ;
			Rect playerAreaRect = info3D.GetPlayerAreaRect() ;
			Rect backgroundWallAreaRect = info3D.GetBackgroundWallAreaRect() ;
			// 弾のポジションとCorePointと呼ばれるコリジョンの中心位置の差分を引く
			Vector3 offsetFirePos = bullet.GetBulletCorePointObject().transform.position - bullet.transform.position ;
			// The offset between the bullet's core point and its own position has x and y swapped
			// before being subtracted from the target.
			offsetFirePos.Set( offsetFirePos.y, offsetFirePos.x, offsetFirePos.z ) ;

			Vector3 targetPos = m_playerStatus.attackTargetPoint.transform.position - offsetFirePos;
			// 位置を0-1の範囲に数値を丸める
			float offsetX = ( targetPos.x - playerAreaRect.xMin ) / playerAreaRect.size.x ;
			// The target is turned into a 0–1 fraction of the player area and placed at the same
			// fraction of the background wall area. Player xMin 0 and width 10 with target x 2.5
			// gives 0.25; wall xMin 4 and width 2 then gives 4.5.
			float offsetY = ( targetPos.y - playerAreaRect.yMin ) / playerAreaRect.size.y ;
			// 0-1の範囲数値にさっきのWidth,Heightを代入する
			float adjustPosX = backgroundWallAreaRect.xMin + backgroundWallAreaRect.size.x * offsetX ;
			float adjustPosY = backgroundWallAreaRect.yMin + backgroundWallAreaRect.size.y * offsetY ;
			// z is 0 in the converted point handed to Sniping.
			Vector3 screenPos = new Vector3( adjustPosX, adjustPosY, 0.0f ) ;
			// 変換した二次元座標を使ってSniping弾をセットする
			bullet.Sniping( screenPos ) ;

			return true ;
		}
		// タスク：攻撃開始時の処理
		[LORBERIA.TaskDebugString( "Player.Task_AttackStart()" )]
		private bool Task_AttackStart( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// In the air the attack pose is left alone, matching ExecuteAttack.
			if( !m_playerStatus.isGround ){
				return true ;
			}
			// 攻撃に体勢を変える
			m_animationController.SetStateAttack( true ) ;
			return true ;
		}
		// タスク：攻撃終了時の処理
		[LORBERIA.TaskDebugString( "Player.Task_AttackEnd()" )]
		private bool Task_AttackEnd( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// 攻撃後はアニメーション終了まで攻撃体勢を解除
			m_animationController.SetStateAttack( false ) ;
			return true ;
		}
		// タスク:無敵
		private bool Task_Invincible( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Waits until the main body exists.
			if( m_charaStatus.mainBody == null ){
				return false ;
			}

			// 無敵 ON/OFF
			bool enable = (bool)tParam ;

			// 表示を消す
			m_charaStatus.mainBody.gameObject.SetActive( !enable ) ;

			// 無敵の設定
			m_charaStatus.mainBody.SetInvincible( enable ) ;

			// Turning invincibility off hides nothing and ends the task. Turning it on keeps the
			// task running, reapplying the hidden body and invincible flag every cycle until
			// SetInvincible replaces it.
			if( !enable ){
				return true ;
			}

			return false ;
		}
		// タスク:停止
		private bool Task_Stop( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Runs until removed, holding the body still.
			base.GetComponent<Rigidbody2D>().velocity = Vector3.zero ;
			return false ;
		}
		// タスク:影配置
		private bool Task_UpdateShadow( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			Vector3 worldShadowPos = Vector3.zero ;
			// The shadow is shown and moved to GetShadowPos's position when one is found, and
			// hidden otherwise.
			bool isFound = this.GetShadowPos( ref worldShadowPos ) ;
			if( isFound ){
				// 表示されていない場合に表示する
				if( !m_shadow.activeSelf ){
					m_shadow.SetActive( true ) ;
				}
				// 座標更新
				m_shadow.transform.position = worldShadowPos ;
			} else {
				if( m_shadow.activeSelf ){
					// 非表示へ
					m_shadow.SetActive( false );
				}
			}

			return false ;
		}
		/// <summary>
		/// タスク：移動【Fixed呼び出しVerion】
		/// </summary>
		/// <param name="tThis">This</param>
		/// <param name="nExecNum">タスク呼び出し回数</param>
		/// <param name="fExecSec">タスクの開始からの時間(秒)</param>
		/// <param name="tParam">パラメータ</param>
		/// <returns>被実行中フラグ（戻り値がtrueの場合は、タスク削除）</returns>
		[LORBERIA.TaskDebugString( "Player.FixedTask_Move()" )]
		private bool FixedTask_Move( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			Vector2 moveVec = Vector2.zero ;
			// Only the x of the body velocity is replaced, so gravity and jumps keep their
			// vertical speed.
			if( tParam != null && tParam is Vector2 ){
				moveVec = (Vector2)tParam ;
			}

			// 移動ベクトルを
			base.GetComponent<Rigidbody2D>().velocity = new Vector2( moveVec.x, base.GetComponent<Rigidbody2D>().velocity.y ) ;
			// 疑似3Dでも向きは変更する
			this.ChangeCharacterDir( moveVec, true ) ;
			// One-shot: the state tasks re-add it every cycle. A zero vector also goes to
			// ChangeCharacterDir.
			return true ;
		}
		private bool FixedTask_Jump( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Applies a single upward force of jumpPow and then ends.
			float jumpPow = (float)tParam ;
			base.GetComponent<Rigidbody2D>().AddForce( Vector2.up * jumpPow ) ;
			return true ;
		}
		// 移動を停止させる
		private bool FixedTask_StopMove( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Zeroes horizontal velocity and keeps y; never ends by itself.
			Vector2 speed = base.GetComponent<Rigidbody2D>().velocity ;
			speed.Set( 0.0f, base.GetComponent<Rigidbody2D>().velocity.y ) ;
			base.GetComponent<Rigidbody2D>().velocity = speed ;
			return false ;
		}

		private bool GlobalTask_CameraUpdate( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam ){
			// Calls UpdateSystem on the camera controller when one exists and returns true either
			// way.
			if( m_cameraController == null ){
				return true ;
			}

			m_cameraController.UpdateSystem() ;
			return true ;
		}
	}
}
