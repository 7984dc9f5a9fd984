/*
 * Forwards all trigger and collision callbacks without filtering, and switches off its switch
 * collision toward the player once. Start queues an initialization task, and Update runs every
 * task type each frame. That task waits until the common work holds an initialized Player, then
 * calls SetSwitchCollisionEnable on the player's object with both flags false.
 */
using UnityEngine;

namespace Contra
{
    //  プレイヤー以外(Player系と重なった時だけ一時無効).
    public class NoPlayerNormalCollision : UnitCollision
    {
        /// <summary>
        /// Task type ids; MAX_NUM serves only as the loop bound in Update.
        /// </summary>
        private enum TASK_TYPE
        {
            INITIALIZE = 0,

            MAX_NUM,
        }

        //  Non Serialize.
        private LORBERIA.TaskManager            m_taskManager = new LORBERIA.TaskManager( 10, 50 );



        //  Function.-----------------------------------------------------------
        protected override void Start()
        {
            base.Start();

            //  初期化で止めてるのでプレイヤー取得する前にスイッチを切るタスク.
            m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task( Task_Initialize ) );
        }

        //  更新.
        protected override void Update()
        {
            base.Update();

            //  タスク実行.
            for( int i=0, max=(int)TASK_TYPE.MAX_NUM; i<max; i++ ){
                // Executes task types 0 up to MAX_NUM - 1 in order, which here is only INITIALIZE.
                m_taskManager.Execute( i );
            }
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
    
    
        void OnCollisionEnter2D(Collision2D col)
        {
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


        //  初期化.
        private bool Task_Initialize( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            //  プレイヤーユニットか.
            Player  player = ContraGameEngine.GetCommonWork().Player;
            // Returns false while the player is missing or not yet initialized, so the switch is
            // never applied to a half-built player.
            if( player == null || player.IsInitialized() == false ){
                return false;
            }

            //  コリジョン無しスイッチを行なうために切り替え用コリジョン無しにする.
            SetSwitchCollisionEnable( player.gameObject, false, false );

            // Returns true only after the switch has been applied.
            return true;
        }
    }
}
