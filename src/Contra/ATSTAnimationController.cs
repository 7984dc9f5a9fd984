/*
 * Drives a walker's Animator in two ways. SetStateRight, SetStateLeft and SetStateGround write
 * MoveX and isGround only when the value changes, and call SetDirty so the base ChangeAnimation
 * will fire its change trigger. The Play methods jump straight to a named state and record that
 * name. PlayWalk is the only method that reads the recorded name, and it flips FOOT_FRONT on each
 * new walk.
 */
using System;
using UnityEngine;
namespace Contra
{
    public class ATSTAnimationController : ContraAnimationController
    {
        private readonly int IS_GROUND = Animator.StringToHash("isGround");
        private readonly int MOVE_X = Animator.StringToHash("MoveX");
        private readonly int FOOT_FRONT = Animator.StringToHash("FootFront");

        /// <summary>
        /// Starts true, so the first PlayWalk flips it to false before writing FOOT_FRONT.
        /// </summary>
        private bool m_footFront = true;

        /// <summary>
        /// Holds the last state started by a Play method; PlayWalk reads it to skip a repeat.
        /// </summary>
        private string m_nowAnimationName = string.Empty;

        public ATSTAnimationController() 
        {

        }

        protected override void Update()
        {
            base.Update();
        }

        public void SetStateRight()
        {
            // The exact float comparison holds because this class only ever writes 1 or -1 to
            // MoveX. The early return keeps an unchanged direction from marking the controller
            // dirty.
            if (m_animator.GetFloat(MOVE_X) == 1)
                return;

            m_animator.SetFloat(MOVE_X, 1);
            SetDirty();
        }

        public void SetStateLeft()
        {
            if (m_animator.GetFloat(MOVE_X) == -1)
                return;
            m_animator.SetFloat(MOVE_X, -1);
            SetDirty();
        }

        public void SetStateGround()
        {
            // If the controller is already grounded, it is not marked dirty again.
            if (m_animator.GetBool(IS_GROUND) )
                return;

            m_animator.SetBool(IS_GROUND, true);
            SetDirty();
        
        }
        public void PlayStand()
        {
            m_nowAnimationName = "stand";
            m_animator.Play(m_nowAnimationName);
        }

        public void PlayWalk()
        {
            if (m_nowAnimationName.Equals("walk"))
                return;
            m_nowAnimationName = "walk";

            // Flipped before Play, so each new walk starts with the opposite FOOT_FRONT value from
            // the last one.
            m_footFront = !m_footFront;
            m_animator.SetBool(FOOT_FRONT, m_footFront);            

            m_animator.Play(m_nowAnimationName);

            


        }
        public void PlayStomp()
        {
            m_nowAnimationName = "stomp";

            m_animator.Play(m_nowAnimationName);

        }

        public void PlayFall()
        {
            m_nowAnimationName = "fall";
            // Clears isGround directly, without SetDirty, so a later SetStateGround sees false and
            // does mark the controller dirty.
            m_animator.SetBool(IS_GROUND, false);

            m_animator.Play(m_nowAnimationName);
        }


        	
        /// <summary>
        /// Does not call SetDirty and leaves m_nowAnimationName and m_footFront as they are. A
        /// PlayWalk right after this still returns early if the last Play was a walk.
        /// </summary>
        public void ClearState()
        {
            m_animator.SetBool(IS_GROUND,false);
            m_animator.SetBool(FOOT_FRONT, true);
            m_animator.SetFloat(MOVE_X,1.0f);
        }
    }
}
