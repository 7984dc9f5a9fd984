/*
 * Holds the shared state and behaviour of enemy units: hit handling, death bookkeeping, ground
 * tracking, terrain and line-of-fire raycasts, damage-effect slots, item drops and scoring. Start
 * finds the attack target point and the numbered damage-effect points under the unit pivot,
 * records each sprite renderer's initial state and registers per-frame tasks. Update runs the task
 * categories in TASK_TYPE order. The collision callbacks and ControlKill write the shared
 * EnemyCommonStatusData, and IsDead, IsGround, IsTargetEnable and IsCritical read it. A kill sets
 * isDied and queues a DEAD task, and IsDead only reports true once that category has emptied.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Contra {
public class Enemy : Character {
	/// <summary>
	/// Item types this enemy can drop; DropItem picks one entry at random, so listing a type twice
	/// doubles its chance.
	/// </summary>
	[SerializeField]	protected ContraType.ITEM_TYPE[] m_haveItemList		 = null;

	/// <summary>
	/// Status shared with callers through GetEnemyStatus; collision handlers, ControlKill and the
	/// tasks write it, and IsDead, IsGround, IsTargetEnable and IsCritical read it.
	/// </summary>
	public class EnemyCommonStatusData {
		/// <summary>
		/// 活動本体のみ
		/// </summary>
		public int  activeBodyNum = 0;
		/// <summary>
		/// Set by the killing hit and by ControlKill, and never cleared in this class.
		/// </summary>
		public bool isDied = false;
		/// <summary>
		/// Hash of the critical damage collision that killed this enemy; zero means no critical
		/// kill, and AddScore passes it to the player's score call.
		/// </summary>
		public int  criticalDmgHash = 0;
		/// <summary>
		/// Set only while a FootCollision stays on ground with zero vertical velocity, or after a
		/// successful ground placement; cleared when any part leaves ground.
		/// </summary>
		public bool isGround = false;
		/// <summary>
		/// When true, Task_ExecuteBodyDead moves the dead unit to z = -2.
		/// </summary>
		public bool isDeadPositionFront = true;

		public GameObject	pivotAttackTargetPoint = null;
	}
		public EnemyCommonStatusData GetEnemyStatus()					{ return m_commonStatus;		}
	protected	  EnemyCommonStatusData m_commonStatus = new EnemyCommonStatusData();

		protected BodyCollision		m_mainBody		 = null;

	/// <summary>
	/// Set by ControlKill so that DropItem returns null for units destroyed by code.
	/// </summary>
	private		bool					m_controlKill = false;
	[SerializeField]	protected int	m_score = 100;
	[SerializeField]	protected float	m_speed = 2f;
	[SerializeField]	protected float	m_attackWait = 0.5f;
	[SerializeField]	protected bool	m_isShot = true;
	[SerializeField]	protected bool	m_isMove = true;
	[SerializeField]	protected bool	m_isFall = true;
	/// <summary>
	/// When true, Start hides every renderer until Task_SetGroundPosition has placed the unit on
	/// the ground.
	/// </summary>
	[SerializeField]	protected bool	m_setGroundPos = true;
	[SerializeField]	protected bool	m_isCheckLockScreenOut = true;
	/// <summary>
	/// Passed to AddScore by ControlKill and Task_ExecuteBodyDead.
	/// </summary>
	[SerializeField]	protected bool	m_addDerivalyScore = true;

		/// <summary>
		/// ダメージを受けて消滅する際のエフェクトを生成する情報
		/// </summary>
	protected class DamageData {
		/// <summary>
		/// 現在表示してるダメージEffect
		/// </summary>
		public GameObject      damageEffect         = null;
		public GameObject      damagePositionObj    = null;

		public DamageData(GameObject dmgPosObj) {
			damagePositionObj = dmgPosObj;
		}
		public bool IsStartEffect() {
			return (damageEffect != null);
		}
	}
	/// <summary>
	/// One slot per damage-effect point found in Start; a slot is busy while its effect object
	/// exists.
	/// </summary>
	protected List<DamageData>		m_damageDataList = new List<DamageData>(10);

	/// <summary>
	/// 描画の初期状態を保持する情報
	/// </summary>
	protected class RendererData {
		public SpriteRenderer	renderer	= null;
		public bool				initEnable	= false;

		public RendererData(SpriteRenderer r, bool enable) {
			renderer = r;
			initEnable = enable;
		}
	}
	/// <summary>
	/// Initial enabled state of every sprite renderer, so the renderers can be restored after being
	/// hidden for ground placement.
	/// </summary>
	protected List<RendererData>	m_rendererDataList = new List<RendererData>(10);

	private		PathFactory				m_commonBundlePath = new PathFactory("AssetBundle/Common");

	/// <summary>
	/// 定期実行タスク
	/// </summary>
	private		LORBERIA.TaskManager		m_taskManager = new LORBERIA.TaskManager(10, 50);
	/// <summary>
	/// Values are task category indices; Update executes categories 0 to MAX_NUM - 1 in this order,
	/// so MAX_NUM must stay last.
	/// </summary>
	private enum TASK_TYPE {
		DEAD = 0,
		SET_GROUND_POSITION,		// 地面にフィットさせるタスク
		CHECK_FALLOUT,				// 領域外チェックタスク
		CHECK_SCREENOUT,			// 画面外チェックタスク
		CHECK_PAUSE,				// Pauseタスク

		MAX_NUM,
	}


	//=================================================================
	// 初期化
	//=================================================================
	protected virtual void Start() {
				// Unit-PivotのGameObjectを取得
		GameObject commonUnitObj = GetUnitPivotObject();
		// Without a pivot object the attack target point stays null, so GetAttackTargetPoint falls
		// back to the unit position and IsTargetEnable returns false.
		if (null != commonUnitObj) {
				// 各種座標ポイント取得
			Transform trans = null;

					// 攻撃ターゲット座標ポイントの取得
			trans = commonUnitObj.transform.FindChild("[AttackTargetPoint]");
			if (null != trans) {
				m_commonStatus.pivotAttackTargetPoint = trans.gameObject;
			}

						// ダメージ発生箇所の取得(複数)
			string tagStr = string.Empty;
			// The search stops at the first missing name: if points 0, 1 and 3 exist, only 0 and 1
			// become slots.
			for (int tagIndex = 0; ; tagIndex++) {
				// 指定と配置の条件↓
				// 名前、拡張子なしのため↓
				// "[DamageEffectPoint]"が初期タグだが
				// 複数のPosを作る場合、初期タグの後ろに数値を付けることで複数表現してる
				// 初期名前、「"[DamageEffectPoint]" or "[DamageEffectPoint]_0"」
				// 数値をつけたポイント名前、「"[DamageEffectPoint]_1" or "[DamageEffectPoint]_?"」
				if (0 == tagIndex) {
					tagStr = "[DamageEffectPoint]";
				} else {
					tagStr = ContraType.PIVOT_TAG.GetSuffixTag("[DamageEffectPoint]", tagIndex.ToString());
				}

				trans = commonUnitObj.transform.FindChild(tagStr);
				if (null != trans) {
					m_damageDataList.Add(new DamageData(trans.gameObject));
				} else {
					break;
				}
			}
		}

				// ２DのGameObjectを取得
		GameObject unitGraphics2DObj = GetUnitGraphics2DObject();
		SpriteRenderer[] renderers = unitGraphics2DObj.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer renderer in renderers) {
			m_rendererDataList.Add(new RendererData(renderer, renderer.enabled));
		}

		// 地面位置込みの後处理がある場合は見せないようにして处理する
		if (m_setGroundPos) {
			// Hide renderers only after their initial states are recorded above, because
			// Task_SetGroundPosition restores those recorded values.
			foreach (RendererData rend in m_rendererDataList) {
				// 一度すべてを隠す
				rend.renderer.enabled = false;
			}
					// 地面位置調整タスク追加
			m_taskManager.Add((int)TASK_TYPE.SET_GROUND_POSITION, Task_SetGroundPosition);
		}

			// Unit-CollisionのGameObjectを取得
		GameObject commonColObj = GetUnitCollisionObject();
		if (null != commonColObj) {
					// 本体あたり判定の取得
			m_mainBody = commonColObj.GetComponentInChildren<BodyCollision>();
		}

				// 下方向領域外チェックタスク追加
		m_taskManager.Add((int)TASK_TYPE.CHECK_FALLOUT, Task_CheckFallOut);

				// PAUSE状態タスク追加
		m_taskManager.Add((int)TASK_TYPE.CHECK_PAUSE, Task_CheckPauseOn);
	}

	protected override void Update() {
		base.Update();

				// すべてのタスク実行
		for (int tNum = (int)TASK_TYPE.MAX_NUM, tCnt = 0; tCnt < tNum; tCnt++) {
			// A DEAD task queued during a collision runs in this loop before ground placement,
			// fall-out and pause checks.
			m_taskManager.Execute(tCnt);
		}
	}

	/// <summary>
	/// 衝突したとき
	/// </summary>
	public override void OnUnitCollisionEnter2D(UnitCollisionData colData) {
		if (IsInitialized() == false) return;

		base.OnUnitCollisionEnter2D(colData);

		// Hits on a body whose HP is already zero are ignored, so a second bullet arriving in the same frame
		// cannot queue another death task or play the destroy sound twice.
		if ((colData.myUnitCol is BodyCollision) && (colData.hitUnitCol is DamageCollision) && (0 < ((BodyCollision)colData.myUnitCol).GetHitPoint())) {
			BodyCollision body	= (BodyCollision)colData.myUnitCol;
			DamageCollision damage = (DamageCollision)colData.hitUnitCol;

					// ダメージ通知
			int damagePoint = damage.GetDamage();
			// The damage collision is switched off before the body takes damage, so one bullet
			// counts only once.
			damage.SetDamageEnable(false);
			body.Damage(damagePoint);

					// 点滅効果
			if ((0 < damagePoint) && !body.IsInvincible()) {
				// The flash only shows for positive damage on a body that is not invincible.
				SystemEffect.StartFlashEffect(gameObject, new Color(1.00f, 0.25f, 0.00f), 0.7f, 1, 0.025f);
			}

					// モザイク効果
			if (colData.hitUnitCol is EnemyCriticalDamageCollision) {
				LORBERIA.ResourceManager rscMgr = ContraGameEngine.GetInstance().GetResourceManager();
				// Critical hits spawn a hit effect at the attack target point, and the spawned
				// object is destroyed at once if it has no UnitEffect component.
				GameObject resource = rscMgr.Load(m_commonBundlePath.GetPath("Prefab/Effect", "effect_hit03")) as GameObject;
				if (null != resource) {
					GameObject effObj	= PrefabPool.Instantiate(resource, GetAttackTargetPoint());
					UnitEffect unitEffect  = effObj.GetComponent<UnitEffect>();
					if (null == unitEffect) {
						UnityEngine.Object.Destroy(effObj);
					}
				}
			}

					// HPが0以下なら死亡状態へ　SEを鳴らす
			int hp = body.GetHitPoint();
			if (hp <= 0) {
						// 活動中の本体数カウント
				BodyCollision[] bodys = GetComponentsInChildren<BodyCollision>();
				int activeNum = 0;
				foreach (BodyCollision body2 in bodys) {
					if (0 < body2.GetHitPoint()) {
						activeNum++;
					}
				}

						// 共通ステータス更新
				m_commonStatus.activeBodyNum = activeNum;
				m_commonStatus.isDied = true;

						// あたり判定を消す各本体専用タスク
				m_taskManager.AddNext((int)TASK_TYPE.DEAD, Task_ExecuteBodyDead, body);

						// 重爆発ダメージならそのハッシュコードを記録
				if (colData.hitUnitCol is EnemyCriticalDamageCollision) {
					m_commonStatus.criticalDmgHash = colData.hitUnitCol.GetHashCode();
				}

						// 本体破壊時の効果音を鳴らす
				BodyCollision.Sound snd = body.GetSoundInfo();
				SoundEngine soundMgr = ContraGameEngine.GetInstance().GetSoundEngine();
				soundMgr.Play(snd.destroy);
			}
		}
	}

	public override void OnUnitCollisionStay2D(UnitCollisionData colData) {
		base.OnUnitCollisionStay2D(colData);

		if (null == colData.hitUnitCol || null == colData.myUnitCol) return;

				// 地面判定
		ContraType.UNIT_TYPE hitUnitType = GameUnit.GetGameObjectUnitType(colData.hitUnitCol.GetUnitMainObject());
		if ((colData.myUnitCol is FootCollision) && (hitUnitType == ContraType.UNIT_TYPE.GROUND)) {
			// The vertical velocity must be exactly zero, so a foot touching ground while rising
			// or falling does not count as grounded.
			if (GetComponent<Rigidbody2D>().velocity.y == 0f) {
				m_commonStatus.isGround = true;
			}
		}
	}

	public override void OnUnitCollisionExit2D(UnitCollisionData colData) {
		base.OnUnitCollisionExit2D(colData);

				// 地面判定
		ContraType.UNIT_TYPE hitUnitType = GameUnit.GetGameObjectUnitType(colData.hitUnitCol.GetUnitMainObject());
		// Any collider part leaving ground clears the flag, not only the foot.
		if (hitUnitType == ContraType.UNIT_TYPE.GROUND) {
			m_commonStatus.isGround = false;
		}
	}

	/// <summary>
	/// 共通プロパティ設定
	/// </summary>
	protected override bool SetupComponent() {
		// Collisions are only switched when a player exists; with no player the method returns
		// false before changing anything.
		base.SetupComponent();

				// Player以外対象の以下ケースは全当たり判定を切る
				// ・画面外からのGenerate（死ぬことだけを目的にしてるため）
		CommonWork work = ContraGameEngine.GetCommonWork();
		Player player = work.Player;
		if (null == player) return false;
		SetSwitchCollisionEnable(player.gameObject, false, false);
		SetSwitchPlayerDamageCollision(true);

				// すべてEnemy,Itemのあたり判定を切る
				// ・「画面外からのGenerate」「画面外からのEvent」「固定位置でのEvent」（画面外から出現させるのを目的にしてるため）
		UnitContainer cont = work.UnitContainer;
		IList<GameUnit> enemyUnits = cont.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
		foreach (GameUnit unit in enemyUnits) {
			SetSwitchCollisionEnable(unit.gameObject, false, false);
		}
		IList<GameUnit> itemUnits = cont.GetTypeList(ContraType.UNIT_TYPE.ITEM);
		foreach (GameUnit unit in itemUnits) {
			SetSwitchCollisionEnable(unit.gameObject, false, false);
		}
		
				// すべてBulletのあたり判定を切る
				// ・ナパームは除く
				// ・「画面外からのEvent」「固定位置でのEvent」（画面外から出現させるのを目的にしてるため）
		IList<GameUnit> bulletUnits = cont.GetTypeList(ContraType.UNIT_TYPE.BULLET);
		foreach (GameUnit unit in bulletUnits) {
			// Bullets without a Rigidbody2D, or with a kinematic one, keep their collisions; only
			// dynamic bullets are switched.
			if ((null == unit.GetComponent<Rigidbody2D>()) || unit.GetComponent<Rigidbody2D>().isKinematic) {
				continue;
			}
			SetSwitchCollisionEnable(unit.gameObject, false, false);
		}

		return true;
	}

	/// <summary>
	/// プログラマブルに破壊
	/// </summary>
	public override void ControlKill(bool getScore = true) {
		// Every body is zeroed and disabled at once, so no later hit can take the normal death
		// path that queues a DEAD task.
		base.ControlKill(getScore);

				// HPを0にし
		BodyCollision[] bodys = GetComponentsInChildren<BodyCollision>();
		foreach (BodyCollision body in bodys) {
			body.SetHitPointZero();
			body.SetCollisionEnable(false);
		}

				// 活動中の本体数を0
		m_commonStatus.activeBodyNum = 0;

				// 死亡状態に
		if (getScore) {
			AddScore(m_addDerivalyScore);
		}
		m_commonStatus.isDied = true;

		// Makes DropItem return null for this unit from now on.
		m_controlKill = true;
	}

	/// <summary>
	/// 捕まれているか
	/// </summary>
	public virtual bool ControlGrasb() {
		return false;
	}

	/// <summary>
	/// 投げる制御
	/// </summary>
	public virtual void ControlThrow() {
	}

	/// <summary>
	/// 固有行動中か
	/// </summary>
	public virtual bool IsMotion() {
		return false;
	}

	/// <summary>
	/// 攻撃目標ポイント取得
	/// </summary>
	public virtual Vector3 GetAttackTargetPoint() {
		// Falls back to the unit's own position when no attack target point exists.
		if (null == m_commonStatus.pivotAttackTargetPoint) {
			return transform.position;
		}
		return m_commonStatus.pivotAttackTargetPoint.transform.position;
	}

	/// <summary>
	/// 攻撃目標ローカルポイント取得
	/// </summary>
	public virtual Vector3 GetAttackTargetLocalPoint() {
		if (null == m_commonStatus.pivotAttackTargetPoint) {
			return Vector3.zero;
		}
		return m_commonStatus.pivotAttackTargetPoint.transform.localPosition;
	}

	/// <summary>
	/// 死亡状態かどうかを返す
	/// </summary>
	public override bool IsDead() {
		// A killed enemy still counts as alive while its DEAD task category holds tasks, which
		// gives the death tasks time to finish.
		return m_commonStatus.isDied && m_taskManager.IsEmpty((int)TASK_TYPE.DEAD);
	}

	/// <summary>
	/// Unitが衝突した状態かどうかを返す
	/// [下方向は地面（参考：IsCurrentTerrain()）]
	/// </summary>
	public virtual bool IsGround() {
		const bool autoTrue = true;
		if (GetComponent<Rigidbody2D>() != null) {
			// With a Rigidbody2D, a vertical velocity that is nearly zero also counts as grounded,
			// even if no ground contact has been recorded.
			return (m_commonStatus.isGround || LORBERIA.Math2D.IsFlaotEqual(GetComponent<Rigidbody2D>().velocity.y, 0f)) ? true : false;
		}
		return (m_commonStatus.isGround == autoTrue) ? true : false;
	}

	/// <summary>
	/// 攻撃可能かを設定
	/// </summary>
	public void SetAttackEnable(bool enable) {
		m_isShot = enable;
	}

	/// <summary>
	/// 攻撃可能かを取得
	/// </summary>
	public bool IsAttackEnable() { 
		Player player = ContraGameEngine.GetCommonWork().Player;
		// Shooting also needs a living player, so enemies stop attacking once the player is dead
		// or absent.
		return (m_isShot && (null != player) && (!player.IsDead()));
	}

	public int GetScore() {
		return m_score;
	}

	/// <summary>
	/// ターゲットとして有効かどうかを返す
	/// </summary>
	public virtual bool IsTargetEnable() {
		// Clearing pivotAttackTargetPoint, as Fence does on death, is enough to make a unit stop
		// being a target.
		if ((null == m_commonStatus.pivotAttackTargetPoint) || m_commonStatus.isDied || !IsInitialized() || IsPause()) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// プレイヤーがいる方向かどうかを返す
	/// </summary>
	public bool IsCharacterDirPlayer() {
		Player player = ContraGameEngine.GetCommonWork().Player;
		Vector3 playerDir = player.transform.position - transform.position;
		// True when the facing x and the x offset to the player have the same sign; for example,
		// facing -1 with the enemy at x 5 and the player at x 3 gives an offset of -2 and returns
		// true. A zero on either side returns false.
		if ((((0f > m_charaStatus.characterDir.x)) && (0f > playerDir.x)) || ((0f < m_charaStatus.characterDir.x) && (0f < playerDir.x))) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 一撃死かどうか
	/// </summary>
	public bool IsCritical() {
		// True once a critical kill has recorded a nonzero hash.
		return !(0 == m_commonStatus.criticalDmgHash);
	}

	/// <summary>
	/// タイプを登録
	/// </summary>
	protected override void Construct(ContraType.UNIT_TYPE type) {
		if (type == ContraType.UNIT_TYPE.INVALID) {
			// Units constructed without a type register as ENEMY.
			type = ContraType.UNIT_TYPE.ENEMY;
		}
		base.Construct(type);
	}

	/// <summary>
	/// 指定したPlayerDamageCollisionをオンオフ
	/// </summary>
	protected void SetSwitchPlayerDamageCollision(bool enable, string objName = null) {
				// PlayerDamageCollision取得
		GameObject bodyColObj = GetUnitCollisionObject();
		PlayerDamageCollision[] pdmgCols = bodyColObj.GetComponentsInChildren<PlayerDamageCollision>();
		if (pdmgCols == null) {
			return;
		}

				// Player本体のあたり判定取得
		CommonWork work = ContraGameEngine.GetCommonWork();
		Player player = work.Player;
		if ((null == player)|| (null == player.GetMainBody())) {
			return;
		}
		BodyCollision playerBodyCol = player.GetMainBody();

		foreach (PlayerDamageCollision pdmgCol in pdmgCols) {
					// 指定がある場合は特定のGameObjectのみ処理
			if ((null != objName) && !objName.Equals(pdmgCol.gameObject.name)) {
				continue;
			}
			// Turns the ignore flag off, so the player's main body and this damage collider can
			// collide again.
			Physics2D.IgnoreCollision(playerBodyCol.GetComponent<Collider2D>(), pdmgCol.GetComponent<Collider2D>(), false);
		}
	}

	/// <summary>
	/// 無敵状態設定
	/// </summary>
	protected void SetInvincible(bool enable) {
		BodyCollision[] bodys = GetComponentsInChildren<BodyCollision>();
		foreach (BodyCollision body in bodys) {
			body.SetInvincible(enable);
		}
	}

	/// <summary>
	/// 死亡時の再生優先度を最手前に
	/// </summary>
	protected void SetDeadPositionFront(bool enable) {
		m_commonStatus.isDeadPositionFront = enable;
	}

	/// <summary>
	/// ダメージ発生中が限界数かどうか
	/// </summary>
	protected bool IsStartDamageEffectMax() {
		// With no slots at all this returns true, so a unit without damage points always reports
		// the maximum.
		foreach (DamageData dmgData in m_damageDataList) {
			if (!dmgData.IsStartEffect()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// ダメージ発生中数
	/// </summary>
	protected int GetStartDamageEffectNum() {
		int num = 0;
		foreach (DamageData dmgData in m_damageDataList) {
			if (dmgData.IsStartEffect()) {
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// 指定のベース地点から左右を調べて、地面の切れ目かどうか
	/// </summary>
	protected bool IsFallPoint(Vector3 basePos, Vector3 characterDir, float checkDistanceX) {
		// Only grounded, living units are checked; otherwise the answer is never a fall point.
		if (IsDead() || !m_commonStatus.isGround) {
			return false;
		}

				// 地面切れ目距離
		float	CheckSetLen = checkDistanceX;

				// レイを飛ばす長さ
		float	RayLong = 0.2f;

				// 角度があるのに対応にするために下向きレイも飛ばす↓
		RaycastHit2D[] hit = Physics2D.RaycastAll(new Vector2(basePos.x + (characterDir.x * CheckSetLen), basePos.y), -Vector2.up, RayLong);
		foreach (RaycastHit2D h in hit) {
			if (null != h.collider) {
				// Colliders whose contact with the foot is ignored do not count as ground.
				if (Physics2D.GetIgnoreCollision(m_charaStatus.foot.GetComponent<Collider2D>(), h.collider)) {
					continue;
				}

				if (ContraType.UNIT_TYPE.GROUND == GameUnit.GetGameObjectUnitType(h.collider.gameObject)) {
					return false;		// 地面
				}
			}
		}

		return true;
	}

	/// <summary>
	/// 指定したベース地点から左右距離内に壁があるかどうか検査する
	/// </summary>
	protected bool IsWallPoint(Vector3 CorePosition, Vector3 characterDir, float checkDistance) {
		if (IsDead()) {
			return false;
		}

		Vector3 vBase = CorePosition;
		// The ray starts half the distance ahead and covers the other half, so with a distance of
		// 2 from x 0 facing +1 it checks x 1 to 2.
		float fSetDistance = checkDistance / 2f;

				// 水平（左右）調べ↓
				// 殺された時は調べない
		RaycastHit2D[] hit = Physics2D.RaycastAll(new Vector2(vBase.x + (characterDir.x * fSetDistance), vBase.y), characterDir, fSetDistance);
		foreach (RaycastHit2D h in hit) {
			if (null != h.collider) {
				// Triggers and colliders ignored by the foot cannot be walls.
				if (h.collider.isTrigger) {
					continue;
				}
				if (Physics2D.GetIgnoreCollision(m_charaStatus.foot.GetComponent<Collider2D>(), h.collider)) {
					continue;
				}

				ContraType.UNIT_TYPE hitUnitType = GameUnit.GetGameObjectUnitType(h.collider.gameObject);
				if (hitUnitType == ContraType.UNIT_TYPE.GROUND) {
					return true;		// 壁
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// 敵と攻撃先のプレイヤーの間に味方はいないか
	/// </summary>
	protected bool IsFireLinePlayer(Vector3 fireDir) {
		if (IsDead()) {
			return false;
		}
		
		Vector3 atkOrg = GetAttackTargetPoint();
		Player player = ContraGameEngine.GetCommonWork().Player;
		float dist = LORBERIA.Math2D.Magnitude(player.transform.position, atkOrg);
		// The ray length is the distance to the player, so nothing beyond the player is examined.
		float checkLen = dist;
		
		RaycastHit2D[] hit = Physics2D.RaycastAll(atkOrg, fireDir, checkLen);
		foreach (RaycastHit2D h in hit) {
			if (null != h.collider) {
				ContraType.UNIT_TYPE ut = GameUnit.GetGameObjectUnitType(h.collider.gameObject);
				// Enemies and triggers are skipped, the first player hit means a clear line, and
				// any other solid collider ends the check with false.
				if (ut == ContraType.UNIT_TYPE.ENEMY || h.collider.isTrigger) {
					continue;			// 敵
				}
				if (ut == ContraType.UNIT_TYPE.PLAYER) {
					return true;		// プレイヤー
				}
				break;
			}
		}
		
		return false;
	}

	/// <summary>
	/// ダメージ発生効果実行
	/// </summary>
	protected bool ExecuteDamageEffect(GameObject effectPrefab) {
		DamageData dmgData = null;

				// 再生中以外のものでの再生情報取得
		foreach (DamageData tmpDmgData in m_damageDataList) {
			// Takes the first free slot; a slot frees again once its effect object is destroyed,
			// since a destroyed GameObject compares equal to null.
			if (tmpDmgData.IsStartEffect()) {
				continue;
			}
			dmgData = tmpDmgData;
			break;
		}
		if (dmgData == null) {
			return false;
		}

				// 再生
		dmgData.damageEffect = InstantiateChild2D(effectPrefab, dmgData.damagePositionObj.transform.position);
		// The effect is parented to its point so it follows that point; if instantiation yields
		// nothing, the slot stays free but the method still returns true.
		if (dmgData.damageEffect) {
			dmgData.damageEffect.gameObject.transform.parent = dmgData.damagePositionObj.transform;
		}

		return true;
	}

	/// <summary>
	/// ダメージ発生箇所の親を指定したものに入れ替え
	/// </summary>
	protected void SetDamageEffectPointParent(GameObject parent) {
		foreach (DamageData dmgData in m_damageDataList) {
			// Moves every damage-effect point under the given parent, so new and already running
			// effects follow it.
			dmgData.damagePositionObj.transform.parent = parent.transform;
		}
	}

	/// <summary>
	/// アイテム生成
	/// </summary>
	/// <returns>アイテム</returns>
	protected Item DropItem(bool isThrow = true) {
		// Units killed through ControlKill never drop items.
		if (m_haveItemList == null || m_haveItemList.Length == 0 || m_controlKill) {
			return null;
		}

				// アイテムを生成
		int len = m_haveItemList.Length;
		// Random.Range with int bounds excludes the upper bound, so any index from 0 to len - 1
		// can be chosen.
		int index = UnityEngine.Random.Range(0, len);
		Item item = Item.CreateItem(m_haveItemList[index], transform.position);
		if (item == null) {
			return null;
		}

				// 飛ばす　※敵のジャンプより高く
		if (isThrow) {
			Camera cam = ContraGameEngine.GetInstance().GetGameCamera();
			Vector3 screenTop = cam.ViewportToWorldPoint(new Vector3(0.1f, 1f, 0f));
			Vector3 screenBottom = cam.ViewportToWorldPoint(new Vector3(0.9f, 0f, 0f));
			Vector3 basePos = Vector3.zero;

					// 敵と同じY高さ優先で地面を検索
			bool isNear = item.SearchNearGroundPositionOnFoot(ref basePos, transform.position.y, transform.position.y - screenBottom.y);
			if (!isNear) {
					// 画面高さいっぱい　再度地面を検索
				isNear = item.SearchNearGroundPositionOnFoot(ref basePos, screenTop.y, screenTop.y - screenBottom.y);
				if (!isNear) {
							// 地面なしなら
					if (GetComponent<Rigidbody2D>() != null) {
						(item.GetComponent<Rigidbody2D>()).isKinematic = false;
						return item;
					}
					return null;
				}
			}

			const float addY = 2f;
			float addHeight = addY;
			if (transform.position.y < basePos.y) {
				// The arc is 2 units plus any climb: an enemy at y 1 throwing to ground at y 3
				// gives a height of 4.
				addHeight += basePos.y - transform.position.y;
			}
			item.Throw(basePos, addHeight, 1f, false);
		}

		return item;
	}

	/// <summary>
	/// 死亡で得点を追加
	/// </summary>
	protected void AddScore(bool addDerivalyEnable = true) {
		Player player = ContraGameEngine.GetCommonWork().Player;
		player.SetScore(m_score, m_commonStatus.criticalDmgHash, addDerivalyEnable);
	}

	/// <summary>
	/// 重爆発ダメージにより吹き飛ばし
	/// </summary>
	protected void ExecuteCriticalThrow() {
		Player player = ContraGameEngine.GetCommonWork().Player;

				// 飛んでくる力を与える
		GetComponent<Rigidbody2D>().isKinematic = false;
		GetComponent<Rigidbody2D>().velocity = Vector3.zero;
		// Launches along the player's facing x with an upward 0.5: facing +1 gives about (0.894,
		// 0.447), so the force is roughly (537, 268).
		Vector3 dir = LORBERIA.Math2D.Normalized(new Vector3(player.GetCharacterDir().x, 0.5f, 0f));
		GetComponent<Rigidbody2D>().AddForce(dir * 600f);

				// 光らせる
		SystemEffect.StartFlashEffect(gameObject, new Color(1.00f, 0.60f, 0.60f), 0.2f, 1, 10000f);

				// 当たり判定を無効
		SetAllCollisionEnable(false);

				// 重爆発エリアを地面とぶつかるように設定
		GameObject bodyColObj = GetUnitCollisionObject();
		GameObject criticalDmgObj = new GameObject("enemyDamage");
		criticalDmgObj.transform.parent = bodyColObj.transform;
		CircleCollider2D col = criticalDmgObj.AddComponent<CircleCollider2D>();
		col.isTrigger = true;
		EnemyCriticalDamageCollision dmg = criticalDmgObj.AddComponent<EnemyCriticalDamageCollision>();
		dmg.SetDamage(Player.CRITICAL_DAMAGE);							// ダメージ
		dmg.SetDamagePenetration(true);									// ダメージの貫通性
		criticalDmgObj.transform.localPosition = new Vector3(0f, 0.2f, 0f);
		criticalDmgObj.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

				// このインスタンスが香ばしいと記録
		m_commonStatus.criticalDmgHash = dmg.GetHashCode();

				// 容赦なく非加算ポイント追加
		AddScore();
	}

	//=================================================================
	// Task
	//=================================================================
	/// <summary>
	/// 地面位置調整タスク
	/// </summary>
	private bool Task_SetGroundPosition(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		// Returns false until the unit is initialized, and the renderers stay hidden until then.
		if (!IsInitialized()) {
			return false;
		}

				// 地面に埋め込まれている場合は地面の真上に置く
		bool ret = SetGroundPosition();
		if (ret) {
					// 連続的地面判定を制限（IsGround修正）
			m_commonStatus.isGround = true;
		}

				// 描画ON
		foreach (RendererData rend in m_rendererDataList) {
			// Restores each renderer to its recorded initial state instead of simply enabling it.
			rend.renderer.enabled = rend.initEnable;
		}

		return true;
	}

	/// <summary>
	/// 領域外チェックタスク
	/// </summary>
	bool Task_CheckFallOut(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
		LORBERIA.SceneBlock scene = levelPlayer.GetCurrentSceneBlock();
		if (scene == null) {
			return false;
		}

		Rect fieldRect = scene.GetRect();
		// Destroys the unit once it falls 3 units below the scene's bottom edge: with yMin -5,
		// below y -8.
		if (transform.position.y < (fieldRect.yMin - 3f)) {
			Destroy(gameObject);
		}
		return false;
	}

	/// <summary>
	/// 画面外チェックタスク
	/// </summary>
	bool Task_CheckLockScreenOut(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		// Only movable units with the check enabled are removed, and only while the level is
		// screen-locked and the camera no longer covers them.
		if (!m_isCheckLockScreenOut) {
			return false;
		}
		if (!m_isMove) {
			return false;
		}

		LORBERIA.LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
		if (!levelPlayer.IsLocking()) {
			return false;
		}

		Camera cam = ContraGameEngine.GetInstance().GetGameCamera();
		if (IsActive(cam)) {
			return false;
		}
		
				// カメラの範囲外なら破棄
		Destroy(gameObject);
		return false;
	}

	/// <summary>
	/// Pause状態に入ったことを検知するためのタスク
	/// </summary>
	bool Task_CheckPauseOn(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		if (!IsPause()) {
			return false;
		}

		// Task_CheckPauseOn and Task_CheckPauseOff each add the other to CHECK_PAUSE when their
		// condition holds, so the two alternate: pausing disables collisions and freezes physics,
		// and resuming restores both.
		SetAllCollisionEnable(false);
		if (GetComponent<Rigidbody2D>() != null) {
			GetComponent<Rigidbody2D>().isKinematic = true;
		}
		m_taskManager.Add((int)TASK_TYPE.CHECK_PAUSE, Task_CheckPauseOff);
		return true;
	}

	/// <summary>
	/// Pause状態から抜けたことを検知するためのタスク
	/// </summary>
	bool Task_CheckPauseOff(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		if (IsPause()) {
			return false;
		}

		SetAllCollisionEnable(true);
		if (GetComponent<Rigidbody2D>() != null) {
			GetComponent<Rigidbody2D>().isKinematic = false;
		}
		m_taskManager.Add((int)TASK_TYPE.CHECK_PAUSE, Task_CheckPauseOn);
		return true;
	}

	/// <summary>
	/// 死亡タスク（あたり判定を消す）
	/// </summary>
	bool Task_CollisionDisable(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		// Does nothing on an execution number of 1, so the collision is disabled on a later run.
		if (nExecNum == 1) return false;

				// 引数をこのエレメントのBodyCollision型として取得
		BodyCollision body = (BodyCollision)tParam;
		if (null == body) return true;

				// 各本体ごとの設定
		body.SetCollisionEnable(false);

		return true;
	}

	/// <summary>
	/// いろいろ（あたり判定を消す、最前面へ）
	/// </summary>
	bool Task_ExecuteBodyDead(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam) {
		const float ScoreSec = 1f;		// スコアを追加する秒数
		// Does nothing when the elapsed time equals exactly 1 second.
		if (ScoreSec == fExecSec) {
			return false;
		}

				// 引数をこのエレメントのBodyCollision型として取得
		BodyCollision body = (BodyCollision)tParam;

				// 死亡カテゴリのタスクを削除して当たり判定無効タスクを追加
		m_taskManager.RemoveCategory((int)TASK_TYPE.DEAD);
		m_taskManager.AddNext((int)TASK_TYPE.DEAD, Task_CollisionDisable, body);

				// すべての活動本体が消えたら他の処理
		if (m_commonStatus.activeBodyNum <= 0) {
					// 得点追加
			AddScore(m_addDerivalyScore);

					// 最前面へ
			if (m_commonStatus.isDeadPositionFront) {
				transform.position = new Vector3(transform.position.x, transform.position.y, -2f);
			}
		}

		return true;
	}
}
}
