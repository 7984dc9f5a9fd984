/*
 * Moves a bullet in a straight line and makes it explode when it meets solid ground. Fire sets the
 * rigidbody velocity and queues an initialization task and an off-screen check in the task
 * manager. Update runs nothing else until the INITIALIZE category is empty, and after that it runs
 * STATE and DELETE_CHECK each frame unless the game is paused. A ground hit queues the explosion
 * into STATE. The explosion stops the body, spawns the effect, turns on the damage area and chains
 * a wait that returns the object to the pool. ResetGameUnit and DestroyUnitGameObject drop every
 * queued task so that a pooled instance starts with an empty queue.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
//-------------------------------------------------------------------------------------------------
/*! 弾 爆発
  *  直線移動で爆発＋判定したら 爆発・判定
*/
//-------------------------------------------------------------------------------------------------
public class ExplosionBullet : Bullet
{

  //-----------------------------------------------------------------------------------------------
  /*! タスク処理種別
  */
  //-----------------------------------------------------------------------------------------------
  private enum TASK_TYPE
  {
    /// <summary>
    /// Category numbers index the task manager. INITIALIZE must stay 0, because Update runs it on
    /// its own and starts its loop at 1.
    /// </summary>
    INITIALIZE = 0,  //!< 初期化
    STATE,  //!< 基本挙動
    DELETE_CHECK,  //!< 削除チェック
    MAX_NUM
  };

  //-----------------------------------------------------------------------------------------------
  /*! プレハブデータ
  */
  //-----------------------------------------------------------------------------------------------
  private class PrefabData
  {
    /// <summary>
    /// Filled by Task_Initialize. Spawned at the point of impact by StateTask_Explosion.
    /// </summary>
    public GameObject prefabHitEffect = null;   //!< 当たり爆発エフェクト
  }

  /// <summary>
  /// Damage area found under the pivot's "[DamageArea]" child. It stays disabled until the
  /// explosion and is disabled again on reset.
  /// </summary>
  DamageCollision m_effectDamage = null;  /*!< 爆発エフェクトの判定 */
  /// <summary>
  /// Set when the explosion spawns. It is null if the spawned prefab has no UnitEffect, and
  /// StateTask_DamageWait then removes the bullet at once.
  /// </summary>
  UnitEffect m_explotionEffect = null;  /*!< 到達時爆発エフェクトの制御処理 */

  PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");
  /// <summary>
  /// Replaced with a new manager on reset, which throws away any tasks still queued.
  /// </summary>
  TaskManager m_taskManager = new TaskManager( 10, 50 );

  PrefabData m_prefabData = new PrefabData();

  /// <summary>
  /// Unit direction of travel, set by Fire. Velocity is this times the status speed.
  /// </summary>
  protected Vector3 m_vector = Vector3.zero; /*!< ベクトル */

  //-----------------------------------------------------------------------------------------------
  /*! コンストラクタ
  */
  //-----------------------------------------------------------------------------------------------
  public ExplosionBullet()
  {
  }

  //-----------------------------------------------------------------------------------------------
  /*! 起動
  */
  //-----------------------------------------------------------------------------------------------
  protected override void Awake()
  {
    // The base setup has to run first, because the pivot object is looked up from it.
    base.Awake();
    
    GameObject pivotObj = GetUnitPivotObject();
    if( null != pivotObj ) {
      Transform damageArea = pivotObj.transform.FindChild( "[DamageArea]" );
      if( null != damageArea ) {
        GameObject damageAreaObj = damageArea.gameObject;
        m_effectDamage = damageAreaObj.GetComponentInChildren<DamageCollision>();
        // The explosion's hit area starts switched off, so the bullet in flight does not deal the
        // area damage.
        m_effectDamage.SetCollisionEnable( false );
      }
    }
    
    // 到達時判定
    m_effectDamage.SetCollisionEnable( false );
  }
  
  //-----------------------------------------------------------------------------------------------
  //! フレーム前処理
  //-----------------------------------------------------------------------------------------------
  protected override void Update()
  {
    // 初期化終わりまで動作できない
    if (false == m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE)) {
      // Only the initialization task runs until it reports completion. Returning here skips the
      // pause check and the other categories for this frame.
      m_taskManager.Execute((int)TASK_TYPE.INITIALIZE); // タスクマネージャ実行
      return;
    }
    
    // ポーズで動かない
    if (IsPause()) {
      // Once initialization is done, a pause freezes the state and deletion tasks. The rigidbody's
      // velocity is not changed here.
      return;
    }
    
    // 各処理を実行する
    for (int i = 1, end = (int)TASK_TYPE.MAX_NUM; i < end; ++i) {
      // Runs STATE and then DELETE_CHECK, so a bullet that explodes off screen in the same frame
      // is still checked for removal.
      m_taskManager.Execute( i ); // タスクマネージャ実行
    }
  }
  
  //-----------------------------------------------------------------------------------------------
  //! ゲームゲームユニットを再開始
  //-----------------------------------------------------------------------------------------------
  public override void ResetGameUnit()
  {
    // Clears the direction and disables the damage area before the base reset, so a reused bullet
    // has no leftover explosion state.
    m_vector = Vector3.zero;
    m_effectDamage.SetCollisionEnable( false );
    m_taskManager = new TaskManager( 10, 50 );
    base.ResetGameUnit();
  } // void ResetGameUnit()


  //-----------------------------------------------------------------------------------------------
  //! ゲームオブジェクトを削除
  //-----------------------------------------------------------------------------------------------
  public override void DestroyUnitGameObject()
  {
    // Returns the object to the pool instead of destroying it. The task list is then emptied so
    // that no state or deletion task runs on the pooled copy.
    PrefabPool.DestroyReuse( gameObject );
    m_taskManager.RemoveAll();
  }

  //-----------------------------------------------------------------------------------------------
  //! 当たり判定 開始応答
  //-----------------------------------------------------------------------------------------------
  public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
  {
    // Only ground units cause a reaction. Hits with any other unit type are ignored by this
    // bullet.
    ContraType.UNIT_TYPE type = colData.hitUnitCol.GetMainUnitType();
    // 地面に当たったら爆発
    if (type == ContraType.UNIT_TYPE.GROUND) {
      GroundCollision col = colData.hitUnitCol as GroundCollision;
      if( null != col ) {
        // Trigger-type ground colliders are passed through. Only solid ground sets off the
        // explosion.
        if( false == col.GetComponent<Collider2D>().isTrigger ) {
          // すでに爆発していない
          if( true == m_taskManager.IsEmpty((int)TASK_TYPE.STATE) ) {
            // STATE is empty only before the explosion, because the explosion and then the damage
            // wait occupy it. A second ground contact therefore cannot queue another explosion.
            // The hit collider is passed as the task parameter so the blast can be placed on its
            // top edge.
            m_taskManager.Add(
              (int)TASK_TYPE.STATE, 
              new TaskManager.Task(StateTask_Explosion),
              colData.hitUnitCol
              );
          }
        }
      }
    }
  }

  //-----------------------------------------------------------------------------------------------
  //! 当たり判定 継続応答
  //-----------------------------------------------------------------------------------------------
  public override void OnUnitCollisionStay2D( UnitCollisionData colData )
  {
  }

  //-----------------------------------------------------------------------------------------------
  //! 当たり判定 終了応答
  //-----------------------------------------------------------------------------------------------
  public override void OnUnitCollisionExit2D( UnitCollisionData colData )
  {
  }

  //-----------------------------------------------------------------------------------------------
  //! 当たり判定 射撃
  //-----------------------------------------------------------------------------------------------
  public override void Fire(Vector3 vec, bool fireVisible = true)
  {
    // A zero vector has no direction. The method returns before anything is queued, so the bullet
    // neither initializes nor checks whether it has left the screen.
    if (Vector3.zero == vec) {
      return;
    }
    
    m_vector = Math2D.Normalized( vec );

    // 水平・垂直判定
    Rigidbody2D rigid = GetComponent<Rigidbody2D>();
    // Velocity magnitude equals the status speed. For example, a normalized (0.6, 0.8) with speed
    // 10 gives (6, 8).
    rigid.velocity = m_vector * GetStatus().speed;

    // 方向から現在の弾の回転を決める
    transform.rotation = Quaternion.AngleAxis( Math2D.GetAngle(m_vector), Vector3.forward );

    // サウンドの再生    
    SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
    soundEngine.Play(m_soundData.fire, 0.0f);

    // Queuing INITIALIZE here is what makes Update hold back the other tasks until the prefab has
    // loaded.
    m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new TaskManager.Task(Task_Initialize) );
    m_taskManager.Add( (int)TASK_TYPE.DELETE_CHECK, new TaskManager.Task(StateTask_DeleteCheck) );
  }

  //-----------------------------------------------------------------------------------------------
  //! 初期化完了待ちタスク
  //-----------------------------------------------------------------------------------------------
  bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // コンテナ待ち
    if (null == ContraGameEngine.GetInstance()) {
      // Returning false keeps this task queued, so it is retried each frame until the engine
      // instance exists.
      return false;;
    }
    
    // プレハベ読み込み
    ResourceManager resManager = ContraGameEngine.GetInstance().GetResourceManager();
    m_prefabData.prefabHitEffect = resManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust02")) as GameObject;

    // 初期化終了
    InitializeFinished();
    // Returning true marks initialization complete, which lets Update move on to the STATE and
    // DELETE_CHECK categories.
    return true;
  }

  //-----------------------------------------------------------------------------------------------
  //! 基本挙動・爆発
  //-----------------------------------------------------------------------------------------------
  bool StateTask_Explosion( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // 爆発したら停止
    Rigidbody2D rigid = GetComponent<Rigidbody2D>();
    // Stops the body so that the blast stays where the bullet landed.
    rigid.velocity = Vector2.zero;

    // 生成時に判定位置とエフェクト位置を設定
    Vector3 pos = transform.position;
    // With the ground collider as the parameter, the blast sits at the bullet's x on top of the
    // ground bounds. For example, ground max.y 3 puts the effect and damage area at y 3. Without a
    // parameter, the bullet's own position is used and the damage area is not moved.
    if( null != tParam ) {
      UnitCollision col = (UnitCollision)tParam;
      pos.Set( transform.position.x, col.GetComponent<Collider2D>().bounds.max.y, transform.position.z );
      m_effectDamage.transform.position = pos;
    }

    // エフェクト生成
    GameObject introEffect = PrefabPool.Instantiate( m_prefabData.prefabHitEffect, pos );
    m_explotionEffect = introEffect.GetComponent<UnitEffect>();
    if( null == m_explotionEffect ) {
      // An effect without a UnitEffect cannot report its play time, so it is destroyed right away
      // and m_explotionEffect stays null.
      Destroy( introEffect );
    }
    if( null != m_effectDamage ) {
      m_effectDamage.SetCollisionEnable( true );
    }

    // グラフィック非表示
    SetGraphicsEnable( false );

    // 再生時間の4分の1を過ぎたら判定消す
    float lifeTimeRatio = 0.25f;
    // The damage wait takes over STATE, with 0.25 as the fraction of the effect's play time to
    // wait. This task returns true, so it is not run again.
    m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_DamageWait), lifeTimeRatio );
    return true;
  }

  //-----------------------------------------------------------------------------------------------
  //! 基本挙動・爆発圧まち
  //-----------------------------------------------------------------------------------------------
  bool StateTask_DamageWait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // The ratio arrives through the task parameter from StateTask_Explosion.
    float lifeTimeRatio = (float)tParam;
    if( null == m_explotionEffect ) {
      DestroyUnitGameObject();
      return true;
    }
    float time = m_explotionEffect.GetEffectTime();
    
    // 何もしない
    if( Math2D.IsFlaotEqual( time, 0.0f ) ) {
      // A play time of zero is taken as not yet known, so the task keeps waiting instead of
      // removing the bullet straight away.
      return false;
    }
    
    // 時間がどこまで進んだら実行するか
    if( fExecSec < (time*lifeTimeRatio) ) {
      // Worked example: an effect time of 2.0 s and a ratio of 0.25 remove the bullet once this
      // task has run for 0.5 s. The damage area is active until then.
      return false;
    }

    DestroyUnitGameObject();
    return true;
  }

  //-----------------------------------------------------------------------------------------------
  //! 削除チェック
  //-----------------------------------------------------------------------------------------------
  bool StateTask_DeleteCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    ContraGameEngine ins = ContraGameEngine.GetInstance();
    if (null == ins) {
      // Without an engine instance there is no camera to test against, so the task stays queued
      // and tries again next frame.
      return false;;
    }

    Camera gameCamera = ins.GetGameCamera();

    // 少し外に出たら消す
    Vector3 viewPos = gameCamera.WorldToViewportPoint( transform.position );
    // Viewport coordinates run from 0 to 1 across the camera. With a margin of 0.1, the bullet is
    // removed once x or y falls below -0.1 or rises above 1.1.
    if (   ( viewPos.x < (-m_deleteScreenOutDistance) )
        || ( viewPos.y < (-m_deleteScreenOutDistance) )
        || ( (1.0f + m_deleteScreenOutDistance) < viewPos.x )
        || ( (1.0f + m_deleteScreenOutDistance) < viewPos.y )
    ) {
      DestroyUnitGameObject();
      return true;
    }
    return false;
  } // StateTask_DeleteCheck()
}
}
