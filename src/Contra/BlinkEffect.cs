/*
 * Makes every SpriteRenderer under a target object blink for a set time by switching renderer
 * visibility on a timer. StartEffect caches the renderers and seeds two task queues that Update
 * runs each frame. The SYSTEM queue cycles through hide, wait, show and wait, and each step queues
 * the next. The CHECK queue waits out the total time. When that time passes, the check task makes
 * every renderer visible again, clears both queues and queues a final task that disables the
 * component, which is what IsStarted reports.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
    public class BlinkEffect : SystemEffect
    {
        private enum TASK_TYPE
        {
            SYSTEM = 0,
            CHECK,

            MAX_NUM
        }



        /// <summary>
        /// Task queues indexed by TASK_TYPE; Update executes SYSTEM and CHECK each frame, so the
        /// blink cycle and the end check advance side by side.
        /// </summary>
        private TaskManager m_taskManager = new TaskManager(0x0a, 50);
        private List<EffectData> m_effectDataList = new List<EffectData>(0x0a);

        /// <summary>
        /// Length in seconds of each hidden or visible half of the blink; Task_BlinkOn and
        /// Task_BlinkOff read it when they queue their wait, so a change applies from the next
        /// half.
        /// </summary>
        private float m_blinkSpeed = 0.1f;



        private void Update()
        {
            var taskNum = (int)TASK_TYPE.MAX_NUM;
            for (var i = 0; i < taskNum; ++i)
            {
                m_taskManager.Execute(i);
            }
        }
        public override void EndEffect()
        {
            lock (this)
            {
                if (enabled)
                {
                    // Clearing first stops the blink cycle, and the zero wait on
                    // Task_CheckFinished means its time check passes at once, restoring visibility
                    // and queuing the disable step.
                    m_taskManager.RemoveAll();

                    m_taskManager.AddNext((int)TASK_TYPE.CHECK, Task_CheckFinished, 0f);
                }
            }
        }



        public void StartEffect(GameObject mainObj, float time, float speed)
        {
            if (null == mainObj && IsStarted())
            {
                return;
            }
            EndEffect();
            // Discards the check task EndEffect may have just queued, so a restart begins from
            // empty queues.
            m_taskManager.RemoveAll();

            m_blinkSpeed = speed;

            // Renderers are gathered only on the first start and reused after that; ones destroyed
            // since then are skipped by the null checks in the tasks.
            if (0 == m_effectDataList.Count)
            {
                var renderers = mainObj.GetComponentsInChildren<SpriteRenderer>();

                for (var i = 0; i < renderers.Length; ++i)
                {
                    var renderer = renderers[i];
                    if (null == renderer)
                    {
                        continue;
                    }

                    m_effectDataList.Add(new EffectData(renderer));
                }
            }

            // エフェクト開始
            {
                m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_BlinkOn);
            }

            // 終了チェック
            {
                // The wait passed here is the total blink time, e.g. time 1 with speed 0.1 gives
                // hide, 0.1 s, show, 0.1 s, so about five cycles before the check fires.
                m_taskManager.Add((int)TASK_TYPE.CHECK, Task_CheckFinished, time);
            }

            enabled = true;
        }

        public bool IsStarted()
        {
            return enabled;
        }

        // システム用タスク
        private bool Task_BlinkOn(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {          
            // 点滅エフェクト
            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                // 見えなくする
                data.renderer.enabled = false;
            }

            // Queuing a wait of m_blinkSpeed and then Task_BlinkOff keeps the cycle going; without
            // these the object would stay hidden until the end check.
            m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Wait, m_blinkSpeed);
            m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_BlinkOff);
            return true;
        }

        // システム用タスク
        private bool Task_BlinkOff(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // 点滅エフェクト
            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                // 見えるようにする
                data.renderer.enabled = true;
            }

            m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Wait, m_blinkSpeed);
            m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_BlinkOn);
            return true;
        }

        /// <summary>
        /// Holds the SYSTEM queue for the number of seconds passed as its parameter and finishes
        /// once fExecSec reaches it.
        /// </summary>
        private bool Task_Wait(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // タスクを直ちに終了しない
            var innerWaitTime = (float)tParam;
            if (fExecSec < innerWaitTime)
            {
                return false;
            }

            return true;
        }

        // 終了チェック用タスク
        private bool Task_CheckFinished(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // タスクを直ちに終了しない
            var outerWaitTime = (float)tParam;
            if (fExecSec < outerWaitTime)
            {
                return false;
            }

            lock (this)
            {
                // 点滅終了
                foreach (var data in m_effectDataList)
                {
                    if(null == data.renderer){
                        continue;
                    }

                    // Forcing every renderer on here means the object never ends the effect
                    // hidden, whichever half of the cycle it was in.
                    data.renderer.enabled = true;
                }

                m_taskManager.RemoveAll();
                // Task_Destroy is queued after the clear, and disabling the component there stops
                // Update from driving any more tasks.
                m_taskManager.AddNext((int)TASK_TYPE.CHECK, Task_Destroy, 0f);
            }

            return true;
        }

        private bool Task_Destroy(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            m_taskManager.RemoveAll();
            enabled = false;

            return true;
        }

        /// <summary>
        /// One cached renderer; an entry whose renderer was destroyed is skipped rather than
        /// removed.
        /// </summary>
        private struct EffectData
        {
            public SpriteRenderer renderer;

            public EffectData(SpriteRenderer r)
            {
                renderer = r;
            }
        }
    }
}
