/*
 * Picks a grenade trooper's layer-0 state by building a name from the animator's own parameters.
 * Setters change one parameter only when it differs, then mark the controller dirty.
 * ChangeAnimation, when unlocked and dirty, reads the parameters back, builds a name such as
 * "stand_attack_bomb_r_45", and plays it unless it is already the current state. The attack-type
 * setters keep the three type flags exclusive, and ClearState resets everything to grounded, idle
 * and facing right.
 */
using UnityEngine;
namespace Contra
{
    public class GrenadeTrooperAnimationController : ContraAnimationController
    {
        /// <summary>
        /// With 2, attack angles snap to 45-degree steps: -90, -45, 0, 45 and 90.
        /// </summary>
        const int ATTACK_ANGLE_NUM = 2;
        private readonly int IS_GROUND = Animator.StringToHash("isGround");
        private readonly int IS_RUN = Animator.StringToHash("isRun");
        private readonly int IS_ATTACK = Animator.StringToHash("isAttack");
        private readonly int ATTACK_TYPE_SHOT = Animator.StringToHash("AttackTypeShot");
        private readonly int ATTACK_TYPE_PUNCH = Animator.StringToHash("AttackTypePunch");
        private readonly int ATTACK_TYPE_BOMB = Animator.StringToHash("AttackTypeBomb");

        private readonly int ATTACK_ANGLE = Animator.StringToHash("AttackAngle");
        private readonly int MOVE_X = Animator.StringToHash("MoveX");
        private readonly int MOVE_Y = Animator.StringToHash("MoveY");
        private readonly int IS_JUMP = Animator.StringToHash("isJump");
        private readonly int HIT_POINT = Animator.StringToHash("HitPoint");
        private readonly int IS_DAMAGE = Animator.StringToHash("isDamage");
        public GrenadeTrooperAnimationController() 
        {

        }

        protected override void Update()
        {
            base.Update();
        }

        public override void ChangeAnimation()
        {
            if (m_isLock)
                return;

            if (!m_isDirty)
                return;

            // The Animator parameters serve as the state store, so the decision is made from their
            // current values.
            bool isGround = m_animator.GetBool(IS_GROUND);
            bool isRun = m_animator.GetBool(IS_RUN);
            bool isAttack = m_animator.GetBool(IS_ATTACK);
            bool isTypeShot = m_animator.GetBool(ATTACK_TYPE_SHOT);
            bool isTypePunch = m_animator.GetBool(ATTACK_TYPE_PUNCH);
            bool isTypeBomb = m_animator.GetBool(ATTACK_TYPE_BOMB);

            float attackAngle = m_animator.GetFloat(ATTACK_ANGLE);
            float moveX = m_animator.GetFloat(MOVE_X);
            
            bool isDamage = m_animator.GetBool(IS_DAMAGE);

       
            
            string sStateName = string.Empty;
            string sAttackType = string.Empty;
            string sStateDirection = string.Empty;
            string sStateRotate = string.Empty;

            // Damage overrides every other state and adds no attack or rotation suffix, giving for
            // example "damage_l".
            if (isDamage)
            {
                sStateName = "damage";
            }
            else if( isGround)
            {
                if (isRun)
                {
                    sStateName = "run";
                }
                else
                {
                    sStateName = "stand";
                }

                // Attack types are checked in the order shot, punch, bomb; if none is set, the
                // suffix is just "_attack".
                if (isAttack)
                {
                    sAttackType = "_attack";
                    if (isTypeShot)
                    {
                        sAttackType += "_shot";
                    }
                    else if (isTypePunch)
                    {
                        sAttackType += "_punch";
                    }
                    else if (isTypeBomb)
                    {
                        sAttackType += "_bomb";
                    }

                    // A whole-number float prints without decimals, so -45 yields a name such as
                    // "stand_attack_shot_r_-45".
                    sStateRotate = "_" + FilterAttackAngle(attackAngle, ATTACK_ANGLE_NUM).ToString();

                   
                }
                else
                {
                    // Ground states without an attack always use the "_0" suffix.
                    sStateRotate = "_0";
                }
            }
            else
            {
                // Any airborne, undamaged state becomes "fall" plus a direction, with no rotation
                // suffix.
                sStateName = "fall";
            }

            // A moveX of exactly 0 counts as facing right.
            if (moveX < 0)
            {
                sStateDirection = "_l";
            }
            else
            {
                sStateDirection = "_r";
            }

            // Cleared before the same-state check, so a request that matches the playing state
            // still consumes the dirty flag.
            m_isDirty = false;

            string state = sStateName + sAttackType + sStateDirection + sStateRotate;


            AnimatorStateInfo stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);

            // Skipping an identical state keeps the running animation from restarting at its
            // beginning.
            if (stateInfo.IsName(state))
            return;

            m_animator.Play(state,0);
            
        }

        public void SetStateRight()
        {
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


        /// <summary>
        /// Marks the controller dirty only when the attack flag actually changes.
        /// </summary>
        public void SetStateAttack(bool v)
        {
            if (m_animator.GetBool(IS_ATTACK) == v)
                return  ;

            m_animator.SetBool(IS_ATTACK, v);
            SetDirty();
        }

        /// <summary>
        /// Clears shot and punch while setting bomb. The early return trusts that the other two
        /// flags are already false whenever bomb is true.
        /// </summary>
        public void SetStateAttackTypeBomb()
        {
            bool v = true;

            if (m_animator.GetBool(ATTACK_TYPE_BOMB) == v)
                return;

            m_animator.SetBool(ATTACK_TYPE_SHOT, false);
            m_animator.SetBool(ATTACK_TYPE_PUNCH, false);
            m_animator.SetBool(ATTACK_TYPE_BOMB, v);
            

            SetDirty();
        }

        public void SetStateAttackTypePunch()
        {
            bool v = true;
            if (m_animator.GetBool(ATTACK_TYPE_PUNCH) == v)
                return;

            m_animator.SetBool(ATTACK_TYPE_SHOT, false);
            m_animator.SetBool(ATTACK_TYPE_PUNCH, v);
            m_animator.SetBool(ATTACK_TYPE_BOMB, false);
            SetDirty();
        }

        /// <summary>
        /// Reapplies only when the damage flag is off or the hit point differs, so repeated hits
        /// with the same value cost nothing.
        /// </summary>
        public void SetStateDamage(int hitPoint)
        {
            if (m_animator.GetBool(IS_DAMAGE) && m_animator.GetInteger(HIT_POINT)==hitPoint)
                return;


            m_animator.SetBool(IS_DAMAGE, true);
            m_animator.SetInteger(HIT_POINT, hitPoint);
            
            SetDirty();
        
        }

        /// <summary>
        /// Resets every parameter this class uses and marks the controller dirty, so the next
        /// ChangeAnimation plays "stand_r_0" unless that is already current.
        /// </summary>
        public void ClearState()
        {
            m_animator.SetBool(IS_GROUND, true);
            m_animator.SetBool(IS_RUN, false);
            m_animator.SetBool(IS_ATTACK, false);
            m_animator.SetBool(IS_JUMP, false);
            m_animator.SetBool(IS_DAMAGE, false);
            
            m_animator.SetBool(ATTACK_TYPE_BOMB, false);
            m_animator.SetBool(ATTACK_TYPE_PUNCH, false);
            m_animator.SetBool(ATTACK_TYPE_SHOT, false);
            

            m_animator.SetFloat(ATTACK_ANGLE, 0.0f);
            m_animator.SetFloat(MOVE_X, 1.0f);
            m_animator.SetFloat(MOVE_Y, 0.0f);


            m_animator.SetInteger(HIT_POINT,0);
            

            SetDirty();
        }
    }
}
