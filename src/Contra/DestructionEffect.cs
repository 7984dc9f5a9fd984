/*
 * Breaks an object apart by giving each SpriteRenderer under it a Rigidbody2D plus one random push
 * and spin, then destroys the pieces as they fall out of view. StartEffect sets up the pieces and
 * queues one impact task and one check task, and Update runs them each frame in separate queues.
 * The check task destroys each piece that has dropped below the current scene block. Once no
 * pieces are left, or no scene block exists, it destroys the main object.
 */
using UnityEngine;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{
    public class DestructionEffect : SystemEffect
    {
        // タスクタイプ
        private enum TASK_TYPE
        {
            SYSTEM = 0,
            CHECK,

            MAX_NUM
        }



        /// <summary>
        /// The object being broken; the check task or EndEffect destroys it, which also destroys
        /// the pieces under it.
        /// </summary>
        private GameObject m_mainObject;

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
            m_taskManager.RemoveAll();
            Destroy(m_mainObject);

            base.EndEffect();
        }



        public void StartEffect(GameObject mainObj, Vector3 dir, float angleRange, float pow)
        {
            if (null == mainObj && IsStarted())
            {
                return;
            }

            m_mainObject = mainObj;

            // Includes a renderer on mainObj itself, not only those on its children.
            var renderers = mainObj.GetComponentsInChildren<SpriteRenderer>();

            foreach (var r in renderers)
            {
                // a picks the angle within plus or minus angleRange, and p scales power between 1
                // and 2; e.g. angleRange 60 with a = -0.5 turns dir by -30 degrees about Z.
                var a = Random.Range(-1f, 1f);
                var p = Random.Range(1f, 2f);

                // 方向
                var d = Quaternion.AngleAxis(angleRange * a, Vector3.forward) * Math2D.Normalized(dir);

                m_effectDataList.Add(new EffectData(r, d, pow * p));

                // Adds a Rigidbody2D only where none exists, then makes it dynamic with doubled
                // gravity so the piece falls under physics.
                if (null == r.gameObject.GetComponent<Rigidbody2D>())
                {
                    r.gameObject.AddComponent<Rigidbody2D>();
                }

                var rigid = r.gameObject.GetComponent<Rigidbody2D>();
                rigid.gravityScale = 2f;
                rigid.isKinematic = false;
            }

            // エフェクト開始
            {
                m_taskManager.Add((int)TASK_TYPE.SYSTEM, Task_Impact);
            }

            // 終了チェック
            {
                m_taskManager.Add((int)TASK_TYPE.CHECK, Task_CheckFinished);
            }

            enabled = true;
        }

        public bool IsStarted()
        {
            return enabled;
        }

        // システム用タスク
        private bool Task_Impact(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Each piece gets force direction * 400 * power and torque 200 * power once; with pow
            // 1 and p 1.5 that is a force of length 600 and a torque of 300.
            var Rotate = 200f;          // 回転の強さ
            var Throw = 400f;           // 飛距離

            foreach (var data in m_effectDataList)
            {
                var rigidBody = data.renderer.gameObject.GetComponent<Rigidbody2D>();

                rigidBody.AddForce(data.direction * (Throw * data.power));
                rigidBody.AddTorque(Rotate * data.power);
            }

            // Returning true ends the task after this single push; the physics bodies carry the
            // motion from here.
            return true;
        }

        // 終了チェック用タスク
        private bool Task_CheckFinished(TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
        {
            // Waits while the engine instance is missing instead of finishing.
            if (null == ContraGameEngine.GetInstance())
            {
                return false;
            }

            // 領域が見えなくなったら破棄
            var levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
            var sceneBlock = levelPlayer.GetCurrentSceneBlock();

            if (null != sceneBlock)
            {
                var rect = sceneBlock.GetRect();

                for (var i = 0; i < m_effectDataList.Count; ++i)
                {
                    var data = m_effectDataList[i];

                    // A piece counts as gone once it falls 3 units below the bottom of the current
                    // scene block's rect.
                    if(data.renderer.gameObject.transform.position.y < rect.yMin - 3f)
                    {
                        Destroy(data.renderer.gameObject);
                        m_effectDataList.Remove(data);
                        // Stepping back keeps the loop from skipping the entry that moved into the
                        // removed slot.
                        --i;
                    }
                }

                if (0 < m_effectDataList.Count)
                {
                    return false;
                }
            }

            // Reached when every piece is destroyed or there is no scene block, in which case the
            // main object is destroyed at once.
            m_taskManager.RemoveAll();
            Destroy(m_mainObject);

            return true;
        }



        private struct EffectData
        {
            public SpriteRenderer renderer;
            public Vector3 direction;
            public float power;

            public EffectData(SpriteRenderer r, Vector3 dir, float pow)
            {
                renderer = r;
                direction = dir;
                power = pow;
            }
        }
    }
}
