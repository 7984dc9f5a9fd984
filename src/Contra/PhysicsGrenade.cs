/*
 * Drives a grenade that is thrown under physics and explodes a set time after it comes to rest on
 * the ground. Awake queues an initialization task. Update holds the other categories until that
 * task has found the animator and the damage area and hidden the damage area. SetupComponent turns
 * off the grenade's collisions with the player, the enemies and the items. A foot contact with the
 * ground at zero vertical speed queues a countdown of m_warningTime seconds. The countdown starts
 * the blink animation and then queues the explosion, which shows the damage area, hides the
 * graphics and chains a wait before the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LORBERIA;

namespace Contra
{

//-------------------------------------------------------------------------------------------------
/*! 弾 手榴弾 用処理（物理演算）
  *  何かに当たるまで放物線軌道を描き、地面に当たったら・一定時間で起爆する物
*/
//-------------------------------------------------------------------------------------------------
public class PhysicsGrenade : Bullet
{

  //-----------------------------------------------------------------------------------------------
  /*! タスク処理種別
  */
  //-----------------------------------------------------------------------------------------------
  private enum TASK_TYPE
  {
    /// <summary>
    /// INITIALIZE must stay 0, because Update runs it on its own and starts its loop at 1.
    /// </summary>
    INITIALIZE = 0,  //!< 初期化待ち
    STATE,    //!< 状態処理
    FALL_OUT,  //!< 落下
    MAX_NUM
  };

  //-----------------------------------------------------------------------------------------------
  /*! プレハブデータ
  */
  //-----------------------------------------------------------------------------------------------
  private class PrefabData
  {
    public GameObject prefabExplosionEffect = null;  //!< 爆発させるエフェクト
  }

  /// <summary>
  /// The "[DamageArea]" object under the pivot. It is kept inactive until the explosion makes it
  /// active.
  /// </summary>
  GameObject m_pivotDamageArea = null;  /*!< 判定の起点となるオブジェクト */
  /// <summary>
  /// Animator on the 2D graphics object. It plays the warning blink when the countdown starts.
  /// </summary>
  Animator m_animator = null;  /*!< 手榴弾の点滅 */
  UnitEffect m_explotionEffect = null;  /*!< 到達時爆発エフェクトの制御処理 */

  /// <summary>
  /// Delay from landing to detonation, set by SetWarningTime. It stays 0.0 unless that method is
  /// called, and the grenade then explodes on the first countdown frame.
  /// </summary>
  float m_warningTime = 0.0f;  /*!< 注意状態から起爆までの時間 */

  PathFactory m_commonBundlePath = new PathFactory("AssetBundle/Common");
  TaskManager m_taskManager = new TaskManager(10, 50);

  PrefabData m_prefabData = new PrefabData();

  /// <summary>
  /// Normalized throw direction set by Fire.
  /// </summary>
  Vector3 m_vector = Vector3.zero;            /*!< ベクトル */

  //-----------------------------------------------------------------------------------------------
  /*! コンストラクタ
  */
  //-----------------------------------------------------------------------------------------------
  public PhysicsGrenade()
  {
  }

  //-----------------------------------------------------------------------------------------------
  //! 起動
  //-----------------------------------------------------------------------------------------------
  protected override void Awake()
  {
    base.Awake();
    
    ResourceManager resManager = ContraGameEngine.GetInstance().GetResourceManager();
    m_prefabData.prefabExplosionEffect = resManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust01")) as GameObject;

    // 初期化待ち
    m_taskManager.Add( (int)TASK_TYPE.INITIALIZE, new TaskManager.Task(Task_Initialize) );
  }
  
  //-----------------------------------------------------------------------------------------------
  //! フレーム前処理
  //-----------------------------------------------------------------------------------------------
  protected override void Update()
  {
    // The base update runs before the initialization gate, so it is not held back by the wait for
    // initialization or by the pause check.
    base.Update();

    // 初期化終わりまで動作できない
    if (false == m_taskManager.IsEmpty((int)TASK_TYPE.INITIALIZE)) {
      // The other categories are held until the initialization task finishes and its category is
      // empty.
      m_taskManager.Execute((int)TASK_TYPE.INITIALIZE); // タスクマネージャ実行
      return;
    }
    
    // ポーズで動かない
    if (IsPause()) {
      // A pause freezes the task-driven countdown and explosion stages.
      return;
    }

    // 各処理を実行する
    for (int i = 1, end = (int)TASK_TYPE.MAX_NUM; i < end; ++i) {
      // Runs STATE and then FALL_OUT each frame.
      m_taskManager.Execute( i ); // タスクマネージャ実行
    }
  }

  //-----------------------------------------------------------------------------------------------
  //! 射撃
  //-----------------------------------------------------------------------------------------------
  public override void Fire( Vector3 vec , bool fireVisible = true)
  {
    m_vector = Math2D.Normalized( vec );

    // 正規化したベクトルが弾の基本速度
    Rigidbody2D rigid = GetComponent<Rigidbody2D>();
    // Velocity is the unit vector itself, so the initial speed is 1. For example, a direction of
    // (3,4) becomes a velocity of (0.6,0.8).
    rigid.velocity = m_vector;

    // 方向から現在の弾の回転を決める
    transform.rotation = Quaternion.AngleAxis( Math2D.GetAngle(m_vector), Vector3.forward );
  }
  
  //-----------------------------------------------------------------------------------------------
  //! 当たり判定 開始
  //-----------------------------------------------------------------------------------------------
  public override void OnUnitCollisionEnter2D( UnitCollisionData colData )
  {
    // The base collision handling runs first. The checks below only add the grenade's own landing
    // response.
    base.OnUnitCollisionEnter2D(colData);
    
    ContraType.UNIT_TYPE type = GetGameObjectUnitType(colData.hitUnitCol.GetUnitMainObject());
    
    // 地面に当たったら
    if ((colData.myUnitCol is FootCollision) && (type == ContraType.UNIT_TYPE.GROUND) )  {
      // Landing counts only when the grenade's own foot collider touches the ground and its
      // vertical velocity is about zero. A touch while still falling or bouncing does not start
      // the countdown.
      if (Math2D.IsFlaotEqual(GetComponent<Rigidbody2D>().velocity.y,0.0f)) {
        // 注意状態から起爆までの待ち時間へ
        m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_ExplosionWait), m_warningTime );
      }
    }
    return;
  }
  
  //-----------------------------------------------------------------------------------------------
  //! コンポーネントのセットアップ
  //-----------------------------------------------------------------------------------------------
  protected override bool SetupComponent()
  {
    // The base setup runs before collisions with other units are switched off.
    base.SetupComponent();
    
    CommonWork commonWork = ContraGameEngine.GetCommonWork();
    
    // プレイヤーの当たり判定を止める
    Player player = commonWork.Player;
    if (null == player) {
      // Returns false without a player, before any enemy or item collisions are turned off.
      return false;
    }
    // Turns off collision with the player. The same is done below for every enemy and item in the
    // unit container, so the grenade only reacts to ground.
    SetSwitchCollisionEnable(player.gameObject, false, false);
    
    UnitContainer unitContainer = commonWork.UnitContainer;
    
    // エネミーの当たり判定を止める
    IList< GameUnit > enemyList = unitContainer.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
    foreach (GameUnit unit in enemyList) {
      SetSwitchCollisionEnable(unit.gameObject, false, false);
    }

    // アイテムの当たり判定を止める
    IList<GameUnit> itemList = unitContainer.GetTypeList(ContraType.UNIT_TYPE.ITEM);
    foreach (GameUnit unit in itemList) {
      SetSwitchCollisionEnable(unit.gameObject, false, false);
    }
    return true;
  }

  //-----------------------------------------------------------------------------------------------
  /*! 注意状態から起爆までの時間
  */
  //-----------------------------------------------------------------------------------------------
  public void SetWarningTime(float sec)
  {
    // Must be set before landing, because the value is copied into the countdown task when that
    // task is queued.
    m_warningTime = sec;
  }
  
  //-----------------------------------------------------------------------------------------------
  //! 初期姿勢
  //-----------------------------------------------------------------------------------------------
  bool Task_Initialize( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // コンテナ待ち
    if (null == ContraGameEngine.GetInstance()) {
      // Returning false keeps the task queued until the engine instance exists.
      return false;;
    }

    // プレハベ読み込み
    ResourceManager resManager = ContraGameEngine.GetInstance().GetResourceManager();
    m_prefabData.prefabExplosionEffect = resManager.Load(m_commonBundlePath.GetPath("Prefab/Effect", "effect_blust01")) as GameObject;



    GameObject bulletGraphics = GetUnitGraphics2DObject();
    // The animator is taken from the 2D graphics object and can be null. StateTask_ExplosionWait
    // checks for that before playing.
    m_animator = bulletGraphics.GetComponent<Animator>();
      
    GameObject pivotObj = GetUnitPivotObject();
    if( null != pivotObj ) {
      Transform damageArea = pivotObj.transform.FindChild( "[DamageArea]" );
      if( null != damageArea ) {
        GameObject damageAreaObj = damageArea.gameObject;
        m_pivotDamageArea = damageAreaObj;
      }
    }
    // 爆発時判定エリアを消して置く
    m_pivotDamageArea.SetActive( false );

    // 投てき状態開始
    m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_Throw), transform.position );

    return true;
  }

  //-----------------------------------------------------------------------------------------------
  //! 投てき中断
  //-----------------------------------------------------------------------------------------------
  bool StateTask_Throw( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // Always returns false, so it stays queued and does nothing while physics carries the grenade.
    return false;
  }

  //-----------------------------------------------------------------------------------------------
  //! 爆発待機（遅延起爆）
  //-----------------------------------------------------------------------------------------------
  bool StateTask_ExplosionWait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // The delay in seconds, passed from m_warningTime at landing.
    float startTime = (float)tParam;

    // 待機開始時の点滅（手榴弾）
    if ((1 == nExecNum) && (null != m_animator)) { 
      // nExecNum is 1 only on this task's first run, so the blink animation starts once.
      m_animator.Play("enemy_grenade_start");
    }

    // 待機時間を超えていないので処理せず
    if (fExecSec < startTime) {
      // Example: with a warning time of 1.5 s, the task keeps returning false until it has run for
      // 1.5 s.
      return false; 
    }

    // The explosion is queued in STATE and runs on a following pass, and this task returns true to
    // end the countdown.
    m_taskManager.Add((int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_Explosion)); // 爆発
    return true;
  }
  
  //-----------------------------------------------------------------------------------------------
  //! 爆発処理
  //-----------------------------------------------------------------------------------------------
  bool StateTask_Explosion( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    // エフェクト生成
    GameObject IntroEffect = PrefabPool.Instantiate( m_prefabData.prefabExplosionEffect, transform.position);
    m_explotionEffect = IntroEffect.GetComponent<UnitEffect>();
    if( null == m_explotionEffect ){
      // An effect without a UnitEffect is destroyed at once.
      Destroy( IntroEffect );
    }
    
    // 判定出現
    if( null != m_pivotDamageArea ) {
      // Activating the damage area is what makes the explosion deal damage.
      m_pivotDamageArea.SetActive(true);
    }

    // グラフィック非表示
    SetGraphicsEnable( false );

    // 再生時間の4分の1を過ぎたら判定消す
    float DamageStartTime = 0.25f;
    // The 0.25 passed here is a fraction of the effect's play time, not seconds.
    m_taskManager.Add( (int)TASK_TYPE.STATE, new TaskManager.Task(StateTask_DamageWait), DamageStartTime );

    return true;
  }
  
  //-----------------------------------------------------------------------------------------------
  //! 爆発判定待ち
  //-----------------------------------------------------------------------------------------------
  bool StateTask_DamageWait( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    float lifeTimeRatio = (float)tParam;
    // Reads the play time of the effect spawned by StateTask_Explosion.
    float time = m_explotionEffect.GetEffectTime();
    
    // 何もしない
    if( Math2D.IsFlaotEqual(time, 0.0f) ) {
      // A zero play time is treated as not yet known, and the task waits another frame.
      return false;
    }
    
    // 時間がどこまで進んだら実行するか
    if( fExecSec < (time*lifeTimeRatio) ) {
      // Example: an effect time of 2.0 s and a ratio of 0.25 destroy the grenade after 0.5 s.
      return false;
    }
    // The grenade is destroyed outright, not returned to the pool.
    Object.Destroy( gameObject );
    return true;
  }
}
}
