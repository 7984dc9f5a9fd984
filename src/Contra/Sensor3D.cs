/*
 * Implements a sensor enemy that fires bursts of ENEMY_NORMAL_3D bullets at the player. It can
 * cycle a shutter that makes it invincible while closed, and it switches to a faster-firing
 * warning mode when it is the only sensor left in its scene block. Work is split into TASK_TYPE
 * categories of one task manager: Update runs INITIALIZE alone until it finishes, then every other
 * category once per frame in enum order. Task_Initialize waits for registration, sets up
 * components, then queues the idle state and the shutter, death check, sensor-count and warning
 * tasks. Each frame the sensor count is refreshed before the warning check reads it.
 * StateTask_Idle queues attack sequences in ATTACK, and Task_DieCheck replaces every task with
 * StateTask_Dead.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LORBERIA;

namespace Contra
{
    public class Sensor3D : Enemy
    {
        // タスク番号.
        private enum TASK_TYPE
        {
            //
            //　システム初期化用は最初に使えるように指定.
            //
            INITIALIZE          = 0,    // 初期化.
            //
            // ここから下のに設定する.
            //

            UPDATE_SENSOR_NUM,  // センサー番号更新.
            CHECK_MODE_CHANGE,  // モード変更チェック.
            SYSTEM,             // システム.

            STATE,              // 状態.
            ATTACK,             // 攻撃.
            SHUTTER,            // シャッター制御.
            DIE_CHECK,          // 死亡判定. 

            NON_STATE_CHECK,    // タイマーストップ判定.

            CHANGE_ANIM,        // アニメーション変更.

            MAX_NUM
        }


        // 敵キャラクタのステータス.
        [System.Serializable]
        public class StatusData
        {
            public GameObject pivotBulletFirePoint = null;  // 弾発射用ピボットオブジェクト.

            /// <summary>
            /// Last applied shutter and invincibility states; Task_Shutter compares against them so
            /// it acts only on changes.
            /// </summary>
            public bool isOpen = false;                     // シャッター開いてるかどうか.
            public bool isInvincible = false;               // 無敵状態かどうか.
            

            public bool hasShutter = false;                 // シャッターを持ってるかどうか.

            /// <summary>
            /// Seconds added to the shutter clock so sensors with the same open and close lengths
            /// can run out of phase; open and close are the two parts of one cycle.
            /// </summary>
            public float shutterTimeOffset = 0;             // シャッター変更時間のオフセット.
            public float shutterTimeOpen = 3.0f;
            public float shutterTimeClose = 3.0f;
        }


        /// <summary>
        /// Serialized, so these values can be set per instance in the Unity inspector.
        /// </summary>
        [SerializeField]
        protected StatusData m_enemyStatus = new StatusData();  // ステータス情報.

        /// <summary>
        /// When false, Task_Initialize never queues the warning check, so this sensor never enters
        /// warning mode.
        /// </summary>
        [SerializeField]
        protected bool m_warningMode = true;                    // 警戒モードが有効か.

        protected Sensor3DAnimationController m_animationController = null;     // アニメーションコントローラ.

        /// <summary>
        /// Compared with the string from GetDifficulty in StateTask_Idle, so it relies on that
        /// string matching the enum name.
        /// </summary>
        private readonly string HARD_DIFFICULTY = ContraType.STAGE_DIFFICULT.HARD.ToString();  // 難易度：Hardを示す文字列.
        /// <summary>
        /// Count taken once at initialization and only read back through GetAreaSensorMaxNum.
        /// </summary>
        private int m_areaSensorMaxNum = 0;     // 領域の最大センサー数.
        /// <summary>
        /// Refreshed every frame by StateTask_UpdateSensorNum; Task_WarningModeCheck reads it in
        /// the same frame because UPDATE_SENSOR_NUM runs first.
        /// </summary>
        private int m_nowSensorNum = 0;         // 現在(このフレームの)のセンサーの数.
        /// <summary>
        /// Position of this unit in the combined scan made by GetAreaSensorNum; it keeps its old
        /// value if the scan does not find this unit.
        /// </summary>
        private int m_myMoveSensorIndex = 0;    // センサー配列の何番目か.
        private bool m_isWarning = false;       // 警戒モードか.
        private LORBERIA.SceneBlock m_myBlock = null;       // 自分のブロック.

        private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager((int)TASK_TYPE.MAX_NUM + 4, 50);  // タスク管理.


        // コンストラクタ.
        public Sensor3D()
            : base()
        {
        }


        // スタート.
        protected override void Start()
        {
            base.Start();

            // Hidden until Task_Initialize finds the unit registered.
            SetGraphicsEnable(false);

            // 最初に行う初期化タスクを追加.
            m_taskManager.Add((int)TASK_TYPE.INITIALIZE, this.Task_Initialize);
        }


        // 更新.
        protected override void Update()
        {
            base.Update();

            // 初期化タスクが残っている間は、他のタスクは行わない.
            if (false == m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE))
            {
                // 初期化タスクを
                m_taskManager.Execute((int)TASK_TYPE.INITIALIZE, true);
                // Until initialization finishes, the pause check and all other categories are
                // skipped.
                return;
            }


            if (IsPause())
            {
                return;
            }
            else
            {
                // 優先度の低い順に実行します.
                for (int i = (int)TASK_TYPE.INITIALIZE + 1; i < (int)TASK_TYPE.MAX_NUM; ++i)
                {
                    // In this order the sensor count and warning check run before STATE and
                    // ATTACK, and DIE_CHECK runs after them, so StateTask_Dead first runs on the
                    // next frame.
                    this.m_taskManager.Execute(i, true);
                }
            }
        }

        // 判定：接触開始処理.
        public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
        {
            base.OnUnitCollisionEnter2D(colData);
        }


        // 判定：接触処理中.
        public override void OnUnitCollisionStay2D(UnitCollisionData colData)
        {
            base.OnUnitCollisionStay2D(colData);
        }


        // 判定：接触終了処理.
        public override void OnUnitCollisionExit2D(UnitCollisionData colData)
        {
            base.OnUnitCollisionExit2D(colData);
        }


        // 警戒モード開始.
        protected virtual void StartWarningMode()
        {
            // 二度目はチェック.
            if (true == m_isWarning)
            {
                // The guard limits the heal and the danger animation to once per sensor.
                return;
            }

            m_animationController.PlayDanger();

            // Entering warning mode restores hit points to the maximum.
            m_mainBody.Heal(m_mainBody.GetHitPointMax());

            m_isWarning = true;
        }


        // 弾発射位置取得.
        protected virtual Vector3 GetBulletFirePoint()
        {
            // ピボットオブジェクトがあれば、発射位置をそこにします.
            Vector3 firePos = this.transform.position;
            if (null != m_enemyStatus.pivotBulletFirePoint)
            {
                // Uses the [BulletFirePoint] child found at initialization; without it the unit's
                // own position is used.
                firePos = m_enemyStatus.pivotBulletFirePoint.transform.position;
            }

            return firePos;
        }


        // 所属するシーンブロック取得.
        public LORBERIA.SceneBlock GetMySceneBlock(bool reset = false)
        {
            if(null == m_myBlock || reset)
            {
                // Caches the nearest SceneBlock on this object or its parents; pass reset to force
                // a fresh lookup.
                m_myBlock = this.GetComponentInParent<LORBERIA.SceneBlock>();
            }

            return m_myBlock;
        }
        

        // 領域の最大数取得.
        protected int GetAreaSensorMaxNum()
        {
            return m_areaSensorMaxNum;
        }


        // 現在の領域に出現しているセンサーの数を取得.
        protected int GetNowSensorNum()
        {
            return m_nowSensorNum;
        }


        // 何番目のセンサーか取得.
        protected int GetMySensorIndex()
        {
            return m_myMoveSensorIndex;
        }


        // 警戒モードか.
        protected bool IsWarningMode()
        {
            return m_isWarning;
        }


        // 
        // 以下プライベート関数.
        // 


        // 攻撃ターゲットの位置を取得.
        private Vector3 GetPlayerAttackTargetPos()
        {
            Player player = ContraGameEngine.GetCommonWork().Player;
            if (null == player)
            {
                // With no player the target falls back to the world origin.
                return Vector3.zero;
            }

            return player.GetAttackTargetPoint();
        }


        // 攻撃.
        private bool ExecuteAttack()
        {

            //
            // ターゲットポイントの背景が壁ではない場合は射撃を中止します.
            //
            if (false == IsBackgroundWallArea())
            {
                // Returning here leaves ATTACK empty, so StateTask_Idle tries again next frame.
                return false;
            }

            //
            // 撃つ弾を指定する.
            //
            ContraType.BULLET_TYPE bulletType = ContraType.BULLET_TYPE.ENEMY_NORMAL_3D;

            // 撃とうとしてる弾のステータス
            Bullet.Status status = Bullet.GetStatus(bulletType, 0);
            

            //
            // プレイヤー位置にむかって撃つ.
            //
            Player player = ContraGameEngine.GetCommonWork().Player;
            if (null == player)
            {
                return false;
            }

            AttackInfo attackInfo = new AttackInfo();
            attackInfo.bulletType = bulletType;
            // The target is captured now, and every shot in the burst shares this AttackInfo
            // object, so all shots aim where the player was when the burst was queued.
            attackInfo.targetPos = GetPlayerAttackTargetPos();

            // 影の射出地点を取得.
            GetUtility.GetShadowGroundPosition(ref attackInfo.shadowStartPos, GetBulletFirePoint(), 0);

            // ターゲットは真下の地面.
            player.GetGroundPosition(ref attackInfo.shadowTargetPos, 0);
            // The shadow lands on the ground below the player, with x moved to the attack target's
            // x.
            attackInfo.shadowTargetPos.Set(player.GetAttackTargetPoint().x, attackInfo.shadowTargetPos.y, attackInfo.shadowTargetPos.z);


            // 弾の発射数文、射撃準備処理を追加.
            for (int i = 1; i < status.burstPoint; ++i)
            {
                // burstPoint - 1 shot-and-wait pairs plus the final shot give burstPoint shots;
                // for example 3 queues shot, wait, shot, wait, shot, and a burstPoint of 0 or 1
                // still fires once.
                m_taskManager.Add((int)TASK_TYPE.ATTACK, this.Task_AttackShot, attackInfo);
                m_taskManager.Add((int)TASK_TYPE.ATTACK, this.Task_Wait, status.burstReload);
            }

            // 射撃.
            m_taskManager.Add((int)TASK_TYPE.ATTACK, this.Task_AttackShot, attackInfo);


            // 最後にリロード待機取得.
            float reload = status.reload;

            // 警戒モード時はリロード時間を減らす.
            if (IsWarningMode())
            {
                // Warning mode cuts the final reload to a third, for example 3.0 s down to 1.0 s.
                reload /= 3.0f;
            }

            // This last wait keeps ATTACK non-empty, which stops StateTask_Idle from queuing the
            // next burst early.
            m_taskManager.Add((int)TASK_TYPE.ATTACK, this.Task_Wait, reload);

            return true;
        }


        // 領域のセンサーの数を取得.
        private int GetAreaSensorNum()
        {
            // Counts Sensor3D units first and then MoveSensor3D units that share this unit's scene
            // block; units in other blocks are skipped and do not advance the index.
            int num = 0;
            int indexCount = 0;

            LORBERIA.SceneBlock myblock = GetMySceneBlock();

            //
            // "Sensor" を取得する.
            //
            IList<GameUnit> listSensor = ContraGameEngine.GetCommonWork().UnitContainer.GetTypeListFilter<Sensor3D>(ContraType.UNIT_TYPE.ENEMY);
            foreach (Sensor3D sensor in listSensor)
            {
                LORBERIA.SceneBlock sensorBlock = sensor.GetMySceneBlock();
                if (myblock != sensorBlock)
                {
                    continue;
                }

                if (sensor == this)
                {
                    // Records this unit's position among the sensors counted so far in this scan.
                    m_myMoveSensorIndex = indexCount;
                }

                ++num;
                ++indexCount;
            }



            //
            // "MoveSensor" を取得する.
            //
            IList<GameUnit> listMoveSensor = ContraGameEngine.GetCommonWork().UnitContainer.GetTypeListFilter<MoveSensor3D>(ContraType.UNIT_TYPE.ENEMY);
            foreach (MoveSensor3D sensor in listMoveSensor)
            {
                LORBERIA.SceneBlock sonsorBlock = sensor.GetMySceneBlock();
                if (myblock != sonsorBlock)
                {
                    continue;
                }

                if (sensor == this)
                {
                    // Index keeps running across both lists, so MoveSensor3D units are numbered
                    // after the Sensor3D units.
                    m_myMoveSensorIndex = indexCount;
                }

                ++num;
                ++indexCount;
            }

            return num;
        }


        // 背景が壁領域の中にいるかどうか.
        private bool IsBackgroundWallArea()
        {
            // Shooting is allowed only when this test of the position against the background wall
            // rectangle passes, with a size of (0.9, 1.0) passed in.
            return LORBERIA.Math2D.IsRectInPoint(GetInfo3D().GetBackgroundWallAreaRect(), this.transform.position, new Vector2(0.9f, 1.0f));
                
        }


        // シャッターが開いてるかどうかを判定.
        private bool IsOpen(float time, float delay = 0)
        {
            // The offset shifts this sensor's shutter clock relative to the others.
            float time_now = time + m_enemyStatus.shutterTimeOffset;        // 現在の時間.
            float time_open = m_enemyStatus.shutterTimeOpen;                // 開いてる時間.
            float time_close = m_enemyStatus.shutterTimeClose;              // 閉じてる時間.

            float time_sum = time_open + time_close;
            // Float % keeps the sign of the dividend, so a negative clock gives a negative
            // remainder, which counts as open; if open and close sum to zero the remainder is NaN,
            // every comparison is false and the shutter reads as closed.
            float time_out = time_now % time_sum;

            // Open during the first shutterTimeOpen + delay seconds of each cycle; with open 3 and
            // close 3, t = 2 is open and t = 4 is closed, and with delay 0.3, t = 3.2 still counts
            // as open.
            return ((time_out < time_open + delay) || (time_out < delay));
        }


        // 初期化.
        private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 登録されているかどうかを確認.
            if (IsEntry())
            {
                // 3D-Gameでの情報を初期化.
                InitializeInfo3D(Info3D.AREA.FORWARD);

                this.SetGraphicsEnable(true);

                //
                // コンポーネント設定.
                //
                SetupComponent();

                //
                // アニメーション関係設定.
                //
                GameObject graphic2DObject = GetUnitGraphics2DObject();
                // The animation controller is searched for anywhere below the graphics object;
                // StartWarningMode and the shutter code call it.
                m_animationController = graphic2DObject.GetComponentInChildren<Sensor3DAnimationController>();
                if (null != m_animationController)
                {
                    m_animationController.ClearState();
                }

                //
                // 子のオブジェクトを取得.
                //
                GameObject pivotObject = GetUnitPivotObject();
                if (null != pivotObject)
                {
                    Transform trans_bulletFirePoint = pivotObject.transform.FindChild("[BulletFirePoint]");
                    if (null != trans_bulletFirePoint)
                    {
                        m_enemyStatus.pivotBulletFirePoint = trans_bulletFirePoint.gameObject;
                    }
                }

                //
                // 速度0.
                //
                this.GetComponent<Rigidbody2D>().velocity = Vector3.zero;

                //
                // シャッター.
                //
                if (m_enemyStatus.hasShutter)
                {
                    // State at time zero matches what Task_Shutter sees on its first run, so the
                    // animation and invincibility start in step.
                    bool isOpen = IsOpen(0);
                    bool isInvincible = !isOpen;

                    //
                    // シャッタースイッチ初期化.
                    m_enemyStatus.isOpen = isOpen;
                    m_animationController.InitOpenShutter(isOpen);

                    // 
                    // 無敵状態初期化.
                    m_enemyStatus.isInvincible = isInvincible;
                    SetInvincible(isInvincible);
                }
                else
                {
                    // Without a shutter, the shutter logic never makes this sensor invincible.
                    SetInvincible(false);
                }

                // 画面上に現れているセンサーの数を出現開始時に取得.
                this.m_areaSensorMaxNum = GetAreaSensorNum();

                //
                // 通常時の状態を追加.
                //
                m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_Idle);


                //
                // シャッター機能付きであれば, 
                //
                if (m_enemyStatus.hasShutter)
                {
                    //
                    // シャッター制御タスクを追加.
                    //
                    m_taskManager.Add((int)TASK_TYPE.SHUTTER, this.Task_Shutter);
                }

                //
                // 死亡判定.
                //
                m_taskManager.Add((int)TASK_TYPE.DIE_CHECK, this.Task_DieCheck);


                //
                // センサー処理番号の取得.
                //
                m_taskManager.Add((int)TASK_TYPE.UPDATE_SENSOR_NUM, this.StateTask_UpdateSensorNum);


                //
                // 警戒モードが有効であれば追加.
                //
                if (m_warningMode)
                {
                    //
                    // 警戒モード開始チェックを追加.
                    //
                    m_taskManager.Add((int)TASK_TYPE.CHECK_MODE_CHANGE, this.Task_WarningModeCheck);
                }

                //
                // Pause設定を有効に.
                //
                InitializeFinished();
            }
            else
            {
                // Not registered yet, so returning false keeps this task queued and it is retried
                // next frame.
                return false;
            }

            // Returning true ends initialization, so Update goes on to the other categories.
            return true;
        }


        // アイドリング状態.
        private bool StateTask_Idle(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            //
            // 難易度ハードでない通常の難易度では、攻撃に制限があります.
            //

            ContraGameEngine gameEngine = ContraGameEngine.GetCommonWork().GameEngine;
            string difficulty = gameEngine.GetGameLevelFlow().GetDifficulty();

            // Outside Hard, attacks need IsAttackEnable(); on Hard the sensor attacks regardless.
            if (IsAttackEnable() || difficulty.Equals(HARD_DIFFICULTY))
            {
                // The first attack waits 5 s plus 0.05 s per index; for example index 3 waits 5.15
                // s, which spreads out the shots of sensors in one block.
                float changeModeToAttackSecound = 5.0f + this.GetMySensorIndex() * 0.05f;
                if (fExecSec < changeModeToAttackSecound)
                {
                    return false;
                }
                else
                {
                    // 射撃タスクがなければ射撃.
                    if (m_taskManager.IsEmpty((int)TASK_TYPE.ATTACK))
                    {
                        // A new burst is queued only after the previous burst and its reload wait
                        // have finished.
                        this.ExecuteAttack();
                    }
                }
            }

            // Idle never finishes; only Task_DieCheck removes it.
            return false;
        }


        // 破壊判定をされている状態の状態遷移.
        private bool StateTask_Damage(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            return true;
        }


        // 死亡状態.
        private bool StateTask_Dead(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 最初.
            if (1 == nExecNum)
            {
                // The item from DropItem(false) is thrown to the ground below the sensor, at the
                // player's ground height.
                Item item = this.DropItem(false);
                if (null != item)
                {
                    Player player = ContraGameEngine.GetCommonWork().Player;

                    Vector3 groundPos = Vector3.zero;
                    player.GetGroundPosition(ref groundPos);
                    groundPos.Set(this.transform.position.x, groundPos.y, groundPos.z);

                    item.Throw(item.GetPositionOnFoot(groundPos), 2.0f, 1.0f);   // アイテムは必ず落ちてくる.
                }

                // The first run only drops the item, and the second run destroys the object.
                return false;
            }
            else
            {
                GameObject.Destroy(this.gameObject);
            }

            return true;
        }



        // シャッター状態変更タスク.
        private bool Task_Shutter(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // The shutter clock is this task's elapsed seconds, so it starts from the same zero as
            // IsOpen(0) at initialization.
            bool isOpen = IsOpen(fExecSec);

            // 攻撃無効は、状態変更タイミングより少し長く.
            bool isInvincible = !IsOpen(fExecSec, 0.3f);

            // シャッターが変化していたら設定.
            if (m_enemyStatus.isOpen != isOpen)
            {
                // The animation and invincibility are updated only when their state changes, not
                // every frame.
                m_enemyStatus.isOpen = isOpen;
                m_animationController.SetOpenShutter(isOpen);
            }

            // 無敵状態が変化していたら設定.
            if (m_enemyStatus.isInvincible != isInvincible)
            {
                m_enemyStatus.isInvincible = isInvincible;
                SetInvincible(isInvincible);
            }

            return false;
        }


        // 射撃タスク.
        private bool Task_AttackShot(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            Player player = ContraGameEngine.GetCommonWork().Player;
            if (null == player)
            {
                // With no player this shot is dropped and the burst goes on.
                return true;
            }

            AttackInfo attackInfo = null;
            // A parameter that is not AttackInfo leaves the task queued without firing, while a
            // missing player or bullet ends it.
            if (tParam is AttackInfo)
            {
                attackInfo = (AttackInfo)tParam;
            }
            else
            {
                // パラメータに不備があったためスキップします.
                return false;
            }

            // 発射位置取得.
            Vector3 attackPos = GetBulletFirePoint();

            // 弾の生成.
            Bullet bullet = Bullet.CreateBullet(this, attackInfo.bulletType, attackPos);
            if (null == bullet)
            {
                return true;
            }

            // 狙いをつける.
            bullet.Sniping(attackInfo.targetPos);

            // 影の情報を追加する.
            if(bullet is NormalBullet3D)
            {
                NormalBullet3D normalBullet = (NormalBullet3D)bullet;
                // Only a NormalBullet3D gets the ground shadow path.
                normalBullet.CreateShadow(attackInfo.shadowStartPos, attackInfo.shadowTargetPos);
            }

            return true;
        }


        // 死亡判定.
        private bool Task_DieCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Until death this check stays queued; on death every category is cleared, including
            // Idle and any pending burst, and only StateTask_Dead is left.
            if (false == this.IsDead())
            {
                return false;
            }

            // すべてのタスクを廃止.
            m_taskManager.RemoveAll();

            // タスクの最後に死亡時の処理を追加
            m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_Dead);

            return true;
        }


        // 警戒モードチェック.
        private bool Task_WarningModeCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Sensorが自分一人の場合.
            if (1 == m_nowSensorNum)
            {
                // Fires once when this sensor is the only one counted in its block; returning true
                // ends the check, and a count of zero never triggers it.
                StartWarningMode();
                return true;
            }

            return false;
        }


        // シーンに存在するセンサーの合計を取得するタスク.
        private bool StateTask_UpdateSensorNum(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Recounted every frame so the warning check sees sensors that have been destroyed.
            m_nowSensorNum = GetAreaSensorNum();
            return false;
        }


        // 待機.
        private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // The parameter is the wait in seconds, unboxed as a float, as queued by
            // ExecuteAttack.
            float time = (float)tParam;
            if (fExecSec < time)
            {
                return false;
            }

            return true;
        }



        // 攻撃するときに渡す情報.
        private class AttackInfo
        {
            /// <summary>
            /// Built once per burst in ExecuteAttack and shared by every Task_AttackShot of that
            /// burst.
            /// </summary>
            public ContraType.BULLET_TYPE bulletType = ContraType.BULLET_TYPE.ENEMY_NORMAL_3D;     // 発射した弾の種類.
            public Vector3 targetPos = Vector3.zero;            // ターゲットポイント.

            public Vector3 shadowStartPos = Vector3.zero;       // 影発射地点.
            public Vector3 shadowTargetPos = Vector3.zero;      // 影着地地点.
        }


    }
}
