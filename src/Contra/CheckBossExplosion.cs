/*
 * Each update scans the owning pop event's boss list for ATST bosses and, as soon as one has
 * started exploding, starts the UnitEvent on m_otherEventObject.
 */
using UnityEngine;

namespace Contra {
  public class CheckBossExplosion : UnitEventAttribute
  {
    public GameObject m_otherEventObject;
    private EnemyPopEventBase m_popEvent;
    private bool m_isInvoked;

    public override void OnEventStarted()
    {
      UnitEvent evt = GetUnitEvent();
      if (evt == null)
	return;

      EnemyPopEventBase popEvent = (EnemyPopEventBase)evt;
      if (popEvent == null)
	return;

      m_popEvent = popEvent;
    }

    public override void OnEventUpdate()
    {
      if (m_isInvoked || m_popEvent == null)
	return;

      foreach(Enemy enemy in m_popEvent.GetBossList()) {
	ATST boss = enemy as ATST;
	if (boss == null) {
	  continue;
	}

	if (boss.IsExplosionStarted() == true) {
	  if (m_otherEventObject) {
	    UnitEvent otherEvent = m_otherEventObject.GetComponent<UnitEvent>();
	    if (otherEvent != null) {
	      otherEvent.StartEvent();
	    }
	    // Clearing the reference keeps the follow-up event from being started again on later
	    // frames.
	    m_otherEventObject = null;
	  }
	}
      }
    }
  }
}
