/*
 * Flies a shot from its current position to a fixed target point over time, with an optional
 * ground shadow. Sniping records start and target, scales flight time by Info3D.GetTargetDistance,
 * disables the damage collider and queues the move and off-screen tasks. StateTask_Move
 * interpolates the position, the 3D depth ratio of the bullet and its damage object, and the
 * shadow. On arrival it re-enables the collider, waits one more run, then calls Hit(null) to end
 * the shot. A BodyCollision touch calls Hit with that body, and Hit always removes the bullet
 * directly.
 */
using UnityEngine;
using LORBERIA;

namespace Contra{
/*!
 *  @brief     通常の弾クラス
 *  @details   基本的な動作をするだけの弾
 *  @date      2016.03.15
 */
public class NormalBullet3D : Bullet
{
    private PathFactory m_commonBundlePath = new PathFactory( "AssetBundle/Common" );

    // クラス内定義
    // タスク種別
    private enum TASK_TYPE
    {
        /// <summary>
        /// Lane indices that Update runs from 0 up to but not including MAX_NUM.
        /// </summary>
        STATE       = 0,    // 更新
        DELETE_CHECK,       // 削除チェック
        MAX_NUM,            // 最大数
    };
    // 盛られるデータ
    class PrefabData
    {
        public GameObject   prefabHitEffect         = null;     //!< 当たりエフェクト
        public GameObject   prefabHitDeadEffect     = null;     //!< 即死エフェクト
        /// <summary>
        /// Spawned for invincible bodies, and for arrivals with no body when m_noHitEffectEnable is
        /// true.
        /// </summary>
        public GameObject   prefabMissHitEffect     = null;     //!< MISS当たりエフェクト
        public GameObject   prefabShadow            = null;     //!< 影エフェクト
    };
    // 影情報
    class ShadowObject
    {
        /// <summary>
        /// Null until CreateShadow runs; while it is set, the shadow moves with StateTask_Move and
        /// is returned to the pool in DestroyUnitGameObject.
        /// </summary>
        public GameObject   shadow      = null;     //!< 影
        public Vector3      startPos    = Vector3.zero;     //!< 始点位置
        public Vector3      targetPos   = Vector3.zero;     //!< 終着位置
    };

    TaskManager         m_taskManager   = new TaskManager(10, 50);
    PrefabData          m_prefabData    = new PrefabData();                       //!< プレハブ格納情報

    /// <summary>
    /// Fixed endpoints of the flight that StateTask_Move interpolates between.
    /// </summary>
    Vector3             m_startPos      = Vector3.zero;     //!< 開始位置
    Vector3             m_targetPos     = Vector3.zero;     //!< 目標位置

    /// <summary>
    /// Set by Sniping from Info3D.GetTargetDistance and multiplied into the flight time.
    /// </summary>
    float               m_speedAdjustRatio  = 1.0f;         // スピード調整比率
    ShadowObject        m_shadow        = new ShadowObject();   //!< 影

    //--------------------------------------------------
    //!
    //! @brief  起動
    //!
    //--------------------------------------------------
    protected override void Awake()
    {
        // 親クラスを呼び出し
        // 特殊分のみここでコーディングします
        base.Awake();

        // Loads all prefabs at wake time, so an engine instance must already exist.
        ResourceManager resource    = ContraGameEngine.GetInstance().GetResourceManager();

        // アセットから読み込むプレハブ群
        m_prefabData.prefabHitEffect        = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_hit01"), null ) as GameObject;
        m_prefabData.prefabMissHitEffect    = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_hit04"), null ) as GameObject;
        m_prefabData.prefabHitDeadEffect    = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_hit02"), null ) as GameObject;
        m_prefabData.prefabShadow           = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "enemy_attack_shadow_1"), null ) as GameObject;
    }

    //--------------------------------------------------
    //!
    //! @brief  リソース破棄処理
    //!
    //--------------------------------------------------
    protected override void OnDestroy()
    {
        // After the base cleanup, any shadow still referenced is destroyed along with the bullet.
        base.OnDestroy();

        // リソース破棄
        Object.Destroy( m_shadow.shadow );
    }

    //--------------------------------------------------
    //!
    //! @brief  更新
    //!
    //--------------------------------------------------
    protected override void Update()
    {
        int Max = (int)TASK_TYPE.MAX_NUM;
        for ( int i = 0; i < Max; i++ )
        {
            m_taskManager.Execute( i, true );
        }
    }

    //--------------------------------------------------
    //!
    //! @brief  リセット
    //!
    //--------------------------------------------------
    public override void ResetGameUnit()
    {
        m_startPos          = Vector3.zero;
        m_targetPos         = Vector3.zero;
        // A fresh shadow record lets CreateShadow work again on the reused bullet.
        m_shadow            = new ShadowObject();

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
        // 削除
        if ( m_shadow.shadow != null )
        {
            // The shadow goes back to the pool with the bullet.
            PrefabPool.DestroyReuse( m_shadow.shadow );
        }

        PrefabPool.DestroyReuse( gameObject );
        m_taskManager.RemoveAll();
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
            // Only BodyCollision hits are handled here.
            Hit( (BodyCollision)colData.hitUnitCol );
        }
    }

    //--------------------------------------------------
    //!
    //! @brief  スナイプ
    //!
    //--------------------------------------------------
    public override void Sniping( Vector3 pos )
    {
        // ベクトルの計算
        m_startPos  = this.transform.position;
        m_targetPos = pos;

        Vector3 vec = m_targetPos - m_startPos;
        // The normalized direction is used only for the rotation; movement interpolates between
        // the two points.
        Vector3 dir = vec.Normalized();
        
        // スピード計算
        Info3D info3D   = GetInfo3D();

        // For example, speed 2 and a ratio of 0.5 make the flight take 1.0 of fExecSec. The damage
        // collider is turned off next and stays off until StateTask_Move reaches the target.
        m_speedAdjustRatio = info3D.GetTargetDistance( m_startPos, m_targetPos );

        // 回転
        this.transform.rotation = Quaternion.AngleAxis( Math2D.GetAngle( dir ), Vector3.forward );

        // ダメージ無効
        m_damage.GetComponent<Collider2D>().enabled = false;

        // 動作タスク追加
        m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Move, null );

        // 発射の音
        ContraGameEngine engine = ContraGameEngine.GetInstance();
        SoundEngine sound = engine.GetSoundEngine();
        // The fire sound plays after the move task is queued; the off-screen check is added last.
        sound.Play( m_soundData.fire, 0.0f );

        // 削除チェック動作追加
        m_taskManager.Add( (int)TASK_TYPE.DELETE_CHECK, StateTask_DeleteCheck, null );
    }

    //--------------------------------------------------
    //!
    //! @brief  影作成
    //!
    //--------------------------------------------------
    public void CreateShadow( Vector3 startGroundPos, Vector3 targetGroundPos )
    {
        // 既に影が作成されている場合は抜けます
        if ( m_shadow.shadow != null )
        {
            // Repeated calls are ignored while a shadow exists.
            return;
        }

        // 影生成
        m_shadow.shadow     = Instantiate2D( m_prefabData.prefabShadow, startGroundPos );

        // ベクトル取得
        m_shadow.startPos   = startGroundPos;
        // These ground points are interpolated with the same t as the bullet in StateTask_Move.
        m_shadow.targetPos  = targetGroundPos;
    }

    //--------------------------------------------------
    //!
    //! @brief  ダメージを与える
    //!
    //--------------------------------------------------
    void Hit( BodyCollision body )
    {
        Vector3 pos = this.transform.position;

        if ( m_pivotCorePoint != null )
        {
            // With a core point, the effect spawns at that point offset at random by up to 0.1 in
            // x and y.
            float hitRadius = 0.1f;
            float xMove = hitRadius * Random.Range( -1.0f, 1.0f );
            float yMove = hitRadius * Random.Range( -1.0f, 1.0f );

            pos = m_pivotCorePoint.transform.position;
            pos.Set( pos.x + xMove, pos.y + yMove, pos.z );
        }

        // ダメージ計算
        int damage  = m_damage.GetDamage();
        GameObject eff = null;
        // A null body comes from StateTask_Hit on arrival; in that case a miss effect appears only
        // when m_noHitEffectEnable is true.
        if ( body == null )
        {
            // 当たり判定なし
            if ( true == m_noHitEffectEnable )
            {
                // 当たり判定のオブジェクトでないものに当たった
                eff = PrefabPool.Instantiate(m_prefabData.prefabMissHitEffect, pos);
            }
        }
        else
        {
        // 体力を減らす
        if ( body.IsInvincible() )
        {
            // 無敵状態
            eff = PrefabPool.Instantiate( m_prefabData.prefabMissHitEffect, pos );
        }
        else if ( damage < body.GetHitPoint() )
        {
            // ヒットエフェクトを表示する
            eff = PrefabPool.Instantiate( m_prefabData.prefabHitEffect, pos );
        }
        else
        {
            // Damage equal to or above the hit point (for example 5 against 5) gets the kill
            // effect; an invincible body gets the miss effect before this comparison is made.
            eff = PrefabPool.Instantiate( m_prefabData.prefabHitDeadEffect, pos );
        }
        }

        // An effect without UnitEffect is destroyed at once; in every case the bullet is then
        // hidden and removed directly, with no task involved.
        if ( eff != null )
        {
            UnitEffect effBase = eff.GetComponent<UnitEffect>();
            if ( effBase == null )
            {
                Object.Destroy( eff );
            }
        }

        // 見えなくする
        SetGraphicsEnable( false );

        // 削除
        DestroyUnitGameObject();
    }
    //--------------------------------------------------
    //!
    //! @brief  移動
    //!
    //--------------------------------------------------
    bool StateTask_Move
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        // セット時間
        float t     = fExecSec / ( GetStatus().speed * m_speedAdjustRatio );
        // For example, speed 2, m_speedAdjustRatio 0.5 and fExecSec 0.25 give t 0.25; the bullet
        // and its damage object both get the same t.
        UpdatePositionRatioZ3D( t );

        // ダメージに座標を送る→内部で反映してもらう：異次元者対応
        m_damage.UpdatePositionRatioZ3D( t );

        // At t of 1 or more, the bullet snaps to the target, re-enables the collider and queues
        // StateTask_HitWait through AddNext.
        if ( 1.0f <= t )
        {
            // 位置修正
            transform.position = m_targetPos;

            // ダメージ再設定
            m_damage.GetComponent<Collider2D>().enabled = true;

            // 到着した時のタスク追加
            m_taskManager.AddNext( (int)TASK_TYPE.STATE, StateTask_HitWait, null );

            return true;
        }

        Vector3 v   = m_targetPos - m_startPos;

        // For example, start (0,0,0), target (4,2,0) and t 0.25 give (1,0.5,0).
        this.transform.position = m_startPos + v * t;

        // 影の更新
        if ( m_shadow.shadow != null )
        {
            Vector3 vec = m_shadow.targetPos - m_shadow.startPos;
            // The shadow moves linearly between its own ground points using the same t.
            m_shadow.shadow.transform.position  = m_shadow.startPos + vec * t;
        }

        return false;
    }
    //--------------------------------------------------
    //!
    //! @brief  ダメージ待機
    //!
    //--------------------------------------------------
    bool StateTask_HitWait
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        if ( nExecNum == 1 )
        {
            // The first run only waits, which gives the re-enabled collider one more update to
            // report a body before Hit(null) ends the shot.
            return false;
        }

        // ダメージ処理に移行
        m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Hit, null );
        return true;
    }
    //--------------------------------------------------
    //!
    //! @brief  ダメージを与える
    //!
    //--------------------------------------------------
    bool StateTask_Hit
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        // 自分で消滅
        Hit( null );
        
        // Hit has already returned the bullet to the pool and cleared the task queue by this
        // point.
        return true;
    }

    //--------------------------------------------------
    //!
    //! @brief  画面から出ましたか？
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
        // Waits while no engine instance exists; unlike the 2D bullet, this check does not depend
        // on a direction.
        if ( engine == null )
        {
            return false;
        }


        Camera camera = engine.GetGameCamera();

        Vector3 pos = camera.WorldToViewportPoint( this.transform.position );
        // Removes the bullet once its viewport position goes below -m_deleteScreenOutDistance or
        // above 1 + m_deleteScreenOutDistance on either axis.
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
