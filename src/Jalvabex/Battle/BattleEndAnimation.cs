/*
 * Sets the Animator integer parameter "Pattern" to 0 on this object when EndAnimation is called.
 */
using UnityEngine;

namespace Jalvabex.Battle
{
    public class BattleEndAnimation : MonoBehaviour
    {
        public BattleEndAnimation()
        {
        }

        public void EndAnimation()
        {
            Animator component = base.GetComponent<Animator>();
            component.SetInteger("Pattern", 0);
        }
    }
}
