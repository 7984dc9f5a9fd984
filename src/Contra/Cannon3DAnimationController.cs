/*
 * Each action sets one animator trigger by name and marks the controller dirty, so the base
 * ChangeAnimation also fires its change trigger on its next call; ClearState does nothing.
 */
using UnityEngine;
namespace Contra
{
    public class Cannon3DAnimationController  : ContraAnimationController
    {
        /// <summary>
        /// These triggers are passed as name strings rather than precomputed hashes.
        /// </summary>
        private readonly string IDLE = "Idle";
        private readonly string ATTACK = "Attack";
        private readonly string DESTROY = "Destroy";
        
        public Cannon3DAnimationController()
        {

        }

        public void Idle()
        {
            m_animator.SetTrigger(IDLE);
            SetDirty();
        }
        public void Attack()
        {

            m_animator.SetTrigger(ATTACK);
            SetDirty();
        }

        public void Destroy()
        {
            m_animator.SetTrigger(DESTROY);
            SetDirty();
        }

        
        public void ClearState()
        {


        }

    }
}
