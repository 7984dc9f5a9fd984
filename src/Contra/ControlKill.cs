/*
 * Waits for the owning enemy pop event to report IsBossBomb, then calls ControlKill with
 * m_getScore once on the Enemy under each object in m_enemies.
 */
using UnityEngine;

namespace Contra {
  public class ControlKill : UnitEventAttribute {
    public bool m_getScore;
    public GameObject[] m_enemies = {};
    bool m_isKilled = false;
    private EnemyPopEventBase m_ev;

    override public void OnEventUpdate()
    {
      if (m_isKilled == true) {
	return;
      }

      if (m_ev == null) {
	// The pop event lookup is retried on every update until one is found.
	m_ev = GetEnemyPopEvent();
      }

      if (m_ev == null) {
	return;
      }

      if (m_ev.IsBossBomb == false) {
	return;
      }

      m_isKilled = true;

      if (m_enemies != null && m_enemies.Length > 0) {
	foreach (GameObject obj in m_enemies) {
	  if (obj == null) {
	    continue;
	  }

	  Enemy enemy = obj.GetComponentInChildren<Enemy>();
	  if (enemy == null) {
	    continue;
	  }

	  enemy.ControlKill(m_getScore);
	}
      }

      // Dropping the array after the kill leaves nothing to kill again.
      m_enemies = null;
    }
  }
}
