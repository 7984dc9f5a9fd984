/*
 * Waits for the owning enemy pop event to have at least one boss, then, once every non-null boss
 * in its list is dead, runs a one-time wrap-up: optionally stopping the game timer and fading out
 * the music, turning off shooting unless auto shoot is allowed, and starting the event on
 * m_otherEventObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Contra {
  public class CheckBossKilled : UnitEventAttribute
  {
    public GameObject m_otherEventObject;

    public bool m_isTimerStop = false;
    public bool m_isSoundStop = false;
    public bool m_canAutoShoot = false;
    public int m_soundFadeOutTime = 0;

    private EnemyPopEventBase m_popEvent;
    private bool m_isActive;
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
      m_isActive = false;
      m_isInvoked = false;
    }

    public override void OnEventUpdate()
    {
      if (m_isInvoked || m_popEvent == null)
	return;

      // The first update that sees a boss only arms the check, so an empty list before bosses
      // spawn is not taken as all killed.
      if (!m_isActive) {
	List<Enemy> bosses = m_popEvent.GetBossList();
	if (bosses.Count > 0) {
	  m_isActive = true;
	}
	return;
      }

      bool isAllBossKilled = true;
      List<Enemy> enemies = m_popEvent.GetBossList();
      // Null entries are skipped, so a list holding only null entries counts as all killed.
      foreach(Enemy boss in enemies) {
	if (boss == null) {
	  continue;
	}

	if (!boss.IsDead()) {
	  isAllBossKilled = false;
	  break;
	}
      }

      if (!isAllBossKilled) {
	return;
      }

      m_isInvoked = true;

      if (m_isTimerStop) {
	var work = ContraGameEngine.GetCommonWork();
	if(work.GameTimer != null) {
	  work.GameTimer.StopTimer();
	}
      }

      if (m_isSoundStop) {
	var player = ContraGameEngine.GetCommonWork().BgmPlayer;
	if(player != null) {
	  player.StopBGM(m_soundFadeOutTime);
	}
      }

      // Shooting is turned off only when auto shoot is not allowed and the play data is not in
      // manual shot mode.
      bool isManualShotFinish = m_canAutoShoot == false;
      if (isManualShotFinish) {
	var player = ContraGameEngine.GetCommonWork().Player;
	var data = ContraGameEngine.GetCommonWork().PlayData;
	if (data.isManualShotMode == false) {
	  player.SetShotEnable(false);
	}
      }

      // 後続のイベントを開始する
      if (m_otherEventObject != null) {
	UnitEvent otherEvent = m_otherEventObject.GetComponent<UnitEvent>();
	if (otherEvent != null) {
	  otherEvent.StartEvent();
	}
	m_otherEventObject = null;
      }
    }
  }
}
