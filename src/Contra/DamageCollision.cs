/*
 * Marks an object as a source of damage. It reports trigger entries only when the other object
 * carries a BodyCollision, and exposes its attack value through GetDamage. Awake saves the
 * inspector damage as the original; ResetGameUnit restores it and re-enables damage after
 * SetDamage or SetDamageEnable have changed them. IsCollision is virtual, so the player and enemy
 * variants narrow the target further.
 */
using UnityEngine;

namespace Contra
{
    // ダメージ判定
    public class DamageCollision : UnitCollision
    {
        /// <summary>
        /// When true, GetDamage keeps returning m_damage even after damage has been disabled with
        /// SetDamageEnable.
        /// </summary>
        [SerializeField]
        private bool                m_isPenetration = false;
        /// <summary>
        /// Copy of the inspector damage taken in Awake; ResetGameUnit uses it to undo SetDamage.
        /// </summary>
        private int                 m_originDamage = 0;
        [SerializeField]
        private int                 m_damage = 1;
        private bool                m_isDamageEnable = true;


        //  Function.-----------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();

            m_originDamage = m_damage;

            // Called from Awake so that the collider is already a trigger before any contact
            // arrives.
            SetupComponent();
        }

        // 衝突判定(1回のみ)
        void OnTriggerEnter2D(Collider2D col)
        {
            if( IsCollision( col ) == false ) {
                return;
            }

            SendUnitCollisionEnter2D( col.GetComponent<Collider2D>().gameObject );
        }

        // リセット.
        public override void ResetGameUnit()
        {
            m_damage = m_originDamage;
            m_isDamageEnable = true;

            base.ResetGameUnit();
        }

        //  衝突できるか.
        public virtual bool IsCollision( Collider2D col )
        {
            GameObject  col_obj = col.GetComponent<Collider2D>().gameObject;
            BodyCollision   collision = col_obj.GetComponent<BodyCollision>();
            //  Bodyを持たないならセーフ.
            if( collision == null ){
                // Objects without a BodyCollision are never reported, whatever their unit type.
                return false;
            }

            return true;
        }

    
        protected override bool SetupComponent()
        {
            base.SetupComponent();

            GetComponent<Collider2D>().isTrigger = true;

            return true;
        }

        //  ダメージ有効設定.
        public void SetDamageEnable( bool enable )
        {
            m_isDamageEnable = enable;
        }
        //  ダメージ貫通設定.
        public void SetDamagePenetration( bool enable )
        {
            m_isPenetration = enable;
        }

        //  攻撃力.
        public int GetDamage()
        {
            // Only the combination of not penetrating and disabled yields 0. For example, damage 3
            // that is disabled but penetrating still returns 3.
            if( m_isPenetration == false && m_isDamageEnable == false ){
                return 0;
            }
            return m_damage;
        }
        //  攻撃力セット.
        public void SetDamage( int pow )
        {
            m_damage = pow;
        }
    }
}
