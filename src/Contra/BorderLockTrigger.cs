/*
 * Decides on each CheckStart poll whether to lock the level camera at this event's border, and
 * releases the lock when the event finishes. The DirectionalUnitEventBase on the unit's main
 * object gives the border position, and its move direction picks the axis: Left and Right use X
 * and a horizontal lock, Up and Down use Y and a vertical lock. A poll nudges the camera toward
 * the border when it is within m_adjustDistance, rejects the poll if the camera centre is outside
 * the m_activeLength band, then locks once the player is within m_activeDistance and the camera is
 * on the expected side.
 */
using UnityEngine;


namespace Contra {
  public class BorderLockTrigger : UnitEventAttribute {
    public float m_adjustSpeed = 1.0f;
    /// <summary>
    /// Half-width of the band around the border in which the camera is nudged toward it; zero or
    /// less turns nudging off.
    /// </summary>
    public float m_adjustDistance;
    public float m_activeDistance = 0.5f;
    /// <summary>
    /// Signed extent of the cross-axis band the camera centre must lie in, measured from the border
    /// position; zero turns the check off, and a negative value extends the band the other way.
    /// </summary>
    public float m_activeLength;
    public float m_lockLength;
    public float m_lockOther;

    private bool m_isLockH;
    private bool m_isLockV;
    /// <summary>
    /// Only ever set to true, so once a lock is applied the trigger keeps reporting started.
    /// </summary>
    private bool m_isLocking;

    public override bool CheckStart()
    {
      // After a lock, later polls skip every check and add no further camera adjustment.
      if (m_isLocking) {
	return true;
      }

      LORBERIA.LevelPlayer levelPlayer = GetLevelPlayer();
      Camera gameCamera = GetGameCamera();
      DirectionalUnitEventBase dir = GetUnitMainObject().GetComponent<DirectionalUnitEventBase>();

      float centerX = dir.transform.position.x;
      float centerY = dir.transform.position.y;
      Rect camRect = GetGameCameraRect();

      // カメラ位置の調整
      if (m_adjustDistance > 0.0f) {
	switch (dir.m_moveDirection) {
	case DirectionalUnitEventBase.MoveDirection.Left:
	case DirectionalUnitEventBase.MoveDirection.Right: {
	    float minX = centerX - m_adjustDistance;
	    float maxX = centerX + m_adjustDistance;

	    // Camera centre left of the border but within range is pushed right; e.g. border 10 and
	    // distance 2 give a +m_adjustSpeed X adjustment for a centre at 9 and none for a centre at
	    // 7. The adjustment is added again on every poll while this holds.
	    if (camRect.center.x >= minX) {
	      if (camRect.center.x < centerX) {
		levelPlayer.AddCameraAdjustment(gameCamera, this.gameObject, new Vector3(m_adjustSpeed, 0.0f, 0.0f));
	      }
	    }

	    // Mirror case: a centre right of the border within range is pushed left, and a centre
	    // exactly on the border gets neither.
	    if (camRect.center.x <= maxX) {
	      if (camRect.center.x > centerX) {
		levelPlayer.AddCameraAdjustment(gameCamera, this.gameObject, new Vector3(-m_adjustSpeed, 0.0f, 0.0f));
	      }
	    }
	  }
	  break;
	case DirectionalUnitEventBase.MoveDirection.Up:
	case DirectionalUnitEventBase.MoveDirection.Down: {
	    float minY = centerY - m_adjustDistance;
	    float maxY = centerY + m_adjustDistance;

	    if (camRect.center.y >= minY) {
	      if (camRect.center.y < centerY) {
		levelPlayer.AddCameraAdjustment(gameCamera, this.gameObject, new Vector3(0.0f, m_adjustSpeed, 0.0f));
	      }
	    }

	    if (camRect.center.y <= maxY) {
	      if (camRect.center.y > centerY) {
		levelPlayer.AddCameraAdjustment(gameCamera, this.gameObject, new Vector3(0.0f, -m_adjustSpeed, 0.0f));
	      }
	    }
	  }
	  break;
	}
      }

      // 更にカメラ位置による選択
      if (m_activeLength != 0.0f) {
	// Rejects the poll when the camera centre's cross-axis coordinate lies outside the span from
	// the border to border plus m_activeLength, ordered with Min and Max; e.g. centerY 5 and
	// length -3 give the band 2 to 5.
	switch (dir.m_moveDirection) {
	case DirectionalUnitEventBase.MoveDirection.Left:
	case DirectionalUnitEventBase.MoveDirection.Right: {
	    float minY = centerY;
	    float maxY = centerY + m_activeLength;
	    float memberMinY = Mathf.Min(minY, maxY);
	    float memberMaxY = Mathf.Max(minY, maxY);

	    if (camRect.center.y < memberMinY || camRect.center.y > memberMaxY) {
	      return false;
	    }
	  }
	  break;
	case DirectionalUnitEventBase.MoveDirection.Up:
	case DirectionalUnitEventBase.MoveDirection.Down: {
	    float minX = centerX;
	    float maxX = centerX + m_activeLength;
	    float memberMinX = Mathf.Min(minX, maxX);
	    float memberMaxX = Mathf.Max(minX, maxX);

	    if (camRect.center.x < memberMinX || camRect.center.x > memberMaxX) {
	      return false;
	    }
	  }
	  break;
	}
      }

      // プレイヤーとの位置による判定
      Player player = GetPlayer();

      // Without a player the poll fails, after any camera adjustment above has already been
      // issued.
      if (player == null) {
	return false;
      }

      float distance = 0.0f;
      float cameraDistance = 0.0f;

      // Each direction needs the player within m_activeDistance of the border on its axis and the
      // camera centre on a set side: Left and Down need the centre at or before the border
      // coordinate, Right and Up need it strictly past. E.g. Left, border 10, player 9.7, centre
      // 9.5 gives 0.3 < 0.5 and 0.5 >= 0, so a horizontal lock.
      switch (dir.m_moveDirection) {
      case DirectionalUnitEventBase.MoveDirection.Left: {
	  distance = centerX - player.transform.position.x;
	  cameraDistance = centerX - camRect.center.x;
	  m_isLockH = (Mathf.Abs(distance) < m_activeDistance) && cameraDistance >= 0;
	}
	break;
      case DirectionalUnitEventBase.MoveDirection.Right: {
	  distance = centerX - player.transform.position.x;
	  cameraDistance = centerX - camRect.center.x;
	  m_isLockH = (Mathf.Abs(distance) < m_activeDistance) && cameraDistance < 0;
	}
	break;
      case DirectionalUnitEventBase.MoveDirection.Up:{
	  distance = centerY - player.transform.position.y;
	  cameraDistance = centerY - camRect.center.y;
	  m_isLockV = (Mathf.Abs(distance) < m_activeDistance) && cameraDistance < 0;
	}
	break;
      case DirectionalUnitEventBase.MoveDirection.Down:{
	  distance = centerY - player.transform.position.y;
	  cameraDistance = centerY - camRect.center.y;
	  m_isLockV = (Mathf.Abs(distance) < m_activeDistance) && cameraDistance >= 0;
	}
	break;
      }

      // Removing this object's camera adjustment ends the nudging that earlier polls added.
      if (m_isLockH) {
	levelPlayer.SetHorizontalLock(centerX, m_lockLength, m_lockOther);
	levelPlayer.RemoveCameraAdjustment(gameCamera, this.gameObject);
	m_isLocking = true;
      }

      if (m_isLockV) {
	levelPlayer.SetVerticalLock(centerY, m_lockLength, m_lockOther);
	levelPlayer.RemoveCameraAdjustment(gameCamera, this.gameObject);
	m_isLocking = true;
      }

      return m_isLocking;
    }

    public override void OnEventFinish()
    {
      LORBERIA.LevelPlayer levelPlayer = GetLevelPlayer();

      // Releases only the axis this trigger locked; the flags themselves are left set.
      if (m_isLockH) {
	levelPlayer.UnsetHorizontalLock();
      }

      if (m_isLockV) {
	levelPlayer.UnsetVerticalLock();
      }
    }
  }
}
