using UnityEngine;

namespace Contra {
  /// <summary>
  /// Latches true the first time this object's position falls inside the game camera rect.
  /// </summary>
  public class DisplayedTrigger : UnitEventAttribute {
    private bool m_isTrigged;

    public DisplayedTrigger()
    {
    }

    override protected void Update()
    {
      base.Update();

      if (m_isTrigged) {
	return;
      }

      // Tests this object's own position.
      m_isTrigged = GetGameCameraRect().Contains(transform.position);
    }

    override public bool CheckStart()
    {
      return m_isTrigged;
    }
  }
}
