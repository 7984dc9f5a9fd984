/*
 * Runs the same throw, land, warn, explode and remove task chain as the 2D grenade, with a ground
 * shadow added. Awake loads both the explosion prefab and the shadow prefab, so Task_Initialize
 * only caches the Animator and queues StateTask_Throw. CreateShadow spawns a shadow once. While
 * the shadow exists, StateTask_Throw slides it in a straight line from its start to its target
 * ground point at the same progress ratio as the grenade. The shadow is destroyed when the warning
 * wait ends, returned to PrefabPool with the grenade if still present, and destroyed in OnDestroy.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
/*!
 *  @brief     グレネードクラス
 *  @details   手榴弾クラス
 *  @date      2016.03.15
 */
public class Grenade3D : Bullet
{
    /*! @name プライベートメンバ変数 */
    private DamageCollision m_effectDamage = null;  //!< 爆発当たり判定
    /// <summary>
    /// Cached in Task_Initialize; StateTask_ExplosionWait plays the start animation only if it is
    /// not null.
    /// </summary>
    private Animator m_animator = null;             //!< アニメーション
    
    //----------------------------------
    // 爆発
    //----------------------------------
    private UnitEffect m_explotionEffect = null;    //!< エフェクト

    /// <summary>
    /// Arc height used by StateTask_Throw; Throw turns zero or negative input into 2.0.
    /// </summary>
    private float m_throwPow    = 0.0f;             //!< 投げる距離
    /// <summary>
    /// Divisor that turns fExecSec into the throw progress ratio.
    /// </summary>
    private float m_throwTime   = 0.0f;             //!< 投げる時間

    // クラス内定義
    // タスク種別
    private enum TASK_TYPE
    {
        /// <summary>
        /// Used as lane indices: Update runs INITIALIZE alone until it is empty, then every lane
        /// from STATE up to but not including MAX_NUM.
        /// </summary>
        INITIALIZE  = 0,    // 初期化
        STATE,              // 更新
        FALL_OUT,           // 落下（初期化されていない場合のパス）
        MAX_NUM,            // 最大数
    };
    // 盛られるデータ
    class PrefabData
    {
        public GameObject   prefabExplosionEffect   = null;     //!< 爆発エフェクトプレハブ
        /// <summary>
        /// Instantiated by CreateShadow through Instantiate2D.
        /// </summary>
        public GameObject   prefabShadow            = null;     //!< 影プレハブ
    };
    /*! @name serializeFieldメンバ変数 */
    [SerializeField] float m_warningTime = 1.0f;    //!< 爆発リアクションまでの時間

    // 影情報
    class ShadowObject
    {
        /// <summary>
        /// Null until CreateShadow runs. StateTask_ExplosionWait sets it back to null after
        /// destroying it, so DestroyUnitGameObject then skips it.
        /// </summary>
        public GameObject   shadow      = null;     //!< 影
        /// <summary>
        /// Ground points the shadow moves between, using the same ratio as the grenade's flight.
        /// </summary>
        public Vector3      startPos    = Vector3.zero;     //!< 始点位置
        public Vector3      targetPos   = Vector3.zero;     //!< 終着位置
    };

    private PathFactory m_commonBundlePath = new PathFactory( "AssetBundle/Common" );

    private TaskManager m_taskManager = new TaskManager( 10, 50 );             //!< タスクマネージャ
    private PrefabData  m_prefabData  = new PrefabData();                       //!< プレハブ格納情報
    private Vector3     m_targetPos   = Vector3.zero;                           //!< 目標位置
    /// <summary>
    /// ResetGameUnit swaps in a new, empty record; CreateShadow does nothing while shadow is set.
    /// </summary>
    private ShadowObject m_shadow     = new ShadowObject();                     //!< 影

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

        // Prefabs are loaded at wake time here, so an engine instance must already exist when this
        // component wakes.
        ResourceManager resource    = ContraGameEngine.GetInstance().GetResourceManager();

        // アセットから読み込むプレハブ群
        m_prefabData.prefabExplosionEffect  = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust02"), null ) as GameObject;
        m_prefabData.prefabShadow           = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "enemy_attack_shadow_1"), null ) as GameObject;

        //----------------------------------
        // ダメージ準備設定
        //----------------------------------
        GameObject pivot = GetUnitPivotObject();

        // Without a pivot or a "[DamageArea]" child, m_effectDamage stays null; ResetGameUnit checks
        // it before use.
        if ( pivot != null )
        {
            // ダメージ設定
            Transform  tAreaObj = pivot.transform.FindChild("[DamageArea]");
            if ( tAreaObj != null )
            {
                GameObject effArea = tAreaObj.gameObject;
                m_effectDamage = effArea.GetComponentInChildren<DamageCollision>();
                // Collision stays off until StateTask_Explosion enables it.
                m_effectDamage.SetCollisionEnable( false );
            }
        }
    }

    //--------------------------------------------------
    //!
    //! @brief  更新
    //!
    //--------------------------------------------------
    protected override void Update()
    {
        // 親クラスを呼び出し
        // 特殊分のみここでコーディングします
        base.Update();

        // 初期化タスクがある場合は、基本の制御をしない
        if ( m_taskManager.IsEmpty( (int)TASK_TYPE.INITIALIZE ) == false )
        {
            // Until Task_Initialize succeeds, no state task runs, paused or not.
            m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE, true );
            return;
        }

        if ( IsPause() )
        {
            // ポーズ中は初期化だけ
            return;
        }

        int max = (int)TASK_TYPE.MAX_NUM;
        // Runs STATE and FALL_OUT in that order each frame.
        for ( int i = (int)TASK_TYPE.STATE; i < max; i++ )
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
        if ( m_effectDamage != null )
        {
            m_effectDamage.SetCollisionEnable( false );
        }
        // Throw values, the shadow record and the task queue are all cleared, so a reused grenade
        // needs a new Throw and a new CreateShadow.
        m_targetPos         = Vector3.zero;
        m_throwPow          = 0.0f;
        m_throwTime         = 0.0f;
        m_shadow            = new ShadowObject();
        m_taskManager       = new TaskManager( 10, 50 );

        // 親クラスを呼び出し
        // 特殊分のみここでコーディングします
        base.ResetGameUnit();
    }

    //--------------------------------------------------
    //!
    //! @brief  ゲームオブジェクトを破棄する
    //!
    //--------------------------------------------------
    public override void DestroyUnitGameObject()
    {
        // 影削除
        if ( m_shadow.shadow != null )
        {
            // The shadow goes back to the pool together with the grenade.
            PrefabPool.DestroyReuse( m_shadow.shadow );
        }

        PrefabPool.DestroyReuse( gameObject );
        m_taskManager.RemoveAll();
    }

    //--------------------------------------------------
    //!
    //! @brief  リソース破棄処理
    //!
    //--------------------------------------------------
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Destroys any shadow still referenced when this component is destroyed.
        Object.Destroy( m_shadow.shadow );
    }

    //--------------------------------------------------
    //!
    //! @brief  投げる
    //!
    //--------------------------------------------------
    public override void Throw( Vector3 pos, float throwPow, float time )
    {
        // Keeps the grenade's own z, so the flight and landing stay on one depth.
        m_targetPos    = new Vector3( pos.x, pos.y, this.transform.position.z );
        m_throwPow     = throwPow;
        m_throwTime    = time;

        // For example, a throwPow of -1 becomes a height of 2.0.
        if ( m_throwPow <= 0.0f )
        {
            m_throwPow = 2.0f;  // デフォルト高さ
        }

        // 初期化タスク
        m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, Task_Initialize, null );
    }

    //--------------------------------------------------
    //!
    //! @brief  爆発場所の取得
    //!
    //--------------------------------------------------
    public Vector3 GetTargetPos()
    {
        return m_targetPos;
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
            // Repeated calls are ignored while a shadow exists, so the start and target from the
            // first call stay in use.
            return;
        }

        // 影生成
        m_shadow.shadow     = Instantiate2D( m_prefabData.prefabShadow, startGroundPos );

        // ベクトル取得
        m_shadow.startPos   = startGroundPos;
        m_shadow.targetPos  = targetGroundPos;
    }

    //--------------------------------------------------
    //!
    //! @brief  初期化
    //!
    //--------------------------------------------------
    bool Task_Initialize
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        // Without an engine instance this does nothing and returns false, and Update keeps calling
        // the lane while it is not empty.
        if ( ContraGameEngine.GetInstance() == null )
        {
            return false;
        }

        // 初期化時に必要になるオブジェクト達
        GameObject unitGraphicsObject = GetUnitGraphics2DObject();
        // May be null; the Animator is checked before use. StateTask_Throw is queued next with the
        // current position as its fixed start point.
        m_animator  = unitGraphicsObject.GetComponent<Animator>();

		// ステータス更新
		m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Throw, transform.position );

        // 初期化完了
        this.InitializeFinished();
        return true;
    }

    //--------------------------------------------------
    //!
    //! @brief  投げる
    //!
    //--------------------------------------------------
    bool StateTask_Throw
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        // Fixed start point captured when the task was queued.
        Vector3 startPos = (Vector3)tParam;

        // 投げる
        float ratio = fExecSec / m_throwTime;

        // When ratio reaches 1 (for example fExecSec 1.5 with m_throwTime 1.5), the grenade snaps
        // to the target, the landing sound plays and the warning wait is queued.
        if ( 1.0f <= ratio )
        {
            // 投げ終わった
            transform.position = m_targetPos;
            // 着地音
            ContraGameEngine engine = ContraGameEngine.GetInstance();
            SoundEngine sound = engine.GetSoundEngine();
            sound.Play( SoundDefine.LabelString.CT_SE_BOMB_LANDING, 0.0f );

            // The wait length is taken from m_warningTime at the moment of landing.
            m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_ExplosionWait, m_warningTime );
            return true;
        }

        // x is linear in ratio, so start x 2, target x 6 and ratio 0.5 give x 4.
        float speed = m_targetPos.x - startPos.x;

        float 
            y           = 0.0f,
            y_offset    = 0.0f,
            rockRatio   = 0.0f;

        // 前半 → 上に上がる
        // 後半 → 下に下がる
        float homeRatio = 0.5f;     // 折り返し位置
        // Rising half: the height is startPos.y + m_throwPow * sin(R_PI_H * ratio / 0.5).
        if ( ratio < homeRatio )
        {
            // 前半
            rockRatio   = ratio / homeRatio;
            // とりあえず sin カーブを使っておこう
            rockRatio   = Mathf.Sin( Math2D.R_PI_H * rockRatio );
            y = m_throwPow;
        }
        else
        {
            // 後半
            rockRatio   = ( ratio - homeRatio ) / ( 1.0f - homeRatio ) + 1.0f;
            // とりあえず sin カーブを使っておこう
            rockRatio   = 1.0f - Mathf.Sin( Math2D.R_PI_H * rockRatio );
            // Falling half: the height is measured from startPos.y + m_throwPow and moves by
            // (target y - start y - m_throwPow) scaled by 1 - sin(R_PI_H * k), where k runs from 1
            // toward 2.
            y = m_targetPos.y - startPos.y - m_throwPow;
            y_offset = m_throwPow;
        }

        // 移動
        float xMove = speed * ratio;
        float yMove = y * rockRatio;

        Vector3 pos;
        pos.x   = startPos.x + xMove;
        pos.y   = startPos.y + y_offset + yMove;
        pos.z   = transform.position.z;

        transform.position = pos;

        // 影の更新
        if ( m_shadow.shadow != null )
        {
            // The shadow moves linearly with the same ratio, so ratio 0.5 puts it midway; it is
            // not moved on the landing frame, where the earlier branch returns.
            Vector3 v   = m_shadow.targetPos - m_shadow.startPos;
            m_shadow.shadow.transform.position  = m_shadow.startPos + v * ratio;
        }

        return false;
    }

    //--------------------------------------------------
    //!
    //! @brief  爆発待機
    //!
    //--------------------------------------------------
    bool StateTask_ExplosionWait
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        float end = (float)tParam;
        // The start animation is requested only on the first run.
        if ( nExecNum == 1 )
        {
            if ( m_animator != null )
            {
                m_animator.Play("enemy_grenade_start");
            }
        }

        if ( fExecSec < end )
        {
            return false;
        }

        // 影削除
        if ( m_shadow.shadow != null )
        {
            // The shadow is destroyed and cleared before the explosion, so it disappears when the
            // warning time ends.
            Object.Destroy( m_shadow.shadow );
            m_shadow.shadow = null;
        }

        // 爆発処理に移動
        m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_Explosion, null );

        return true;
    }
    //--------------------------------------------------
    //!
    //! @brief  爆発
    //!
    //--------------------------------------------------
    bool StateTask_Explosion
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        // 爆発エフェクト生成
        GameObject effObj = PrefabPool.Instantiate(m_prefabData.prefabExplosionEffect, this.transform.position);
        // Without a UnitEffect the effect object is destroyed and m_explotionEffect stays null,
        // and StateTask_DamageWait then removes the grenade right away.
        m_explotionEffect = effObj.GetComponent<UnitEffect>();

        if ( m_explotionEffect == null )
        {
            // 爆発エフェクトが無いので即消す
            Object.Destroy( effObj );
        }
    
        // 爆発ダメージ設定
        if ( m_effectDamage != null )
        {
            // Damage turns on in the same step that hides the grenade.
            m_effectDamage.SetCollisionEnable( true );
        }

        // 非表示設定
        SetGraphicsEnable( false );

        // Share of the effect's duration that the damage area stays live.
        float endTime = 0.25f;
        m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_DamageWait, endTime );
        return true;
    }
    //--------------------------------------------------
    //!
    //! @brief  ダメージ判定待機
    //!
    //--------------------------------------------------
    bool StateTask_DamageWait
    (
        TaskManager.ID tThis,
        int nExecNum,
        float fExecSec,
        object tParam
    )
    {
        float range = (float)tParam;

        // A null effect means the effect prefab had no UnitEffect; the grenade is removed on the
        // first run.
        if ( m_explotionEffect == null )
        {
            // 消去
            DestroyUnitGameObject();
            return true;
        }

        // ダメージ判定の終了時間取得
        float endTime = m_explotionEffect.GetEffectTime( );
        // A zero effect time keeps this task waiting indefinitely.
        if ( endTime.IsFlaotEqual( 0.0f ) )
        {
            // 無限
            return false;
        }

        // For example, an effect time of 1.2 times 0.25 gives 0.3; the grenade is removed once
        // fExecSec reaches 0.3.
        endTime *= range;
        if ( fExecSec < endTime )
        {
            return false;
        }

        // 消去
        DestroyUnitGameObject();

        return true;
    }
};

}   // namespace Contra
