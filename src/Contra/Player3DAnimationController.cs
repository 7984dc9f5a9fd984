/*
 * Picks the player's layer-0 state from animator parameters declared in PlayerAnimationController,
 * building names such as "run_attack_r_45". Unlike the trooper, it can start the new state at the
 * current state's normalized time. m_frameContinue, set during one call, decides whether the next
 * call carries that time over. Airborne states without a jump leave the controller dirty so a
 * later call retries.
 */
using UnityEngine;
namespace Contra
{
    public class Player3DAnimationController :PlayerAnimationController
    {
        /// <summary>
        /// With 4, the step is 22.5 degrees, so names may carry a decimal, as in "stand_r_22.5".
        /// </summary>
        const int ATTACK_ANGLE_NUM = 4;
        public Player3DAnimationController() 
        {

        }

        public override void ChangeAnimation()
        {
            if (m_isLock)
                return;

            if (!m_isDirty)
                return;

            bool isGround = m_animator.GetBool(IS_GROUND);
            bool isRun = m_animator.GetBool(IS_RUN);
            bool isAttack = m_animator.GetBool(IS_ATTACK);
            float attackAngle = m_animator.GetFloat(ATTACK_ANGLE);
            float moveX = m_animator.GetFloat(MOVE_X);
            bool isJump = m_animator.GetBool(IS_JUMP);
            bool isDamage = m_animator.GetBool(IS_DAMAGE);
            bool isLieDown = m_animator.GetBool(IS_LIEDOWN);

            AnimatorStateInfo curinfo = m_animator.GetCurrentAnimatorStateInfo(0);
            float beginFrame = 0.0f;

            // This flag was set by the previous call, so carry-over depends on the state chosen
            // last time.
            if (m_frameContinue)
            {
                beginFrame = curinfo.normalizedTime;
            }

            string sStateName = string.Empty;
            string sAttackType = string.Empty;
            string sStateDirection = string.Empty;
            string sStateRotate = string.Empty;
            

            // Damage and jump always restart from frame 0 and disable carry-over for the next
            // call.
            if (isDamage)
            {
                sStateName = "damage";
                m_frameContinue = false;
                beginFrame = 0.0f;
            }
            else if (isLieDown)
            {
                sStateName = "liedown";
                // Only an attacking liedown keeps carry-over; a plain liedown restarts from 0.
                if (isAttack)
                {
                    sAttackType = "_attack";
                    m_frameContinue = true;
                }
                else
                {
                    m_frameContinue = false;
                    beginFrame = 0.0f;
                }
            }
            else if (isJump)
            {
                sStateName = "jump";
                m_frameContinue = false;
                beginFrame = 0.0f;
            }
            else if (isGround)
            {
                if (isRun)
                {
                    sStateName = "run";
                }
                else
                {
                    sStateName = "stand";
                }

                if (isAttack)
                {
                    sAttackType = "_attack";
                }


                // Ground states always carry a rotation suffix, even when not attacking.
                sStateRotate = "_" + FilterAttackAngle(attackAngle, ATTACK_ANGLE_NUM).ToString();
                m_frameContinue = true;
            }
            else
            {
                // Returns before clearing m_isDirty, so the next call tries again.
                return;
            }

            if (moveX < 0)
            {
                sStateDirection = "_l";
            }
            else
            {
                sStateDirection = "_r";
            }

            m_isDirty = false;

            string state = sStateName + sAttackType + sStateDirection + sStateRotate;


            if (curinfo.IsName(state))
                return;

            // A looping state's normalizedTime can exceed 1 (for example 2.3), and it is passed on
            // unchanged.
            m_animator.Play(state, 0, beginFrame);
            
        }

        /// <summary>
        /// Plays directly, without checking the lock or the dirty flag.
        /// </summary>
        public void PlayExitArea()
        {
            m_animator.Play("run_inside");
        }
    }
}
