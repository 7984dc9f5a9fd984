/*
 * Forwards all trigger and collision callbacks without filtering, while switching off its switch
 * collision toward units of the types in m_noHitUnitTypeList. Start queues two tasks, and Update
 * runs them each frame in enum order. INITIALIZE fetches the UnitContainer from the common work
 * once the common work exists. SYSTEM then checks each listed type the container reports as dirty,
 * and calls SetSwitchCollisionEnable with both flags false on every unit of that type. The switch
 * task returns false on every path and acts only on the types GetDirty reports.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Contra
{
    //  指定のユニットだけコリジョン無しに出来る当たり判定.
    //  のちのち設置コリジョン上書きしたときに他のコリジョン無しに出来るように.
    public class UnitTypeFilterCollision : UnitCollision
    {
        /// <summary>
        /// The order matters: INITIALIZE runs before SYSTEM within the same Update, so the
        /// container can be fetched and used in a single frame.
        /// </summary>
        private enum TASK_TYPE
        {
            INITIALIZE = 0,
            SYSTEM,

            MAX_NUM,
        }


        /// <summary>
        /// Unit types passed to GetDirty and GetTypeList on each pass of the switch task.
        /// </summary>
        [SerializeField]
        private ContraType.UNIT_TYPE[]      m_noHitUnitTypeList;

        //  Non Serialize.
        private UnitContainer               m_unitContainer;

        private LORBERIA.TaskManager            m_taskManager = new LORBERIA.TaskManager( 10, 50 );


        //  Function.-----------------------------------------------------------
        protected override void Start()
        {
            base.Start();

            m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new LORBERIA.TaskManager.Task( Task_Initialize ) );
            m_taskManager.Add( (int)TASK_TYPE.SYSTEM, new LORBERIA.TaskManager.Task( Task_UpdateSwitchCollisionEnable ) );
        }

        //  更新.
        protected override void Update()
        {
            base.Update();

            //  タスク実行.
            for( int i=0, max=(int)TASK_TYPE.MAX_NUM; i<max; i++ ){
                // Executes INITIALIZE and then SYSTEM each frame.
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
            // Waits while the common work does not exist yet; once the container reference is
            // taken, the task returns true.
            if( ContraGameEngine.GetCommonWork() == null ){
                return false;
            }

            m_unitContainer = ContraGameEngine.GetCommonWork().UnitContainer;

            return true;
        }

        //  切り替え更新.
        private bool Task_UpdateSwitchCollisionEnable( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            // Until initialization succeeds, this is null and the update waits; a null
            // m_noHitUnitTypeList also throws.
            UnitContainer   bufUnitContainer = m_unitContainer;
            if( bufUnitContainer == null ){
                return false;
            }


            //  指定タイプすべて.
            foreach( ContraType.UNIT_TYPE type in m_noHitUnitTypeList ){
                // Types not reported dirty are skipped, so an unchanged type costs only the
                // GetDirty call.
                if( bufUnitContainer.GetDirty( type ) == false ){    //  置き換わり無効.
                    continue;
                }

                IList<GameUnit>     typelist = bufUnitContainer.GetTypeList( type );
                foreach( GameUnit unit in typelist ){
                    // Both flags false, the same call NoPlayerNormalCollision makes for the
                    // player.
                    SetSwitchCollisionEnable( unit.gameObject, false, false );
                }
            }

            // Returns false on every path, including after a pass that switched units.
            return false;
        }
    }
}
