/*
 * Moves a bullet in a straight line from where it is fired to a chosen point over a set duration,
 * and then explodes it. Sniping records the start and target, switches off the body collider and
 * queues the move task and an off-screen check. The move task interpolates the bullet, its damage
 * unit and an optional ground shadow by the same ratio. When that ratio reaches 1, the move task
 * hands STATE over to the explosion. The explosion spawns the effect, enables the damage area,
 * returns the shadow to the pool and chains a wait that returns the bullet to the pool after a
 * fraction of the effect's play time. Awake loads both prefabs directly, so the engine instance
 * must already exist when this component wakes.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
//-------------------------------------------------------------------------------------------------
/*! 弾 爆発3D
  *  指定地点指定速度で直線移動後 爆発し判定
  */
//-------------------------------------------------------------------------------------------------
public class ExplosionBullet3D : Bullet
{

  //-----------------------------------------------------------------------------------------------
  /*! タスク処理種別
  */
  //-----------------------------------------------------------------------------------------------
  private enum TASK_TYPE
  {
    /// <summary>
    /// There is no initialization category. Every category runs each frame from index 0.
    /// </summary>
    STATE = 0, //!< 基本挙動
    DELETE_CHECK, //!< 削除チェック
    MAX_NUM
  };


  //-----------------------------------------------------------------------------------------------
  /*! 影オブジェクト
  *  影の行う位置補間用データ
  */
  //-----------------------------------------------------------------------------------------------
  private class ShadowObject
  {
    /// <summary>
    /// Ground shadow moved alongside the bullet. It is null until CreateShadow is called and is
    /// reset to a fresh object on ResetGameUnit.
    /// </summary>
    public GameObject shadow = null; //!< 影ゲームオブジェクト
    /// <summary>
    /// The shadow uses its own ground-level start and end points, which are separate from the
    /// bullet's path but share the same interpolation ratio.
    /// </summary>
    public Vector3 startPos = Vector3.zero; //!< 開始地点
    public Vector3 targetPos = Vector3.zero; //!< 目標地点
  }

  //-----------------------------------------------------------------------------------------------
  /*! プレハブデータ
  */
  //-----------------------------------------------------------------------------------------------
  private class PrefabData
  {
    public GameObject prefabHitEffect = null;  //!< 当たり爆発エフェクト
    public GameObject prefabShadow = null;  //!< 影
  }

  /// <summary>
  /// Damage area under the pivot's "[DamageArea]" child. It is kept disabled until the explosion.
  /// </summary>
  DamageCollision m_effectDamage = null; /*!< 爆発エフェクトの判定 */
  UnitEffect m_explotionEffect = null; /*!< 到達時爆発エフェクトの制御処理 */
  /// <summary>
  /// Object of the TriggerCollision child. Its position is where the explosion spawns by default.
  /// </summary>
  GameObject m_effectPoint = null; /*!< エフェクト再生地点 */

  PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");
  TaskManager m_taskManager = new TaskManager(10, 50);

  PrefabData m_prefabData = new PrefabData();
  /// <summary>
  /// Start and target of the move, both captured by Sniping. The move interpolates between them.
  /// </summary>
  Vector3 m_startPos = Vector3.zero; //!< 開始地点
  Vector3 m_targetPos = Vector3.zero; //!< 目標地点
  ShadowObject m_shadow = new ShadowObject(); //!< 影

  //-----------------------------------------------------------------------------------------------
  /*! コンストラクタ
  */
  //-----------------------------------------------------------------------------------------------
  public ExplosionBullet3D()
  {
  }
  
  //-----------------------------------------------------------------------------------------------
  //! 起動
  //-----------------------------------------------------------------------------------------------
  protected override void Awake()
  {
    // The base setup runs first, because the pivot and collision objects are looked up from it.
    base.Awake();

    GameObject pivotObj = GetUnitPivotObject();
    if (null != pivotObj) {
      Transform damageArea = pivotObj.transform.FindChild("[DamageArea]");
      if (null != damageArea) {
        GameObject damageAreaObj = damageArea.gameObject;
        m_effectDamage = damageAreaObj.GetComponentInChildren<DamageCollision>();
        // The explosion's area hit is off while the bullet is travelling.
        m_effectDamage.SetCollisionEnable(false);
      }
    }

    // 到達時判定
    m_effectDamage.SetCollisionEnable(false);

    GameObject colObj = GetUnitCollisionObject();
    TriggerCollision col = colObj.GetComponentInChildren<TriggerCollision>();
    // Holds the trigger child's object rather than a copied position, so the blast uses wherever
    // that child is at the moment of explosion.
    m_effectPoint = col.gameObject;

    ResourceManager resManager = ContraGameEngine.GetInstance().GetResourceManager();
    // Prefabs are loaded here rather than in a task. This calls ContraGameEngine.GetInstance()
    // immediately, so the instance has to be available when the component wakes.
    m_prefabData.prefabHitEffect = resManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust02")) as GameObject;
    m_prefabData.prefabShadow = resManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "enemy_attack_shadow_1")) as GameObject;
  } // void Awake()

  //-----------------------------------------------------------------------------------------------
  //! フレーム前処理
  //-----------------------------------------------------------------------------------------------
  protected override void Update()
  {
    // There is no pause check here. The move and the deletion check advance every frame, with
    // STATE running before DELETE_CHECK.
    for (int i = 0, end = (int)TASK_TYPE.MAX_NUM; i < end; ++i) {
      m_taskManager.Execute(i); // タスクマネージャ実行
    }
  } // void Update()

  //-----------------------------------------------------------------------------------------------
  //! 破棄
  //-----------------------------------------------------------------------------------------------
  protected override void OnDestroy()
  {
    base.OnDestroy();
    //影の削除
    Destroy( m_shadow.shadow );
  } // void OnDestroy()

  //-----------------------------------------------------------------------------------------------
  //! ゲームゲームユニットを再開始
  //-----------------------------------------------------------------------------------------------
  public override void ResetGameUnit()
  {
    m_startPos = Vector3.zero;
    m_targetPos = Vector3.zero;
    // Replacing the shadow data drops the reference to the old shadow, so CreateShadow can create
    // a new one for the next shot.
    m_shadow = new ShadowObject();
    m_effectDamage.SetCollisionEnable(false);
    // A new task manager throws away any move, explosion or wait task left over from the previous
    // shot.
    m_taskManager = new TaskManager(10, 50);
    base.ResetGameUnit();
  } // void ResetGameUnit()

  //-----------------------------------------------------------------------------------------------
  //! ゲームオブジェクトを削除
  //-----------------------------------------------------------------------------------------------
  public override void DestroyUnitGameObject()
  {
    //影のプレハブを削除
    if (m_shadow.shadow != null) {
      // The shadow goes back to the pool before the bullet, so that it does not outlive the bullet
      // it follows.
      PrefabPool.DestroyReuse( m_shadow.shadow );
    }

    //ゲームオブジェクトを削除
    PrefabPool.DestroyReuse( gameObject );
    // Clearing the tasks stops the pooled instance from running move or wait logic after it has
    // been returned.
    m_taskManager.RemoveAll();
  } // void DestroyUnitGameObject()

  //-----------------------------------------------------------------------------------------------
  //! 射撃
  //-----------------------------------------------------------------------------------------------
  public override void Sniping( Vector3 pos )
  {
    // Flight starts from the current position, so the bullet must be placed before this is called.
    m_startPos = transform.position;
    m_targetPos = pos;

    // 方向から現在の弾の回転を決める
    Vector3 vec = Math2D.Normalized(m_targetPos - m_startPos);
    // The sprite is rotated to face the target along the z axis.
    transform.rotation = Quaternion.AngleAxis( Math2D.GetAngle(vec), Vector3.forward );

    // 実体判定の消去
    m_damage.GetComponent<Collider2D>().enabled = false;
    
    // 移動タスクを付与
    m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_Move));

    // サウンドの再生    
    SoundEngine soundEngine = ContraGameEngine.GetInstance().GetSoundEngine();
    soundEngine.Play( m_soundData.fire, 0.0f );

    // 消滅チェックタスクを付与
    m_taskManager.Add((int)TASK_TYPE.DELETE_CHECK, new TaskManager.Task(StateTask_DeleteCheck));
  } // void Sniping(Vector3 pos)

  //-----------------------------------------------------------------------------------------------
  //! 影画像の作成
  //-----------------------------------------------------------------------------------------------
  public void CreateShadow( Vector3 startGroundPos, Vector3 targetGroundPos )
  {
    // Only one shadow per shot is made. Further calls do nothing until ResetGameUnit clears the
    // shadow data.
    if (m_shadow.shadow != null) {
      return;
    }
    // The shadow starts at its ground start point. StateTask_Move moves it from then on, but only
    // while the move task is still running.
    m_shadow.shadow = Instantiate2D( m_prefabData.prefabShadow, startGroundPos );
    m_shadow.startPos = startGroundPos;
    m_shadow.targetPos = targetGroundPos;
  } // void CreateShadow()

  //-----------------------------------------------------------------------------------------------
  //! 基本挙動・移動
  //-----------------------------------------------------------------------------------------------
  bool StateTask_Move( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam)
  {
    // 基本挙動を線形補完率で移動させる
    float lerpRatio = fExecSec / GetStatus().speed;
    UpdatePositionRatioZ3D( lerpRatio );

    // 実体判定の位置を更新
    m_damage.UpdatePositionRatioZ3D( lerpRatio );

    // ゴール地点まで移動完了したら止める
    if( 1.0f <= lerpRatio ) {

      // Snaps to the exact target, so a frame that overshoots a ratio of 1 does not leave the
      // bullet past the goal.
      transform.position = m_targetPos;

      // 爆発タスクを付与
      m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_Explosion));
      // Returning true ends the move. The explosion, queued in the same category, takes over
      // STATE.
      return true;
    }

    // 移動中の位置を決める
    Vector3 vec = m_targetPos - m_startPos;
    // Linear interpolation. With a start of (0,0), a target of (10,4) and a ratio of 0.25, the
    // bullet is at (2.5,1).
    transform.position = m_startPos + vec * lerpRatio;

    //影が作成されている場合は、位置を更新する。
    if( m_shadow.shadow != null ) {
      Vector3 shadowVec = m_shadow.targetPos - m_shadow.startPos;
      // The shadow uses the same ratio on its own ground-level path, so it reaches its target when
      // the bullet reaches its own.
      m_shadow.shadow.transform.position = m_shadow.startPos + shadowVec * lerpRatio;
    }

    // Returning false keeps the move task running next frame.
    return false;
  }  // StateTask_Move()

  //-----------------------------------------------------------------------------------------------
  //! 基本挙動・爆発
  //-----------------------------------------------------------------------------------------------
  bool StateTask_Explosion( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // 爆発したら停止
    Rigidbody2D rigid = GetComponent<Rigidbody2D>();
    // Stops any physics motion, so the explosion stays at the arrival point.
    rigid.velocity = Vector2.zero;


    // 生成時に判定位置とエフェクト位置を設定
    Vector3 pos = m_effectPoint.transform.position;
    if (null != tParam) {
      UnitCollision col = (UnitCollision)tParam;
      // When a collider is passed, the blast sits at the bullet's x on the top edge of that
      // collider's bounds, and the damage area is moved there too.
      pos.Set(transform.position.x, col.GetComponent<Collider2D>().bounds.max.y, transform.position.z);
      m_effectDamage.transform.position = pos;
    }

    // エフェクト生成
    GameObject introEffect = PrefabPool.Instantiate(m_prefabData.prefabHitEffect, pos);
    m_explotionEffect = introEffect.GetComponent<UnitEffect>();
    if (null == m_explotionEffect) {
      // An effect with no UnitEffect is removed at once. StateTask_DamageWait then sees null and
      // removes the bullet on its first run.
      Destroy(introEffect);
    }
    if (null != m_effectDamage) {
      m_effectDamage.SetCollisionEnable(true);
    }

    // 再生時間の4分の1を過ぎたら判定消す
    float lifeTimeRatio = 0.25f;
    // STATE now holds the damage wait, with 0.25 of the effect's play time as the delay before the
    // bullet is removed.
    m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_DamageWait), lifeTimeRatio);


    //影が作成されている場合は、再生後消す
    if( m_shadow.shadow != null ) {
      // The shadow is returned to the pool as the blast starts, but the reference in m_shadow is
      // kept.
      PrefabPool.DestroyReuse( m_shadow.shadow );
    }

    return true;
  } // StateTask_Explosion()

  //-----------------------------------------------------------------------------------------------
  //! 基本挙動・爆発圧まち
  //-----------------------------------------------------------------------------------------------
  bool StateTask_DamageWait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // Ratio passed in by StateTask_Explosion.
    float lifeTimeRatio = (float)tParam;
    if( null == m_explotionEffect ) {
      DestroyUnitGameObject();
      return true;
    }
    float time = m_explotionEffect.GetEffectTime();
    
    // 何もしない
    if( Math2D.IsFlaotEqual(time, 0.0f) ) {
      // A zero effect time is treated as not yet available, and the check repeats on the next
      // frame.
      return false;
    }
    
    // 時間がどこまで進んだら実行するか
    if( fExecSec < (time*lifeTimeRatio) ) {
      // Example: with an effect time of 1.6 s and a ratio of 0.25, the bullet and its damage area
      // stay until this task has run for 0.4 s.
      return false;
    }

    DestroyUnitGameObject();
    return true;
  } // StateTask_DamageWait()

  //-----------------------------------------------------------------------------------------------
  //! 削除チェック
  //-----------------------------------------------------------------------------------------------
  bool StateTask_DeleteCheck( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    ContraGameEngine ins = ContraGameEngine.GetInstance();
    if (null == ins) {
      // No engine instance means there is no camera. The task stays queued and checks again next
      // frame.
      return false;;
    }
    
    Camera gameCamera = ins.GetGameCamera();
    
    // 少し外に出たら消す
    Vector3 viewPos = gameCamera.WorldToViewportPoint( transform.position );
    // The bullet is removed once any viewport coordinate leaves the range widened by
    // m_deleteScreenOutDistance on each side. For example, a margin of 0.2 gives the range -0.2 to
    // 1.2.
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
} // class ExplosionBullet3D : public Bullet
}
