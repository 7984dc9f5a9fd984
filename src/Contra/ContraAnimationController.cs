/*
 * Serves as the base for the Contra animation controllers. It wraps the Animator on the same
 * GameObject, answers parameter and layer-0 state queries, and keeps a dirty flag and a lock flag
 * that gate ChangeAnimation. Subclasses write parameters and call SetDirty; ChangeAnimation then
 * acts once, or an override plays a computed state. PlayFade queues a task that cross-fades layer
 * weights, and Update runs the task categories each frame, so a fade advances only while Update
 * runs. Awake must have found the Animator before any other member is used.
 */
using System;
using UnityEngine;
using LORBERIA;

namespace Contra
{
    public class ContraAnimationController : ObjectBase
    {
        /// <summary>
        /// Holds the fade parameters that PlayFade captures and hands to Task_AnimChangeFade as its
        /// object parameter.
        /// </summary>
        private struct AnimationChangeInfo
        {
            public string name;
            public int preLayer;
            public int nextLayer;
            public float startNormalTime;
            public float fadeTime;

            public AnimationChangeInfo(string animName,int preLayerIndex,int nextLayerIndex,float start,float fade)
            {
                this.name = animName;
                this.preLayer = preLayerIndex;
                this.nextLayer = nextLayerIndex;
                this.startNormalTime = start;
                this.fadeTime = fade;
            }
        }

        /// <summary>
        /// Task categories; MAX_NUM is the count that Update loops up to, exclusive.
        /// </summary>
        private enum TASK_TYPE
        {
            ANIM_CHANGE_FADE,
           

            MAX_NUM
        }
             

#pragma warning disable 0414
        protected Animator m_animator;
#pragma warning restore 0414

        private readonly int CHANGE_STATE_TRIGGER = Animator.StringToHash("ChangeStateTrigger");

        /// <summary>
        /// Starts true, so the first ChangeAnimation acts even before any state change.
        /// </summary>
        protected bool m_isDirty = true;

        /// <summary>
        /// The lock blocks only ChangeAnimation; Play, PlayFade and parameter writes still take
        /// effect.
        /// </summary>
        protected bool m_isLock = false;

        /// <summary>
        /// Holds the layer most recently targeted by PlayFade; it becomes the preLayer of the next
        /// fade.
        /// </summary>
        private int m_currentAnimationLayer = 0;

        private TaskManager m_taskManager = new TaskManager(10, 50);


        public ContraAnimationController() 
        {

        }

        protected virtual void Awake()
        {
            // If no Animator is found, an error is logged and this component destroys itself.
            m_animator = GetComponent<Animator>();
            if (m_animator == null)
            {
                Debug.LogError("Animator not found");
                Destroy(this);
                return;
            }
        }

        protected virtual void Update()
        {
            int taskCategory = (int)TASK_TYPE.MAX_NUM;
            for (int i = 0; i < taskCategory; ++i)
            {
                // Runs each task category once per frame; with a single category, this advances
                // the active fade, if there is one.
                m_taskManager.Execute(i, true);
            }
            
        }

        public virtual void ChangeAnimation()
        {
            if (m_isLock)
            {
                return;
            }

            if (!m_isDirty)
                return; 

            // Fires the trigger once and then clears the flag, so repeated calls without a new
            // SetDirty do nothing.
            m_animator.SetTrigger(CHANGE_STATE_TRIGGER);
            m_isDirty = false;

        }

        public void Play(string name, float timeRatio = 0.0f)
        {
            // Always plays on layer 0. timeRatio is the normalized start time: 0 starts at the
            // beginning, 0.5 halfway through.
            m_animator.Play(name, 0, timeRatio);
        }



        public void PlayFade(string name,int nextLayer, float timeRatio = 0.0f ,float fadeTime=1.0f)
        {
            // Clearing the category first keeps only one fade queued. A new PlayFade replaces an
            // unfinished one, and weights stay where that fade left them until the new task's
            // first run resets them.
            m_taskManager.RemoveCategory((int)TASK_TYPE.ANIM_CHANGE_FADE);
            m_taskManager.Add((int)TASK_TYPE.ANIM_CHANGE_FADE, Task_AnimChangeFade,new AnimationChangeInfo(name,m_currentAnimationLayer,nextLayer,timeRatio,fadeTime));


            // Updated immediately rather than when the fade ends, so a second PlayFade fades from
            // this target layer.
            m_currentAnimationLayer = nextLayer;
           
        }

        public void SetEnable(bool enable)
        {
            m_animator.enabled = enable;
        }

        public void SetLock(bool flag)
        {
            m_isLock = flag;
        }

        public void SetAnimationSpeed(float speed)
        {
            m_animator.speed = speed;
        }

        public float GetAnimationSpeed()
        {
            return m_animator.speed;
        }

        public float  GetNormalizedTime()
        {
           return m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }

        public bool GetAnimationParamBool(string name)
        {
            return m_animator.GetBool(name);
        }

        public bool GetAnimationParamBool(int id)
        {
            return m_animator.GetBool(id);
        }


        public int GetAnimationParamInteger(string name)
        {
            return m_animator.GetInteger(name);
        }

        
        public int GetAnimationParamInteger(int id)
        {
            return m_animator.GetInteger(id);
        }


        public float GetAnimationParamFloat(string name)
        {
            return m_animator.GetFloat(name);
        }
        public float GetAnimationParamFloat(int id)
        {
            return m_animator.GetFloat(id);
        }

        public bool IsLock()
        {
            return m_isLock;
        }
        /// <summary>
        /// With lastAnimation true, this returns false whenever layer 0 has no next state (hash 0).
        /// Otherwise, finished means the current layer-0 state's normalizedTime has reached 1,
        /// which a looping state also passes after its first loop.
        /// </summary>
        public bool IsAnimationFinished(bool lastAnimation=false)
        {
            if (lastAnimation)
            {
                if (m_animator.GetNextAnimatorStateInfo(0).fullPathHash == 0)
                {
                    return false;
                }
            }

            AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.normalizedTime >= 1.0f)
                return true;

            return false;
        }

        public bool IsAnimationName( string name )
        {
            return m_animator.GetCurrentAnimatorStateInfo(0).IsName(name);
        }

        public bool IsAnimationFadeChange()
        {
            // True while a fade task is still queued.
            return !m_taskManager.IsEmpty((int)TASK_TYPE.ANIM_CHANGE_FADE);
        }
        
        protected void SetDirty()
        {
            m_isDirty = true;
        }

        /// <summary>
        /// Snaps an angle to the nearest multiple of 90/angleNum within -90..90. With angleNum 2
        /// the step is 45 and the half-step is 22.5, so 30 falls in 22.5..67.5 and returns 45. The
        /// boundary value 22.5 matches i=0 first and returns 0. Angles past the last band, such as
        /// 120, return 90, and -200 returns -90.
        /// </summary>
        protected float FilterAttackAngle(float angle, int angleNum)
        {
            float roundFactor = 100;
            // The int cast truncates toward zero and keeps two decimals: 12.349 becomes 1234 and
            // then 12.34.
            angle = (int)(angle * roundFactor) / roundFactor;

            float attackAngle = 90f;

            float raduRange = attackAngle / angleNum;
            float quarteAngle = raduRange / 2;

            for (int i = -angleNum; i <= angleNum; ++i)
            {
                float centerAngle = i * raduRange;
                float minAngle = centerAngle - quarteAngle;
                float maxAngle = centerAngle + quarteAngle;

                if (minAngle <= angle && angle <= maxAngle)
                {
                    return centerAngle;
                }
            }

            // Reached only when the angle lies beyond the outermost band.
            if (angle < 0.0f)
                return -attackAngle;


            return attackAngle;
        }

        /// <summary>
        /// Zeroes the weight of every layer above the base layer and gives the base layer full
        /// weight.
        /// </summary>
        private void ClearLayerWeight()
        {
            int num = m_animator.layerCount;
            for (int i = 1; i < num; ++i)
            {
                m_animator.SetLayerWeight(i, 0.0f);
            }

            m_animator.SetLayerWeight(0, 1.0f);
        }

        /// <summary>
        /// Returns true once the fade is complete or cannot run, and false while it is still in
        /// progress.
        /// </summary>
        private bool Task_AnimChangeFade(TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam)
        {
            if (m_animator == null || tParam == null)
            {
                return true;
            }

            AnimationChangeInfo changeInfo = (AnimationChangeInfo)tParam;

            // On the first run, all weights are reset and the previous layer starts at full
            // weight.
            if (nExecNum == 1)
            {
                
                ClearLayerWeight();
                
                m_animator.SetLayerWeight(changeInfo.preLayer, 1.0f);
            }
            

            // fExecSec is the elapsed time. With fadeTime 1.0, at 0.25 s the previous layer gets
            // weight 0.75 and the next layer 0.25.
            float rate = fExecSec / changeInfo.fadeTime;
            if (1.0f <= rate)
            {
                // Sets the exact final weights instead of applying a rate above 1.
                m_animator.SetLayerWeight(changeInfo.preLayer, 0.0f);
                m_animator.SetLayerWeight(changeInfo.nextLayer, 1.0f);
                return true;
            }

            m_animator.SetLayerWeight(changeInfo.preLayer, 1.0f - rate);
            m_animator.SetLayerWeight(changeInfo.nextLayer, rate);

            return false;
        }
    }
}
