/*
 * Flashes every SpriteRenderer under an object a set number of times by swapping its material
 * colour and a "_Brightness" shader value, then restoring them. StartEffect first restores any
 * earlier flash, then caches or updates the renderer settings. It queues one set-colour, wait and
 * restore sequence per flash, followed by a finishing task, all in the SYSTEM queue that Update
 * runs each frame. The finishing task disables the component, which is what IsStarted reports.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
    public class FlashEffect : SystemEffect
    {
        // タスクタイプ
        private enum TASK_TYPE
        {
            SYSTEM = 0,

            MAX_NUM
        }



        private TaskManager m_taskManager = new TaskManager(0x0a, 50);
        private List<EffectData> m_effectDataList = new List<EffectData>(0x0a);



        private void Update()
        {
            var taskNum = (int)TASK_TYPE.MAX_NUM;
            for (var i = 0; i < taskNum; ++i)
            {
                m_taskManager.Execute(i);
            }
        }

        /// <summary>
        /// Resets every cached renderer to its stored origin colour and a brightness of 0, then
        /// disables the component through the base class.
        /// </summary>
        public override void EndEffect()
        {
            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                data.renderer.material.color = data.originColor;
                data.renderer.material.SetFloat("_Brightness", 0f);
            }

            base.EndEffect();
        }



        public void StartEffect(GameObject mainObj, Color color, float brightness, int flashNum, float effectTime)
        {
            if (null == mainObj && IsStarted())
            {
                return;
            }
            // Restores colours from any earlier flash before the new settings are applied.
            EndEffect();

            // A flashNum below 1 is raised to 1, so at least one flash runs.
            if (flashNum < 1)
            {
                flashNum = 1;
            }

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

                    // The stored origin colour is Color.white, not the renderer's current colour,
                    // so every restore sets the material to white.
                    m_effectDataList.Add(new EffectData(renderer, Color.white, color, brightness));
                }
            }

            else
            {
                // EffectData is a class, so these assignments change the cached entries in place;
                // the renderer list is not rebuilt.
                for (var i = 0; i < m_effectDataList.Count; ++i)
                {
                    var data = m_effectDataList[i];

                    data.effectColor = color;
                    data.brightness = brightness;
                }
            }



            // Each flash adds three tasks, so flashNum 2 queues set, wait, restore, set, wait,
            // restore, then Task_Finish: seven tasks in all.
            for (var i = 0; i < flashNum; ++i)
            {
                m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_ChangeEffectColor);

                // 指定時間だけ待つ
                m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Wait, effectTime);

                m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_ChangeOriginColor);
            }

            m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Finish);



            enabled = true;
        }

        public bool IsStarted()
        {
            return enabled;
        }

        public bool IsFinished()
        {
            var empty = System.Convert.ToBoolean(1);
            // Convert.ToBoolean(1) is true, so this returns true only while the component is
            // enabled and its SYSTEM queue is empty.
            return IsStarted() && m_taskManager.IsEmpty((int)TASK_TYPE.SYSTEM) == empty;
        }

        // システム用タスク
        private bool Task_ChangeEffectColor(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                // エフェクトカラーに変更
                data.renderer.material.color = data.effectColor;
                // "_Brightness" is a float property on the renderer's material;
                // Task_ChangeOriginColor and EndEffect set it back to 0.
                data.renderer.material.SetFloat("_Brightness", data.brightness);
            }

            return true;
        }

        // システム用タスク
        private bool Task_ChangeOriginColor(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                // 元のカラーに変更
                data.renderer.material.color = data.originColor;
                data.renderer.material.SetFloat("_Brightness", 0f);
            }

            return true;
        }

        /// <summary>
        /// Holds the queue for the parameter's seconds and also returns false on its first
        /// execution, so even an effectTime of 0 keeps the flash colour for at least two
        /// executions.
        /// </summary>
        private bool Task_Wait(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // タスクを直ちに終了しない
            var innerWaitTime = (float)tParam;
            if (fExecSec < innerWaitTime)
            {
                return false;
            }

            var flashNum = 1;
            if (flashNum == nExecNum)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Marks the flash finished by disabling the component.
        /// </summary>
        private bool Task_Finish(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            enabled = false;

            return true;
        }



        /// <summary>
        /// A class rather than a struct so StartEffect can update cached entries through the list.
        /// </summary>
        private class EffectData
        {
            public SpriteRenderer renderer;
            public Color originColor;
            public Color effectColor;
            public float brightness;

            public EffectData(SpriteRenderer r, Color origin, Color effect, float bright)
            {
                renderer = r;
                originColor = origin;
                effectColor = effect;
                brightness = bright;
            }
        }
    }
}
