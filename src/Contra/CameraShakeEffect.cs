/*
 * Shakes the game camera by offsetting its position from a stored base position for a set time,
 * along one axis or both. The work runs as tasks in the engine's global task manager under one
 * category. A shake task moves the camera each frame and removes itself when the time is up. The
 * Finish task queued after it puts the camera back at its base position, clears the stored data
 * and disables the component. enabled doubles as the running flag that StartEffect and EndEffect
 * consult.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
    public class CameraShakeEffect : SystemEffect
    {
        public enum SHAKE_TYPE
        {
            VERTICAL = 0,
            HORIZONTAL,
            RANDOM
        }



        /// <summary>
        /// Settings for the running shake; basePos is the camera position the offsets are measured
        /// from, and Finish restores it.
        /// </summary>
        private class EffectData
        {
            public Camera camera;
            public float time;
            public float power;
            public int shakeNum;
            public Vector3 basePos;

            public EffectData(Camera cam, float t, float pow, int shake, Vector3 pos)
            {
                camera = cam;
                time = t;
                power = pow;
                shakeNum = shake;
                basePos = pos;
            }
        }



        // グローバルタスクのカテゴリ（カメラシェイク）
        private const int GLOBAL_TASK_CAMERA_SHAKE = 4;

        /// <summary>
        /// Null while idle; GlobalTask_Finish clears it, and the shake tasks read it every frame.
        /// </summary>
        private EffectData m_effectData = null;




        public override void EndEffect()
        {
            // Queues Finish instead of acting at once, so the camera goes back to its base
            // position when the category reaches that task.
            if (enabled)
            {
                var globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager();

                globalTaskManager.Add(GLOBAL_TASK_CAMERA_SHAKE, GlobalTask_Finish);
            }
        }



        public void StartEffect(SHAKE_TYPE type, Camera cam, float time, float pow, int shakeNum)
        {
            if (null == cam)
            {
                return;
            }
            EndEffect();



            // Captured before a running shake is stopped, so it may include that shake's current
            // offset; the branch below swaps in the stored base instead.
            var basePos = cam.transform.position;

            // グローバルタスクに追加（多重カメラエフェクトを防ぐため）
            var globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager();
            if (IsStarted())
            {
                // A Finish task already in the category means this component is winding down, so
                // the new shake is started on a separate CameraShakeEffect added to the same
                // camera.
                if (globalTaskManager.IsTaskType(GLOBAL_TASK_CAMERA_SHAKE, GlobalTask_Finish))
                {
                    var effect = cam.gameObject.AddComponent<CameraShakeEffect>();
                    effect.StartEffect(type, cam, time, pow, shakeNum);

                    return;
                }

                // Dropping the running tasks and keeping their base position stops a new shake
                // from anchoring to a position that is already offset.
                globalTaskManager.RemoveCategory(GLOBAL_TASK_CAMERA_SHAKE);

                basePos = m_effectData.basePos;
            }



            m_effectData = new EffectData(cam, time, pow, shakeNum, basePos);



            // Vertical is the fallback for a type the switch does not match.
            TaskManager.Task gTask = GlobalTask_ShakeVertical;
            switch (type)
            {
            case SHAKE_TYPE.VERTICAL:
                gTask = GlobalTask_ShakeVertical;
                break;
            case SHAKE_TYPE.HORIZONTAL:
                gTask = GlobalTask_ShakeHorizontal;
                break;
            case SHAKE_TYPE.RANDOM:
                gTask = GlobalTask_ShakeRandom;
                break;
            }

            if (null == globalTaskManager)
            {
                return;
            }
            globalTaskManager.Add(GLOBAL_TASK_CAMERA_SHAKE, gTask);
            // Finish goes behind the shake task in the same category, so it restores the camera
            // only after the shake task has removed itself.
            globalTaskManager.Add(GLOBAL_TASK_CAMERA_SHAKE, GlobalTask_Finish);

            enabled = true;
        }

        public bool IsStarted()
        {
            return enabled;
        }

        // カメラを揺らす（垂直方向）
        private bool GlobalTask_ShakeVertical(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            var globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager();

            // 経過時間（％）
            var t = fExecSec / m_effectData.time;
            // t is the fraction of the time elapsed, e.g. 0.25 s into a 0.5 s shake gives 0.5; at
            // 1 or more the task removes itself and leaves restoring to Finish.
            if (1f <= t)
            {
                globalTaskManager.Remove(tThis);
                return true;
            }

            // The offset is sin(R_PI_2 * direct * shakeNum) * power * inverse, so shakeNum
            // multiplies the frequency and inverse = 1 - direct shrinks the amplitude as direct
            // rises; at t = 0 the offset is sin(0) = 0.
            var direct = Mathf.Sin(Math2D.R_PI_H * t);
            var inverse = 1f - direct;

            var shierNum = m_effectData.shakeNum;

            // 振動
            var tmp = Mathf.Sin(Math2D.R_PI_2 * direct * shierNum);
            var dy = m_effectData.basePos.y + (tmp * m_effectData.power) * inverse;

            // Each frame is computed from basePos, not from the current position, so offsets never
            // accumulate; X and Z stay at their base values.
            m_effectData.camera.transform.position = new Vector3(m_effectData.basePos.x, dy, m_effectData.basePos.z);

            return false;
        }

        // カメラを揺らす（横方向）
        private bool GlobalTask_ShakeHorizontal(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            var globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager();

            // 経過時間（％）
            var t = fExecSec / m_effectData.time;
            if (1f <= t)
            {
                globalTaskManager.Remove(tThis);
                return true;
            }

            var direct = Mathf.Sin(Math2D.R_PI_H * t);
            var inverse = 1f - direct;

            var shierNum = m_effectData.shakeNum;

            // 振動
            var tmp = Mathf.Sin(Math2D.R_PI_2 * direct * shierNum);
            // Same curve as the vertical shake, applied to X while Y and Z stay at their base
            // values.
            var dx = m_effectData.basePos.x + (tmp * m_effectData.power) * inverse;

            m_effectData.camera.transform.position = new Vector3(dx, m_effectData.basePos.y, m_effectData.basePos.z);

            return false;
        }

        // カメラを揺らす（ランダム）
        private bool GlobalTask_ShakeRandom(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            var globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager();

            // 初回
            if (1 == nExecNum)
            {
                var base1 = 10;
                var shakeNum = m_effectData.shakeNum;
                var shakeSeed = m_effectData.shakeNum + base1;

                // On the first execution each axis gets its own integer frequency from
                // Random.Range(shakeNum, shakeNum + 10), upper bound excluded, e.g. shakeNum 10
                // gives 10 to 19; stored as task-local data so later frames reuse it.
                globalTaskManager.SetLocalData(tThis, new Vector2(Random.Range(shakeNum, shakeSeed), Random.Range(shakeNum, shakeSeed)));
            }

            var seed = (Vector2)globalTaskManager.GetLocalData(tThis);

            // 経過時間（％）
            var t = fExecSec / m_effectData.time;
            if (1f <= t)
            {
                globalTaskManager.Remove(tThis);
                return true;
            }

            var direct = Mathf.Sin(Math2D.R_PI_H * t);
            var inverse = 1f - direct;

            // 振動
            var dx = m_effectData.basePos.x + Mathf.Sin(Math2D.R_PI_2 * direct * seed.x) * m_effectData.power * inverse;
            // Y uses cosine, so at t = 0 it starts a full power above the base while X starts on
            // it; power 1 puts the first frame at base.y + 1.
            var dy = m_effectData.basePos.y + Mathf.Cos(Math2D.R_PI_2 * direct * seed.y) * m_effectData.power * inverse;

            m_effectData.camera.transform.position = new Vector3(dx, dy, m_effectData.basePos.z);

            return false;
        }

        private bool GlobalTask_Wait(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // タスクを直ちに終了しない
            var innerWaitTime = (float)tParam;
            if (fExecSec < innerWaitTime)
            {
                return false;
            }

            var globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager();
            globalTaskManager.Remove(tThis);

            return true;
        }

        /// <summary>
        /// Restores basePos only when data exists, then clears the data and disables, so IsStarted
        /// reads false and the next StartEffect captures a fresh base position.
        /// </summary>
        private bool GlobalTask_Finish(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            var globalTaskManager = ContraGameEngine.GetInstance().GetGlobalTaskManager();

            if (null != m_effectData)
            {
                m_effectData.camera.transform.position = m_effectData.basePos;
            }
            enabled = false;

            m_effectData = null;

            globalTaskManager.Remove(tThis);
            return true;
        }
    }
}
