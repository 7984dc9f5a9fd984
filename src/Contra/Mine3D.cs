/*
 * A mine that moves through a pseudo-3D depth using two rectangles from Info3D: a background-wall
 * area and a player area. Task_Initialize maps the spawn point from the wall area into the player
 * area. After an optional blink wait, StateTask_Move carries the mine there over m_speed seconds
 * while updating its depth scale, then the mine explodes with damage, and Task_Warning flashes it
 * once it comes near. While its depth is above zero the player can grab it, which swaps its damage
 * collision for a critical one, and throw it, which sends it back along an arc to the mapped wall
 * point where it explodes. If it is destroyed first, it explodes without damage and drops an item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Contra
{
    /* ---------------------------------------------------------------- */
    // 地雷(3D用)
    /* ---------------------------------------------------------------- */
    public class Mine3D : Enemy
    {
        /// <summary>
        /// Bundle path used by Task_Initialize to load the explosion and shadow prefabs.
        /// </summary>
        private PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");

        // 状態
        private enum TASK_TYPE
        {
            // 初期化
            INITIALIZE = 0,
            // 状態
            STATE,
            // 爆発予告
            WARNING,
            // 当たり判定チェック
            CHECK_HIT,
            // 死亡チェック.
            CHECK_DIE,
            // 最大数
            MAX_NUM
        };
        /// <summary>
        /// Categories are indexed by TASK_TYPE values; Update runs INITIALIZE alone until it
        /// empties, then the others in enum order.
        /// </summary>
        private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager(10, 50);

        // 移動開始までの待ち時間.
        [SerializeField]
        private float	m_waitTime	= 0.5f;
        // 影オブジェクト.
        private class ShadowObject
        {
            /// <summary>
            /// Created in ControlGrasb and destroyed when the mine explodes.
            /// </summary>
            public GameObject	shadow		= null;
            /// <summary>
            /// Ground point below the mine at the moment it is grabbed.
            /// </summary>
            public Vector3		startPos	= Vector3.zero;
            /// <summary>
            /// Ground point below the throw's end point, set in ControlThrow.
            /// </summary>
            public Vector3		targetPos	= Vector3.zero;
        };
        /// <summary>
        /// The shadow slides from startPos to targetPos during StateTask_Throw.
        /// </summary>
        private ShadowObject		m_shadow = new ShadowObject();

        // ダメージコリジョン.
        private DamageCollision     m_effectDamage	 = null;
        // 爆発エフェクト.
        private UnitEffect          m_explotionEffect = null;

        // プリハブ.
        private class PrefabData
        {
            /// <summary>
            /// Both prefabs are loaded in Task_Initialize.
            /// </summary>
            public GameObject	prefabExplosionEffect		= null;
            public GameObject	prefabShadow				= null;
        };
        private PrefabData m_prefabData = new PrefabData();

        #region - override function -
        /* ---------------------------------------------------------------- */
        // 初期化
        protected override void Awake()
        {
            base.Awake();
            // オブジェクト取得.
            GameObject tPivotObject = this.GetUnitPivotObject();
            if (tPivotObject != null)
            {
                // ダメージエリア.
                Transform tFindTransform = tPivotObject.transform.FindChild("[DamageArea]");
                if (tFindTransform != null)
                {
                    GameObject tForwardObject = tFindTransform.gameObject;
                    // The damage area stays off until StateTask_Explosion turns it on.
                    m_effectDamage = tForwardObject.GetComponentInChildren<DamageCollision>();
                    // ダメージ判定オフ.
                    m_effectDamage.SetCollisionEnable(false);
                }
            }

            // 本体コリジョンオフ.
            GetMainBody().SetCollisionEnable(false);
        }

        /* ---------------------------------------------------------------- */
        // 初期化
        protected override void Start()
        {
            // 親クラス通知.
            base.Start();

            // Queues only initialization; nothing else runs until it completes.
            m_taskManager.Add((int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task(Task_Initialize), null);
        }

        /* ---------------------------------------------------------------- */
        // 更新
        protected override void Update()
        {
            lock (this)
            {
                // 親クラス関数呼び出し.
                base.Update();

                // 初期化以外を処理しない.
                if (!m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE))
                {
                    // Task_Initialize returns false while the game engine instance is missing,
                    // which holds every other category.
                    m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
                    return;
                }

                // 更新停止中.
                if (IsPause())
                {
                    // The pause check follows initialization, so initialization can finish while
                    // paused.
                    return;
                }

                // 更新.
                for (int i = 1; i < (int)TASK_TYPE.MAX_NUM; ++i)
                {
                    // Starts at 1 to skip INITIALIZE.
                    m_taskManager.Execute(i);
                }
            }
        }
        #endregion
        #region - inerface Collision -
        /* ---------------------------------------------------------------- */
        /// <summary>
        /// プレイヤー認識可能かを返す.
        /// </summary>
        public override bool IsTargetEnable()
        {
            // Does not consult the base class; the mine can be targeted whenever it is alive,
            // initialized and not paused.
            if (IsDead()
                || !IsInitialized()
                || IsPause())
            {
                return false;
            }

            return true;
        }
        #endregion

        #region - function -
        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 掴む操作をする.
        /// </summary>
        public override bool ControlGrasb()
        {
            if (IsDead())
            {
                // A dead mine cannot be grabbed; returning false reports that the grab did not
                // happen.
                return false;
            }

            Info3D m_3dInfo = GetInfo3D();
            float posZ = m_3dInfo.GetPositionZ();
            // A grab is allowed only while the depth read from Info3D is above zero.
            if(posZ <= 0.0f)
            {
                return false;
            }

            // タスクを削除する.
            m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
            // STATE, CHECK_HIT and CHECK_DIE are cleared, but WARNING is left running.
            m_taskManager.RemoveCategory((int)TASK_TYPE.CHECK_HIT);
            m_taskManager.RemoveCategory((int)TASK_TYPE.CHECK_DIE);

            // 物理挙動を止める.
            if (GetComponent<Rigidbody2D>() != null)
            {
                // Kinematic, so physics no longer moves the mine while it is held and thrown.
                GetComponent<Rigidbody2D>().isKinematic = true;
            }

            // 本体コリジョンオフ.
            GameObject tCollisionObject = GetUnitCollisionObject();
            BodyCollision tBodyCollision = tCollisionObject.GetComponentInChildren<BodyCollision>();
            // The body collision is switched off, so a grabbed mine takes no body hits.
            tBodyCollision.SetCollisionEnable(false);

            // 影の生成.
            Vector3 groundPos = Vector3.zero;
            // The ground point below the mine becomes both the spawn point and the start point of
            // the shadow.
            GetUtility.GetGroundPosition(ref groundPos, transform.position, 1.0f);
            this.m_shadow.shadow = Instantiate2D(m_prefabData.prefabShadow, groundPos);
            this.m_shadow.startPos = groundPos;

            // 掴み状態へ.
            m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Grasb), null);

            // Returning true reports that the grab succeeded.
            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 投げる操作をする.
        /// </summary>
        public override void ControlThrow()
        {
            if (IsDead())
            {
                return;
            }

            Info3D target = GetInfo3D();
            // Both rectangles come from Info3D; this mapping is the reverse of the one in
            // Task_Initialize.
            Rect playerAreaRect = target.GetPlayerAreaRect();
            Rect wallAreaRect = target.GetBackgroundWallAreaRect();

            // プレイヤーの奥行きではなく、背景の奥行きから位置を割り出す.
            Vector3 origin = base.transform.position;

            // Relative position within the player area. Example: a player area with xMin 0 and
            // width 10 and a mine at x 5 give widthRate 0.5.
            float widthRate = (origin.x - playerAreaRect.xMin) / playerAreaRect.width;
            float heightRate = (origin.y - playerAreaRect.yMin) / playerAreaRect.height;

            // The same ratio placed in the wall area. Continuing the example, a wall area with
            // xMin 2 and width 4 gives x 4.
            float x = wallAreaRect.xMin + (wallAreaRect.width * widthRate);
            float y = wallAreaRect.yMin + (wallAreaRect.height * heightRate);
            Vector3 moveTo = new Vector3(x, y, 0);

            // 影用のデータを保存.
            Vector3 targetPos = Vector3.zero;
            GetUtility.GetGroundPosition(ref targetPos, moveTo, 1.0f);
            // The shadow's end point is the ground point below the throw target.
            this.m_shadow.targetPos = targetPos;

            // 投げ状態へ.
            m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
            // Replaces the grab state with the throw, passing the target point as the parameter.
            m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Throw), moveTo);
        }
        #endregion

        #region - task function -
        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 初期化待ち
        /// </summary>
        private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (ContraGameEngine.GetInstance() == null)
            {
                // Returning false retries on the next frame until the engine instance exists.
                return false;
            }

            // The mine starts in the FORWARD area; StateTask_Grasb switches it to BACKWARD.
            InitializeInfo3D(Info3D.AREA.FORWARD);

            // プレハブのロード.
            LORBERIA.ResourceManager tResourceManager = ContraGameEngine.GetInstance().GetResourceManager();
            // エフェクト.
            m_prefabData.prefabExplosionEffect = tResourceManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust02")) as GameObject;
            // Loaded here because StateTask_Explosion and ControlGrasb need both prefabs.
            m_prefabData.prefabShadow = tResourceManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "enemy_attack_shadow_1")) as GameObject;

            Info3D target = GetInfo3D();
            Rect playerAreaRect = target.GetPlayerAreaRect();
            Rect wallAreaRect = target.GetBackgroundWallAreaRect();

            // プレイヤーの奥行きではなく、背景の奥行きから位置を割り出す.
            Vector3 origin = base.transform.position;

            // Wall-area to player-area mapping: a mine at 25% of the wall's width lands at 25% of
            // the player area's width, and the same holds for height.
            float widthRate = (origin.x - wallAreaRect.xMin) / wallAreaRect.width;
            float heightRate = (origin.y - wallAreaRect.yMin) / wallAreaRect.height;

            float x = playerAreaRect.xMin + (playerAreaRect.width * widthRate);
            float y = playerAreaRect.yMin + (playerAreaRect.height * heightRate);
            Vector3 moveTo = new Vector3(x, y, 0);

            // 移動待ち処理.
            if (0.0f < m_waitTime)
            {
                // The blink wait goes ahead of the move in the STATE queue.
                m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_MoveWait), m_waitTime);
            }

            // Moves toward the mapped point in the player area, then explodes.
            m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Move), moveTo);
            // Runs for the mine's whole life and never finishes.
            m_taskManager.Add((int)TASK_TYPE.WARNING, new LORBERIA.TaskManager.Task(Task_Warning), null);
            // CHECK_HIT gets no task here.
            m_taskManager.Add((int)TASK_TYPE.CHECK_DIE, new LORBERIA.TaskManager.Task(Task_DieCheck), null);

            // 初期化終了通知.
            InitializeFinished();

            // Returning true empties INITIALIZE, so the other categories run from the next frame.
            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 移動状態.
        /// </summary>
        private bool StateTask_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            Vector3 moveTo = Vector3.zero;
            // A null parameter makes the target the origin point.
            if (tParam != null)
            {
                moveTo = (Vector3)tParam;
            }

            if (nExecNum == 1)
            {
                // The start position is saved on the first call, so the move interpolates from a
                // fixed point rather than from the moving position.
                this.m_taskManager.SetLocalData(tThis, transform.position);
            }
            // Read on every call, including the first.
            Vector3 offset = (Vector3)this.m_taskManager.GetLocalData(tThis);

            // 比率.
            float per = fExecSec / m_speed;

            // 背景に合わせて大きさを更新する.
            base.UpdatePositionRatioZ3D(1.0f - per);

            // 移動完了.
            if (1.0f <= per)
            {
                // Snaps to the target exactly, so the last frame does not fall short of it.
                transform.position = moveTo;

                // 爆発.
                this.m_taskManager.AddNext((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Explosion), true);

                // The explosion queued just above is passed true, so it deals damage.
                return true;
            }

            // 移動値求める.
            Vector3 posDiff = (moveTo - offset);
            // Linear interpolation. Example: m_speed 2 and 1 second elapsed give per 0.5, which
            // puts the mine halfway along and passes a depth ratio of 0.5.
            transform.position = offset + (posDiff * per);

            return false;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 掴む状態.
        /// </summary>
        private bool StateTask_Grasb(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 情報再取得.
            InitializeInfo3D(Info3D.AREA.BACKWARD);

            // ダメージ切り替え.
            GameObject tForwardObject = m_effectDamage.gameObject;
            // The existing damage collision is replaced by a critical one on the same object,
            // keeping its place under the damage area.
            GameObject.Destroy(m_effectDamage);
            m_effectDamage = tForwardObject.AddComponent<EnemyCriticalDamageCollision>();
            m_effectDamage.SetDamage(Player3D.CRITICAL_DAMAGE_3D);
            // Its damage is set to CRITICAL_DAMAGE_3D with penetration turned on.
            m_effectDamage.SetDamagePenetration(true);

            // 判定範囲を拡大.
            m_effectDamage.transform.localScale = Vector3.one * 1.6f;
            m_effectDamage.transform.localPosition = Vector3.zero;
            // The scale is 1.6 and the local position is reset before reparenting under the
            // collision object.
            m_effectDamage.transform.parent = this.GetUnitCollisionObject().transform;
            // Runs once; the mine then waits in STATE with no task until ControlThrow queues the
            // throw.
            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 投げ状態.
        /// </summary>
        private bool StateTask_Throw(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // tParam must hold a Vector3, the wall-area target from ControlThrow.
            Vector3 moveTo = (Vector3)tParam;
            if (nExecNum == 1)
            {
                // The start point is saved on the first call, the same way as in StateTask_Move.
                this.m_taskManager.SetLocalData(tThis, transform.position);
            }
            Vector3 offset = (Vector3)this.m_taskManager.GetLocalData(tThis);

            // 比率.
            float per = fExecSec / 1.0f;

            // 背景に合わせて大きさを更新する.
            base.UpdatePositionRatioZ3D(per);

            // 移動完了.
            if (1.0f <= per)
            {
                // Snaps to the target and then stops treating enemies as blocking, so the landing
                // mine ignores them.
                transform.position = moveTo;

                // 敵と接触しても無視するようにする.
                UnitContainer container = ContraGameEngine.GetCommonWork().UnitContainer;
                IList<GameUnit> enemyList = container.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
                foreach (var data in enemyList)
                {
                    SetSwitchCollisionEnable(data.gameObject, true, false);
                }

                // 爆発.
                m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Explosion), true);

                // The explosion queued above is passed true, so it deals damage.
                return true;
            }

            // 進行度(奥行き).
            float distanceZ = moveTo.x - offset.x;

            // 進行度(高さ).
            float heightPlus = 3.0f;
            float heightOffset = 0.0f;
            float heightValue = 0.0f;
            float resultHeight = 0.0f;
            float heightSplitPer = 0.5f;
            // The arc is split at per 0.5. The first half adds heightPlus (3.0) times a sine term
            // above the start. The second half starts from the start height plus 3.0 and adds the
            // remaining drop to the target, scaled by one minus a sine term.
            if (per < heightSplitPer)
            {
                heightValue = per / heightSplitPer;
                heightValue = Mathf.Sin(LORBERIA.Math2D.R_PI_H * heightValue);
                resultHeight = heightPlus;
            }
            else
            {
                heightValue = (per - heightSplitPer) / (1.0f - heightSplitPer) + 1.0f;
                heightValue = 1.0f - Mathf.Sin(LORBERIA.Math2D.R_PI_H * heightValue);
                resultHeight = moveTo.y - offset.y - heightPlus;
                heightOffset = heightPlus;
            }

            // 座標.
            float offsetX = distanceZ * per;
            float heightVYe = resultHeight * heightValue;

            // x moves linearly with per; z keeps its current value.
            transform.position = new Vector3((offset.x + offsetX), offset.y + heightOffset + heightVYe, transform.position.z);

            // 影の表示
            if (this.m_shadow.shadow != null)
            {
                Vector3 moveShadow = this.m_shadow.targetPos - this.m_shadow.startPos;
                // The shadow slides linearly along the ground from the grab point to the target's
                // ground point.
                this.m_shadow.shadow.transform.position = this.m_shadow.startPos + moveShadow * per;
            }

            // Returning false keeps the throw running until per reaches 1.
            return false;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 爆発状態.
        /// </summary>
        private bool StateTask_Explosion(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 爆発エフェクト.
            GameObject worldUI = PrefabPool.Instantiate(m_prefabData.prefabExplosionEffect, transform.position);

            // エフェクト時間.
            m_explotionEffect = worldUI.GetComponent<UnitEffect>();
            if (m_explotionEffect == null)
	        {
                // An instance without a UnitEffect is removed at once and leaves m_explotionEffect
                // null, which makes the damage wait finish on its first call.
                GameObject.Destroy(worldUI);
	        }

            // The mine's graphics are hidden at once; the effect takes their place.
            SetGraphicsEnable(false);

            // ダメージ判定オン.
            if (tParam != null)
            {
                bool bDamage = (bool)tParam;
                if (bDamage)
                {
                    // A null damage area skips only the hit; the timed removal below still runs.
                    if (m_effectDamage != null)
                    {
                        m_effectDamage.SetCollisionEnable(true);
                    }

                    // 指定秒数後にDestroyさせる.
                    float damageWaitTime = 0.25f;
                    m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_DamageWait), damageWaitTime);
                    // With damage, removal of the object is left to StateTask_DamageWait so the
                    // hit can stay active for a while.
                    return true;
                }
            }

            // エフェクトの位置調整（Z軸）.
            Player tPlayer = ContraGameEngine.GetCommonWork().Player;
            Vector3 effectPos = worldUI.transform.position;
            // プレイヤーの位置 + 手前にするオフセット（1.0f）.
            effectPos.Set(worldUI.transform.position.x, worldUI.transform.position.y, tPlayer.transform.position.z + 1.0f);

            // Without damage, which is the path from Task_DieCheck, the object is removed at once.
            GameObject.Destroy(gameObject);

            // 影の削除
            if(this.m_shadow.shadow != null)
            {
                Destroy(this.m_shadow.shadow);
            }

            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// ダメージ待機状態.
        /// </summary>
        private bool StateTask_DamageWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 指定秒数後にDestroyさせる.
            float damageWaitTime = (float)tParam;

            // Without an effect the total time is 0, so the check below passes at once.
            float fTotalTime = (m_explotionEffect != null) ? m_explotionEffect.GetEffectTime() : 0.0f;

            // コールバックタイプなので、時間指定が無いと進まない.
            if (m_explotionEffect != null && LORBERIA.Math2D.IsFlaotEqual(fTotalTime, 0.0f, 0.0001f))
            {
                // An effect that reports a time of zero keeps this task waiting until it reports a
                // non-zero time.
                return false;
            }

            // The damage lasts this fraction of the effect's time. Example: an effect time of 2.0
            // with 0.25 gives 0.5 seconds.
            if (fExecSec < (fTotalTime * damageWaitTime))
            {
                return false;
            }

            // Removing the object also ends the damage hit; the shadow is removed separately
            // because it is not a child of this object.
            GameObject.Destroy(gameObject);

            // 影の削除
            if (this.m_shadow.shadow != null)
            {
                Destroy(this.m_shadow.shadow);
            }

            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 予告状態.
        /// </summary>
        private bool Task_Warning(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 奥行き判定.
            Info3D m_3dInfo = GetInfo3D();
            float positionZ = m_3dInfo.GetPositionZ();
            // Nothing happens while the depth is above 0.3; the warning starts only once the mine
            // is close.
            if (0.3f < positionZ)
            {
                return false;
            }

            // 点滅演出.
            if (!SystemEffect.IsEffect<FlashEffect>(gameObject))
            {
                // The flash starts only when none is running, so it is not restarted every frame.
                // This task never finishes.
                SystemEffect.StartFlashEffect(gameObject, new Color(1.0f, 0.7f, 0.7f), 0.7f, 1, (0.5f / 6.0f));
            }
            return false;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 当たり判定チェック状態.
        /// </summary>
        private bool StateTask_CheckHit(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Gathers the damage collisions of player-owned bullets.
            List<DamageCollision> tAttackPowerList = new List<DamageCollision>();

            // プレイヤーの弾.
            IList<GameUnit> tBulletList = ContraGameEngine.GetCommonWork().UnitContainer.GetTypeList(ContraType.UNIT_TYPE.BULLET);

            foreach (Bullet tBullet in tBulletList)
            {
                if (!tBullet.IsPlayerOwner())
                {
                    // Bullets owned by enemies are skipped.
                    continue;
                }

                // 攻撃判定取得.
                EnemyDamageCollision tEnemyDamageCollision = tBullet.GetComponentInChildren<EnemyDamageCollision>();

                // 攻撃力取得.
                tAttackPowerList.Add(tEnemyDamageCollision);
            }

            if (tAttackPowerList.Count == 0)
            {
                // With no player bullets there is nothing to test.
                return false;
            }

            // 疑似3D情報
            Info3D target = GetInfo3D();

            // 判定.
            target.ExecuteCollision(m_charaStatus.mainBody, tAttackPowerList, target.GetBackgroundWallAreaRect(), 0.1f);

            // Never finishes; it tests again every frame.
            return false;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 死亡判定.
        /// </summary>
        private bool Task_DieCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 死亡していない.
            if (!IsDead())
            {
                // Checked every frame until death.
                return false;
            }

            // タスク内容全削除.
            this.m_taskManager.RemoveAll();
            // Passed false, so the explosion deals no damage and removes the mine at once.
            this.m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Explosion), false);

            // アイテムドロップ.
            Item dropItem = this.DropItem(false);
            // A dropped item is thrown to the ground at the mine's x, using the height of the
            // ground under the player.
            if (dropItem != null)
            {
                Player tPlayer = ContraGameEngine.GetCommonWork().Player;
                Vector3 pos = Vector3.zero;
                tPlayer.GetGroundPosition(ref pos, 0.0f);
                pos.Set(this.transform.position.x, pos.y, pos.z);

                // The item is thrown to the foot point derived from that ground position.
                dropItem.Throw(dropItem.GetPositionOnFoot(pos), 2.0f, 1.0f, true);
            }

            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 移動中待ち.
        /// </summary>
        private bool StateTask_MoveWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 停止タイマー.
            float fWaitTime = (float)tParam;

            // The blink starts on the first call and lasts the whole wait time, flickering every
            // 0.04 seconds.
            if (nExecNum == 1)
            {
                // 点滅有効化指示.
                SystemEffect.StartBlinkEffect(gameObject, fWaitTime, 0.04f);
            }

            // The task ends when the blink effect ends, so the blink controls the wait length
            // rather than a timer.
            if (SystemEffect.IsEffect<BlinkEffect>(gameObject))
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
