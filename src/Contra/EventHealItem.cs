/*
 * A heal item that sets m_isEvent, so HealItem's pickup check no longer needs the player on the
 * ground, and then pulls itself onto the player. Its own TaskManager runs next to the base one.
 * INITIALIZE waits for IsInitialized, turns collisions on and queues MOVE. MOVE draws the item to
 * the player over half a second.
 */
using System;
using UnityEngine;
using LORBERIA;

namespace Contra
{
    // イベント用回復アイテム.
    public class EventHealItem : HealItem
    {
        #region Enum
        // タスク種類.
        private enum TASK_TYPE
        {
            INITIALIZE = 0,             // 初期化.
            MOVE,                       // 移動.
            
            MAX_NUM
        }
        #endregion

        #region Variables
        // ========================================.
        // 変数.
        // ========================================.
        // タスク管理.
        private TaskManager m_taskManager = new TaskManager(10, 50);
        #endregion
        
        #region Functions
        protected override void Start()
        {
            // 親クラス.
            base.Start();

            m_isEvent = true;

            // 初期化.
            m_taskManager.Add((int)TASK_TYPE.INITIALIZE, Task_Initialize);
        }
        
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

        // 初期化.
        private bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 初期化確認.
            if (IsInitialized() == false)
            {
                // Returning false while uninitialized leaves the task to run again on later
                // frames.
                return false;
            }

            SetAllCollisionEnable(true);
            Player player = ContraGameEngine.GetCommonWork().Player;
            SetSwitchCollisionEnable<TriggerCollision, UnitCollision>(player.gameObject, true);

            // 移動.
            m_taskManager.Add((int)TASK_TYPE.MOVE, Task_Move);

            return true;
        }

        private bool Task_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            float fExecTime = 0.5f; 

            Player player = ContraGameEngine.GetCommonWork().Player;
            float param = fExecSec / fExecTime;
            // Past 0.5 s the item snaps onto the player and the task ends.
            if(1.0f < param)
            {
                transform.position = player.transform.position;
                return true;
            }

            // 差分.
            Vector3 v = player.transform.position - transform.position;
            
            // Each frame covers 1 - (1 - p)^0.1 of the gap to the player's current position. At
            // 0.25 s p is 0.5 and the step is about 6.7%; at 0.45 s p is 0.9 and the step is about
            // 21%.
            param = 1.0f - Mathf.Pow(1.0f - param, 0.1f);
                   
            // 現在位置.
            transform.position = transform.position + ( v * param );

            return false;
        }
        #endregion
    }
}
