using UnityEngine;

namespace Contra {
  /// <summary>
  /// Latches true the first time the owning Camera's position falls inside the game camera rect.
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

      // Requires a Camera component on this same object.
      m_isTrigged = GetGameCameraRect().Contains(GetComponent<Camera>().transform.position);
    }

    override public bool CheckStart()
    {
      return m_isTrigged;
    }
  }
}
