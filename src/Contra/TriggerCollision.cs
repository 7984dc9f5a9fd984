/*
 * Makes its object a trigger sensor that forwards enter, stay and exit for any collider, and
 * carries a message string read through GetMessage. Start calls SetupComponent, which adds a
 * kinematic Rigidbody2D when the object has none and switches any attached collider into trigger
 * mode.
 */
using UnityEngine;

namespace Contra
{
    //  何かしらをキャッチした時にSendMessageで対象のMessageをキャッチした時、判定を行います。
    public class TriggerCollision : UnitCollision
    {
        /// <summary>
        /// Inspector string returned by GetMessage; it defaults to "trigger".
        /// </summary>
        [SerializeField]
        private string          m_message = "trigger";
    


        //  Function.-----------------------------------------------------------
        protected override void Start()
        {
            base.Start();

            SetupComponent();
        }
    
        void OnTriggerEnter2D(Collider2D col)
        {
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


        protected override bool SetupComponent()
        {
            base.SetupComponent();

            //  キネマティック取得.
            if( GetComponent<Rigidbody2D>() == null ){
                // Unity reports 2D trigger events only when one of the two objects has a
                // Rigidbody2D. Making it kinematic keeps gravity and contacts from moving this
                // object.
                Rigidbody2D rigidbody = gameObject.AddComponent<Rigidbody2D>();
                rigidbody.isKinematic = true;
            }


            //  トリガー設定
            if( this.GetComponent<Collider2D>() != null ){
                // Guarded so that an object without a collider still finishes setup.
                this.GetComponent<Collider2D>().isTrigger = true;
            }


            return true;
        }


        public string GetMessage()
        {
            return m_message;
        }
    }
}
