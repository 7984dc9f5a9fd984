/*
 * Implements a flying enemy that starts off one side of the screen, crosses it horizontally while
 * bobbing up and down, and drops an item when the player touches it. Every behaviour runs as a
 * callback in one task manager, grouped by TASK_TYPE category. Update runs the INITIALIZE category
 * on its own until it empties, then runs the other categories in enum order each frame.
 * Task_Initialize picks the spawn lane and queues the state, wave and deletion tasks. The STATE
 * category then moves from StateTask_Move to StateTask_DropItem on player contact, or to
 * StateTask_Remove, which flies the unit upward until Task_DeleteCheck destroys it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LORBERIA;

namespace Contra
{
    public class R2D2 : Enemy
    {
        // special task type.
        private enum TASK_TYPE
        {
            INITIALIZE = 0,         // 初期化.
            STATE = 1,              // ステート.
            MOVE = 2,               // 移動.
            WAVE = 3,               // 波打つ.
            DELETE_CHECK = 4,       // 削除チェック.
            CHANGE_ANIM = 5,        // アニメーション変更.

            MAX_NUM
        }


        // enemy status data.
        public class StatusData
        {
            public Vector3 characterDir = Vector3.right;
            /// <summary>
            /// World point on the far side of the chosen lane, set by Task_Initialize;
            /// StateTask_Move finishes once the unit's x passes it.
            /// </summary>
            public Vector3 endPosition = Vector3.zero;
        }


        // attribute.
        private Animator m_animationController = null;  // アニメーションコントローラ.
        private SoundEngine m_soundEngine = null;       // サウンドエンジン.

        private LORBERIA.TaskManager m_taskManager = new LORBERIA.TaskManager((int)TASK_TYPE.MAX_NUM + 4, 50);  // タスク管理.

        private R2D2.StatusData m_enemyStatus = new R2D2.StatusData();


        // constructor.
        public R2D2()
        {
        }


        // start.
        protected override void Start()
        {
            // 初期化タスク追加.
            m_taskManager.Add((int)TASK_TYPE.INITIALIZE, this.Task_Initialize);

            // 画面外で押し出されないようにする.
            m_isCheckLockScreenOut = false;
        }


        // update.
        protected override void Update()
        {
            base.Update();

            // 初期化が終わってない場合は先に進まない.
            if (false == this.m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE))
            {
                // Task_Initialize returns false while it cannot spawn yet, so this branch repeats
                // every frame and no other category runs, not even the pause check.
                this.m_taskManager.Execute((int)TASK_TYPE.INITIALIZE, true);
                return;
            }

            if (this.IsPause())
            {
                return;
            }
            else
            {
                // update engine.
                for (int i = (int)TASK_TYPE.INITIALIZE + 1; i < (int)TASK_TYPE.MAX_NUM; ++i)
                {
                    // Categories run in the order STATE, MOVE, WAVE, DELETE_CHECK, CHANGE_ANIM, so
                    // a Task_Move that a state task queues in this frame still runs in this frame.
                    this.m_taskManager.Execute(i, true);
                }
            }
        }


        // setup unity component.
        protected override bool SetupComponent()
        {
            // 剛体がない場合は新しく付ける.
            if (this.gameObject.GetComponent<Rigidbody2D>() == null)
            {
                this.gameObject.AddComponent<Rigidbody2D>();
            }

            // rigid body.
            Rigidbody2D rg2d = this.gameObject.GetComponent<Rigidbody2D>();
            if (rg2d != null)
            {
                // Kinematic, so gravity and collisions do not push it; only the velocity set by
                // Task_Move and the y written by Task_MoveWave move the unit.
                rg2d.isKinematic = true;
            }

            return true;
        }


        // unit collision handler.
        public override void OnUnitCollisionEnter2D(UnitCollisionData colData)
        {
            // Reacts only when this unit's own trigger collider is hit, only by a player unit, and
            // only while StateTask_Move is the state; after the switch below the state never
            // returns to StateTask_Move, so an item is dropped at most once.
            if (null == colData.myUnitCol as TriggerCollision)
            {
                return;
            }

            if (ContraType.UNIT_TYPE.PLAYER != colData.hitUnitCol.GetMainUnitType())
            {
                return;
            }

            if (false == m_taskManager.IsTaskType((int)TASK_TYPE.STATE, this.StateTask_Move))
            {
                return;
            }

            // Clears the STATE queue so StateTask_Move is gone before the drop state is queued.
            m_taskManager.RemoveCategory((int)TASK_TYPE.STATE);
            m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_DropItem);
        }


        // reset.
        public override void ResetGameUnit()
        {
            // Replacing the manager discards every queued task in every category.
            this.m_taskManager = new LORBERIA.TaskManager((int)TASK_TYPE.MAX_NUM + 4, 50);

            base.ResetGameUnit();
        }

        // constructor.
        protected override void Construct(ContraType.UNIT_TYPE type)
        {
            // 使用しない可能性があるのでサポートにすり替えます.
            if (ContraType.UNIT_TYPE.NONE == type)
            {
                // A NONE type is replaced with SUPPORT before the base builds the unit.
                type = ContraType.UNIT_TYPE.SUPPORT;
            }

            base.Construct(type);
        }


        // change character direction.
        protected override bool ChangeCharacterDir(Vector3 dir, bool move)
        {
            // The caller's move flag is not passed on; the base always receives true.
            bool isChanged = base.ChangeCharacterDir(dir, true);

            // An x of zero, as with the zero or straight-up velocities from the drop and remove
            // states, plays no clip and so leaves the animation those states chose.
            if (dir.x < 0)
            {
                if (null != m_animationController)
                {
                    m_animationController.Play("r2_fly_l");
                }
            }
            else if (0 < dir.x)
            {
                if (null != m_animationController)
                {
                    m_animationController.Play("r2_fly_l");
                }
            }

            return isChanged;
        }


        // 初期化処理.
        private bool Task_Initialize(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 初回実行.
            if (1 == nExecNum)
            {
                // Hidden on the first run and shown again only after a lane has been chosen below.
                this.SetGraphicsEnable(false);
            }

            Player player = ContraGameEngine.GetCommonWork().Player;
            if (null == player || false == player.IsInitialized())
            {
                // Returning false leaves this task queued, so the whole spawn attempt repeats next
                // frame.
                return false;
            }

            // コンポーネント立ち上げ.
            this.SetupComponent();

            // プレイヤーから向きを決める.
            Vector3 playerVec = player.transform.position - this.transform.position;
            // Faces the player: a player to the right gives Vector3.right; an equal x counts as
            // left.
            m_charaStatus.characterDir = (0.0 < playerVec.x) ? Vector3.right : Vector3.left;

            if (m_charaStatus.characterDir.x < 0)
            {
                // Uses -Abs so repeated spawn attempts keep the sprite flipped instead of toggling
                // it back.
                this.transform.localScale = new Vector3(-Mathf.Abs(this.transform.localScale.x), this.transform.localScale.y, this.transform.localScale.z);
            }

            // jump の場合は出現しない.
            if (player.GetPlayerStatus().isJump)
            {
                // No spawn while the player is mid-jump; the attempt is retried each frame.
                return false;
            }

            // プレイヤー位置のレーンの場合.
            Camera cam = ContraGameEngine.GetInstance().GetGameCamera();

            // プレイヤーの位置を出現チェック位置に移動させる.
            Vector3 playerPos = cam.WorldToViewportPoint(player.transform.position);

            // スクリーンの範囲.
            float margin = 0.4f;                                                // マージン.
            float rightAreaOutPos = 0.9f;                                       // 右側境界線の外側位置.
            float yLaneLimit = 0.3f;                                            // プレイヤーの 現在位置 ± ?f より大きくはならない.
            
            // 判定範囲.
            float outX = (m_charaStatus.characterDir.x < 0) ? (-m_charaStatus.characterDir.x * margin + 1.0f) : (-m_charaStatus.characterDir.x * margin); // X表示開始位置.
            // End x is the opposite off-screen edge: -0.4 when facing left, 1.4 when facing right.
            float endX = (m_charaStatus.characterDir.x < 0) ? (-margin) : (1.0f + margin);                                                               // X表示終了位置.
            // Upper lane limit is 0.3 viewport above the player, capped at 0.9; for example a
            // player at 0.2 gives 0.5 and a player at 0.75 gives 0.9.
            float outY = (playerPos.y + yLaneLimit < rightAreaOutPos) ? (playerPos.y + yLaneLimit) : (rightAreaOutPos);


            Vector3 startAreaPos = cam.ViewportToWorldPoint(new Vector3(outX, outY, 0));
            Vector3 endAreaPos = cam.ViewportToWorldPoint(new Vector3(endX, outY, 0));

            float stP = startAreaPos.y;
            // Candidate lanes run in world y from the player's height up to that limit; if the
            // player is already at or above it, the loop runs zero times and spawning is retried.
            float edP = player.transform.position.y;

            List<Vector2> lisST = new List<Vector2>();
            List<Vector2> lisED = new List<Vector2>();

            float ran = 0.5f;
            // Steps 0.5 world units; each height whose full horizontal path from start to end
            // meets no solid collider becomes a candidate.
            for (float y = edP; y < stP; y += ran)
            {
                Vector2 st = new Vector2(startAreaPos.x, y);
                Vector2 ed = new Vector2(endAreaPos.x, y);

                // Casts from the start point to the end point only.
                RaycastHit2D hit = Physics2D.Raycast(st, ed - st, Vector2.Distance(st, ed));
                // -> nullなら貫通、nullでなければisTriggerだったら貫通、それ以外壁.
                if (null != hit.collider && false == hit.collider.isTrigger)
                {
                    continue;
                }

                lisST.Add(st);
                lisED.Add(ed);
            }

            if (0 == lisST.Count)
            {
                // No clear lane yet, so retry next frame.
                return false;
            }

            // Integer Range excludes the maximum, so the result is a valid index into both lists,
            // which were filled in step.
            int randomNum = UnityEngine.Random.Range(0, lisST.Count);

            this.transform.position = lisST[randomNum];
            // Start and end share one index, so the unit crosses the screen at a single height.
            m_enemyStatus.endPosition = lisED[randomNum];

            this.SetGraphicsEnable(true);

            //
            // アニメーションの設定.
            //
            GameObject obj = GetUnitGraphics2DObject();
            // The Animator sits on the graphics object; ChangeCharacterDir and the state tasks
            // play their clips through it.
            m_animationController = obj.GetComponent<Animator>();

            m_soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();

            //
            // タスク追加.
            // 

            // 状態判定タスク.
            m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_Move);

            // タスク削除.
            m_taskManager.Add((int)TASK_TYPE.DELETE_CHECK, this.Task_DeleteCheck);

            // 浮遊.
            m_taskManager.Add((int)TASK_TYPE.WAVE, this.Task_MoveWave, this.transform.position);

            // Pauseを有効に.
            InitializeFinished();

            // Returning true lets the INITIALIZE category empty, so Update goes on to the other
            // categories.
            return true;
        }


        // 状態：移動.
        private bool StateTask_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 初回実行.
            if (0x0001 == nExecNum)
            {
                // 移動開始.
                m_taskManager.Add((int)TASK_TYPE.MOVE, this.Task_Move, new Vector2(m_charaStatus.characterDir.x, m_charaStatus.characterDir.y) * m_speed);

                // Sound and the single Task_Move with velocity direction times m_speed happen only
                // on the first run; the body keeps that velocity while this state checks the end
                // point every frame.
                m_soundEngine.Play(SoundDefine.LabelString.CT_SE_R2_01, 0.0f);
            }

            if (m_charaStatus.characterDir.x < 0)
            {
                // Moving left, the unit keeps travelling while its x is at or right of the end
                // point.
                if (m_enemyStatus.endPosition.x <= this.transform.position.x)
                {
                    return false;
                }
            }
            else
            {
                // Moving right, the unit keeps travelling while its x is at or left of the end
                // point.
                if (this.transform.position.x <= m_enemyStatus.endPosition.x)
                {
                    return false;
                }
            }

            // 削除.
            m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_Remove);

            // Once this returns true, the StateTask_Remove queued just above takes over the STATE
            // category.
            return true;
        }


        // 状態：アイテムを落とす.
        private bool StateTask_DropItem(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 初回実行.
            if (0x0001 == nExecNum)
            {
                // Stops horizontal travel and bobbing, then a zero-velocity Task_Move holds the
                // unit still.
                m_taskManager.RemoveCategory((int)TASK_TYPE.MOVE);
                m_taskManager.RemoveCategory((int)TASK_TYPE.WAVE);
                m_taskManager.Add((int)TASK_TYPE.MOVE, this.Task_Move, Vector2.zero);

                if (null != m_animationController)
                {
                    m_animationController.Play("r2_fly_eye");
                }

                m_soundEngine.Play(SoundDefine.LabelString.CT_SE_R2_02, 0.0f);

                // 大きさを元に戻す.
                this.transform.localScale = Vector3.one;
            }

            // Hovers for 1.5 seconds in this state before dropping the item.
            if (fExecSec < 1.5f)
            {
                return false;
            }

            // アイテム.
            this.DropItem(true);

            // 1秒待機.
            m_taskManager.Add((int)TASK_TYPE.STATE, this.Task_Wait, 1.0f);

            // 削除.
            m_taskManager.Add((int)TASK_TYPE.STATE, this.StateTask_Remove);

            // STATE now holds a 1 second Task_Wait followed by StateTask_Remove.
            return true;
        }


        // 状態：削除.
        private bool StateTask_Remove(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 初回実行.
            if (0x0001 == nExecNum)
            {
                // First run clears travel and bobbing and zeroes velocity; from then on the
                // Task_Move queued below every frame sets the speed.
                m_taskManager.RemoveCategory((int)TASK_TYPE.MOVE);
                m_taskManager.RemoveCategory((int)TASK_TYPE.WAVE);
                m_taskManager.Add((int)TASK_TYPE.MOVE, this.Task_Move, Vector2.zero);

                if (null != m_animationController)
                {
                    m_animationController.Play("r2_fly_front");
                }
            }

            // Upward speed grows with the square of elapsed seconds plus one: 7 at the start, 28
            // after 1 s and 63 after 2 s.
            float time = fExecSec + 1;
            time *= time;
            // A fresh one-shot Task_Move is queued every frame so the growing speed is applied.
            m_taskManager.Add((int)TASK_TYPE.MOVE, this.Task_Move, Vector2.up * 7 * time);

            // Never finishes; the unit goes away only when Task_DeleteCheck destroys it.
            return false;
        }


        // 削除チェック.
        private bool Task_DeleteCheck(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            float ran = 2.0f;
            Camera cam = ContraGameEngine.GetInstance().GetGameCamera();
            // Keeps the unit until it is two viewport heights above the bottom of the top edge,
            // that is, a viewport y of 3 or more.
            if (cam.WorldToViewportPoint(this.transform.position).y < 1 + ran)
            {
                return false;
            }

            GameObject.Destroy(this.gameObject);

            return true;
        }


        // アニメーション状態変更.
        private bool Task_ChangeAnimation(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            return false;
        }


        // 待機.
        private bool Task_Wait(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // The parameter is the wait in seconds, unboxed as a float, as queued by
            // StateTask_DropItem.
            float time = (float)tParam;
            if (fExecSec < time)
            {
                return false;
            }

            return true;
        }


        // 移動.
        private bool Task_Move(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            Vector2 move = Vector2.zero;
            // A missing or non-Vector2 parameter gives zero velocity.
            if (null != tParam && tParam is Vector2)
            {
                move = (Vector2)tParam;
            }

            // Sets velocity once and returns true, so each Task_Move is a one-shot; the body keeps
            // the velocity until another Task_Move changes it.
            this.GetComponent<Rigidbody2D>().velocity = new Vector2(move.x, move.y);

            //
            // 向きが変わる場合は変更する.
            //
            this.ChangeCharacterDir(move, true);

            return true;
        }


        // Waveの動き.
        private bool Task_MoveWave(LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            float waveWidth = 1.0f;         // 波の大きさ.

            Vector3 basePos = Vector3.zero;
            if (tParam is Vector3)
            {
                // Base is the spawn position passed when the task was queued, so the unit bobs
                // around its lane height.
                basePos = (Vector3)tParam;
            }

            float speed = 1.5f;             // 波のスピード.
            // With speed 1.5 and width 1, y swings one world unit either side of the base, with
            // one full swing about every 4.2 seconds (2π / 1.5); x is left to the body's velocity.
            float wave = Mathf.Sin(fExecSec * speed);

            float my = basePos.y + wave * waveWidth;
            this.transform.position = new Vector3(this.transform.position.x, my, this.transform.position.z);

            return false;
        }
    }
}
