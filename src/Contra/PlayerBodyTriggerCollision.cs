/*
 * Narrows TriggerCollision to player bodies: enter, stay and exit are reported only when the other
 * object's unit type is PLAYER and it carries a BodyCollision. Setup, the kinematic Rigidbody2D
 * and GetMessage are inherited from TriggerCollision.
 */
using UnityEngine;

namespace Contra
{
    //  プレイヤー用Body当たり判定. 
    public class PlayerBodyTriggerCollision : TriggerCollision
    {
        //  Function.-----------------------------------------------------------
        void OnTriggerEnter2D(Collider2D col)
        {
            if( IsCollision( col ) == false ) {
                return;
            }

            SendUnitCollisionEnter2D( col.GetComponent<Collider2D>().gameObject );
        }
        void OnTriggerStay2D(Collider2D col)
        {
            // The same filter applies on stay and exit, so an object rejected on entry is not
            // reported later either.
            if( IsCollision( col ) == false ) {
                return;
            }

            SendUnitCollisionStay2D( col.GetComponent<Collider2D>().gameObject );
        }
        void OnTriggerExit2D(Collider2D col)
        {
            if( IsCollision( col ) == false ) {
                return;
            }

            SendUnitCollisionExit2D( col.GetComponent<Collider2D>().gameObject );
        }


        //  衝突できるか.
        private bool IsCollision( Collider2D col )
        {
            GameObject  col_obj = col.GetComponent<Collider2D>().gameObject;

            //  プレイヤー以外とボディ以外の接触判定は飛ばす
            if( GameUnit.GetGameObjectUnitType( col_obj ) != ContraType.UNIT_TYPE.PLAYER ||
                col_obj.GetComponent<BodyCollision>() == null ) {
                // Both conditions must hold. For example, a PLAYER object without a BodyCollision,
                // or a body of another unit type, is skipped.
                return false;
            }

            return true;
        }
    }
}
