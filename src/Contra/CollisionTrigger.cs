/*
 * Latches true the first time any 2D trigger contact on this object comes from a collider whose
 * object has a BodyCollision, and reports that latch as the start condition.
 */
using UnityEngine;

namespace Contra {
  public class CollisionTrigger : UnitEventAttribute {
    private bool m_isTrigged;

    override public bool CheckStart()
    {
      return m_isTrigged;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
      UpdateTriggerState(col);
    }

    void OnTriggerStay2D(Collider2D col)
    {
      UpdateTriggerState(col);
    }

    void OnTriggerExit2D(Collider2D col)
    {
      UpdateTriggerState(col);
    }

    void UpdateTriggerState(Collider2D col)
    {
      // Once latched, later contacts skip the component lookup.
      if (m_isTrigged) {
	return;
      }

      UnitCollision unitCollision = col.GetComponent<Collider2D>().gameObject.GetComponent<UnitCollision>();
      if (unitCollision is BodyCollision) {
	m_isTrigged = true;
      }
    }
  }
} // end of namespace Contra
