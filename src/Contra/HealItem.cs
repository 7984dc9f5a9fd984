/*
 * A pickup that heals the player on contact, then plays a short score sequence before removing
 * itself. The collision handler acts once, guarded by m_isFinished. It either destroys the item at
 * once, or disables its physics and queues tasks that Update runs slot by slot every frame. EFFECT
 * spins the item. The STATE slot is given a move toward the scoreDetail UI element and then the
 * score step that ends with Destroy.
 */
using System;
using UnityEngine;
using LORBERIA;

namespace Contra
{
    // 回復アイテム.
    public class HealItem : Item
    {
        #region Enum
        // タスク種類.
        private enum TASK_TYPE
        {
            STATE = 0,            // 状態.
            EFFECT,               // エフェクト.
            
            MAX_NUM
        }
        #endregion

        #region Variables
        // ========================================.
        // 変数.
        // ========================================.
        // イベント用フラグ.
        protected bool m_isEvent = false;
        // 終了フラグ.
        private bool m_isFinished = false;
        // タスク管理.
        private TaskManager m_taskManager = new TaskManager(10, 50);
        // アニメーション.
        private Animator m_animationController = new Animator();
        // 回復時の減る点数.
        [SerializeField] private int m_healLossScore = 5730;
        #endregion
        
        #region Functions
        // 初期化.
        protected virtual void Start()
        {
            // 装備エフェクトプレハブ設定.
            SetEquipEffect(Item.EFFECT.HEAL);

            GameObject unitObject = GetUnitGraphics2DObject();
            // The Animator on the graphics object replaces the field's initial one;
            // StateTask_AddScore plays the score animation on it.
            m_animationController = unitObject.GetComponent<Animator>();
        }
        
        // 更新.
        protected override void Update()
        {
            // 親クラス.
            base.Update();

            // タスク更新.
            for(int i = 0; i < (int)TASK_TYPE.MAX_NUM; i++)
            {
                m_taskManager.Execute(i);
            }
        }
        
        // ユニットの接触.
        public override void OnUnitCollisionStay2D(UnitCollisionData colData)
        {
            // Stay fires on every frame of contact, so this flag keeps the pickup from running
            // twice.
            if(m_isFinished) return;
            
            // プレイヤーの場合処理.
            if(colData.hitUnitCol.GetMainUnitType() == ContraType.UNIT_TYPE.PLAYER)
            {
                Player player = ContraGameEngine.GetCommonWork().Player;
                Player.StatusData statusData = player.GetPlayerStatus();
                if(player != null)
                {
                    // && binds before ||, so an event item is taken whatever the jump and ground
                    // state.
                    if(statusData.isJump == false && statusData.isGround == true || m_isEvent)
                    {
                        // A dead player leaves m_isFinished false, so the item can still be taken
                        // later.
                        if (player.IsDead()) //死んでいる時は取得できない
                            return;

                        // 終了.
                        m_isFinished = true;
 
                        // 体力回復.
                        bool isFullHp = player.HealHitPoint();
                        
                        // エフェクトプレハブ.
                        GameObject effect = GetEquipEffect();
                        if(effect != null)
                        {
                            // 生成.
                            player.InstantiateChild2D(effect, statusData.corePoint.transform.position);
                        }

                        // 回復済みの場合.
                        if(isFullHp == true)
                        {
                            // When HealHitPoint returns true, the item is destroyed here with no
                            // score step and no tasks.
                            Destroy(gameObject);
                            return;
                        }

                        // 処理が終わったら自身を消す.
                        SetAllCollisionEnable(false);
                        // A kinematic body is no longer moved by physics, so only the tasks set
                        // the item's position from here on.
                        GetComponent<Rigidbody2D>().isKinematic = true;
                        CancelLifeTime();

                        // 演出用.
                        m_taskManager.Add((int)TASK_TYPE.EFFECT, StateTask_Effect);
                        // The start position goes in as the task parameter, boxed as object.
                        m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_MoveScore, transform.position);
                        m_taskManager.Add((int)TASK_TYPE.STATE, StateTask_AddScore);
                    }
                }
            }
        }

        private bool StateTask_MoveScore(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            float fExecTime = 0.8f; 

			// Without a start position the task ends at once.
			if (tParam == null) return true;

            CommonWork common = ContraGameEngine.GetCommonWork();
            UIObject score = common.GameUI.GetUIObject("scoreDetail");
			Vector3 dstPosition = score.gameObject.transform.position;
			Vector3 srcPosition = Vector3.zero;
			if (tParam != null)
			{
				srcPosition = (Vector3)tParam;
			}

            float param = fExecSec / fExecTime;
            if(1.0f <= param)
            {
				transform.position = dstPosition;
                return true;
            }

			// p = fExecSec / 0.8, so at 0.4 s p is 0.5. Alpha, the sine of p times Math2D.R_PI_H,
			// mixes the fixed start with the score element's current position, and the item keeps
			// its own z.
			float alpha = Mathf.Sin(Math2D.R_PI_H * param);
			Vector3 v = srcPosition + (dstPosition - srcPosition) * alpha;
           	
			// 現在位置.
			transform.position = new Vector3(v.x, v.y, transform.position.z);

            return false;
        }

        private bool StateTask_AddScore(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            //最初なら
            if (nExecNum == 1)
            {
                // On the first run the score is set and the score animation starts, once only;
                // returning false keeps the task for later runs.
                Player player = ContraGameEngine.GetCommonWork().Player;
                player.SetScore(m_healLossScore, 0, true, false);
                m_animationController.Play("enemy_item01_score");
                return false;
            }

            // Later runs wait for the animation to finish its first loop, capped at 2 s, so an
            // animation taking 3 s is cut off at 2 s.
            if (m_animationController.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f && fExecSec < 2.0f)  // 最大2秒で終わるようにする
            {
                return false;
            }
            Destroy(gameObject);
            return true;
        }

        private bool StateTask_Effect(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // The angle in degrees about the Y axis is fExecSec * Math2D.A_PI * 7.0. Returning
            // false keeps the item spinning until it is destroyed.
            float fExecTime = 7.0f; 

            // 回転.
            transform.localRotation = Quaternion.AngleAxis(fExecSec * Math2D.A_PI * fExecTime, Vector3.up);

            return false;
        }
        #endregion
    }
}
