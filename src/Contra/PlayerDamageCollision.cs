/*
 * Narrows DamageCollision so that a trigger entry is reported only when the other object has a
 * BodyCollision and its unit type is exactly PLAYER.
 */
using UnityEngine;

namespace Contra
{
    //  プレイヤー用ダメージ判定.
    public class PlayerDamageCollision : DamageCollision
    {
        //  Function.-----------------------------------------------------------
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
            // The base check runs first, so objects without a BodyCollision are rejected before
            // their unit type is looked up.
            if( base.IsCollision( col ) == false ){
                return false;
            }

            GameObject  col_obj = col.GetComponent<Collider2D>().gameObject;

            //  プレイヤーでないならセーフ.
            if( GameUnit.GetGameObjectUnitType( col_obj ) != ContraType.UNIT_TYPE.PLAYER ){
                return false;
            }

            return true;
        }

    }
}
