/*
 * Keeps the player inside a horizontal band and gives that band a floor. Awake builds a separate
 * ground unit whose box collider forms a thin strip just below the area's rectangle, with shadows
 * turned on. A task queued in the only category runs every frame and pushes the player's x back
 * inside the area's bounds. It does this only when a player exists and this area's scene block is
 * the current one. SetPlayerPositionFilterEnable adds or removes that task, so the clamp can be
 * switched off and on again without being queued twice.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
//-------------------------------------------------------------------------------------------------
/*! プレイヤーの壁エリア
*/
//-------------------------------------------------------------------------------------------------
public class Player3DArea : Area
{
  //-----------------------------------------------------------------------------------------------
  /*! システム処理種別
  */
  //-----------------------------------------------------------------------------------------------
  private enum TASK_TYPE
  {
    SYSTEM = 0,  //!< システム処理
    MAX_NUM
  };

  /// <summary>
  /// Ground unit created in Awake and placed under this object's parent, so it is not a child of
  /// the area itself.
  /// </summary>
  Ground m_ground = null;                     /*!< 地面 */
  TaskManager m_taskManager = new TaskManager( 10, 50 );

  //-----------------------------------------------------------------------------------------------
  /*! コンストラクタ
  */
  //-----------------------------------------------------------------------------------------------
  public Player3DArea()
  {
  }

  //-----------------------------------------------------------------------------------------------
  /*! 起動処理
  */
  //-----------------------------------------------------------------------------------------------
  protected override void Awake()
  {
    base.Awake();
    
    // The base z is zeroed after the base setup runs.
    m_basePositionZ = 0.0f;
    
    m_ground = GameUnit.CreateEmptyGameUnit<Ground>(
      "Player3DAreaGround",
      gameObject.transform.parent
      );
    // If the ground unit cannot be created, the floor and the clamp task are skipped and
    // InitializeFinished is not called.
    if (m_ground == null) {
      return;
    }
    GameObject groundMainObj = m_ground.GetUnitCollisionObject();
    
    // 当たり判定付きの物体を生成
    GameObject subColObj = new GameObject("collision");
    subColObj.transform.parent = groundMainObj.transform;
    // The box collider is added to a new object with no sprite, so it takes a unit size. The
    // transform scale below sets its final size.
    subColObj.AddComponent<BoxCollider2D>();
    GroundCollision col = subColObj.AddComponent<GroundCollision>();
    col.SetShadowEnable( true ); // 影有効
    
    Rect areaRect = GetAreaRect();

    // 当たり判定が地面に来る位置、スケール
    float yScale = areaRect.size.y / 10.0f;
    subColObj.transform.localScale = new Vector3( areaRect.size.x, yScale, 0.0f );
    // The strip is centred half its thickness below the area's bottom edge, so its top edge lines
    // up with yMin. For example, with yMin 0 and a thickness of 1, the centre is at y -0.5.
    subColObj.transform.position = new Vector3( areaRect.center.x, areaRect.yMin-yScale/2.0f );

    // The clamp starts enabled as soon as the area wakes.
    m_taskManager.Add( (int)TASK_TYPE.SYSTEM, new TaskManager.Task(Task_PlayerPositionFilterUpdate) );

    InitializeFinished();
  }

  //-----------------------------------------------------------------------------------------------
  //! フレーム前処理
  //-----------------------------------------------------------------------------------------------
  protected override void Update()
  {
    base.Update();
    // The base update runs first, and the clamp task then runs every frame with no pause check.
    for( int i = 0, end = (int)TASK_TYPE.MAX_NUM; i < end; ++i ) {
      m_taskManager.Execute( i ); // タスクマネージャ実行
    }
  }
  
  //-----------------------------------------------------------------------------------------------
  //! プレイヤー位置の再調整監視を有効にする
  //-----------------------------------------------------------------------------------------------
  public void SetPlayerPositionFilterEnable( bool enable )
  {
    if( enable ) {
      // 監視を有効にする

      // すでに監視処理がある場合はスキップ
      if( true == m_taskManager.IsEmpty( (int)TASK_TYPE.SYSTEM ) ) {
        m_taskManager.Add( (int)TASK_TYPE.SYSTEM, new TaskManager.Task(Task_PlayerPositionFilterUpdate) );
      }
      return;
    }
    
    // 無効にする
    m_taskManager.RemoveCategory( (int)TASK_TYPE.SYSTEM );
    
    return;
  }

  //-----------------------------------------------------------------------------------------------
  //! プレイヤー位置の再調整タスク
  //-----------------------------------------------------------------------------------------------
  bool Task_PlayerPositionFilterUpdate( TaskManager.ID tThis, int nExecNum, float fExecSec, object tParam )
  {
    Player player = ContraGameEngine.GetCommonWork().Player;
    if (player == null) {
      // Returning false here and at the end keeps the task queued, so it keeps checking every
      // frame.
      return false; // プレイヤーがいない
    }
    
    LevelPlayer levelPlayer = ContraGameEngine.GetInstance().GetGameLevelFlow().GetLevelPlayer();
    var currentSceneBlock = levelPlayer.GetCurrentSceneBlock();
    // Uses the first SceneBlock found among this object and its parents. If none is found, the
    // clamp applies in every scene block.
    var mySceneBlock = GetComponentInParent<SceneBlock>(); // 先頭の親しか見れない

    if( (null != mySceneBlock)
    &&  (currentSceneBlock != mySceneBlock) ) {
      // The clamp runs only while the level's current block is this area's block.
      return false; // 自分のブロックが使用中ではない
    }
    
    Rect playerRect = player.GetUnitCollisionWorldBounds();
    Rect thisRect = GetUnitCollisionWorldBounds();


    // 右今はみ出た分、位置を調整
    float rightDiff = playerRect.xMax - thisRect.xMax;
    // Example: if the player's right edge is at 12 and the area's is at 10, the player moves left
    // by 2.
    if( 0.0f < rightDiff ) {
      Vector3 pos = player.transform.position;
      player.transform.position = new Vector3( pos.x - rightDiff, pos.y, pos.z );
    }

    // 左今はみ出た分、位置を調整
    float leftDiff = playerRect.xMin - thisRect.xMin;
    // A negative difference means the player's left edge is past the area's, so subtracting it
    // moves the player right by that amount.
    if( leftDiff < 0.0f ) {
      Vector3 pos = player.transform.position;
      player.transform.position = new Vector3( pos.x - leftDiff, pos.y, pos.z );
    }

    return false;
  }
}
}
