/*
 * Narrows DamageCollision so that a trigger entry is reported only when the other object has a
 * BodyCollision and IsUtility.IsEnemyUnitType accepts its unit type.
 */
using UnityEngine;

namespace Contra
{
    //  エネミー用ダメージ判定.
    public class EnemyDamageCollision : DamageCollision
    {
        //  衝突判定(1回のみ).
        void OnTriggerEnter2D(Collider2D col)
        {
            if( IsCollision( col ) == false ) {
                return;
            }
            
            SendUnitCollisionEnter2D( col.GetComponent<Collider2D>().gameObject );
        }

        //  衝突できるか
        public override bool IsCollision( Collider2D col )
        {
            // The BodyCollision check runs first, so the unit type is looked up only for objects
            // that pass it.
            if( base.IsCollision( col ) == false ){
                return false;
            }

            GameObject  col_obj = col.GetComponent<Collider2D>().gameObject;

            //  エネミーでないならセーフ.
            ContraType.UNIT_TYPE    unit_type = GameUnit.GetGameObjectUnitType( col_obj );
            if( IsUtility.IsEnemyUnitType( unit_type ) == false ){
                return false;
            }

            return true;
        }
    }
}
