/*
 * Tracks physical contacts under a unit's feet and reports landing, standing and leaving. Enter is
 * reported only for the first of several touching colliders, and only when the contact normals are
 * near vertical; stay is reported for every near-vertical contact. When the last contact ends,
 * exit is not sent at once. Instead, a task holding that collision is queued and run from Update,
 * and it sends the exit after a short delay if no new contact has begun. The trigger callbacks are
 * left empty.
 */
using UnityEngine;

namespace Contra
{
    //  足ふみ. 接触判定ではなく当たり判定として取るので.
    public class FootCollision : UnitCollision
    {
        /// <summary>
        /// Task type id used for the single delayed exit check.
        /// </summary>
        private const int                   TASK_TYPE_CHECK = 0;


        /// <summary>
        /// Number of colliders currently touching. It goes up on enter and down on exit, and is
        /// reset to 0 whenever it would drop below 0.
        /// </summary>
        [SerializeField]
        private int                         m_retainCount = 0;      //  コリジョンが触れてる数.
        /// <summary>
        /// Largest folded angle, in degrees between the average contact normal and straight up,
        /// that still counts as footing. The test is strict, so exactly 45 fails.
        /// </summary>
        [SerializeField]
        private float                       m_angle = 45f;

        private LORBERIA.TaskManager            m_taskManager = new LORBERIA.TaskManager( 10, 50 );



        //  Function.-----------------------------------------------------------
        protected override void Start()
        {
            base.Start();

            SetupComponent();
        }
        protected override void Update()
        {
            base.Update();

            // Runs the queued exit check every frame; nothing happens while no exit is pending.
            m_taskManager.Execute( TASK_TYPE_CHECK );
        }

        //  衝突判定(1回のみ)    
        void OnTriggerEnter2D(Collider2D col)
        {
        }

        //  衝突判定(継続)
        void OnTriggerStay2D(Collider2D col)
        {
        }

        // 衝突判定(1回のみ)
        void OnTriggerExit2D(Collider2D col)
        {
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            m_retainCount ++;

            // Only the change from zero to one contact is reported, so two colliders touching at
            // once do not send enter twice.
            if( m_retainCount == 1 &&
                IsCollision( col ) == true ){
                SendUnitCollisionEnter2D( col.collider.gameObject );
            }
        }
        void OnCollisionStay2D(Collision2D col)
        {
            if( IsCollision( col ) == false ){
                return;
            }

            SendUnitCollisionStay2D( col.collider.gameObject );
        }
        void OnCollisionExit2D(Collision2D col)
        {
            m_retainCount --;

            if( m_retainCount <= 0 ){
                m_retainCount = 0;

                // A pending exit check is replaced rather than stacked, so only the latest exit
                // collision reaches Task_ExitCheck.
                if( m_taskManager.IsEmpty( TASK_TYPE_CHECK ) == false ){
                    m_taskManager.RemoveAll();
                }

                m_taskManager.Add( TASK_TYPE_CHECK, new LORBERIA.TaskManager.Task( Task_ExitCheck ), col );
            }
        }


        protected override bool SetupComponent()
        {
            base.SetupComponent();

            //  その他コリジョン無視.
            SetAllCollisionTypeSwitch<FootCollision>( false );
            // Both this type and UnitPartsCollision are switched off here, and UnitPartsCollision
            // does the same toward FootCollision from its own side.
            SetAllCollisionTypeSwitch<UnitPartsCollision>( false );

            return true;
        }


        //  衝突できるか.
        protected bool IsCollision( Collision2D col )
        {
            float       avg_angle = 0f;

            // Sums each contact normal's angle to (0,1); Vector2.Angle returns an unsigned value
            // from 0 to 180 degrees.
            for( int i=0; i<col.contacts.Length; i++ ) {
                ContactPoint2D  contact = col.contacts[i];
                avg_angle += Vector2.Angle( new Vector2( contact.normal.x, contact.normal.y ), new Vector2( 0f, 1f ) );
            }
            // With no contacts this divides 0 by 0, giving NaN. Both comparisons below then fail,
            // so the result is false.
            avg_angle = Mathf.Abs( avg_angle / col.contacts.Length );

            //  90度を超えた値は上向きかどうかを逆の角度で返す.
            //  90 → 90  100 → 80  170 → 10  180 → 0.
            if( 90f < avg_angle ){
                // Example: normals at 10 and 30 average 20, below the default 45, so the check is
                // true. A single normal at 150 folds to 30 and also passes, while one at 90 stays
                // 90 and fails.
                avg_angle = 180f - avg_angle;
            }

            if( avg_angle < m_angle ){
                return true;
            }

            return false;
        }

        //  退出時更新.
        private bool Task_ExitCheck( LORBERIA.TaskManager.ID tThis, int nExecNum, float fExecSec, System.Object tParam )
        {
            //  一定時間は問答無用で衝突継続させたいので.
            if( fExecSec < 0.02f ){
                // For the first 0.02 of fExecSec the check returns false without looking at the
                // contact count.
                return false;
            }
            //  衝突数が0じゃないならもう衝突側のタスクで更新されてる.
            if( m_retainCount != 0 ){
                return false;
            }

            // The collision stored when the last contact ended supplies the object passed to the
            // exit call.
            Collision2D     col = (Collision2D)tParam;
            SendUnitCollisionExit2D( col.collider.gameObject );

            // Returns true only after the exit has been sent.
            return true;
        }
    }
}
