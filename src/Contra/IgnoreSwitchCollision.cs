/*
 * Uses its trigger area to switch physics collisions on or off between a set of target colliders
 * and any unit passing through. Start gathers every Collider2D under the objects in m_objects, or
 * under this unit's collision object when none are set, and skips colliders that carry
 * IgnoreSwitchCollision. Entering the trigger, or leaving it upward or downward when those flags
 * are set, calls Physics2D.IgnoreCollision between each gathered collider and each collider of the
 * passing unit's collision object. The ignore value is m_ignoreSwitch, and IsEnableType decides
 * which passing objects are affected.
 */
using UnityEngine;

namespace Contra
{
    //  Play時、コリジョン切り替えを行わない.
    //  何も設定しなければ自分のCollisionを無視.
    public class IgnoreSwitchCollision : UnitCollision
    {
        /// <summary>
        /// Root objects whose child colliders are affected; when empty or unset, this unit's own
        /// collision object is used.
        /// </summary>
        [SerializeField]
        private GameObject[]            m_objects;
        /// <summary>
        /// Value passed as ignore to Physics2D.IgnoreCollision: true stops physical contact between
        /// the pairs, and false restores it.
        /// </summary>
        [SerializeField]
        private bool                    m_ignoreSwitch = false;
        /// <summary>
        /// When true, leaving the trigger with the other object above this one applies the switch.
        /// </summary>
        [SerializeField]
        private bool                    m_exitUpSwhich = false;
        [SerializeField]
        private bool                    m_exitDownSwhich = false;
        /// <summary>
        /// When true (the default), entering the trigger applies the switch.
        /// </summary>
        [SerializeField]
        private bool                    m_enterSwhich = true;

        //  Non Serialize.
        private System.Collections.Generic.List<Collider2D>     m_ignoreCollisionList = new System.Collections.Generic.List<Collider2D>();
        
    
        //  Function.-----------------------------------------------------------
        protected override void Start()
        {
            // Filled in here so the loop below always has at least one root.
            if( m_objects == null || m_objects.Length == 0 ){
                m_objects = new GameObject[1]{
                    GetUnitCollisionObject()
                };
            }

            //  自身以下の非子供のコリジョンを探す.
            foreach( GameObject go in m_objects ){
                // GetComponentsInChildren also returns colliders on the root object itself.
                Collider2D[]    cols = go.GetComponentsInChildren<Collider2D>();
                foreach( Collider2D col in cols ){
                    //  自身のコリジョンは飛ばす.
                    if( col.GetComponent<IgnoreSwitchCollision>() != null ){
                        continue;
                    }

                    m_ignoreCollisionList.Add( col );
                }
            }


            // Trigger mode lets the sensor detect units without pushing them.
            gameObject.GetComponent<Collider2D>().isTrigger = true;
        }
    
        // 衝突判定(1回のみ)
        void OnTriggerEnter2D(Collider2D col)
        {
            if( m_enterSwhich == true && 
                IsEnableType( col.gameObject ) == true ){
                //  コリジョン無視設定.
                SetIgnoreCollision( col, m_ignoreSwitch );
            }
        }

        // 衝突判定.
        void OnTriggerStay2D(Collider2D col)
        {
        }

        // 衝突判定(1回のみ).
        void OnTriggerExit2D(Collider2D col)
        {
            //  上から出ていったらシリンダーに戻す.
            if( m_exitUpSwhich == true &&
                IsEnableType( col.gameObject ) == true ){
                //  自分より上にいるなら上に出ていった判定.
                if( transform.position.y < col.gameObject.transform.position.y ){
                    // The comparisons are strict: when the heights are exactly equal, neither the
                    // upward nor the downward test matches and nothing changes.
                    SetIgnoreCollision( col, m_ignoreSwitch );
                }
            }
            //  下から出ていったらシリンダーに戻す.
            if( m_exitDownSwhich == true &&
                IsEnableType( col.gameObject ) == true ){
                //  自分より下にいるなら下に出ていった判定.
                if( transform.position.y > col.gameObject.transform.position.y ){
                    SetIgnoreCollision( col, m_ignoreSwitch );
                }
            }
        }


        //  コリジョン無視設定.
        private void SetIgnoreCollision( Collider2D col, bool ignore )
        {
            // The GameUnit must sit on the same object as the passing collider; otherwise nothing
            // is changed.
            GameUnit    game_unit = col.gameObject.GetComponent<GameUnit>();
    
            if( game_unit == null ){
                return;
            }

            GameObject  col_obj = game_unit.GetUnitCollisionObject();
            if( col_obj == null ){
                return;
            }
            Collider2D[]    col2ds = col_obj.GetComponentsInChildren<Collider2D>();

            // Every pair is switched: 3 gathered colliders and 2 unit colliders make 6
            // IgnoreCollision calls.
            foreach( var param in m_ignoreCollisionList ){
                foreach( var col_param in col2ds ){
                    Physics2D.IgnoreCollision( col_param, param, ignore );
                }
            }
        }
    }
}
