/*
 * After m_waitTime seconds of event updates, ends the 3D player's controlled sequence once and
 * restarts the game timer; if the player is not a Player3D, it stops without doing either.
 */
using UnityEngine;

namespace Contra {
  public class ControlEnd : UnitEventAttribute {
    public float m_waitTime = 0.5f;
    private float m_time;
    private bool m_isEnded = false;

    override public void OnEventUpdate()
    {
      if (m_isEnded == true) {
	return;
      }

      m_time += Time.deltaTime;
      if (m_time > m_waitTime) {

	m_isEnded = true;
	Player3D player = GetPlayer3D();
	if (player != null) {
	  player.ControlEnd();

	  CommonWork commonWork = ContraGameEngine.GetCommonWork();
	  commonWork.GameTimer.StartTimer();
	}
      }
    }

    Player3D GetPlayer3D()
    {
      Player player = ContraGameEngine.GetCommonWork().Player;
      // The is test is false for null, so a missing player also yields null.
      if (player is Player3D == false) {
	return null;
      }

      return player as Player3D;
    }
  }
} // end of namespace Contra
