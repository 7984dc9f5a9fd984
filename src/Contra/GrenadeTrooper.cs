/*
 * An enemy that stands on the ground, faces the player and lobs grenades at the player's ground
 * position when the player is on camera and within a set distance band, and punches instead when a
 * trigger collision reports the player in punch range. All behaviour runs as tasks in one
 * LORBERIA.TaskManager, grouped into categories named by TASK_TYPE. STATE holds the current
 * behaviour, ATTACK holds the grenade or punch sequence, DIE_CHECK swaps everything for a death
 * sequence once IsDead() holds, and NON_STATE_CHECK ends control whenever STATE runs empty.
 * ControlHide and ControlEnd move the trooper into and out of a manual-control state, and they
 * also set the hide flag that IsTargetEnable reads.
 */
using System;
using UnityEngine;

namespace Contra
{
    /* ---------------------------------------------------------------- */
    // 擲弾兵（てきへいA）
    /* ---------------------------------------------------------------- */
    public class GrenadeTrooper : Enemy
    {
        /// <summary>
        /// Looked up on the graphics object in Task_Initialize, so it is null before initialization
        /// finishes or when that component is absent; most uses check it before calling.
        /// </summary>
        GrenadeTrooperAnimationController m_animationController = null;
        /// <summary>
        /// Serialized tuning for this trooper. Task_Initialize scales shootRangeMax by the level
        /// parameter and fills in the two pivot objects.
        /// </summary>
        [SerializeField]
        protected StatusData m_enemyStatus = new StatusData();

        /* ---------------------------------------------------------------- */
        // 状態
        private enum TASK_TYPE
        {
            // 初期化
            INITIALIZE = 0,
            // システム
            SYSTEM,
            // 状態
            STATE,
            // 行動
            MOVE,
            // 攻撃
            ATTACK,
            // 死亡判定
            DIE_CHECK,
            // 非状態チェック
            NON_STATE_CHECK,
            // アニメーション変更
            CHANGE_ANIM,
            // 最大数
            MAX_NUM
        };

        /// <summary>
        /// Categories are indexed by TASK_TYPE values. Each task here returns false to run again
        /// next frame and true once it is done, and the code relies on tasks queued in one category
        /// running in order.
        /// </summary>
        private LORBERIA.TaskManager m_taskManager= new LORBERIA.TaskManager(10, 50);

        /* ---------------------------------------------------------------- */
        // 敵状態データ
        [System.Serializable]
        public class StatusData
        {
            // 攻撃可能位置
            public TargetDirection attackTargetDir;
            // 射撃可能範囲
            public float shootRangeMin = 2.0f;
            /// <summary>
            /// The range is an open interval: a distance of exactly 2.0 or 4.5 does not allow a
            /// throw. With a level ratio of 1.2, the maximum becomes 5.4 after initialization,
            /// while the minimum stays unchanged.
            /// </summary>
            public float shootRangeMax = 4.5f;
            // 隠れ状態
            public bool isHide = false;
            // 弾発射位置
            public GameObject pivotBulletFirePoint = null;
            // 手榴弾投げるタイム.
            public float grenadeThrowTime = 1.0f;
            // 手榴弾危険報知タイム.
            public float grenadeWarningTime = 1.0f;
            // 攻撃判定位置.
            public GameObject pivotAttackPunch = null;
            // 角度
            public Vector3 characterDir = Vector3.right;
        }

        #region - override function -
        /* ---------------------------------------------------------------- */
        // 初期化
        protected override void Start()
        {
            // 親クラス通知.
            base.Start();

            // Queues only the initialization task; Update runs nothing else until it completes.
            m_taskManager.Add((int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task(Task_Initialize), null);
        }

        /* ---------------------------------------------------------------- */
        // 更新
        protected override void Update()
        {
            // 親クラス関数呼び出し.
            base.Update();

            // 初期化以外を処理しない.
            if (!m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE))
            {
                // Task_Initialize returns false until the player exists and is initialized, so
                // every other category waits until then.
                m_taskManager.Execute((int)TASK_TYPE.INITIALIZE);
                // The return means the other categories start running on the frame after
                // initialization succeeds, not on the same frame.
                return;
            }

            // 更新停止中.
            if (IsPause())
            {
                // The pause check comes after the initialization step, so initialization can still
                // finish while the game is paused.
                return;
            }

            // Starts at 1 to skip INITIALIZE, then runs the categories in enum order. SYSTEM runs
            // before STATE, so a hide flag queued by ControlHide or ControlEnd takes effect before
            // the state task of that frame runs.
            for (int i = 1; i < (int)TASK_TYPE.MAX_NUM; ++i)
            {
                m_taskManager.Execute(i);
            }
        }
        #endregion

        #region - interface IUnitCollision -
        /* ---------------------------------------------------------------- */
        /// <summary>
        /// コリジョン判定(床)開始時に呼び出されます.
        /// </summary>
        public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
        {
            // 親クラス通知.
            base.OnUnitCollisionEnter2D(colData);
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// コリジョン判定(床)中に呼び出されます.
        /// </summary>
        public override void OnUnitCollisionStay2D(UnitCollisionData colData)
        {
            // 親クラス通知.
            base.OnUnitCollisionStay2D(colData);

            // トリガーコリジョン.
            if (colData.myUnitCol is TriggerCollision)
            {
                // コリジョン情報.
                TriggerCollision tTriggerCollision = (TriggerCollision)colData.myUnitCol;
                // The trigger's message identifies which range the collision belongs to; only
                // "AttackPunchRange" is acted on below.
                string strMessage = tTriggerCollision.GetMessage();
                // プレイヤー情報.
                Player tPlayer = ContraGameEngine.GetCommonWork().Player;

                // A punch is considered only when the player exists, is not currently damaged and
                // is standing on the ground.
                if (tPlayer != null && !tPlayer.IsDamage() && tPlayer.IsGround() && strMessage.Equals("AttackPunchRange"))
                {
                    // Only an active ordinary state can be interrupted. An empty STATE, manual
                    // control, a punch already under way, the dead state or a dead trooper all
                    // block a new punch, so staying in range does not restart the punch every
                    // frame.
                    if (!m_taskManager.IsEmpty((int)TASK_TYPE.STATE)
                        && !m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl))
                        && !m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_AttackPunch))
                        && !m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead))
                        && !IsDead())
                    {
                        // The running state is replaced by this sequence: the punch, a 1.0 second
                        // wait, then Task_AttackEnd to clear the attack animation flag.
                        m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);

                        m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_AttackPunch), null);
                        m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(Task_Wait), 1.0f);
                        m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(Task_AttackEnd), null);
                    }

                    return;
                }
            }
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// コリジョン判定(床)終了時に呼び出されます.
        /// </summary>
        public override void OnUnitCollisionExit2D(UnitCollisionData colData)
        {
            // 親クラス通知.
            base.OnUnitCollisionExit2D(colData);
        }
        #endregion

        #region - function -
        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 操作終了状態を開始します.
        /// </summary>
        public override void ControlEnd()
        {
            // A dead trooper, or one already in the death sequence, ignores the request.
            if (IsDead()
                || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead)))
            {
                return;
            }

            // Acts only when the trooper is in the manual-control state that ControlHide set up.
            if (!m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl)))
            {
                return;
            }

            // Clears the manual-control state, queues Task_Hide(false) in SYSTEM so the trooper
            // can be targeted again, and resumes the grenade attack state.
            m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);

            // 移動状態設定.
            m_taskManager.Add((int)TASK_TYPE.SYSTEM, new LORBERIA.TaskManager.Task(Task_Hide), false);
            m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Attack), null);
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 操作隠れ状態を開始します.
        /// </summary>
        public virtual void ControlHide()
        {
            // 移動状態設定.
            m_taskManager.Add((int)TASK_TYPE.SYSTEM, new LORBERIA.TaskManager.Task(Task_Hide), true);

            // The hide flag above is queued before this check, so it is set even when the trooper
            // is dead.
            if (IsDead()
                || m_taskManager.IsTaskType((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead)))
            {
                return;
            }

            // Replaces the current state with manual control, which idles until ControlEnd
            // switches it back.
            m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
            m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ManualControl), null);
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// ターゲットの対象として情報を取得できるかを返す.
        /// </summary>
        public override bool IsTargetEnable()
        {
            // A hidden trooper is never offered as a target, even when the base class would allow
            // it.
            if (!base.IsTargetEnable())
            {
                return false;
            }

            if (m_enemyStatus.isHide)
            {
                return false;
            }

            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 攻撃を実行.
        /// </summary>
        private void ExecuteAttack(Vector3 targetPos)
        {
            // 弾情報取得.
            Bullet.Status tBulletStatus = Bullet.GetStatus(ContraType.BULLET_TYPE.ENEMY_GRENADE, 0);

            // 攻撃タイミングを考慮
            float fReloadTime = tBulletStatus.reload;

            // 攻撃.
            m_taskManager.Add((int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(Task_AttackBomb), targetPos);
            // The reload wait keeps ATTACK non-empty after the throw. Because StateTask_Attack
            // only starts a throw when ATTACK is empty, the bullet's reload value sets the gap
            // between grenades.
            m_taskManager.Add((int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(Task_Wait), fReloadTime);
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 移動処理のキャラクター方向変更.
        /// </summary>
        protected override bool ChangeCharacterDir(Vector3 dir, bool move)
        {
            // 親クラス関数呼び出し.
            bool bRet = base.ChangeCharacterDir(dir, true);

            // ひだり
            if (dir.x < 0)
            {
                // A dir.x of exactly zero reaches neither branch, so the animation side stays as
                // it was.
                if (m_animationController != null)
                {
                    m_animationController.SetStateLeft();
                }
            }
            // みぎ
            else if (0 < dir.x)
            {
                if (m_animationController != null)
                {
                    m_animationController.SetStateRight();
                }
            }

            // 向き変更のアニメーション反映.
            if (bRet)
            {
                // Runs only when the base call returns true, after the left or right state has
                // been set above.
                m_animationController.ChangeAnimation();
            }

            // The base call always receives true for move, whatever the caller passed.
            return bRet;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 射撃可能距離かどうか.
        /// </summary>
        private bool IsAttackEnableDistance()
        {
            // カメラ内.
            if (!IsInnerCamera(ContraGameEngine.GetInstance().GetGameCamera()))
            {
                // The camera check comes first, so the distance is only measured when the trooper
                // is on screen.
                return false;
            }

            Player tPlayer = ContraGameEngine.GetCommonWork().Player;

            // 距離.
            Vector3 targetPos = tPlayer.transform.position;
            // Example: a player 3.0 units away with the default range of 2.0 to 4.5 gives true;
            // 4.5 units away gives false.
            float fDistance = LORBERIA.Math2D.Magnitude(targetPos, transform.position);
            if (m_enemyStatus.shootRangeMin < fDistance
                && fDistance < m_enemyStatus.shootRangeMax)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region - task function -
        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 初期化待ち
        /// </summary>
        private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // プレイヤー情報取得.
            Player tPlayer = ContraGameEngine.GetCommonWork().Player;
            if (tPlayer == null || !tPlayer.IsInitialized())
            {
                // Returning false keeps this task queued, so the whole update is held until the
                // player finishes initializing.
                return false;
            }

            // コンポーネント設定.
            SetupComponent();

            // レベルパラメータ.
            GameLevelParameter tLevelParameter = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelParameter();

            // レベルによるパラメータ設定.
            if (tLevelParameter != null)
            {
                // Runs only once, because this task returns true after the first successful pass.
                // Only the maximum of the range scales.
                m_enemyStatus.shootRangeMax *= tLevelParameter.enemyGrenadeRangeRatio;
            }

            // 向き判定.
            Vector3 vPlayerDelta = tPlayer.transform.position - transform.position;
            // A player at exactly the same x counts as left. Facing left is shown by mirroring the
            // x scale.
            m_charaStatus.characterDir = (0 < vPlayerDelta.x) ? Vector3.right : Vector3.left;
            // 左向きはスケール変更.
            if (m_charaStatus.characterDir.x < 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }

            GameObject tUnitGraphics2DObject = GetUnitGraphics2DObject();
            // The controller sits on the graphics object, not on this object.
            m_animationController = tUnitGraphics2DObject.GetComponent<GrenadeTrooperAnimationController>();
            if (m_animationController != null)
            {
                // 表示状態のクリア.
                m_animationController.ClearState();
            }

            // ピボットオブジェクト取得.
            GameObject tPivotObject = GetUnitPivotObject();
            if (tPivotObject != null)
            {
                // 子オブジェクト探索.
                Transform tFindTransform = null;

                // 弾発射位置.
                tFindTransform = tPivotObject.transform.FindChild("[BulletFirePoint]");
                // The fire point is optional here; Task_AttackBomb uses it to place each grenade.
                if (tFindTransform != null)
                {
                    m_enemyStatus.pivotBulletFirePoint = tFindTransform.gameObject;
                }

                // パンチ攻撃位置.
                tFindTransform = tPivotObject.transform.FindChild("[AttackPunchPoint]");
                if (tFindTransform != null)
                {
                    // Task_AttackPunch returns at once when this pivot is missing.
                    m_enemyStatus.pivotAttackPunch = tFindTransform.gameObject;

                    // パンチ攻撃判定を切っておく.
                    PlayerDamageCollision tPlayerDamageCollision = m_enemyStatus.pivotAttackPunch.GetComponentInChildren<PlayerDamageCollision>();
                    if (tPlayerDamageCollision != null)
                    {
                        // The punch hit area starts switched off; Task_AttackPunch turns it on
                        // only for the frames of a punch.
                        tPlayerDamageCollision.SetCollisionEnable(false);
                    }
                }
            }

            // 物理量を無くす.
            GetComponent<Rigidbody2D>().velocity = Vector3.zero;

            // タスク突っ込み.
            m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Attack), null);
            // DIE_CHECK and NON_STATE_CHECK run for the trooper's whole life; STATE starts in the
            // grenade attack state.
            m_taskManager.Add((int)TASK_TYPE.DIE_CHECK, new LORBERIA.TaskManager.Task(Task_DieCheck), null);
            m_taskManager.Add((int)TASK_TYPE.NON_STATE_CHECK, new LORBERIA.TaskManager.Task(Task_NonStateCheck), null);

            // 初期化終了通知.
            InitializeFinished();

            // Returning true empties INITIALIZE, so Update runs the other categories from the next
            // frame.
            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// マニュアル操作状態.
        /// </summary>
        private bool StateTask_ManualControl(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Never finishes, so it holds STATE, and keeps NON_STATE_CHECK from ending control,
            // until ControlEnd or a death replaces it.
            return false;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 攻撃状態.
        /// </summary>
        private bool StateTask_Attack(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // プレイヤー情報取得.
            Player tPlayer = ContraGameEngine.GetCommonWork().Player;
            if (tPlayer == null)
            {
                // This state never returns true, so it keeps polling each frame until another
                // state replaces it.
                return false;
            }

            // 接地していなければ、攻撃できない.
            if (!m_commonStatus.isGround)
            {
                return false;
            }

            // 方向チェック.
            Vector3 vPlayerDelta = tPlayer.transform.position - transform.position;
            Vector3 dir = (0 < vPlayerDelta.x) ? Vector3.right : Vector3.left;
            // The trooper turns to face the player every frame, even when no throw follows.
            ChangeCharacterDir(dir, true);

            // ターゲットが取得できないか、描画領域外.
            if (!this.IsAttackEnable())
            {
                // IsAttackEnable comes from the base class; the comment above gives its meaning.
                return false;
            }

            // ターゲットの位置が射撃可能距離に入っているかの判定.
            if (IsAttackEnableDistance() && m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK))
            {
                // Filled by GetGroundPosition with the ground point under the player; that point
                // becomes the grenade's target.
                Vector3 pos = Vector3.zero;
                bool bGround = tPlayer.GetGroundPosition(ref pos, 0.0f);
                // The 1.0 radius keeps a second grenade from being aimed at a spot that already
                // has one near it.
                if (bGround && !IsUtility.IsOtherGrenade(pos, 1.0f))// 接地していて、他の手榴弾が近くにない場合.
                {
                    // 手榴弾を投げる.
                    ExecuteAttack(pos);
                }
            }

            // Always false, so the attack state stays active; each throw runs separately in
            // ATTACK.
            return false;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 攻撃(パンチ)状態.
        /// </summary>
        private bool StateTask_AttackPunch(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 開始.
            if (nExecNum == 1)
            {
                // Clearing ATTACK cancels any grenade throw or reload wait in progress before the
                // punch task is queued.
                m_taskManager.RemoveCategory((int)TASK_TYPE.ATTACK);
                m_taskManager.Add((int)TASK_TYPE.ATTACK, new LORBERIA.TaskManager.Task(Task_AttackPunch), null);
                // The first call only queues the punch; later calls wait for its animation.
                return false;
            }

            // アニメーション再生中.
            if (m_animationController != null)
            {
                if (!m_animationController.IsAnimationFinished())
                {
                    // Holds the state until the punch animation has played through.
                    return false;
                }
            }

            m_animationController.SetStateAttack(false);
            m_animationController.ChangeAnimation();

            // 待ち
            float fWaitTime = 1.0f;
            // These two tasks are added behind whatever OnUnitCollisionStay2D already queued after
            // the punch, so the grenade state resumes only after both waits have passed.
            this.m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(Task_Wait), fWaitTime);
            this.m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Attack), null);

            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 死亡状態開始.
        /// </summary>
        private bool StateTask_Dead(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Calls are counted from 1: the first call launches the knockback, the second switches
            // the animation, and the third drops the item and ends the state.
            if (nExecNum == 1)
            {
                // プレイヤー情報取得.
                Player tPlayer = ContraGameEngine.GetCommonWork().Player;

                // プレイヤーと逆向きにする.
                Vector3 vPlayerDelta = transform.position - tPlayer.transform.position;
                // vPlayerDelta points from the player to the trooper, so the negated vector passed
                // here points from the trooper toward the player.
                ChangeCharacterDir(-vPlayerDelta, true);

                // ノックバック.
                float fKnockUpRandom = UnityEngine.Random.Range(0.5f, 1.5f);
                // The push points away from the player with an upward part of 0.5 to 1.5. The sum
                // is normalized, then scaled to a force of 400, and gravity is doubled for the
                // fall.
                vPlayerDelta = LORBERIA.Math2D.Normalized(vPlayerDelta) + (Vector3.up * fKnockUpRandom);
                GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                GetComponent<Rigidbody2D>().AddForce(LORBERIA.Math2D.Normalized(vPlayerDelta) * 400.0f);
                GetComponent<Rigidbody2D>().gravityScale = 2.0f;

                // 当たり判定オフ.
                SetAllCollisionEnable(false);
                // All collision is turned off, so the falling body neither hits nor can be hit.
                return false;
            }
            // 落下中.
            else if (nExecNum == 2)
            {
                if (m_animationController != null)
                {
                    m_animationController.SetStateDamage(0);
                    m_animationController.ChangeAnimation();
                }
                return false;
            }

            // アイテムをドロップする.
            DropItem(true);
            // Finishing this task leaves STATE empty.
            return true;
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
                // Runs every frame and finishes only once, on death.
                return false;
            }

            // 死亡状態.
            m_taskManager.RemoveAll();
            // RemoveAll clears every category, including this check and NON_STATE_CHECK, so
            // afterwards only the death sequence runs.
            m_taskManager.Add((int)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead), null);
            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 非状態チェック.
        /// </summary>
        private bool Task_NonStateCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // タスク内容がない場合コントロール終了.
            if (m_taskManager.IsEmpty((int)TASK_TYPE.STATE))
            {
                // ControlKill is called on every frame that STATE is empty, because this task
                // never finishes.
                ControlKill(true);
            }

            return false;
        }
        /// <summary>
        /// Generic timer. tParam must hold a float number of seconds. With 1.0, the task finishes
        /// on the first call where the elapsed time reaches 1.0.
        /// </summary>
        private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 停止タイマー.
            float fWaitTime = (float)tParam;

            if (fExecSec < fWaitTime)
            {
                return false;
            }

            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 攻撃終了.
        /// </summary>
        private bool Task_AttackEnd(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // アニメーションコントローラー反映.
            if (m_animationController != null)
            {
                // Clears only the attack flag; it does not call ChangeAnimation.
                m_animationController.SetStateAttack(false);
            }

            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 攻撃(爆弾)状態.
        /// </summary>
        private bool Task_AttackBomb(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // プレイヤー.
            Player tPlayer = ContraGameEngine.GetCommonWork().Player;
            if (tPlayer == null || tParam == null)
            {
                // Without a player or a target position the throw is abandoned and ATTACK moves on
                // to the reload wait.
                return true;
            }

            // The ground point under the player, taken from StateTask_Attack through
            // ExecuteAttack.
            Vector3 targetPos = (Vector3)tParam;

            // 攻撃開始.
            if (nExecNum == 1)
            {
                // アニメーションコントローラー反映.
                if (m_animationController != null)
                {
                    m_animationController.SetStateAttack(true);
                    m_animationController.SetStateAttackTypeBomb();
                    m_animationController.ChangeAnimation();
                }

                // The first call starts the bomb animation; the grenade itself is released on a
                // later call.
                return false;
            }

            // 爆弾発射.
            if (m_taskManager.GetLocalData(tThis) == null)
            {
                // 発射タイミング調整.
                float fBulletFireTiming = 0.4f;
                float fThrowTiming = m_animationController.GetNormalizedTime();
                // The grenade is released once the animation passes 0.4 of its normalized time, so
                // it matches the throwing pose.
                if (fBulletFireTiming < fThrowTiming)
                {
                    // 発射オフセットポイント.
                    Vector3 origin = m_enemyStatus.pivotBulletFirePoint.transform.position;

                    // 攻撃生成.
                    Bullet tBullet = Bullet.CreateBullet(this, ContraType.BULLET_TYPE.ENEMY_GRENADE, origin, 0);

                    // 投擲アイテム.
                    if (tBullet is Grenade)
                    {
                        // 手榴弾.
                        Grenade tGrenade = (Grenade)tBullet;
                        Rect rect = tGrenade.GetUnitGraphics2DBounds();

                        // 着弾位置を手榴弾の下端に合わせる.
                        float fBottomRate = (rect.center.y - rect.yMin);
                        // Raises the target by the distance from the sprite's center to its lower
                        // edge. Example: a center at y 0.3 and a bottom at 0.1 lift the target by
                        // 0.2, so the grenade's bottom, not its center, lands on the ground.
                        targetPos.Set(targetPos.x, targetPos.y + fBottomRate, targetPos.z);

                        // 飛距離の違いによって高さを変更.
                        float fHeight = 0;
                        float fDistance = targetPos.y - origin.y;
                        if (0.0f < fDistance)
                        {
                            // For a target above the release point, the arc's height is a random 2
                            // to 4 plus that difference. Example: a target 1.0 higher gives a
                            // height of 3 to 5. Level or lower targets get a flat 1 to 1.5.
                            fHeight = UnityEngine.Random.Range(2.0f, 4.0f) + fDistance;
                        }
                        else
                        {
                            fHeight = UnityEngine.Random.Range(1.0f, 1.5f);
                        }

                        Bullet.Status tStatus = Bullet.GetStatus(ContraType.BULLET_TYPE.ENEMY_GRENADE, 0);
                        tGrenade.Throw(targetPos, fHeight, tStatus.speed);

                        // SE.
                        ContraGameEngine.GetInstance().GetSoundEngine().Play(SoundDefine.LabelString.CT_SE_ENE_THROW, 0.0f, -1);
                    }

                    // Marks this task as having thrown, whether or not the created bullet was a
                    // Grenade.
                    m_taskManager.SetLocalData(tThis, true);
                }
            }

            // アニメーション再生中.
            if (m_animationController != null)
            {
                if (!m_animationController.IsAnimationFinished())
                {
                    // The task stays until the throw animation ends; only then does the reload
                    // wait queued behind it start.
                    return false;
                }
            }

            // 攻撃終了.
            m_animationController.ClearState();
            m_animationController.ChangeAnimation();
            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 攻撃(パンチ)状態.
        /// </summary>
        private bool Task_AttackPunch(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            PlayerDamageCollision[] tAreaUnits = null;

            // 開始.
            if (nExecNum == 1)
            {
                if (m_enemyStatus.pivotAttackPunch == null)
                {
                    // Without a punch pivot the punch ends at once, with no animation or hit.
                    return true;
                }

                // パンチ攻撃.
                if (m_animationController != null)
                {
                    // パンチ設定.
                    m_animationController.SetStateAttack(true);
                    m_animationController.SetStateAttackTypePunch();
                    m_animationController.ChangeAnimation();
                }

                // パンチ判定オン.
                tAreaUnits = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>();
                if (tAreaUnits == null || tAreaUnits.Length == 0)
                {
                    // With no hit areas under the pivot, the task ends after starting the
                    // animation.
                    return true;
                }

                foreach (UnitCollision col in tAreaUnits)
                {
                    col.SetCollisionEnable(true);
                }
                // The hit areas are switched on at the end of the first call and stay on through
                // the second.
                return false;
            }

            // 少し当たり判定を残す.
            if (nExecNum <= 2)
            {
                // The second call only keeps the hit areas active for one more frame.
                return false;
            }

            // パンチ判定オフ.
            tAreaUnits = m_enemyStatus.pivotAttackPunch.GetComponentsInChildren<PlayerDamageCollision>();
            foreach (UnitCollision col in tAreaUnits)
            {
                // Switched off on the third call; Task_AttackPunch finishes here.
                col.SetCollisionEnable(false);
            }

            // 終了.
            return true;
        }

        /* ---------------------------------------------------------------- */
        /// <summary>
        /// 隠れ状態設定.
        /// </summary>
        private bool Task_Hide(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // tParam must be a bool. The task runs once and sets the flag that IsTargetEnable
            // reads.
            bool bHide = (bool)tParam;
            m_enemyStatus.isHide = bHide;
            return true;
        }
        #endregion
    }
}
