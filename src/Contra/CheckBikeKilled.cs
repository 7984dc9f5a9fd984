/*
 * Watches the objects spawned by the owning enemy pop event for one carrying a SpeederBike, and
 * finishes that pop event m_finishTime seconds after the bike is dead and is the only object left
 * in the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Contra {
  public class CheckBikeKilled : UnitEventAttribute
  {
    public float m_finishTime =2f;
    /// <summary>
    /// Spawned objects already found to have no SpeederBike, so they are not searched again on
    /// every frame.
    /// </summary>
    private HashSet<GameObject> m_filter = new HashSet<GameObject>();
    private EnemyPopEventBase m_popEvent;
    private SpeederBike m_bike;
    private bool m_isBikeKilled;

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
      if (m_popEvent == null)
	return;

      if (m_isBikeKilled) {

	// m_finishTime is counted down in place, so after the kill it holds the remaining delay rather
	// than the configured one.
	m_finishTime -= Time.deltaTime;
	if (m_finishTime < 0) {
	  m_popEvent.FinishEvent();
	  m_popEvent = null;
	}
	return;
      }

      // 追加されていくゲームオブジェクトから SpeederBike を探す
      List<GameObject> list = m_popEvent.GetGameObjectList();
      if (list == null)
	return;

      if (m_bike != null) {
	// Death counts only once the list holds exactly one entry.
	if (list.Count == 1 && m_bike.IsDead()) {
	  m_isBikeKilled = true;
	}
	return;
      }

      foreach (GameObject obj in list) {
	if (obj == null) {
	  continue;
	}

	if (m_filter.Contains(obj) == true) {
	  continue;
	}

	SpeederBike bike = obj.GetComponentInChildren<SpeederBike>();
	if (bike == null) {
	  m_filter.Add(obj);
	} else {
	  m_bike = bike;
	}
      }
    }
  }
}
