/*
 * An enemy that stays hidden below its spot until told to rise, throws grenades at the ground
 * under the player, and sinks back or dies with a sinking motion. Outside callers drive it.
 * ControlEntry and ControlHide queue an optional delay and a rise or sink on the SYSTEM category,
 * and ControlBomb queues the bombing state there. Each throw and its reload wait run on the ATTACK
 * category. IsMotion reports SYSTEM as busy, which blocks new commands, and once dead
 * Task_DieCheck replaces every task with the sinking death state that destroys the unit.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using LORBERIA;


namespace Contra
{
	/// <summary>
	/// パイロットATST.
	/// </summary>
	public class PilotATST : Enemy
	{
		/// <summary>
		/// エンター場所.
		/// </summary>
		public enum ENTER_FROM_BACKGROUND_TYPE
		{
			SQUAT,	//!< しゃがみ穴.
			STAND	//!< 立ち穴.
		}

		/// <summary>
		/// タスクタイプ.
		/// </summary>
		private enum TASK_TYPE
		{
			INITIALIZE,		// 初期化.
			SYSTEM,			// システム.
			STATE,			// ステート実績制御.
			SET_AIR,		// エアフラグ更新.
			MOVE,			// 移動モード.
			ATTACK,			// 攻撃判定.
			DIE_CHECK,		// 死亡判定.
			NON_STATE_CHECK,// ステート無しチェック.
			CHANGE_ANIM,	// アニメーション.
			RUN_ERROR_CHECK,// 走破エラー判定.
			MAX_NUM,		// タイプ数.
		};

		// ===========================================================
		[System.Serializable]
		public class StatusData
		{
			// 攻撃.
			public GameObject pivotBulletFirePoint = null;		//!< 弾を撃ち出すエフェクトの位置.

			// 方向.
			public Vector3 characterDir = Vector3.right;
			// 隠れているか(一人の時に起動しちゃうので.
			public bool isHide = true;

			// 射程関連.
			public float shootRangeMin = 2.0f;
			/// <summary>
			/// Grenades are thrown only while the player is strictly farther than shootRangeMin and
			/// nearer than shootRangeMax, and only while this unit is on screen.
			/// </summary>
			public float shootRangeMax = 20.0f;
			/// <summary>
			/// Local Y distance covered by the rise, the sink and the death motion.
			/// </summary>
			public float entryDistance = 1.0f;
		};

		// ===========================================================

		[SerializeField]
		protected StatusData m_enemyStatus = new StatusData();

		// アニメーションコントローラー.
		private Animator m_animationController = null;

		// タスクマネージャ.
		private TaskManager m_taskManager = new TaskManager( (int)TASK_TYPE.MAX_NUM, 50 );

		// Use this for initialization.
		protected override void Awake ()
		{
			// 地面を無視して高さを決定
			m_setGroundPos = false;

			base.Awake();
		}

		// Use this for initialization
		protected override void Start ()
		{
			base.Start();

			// ステート初期化.
			m_taskManager.Add((int)TASK_TYPE.INITIALIZE,		Task_Initialize);
		}
		
		// Update is called once per frame
		protected override void Update ()
		{
			base.Update();

			if( !m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE) )
			{
				m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
				return;
			}

			if( true == IsPause() ){
				return;
			}

			// After initialization, every category from SYSTEM onward runs in enum order each
			// frame, so DIE_CHECK runs after that frame's SYSTEM and ATTACK work.
			for( int i = (int)TASK_TYPE.SYSTEM; i < (int)TASK_TYPE.MAX_NUM; i++ )
			{
				m_taskManager.Execute(i);
			}
		}

		/// <summary>
		/// 爆弾攻撃制御.
		/// </summary>
		public virtual void ControlBomb(int attackNum = 1)
		{
			// モーション中は実行しない.
			if( IsMotion() || m_enemyStatus.isHide || IsDead() ||
				m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead) ){
				return;
			}

			// 他の登場モードがあれば解除.
			m_taskManager.RemoveCategory( (int)TASK_TYPE.ATTACK );
			// Both command categories are cleared so bombing starts with no leftover throw or
			// reload wait; attackNum travels as the task parameter.
			m_taskManager.RemoveCategory( (int)TASK_TYPE.SYSTEM );

			// 攻撃モードに移行.
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, StateTask_AttackBomb, attackNum);
		}
		
		/// <summary>
		/// 登場制御.
		/// </summary>
		public virtual void ControlEntry(float time, float dilayTime = 0.0f)
		{
			// モーション中は実行しない.
			if( IsMotion() || IsDead() ||
				m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead) ){
				return;
			}

			// 他の登場モードがあれば解除.
			m_taskManager.RemoveCategory( (int)TASK_TYPE.ATTACK );
			// The delay wait and then the rise over time seconds are both added to SYSTEM, in that
			// order.
			m_taskManager.RemoveCategory( (int)TASK_TYPE.SYSTEM );

			// 遅延時間.
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Wait, dilayTime);

			// 歩行モードに移行.
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, StateTask_Entry, time);

		}

		/// <summary>
		/// 退場処理.
		/// </summary>
		public virtual void ControlHide(float time, float dilayTime = 0.0f)
		{
			// モーション中は実行しない.
			if( IsMotion() || IsDead() ||
				m_taskManager.IsTaskType((int)TASK_TYPE.STATE, StateTask_Dead) ){
				return;
			}

			// 他の登場モードがあれば解除.
			m_taskManager.RemoveCategory( (int)TASK_TYPE.ATTACK );
			// Same sequence as ControlEntry, with the sink in place of the rise.
			m_taskManager.RemoveCategory( (int)TASK_TYPE.SYSTEM );

			// 遅延時間.
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Wait, dilayTime);

			// 歩行モードに移行.
			m_taskManager.Add((int)TASK_TYPE.SYSTEM, StateTask_Hide, time);
		}

		/// <summary>
		/// 方向制御.
		/// </summary>
		public virtual void ControlDir(Vector3 parentDir, Vector3 characterDir)
		{
			// A parent facing negative X mirrors the requested direction, so Vector3.right becomes
			// left.
			if( parentDir.x < 0.0f ){
				characterDir = -characterDir;
			}

			ChangeCharacterDir(characterDir);
		}

		/// <summary>
		/// プレイヤーを向きます.
		/// </summary>
		/// <param name="parentDir">Parent dir.</param>
		public virtual void ControlDirPlayer(Vector3 parentDir)
		{
			// とりあえずプレイヤー位置.
			Player player = ContraGameEngine.GetCommonWork().Player;
			Vector3 posDiff = player.transform.position - this.transform.position;
			// A player exactly level in X counts as being to the left.
			Vector3 characterDir = (0.0 < posDiff.x)? Vector3.right : Vector3.left;

			if( parentDir.x < 0.0f ){
				characterDir = -characterDir;
			}
			
			// 向き情報から設定.
			ChangeCharacterDir(characterDir);
		}

		/// <summary>
		/// [Event]ターゲットが有効かどうか.
		/// </summary>
		public override bool IsTargetEnable()
		{
			if( base.IsTargetEnable() == false ){
				return false;
			}

			// isHide starts true, so the unit can't be targeted, and ControlBomb is refused, until
			// an entry completes.
			if( m_enemyStatus.isHide == true ){
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// [Event]動作中かどうか
		/// とりあえずメインタスクの状態で見ます.
		/// </summary>
		public override bool IsMotion()
		{
			// ControlBomb, ControlEntry and ControlHide all refuse to run while this is true.
			return !m_taskManager.IsEmpty((int)TASK_TYPE.SYSTEM);
		}
	
		/// <summary>
		/// 攻撃を行う.
		/// </summary>
		private void ExecuteAttack(Vector3 targetPos, float attackReloadRatio = 1.0f)
		{
			// 処理.
			Bullet.Status pStatus = Bullet.GetStatus(ContraType.BULLET_TYPE.ENEMY_GRENADE, 0);		// レベルゼロで決めうち.
			// The reload wait is the level-0 grenade reload divided by attackReloadRatio; a reload
			// of 3 with a ratio of 3 gives a 1 second wait. StateTask_AttackBomb passes its
			// original attack count here.
			float weaponReload = pStatus.reload / attackReloadRatio;
			// The throw is queued on ATTACK ahead of the wait, and StateTask_AttackBomb holds off
			// while ATTACK is not empty.
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_AttackBomb, targetPos);
			m_taskManager.Add((int)TASK_TYPE.ATTACK, Task_Wait, weaponReload );

		}

		private bool IsAttackScreenArea()
		{
			// カメラエリア外は攻撃できない.
			Camera pGameCamera = ContraGameEngine.GetInstance().GetGameCamera();
			Vector3 viewPos = pGameCamera.WorldToViewportPoint( this.transform.position );
			// Only the middle 80 percent of the screen width and the full height, with exclusive
			// bounds, allow attacks, so a unit near either side edge holds fire.
			if( ( 0.1f < viewPos.x && viewPos.x < 0.9f ) &&
			    ( 0.0f < viewPos.y && viewPos.y < 1.0f ) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 攻撃有効距離内.
		/// </summary>
		/// <returns><c>true</c> if this instance is attack enable distance; otherwise, <c>false</c>.</returns>
		private bool IsAttackEnableDistance( float distanceRatio = 1.0f)
		{
			if( IsAttackScreenArea() == false ){
				return false;
			}

			// 攻撃できる距離.
			Player player = ContraGameEngine.GetCommonWork().Player;
			Vector3 targetPos = player.transform.position;

			// プレイヤーと距離を測ろう.
			// 球状で算出してもいいけど、今回は平面での距離としてみる.
			float distance = Math2D.Magnitude(targetPos, transform.position);
			// Both bounds are exclusive. With the defaults 2 and 20 and a ratio of 1, a distance
			// of 10 passes, while 2 and 20 do not.
			if( m_enemyStatus.shootRangeMin < distance && distance < (m_enemyStatus.shootRangeMax * distanceRatio) ){
				return true;
			}

			return false;
		}

		/// <summary>
		/// [Task]初期化.
		/// </summary>
		private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 後ほどリソース読み込みを行うので、タスク追加.
			Player player = ContraGameEngine.GetCommonWork().Player;
			// Initialization retries every frame until the player exists and reports itself
			// initialized.
			if( player == null || !player.IsInitialized())
			{
				return false;
			}

			// 必要なコンポーネント設置.
			SetupComponent();

			GameObject pAnimationBody = GetUnitGraphics2DObject();
			m_animationController = pAnimationBody.GetComponent<Animator>();

			// とりあえず打ち出し位置を取ってきます.
			GameObject pPivotBody = GetUnitPivotObject();
			if( pPivotBody != null ){
				// The fire point is looked up by name under the pivot object; if it is not found,
				// pivotBulletFirePoint keeps its serialized value.
				Transform bulletPoint = pPivotBody.transform.FindChild("[BulletFirePoint]");
				if( bulletPoint != null ){
					m_enemyStatus.pivotBulletFirePoint = bulletPoint.gameObject;
				}
			}

			// 敵(後ろから来る敵)の場合には前に依存した座標にしないと後ろに行くので.
			SetDeadPositionFront(false);

			// とりあえず重力を切っておきます.
			Rigidbody2D pBody = GetComponent<Rigidbody2D>();
			// The rigidbody is made kinematic so gravity doesn't act on it, and position changes
			// come from the state tasks' local position writes.
			pBody.isKinematic = true;

			// 当たり判定を全て切っておく.
			SetAllCollisionEnable(false);

			// ダメージ計算.
			m_taskManager.Add((int)TASK_TYPE.DIE_CHECK,				Task_DieCheck);			// 死亡チェック.

			// 初期化処理終了を設定.
			InitializeFinished();

			// Only the death check is queued here. The unit then stays hidden, with collisions
			// off, until a Control method queues work.
			return true;
		}

		/// <summary>
		/// [State]登場処理.
		/// </summary>
		private bool StateTask_Entry( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 時間を読み込み.
			float time = 0.0f;
			if( tParam != null )
			{
				// time is the rise duration in seconds, passed from ControlEntry as a boxed float.
				time = (float)tParam;
			}

			// 初回動作の場合には、初期の位置を保存.
			if( nExecNum == 1 )
			{
				// 操作開始地点を保存.
				m_taskManager.SetLocalData(tThis, this.transform.localPosition);

				// 登場モーション開始.
				m_animationController.Play("e04_driver_02_appear");
			}

			// 入場位置.
			Vector3 basePos = (Vector3)m_taskManager.GetLocalData(tThis);
			// The position saved on the first run is the start, and the target is entryDistance
			// higher in local Y.
			Vector3 aftPos = new Vector3( basePos.x, basePos.y + m_enemyStatus.entryDistance, basePos.z );

			// 0<fがだめなのは本当は入っちゃいけない.
			float t = fExecSec / time;
			// Once t reaches 1 the unit snaps exactly to the target, becomes targetable, gets its
			// collisions back, and the task ends.
			if( 1.0f <= t )
			{
				this.transform.localPosition = aftPos;

				// 隠れ状態を更新.
				m_enemyStatus.isHide = false;

				// 当たり判定取得.
				SetAllCollisionEnable(true);

				// 終了処理.
				return true;
			}

			// 挙動を曲線にします.
			float rad = Math2D.R_PI_H * t;
			float ratio = Mathf.Sin(rad);

			// Between the start and the end, the offset follows sin(R_PI_H × t) instead of moving
			// at constant speed.
			this.transform.localPosition = basePos + (aftPos-basePos)*ratio;

			return false;
		}

		// ===========================================================

		/// <summary>
		/// [Task] 退場処理.
		/// </summary>
		private bool StateTask_Hide( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 時間を読み込み.
			float time = 0.0f;
			if( tParam != null )
			{
				time = (float)tParam;
			}

			// 初回動作の場合には、初期の位置を保存.
			if( nExecNum == 1 )
			{
				// 操作開始地点を保存.
				m_taskManager.SetLocalData(tThis, this.transform.localPosition);

				// 当たり判定を破棄する.
				SetAllCollisionEnable(false);

				// 登場モーション開始.
				m_animationController.Play("e04_driver_02_appear");
			}

			// 入場位置.
			Vector3 basePos = (Vector3)m_taskManager.GetLocalData(tThis);
			// Hiding mirrors the entry: the target is entryDistance lower, and collisions were
			// already switched off on the first run.
			Vector3 aftPos = new Vector3( basePos.x, basePos.y - m_enemyStatus.entryDistance, basePos.z );

			// 0<fがだめなのは本当は入っちゃいけない.
			float t = fExecSec / time;
			if( 1.0f <= t )
			{
				this.transform.localPosition = aftPos;

				// 隠れ状態を更新.
				m_enemyStatus.isHide = true;

				// 終了処理.
				return true;
			}

			// 挙動を曲線にします.
			float rad = Math2D.R_PI_H * (1.0f - t);
			// The curve is the entry curve mirrored in time. At t ≥ 1 isHide becomes true again,
			// which blocks targeting and bombing.
			float ratio = 1.0f - Mathf.Sin(rad);

			this.transform.localPosition = basePos + (aftPos-basePos)*ratio;

			return false;
		}

		/// <summary>
		/// [State]爆弾攻撃.
		/// </summary>
		private bool StateTask_AttackBomb( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 攻撃するか.
			int attackNum = 1;
			if( tParam != null ){
				// tParam is the boxed int from ControlBomb. It is copied into local data on the
				// first run and counted down there.
				attackNum = (int)tParam;
			}

			// 初回動作の場合には、初期の位置を保存.
			if( nExecNum == 1 )
			{
				// 攻撃モーション開始.
				if( m_animationController != null ){
					m_animationController.Play("e04_driver_01_base");
				}

				// ローカル変数に攻撃数を設定しておく.
				m_taskManager.SetLocalData(tThis, attackNum);
			}

			Player pPlayer = ContraGameEngine.GetCommonWork().Player;
			if( pPlayer == null ){
				return false;
			}

			// 攻撃タイミング待ち.
			if( m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK) == false ){
				// While a throw or its reload wait is still on ATTACK, this state only waits.
				return false;
			}

			int nLocalAttackNum = (int)m_taskManager.GetLocalData(tThis);

			// 残り攻撃数に応じた制限時間.
			float stopTime = 5.0f * nLocalAttackNum;

			// 制限時間を超えたら終了.
			if( stopTime < fExecSec ){
				// The limit is 5 seconds per attack still remaining, measured from when this state
				// began. With 3 left it ends after 15 s, but after two throws the limit drops to 5
				// s, so at 6 s elapsed it ends.
				return true;
			}

			// 残り攻撃数があれば攻撃.
			if( 0 < nLocalAttackNum )
			{
				// 攻撃可能な状態でのみ攻撃.
				if( IsAttackEnableDistance() == true &&
					IsAttackEnable() == true )
				{
					// プレイヤーの方向へ攻撃振り向き.
					Vector3 posDiff = pPlayer.transform.position - this.transform.position;
					Vector3 characterDir = (0.0 < posDiff.x)? Vector3.right : Vector3.left;
					ChangeCharacterDir(characterDir);

					// プレイヤーは地に足をつけてないので、地面の座標を探してみる.
					Vector3 groundPos = new Vector3();
					bool isSetGroundPos = pPlayer.GetGroundPosition(ref groundPos);
					if( isSetGroundPos == true )
					{
						// 設置予定のグレネードが他のグレネード攻撃を巻き込んで爆発しない限り.
						if( IsUtility.IsOtherGrenade(groundPos, 1.0f) == false ){
							// The remaining count drops only when a throw is actually queued. That
							// needs range, IsAttackEnable, a ground position under the player and
							// no other grenade within 1 unit of it.
							ExecuteAttack(groundPos, attackNum);
							m_taskManager.SetLocalData(tThis, nLocalAttackNum-1);
						}
					}
				}
				return false;
			}

			// Reached once no attacks remain, which ends the bombing state.
			return true;
		}

		/// <summary>
		/// [State]破壊演出.
		/// </summary>
		private bool StateTask_Dead( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			// 破壊演出時間.
			float waitTime = 0.8f;

			// 初回動作の場合には、初期の位置を保存.
			if( nExecNum == 1 )
			{
				// 操作開始地点を保存.
				m_taskManager.SetLocalData(tThis, this.transform.localPosition);

				// 当たり判定を破棄する.
				SetAllCollisionEnable(false);

				// ダメージモーション開始.
				m_animationController.Play("e04_driver_04_damage");
			}

			// 入場位置.
			Vector3 basePos = (Vector3)m_taskManager.GetLocalData(tThis);
			// Sinks by entryDistance over a fixed 0.8 seconds with the same curve as hiding, then
			// destroys the GameObject.
			Vector3 aftPos = new Vector3( basePos.x, basePos.y - m_enemyStatus.entryDistance, basePos.z );

			float t = fExecSec / waitTime;
			if( 1.0f <= t )
			{
				this.transform.localPosition = aftPos;

				// 隠れ状態を更新.
				m_enemyStatus.isHide = true;

				// 終了処理.
				GameObject.Destroy(gameObject);

				return true;
			}

			// 挙動を曲線にします.
			float rad = Math2D.R_PI_H * (1.0f - t);
			float ratio = 1.0f - Mathf.Sin(rad);

			this.transform.localPosition = basePos + (aftPos-basePos)*ratio;

			return false;
		}

		/// <summary>
		/// [Task] 死亡チェック.
		/// </summary>
		private bool Task_DieCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
		{
			if( IsDead() == false )
			{
				return false;
			}

			// できるのはタスクの削除くらいかな.
			m_taskManager.RemoveAll();
			// RemoveAll also drops this check and any running command. The Control methods look
			// for StateTask_Dead on STATE and refuse further commands while it is there.
			m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_Dead);		// 狂ったように動作を無視して破壊のみやる.

			return true;
		}

		/// <summary>
		/// [Task]Wait処理.
		/// </summary>
		private bool Task_Wait( TaskManager.ID tThis,int nExecNum,float fExecSec, object tParam )
		{
			// tParam must be a boxed float. The wait ends on the first frame whose elapsed time
			// reaches it, so a delay of 0 ends on its first run.
			float time = (float)tParam;

			// 攻撃待機処理終了.
			if( fExecSec < time ){
				return false;
			}

			return true;
		}

		/// <summary>
		/// [Task]爆弾開始攻撃.
		/// </summary>
		private bool Task_AttackBomb( TaskManager.ID tThis,int nExecNum, float fExecSec, object tParam )
		{
			// 処理中止条件.
			Player pPlayer = ContraGameEngine.GetCommonWork().Player;
			// Without a player or a target the throw is dropped and the task ends.
			if( pPlayer == null || tParam == null ){
				return true;
			}

			Vector3 targetPos = (Vector3)tParam;

			// 最初の動作な時点ではまだ投げてはいない.
			if( nExecNum == 1 ){

				// 攻撃モーション開始.
				if( m_animationController != null ){
					m_animationController.Play("e04_driver_03_attack");
				}

				// The first run only starts the throw motion; the grenade leaves once 0.25 seconds
				// have passed.
				return false;
			}

			// 投げるモーションを再生後投げる.
			float stopTime = 0.25f;

			// 取り仕切り時間に満たない場合には処理を続行.
			if( fExecSec < stopTime ){
				return false;
			}

			// モーションに対してのフラグ追加
			object localData = m_taskManager.GetLocalData(tThis);
			// The local data is set to true after the one throw, so frames spent waiting for the
			// motion to end don't throw again.
			if( localData == null ){
				
				Vector3 firePos = m_enemyStatus.pivotBulletFirePoint.transform.position;
				Bullet bullet = Bullet.CreateBullet(this, ContraType.BULLET_TYPE.ENEMY_GRENADE, firePos, 0);
				if( bullet is Grenade ){
					Grenade pGrenade = (Grenade)bullet;

					// 設置位置をグレネードの現在の高さに補正.
					Rect pRect = pGrenade.GetUnitGraphics2DBounds(false);
					// The target is raised by the distance from the grenade sprite's bottom to its
					// center, matching the grenade's center height when its bottom sits on the
					// ground point.
					float adjustY = pRect.center.y - pRect.yMin;
					targetPos.Set( targetPos.x, targetPos.y+adjustY, targetPos.z );

					// 投射にかかる時間(飛距離によって時間確定)
					float time = 0.0f;

					float distance = (targetPos.y - firePos.y);
					// Targets above the fire point get a longer flight: a random 2 to 4 seconds
					// plus the height difference, for example 3 + 1.5 = 4.5 s for a target 1.5
					// higher. Other targets take 1 to 1.5 seconds.
					if( 0.0f < distance ){
						// 指定位置との距離によって飛ぶ時間が伸びる⇒高さも変えたい.
						time = UnityEngine.Random.Range(2.0f, 4.0f) + distance;
					}else{
						time = UnityEngine.Random.Range(1.0f, 1.5f);
					}
					Bullet.Status pStatus = Bullet.GetStatus(ContraType.BULLET_TYPE.ENEMY_GRENADE, 0);	// 仮に0固定.
					pGrenade.Throw(targetPos, time, pStatus.speed);
				
					// 投げてみた.
					ContraGameEngine.GetInstance().GetSoundEngine().Play(SoundDefine.LabelString.CT_SE_ENE_THROW);
				}else{
					// 念のため.
					GameObject.Destroy( bullet.gameObject );
				}

				m_taskManager.SetLocalData(tThis, true);
			}

			// 投げるモーションを再生後投げる.
			AnimatorStateInfo stateInfo = m_animationController.GetCurrentAnimatorStateInfo(0);
			// After the throw the task keeps running until the current motion on layer 0 has
			// played through once, then returns to the base motion.
			if( stateInfo.normalizedTime < 1.0f ){
				return false;
			}

			// モーションリセット.
			m_animationController.Play("e04_driver_01_base");
			return true;
		}

		/// <summary>
		/// [Task]爆弾Wait処理.
		/// </summary>
		private bool Task_AttackEnd( TaskManager.ID tThis,int nExecNum,float fExecSec,object tParam )
		{
			// モーションリセット.
			if( m_animationController != null ){
				// Returns to the base motion and ends on its first run.
				m_animationController.Play("e04_driver_01_base");
			}

			return true;
		}
	}
};
