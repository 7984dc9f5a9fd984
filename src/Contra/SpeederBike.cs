/*
 * Drives a flying bike enemy as a chain of tasks in LORBERIA.TaskManager groups, where a task
 * returning false runs again next frame and returning true ends it. Update runs the INITIALIZE
 * group alone until it empties, then, unless paused, runs every other group in enum order each
 * frame, so a velocity queued in MOVE by a STATE task is applied in the same frame. The STATE
 * group holds the behaviour loop: hide, fly in from the screen edge, hover while tracking the
 * camera and the player's height, then charge across the screen and either re-enter after a delay
 * or destroy itself. An optional intro first rises and flies off-screen along a set angle.
 * Task_DieCheck watches health, clears all tasks and switches to the death state, which drifts,
 * falls slowly and spawns explosion effects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Contra
{
    /// <summary>
    /// Enemy whose per-frame logic is carried out entirely by queued task callbacks sharing
    /// m_taskManager, with positions and speeds read from the game camera and the player.
    /// </summary>
    public class SpeederBike : Enemy
    {
        /// <summary>
        /// Per-enemy data filled during Task_Initialize; body and pivotBulletFirePoint stay null if
        /// the matching child objects are not found.
        /// </summary>
        public class StatusData
        {
            public BodyCollision body;
            public GameObject pivotBulletFirePoint;
            public Vector3 characterDir = Vector3.right;

            /// <summary>
            /// IsAttack fires only when the player distance is strictly between shootRangeMin and
            /// shootRangeMax.
            /// </summary>
            public float shootRangeMin = 8.0f;
            public float shootRangeMax = 20.0f;
        }
        /// <summary>
        /// The numeric order is the execution order in Update: STATE runs before MOVE, so a
        /// velocity queued by a state task takes effect in the same frame.
        /// </summary>
        enum TASK_TYPE
        {
            INITIALIZE,

            STATE,
            MOVE,
            ATTACK,
            DAMAGE,
            DIE_CHECK,
            CHANGE_ANIM,

            /// <summary>
            /// Upper bound for the group loop in Update, not a real group.
            /// </summary>
            MAX_NUM,
        }
        /// <summary>
        /// Effect prefabs loaded once in Task_Initialize; prefabDamageEffect stays empty if its
        /// load fails.
        /// </summary>
        private class PrefabData
        {
            public GameObject prefabBlustEffect = null;
            public List<GameObject> prefabDamageEffect = new List<GameObject>();
        }

        /// <summary>
        /// When true, the bike destroys itself after a charge leaves the screen instead of waiting
        /// and re-entering.
        /// </summary>
        [SerializeField]
        private bool m_screenOutDelete = false;

        /// <summary>
        /// Settings for the optional intro, in which the bike floats up and flies off-screen before
        /// its first normal entry.
        /// </summary>
        [System.Serializable]
        private class StartScreenOutData
        {
            public bool enable = false;
            /// <summary>
            /// Direction for the intro flight, turned into a vector by Math2D.GetVectorAngle in
            /// Task_Initialize.
            /// </summary>
            public float angle = 180.0f;

            /// <summary>
            /// Computed from angle during Task_Initialize, so it is zero until then.
            /// </summary>
            [HideInInspector]
            public Vector2 dir = Vector2.zero;
        }

        /// <summary>
        /// Delay passed to StateTask_Hide after a charge exits, before the bike reappears.
        /// </summary>
        [SerializeField]
        private float m_entryWaitTiem = 3.0f;
        /// <summary>
        /// Seconds spent in StateTask_Ready hovering before the charge starts.
        /// </summary>
        [SerializeField]
        private float m_chargeWaitTime = 3.0f;
        [SerializeField]
        private StartScreenOutData m_startScreenOut = new StartScreenOutData();

        /// <summary>
        /// Single task manager owning every group in TASK_TYPE; its group index comes from casting
        /// TASK_TYPE values.
        /// </summary>
        private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager(10, 50);
        private PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");
        private PrefabData m_prefabData = new PrefabData();
        private StatusData m_enemyStatus = new StatusData();
        private Animator m_animationController = null;
        private SoundEngine m_soundEngine = null;

        public SpeederBike() :
            base()
        {
        }

        /// <summary>
        /// Queues Task_Initialize; nothing else runs until that group empties, which waits for the
        /// player to be ready.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.INITIALIZE, this.Task_Initialize);

            m_isCheckLockScreenOut = false;
        }
        /// <summary>
        /// Per frame, runs initialization exclusively, then stops while paused, then runs groups
        /// STATE through CHANGE_ANIM once each in enum order.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (!m_taskManager.IsEmpty((LORBERIA.TaskManager.ID)TASK_TYPE.INITIALIZE) )
            {
                m_taskManager.Execute((LORBERIA.TaskManager.ID)TASK_TYPE.INITIALIZE, true);
                return;
            }

            if (IsPause())
            {
                return;
            }

            // Starts just after INITIALIZE and stops before MAX_NUM, so the loop covers STATE,
            // MOVE, ATTACK, DAMAGE, DIE_CHECK and CHANGE_ANIM.
            for (int i = (int)TASK_TYPE.INITIALIZE + 1; i < (int)TASK_TYPE.MAX_NUM; ++i)
            {
                m_taskManager.Execute((LORBERIA.TaskManager.ID)i, true);
            }
        }

        /// <summary>
        /// Called from Task_Initialize once the player exists; makes the body kinematic and turns
        /// foot colliders into triggers so the bike is moved only by the velocities set in
        /// Task_Move.
        /// </summary>
        protected override bool SetupComponent()
        {
            base.SetupComponent();

            GameObject owner_unit = GetUnitCollisionObject();

            var rigidbody2d = gameObject.GetComponent<Rigidbody2D>();
            if (rigidbody2d != null)
            {
                // A kinematic Rigidbody2D ignores gravity and forces but still moves by its
                // velocity, which is how every movement task drives the bike.
                rigidbody2d.isKinematic = true;
            }

            if (owner_unit != null)
            {
                FootCollision[] col = owner_unit.GetComponentsInChildren<FootCollision>();
                foreach (FootCollision c in col)
                {
                    // Trigger colliders make no physical contact, so the feet never rest on or
                    // collide with terrain while the bike flies.
                    c.GetComponent<Collider2D>().isTrigger = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Reacts to the body being hit by a damage collider, starting one wound effect once health
        /// drops below half.
        /// </summary>
        public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
        {
            if (!IsInitialized())
            {
                return;
            }

            base.OnUnitCollisionEnter2D(colData);

            if ( colData.myUnitCol is BodyCollision &&
                colData.hitUnitCol is DamageCollision)
            {

                // Skips the effect once dead or after the death state is already running.
                if ( !IsDead()&&
                    !m_taskManager.IsTaskType((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_Dead)))
                {
                    var colBody = colData.myUnitCol as BodyCollision;

                    // Example: a body at 40% health with no damage effect started yet queues
                    // Task_Damage; at 60%, or once one effect has started, nothing is added.
                    if ( !IsStartDamageEffectMax() &&
                        colBody.GetHitPointPercent() < 0.5f &&
                        GetStartDamageEffectNum() < 1)
                    {
                        m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.DAMAGE, this.Task_Damage);
                    }
                }

            }
        }

        /// <summary>
        /// Keeps the bike untargetable while it waits to come on screen or flies off-screen during
        /// the intro.
        /// </summary>
        public override bool IsTargetEnable()
        {
            if (!base.IsTargetEnable())
            {
                return false;
            }

            if ( m_taskManager.IsTaskType((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_ScreenInWait)) ||
                m_taskManager.IsTaskType((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, new LORBERIA.TaskManager.Task(StateTask_StartScreenOut)))
            {
                return false;
            }

            return true;
        }

        public void SetScreenOutDelete(bool enalbe)
        {
            m_screenOutDelete = enalbe;
        }

        /// <summary>
        /// Queues one shot in the ATTACK group, which runs after STATE in the same frame.
        /// </summary>
        private void ExecuteAttack()
        {
            m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.ATTACK, this.Task_AttackShot);
        }


        /// <summary>
        /// Uses the straight-line distance to the player; example with the defaults: 8.0 exactly or
        /// 20.0 exactly returns false, 12.0 returns true.
        /// </summary>
        private bool IsAttack()
        {
            Player player = ContraGameEngine.GetCommonWork().Player;

            float length = LORBERIA.Math2D.Magnitude(
                player.transform.position - transform.position );

            if ( m_enemyStatus.shootRangeMin < length &&
                length < m_enemyStatus.shootRangeMax)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Retries each frame until the player exists and is initialized, then sets up components,
        /// facing, prefabs and references, and seeds the die check and the STATE chain.
        /// </summary>
        private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            Player player = ContraGameEngine.GetCommonWork().Player;
            if (player == null || !player.IsInitialized())
            {
                return false;
            }

            SetupComponent();

            Vector3 vec = player.transform.position - transform.position;
            // Faces toward the player on x; when both x values are equal the bike faces left.
            m_charaStatus.characterDir = (0.0 < vec.x) ? Vector3.right : Vector3.left;
            // Mirrors the graphics by negating the x scale when facing left.
            if (m_charaStatus.characterDir == Vector3.left)
            {
                transform.localScale = new Vector3(
                    -transform.localScale.x,
                    transform.localScale.y,
                    transform.localScale.z);
            }

            var resMana = ContraGameEngine.GetInstance().GetResourceManager();

            m_prefabData.prefabBlustEffect = resMana.Load(
                m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust01")) as GameObject;

            GameObject prefabDamageEffect = resMana.Load(
                m_commonBundlePath.GetPath("Prefab/Effect", "wound_a")) as GameObject;
            if (prefabDamageEffect != null)
            {
                m_prefabData.prefabDamageEffect.Add(prefabDamageEffect);
            }

            GameObject owner_pivot = GetUnitPivotObject();
            if (owner_pivot != null)
            {
                Transform trans_BulletFire = owner_pivot.transform.FindChild("[BulletFirePoint]");
                if (trans_BulletFire != null)
                {
                    m_enemyStatus.pivotBulletFirePoint = trans_BulletFire.gameObject;
                }
            }

            GameObject owner_unit = GetUnitCollisionObject();
            // The body found here supplies the bounds for explosion placement in StateTask_Dead.
            m_enemyStatus.body = owner_unit.GetComponentInChildren<BodyCollision>();

            GameObject owner_graphics = GetUnitGraphics2DObject();
            m_animationController = owner_graphics.GetComponent<Animator>();

            m_soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();

            // Starts health monitoring; it runs every frame until the bike dies.
            m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.DIE_CHECK, this.Task_DieCheck);

            // The intro queues five STATE tasks in order: wait until on camera, float up, fly
            // off-screen, wait 1.5 s, then the normal hidden entry.
            if (m_startScreenOut.enable)
            {
                float wait_time = 1.5f;
                m_startScreenOut.dir = LORBERIA.Math2D.GetVectorAngle(m_startScreenOut.angle);

                m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, this.StateTask_ScreenInWait);
                m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, this.StateTask_FloatWait);
                m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, this.StateTask_StartScreenOut);
                // The wait time reaches Task_Wait as its tParam.
                m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, this.Task_Wait, wait_time);
                m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, this.StateTask_Hide);
            }
            else
            {
                // Without the intro, Hide gets no tParam, so the bike appears on its first
                // execution without waiting.
                m_taskManager.Add((LORBERIA.TaskManager.ID)TASK_TYPE.STATE, this.StateTask_Hide);
            }

            InitializeFinished();

            return true;
        }

        /// <summary>
        /// Turns collisions off and faces the intro direction on the first run, then finishes once
        /// the bike is inside the camera view.
        /// </summary>
        private bool StateTask_ScreenInWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (nExecNum == 1)
            {
                SetAllCollisionEnable(false);
                ChangeCharacterDir(m_startScreenOut.dir);
            }

            if (!IsInnerCamera(ContraGameEngine.GetInstance().GetGameCamera()))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Raises the bike 0.5 units over 1 second, easing with Mathf.Sin of R_PI_H times t; once
        /// fExecSec reaches 1.0 it snaps to the top position and finishes.
        /// </summary>
        private bool StateTask_FloatWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            float float_time = 1.0f;
            float float_high = 0.5f;

            if (nExecNum == 1)
            {
                // Saves the start position as task-local data so each frame interpolates from the
                // same base.
                m_taskManager.SetLocalData(tThis, transform.position);
            }

            Vector3 basePos = (Vector3)m_taskManager.GetLocalData(tThis);
            Vector3 nextPos = new Vector3(basePos.x, basePos.y + float_high, basePos.z);

            float t = fExecSec / float_time;

            if (1.0f <= t)
            {
                transform.position = nextPos;
                return true;
            }

            float pos_t = Mathf.Sin(LORBERIA.Math2D.R_PI_H * t);
            transform.position = basePos + (nextPos - basePos) * pos_t;

            return false;
        }
        /// <summary>
        /// Flies along the intro direction with a speed that grows linearly with time, e.g. at 2 s
        /// it moves twice as fast as at 1 s, until the bike leaves an enlarged viewport area.
        /// </summary>
        private bool StateTask_StartScreenOut(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (nExecNum == 1)
            {
                if (m_animationController != null)
                {
                    m_animationController.Play("run");
                }

                if (m_charaStatus.characterDir.x < 0.0f)
                {
                    m_soundEngine.Play(SoundDefine.LabelString.CT_SE_SBIKE_MOVE_R, 0.0f, -1);
                }
                else
                {
                    m_soundEngine.Play(SoundDefine.LabelString.CT_SE_SBIKE_MOVE_L, 0.0f, -1);
                }
            }

            float accelTime = fExecSec;

            Vector2 dir = m_startScreenOut.dir;
            var moveVec = dir * (m_speed * accelTime);

            // Task_Move also turns the bike toward the movement vector.
            m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, moveVec);


            var camera = ContraGameEngine.GetInstance().GetGameCamera();
            Vector3 screen_pos = camera.WorldToViewportPoint(transform.position);
            float screen_edge_x = 0.5f;
            float screen_edge_y = 0.2f;

            // The bike counts as on screen while its viewport x is between -0.5 and 1.5 and y
            // between -0.2 and 1.2, so it travels well past the visible edge before stopping.
            if (-screen_edge_x < screen_pos.x && screen_pos.x < 1.0f + screen_edge_x &&
                -screen_edge_y < screen_pos.y && screen_pos.y < 1.0f + screen_edge_y)
            {
                return false;
            }

            // 画面外に到達したら
            GetComponent<Rigidbody2D>().isKinematic = true;
            SetGraphicsEnable(false);

            // Stops the bike once it is off-screen and hidden.
            m_taskManager.Add((int)TASK_TYPE.MOVE, this.Task_Move, Vector2.zero);

            return true;
        }
        /// <summary>
        /// Hides and stops the bike, waits the optional delay in tParam, then shows it again facing
        /// the player and queues StateTask_Entry with a viewport target at the player's ground
        /// height.
        /// </summary>
        private bool StateTask_Hide(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (nExecNum == 1)
            {
                SetGraphicsEnable(false);
                SetAllCollisionEnable(false);
                m_taskManager.Add((int)TASK_TYPE.MOVE, this.Task_Move, Vector3.zero);
            }

            // tParam is m_entryWaitTiem when coming from StateTask_Charge and null when queued
            // from Task_Initialize.
            if (tParam != null)
            {
                float wait_time = (float)tParam;
                if (fExecSec < wait_time)
                {
                    return false;
                }
            }

            var player = ContraGameEngine.GetCommonWork().Player;
            if (player == null)
            {
                return false;
            }

            // 出現
            SetGraphicsEnable(true);
            SetAllCollisionEnable(true);
            {
                // プレイヤーがいる下をチェック
                GameObject owner_col = GetUnitCollisionObject();
                // Contact damage to the player stays off during entry and hovering until
                // StateTask_ChargeWait turns it back on.
                var pldmg_col = owner_col.GetComponentInChildren<PlayerDamageCollision>();
                if (pldmg_col != null)
                {
                    pldmg_col.SetCollisionEnable(false);
                }

                Vector3 vec = player.transform.position - transform.position;
                ChangeCharacterDir(vec);

                // Uses the ground under the player as the target height; if the player's foot is
                // higher above that ground than the player's rendered height, the player's own
                // position is used instead.
                Vector3 check_pos = player.transform.position;
                bool ena = player.GetGroundPosition(ref check_pos);
                if (ena && player.IsGround())
                {
                    Rect renderBounds = player.GetUnitGraphics2DWorldBounds(false);
                    var diff = Mathf.Abs(player.GetFoot().GetComponent<Collider2D>().bounds.min.y - check_pos.y);
                    if ( renderBounds.height < diff)
                    {
                        check_pos = player.transform.position;
                    }
                }

                GameObject owner_unit = gameObject;
                FootCollision col_foot = owner_unit.GetComponentInChildren<FootCollision>();
                // Distance from the transform to the bottom of the foot collider; subtracting it
                // from the target y lines the bike's foot up with that height.
                float diff_foot = col_foot.GetComponent<Collider2D>().bounds.min.y - transform.position.y;

                var camera = ContraGameEngine.GetInstance().GetGameCamera();
                Vector3 screen_pos = camera.WorldToViewportPoint(new Vector3(transform.position.x, check_pos.y - diff_foot, transform.position.z));

                // Enters near the screen side it comes from: facing left targets viewport x 0.95,
                // facing right targets 0.05.
                float offset_x = 0.95f;
                if (0.0f < m_charaStatus.characterDir.x)
                {
                    offset_x = 1.0f - offset_x;
                }

                if (m_animationController != null)
                {
                    m_animationController.Play("stand");
                }

                // The transform's z is passed as the viewport z, which ViewportToWorldPoint uses
                // as the distance from the camera.
                Vector3 entry_screen_pos = new Vector3(offset_x, screen_pos.y, transform.position.z);
                m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_Entry, entry_screen_pos);
            }
            return true;
        }
        /// <summary>
        /// Converts the viewport target to world space every frame so x follows the camera, while y
        /// is fixed at the first frame's value, and steers the bike onto that point.
        /// </summary>
        private bool StateTask_Entry(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            var player = ContraGameEngine.GetCommonWork().Player;
            if (player == null)
            {
                return false;
            }

            var camera = ContraGameEngine.GetInstance().GetGameCamera();

            Vector3 entry_screen_pos = (Vector3)tParam;
            Vector3 entry_point = camera.ViewportToWorldPoint(new Vector3(entry_screen_pos.x, entry_screen_pos.y, entry_screen_pos.z));

            if ( nExecNum == 1)
            {
                // Stores the first frame's world y so later camera movement does not shift the
                // entry height.
                m_taskManager.SetLocalData(tThis, entry_point.y);

                if ( m_charaStatus.characterDir.x < 0.0f)
                {
                    m_soundEngine.Play(SoundDefine.LabelString.CT_SE_SBIKE_ALERT_R, 0.0f, -1);
                }
                else
                {
                    m_soundEngine.Play(SoundDefine.LabelString.CT_SE_SBIKE_ALERT_L, 0.0f, -1);
                }
            }

            float check_y = (float)m_taskManager.GetLocalData(tThis);
            entry_point.Set(entry_point.x, check_y, 0.0f);

            if (nExecNum == 1)
            {
                // Starts 5 units behind the facing direction and 1 unit above the target, then
                // flies in.
                Vector3 offset = new Vector3(5.0f * -m_charaStatus.characterDir.x, 1.0f, 0.0f);
                transform.position = entry_point + offset;
            }

            float exec_time = 2.0f;

            Vector3 vec = entry_point - transform.position;
            // Velocity is proportional to the remaining offset, e.g. an offset of (4, -1) gives
            // (10, -1.5); it stops within 0.05 units or after 2 seconds, whichever comes first.
            if (0.05f < LORBERIA.Math2D.Magnitude(vec) && fExecSec < exec_time)
            {
                float x = vec.x * 2.5f;
                float y = vec.y * 1.5f;
                Vector2 moveVec = new Vector2(x, y);
                // The variant without a direction change keeps the bike facing forward even if it
                // overshoots and moves backward.
                m_taskManager.Add((int)TASK_TYPE.MOVE, Task_MoveNoCharaDir, moveVec);
                return false;
            }

            m_taskManager.Add((int)TASK_TYPE.MOVE, this.Task_Move, Vector2.zero);
            m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_Ready, m_chargeWaitTime);

            return true;
        }

        /// <summary>
        /// Hovers for tParam seconds, shooting once at the start if the player is in range, moving
        /// with the camera on x and drifting its y toward the player each frame.
        /// </summary>
        private bool StateTask_Ready(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            float waitTime = (float)tParam;
            float wavePos = 0.5f;
            float posOffsetMax = 0.015f;
            float posOffsetScale = 0.015f;

            var camera = ContraGameEngine.GetInstance().GetGameCamera();

            if (nExecNum == 1)
            {
                if ( IsAttackEnable() && IsAttack())
                {
                    ExecuteAttack();
                }

                // Records the camera x so later frames can add only the camera's movement since
                // the previous frame.
                m_taskManager.SetLocalData(tThis, camera.transform.position.x);
            }

            var player = ContraGameEngine.GetCommonWork().Player;
            if (player == null)
            {
                return false;
            }

            float basePos = (float)m_taskManager.GetLocalData(tThis);
            Vector3 offset = new Vector3(camera.transform.position.x - basePos, 0.0f, 0.0f);

            // カメラが移動した分さらに移動する
            if (!LORBERIA.Math2D.IsFlaotEqual(offset.x, 0.0f, 0.0001f))
            {
                transform.position += offset;
                m_taskManager.SetLocalData(tThis, camera.transform.position.x);
            }

            // Y座標を補間させる
            {
                // Per-frame step is 0.015 times the height gap; past 0.5 units it is at least
                // 0.015 in size, e.g. a gap of 0.6 gives 0.009, raised to 0.015, while a gap of
                // 0.3 gives 0.0045.
                float high = player.transform.position.y - transform.position.y;

                if (wavePos < Mathf.Abs(high))
                {
                    float mod = (high * posOffsetScale);
                    float modAbs = Mathf.Abs(mod);
                    if (modAbs < posOffsetMax)
                    {
                        mod = (mod < 0.0f) ? -posOffsetMax : posOffsetMax;
                    }
                    transform.position = new Vector3(transform.position.x, transform.position.y + mod, transform.position.z);
                }
                else
                {
                    float mod = (high * posOffsetScale);
                    transform.position = new Vector3(transform.position.x, transform.position.y + mod, transform.position.z);
                }
            }

            if (fExecSec < waitTime)
            {
                return false;
            }

            // tThis.group queues the next state in the same STATE group.
            m_taskManager.Add(tThis.group, this.StateTask_ChargeWait);

            return true;
        }

        /// <summary>
        /// Creeps forward at 1 unit per second with the run animation for 0.5 s, then re-enables
        /// player contact damage and starts the charge.
        /// </summary>
        private bool StateTask_ChargeWait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (nExecNum == 1)
            {
                Vector2 moveVec = new Vector2(m_charaStatus.characterDir.x * 1.0f, 0.0f);
                m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, moveVec);

                if (m_animationController != null)
                {
                    m_animationController.Play("run");
                }
            }

            float changeChargeTimeMin = 0.5f;
            if (fExecSec < changeChargeTimeMin)
            {
                return false;
            }

            GameObject owner_unit = GetUnitCollisionObject();
            var pldmg_col = owner_unit.GetComponentInChildren<PlayerDamageCollision>();
            if (pldmg_col != null)
            {
                pldmg_col.SetCollisionEnable(true);
            }

            m_taskManager.Add(tThis.group, this.StateTask_Charge);

            return true;
        }

        /// <summary>
        /// Speeds across the screen at m_speed times (elapsed seconds + 1), e.g. twice m_speed
        /// after 1 s, until the viewport x leaves -0.5 to 1.5.
        /// </summary>
        private bool StateTask_Charge(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (nExecNum == 1)
            {
                if (m_charaStatus.characterDir.x < 0.0f)
                {
                    m_soundEngine.Play(SoundDefine.LabelString.CT_SE_SBIKE_ATTACK_R, 0.0f, -1);
                }
                else
                {
                    m_soundEngine.Play(SoundDefine.LabelString.CT_SE_SBIKE_ATTACK_L, 0.0f, -1);
                }
            }

            float accelTime = fExecSec + 1.0f;

            var moveVec = new Vector2(m_charaStatus.characterDir.x * m_speed * accelTime, 0.0f);
            m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move, moveVec);

            var camera = ContraGameEngine.GetInstance().GetGameCamera();
            Vector3 screen_pos = camera.WorldToViewportPoint(transform.position);
            float screen_edge_x = 0.5f;

            if (-screen_edge_x < screen_pos.x && screen_pos.x < 1.0f + screen_edge_x)
            {
                return false;
            }

            // 画面外に到達したら
            if (m_screenOutDelete)
            {
                // Tasks are cleared before destroying the object so no queued callback runs
                // against it.
                m_taskManager.RemoveAll();
                Object.Destroy(gameObject);
                return true;
            }
            // Otherwise loops back to hiding, waiting m_entryWaitTiem before the next entry.
            m_taskManager.Add(tThis.group, this.StateTask_Hide, m_entryWaitTiem);

            return true;
        }

        /// <summary>
        /// First run: plays the dead animation, keeps half the x velocity plus 2 in the facing
        /// direction, and hands the body to gravity at scale 0.2 so it sinks. Later runs never
        /// finish, repeating the drop and flash and spawning an explosion every 10th execution
        /// while on camera.
        /// </summary>
        private bool StateTask_Dead(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (nExecNum == 1)
            {
                if (m_animationController != null)
                {
                    m_animationController.Play("dead");
                }

                float offset_velocity_x = GetComponent<Rigidbody2D>().velocity.x / 2.0f + m_charaStatus.characterDir.x * 2.0f;
                float velocity_y = GetComponent<Rigidbody2D>().velocity.y;
                GetComponent<Rigidbody2D>().velocity = new Vector3(offset_velocity_x, velocity_y);
                GetComponent<Rigidbody2D>().isKinematic = false;
                GetComponent<Rigidbody2D>().gravityScale = 0.2f;

                SetAllCollisionEnable(false);

                m_soundEngine.Play(SoundDefine.LabelString.CT_SE_BOMB_03, 0.0f, -1);

                return false;
            }

            DropItem(true);
            SystemEffect.StartFlashEffect(gameObject, new Color(1.0f, 0.6f, 0.6f), 0.2f, 1, 10000.0f);

            var camera = ContraGameEngine.GetInstance().GetGameCamera();
            if (IsInnerCamera(camera))
            {
                int makeFrameBlust = 10;

                if ((nExecNum % makeFrameBlust) == 0 &&
                    m_enemyStatus.body != null && m_prefabData.prefabBlustEffect != null)
                {
                    // The collider is enabled only for the bounds read and then disabled again, so
                    // the corpse keeps colliding with nothing.
                    m_enemyStatus.body.GetComponent<Collider2D>().enabled = true;
                    Bounds bounds = m_enemyStatus.body.GetComponent<Collider2D>().bounds;
                    m_enemyStatus.body.GetComponent<Collider2D>().enabled = false;

                    // Two independent random rates choose a point inside the body's bounds for the
                    // explosion.
                    float rate = Random.Range(0.0f, 1.0f);
                    float rate2 = Random.Range(0.0f, 1.0f);

                    float widthBounds = bounds.max.x - bounds.min.x;
                    float heightBounds = bounds.max.y - bounds.min.y;

                    var x = bounds.min.x + (widthBounds * rate);
                    var y = bounds.min.y + (heightBounds * rate2);
                    Instantiate2D(m_prefabData.prefabBlustEffect, new Vector3(x, y, 0.0f));
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// Once dead, clears every task, including itself, and queues StateTask_Dead at the front
        /// of STATE.
        /// </summary>
        private bool Task_DieCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (!IsDead())
            {
                return false;
            }

            m_taskManager.RemoveAll();
            m_taskManager.AddNext((int)TASK_TYPE.STATE, this.StateTask_Dead);

            return true;
        }

        private bool Task_ChangeAnimation(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            return false;
        }

        /// <summary>
        /// Finishes once the task has run for tParam seconds; tParam must be a boxed float.
        /// </summary>
        private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            float waitTime = (float)tParam;
            if ( fExecSec < waitTime)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Spawns one randomly chosen wound effect on the first run and finishes; it does nothing
        /// if the bike is already dead.
        /// </summary>
        private bool Task_Damage(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            if (IsDead())
            {
                return true;
            }

            if (nExecNum == 1)
            {
                int randVal = Random.Range(0, m_prefabData.prefabDamageEffect.Count);

                ExecuteDamageEffect(m_prefabData.prefabDamageEffect[randVal]);
            }

            return true;
        }
        /// <summary>
        /// Fires one middle-size enemy bullet along the facing direction from the fire point, or
        /// from the bike itself if there is none; a failed creation just ends the task.
        /// </summary>
        private bool Task_AttackShot(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            GameObject owner_fire_point = m_enemyStatus.pivotBulletFirePoint;
            if (owner_fire_point == null)
            {
                owner_fire_point = gameObject;
            }

            Bullet obj = Bullet.CreateBullet(this, ContraType.BULLET_TYPE.ENEMY_MIDDLE, owner_fire_point.transform.position);
            if (!obj)
            {
                return true;
            }
            obj.Fire(m_charaStatus.characterDir, true);

            return true;
        }
        /// <summary>
        /// Sets the body velocity once and turns the bike toward it, then finishes; a tParam that
        /// is not a Vector2, such as the Vector3.zero from StateTask_Hide, yields zero velocity.
        /// </summary>
        private bool Task_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            Vector2 velocity = Vector2.zero;
            if (tParam != null && tParam is Vector2)
            {
                velocity = (Vector2)tParam;
            }

            gameObject.GetComponent<Rigidbody2D>().velocity = velocity;
            ChangeCharacterDir( velocity );

            return true;
        }

        /// <summary>
        /// Same as Task_Move but leaves the facing direction unchanged.
        /// </summary>
        private bool Task_MoveNoCharaDir(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            Vector2 velocity = Vector2.zero;
            if (tParam != null && tParam is Vector2)
            {
                velocity = (Vector2)tParam;
            }

            gameObject.GetComponent<Rigidbody2D>().velocity = velocity;

            return true;
        }

        /// <summary>
        /// Moves the transform directly by a Vector3 offset in tParam, bypassing the rigidbody; any
        /// other tParam leaves the position unchanged.
        /// </summary>
        private bool FixedTask_DirectMove(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            Vector3 move = Vector3.zero;
            if (tParam != null && tParam is Vector3)
            {
                move = (Vector3)tParam;
            }

            transform.position = transform.position + move;

            return true;
        }

    }
}
