/*
 * Holds a unit's hit points and invincibility, and lets through to SendUnitCollisionEnter2D only
 * those trigger contacts from damage colliders that match this unit's side. Awake fixes the
 * inspector hit points as the maximum, and ResetGameUnit restores it. Damage reports how much of a
 * hit actually landed. Which damage colliders count depends on GetMainUnitType: player units
 * accept only PlayerDamageCollision, enemy units only EnemyDamageCollision, and other types any
 * DamageCollision.
 */
using UnityEngine;

namespace Contra
{
    //  Body当たり判定.
    public class BodyCollision : UnitCollision
    {
        /// <summary>
        /// Sound labels returned by GetSoundInfo; destroy defaults to the name of the
        /// CT_SE_ENE_DEAD_01 label.
        /// </summary>
        [System.Serializable]
        public class Sound
        {
            [SoundSelector.Label]
            public string destroy = SoundDefine.Label.CT_SE_ENE_DEAD_01.ToString();
        }

        /// <summary>
        /// While true, Damage leaves the hit points untouched and returns 0. It is toggled with
        /// SetInvincible.
        /// </summary>
        [SerializeField]
        private bool                    m_invincible = false;
        [SerializeField]
        private int                     m_hitPoint = 1;
        [SerializeField]
        private Sound                   m_SoundData = new Sound();

        /// <summary>
        /// Holds int.MaxValue until Awake copies the inspector m_hitPoint into it. After that it is
        /// the Heal ceiling and the value ResetGameUnit restores.
        /// </summary>
        private int                     m_maxHitPoint = int.MaxValue;

        //  Function.-----------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();

            m_maxHitPoint = m_hitPoint;
        }

        protected override void Start()
        {
            base.Start();

            // Trigger mode is forced so that hits arrive through OnTriggerEnter2D once per entry.
            GetComponent<Collider2D>().isTrigger = true;
        }
    
        // 衝突判定(1回のみ)
        void OnTriggerEnter2D(Collider2D col)
        {
            if( IsCollision( col ) == false ) {
                return;
            }

            SendUnitCollisionEnter2D( col.GetComponent<Collider2D>().gameObject );
        }
        void OnTriggerStay2D(Collider2D col)
        {
        }
        void OnTriggerExit2D(Collider2D col)
        {
        }

        //  HPリセット.
        public override void ResetGameUnit()
        {
            m_hitPoint = m_maxHitPoint;

            base.ResetGameUnit();
        }

        //  HP取得.
        public int GetHitPoint()
        {
            return m_hitPoint;
        }
        public int GetHitPointMax()
        {
            return m_maxHitPoint;
        }
        //  HPパーセント取得.
        public float GetHitPointPercent()
        {
            // Float division: 1 of 3 points gives about 0.333.
            float   percent = (float)m_hitPoint / m_maxHitPoint;
            return  percent;
        }

        //  ダメージ.
        public int Damage( int point )
        {
            // An invincible unit returns 0 so callers can see that nothing was applied.
            if( m_invincible == true ){
                return 0;
            }

            m_hitPoint -= point;

            if( m_hitPoint < 0 ){
                // On overkill, the hit is added back to the negative result to recover the points
                // that were left. Example: with 3 left, Damage(5) gives -2, so just = 3, the hit
                // points become 0, and 3 is returned.
                int         just = m_hitPoint + point;

                m_hitPoint = 0;

                return just;
            }

            // Normal case, where the whole hit fits: with 5 left, Damage(2) leaves 3 and returns
            // 2.
            return point;
        }
        //  HP0にする.
        public void SetHitPointZero()
        {
            m_hitPoint = 0;
        }

        //  回復.
        public void Heal( int point )
        {
            // Example: with max 4 and current 3, Heal(3) gives 6, which is clamped to 4.
            m_hitPoint += point;

            if( m_maxHitPoint < m_hitPoint ){
                m_hitPoint = m_maxHitPoint;
            }
        }
        //  最大か.
        public bool IsHitPointMax()
        {
            if( m_hitPoint < m_maxHitPoint ){
                return false;
            }

            return true;
        }

        //  無敵切り替え.
        public void SetInvincible( bool enable )
        {
            m_invincible = enable;
        }
        //  無敵か.
        public bool IsInvincible()
        {
            return m_invincible;
        }

        //  サウンド.
        public Sound GetSoundInfo()
        {
            return m_SoundData;
        }

        //  衝突できるか.
        protected bool IsCollision( Collider2D col )
        {
            // Looked up once and reused by the type checks below; objects without any
            // DamageCollision never count.
            DamageCollision     damage_col = col.GetComponent<Collider2D>().gameObject.GetComponent<DamageCollision>();
            //  ダメージ受け付けないならそもそもCollisionでない.
            if( damage_col == null ){
                return false;
            }

            //  自分のユニットタイプによって当たり判定を設定.
            ContraType.UNIT_TYPE    main_unit_type = GetMainUnitType();
            switch( main_unit_type ){
                // Unit types other than PLAYER and ENEMY accept any DamageCollision.
                default:
                    break;

                case ContraType.UNIT_TYPE.PLAYER:
                    //  ダメージ受け付け(プレイヤー)ならそもそもCollisionでない.
                    if( (damage_col is PlayerDamageCollision) == false ){
                        return false;
                    }
                    break;
                // For enemy units, EnemyDamageCollision and its subclasses, such as
                // EnemyCriticalDamageCollision, pass the test below.
                case ContraType.UNIT_TYPE.ENEMY:
                    //  ダメージ受け付け(エネミー)ならそもそもCollisionでない.
                    if( (damage_col is EnemyDamageCollision) == false ){
                        return false;
                    }
                    break;
            }

            return true;
        }
    }
}
