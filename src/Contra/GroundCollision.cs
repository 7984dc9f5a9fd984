/*
 * Forwards all six trigger and collision callbacks for ground contacts to the matching
 * SendUnitCollision method, with no filtering.
 */
using UnityEngine;

namespace Contra
{
    //  地面の当たり判定.
    public class GroundCollision : UnitCollision
    {
        //  Function.-----------------------------------------------------------
        void OnTriggerEnter2D(Collider2D col)
        {
            // Trigger callbacks pass on the object of the other collider.
            SendUnitCollisionEnter2D( col.GetComponent<Collider2D>().gameObject );
        }
        void OnTriggerStay2D(Collider2D col)
        {
            SendUnitCollisionStay2D( col.GetComponent<Collider2D>().gameObject );
        }
        void OnTriggerExit2D(Collider2D col)
        {
            SendUnitCollisionExit2D( col.GetComponent<Collider2D>().gameObject );
        }    
    
        void OnCollisionEnter2D(Collision2D col)
        {
            // Collision callbacks pass on col.collider's object, which is the other body.
            SendUnitCollisionEnter2D( col.collider.gameObject );
        }
        void OnCollisionStay2D(Collision2D col)
        {
            SendUnitCollisionStay2D( col.collider.gameObject );
        }
        void OnCollisionExit2D(Collision2D col)
        {
            SendUnitCollisionExit2D( col.collider.gameObject );
        }
    
    }
}
