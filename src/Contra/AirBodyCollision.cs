/*
 * Gives an air unit hit points and lets only trigger contacts from damage colliders through to
 * SendUnitCollisionEnter2D. Awake records the inspector hit points as the maximum, and
 * ResetGameUnit restores that value. Damage, Heal and SetHitPointZero keep the points between 0
 * and that maximum. Only trigger entry is reported; the stay and exit callbacks do nothing.
 */
using UnityEngine;

namespace Contra
{
    //  Body当たり判定(空中戦車などの当たり判定)
    public class AirBodyCollision : UnitCollision
    {
        /// <summary>
        /// Inspector-editable sound labels returned by GetSoundInfo; destroy defaults to the name
        /// of the CT_SE_BOMB_01 label.
        /// </summary>
        [System.Serializable]
        public class Sound
        {
            [SoundSelector.Label]
            public string destroy = SoundDefine.Label.CT_SE_BOMB_01.ToString();
        }
    
        /// <summary>
        /// When true, IsCollision also requires the other object to carry a PlayerDamageCollision.
        /// </summary>
        [SerializeField]
        private bool                    m_playerDamage = false;
        [SerializeField]
        private int                     m_hitPoint = 1;
        /// <summary>
        /// When true (the default), IsCollision requires an EnemyDamageCollision on the other
        /// object. With both flags true, the object must carry both components.
        /// </summary>
        [SerializeField]
        private bool                    m_enemyDamage = true;
        [SerializeField]
        private Sound                   m_SoundData = new Sound();

        /// <summary>
        /// Holds int.MaxValue only until Awake copies m_hitPoint into it. From then on, the
        /// inspector value is the ceiling for Heal and the value ResetGameUnit restores.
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

            // Forces the attached collider into trigger mode so that contacts arrive through
            // OnTriggerEnter2D.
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
        //  HPパーセント取得.
        public float GetHitPointPercent()
        {
            // Casting before the division keeps the fraction: 3 of 4 points gives 0.75 instead of
            // integer 0.
            float   percent = (float)m_hitPoint / m_maxHitPoint;
            return  percent;
        }

        //  ダメージ.
        public void Damage( int point )
        {
            // Example: with 2 points left, a hit of 5 gives -3, which the clamp below turns into
            // 0.
            m_hitPoint -= point;

            if( m_hitPoint < 0 ){
                m_hitPoint = 0;
            }
        }
        //  HP0にする.
        public void SetHitPointZero()
        {
            m_hitPoint = 0;
        }

        //  回復.
        public void Heal( int point )
        {
            // Example: with max 10 and current 8, Heal(5) gives 13, which is clamped back to 10.
            m_hitPoint += point;

            if( m_maxHitPoint < m_hitPoint ){
                m_hitPoint = m_maxHitPoint;
            }
        }
        //  最大か.
        public bool IsHitPointMax()
        {
            // The test is less-than, so any value at or above the maximum counts as full.
            if( m_hitPoint < m_maxHitPoint ){
                return false;
            }

            return true;
        }
        //  サウンド.
        public Sound GetSoundInfo()
        {
            return m_SoundData;
        }

        //  衝突できるか.
        protected bool IsCollision( Collider2D col )
        {
            //  ダメージ受け付けないならそもそもCollisionでない.
            if( col.GetComponent<Collider2D>().gameObject.GetComponent<DamageCollision>() == null ){
                // Every accepted object needs a DamageCollision; the two flag checks below only
                // narrow that further.
                return false;
            }
            //  ダメージ受け付け(プレイヤー)ならそもそもCollisionでない.
            if( m_playerDamage == true &&
                col.GetComponent<Collider2D>().gameObject.GetComponent<PlayerDamageCollision>() == null ){
                return false;
            }
            //  ダメージ受け付け(エネミー)ならそもそもCollisionでない.
            if( m_enemyDamage == true &&
                col.GetComponent<Collider2D>().gameObject.GetComponent<EnemyDamageCollision>() == null ){
                return false;
            }

            // With the default flags (player false, enemy true), an object with
            // EnemyDamageCollision reaches this line. An object with only PlayerDamageCollision is
            // stopped by the enemy check.
            return true;
        }
    }
}
