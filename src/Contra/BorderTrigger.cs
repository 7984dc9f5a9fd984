/*
 * Reports whether the game camera has reached this event's border, taking the border position and
 * move direction from the DirectionalUnitEventBase on the unit's main object. It applies the same
 * optional m_activeLength band test on the cross axis, then requires the camera centre itself, not
 * a player, to be within m_activeDistance of the border on the movement axis and on the side the
 * direction sets. Nothing is latched, so each poll is judged afresh.
 */
using UnityEngine;


namespace Contra {
  public class BorderTrigger : UnitEventAttribute {
    public float m_activeDistance = 0.5f;
    public float m_activeLength;

    public override bool CheckStart()
    {
      DirectionalUnitEventBase dir = GetUnitMainObject().GetComponent<DirectionalUnitEventBase>();

      float centerX = dir.transform.position.x;
      float centerY = dir.transform.position.y;
      Rect camRect = GetGameCameraRect();

      // 更にカメラ位置による選択
      if (m_activeLength != 0.0f) {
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

      // カメラとの位置による判定
      float distance = 0.0f;
      bool isActive = false;
      // Left and Down accept a centre at or before the border coordinate, Right and Up one
      // strictly past it; e.g. Right, border 10, centre 10.3 gives distance -0.3, inside 0.5 and
      // negative, so active.
      switch (dir.m_moveDirection) {
      case DirectionalUnitEventBase.MoveDirection.Left: {
	  distance = centerX - camRect.center.x;
	  isActive = (Mathf.Abs(distance) < m_activeDistance) && distance >= 0;
	}
	break;
      case DirectionalUnitEventBase.MoveDirection.Right: {
	  distance = centerX - camRect.center.x;
	  isActive = (Mathf.Abs(distance) < m_activeDistance) && distance < 0;
	}
	break;
      case DirectionalUnitEventBase.MoveDirection.Up:{
	  distance = centerY - camRect.center.y;
	  isActive = (Mathf.Abs(distance) < m_activeDistance) && distance < 0;
	}
	break;
      case DirectionalUnitEventBase.MoveDirection.Down:{
	  distance = centerY - camRect.center.y;
	  isActive = (Mathf.Abs(distance) < m_activeDistance) && distance >= 0;
	}
	break;
      }

      return isActive;
    }
  }
}
