/*
 * Drives a thrown grenade through a chain of tasks queued on one TaskManager. Throw stores the
 * landing point and queues an initialize task, which loads the explosion prefab, caches the
 * Animator and queues the arc movement. Each state task that finishes queues the next one on the
 * STATE lane: the grenade flies, lands with a sound, waits m_warningTime while an animation plays,
 * spawns the explosion effect and enables the damage area, then removes itself after a fraction of
 * the effect's duration. Update runs the initialize lane alone until it is empty, and runs the
 * later lanes only when not paused.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
/*!
 *  @brief     グレネードクラス
 *  @details   手榴弾クラス
 *  @date      2016.01.21
 */
public class Grenade : Bullet
{
    /*! @name プライベートメンバ変数 */
    private DamageCollision m_effectDamage = null;  //!< 爆発当たり判定
    /// <summary>
    /// Cached in Task_Initialize from the 2D graphics object and may stay null, which
    /// StateTask_ExplosionWait checks before playing.
    /// </summary>
    private Animator m_animator = null;             //!< アニメーション
    
    //----------------------------------
    // 爆発
    //----------------------------------
    private UnitEffect m_explotionEffect = null;    //!< エフェクト

    /// <summary>
    /// Arc height above the start point used by StateTask_Throw; Throw replaces zero or negative
    /// values with 2.0.
    /// </summary>
    private float m_throwPow    = 0.0f;             //!< 投げる距離
    /// <summary>
    /// Flight duration; StateTask_Throw divides fExecSec by it to get the throw progress ratio.
    /// </summary>
    private float m_throwTime   = 0.0f;             //!< 投げる時間

    // クラス内定義
    // タスク種別
    private enum TASK_TYPE
    {
        /// <summary>
        /// These values double as TaskManager lane indices: Update runs INITIALIZE by itself, then
        /// loops from STATE up to but not including MAX_NUM, so any new lane must sit before
        /// MAX_NUM.
        /// </summary>
        INITIALIZE  = 0,    // 初期化
        STATE,              // 更新
        FALL_OUT,           // 落下（初期化されていない場合のパス）
        MAX_NUM,            // 最大数
    };
    // 盛られるデータ
    class PrefabData
    {
        /// <summary>
        /// Filled by Task_Initialize and instantiated through PrefabPool in StateTask_Explosion.
        /// </summary>
        public GameObject   prefabExplosionEffect   = null;     //!< 爆発エフェクトプレハブ
    };
    /*! @name serializeFieldメンバ変数 */
    [SerializeField] float m_warningTime = 1.0f;    //!< 爆発リアクションまでの時間

    private PathFactory m_commonBundlePath = new PathFactory( "AssetBundle/Common" );

    /// <summary>
    /// Holds every pending step of the grenade; ResetGameUnit replaces it with a fresh manager
    /// built with the same arguments.
    /// </summary>
    private TaskManager m_taskManager = new TaskManager( 10, 50 );             //!< タスクマネージャ
    private PrefabData  m_prefabData  = new PrefabData();                       //!< プレハブ格納情報
    /// <summary>
    /// Landing point set by Throw; its z is the grenade's own z at throw time, so the flight and
    /// the landing snap never change depth.
    /// </summary>
    private Vector3     m_targetPos   = Vector3.zero;                           //!< 目標位置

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

        //----------------------------------
        // ダメージ準備設定
        //----------------------------------
        GameObject pivot = GetUnitPivotObject();

        // A prefab without a pivot or without a "[DamageArea]" child leaves m_effectDamage null;
        // ResetGameUnit checks for null.
        if ( pivot != null )
        {
            // ダメージ設定
            Transform  tAreaObj = pivot.transform.FindChild("[DamageArea]");
            if ( tAreaObj != null )
            {
                GameObject effArea = tAreaObj.gameObject;
                m_effectDamage = effArea.GetComponentInChildren<DamageCollision>();
                // The damage area stays off through the flight and the warning wait, and
                // StateTask_Explosion is what switches it on.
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
            // No state task runs until Task_Initialize has succeeded, and this includes pauses.
            // Before Throw queues anything this lane is empty, so control falls through to the
            // pause check and the state lanes.
            m_taskManager.Execute( (int)TASK_TYPE.INITIALIZE, true );
            return;
        }

        if ( IsPause() )
        {
            // ポーズ中は初期化だけ
            return;
        }

        int max = (int)TASK_TYPE.MAX_NUM;
        // Runs STATE and then FALL_OUT every frame; the STATE lane holds one state task at a time,
        // and that task moves the grenade forward.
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
        m_targetPos = Vector3.zero;
        if ( m_effectDamage != null )
        {
            m_effectDamage.SetCollisionEnable( false );
        }

        // A new manager drops any queued throw, wait or explosion task, so a reused grenade does
        // not resume an old sequence.
        m_taskManager = new TaskManager( 10, 50 );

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
        PrefabPool.DestroyReuse( gameObject );
        // Clearing the queue here stops any further state step from running for this grenade.
        m_taskManager.RemoveAll();
    }

    //--------------------------------------------------
    //!
    //! @brief  投げる
    //!
    //--------------------------------------------------
    public override void Throw( Vector3 pos, float throwPow, float time )
    {
        // Only x and y are taken from the target; z is copied from the grenade itself.
        m_targetPos    = new Vector3( pos.x, pos.y, this.transform.position.z );
        m_throwPow     = throwPow;
        m_throwTime    = time;

        // For example Throw(target, 0, 1.0) flies with an arc height of 2.0.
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
        // While no engine instance exists this returns false and changes nothing, and Update keeps
        // calling the lane for as long as it is not empty.
        if ( ContraGameEngine.GetInstance() == null )
        {
            return false;
        }

        ResourceManager resource    = ContraGameEngine.GetInstance().GetResourceManager();

        // アセットから読み込むプレハブ群
        m_prefabData.prefabExplosionEffect  = resource.Load( m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust02"), null ) as GameObject;

        // 初期化時に必要になるオブジェクト達
        GameObject unitGraphicsObject = GetUnitGraphics2DObject();
        // GetComponent may return null here, and later code checks for that. The StateTask_Throw
        // queued next gets the current position as its fixed start point.
        m_animator      = unitGraphicsObject.GetComponent<Animator>();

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
        // The start point was captured when the task was queued; every frame interpolates from it,
        // not from the current position.
        Vector3 startPos = (Vector3)tParam;

        // 投げる
        float ratio = fExecSec / m_throwTime;

        // Once ratio reaches 1, for example fExecSec 1.2 with m_throwTime 1.0, the grenade snaps
        // exactly onto m_targetPos and the curve is skipped.
        if ( 1.0f <= ratio )
        {
            // 投げ終わった
            transform.position = m_targetPos;
            // 着地音
            ContraGameEngine engine = ContraGameEngine.GetInstance();
            SoundEngine sound = engine.GetSoundEngine();
            sound.Play( SoundDefine.LabelString.CT_SE_BOMB_LANDING, 0.0f );

            // m_warningTime is passed as the task parameter, so the wait length is read once, at
            // landing.
            m_taskManager.Add( (int)TASK_TYPE.STATE, StateTask_ExplosionWait, m_warningTime );
            return true;
        }

        // Horizontal distance to cover; x moves linearly, so start x 0, target x 4 and ratio 0.25
        // give x 1.
        float speed = m_targetPos.x - startPos.x;

        float 
            y           = 0.0f,
            y_offset    = 0.0f,
            rockRatio   = 0.0f;

        // 前半 → 上に上がる
        // 後半 → 下に下がる
        float homeRatio = 0.5f;     // 折り返し位置
        // First half: y_offset is 0 and the height is startPos.y + m_throwPow * sin(R_PI_H * ratio
        // / 0.5), rising from the start height.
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
            // Second half: the curve input runs from 1 toward 2, and the height is measured from
            // startPos.y + m_throwPow toward m_targetPos.y. At ratio 1 the landing branch above
            // takes over.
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

        // Returning false keeps this task so it runs again on the next frame.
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
        // The start animation is triggered only on the first run of this task.
        if ( nExecNum == 1 )
        {
            if ( m_animator != null )
            {
                m_animator.Play("enemy_grenade_start");
            }
        }

        // With the default m_warningTime of 1.0, the explosion is queued on the first run where
        // fExecSec reaches 1.0.
        if ( fExecSec < end )
        {
            return false;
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
        // If the effect has no UnitEffect, the object is destroyed and m_explotionEffect stays
        // null, which makes StateTask_DamageWait remove the grenade on its first run.
        m_explotionEffect = effObj.GetComponent<UnitEffect>();

        if ( m_explotionEffect == null )
        {
            // 爆発エフェクトが無いので即消す
            Object.Destroy( effObj );
        }
    
        // 爆発ダメージ設定
        if ( m_effectDamage != null )
        {
            // The damage area turns on in the same step that hides the grenade's graphics.
            m_effectDamage.SetCollisionEnable( true );
        }

        // 非表示設定
        SetGraphicsEnable( false );

        // Fraction of the effect's duration that the damage area stays live before the grenade is
        // removed.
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

        // ダメージ判定の終了時間取得
        if ( m_explotionEffect == null )
        {
            // 消去
            DestroyUnitGameObject();
            return true;
        }
        float endTime = m_explotionEffect.GetEffectTime( );
        // An effect time of zero keeps this task waiting on every frame, and this task then never
        // removes the grenade.
        if ( endTime.IsFlaotEqual( 0.0f ) )
        {
            // 無限
            return false;
        }

        // For example, an effect time of 2.0 times 0.25 gives 0.5, so the grenade is removed once
        // fExecSec reaches 0.5.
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
