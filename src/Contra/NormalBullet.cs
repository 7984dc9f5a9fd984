/*
 * Moves a straight-flying bullet by Rigidbody2D velocity and reacts when it touches a body
 * collider. Fire sets direction, speed and rotation, plays the fire sound and queues tasks, and
 * Update runs the lanes in order each frame. VISIBLE keeps the bullet hidden until it leaves its
 * owner's graphics bounds, and DELETE_CHECK returns it to PrefabPool once it is far enough off
 * screen. A BodyCollision touch compares the damage with the body's hit points to pick a hit, kill
 * or critical effect, hides the bullet and queues its removal on the STATE lane.
 */
using UnityEngine;
using LORBERIA;

namespace Contra{
/*!
 *  @brief     通常の弾クラス
 *  @details   基本的な動作をするだけの弾
 *  @date      2016.03.08
 */
public class NormalBullet : Bullet
{
    private PathFactory m_commonBundlePath = new PathFactory( "AssetBundle/Common" );

    // クラス内定義
    // タスク種別
    private enum TASK_TYPE
    {
        /// <summary>
        /// Lane indices; Update runs every lane from 0 up to but not including MAX_NUM, in this
        /// order.
        /// </summary>
        STATE       = 0,    // 更新
        VISIBLE,            // 可視化
        DELETE_CHECK,       // 削除チェック
        MAX_NUM,            // 最大数
    };
    // 盛られるデータ
    class PrefabData
    {
        /// <summary>
        /// The three effect prefabs are loaded in Awake only when an engine instance exists, and
        /// Hit checks each one for null.
        /// </summary>
        public GameObject   prefabHitEffect         = null;     //!< 当たりエフェクト
        public GameObject   prefabHitDeadEffect     = null;     //!< 即死エフェクト
        public GameObject   prefabHitCriticalEffect = null;     //!< 攻撃特効ありエフェクト
    };

    /// <summary>
    /// Normalized direction set by Fire. It stays zero until Fire gets a non-zero vector, and
    /// StateTask_DeleteCheck waits for as long as it is zero.
    /// </summary>
    protected Vector3   m_vector    = Vector3.zero;    //!< 移動ベクトル


    TaskManager         m_taskManager   = new TaskManager(10, 50);
    PrefabData          m_prefabData    = new PrefabData();                       //!< プレハブ格納情報

    //--------------------------------------------------
    //!
    //! @brief  起動
    //!
    //--------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // Without an engine instance all three prefabs stay null, and Hit then spawns no effect.
        if ( ContraGameEngine.GetInstance() != null ) {
            ResourceManager resource    = ContraGameEngine.GetInstance().GetResourceManager();

            // アセットから読み込むプレハブ群
            m_prefabData.prefabHitEffect = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_hit01"), null ) as GameObject;
            m_prefabData.prefabHitDeadEffect  = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_hit02"), null ) as GameObject;
            m_prefabData.prefabHitCriticalEffect  = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_hit03"), null ) as GameObject;
        }
    }

    //--------------------------------------------------
    //!
    //! @brief  更新
    //!
    //--------------------------------------------------
    protected override void Update()
    {
        int Max = (int)TASK_TYPE.MAX_NUM;
        // Runs STATE, VISIBLE and DELETE_CHECK in that order each frame.
        for ( int i = 0; i < Max; i++ )
        {
            m_taskManager.Execute( i, true );
        }
    }

    //--------------------------------------------------
    //!
    //! @brief  当たり判定
    //!
    //--------------------------------------------------
    public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
    {
        // ひとまず当たった対象の体力を減らす
        if ( colData.hitUnitCol is BodyCollision )
        {
            // Only BodyCollision hits are handled; Stay and Exit do nothing.
            Hit( (BodyCollision)colData.hitUnitCol );
        }
    }
    //--------------------------------------------------
    //!
    //! @brief  当たり判定
    //!
    //--------------------------------------------------
    public override void OnUnitCollisionStay2D( UnitCollisionData colData )
    {
    }
    //--------------------------------------------------
    //!
    //! @brief  当たり判定
    //!
    //--------------------------------------------------
    public override void OnUnitCollisionExit2D( UnitCollisionData colData )
    {
    }

    //--------------------------------------------------
    //!
    //! @brief  リセット
    //!
    //--------------------------------------------------
    public override void ResetGameUnit()
    {
        m_vector = Vector3.zero;
        // Drops any pending visibility, delete-check or destroy task so the reused bullet starts
        // with none.
        m_taskManager.RemoveAll();

        base.ResetGameUnit();
    }

    //--------------------------------------------------
    //!
    //! @brief  ゲームオブジェクトを破棄する
    //!
    //--------------------------------------------------
    public override void DestroyUnitGameObject()
    {
        PrefabPool.DestroyReuse( gameObject );
        m_taskManager.RemoveAll();
    }

    //--------------------------------------------------
    //!
    //! @brief  通常弾
    //!
    //--------------------------------------------------
    public override void Fire( Vector3 vec, bool fireVisible = true )
    {
        // ベクトルが無い場合は何もしないで抜ける
        if ( Vector3.zero == vec )
        {
            return;
        }

        // For example, vec (3,4,0) becomes (0.6,0.8,0); with status.speed 10 the velocity is
        // (6,8).
        m_vector = vec.Normalized();

        Bullet.Status status = this.GetStatus();
        GetComponent<Rigidbody2D>().velocity = m_vector * status.speed;

        // 回転
        transform.rotation = Quaternion.AngleAxis( Math2D.GetAngle( m_vector ), Vector3.forward );

        // 発射の音
        ContraGameEngine engine = ContraGameEngine.GetInstance();
        SoundEngine sound = engine.GetSoundEngine();
        sound.Play( m_soundData.fire, 0.0f );

        // 発射元から離れるまでは見えなくします
        if ( fireVisible )
        {
            SetGraphicsEnable( false );
            // Graphics stay off until StateTask_Visible finds the bullet outside the owner's
            // bounds; with fireVisible false the bullet is visible at once.
            m_taskManager.Add( (int)TASK_TYPE.VISIBLE, StateTask_Visible, null );
        }

        // 削除チェック
        m_taskManager.Add( (int)TASK_TYPE.DELETE_CHECK, StateTask_DeleteCheck, null );
    }
    //--------------------------------------------------
    //!
    //! @brief  ダメージ計算
    //!
    //--------------------------------------------------
    void Hit( BodyCollision body )
    {
        Vector3 pos = this.transform.position;

        if ( m_pivotCorePoint != null )
        {
            // With a core point, the effect appears at that point offset at random by up to 0.3 in
            // x and y, not at the bullet's position.
            float hitRadius = 0.3f;
            float xMove = hitRadius * Random.Range( -1.0f, 1.0f );
            float yMove = hitRadius * Random.Range( -1.0f, 1.0f );

            pos = m_pivotCorePoint.transform.position;
            pos.Set( pos.x + xMove, pos.y + yMove, pos.z );
        }

        // ダメージ計算
        int damage  = m_damage.GetDamage();
        // Hit compares m_damage against the body's hit point only to choose an effect; it does not
        // change hit points itself.
        GameObject eff = null;
        // 体力を減らす
        if ( damage < body.GetHitPoint() )
        {
            // 与えたダメージが体力よりも少ないので倒れていません
            // なので、ヒットエフェクトを表示する
            if ( m_prefabData.prefabHitEffect != null )
            {
                eff = PrefabPool.Instantiate( m_prefabData.prefabHitEffect, pos );
            }
        }
        else
        {
            // ここで「死亡」かクリティカル時のエフェクトを表示します
            bool isCritical = false;

            // Damage equal to or above the hit point (for example 3 against 3) lands here; the
            // critical check runs only for units whose type IsUtility treats as an enemy.
            GameUnit unit   = body.GetUnitMainObject().GetComponent<GameUnit>();

            if ( IsUtility.IsEnemyUnitType(unit.GetUnitType()) )
            {
                // クリティカル判定
                Enemy enemy   = (Enemy)unit;
                isCritical = enemy.IsCritical();
            }

            if ( isCritical )
            {
                // クリティカル
                if ( m_prefabData.prefabHitCriticalEffect != null )
                {
                    eff = PrefabPool.Instantiate( m_prefabData.prefabHitCriticalEffect, pos );
                }
            }
            else
            {
                // 即死
                if ( m_prefabData.prefabHitDeadEffect != null )
                {
                    eff = PrefabPool.Instantiate( m_prefabData.prefabHitDeadEffect, pos );
                }
            }
        }

        if ( eff == null )
        {
            // If no effect was spawned, the method returns here, and the bullet stays visible with
            // no destroy task queued.
            return;
        }

        UnitEffect effBase = eff.GetComponent<UnitEffect>();
        if ( effBase == null )
        {
            // An effect with no UnitEffect is removed at once, but the bullet is still hidden and
            // queued for removal below.
            Object.Destroy( eff );
        }

        // 見えなくします
        SetGraphicsEnable( false );

        // 消去
        m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Destroy, null );
    }
    //--------------------------------------------------
    //!
    //! @brief  消滅
    //!
    //--------------------------------------------------
    bool StateTask_Destroy
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        // Queued by Hit on the STATE lane, so the bullet returns to the pool on the next STATE
        // run.
        DestroyUnitGameObject();
        return true;
    }
    
    //--------------------------------------------------
    //!
    //! @brief  可視化する
    //!
    //--------------------------------------------------
    private void SetVisible( )
    {
        this.SetGraphicsEnable( true );
    }

    //--------------------------------------------------
    //!
    //! @brief  可視化チェック
    //!
    //--------------------------------------------------
    bool StateTask_Visible
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        GameUnit myUnit     = GetOwner();
        if ( myUnit != null )
        {
            Rect myBounds = myUnit.GetUnitGraphics2DWorldBounds( false );
            // Waits while the bullet's position, tested with a size of one, lies inside the
            // owner's world graphics bounds; with no owner the bullet shows immediately.
            if ( myBounds.IsRectInPoint( this.transform.position, Vector2.one ) == true )
            {
                return false;
            }
        }

        this.SetGraphicsEnable( true );

        return true;
    }

    //--------------------------------------------------
    //!
    //! @brief  消去チェック
    //!
    //--------------------------------------------------
    bool StateTask_DeleteCheck
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        ContraGameEngine engine = ContraGameEngine.GetInstance();
        // Nothing is checked before Fire has set a direction, or while no engine instance exists.
        if ( engine == null || Vector3.zero == m_vector )
        {
            return false;
        }

        Camera camera = engine.GetGameCamera();

        Vector3 pos = camera.WorldToViewportPoint( this.transform.position );
        // Viewport coordinates run from 0 to 1 across the camera. With m_deleteScreenOutDistance
        // 0.1, a bullet at x 1.15 is removed and one at x 1.05 is kept.
        if ( 
              pos.x < -m_deleteScreenOutDistance ||
              pos.y < -m_deleteScreenOutDistance ||
              1.0f + m_deleteScreenOutDistance < pos.x ||
              1.0f + m_deleteScreenOutDistance < pos.y 
            )
        {
            DestroyUnitGameObject();
            return true;
        }

        return false;
    }
};
}	// namespace Contra
