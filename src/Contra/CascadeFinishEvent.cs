/*
 * When this event finishes, finishes every non-null pop event in m_targetEvents too, calling Bomb
 * on each first when m_bomb is set.
 */
using UnityEngine;

namespace Contra {
  public class CascadeFinishEvent : UnitEventAttribute {
    public EnemyPopEventBase[] m_targetEvents = {};
    public bool m_bomb = true;

      
    override public void OnEventFinish()
    {
      foreach (EnemyPopEventBase popEvent in m_targetEvents) {
	if (popEvent != null) {
	  if (m_bomb) {
	    popEvent.Bomb();
	  }
	  popEvent.FinishEvent();
	}
      }
    }
  }
} // end of namespace Contra
