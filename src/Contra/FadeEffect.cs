/*
 * Fades every SpriteRenderer under an object in or out over a given time by writing the alpha of
 * each renderer's material colour. StartEffect caches each renderer with its starting alpha. It
 * then queues a fade task and a finishing task in the single SYSTEM queue that Update runs each
 * frame. The fade task moves alpha between zero and the cached alpha until the time is up. The
 * finishing task then snaps alpha to its end value and disables the component, which IsFinished
 * reports after at least one start.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
    public class FadeEffect : SystemEffect
    {
        private enum TASK_TYPE
        {
            SYSTEM = 0,

            MAX_NUM
        }

        public enum FADE_TYPE
        {
            FADE_IN = 0,
            FADE_OUT,
        }



        /// <summary>
        /// Id of the queued fade task, kept so EndEffect can remove just that task.
        /// </summary>
        private TaskManager.ID m_fadeTaskId;
        /// <summary>
        /// Set on the first start and never cleared, so IsFinished stays false for a component that
        /// has never run.
        /// </summary>
        private bool m_hasStarted;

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

        public override void EndEffect()
        {
            // Only the fade task is removed; Task_Finish stays in the queue.
            m_taskManager.Remove(m_fadeTaskId);
        }



        public void StartEffect(GameObject mainObj, FADE_TYPE fadeType, float time)
        {
            // Refuses while a fade is running, and when there is neither an object nor any cached
            // renderers to fade.
            if (IsStarted() || (null == mainObj && 0 == m_effectDataList.Count))
            {
                return;
            }

            // Renderers and their alpha are cached only on the first start, so later fades return
            // to the alpha captured then, not the current one.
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

                    m_effectDataList.Add(new EffectData(renderer, renderer.color.a));
                }
            }

            TaskManager.Task taskFunc = Task_FadeIn;
            switch (fadeType)
            {
            case FADE_TYPE.FADE_IN:
                taskFunc = Task_FadeIn;
                break;
            case FADE_TYPE.FADE_OUT:
                taskFunc = Task_FadeOut;
                break;
            }
            // The time goes in as the fade task's parameter, and the type goes to Task_Finish so
            // it knows which end value to set.
            m_fadeTaskId = m_taskManager.Add((int)TASK_TYPE.SYSTEM, taskFunc, time);
            m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Finish, fadeType);

            m_hasStarted = true;
            enabled = true;
        }

        public bool IsStarted()
        {
            return enabled;
        }

        public bool IsFinished()
        {
            // Convert.ToBoolean(1) is true, so this also requires an empty SYSTEM queue besides
            // having started and being disabled.
            var empty = System.Convert.ToBoolean(1);
            return m_hasStarted && !IsStarted() && m_taskManager.IsEmpty((int)TASK_TYPE.SYSTEM) == empty;
        }

        private bool Task_FadeOut(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Without a parameter the fade lasts 0.5 s.
            var outTime = 0.5f;
            if (null != tParam)
            {
                outTime = (float)tParam;
            }

            // progressRate is the elapsed share of the fade, e.g. 0.5 s into a 2 s fade gives
            // 0.25; with an origin alpha of 1 that sets alpha to 0.75.
            var progressRate = fExecSec / outTime;
            if (1f <= progressRate)
            {
                return true;
            }

            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                var start = data.originAlpha;
                var end = 0f;
                var dist = end - start;

                var mat = data.renderer.material;
                // Only alpha changes; the material's RGB is carried over.
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, start + (dist * progressRate));
            }

            return false;
        }

        private bool Task_FadeIn(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Mirror of Task_FadeOut: alpha runs from 0 up to the cached alpha, so 0.25 progress
            // with an origin of 1 gives 0.25.
            var outTime = 0.5f;
            if (null != tParam)
            {
                outTime = (float)tParam;
            }

            var progressRate = fExecSec / outTime;
            if (1f <= progressRate)
            {
                return true;
            }

            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                var start = 0f;
                var end = data.originAlpha;
                var dist = end - start;

                var mat = data.renderer.material;
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, start + (dist * progressRate));
            }

            return false;
        }

        /// <summary>
        /// The fade task stops at its last frame before full progress, so this sets the exact end
        /// alpha: the cached alpha after a fade in, 0 after a fade out.
        /// </summary>
        private bool Task_Finish(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            var fade = FADE_TYPE.FADE_IN;
            if (null != tParam)
            {
                // The boxed FADE_TYPE is read back through int; a null parameter falls back to
                // fade in.
                fade = (FADE_TYPE)((int)tParam);
            }

            foreach (var data in m_effectDataList)
            {
                if (null == data.renderer)
                {
                    continue;
                }

                var mat = data.renderer.material;
                var alpha = 0f;
                switch (fade)
                {
                case FADE_TYPE.FADE_IN:
                    alpha = data.originAlpha;
                    break;
                case FADE_TYPE.FADE_OUT:
                    alpha = 0f;
                    break;
                }

                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, alpha);
            }

            // Disabling stops Update, so no task runs until the next StartEffect enables the
            // component again.
            enabled = false;

            return true;
        }



        private struct EffectData
        {
            public SpriteRenderer renderer;
            public float originAlpha;

            public EffectData(SpriteRenderer r, float origin)
            {
                renderer = r;
                originAlpha = origin;
            }
        }
    }
}
