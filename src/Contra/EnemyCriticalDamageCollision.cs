/*
 * Behaves exactly like EnemyDamageCollision, since Start only calls the base; the type itself is
 * what sets it apart.
 */
using UnityEngine;

namespace Contra
{
    // エネミー用クリティカルダメージ判定.
    public class EnemyCriticalDamageCollision : EnemyDamageCollision
    {
        //  Function.-----------------------------------------------------------
        protected override void Start()
        {
            base.Start();
        }
    }
}
