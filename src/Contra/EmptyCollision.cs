/*
 * Turns off the object's Collider2D in Start, so a collider placed on this object produces no
 * contacts during play.
 */
using UnityEngine;

namespace Contra
{
    //  空のコリジョン(エディタでコリジョン配置済みのものに上書きして使う).
    public class EmptyCollision : UnitCollision
    {
        //  Function.-----------------------------------------------------------
        protected override void Start()
        {
            base.Start();

            gameObject.GetComponent<Collider2D>().enabled = false;
        }
    }
}
