/*
 * Holds an event back until no relevant enemy remains on screen. CheckStart first destroys the
 * m_cleanups objects, once, and then fires only when CheckEnemies reports zero survivors.
 * CheckEnemies reads the move direction from the main object's EnemyPopEventBase. It destroys
 * enemies past the optional borders or off screen outside the kept direction, and counts the rest
 * that still overlap the camera. With no EnemyPopEventBase, common work or enemy list, the count
 * is zero and the trigger fires.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Contra {
/*
##
## 残っている敵が生き残っていたらトリガーしない
##
*/
public class WaitCleanupTrigger : UnitEventAttribute
{
	// 攻撃対象から除外する敵を、消滅の際の基準となる境界線を指定 インスペクター
	public float m_verticalBorder   = 0.0f;
	public float m_horizontalBorder = 0.0f;
	
	// 攻撃対象から除外する敵を、特定の固有名で指定
	public GameObject[] m_cleanups = new GameObject[0];
	
	// 攻撃対象から除外する敵を、特定の固有名で指定（ m_cleanups と同じ扱い ）
	public GameObject[] m_excludes = new GameObject[0];
	
	// 死んだ奴は対象外
	public bool m_isAvoidDied = false;

    public override bool CheckStart()
    {
		// Setting the array to null after destroying its objects makes this cleanup run only on
		// the first call.
		if (null != m_cleanups && 0 < m_cleanups.Length) {
			foreach (var cleanup in m_cleanups) {
				Object.Destroy(cleanup);
			}
			m_cleanups = null;
		}
		
		int surviver = CheckEnemies();
		if (0 < surviver) return false;
		
        return true;
    }
	
    // (int) : 避けなければならないキャラクターの数
    private int CheckEnemies()
    {
        var enemyPopper = GetUnitMainObject().GetComponent<EnemyPopEventBase>();
        if (null == enemyPopper) return 0;
                    
        var common = ContraGameEngine.GetCommonWork();
        if (null == common) return 0;
                        
        var enemies = common.UnitContainer.GetTypeList(ContraType.UNIT_TYPE.ENEMY);
        if (null == enemies) return 0;
        if (enemies.Count <= 0) return 0;
        
        var cameraRect = GetGameCameraRect();
        int survieving = 0;
        foreach (var col in enemies) {
            // Inactive and paused enemies are never counted or culled.
            if (!col.gameObject.activeInHierarchy) continue;
            if (col.IsPause()) continue;
                
            if (col is Enemy) {
                Enemy enemy = col as Enemy;
                if (m_isAvoidDied && enemy.IsDead()) continue;
            }
                
            // 除外タイプ
            
            if (col is Fence) continue;

            
			// 消去の基準を超えたら自動抹殺
			
			if (0 != m_verticalBorder) {
				// A border of 0 turns the check off, so a border at exactly 0 cannot be used. For
				// Left, enemies with x greater than the vertical border are destroyed; for Right,
				// those with x less than it.
				if (DirectionalUnitEventBase.MoveDirection.Left == enemyPopper.m_moveDirection) {
					if (col.transform.position.x > m_verticalBorder) {
						Object.Destroy(col.gameObject);
						continue;
					}
				}
				if (DirectionalUnitEventBase.MoveDirection.Right == enemyPopper.m_moveDirection) {
					if (col.transform.position.x < m_verticalBorder) {
						Object.Destroy(col.gameObject);
						continue;
					}
				}
			}
			if (0 != m_horizontalBorder) {
				// The horizontal border works the same way: Up destroys enemies below it, and Down
				// destroys those above it.
				if (DirectionalUnitEventBase.MoveDirection.Up == enemyPopper.m_moveDirection) {
					if (col.transform.position.y < m_horizontalBorder) {
						Object.Destroy(col.gameObject);
						continue;
					}
				}
				if (DirectionalUnitEventBase.MoveDirection.Down == enemyPopper.m_moveDirection) {
					if (col.transform.position.y > m_horizontalBorder) {
						Object.Destroy(col.gameObject);
						continue;
					}
				}
			}


            // はみ出しているかで画面外チェック
            
            Rect bound           = GetUnitGraphics2DBounds(col);

			// 画面外消去 ( スタートしてイベント最後のユニットはいなかったことになる )

            switch (enemyPopper.m_moveDirection) {
				// For Left, an enemy lying wholly left of the view is kept. Any other enemy that
				// lies wholly above, below or right of the view is destroyed. Right mirrors this.
				case DirectionalUnitEventBase.MoveDirection.Left:
                    if (cameraRect.min.x < bound.max.x) {
                        if (cameraRect.max.y < bound.min.y || 
                            cameraRect.min.y > bound.max.y || 
                            cameraRect.max.x < bound.min.x)
                        {
							Object.Destroy(col.gameObject);
							continue;
						}
                    }
                    break;
                case DirectionalUnitEventBase.MoveDirection.Right:
                    if (cameraRect.max.x > bound.min.x) {
                        if (cameraRect.max.y < bound.min.y || 
                            cameraRect.min.y > bound.max.y || 
                            cameraRect.min.x > bound.max.x) 
                        {
							Object.Destroy(col.gameObject);
							continue;
						}
                    }
                    break;

                case DirectionalUnitEventBase.MoveDirection.Up:
                    // Up and Down work differently: to be destroyed, the enemy must lie wholly
                    // above (Up) or below (Down) the view and also wholly to its left or right.
                    if (cameraRect.max.y < bound.min.y) {
                        if (cameraRect.max.x < bound.min.x || 
                            cameraRect.min.x > bound.max.x || 
                            cameraRect.min.y > bound.max.y)
                        {
                            Object.Destroy(col.gameObject);
							continue;
						}
                    }
                    break;
                    
                case DirectionalUnitEventBase.MoveDirection.Down:
                    if (cameraRect.min.y > bound.max.y) {
                        if (cameraRect.max.x < bound.min.x || 
                            cameraRect.min.x > bound.max.x || 
                            cameraRect.max.y < bound.min.y)
                        {
							Object.Destroy(col.gameObject);
							continue;
						}
                    }
                    break;
            }

            // Exclusion is checked after culling. Excluded enemies can still be destroyed by the
            // border or screen tests, but they are never counted.
            bool isExclude = System.Array.IndexOf(m_excludes, col.gameObject) < 0 ? false : true;
            if (isExclude) continue;            
                
	        // Enemies entirely outside the camera are kept but not counted; only enemies
	        // overlapping the view block the trigger.
	        if (bound.min.x > cameraRect.max.x || 
	            bound.max.x < cameraRect.min.x ||
	            bound.min.y > cameraRect.max.y || 
	            bound.max.y < cameraRect.min.y )
            {
                continue;
            }
            
            survieving++;
        }
        
        return survieving;
    }

}
} // namespace Contra
